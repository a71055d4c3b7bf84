/*
 * Backs the start window, which lists stored project paths and opens, creates or forgets projects.
 * Both constructors share Initial. It loads the stored paths into _allProjects and the bound
 * RecentProjects, wires the open and remove commands and file dropping, and starts two background
 * calls. The constructors differ only in whether the Revit context is passed on to the main
 * window. Opening or creating a project calls the opened callback, shows the main window with the
 * closed callback, and closes the start window. Each SearchText change filters _allProjects into a
 * new RecentProjects, while removal updates the store and both lists.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static System.IO.File;

namespace NORDATIX.Program.ViewModels
{
    internal class StartViewWindowViewModel : ViewModelBase
    {
        private string _projectPath = string.Empty;
        private string _searchText;
        private ProjectService _projectService;
        private UserService _userService;
        private Window _startWindow;
        private IRevitContext _revitContext;
        private Action _afterProjectOpened;
        private Action _afterProjectClosed;
        /// <summary>
        /// _allProjects holds every stored path and is the source for each search. RecentProjects
        /// holds only what is currently shown.
        /// </summary>
        private List<string> _allProjects;

        public string Title => $"{Constants.APP_NAME} {App.APP_VERSION}";

        /// <summary>
        /// SearchProject replaces this collection instead of editing it, so it raises the property
        /// change itself.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> RecentProjects { get; private set; }
        public string ProjectPath
        {
            get => _projectPath;
            private set
            {
                _projectPath = value;
                RaisePropertyChanged(nameof(ProjectPath));
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));
                // Every change, such as each keystroke, refilters at once.
                SearchProject(SearchText);
            }
        }

        public RelayCommand CreateNewProjectCommand { get; private set; }
        public RelayCommand<string> OpenProjectCommand { get; private set; }
        public RelayCommand<string> RemoveProjectCommand { get; private set; }

        public StartViewWindowViewModel(Window window, IRevitContext revitContext, Action afterProjectOpened = null, Action afterProjectClosed = null)
        {
            _startWindow = window;
            _revitContext = revitContext;
            _afterProjectOpened = afterProjectOpened;
            _afterProjectClosed = afterProjectClosed;
            Initial();
            // This is set after Initial and is the only command that depends on which constructor
            // was used.
            CreateNewProjectCommand = new RelayCommand(CreateNewProjectInRevit);
        }
        public StartViewWindowViewModel(Window window, Action afterProjectOpened = null, Action afterProjectClosed = null)
        {
            _startWindow = window;
            _afterProjectOpened = afterProjectOpened;
            _afterProjectClosed = afterProjectClosed;
            Initial();
            CreateNewProjectCommand = new RelayCommand(CreateNewProject);
        }

        private void Initial()
        {
            _projectService = new ProjectService();
            _userService = new UserService();

            _allProjects = _projectService.ShowAllProjects().ToList();
            RecentProjects = new System.Collections.ObjectModel.ObservableCollection<string>(_allProjects);

            OpenProjectCommand = new RelayCommand<string>(OpenProject);
            RemoveProjectCommand = new RelayCommand<string>(RemoveProject);

            _startWindow.AllowDrop = true;
            _startWindow.Drop += OpenDropProject;

            // Нет необходимости делать cancellationToken
            Task.Run(_userService.SendUserIP);
            // Like the call above, this runs in the background and is not awaited, so the window
            // does not wait for either task.
            Task.Run(CommonViewService.GetActualVersion);
        }

        private void OpenDropProject(object sender, DragEventArgs e)
        {
            // CommonViewService handles the drop and is given OpenProject to call with the path.
            CommonViewService.OpenDropProject(sender, e, OpenProject);
        }

        private void CreateNewProjectInRevit()
        {
            _afterProjectOpened?.Invoke();
            // An empty path opens the main window with a new project.
            CommonViewService.OpenMainWindow(string.Empty, _afterProjectClosed, _revitContext);
            _startWindow.Close();
        }

        private void CreateNewProject()
        {
            _afterProjectOpened?.Invoke();
            CommonViewService.OpenMainWindow(string.Empty, _afterProjectClosed);
            _startWindow.Close();
        }

        private void OpenProject(string projectPath)
        {
            // A stored path that no longer exists is reported and removed from the store and the
            // lists, and the user picks a file in a dialog instead.
            if (!string.IsNullOrEmpty(projectPath) && !Exists(projectPath))
            {
                CommonViewService.ShowMessage($"Не найден проект: {projectPath}");
                RemoveProject(projectPath);
                // If the dialog gives no path, the check below skips opening and the start window
                // stays open.
                projectPath = _projectService.OpenFile();
            }
            else if (string.IsNullOrEmpty(projectPath))
                projectPath = _projectService.OpenFile();
            if (!string.IsNullOrEmpty(projectPath))
            {
                _afterProjectOpened?.Invoke();
                // The first constructor sets no Revit context, so the overload without a context
                // is used.
                if (_revitContext == null)
                    CommonViewService.OpenMainWindow(projectPath, _afterProjectClosed);
                else
                    CommonViewService.OpenMainWindow(projectPath, _afterProjectClosed, _revitContext);
                _startWindow.Close();
            }
        }

        private void RemoveProject(string projectPath)
        {
            _projectService.RemovePath(projectPath);
            // Each list drops its first matching entry. A filtered RecentProjects that lacks the
            // path stays unchanged.
            _allProjects.Remove(projectPath);
            RecentProjects.Remove(projectPath);
        }

        private void SearchProject(string searchText)
        {
            string textToLower = searchText?.ToLower();
            IEnumerable<string> recentProjects = _allProjects;


            // Text made only of whitespace shows all projects. Other text is matched untrimmed, so
            // "ab " needs the trailing space.
            if (!string.IsNullOrEmpty(textToLower?.Trim()))
                recentProjects = _allProjects.Where(x => x != null && x.ToLower().Contains(textToLower));

            RecentProjects = new System.Collections.ObjectModel.ObservableCollection<string>(recentProjects);

            RaisePropertyChanged(nameof(RecentProjects));
        }
    }
}
