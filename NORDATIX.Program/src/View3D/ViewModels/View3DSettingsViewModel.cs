/*
 * Holds the 3D view settings as bindable properties, loads them from the settings file when
 * constructed and writes them back on Save. Each colour channel setter rebuilds the
 * BackgroundColor brush. Save compares the current values with the last loaded snapshot, invokes
 * the reset callback when they differ, writes the file and closes the settings window if one was
 * opened.
 */
using NORDATIX.Program.Models;
using NORDATIX.Program.Services;
using NORDATIX.Program.View3D.Models;
using NORDATIX.Program.Views;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace NORDATIX.Program.View3D.ViewModels
{
    internal class View3DSettingsViewModel : ViewModelBase
    {
        #region DefaultValues
        public const byte BackgroundColorDefault_R = 199;
        public const byte BackgroundColorDefault_G = 213;
        public const byte BackgroundColorDefault_B = 226;
        #endregion

        private string _settingPath;

        private double _minDistance = 10000;
        private double _lineDistance = 25000;
        private double _maxDistance = 50000;
        private SolidColorBrush _backgroundColor;
        private byte _backgroundColor_R = BackgroundColorDefault_R;
        private byte _backgroundColor_G = BackgroundColorDefault_G;
        private byte _backgroundColor_B = BackgroundColorDefault_B;


        private Window _window;

        /// <summary>
        /// Set only by a successful Load; Save compares against it and does not update it itself.
        /// </summary>
        private View3DSettingsData _view3DSettingsData;

        public double MinDistance
        {
            get => _minDistance;
            set
            {
                _minDistance = value;
                RaisePropertyChanged(nameof(MinDistance));
            }
        }

        public double LineDistance
        {
            get => _lineDistance;
            set
            {
                _lineDistance = value;
                RaisePropertyChanged(nameof(LineDistance));
            }
        }
        public double MaxDistance
        {
            get => _maxDistance;
            set
            {
                _maxDistance = value;
                RaisePropertyChanged(nameof(MaxDistance));
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get => _backgroundColor;
            private set
            {
                _backgroundColor = value;
                RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// Each channel assignment rebuilds the brush, so Load rebuilds it three times in a row.
        /// </summary>
        public byte BackgroundColor_R
        {
            get => _backgroundColor_R;
            set
            {
                _backgroundColor_R = value;
                RaisePropertyChanged(nameof(BackgroundColor_R));
                UpdateColor();
            }
        }
        public byte BackgroundColor_G
        {
            get => _backgroundColor_G;
            set
            {
                _backgroundColor_G = value;
                RaisePropertyChanged(nameof(BackgroundColor_G));
                UpdateColor();
            }
        }
        public byte BackgroundColor_B
        {
            get => _backgroundColor_B;
            set
            {
                _backgroundColor_B = value;
                RaisePropertyChanged(nameof(BackgroundColor_B));
                UpdateColor();
            }
        }
        public byte BackgroundColor_A => 255;

        public RelayCommand OpenWndSettingsCommand { get; }

        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// Null until SetActionToResetColor is called, so a Save run from the constructor's Load
        /// invokes nothing.
        /// </summary>
        public Action ResetViewAction { get; private set; }

        public View3DSettingsViewModel()
        {
            // If the file is empty or unreadable, no channel setter runs, so the explicit
            // UpdateColor is what creates the brush from the defaults.
            Load();
            UpdateColor();
            OpenWndSettingsCommand = new RelayCommand(OpenWndSettings);
            SaveCommand = new RelayCommand(Save);
        }
        public void SetActionToResetColor(Action action)
        {
            ResetViewAction = action;
        } 

        private void Load()
        {
            _settingPath = SettingService.GetView3DSettingsFile();
            // ReadAllText throws if the file is missing; whitespace-only content counts as empty.
            var settingsXml = File.ReadAllText(_settingPath)?.Trim();
            if (!string.IsNullOrEmpty(settingsXml))
            {
                // Any failure while deserializing or assigning falls to the catch, which saves the
                // current values, defaults or those already assigned, over the file.
                try
                {
                    _view3DSettingsData = SettingService.Deserialize<View3DSettingsData>(settingsXml);
                    MinDistance = _view3DSettingsData.MinDistance;
                    LineDistance = _view3DSettingsData.LineDistance;
                    MaxDistance = _view3DSettingsData.MaxDistance;

                    BackgroundColor_R = _view3DSettingsData.BackgroundColor_R;
                    BackgroundColor_G = _view3DSettingsData.BackgroundColor_G;
                    BackgroundColor_B = _view3DSettingsData.BackgroundColor_B;
                }
                catch
                {
                    Save();
                }
            }
            else
            {
                Save();
            }
        }
        /// <summary>
        /// Reloads from the file first, so edits not saved in an earlier dialog are dropped; the
        /// dialog is modal and kept topmost.
        /// </summary>
        private void OpenWndSettings()
        {
            Load();
            var wnd = new View3DSettingsWindow();
            wnd.DataContext = this;
            wnd.Topmost = true;
            _window = wnd;
            wnd.ShowDialog();
        }

        private void Save()
        {
            var data = new View3DSettingsData
            {
                MinDistance = MinDistance,
                LineDistance = LineDistance,
                MaxDistance = MaxDistance,
                BackgroundColor_R = BackgroundColor_R,
                BackgroundColor_G = BackgroundColor_G,
                BackgroundColor_B = BackgroundColor_B
            };
            // The comparison runs against the last loaded data, not the last saved data.
            if (_view3DSettingsData != data)
            {
                ResetViewAction?.Invoke();
            }
            SettingService.SerializeAndSave(_settingPath, data);
            _window?.Close();
        }
        private void UpdateColor()
        {
            BackgroundColor = new SolidColorBrush(Color.FromRgb(BackgroundColor_R, BackgroundColor_G, BackgroundColor_B));
        }
    }
}
