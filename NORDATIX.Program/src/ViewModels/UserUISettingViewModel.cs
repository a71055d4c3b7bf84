/*
 * Backs an editor where the user writes a node display setting as XML and sees the generated UI in
 * a Grid. The constructor renders the given setting and fills XMLCode from it. UpdateViewCommand
 * parses the current XMLCode into a new setting and renders it, and Save does the same and then
 * closes the window holding the Grid. After a Yes answer, Reset restores the first setting.
 * GetNewSetting returns the last setting parsed from XMLCode, or null if nothing was parsed,
 * parsing or rendering failed, or Reset ran.
 */
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels.Nodes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels
{
    /// <summary> ViewModel для пользовательской настройки отображения </summary>
    internal class UserUISettingViewModel : ViewModelBase
    {
        private string _xmlCode;
        private Grid _placeForViewResult;
        private UserUISetting _defaultUserUISetting;
        private UserUISetting _newUserUISetting;
        /// <summary>
        /// These nodes are passed to UISettingService on every render.
        /// </summary>
        private IEnumerable<NodeItemViewModelBase> _allInputsNodes;

        /// <summary> Код отображения нода </summary>
        public string XMLCode
        {
            get => _xmlCode;
            set
            {
                _xmlCode = value;
                RaisePropertyChanged(nameof(XMLCode));
            }
        }

        /// <summary>
        /// Set only by DeleteViewCommand and never cleared.
        /// </summary>
        public bool IsDeleted { get; private set; }

        public RelayCommand SaveViewCommand { get; }

        public RelayCommand UpdateViewCommand { get; }

        public RelayCommand ResetViewCommand { get; }

        public RelayCommand DeleteViewCommand { get; }

        public UserUISettingViewModel(Grid placeForViewResult, IEnumerable<NodeItemViewModelBase> allInputsNodes, Action deleteUI, UserUISetting userUISetting)
        {
            _placeForViewResult = placeForViewResult;
            _allInputsNodes = allInputsNodes;
            _defaultUserUISetting = userUISetting;

            SaveViewCommand = new RelayCommand(Save);
            UpdateViewCommand = new RelayCommand(UpdateView);
            ResetViewCommand = new RelayCommand(Reset);
            DeleteViewCommand = new RelayCommand(() =>
            {
                IsDeleted = true;
                deleteUI?.Invoke();
                var window = Window.GetWindow(_placeForViewResult);
                window?.Close();
            });

            // This renders the starting setting without setting _newUserUISetting, so
            // GetNewSetting returns null until XMLCode is parsed.
            UpdateView(userUISetting);
        }

        /// <summary> Сохранить значения </summary>
        public void Save()
        {
            // The window closes even when parsing fails, and GetNewSetting then returns null.
            UpdateView();
            var window = Window.GetWindow(_placeForViewResult);
            window?.Close();
        }

        /// <summary> Обновить показ </summary>
        private void UpdateView()
        {
            try
            {
                _newUserUISetting = UISettingService.GetSetting(XMLCode);
                var uiElement = UISettingService.TranslateSettingToXAML(_allInputsNodes, _newUserUISetting);
                // The Grid is cleared only after both parsing and rendering succeed. On any
                // exception, the catch clears it and shows the message instead.
                _placeForViewResult.Children.Clear();
                _placeForViewResult.Children.Add(uiElement);
            }
            catch (Exception e)
            {
                // After a failed parse there is no new setting, so a following Save leaves
                // GetNewSetting returning null.
                _newUserUISetting = null;
                _placeForViewResult.Children.Clear();
                CommonViewService.ShowMessage(e.Message);
            }
        }

        /// <summary> Обновить показ </summary>
        private void UpdateView(UserUISetting userUISetting)
        {
            try
            {
                XMLCode = UISettingService.GetXMLCode(userUISetting);
                var uiElement = UISettingService.TranslateSettingToXAML(_allInputsNodes, userUISetting);
                _placeForViewResult.Children.Clear();
                _placeForViewResult.Children.Add(uiElement);
            }
            catch (Exception e)
            {
                // This overload also drops _newUserUISetting on failure, even though it does not
                // parse XMLCode.
                _newUserUISetting = null;
                _placeForViewResult.Children.Clear();
                CommonViewService.ShowMessage(e.Message);
            }
        }

        /// <summary> Сбросить изменения </summary>
        private void Reset()
        {
            // Only Yes resets; No and Cancel leave everything as it is.
            if (CommonViewService.Ask("Сброс изменений", "Вы уверены, что хотите сбросить изменения?", System.Windows.MessageBoxButton.YesNoCancel)
                    == System.Windows.MessageBoxResult.Yes)
            {
                UpdateView(_defaultUserUISetting);
                // This is cleared after UpdateView, so after a reset GetNewSetting returns null
                // even though XMLCode shows the first setting.
                _newUserUISetting = null;
            }
        }

        /// <summary> Получить измененную настройку </summary>
        public UserUISetting GetNewSetting()
        {
            return _newUserUISetting;
        }
    }
}
