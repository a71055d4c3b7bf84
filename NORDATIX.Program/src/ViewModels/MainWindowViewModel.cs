/*
 * Drives the main editor window. It builds the user and node services, the 3D viewer window, the
 * node library with its search engine, and the project view model, then attaches window handlers
 * for loading, drag and drop, keyboard shortcuts and closing. Both constructors run Initial first,
 * because the project view model needs the viewer data and search engine that Initial creates.
 * They then try a silent sign-in from cached credentials. Sign-in state is held in CurrentAuthor,
 * and every change to it goes through UpdateButtonsForUser, which rebuilds the toolbar and passes
 * the author to the project.
 */
using Microsoft.Win32;
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Users;
using NORDATIX.Program.Services;
using NORDATIX.Program.View3D;
using NORDATIX.Program.View3D.ViewModels;
using NORDATIX.Program.View3D.Views;
using NORDATIX.Program.Views;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using NORDATIX.Program.Models.Nodes;
using System.Windows.Input;
using System.ComponentModel;

namespace NORDATIX.Program.ViewModels
{
    class MainWindowViewModel : ViewModelBase
    {
        private ObservableCollection<INodeItemFolder> _allNodes = new ObservableCollection<INodeItemFolder>();
        /// <summary>
        /// Bound node library tree. The search engine replaces the whole collection through the
        /// callback given in Initial, so the setter raises a change notification for the binding to
        /// pick up the new instance.
        /// </summary>
        public ObservableCollection<INodeItemFolder> AllNodes
        {
            get { return _allNodes; }
            private set
            {
                _allNodes = value;
                RaisePropertyChanged("AllNodes");
            }
        }

        public ObservableCollection<ButtonCommandViewModel> ButtonsForUser { get; private set; } = new ObservableCollection<ButtonCommandViewModel>();

        string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
                // Every assignment re-runs the search with the new text. The null check covers
                // assignments made before Initial has created the engine.
                _searchNodeEngine?.SearchNodeByName(SearchText);
            }
        }

        ProjectViewModel _projectVM;
        public ProjectViewModel ProjectVM
        {
            get { return _projectVM; }
            private set
            {
                _projectVM = value;
                RaisePropertyChanged("ProjectVM");
            }
        }

        View3DSettingsViewModel _view3DSettingsVM;
        public View3DSettingsViewModel View3DSettingsVM
        {
            get { return _view3DSettingsVM; }
            private set
            {
                _view3DSettingsVM = value;
                RaisePropertyChanged("View3DSettingsVM");
            }
        }

        UserViewModel _currentAuthor;
        public UserViewModel CurrentAuthor
        {
            get { return _currentAuthor; }
            private set
            {
                _currentAuthor = value;
                RaisePropertyChanged("CurrentAuthor");
            }
        }
        public RelayCommand Open3DViewerCommand { get; private set; }
        public RelayCommand Open3DViewSettingsCommand { get; private set; }
        public ButtonCommandViewModel SignInButton { get; private set; }
        public ButtonCommandViewModel SignOutButton { get; private set; }

        Window _mainWindow;
        Viewer3DWindow _viewer3D;
        NodesService _nodesService;
        UserService _userService;
        Action _afterProjectClosed;
        SearchNodeEngine _searchNodeEngine;

        //конструктор для открытия конкретного файла
        public MainWindowViewModel(MainWindow mainWindow, string filePath, Action afterProjectClosed, IRevitContext revitContext)
        {
            var data = Initial(mainWindow, afterProjectClosed);
            // CurrentAuthor is still null here because Initial does not set it. The signed-in
            // author reaches the project later through UpdateViewSettings.
            ProjectVM = new ProjectViewModel(filePath, data, revitContext, mainWindow, _searchNodeEngine,
                                             CurrentAuthor);
            // Automatic mode never opens the login dialog, so nothing happens when no credentials
            // are cached. The returned task is not awaited, so the constructor returns before the
            // server answers.
            SignIn(true);
        }

        //конструктор для пустого файла
        public MainWindowViewModel(MainWindow mainWindow, string filePath, Action afterProjectClosed)
        {
            var data = Initial(mainWindow, afterProjectClosed);
            ProjectVM = new ProjectViewModel(filePath, data, mainWindow, _searchNodeEngine,
                                             CurrentAuthor);

            SignIn(true);
        }

        /// <summary>
        /// Shared setup for both constructors. It returns the 3D viewer data that ProjectViewModel
        /// takes as its INVPData argument.
        /// </summary>
        private INVPData Initial(MainWindow mainWindow, Action afterProjectClosed)
        {
            App.IsMock = false;
            _afterProjectClosed = afterProjectClosed;
            _mainWindow = mainWindow;
            _mainWindow.Loaded += SetLoadSetting;
            _mainWindow.Closing += CloseDispose;

            _userService = new UserService();
            _nodesService = new NodesService();

            _viewer3D = new Viewer3DWindow();
            // Under Revit, both the main window and the viewer are kept topmost.
            if (App.CADType == CADType.Revit)
            {
                _mainWindow.Topmost = true;
                _viewer3D.Topmost = true;
            }

            View3DSettingsVM = new View3DSettingsViewModel();
            VisualViewerData viewerData = new VisualViewerData(_viewer3D.OpenTkControl, _viewer3D, View3DSettingsVM);

            Open3DViewerCommand = new RelayCommand(Open3DViewer);

            SignInButton = new ButtonCommandViewModel("Кабинет", new RelayCommand(SignIn));
            SignOutButton = new ButtonCommandViewModel("Выход", new RelayCommand(SignOut));
            // The window starts signed out, so only the sign-in button is shown.
            ButtonsForUser.Add(SignInButton);

            AllNodes = new ObservableCollection<INodeItemFolder>(_nodesService.GetNodeFolders());
            // The engine filters the same collection it is given and hands back a replacement,
            // which is assigned through the AllNodes setter.
            _searchNodeEngine = new SearchNodeEngine(AllNodes, newSource => { AllNodes = newSource; });
            
            _mainWindow.AllowDrop = true;
            _mainWindow.Drop += DropNodeOrProject;
            return viewerData;
        }

        private void DropNodeOrProject(object sender, DragEventArgs e)
        {
            // A serializable NodeInfo payload means a node was dragged from the library. Any other
            // payload is treated as a project being dropped onto the window.
            NodeInfo nodeInfo = e.Data.GetData(DataFormats.Serializable) as NodeInfo;
            if (nodeInfo != null)
            {
                ProjectVM.AddNodeViewToPanel(nodeInfo, e);
            }
            else
            {
                // Before another project is opened, the current one is saved, but only if it has
                // unsaved changes and its code is not hidden.
                if (!ProjectVM.IsCodeHide && ProjectVM.NeedToSave)
                {
                    ProjectVM.SaveProject(false);
                }
                CommonViewService.OpenDropProject(sender, e, ProjectVM.OpenDropProject);
            }
        }

        /// <summary>
        /// Command entry point for the sign-in button. It runs in manual mode, so the login dialog
        /// is shown when the cache is empty.
        /// </summary>
        private async void SignIn()
        {
            await SignIn(false);
        }

        /// <summary>
        /// checkInputForm starts true so that a cached user skips the dialog. It becomes false only
        /// when the user cancels the dialog, and then no request is made.
        /// </summary>
        private async Task SignIn(bool auto)
        {
            UserLP user = _userService.GetLoginPasswordFromCache();

            bool checkInputForm = true;
            if (user == null && !auto)
            {
                (checkInputForm, user) = CommonViewService.GetLoginPasswordFromUser();
                if (checkInputForm)
                {
                    // Credentials are cached before the server check. If the check fails, the
                    // catch block clears them again.
                    _userService.SaveLoginPasswordToCache(user.Username, user.Password);
                }
            }

            if (checkInputForm && user != null)
            {
                try
                {
                    var newUser = await _userService.SignIn(user.Username, user.Password);
                    // An end date equal to the current time already counts as expired. This throw
                    // shares the catch path with request failures, so the message is shown and the
                    // settings are cleared.
                    if (newUser.End_license_date <= DateTime.Now)
                        throw new Exception("Срок действия лицензии закончен. Свяжитесь с нами для продления лицензии");

                    CurrentAuthor = new UserViewModel(newUser);
                  
                    UpdateButtonsForUser();
                }
                catch (Exception ex)
                {
                    CommonViewService.ShowMessage(ex.Message);
                    _userService.ClearUserSettings();
                }
            }
        }

        private void SignOut()
        {
            // Sign-out goes ahead only on a Yes or OK answer. Any other answer leaves the author
            // and the cache unchanged.
            MessageBoxResult saveResult = CommonViewService.AskAreYouSure();
            if (saveResult == MessageBoxResult.Yes || saveResult == MessageBoxResult.OK)
            {
                CurrentAuthor = null;
                UpdateButtonsForUser();

                _userService.ClearUserSettings();
            }
        }

        private void UpdateButtonsForUser()
        {
            // Runs on the dispatcher of the calling thread. The signed-out state shows one button,
            // and the signed-in state shows three: hide code, UI settings and sign out.
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                ButtonsForUser.Clear();
                if (CurrentAuthor == null)
                {
                    ButtonsForUser.Add(SignInButton);
                }
                else
                {
                    ButtonsForUser.Add(ProjectVM.HideCodeButton);
                    ButtonsForUser.Add(ProjectVM.UISetButton);
                    ButtonsForUser.Add(SignOutButton);
                }
                ProjectVM.UpdateViewSettings(CurrentAuthor);
            });
        }

        /// <summary>
        /// Runs once the main window has loaded. Keyboard shortcuts are attached only here, so they
        /// stay inactive until then.
        /// </summary>
        private void SetLoadSetting(object sender, RoutedEventArgs args)
        {
            if (ProjectVM.Is3DOpen == true)
            {
                Open3DViewer();
            }
            ProjectVM.UpdateLinkLines();

            _mainWindow.KeyDown += KeyClick;
        }

        private void CloseDispose(object sender, CancelEventArgs args)
        {
            if (ProjectVM.NeedToSave)
            {
                MessageBoxResult saveResult = CommonViewService.AskToSave();

                // Yes or OK saves and then closes. Cancel stops the close. Any other answer closes
                // without saving.
                if (saveResult == MessageBoxResult.Yes || saveResult == MessageBoxResult.OK)
                {
                    ProjectVM.SaveProject(false);
                }
                else if (saveResult == MessageBoxResult.Cancel)
                {
                    args.Cancel = true;
                    return;
                }
            }

            // Handlers are detached only after the user has confirmed the close.
            _mainWindow.KeyDown -= KeyClick;
            _mainWindow.Drop -= DropNodeOrProject;

            //красиво убираем вкладки с кодом, чтобы дров до конца кода не отображать
            ProjectVM.CloseAllCodeViews();

            // CloseTotal is set before Close is called. The close callback runs last, after the
            // search engine has been disposed.
            _viewer3D.CloseTotal = true;
            _viewer3D.Close();
            _searchNodeEngine.Dispose();
            _afterProjectClosed?.Invoke();
        }

        private void KeyClick(object sender, KeyEventArgs e)
        {
            // Ctrl+S accepts either Ctrl key.
            if (e.Key == Key.S)
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ProjectVM.SaveProject(false);
                    return;
                }

            // Undo and redo check only the left Ctrl and left Shift keys, so the same combinations
            // with the right-hand keys do nothing. The Shift condition keeps Ctrl+Z and
            // Ctrl+Shift+Z apart.
            if (e.Key == Key.Z && Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift))
            {
                ProjectVM.GoBack();
                return;
            }

            if (e.Key == Key.Z && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                ProjectVM.GoForward();
                return;
            }

            // Deleting the selected nodes requires Shift+Delete, with either Shift key. Delete on
            // its own falls through to the Escape check and does nothing.
            if (e.Key == Key.Delete)
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    ProjectVM.DeleteSelectedNodes();
                    return;
                }

            if (e.Key == Key.Escape)
            {
                ProjectVM.UnselectNodes();
                return;
            }

        }


        /// <summary>
        /// Returns at once when the viewer is already the active window.
        /// </summary>
        private void Open3DViewer()
        {
            if (_viewer3D.IsActive)
            {
                return;
            }
            // Places the viewer against the right edge of the main window. For example, a main
            // window with Left 100 and Width 800 puts the viewer at Left 900, with the same Top.
            _viewer3D.Left = (_mainWindow.Left + _mainWindow.Width);
            _viewer3D.Top = _mainWindow.Top;
            _viewer3D.Show();
            // Changes the width by one pixel and back, which forces a resize pass on the viewer
            // while leaving its final size unchanged.
            _viewer3D.Width++;
            _viewer3D.Width--;
        }

    }
}
