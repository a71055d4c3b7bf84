/*
 * Holds the state of one open node-graph project behind the main window: the nodes placed on the
 * canvas, undo and redo batches, selection and dragging, execution with a progress bar, code
 * hiding and an optional user form. Nodes enter through CreateNodeViewElement, whether they are
 * added from the panel, dropped, or rebuilt by ProjectService while loading. Every edit is pushed
 * as a batch of ChangeBase objects through RegisterChange, which also purges removed nodes from
 * _allPlacedViewNodes. Changes to that collection refresh AllInputsNodes and flag the user form
 * for rebuilding, which the SelectedNodeSpaceMode setter performs lazily. Loading, saving and
 * creating all end in UpdateViewSettings, which decides from AuthorId and IsCodeHide which view
 * mode the current user may see.
 */
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Changes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels.Nodes;
using NORDATIX.Program.Views;
using NORDATIX.Program.Views.Components.Code;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORDATIX.Program.ViewModels
{
    /// <summary>
    /// View model for one project. Both constructors store the window parts it draws into and then
    /// call Initial, which loads the file when a path is given.
    /// </summary>
    internal class ProjectViewModel : ViewModelBase
    {
        string _path;
        bool _isCodeHide;
        UserUISetting _uiSetting;
        bool _needToSave;
        bool _canGoBack;
        bool _canGoForward;

        /// <summary>
        /// true - 3D окно открыто
        /// </summary>
        bool _is3DOpen = true;

        /// <summary>
        /// true - код проекта можно показать текущему пользователю
        /// </summary>
        bool _canShowCode = true;

        MainWindow _mainWindow;
        SearchNodeEngine _searchNodeEngine;

        /// <summary>
        /// Идентификатор проекта
        /// </summary>
        public Guid? Id { get; private set; }

        /// <summary>
        /// Идентификатор автора проекта
        /// </summary>
        public int? AuthorId { get; private set; }

        /// <summary>
        /// Путь к файлу проекта
        /// </summary>
        public string Path
        {
            get => _path;
            private set
            {
                _path = value;
                RaisePropertyChanged(nameof(Path));
            }
        }

        /// <summary>
        /// true - код проекта скрыт
        /// </summary>
        public bool IsCodeHide
        {
            get => _isCodeHide;
            private set
            {
                _isCodeHide = value;
                RaisePropertyChanged(nameof(IsCodeHide));
            }
        }

        public bool Is3DOpen
        {
            get => _is3DOpen;
            set
            {
                _is3DOpen = value;
                RaisePropertyChanged(nameof(Is3DOpen));
                // Marks the project unsaved because the flag is written with the project;
                // ShowLoadedProject resets NeedToSave after assigning this and UISetting.
                NeedToSave = true;
            }
        }

        /// <summary>
        /// Настройка пользовательского интерфейса
        /// </summary>
        public UserUISetting UISetting
        {
            get => _uiSetting;
            set
            {
                _uiSetting = value;
                RaisePropertyChanged(nameof(UISetting));
                NeedToSave = true;
            }
        }

        /// <summary>
        /// true - есть несохраненные изменения
        /// </summary>
        public bool NeedToSave
        {
            get => _needToSave;
            private set
            {
                _needToSave = value;
                RaisePropertyChanged(nameof(NeedToSave));
            }
        }

        /// <summary>
        /// Bound state of the undo and redo commands. Only GoBack, GoForward, RegisterChange and
        /// the project reset paths change these flags.
        /// </summary>
        public bool CanGoBack
        {
            get => _canGoBack;
            private set
            {
                _canGoBack = value;
                RaisePropertyChanged(nameof(CanGoBack));
            }
        }

        public bool CanGoForward
        {
            get => _canGoForward;
            private set
            {
                _canGoForward = value;
                RaisePropertyChanged(nameof(CanGoForward));
            }
        }

        /// <summary>
        /// Shared data context handed to every created node; ClearScene is called on it before each
        /// run and on project reset.
        /// </summary>
        public INVPData Context { get; }

        /// <summary>
        /// Turns false in UpdateViewSettings when the code is hidden and the current user is not
        /// the author.
        /// </summary>
        public bool CanShowCode
        {
            get => _canShowCode;
            private set
            {
                _canShowCode = value;
                RaisePropertyChanged(nameof(CanShowCode));
            }
        }

        /// <summary>
        /// true - включен режим выделения прямоугольником
        /// </summary>
        public bool RectSelectionMode { get; set; }

        public RelayCommand<NodeInfo> AddNodeViewToPanelCommand { get; private set; }
        public RelayCommand ExecuteCodeCommand { get; private set; }
        public RelayCommand CreateProjectCommand { get; private set; }
        public RelayCommand OpenProjectCommand { get; private set; }
        public RelayCommand SaveProjectCommand { get; private set; }
        public RelayCommand SaveAsProjectCommand { get; private set; }
        /// <summary>
        /// Buttons that carry their own caption and enabled state; UpdateViewSettings toggles
        /// HideCodeButton.
        /// </summary>
        public ButtonCommandViewModel HideCodeButton { get; private set; }
        public ButtonCommandViewModel UISetButton { get; private set; }
        public RelayCommand GoBackCommand { get; private set; }
        public RelayCommand GoForwardCommand { get; private set; }
        public RelayCommand ConsoleClearCommand { get; private set; }
        public RelayCommand ConsoleOpenCommand { get; private set; }
        public RelayCommand ConsoleHideCommand { get; private set; }
        public RelayCommand DeleteSelectedNodesCommand { get; private set; }

        /// <summary>
        /// Constructor used with _revitContext; ExecuteCode then hands runs to it when App.CADType
        /// is CADType.Revit.
        /// </summary>
        public ProjectViewModel(string path, INVPData context, IRevitContext revitContext, MainWindow mainWindow, SearchNodeEngine searchNodeEngine, UserViewModel currentUser)
        {
            Path = path;
            Context = context;
            _revitContext = revitContext;
            _mainWindow = mainWindow;
            _nodePlacement = mainWindow.NodesPlacement;
            _userUIplace = mainWindow.UserUIPlacement;
            _nodesProgressBar = mainWindow.NodesProgressBar;
            _searchNodeEngine = searchNodeEngine;
            _currentUser = currentUser;
            Initial();
        }

        /// <summary>
        /// Without a context, _revitContext stays null and ExecuteCode runs the nodes directly.
        /// </summary>
        public ProjectViewModel(string path, INVPData context, MainWindow mainWindow, SearchNodeEngine searchNodeEngine, UserViewModel currentUser)
        {
            Path = path;
            Context = context;
            _mainWindow = mainWindow;
            _nodePlacement = mainWindow.NodesPlacement;
            _nodesProgressBar = mainWindow.NodesProgressBar;
            _userUIplace = mainWindow.UserUIPlacement;
            _searchNodeEngine = searchNodeEngine;
            _currentUser = currentUser;
            Initial();
        }

        /// <summary>
        /// Инициализация сервисов, команд и подписок
        /// </summary>
        private void Initial()
        {
            // Services are created per instance. The commands and the initial load below depend on
            // them, so they are created first.
            _projectService = new ProjectService();
            _userService = new UserService();
            _nodesService = new NodesService();

            AddNodeViewToPanelCommand = new RelayCommand<NodeInfo>(AddNodeViewToPanel);
            ExecuteCodeCommand = new RelayCommand(ExecuteCode);
            CreateProjectCommand = new RelayCommand(CreateProject);
            OpenProjectCommand = new RelayCommand(OpenProject);
            HideCodeButton = new ButtonCommandViewModel("Шифровать", new RelayCommand(HideCode));
            UISetButton = new ButtonCommandViewModel("Интерфейс", new RelayCommand(UpdateUISetting));
            GoBackCommand = new RelayCommand(GoBack);
            GoForwardCommand = new RelayCommand(GoForward);
            SaveProjectCommand = new RelayCommand(() => SaveProject(false));
            SaveAsProjectCommand = new RelayCommand(() => SaveAsProject(false));
            DeleteSelectedNodesCommand = new RelayCommand(DeleteSelectedNodes);
            // Console commands only forward to ConsoleView, which exists from construction through
            // its initializer.
            ConsoleClearCommand = new RelayCommand(() => ConsoleView.Clear());
            ConsoleOpenCommand = new RelayCommand(() => ConsoleView.SetViewMode(true));
            ConsoleHideCommand = new RelayCommand(() => ConsoleView.SetViewMode(false));

            // The user-form mode is created here but not listed. UpdateUserUISettingView adds it
            // once UISetting exists, and the removal paths take it out again.
            _userUISpaceMode = new ModelView<NodeSpaceMode>("Пользовательский", NodeSpaceMode.UserUI);
            _inputsUISpaceMode = new ModelView<NodeSpaceMode>("Входные данные", NodeSpaceMode.Inputs);
            _nodeSpaceModeSource = new ObservableCollection<ModelView<NodeSpaceMode>>
            {
                new ModelView<NodeSpaceMode>("Код", NodeSpaceMode.Work),
                _inputsUISpaceMode
            };
            // Starts in the Work mode, which is the first entry.
            SelectedNodeSpaceMode = NodeSpaceModeSource.FirstOrDefault();

            // Any add or remove refreshes the inputs list and relists the user-form mode if a
            // setting exists. It also flags the form for rebuilding on the next switch to it,
            // because the form's controls are built from AllInputsNodes.
            _allPlacedViewNodes.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(AllInputsNodes));
                UpdateUserUISettingView(false);
                _needToUpdateUserUISetting = true;
            };

            // ShowLoadedProject is started without awaiting. Its part up to the first await runs
            // here, before the App hooks below are set.
            if (!string.IsNullOrEmpty(Path))
            {
                ShowLoadedProject(false);
            }

            // App's static delegates now point to this instance. Nodes report edits, input
            // visibility and per-node progress here without holding a reference to it, and the
            // last instance built receives them.
            App.RegisterChangeAction = RegisterChange;
            App.RegisterChangeActions = RegisterChange;
            App.ShowInputChanged = () => RaisePropertyChanged(nameof(AllInputsNodes));
            App.AfterExecutedNode = UpdateProgress;
            App.ConsoleView = ConsoleView;

            // The press is taken on the canvas but movement on its parent, so dragging keeps
            // tracking while the pointer is over the parent.
            _nodePlacement.MouseLeftButtonDown += StartMoveSelectedNodes;
            (_nodePlacement.Parent as UIElement).MouseMove += MoveSelectedNodes;
        }

        #region Console

        /// <summary>
        /// Вьюшка консоли
        /// </summary>
        public ConsoleViewModel ConsoleView { get; } = new ConsoleViewModel();

        #endregion // Console

        #region Grid

        /// <summary>
        /// Все размещенные на полотне ноды
        /// </summary>
        ObservableCollection<NodeItemViewModelBase> _allPlacedViewNodes = new ObservableCollection<NodeItemViewModelBase>();

        /// <summary>
        /// Все действия, которые можно отменить
        /// </summary>
        Stack<IEnumerable<ChangeBase>> _changesBack = new Stack<IEnumerable<ChangeBase>>();

        /// <summary>
        /// Все действия, отвененные из отмены
        /// </summary>
        Stack<IEnumerable<ChangeBase>> _changesForward = new Stack<IEnumerable<ChangeBase>>();

        /// <summary>
        /// Все открытые окна кода
        /// </summary>
        List<CodeView> _allOpenedCodeViews = new List<CodeView>();

        /// <summary>
        /// Последний созданный нод
        /// </summary>
        NodeItemViewModelBase _lastCreatedNode;
        /// <summary>
        /// Position of the last node placed; the next node added from the panel cascades from it.
        /// </summary>
        double _lastNodePositionTop;
        double _lastNodePositionLeft;

        /// <summary>
        /// Точка начала перемещения выделенных нодов
        /// </summary>
        Point _startNodeMovePosition;

        /// <summary>
        /// Нод, выход которого выбран для соединения
        /// </summary>
        NodeItemViewModelBase _selectedNodeOutput;

        /// <summary>
        /// Создает вьюшку добавленного нода
        /// </summary>
        /// <param name="node">Модель нода</param>
        public void AddNodeViewToPanel(NodeInfo node)
        {
            // Scroll offsets are in scaled pixels, so dividing by the scale gives the canvas
            // coordinate at the viewport's top-left. For example, ScaleX 2 with HorizontalOffset
            // 400 gives 200.
            var offsetX = _mainWindow.scrollViewer.HorizontalOffset / _mainWindow.scaleTransform.ScaleX;
            var offsetY = _mainWindow.scrollViewer.VerticalOffset / _mainWindow.scaleTransform.ScaleX;

            // While the previous node still exists and lies in the visible area, the new node
            // cascades from it; otherwise it starts from the visible top-left.
            if (_lastCreatedNode != null && !_lastCreatedNode.IsRemoved)
            {
                _lastNodePositionLeft = Canvas.GetLeft(_lastCreatedNode.NodeItemView);
                _lastNodePositionTop = Canvas.GetTop(_lastCreatedNode.NodeItemView);

                // If the previous node is left of or above the viewport, it is out of view, so
                // placement restarts at the viewport corner.
                if (_lastNodePositionLeft < offsetX || _lastNodePositionTop < offsetY)
                {
                    _lastNodePositionLeft = offsetX;
                    _lastNodePositionTop = offsetY;
                }
                else if (_lastNodePositionLeft > offsetX + _mainWindow.scrollViewer.ActualWidth || _lastNodePositionTop > offsetY + _mainWindow.scrollViewer.ActualHeight)
                {
                    // If it lies past the right or bottom edge, measured as the viewport's actual
                    // size beyond the offset, placement restarts the same way.
                    _lastNodePositionLeft = offsetX;
                    _lastNodePositionTop = offsetY;
                }
            }
            else
            {
                _lastNodePositionLeft = offsetX;
                _lastNodePositionTop = offsetY;
            }

            // The fixed step is added in every case, so consecutive adds from the panel step
            // diagonally: left 100 becomes 100 plus NODE_START_POSITION_LEFT.
            _lastNodePositionTop += Constants.NODE_START_POSITION_TOP;
            _lastNodePositionLeft += Constants.NODE_START_POSITION_LEFT;

            _lastCreatedNode = CreateNodeViewElement(node, _lastNodePositionTop, _lastNodePositionLeft);

            // Each added node is its own undo batch of one ChangeCreate.
            var change = new ChangeCreate(_lastCreatedNode);
            RegisterChange(change);
        }

        /// <summary>
        /// Создает вьюшку добавленного нода
        /// </summary>
        /// <param name="node">Модель нода</param>
        public void AddNodeViewToPanel(NodeInfo node, DragEventArgs e)
        {
            // The drop position is taken relative to _nodePlacement, in the canvas's own
            // coordinates.
            var canvasMousePosition = e.GetPosition(_nodePlacement);

            // The node is shifted from the drop point by constants. The cascade base is
            // overwritten too, so the next panel add steps from here.
            _lastNodePositionLeft = canvasMousePosition.X - Constants.LEFT_OFFSET_BY_NODE_HALF_WIDTH;
            _lastNodePositionTop = canvasMousePosition.Y - Constants.LEFT_OFFSET_BY_NODE_HEIGHT;

            _lastCreatedNode = CreateNodeViewElement(node, _lastNodePositionTop, _lastNodePositionLeft);

            var change = new ChangeCreate(_lastCreatedNode);
            RegisterChange(change);
        }

        /// <summary>
        /// Создает вью элемент нода для переданной модели данных
        /// </summary>
        /// <param name="info">Ссылка модель данных нода</param>
        private NodeItemViewModelBase CreateNodeViewElement(NodeInfo info, double top, double left, bool showInInputs = true)
        {
            NodeItemViewModelBase nodeVM;
            // A node of type Project is a whole saved project: its file at PathAssembly is loaded,
            // its nodes are rebuilt, and they are wrapped in one project node.
            if (info.NodeType == NodeType.Project)
            {
                var project = _projectService.LoadProject(info.PathAssembly);
                // Inner nodes receive SelectInputWithoutLine, so links inside the wrapped project
                // are set with withLine false.
                var projectNodes = CreateVMNodesForProject(info.NodeName, project, SelectInputWithoutLine, SelectOutput);
                var projectNodeVM = _nodesService.CreateProjectNodeVM(info, Context, projectNodes, _nodePlacement, SelectInputWithLine, SelectOutput, RecreateNode);
                projectNodeVM.SetPosition(top, left, false);
                // Z-index 2 keeps node views above canvas children left at the default of 0.
                Panel.SetZIndex(projectNodeVM.NodeItemView, 2);
                _allPlacedViewNodes.Add(projectNodeVM);
                return projectNodeVM;
            }
            else
            {
                // Ordinary nodes receive callbacks for running the graph, registering code windows
                // and being replaced through RecreateNode.
                nodeVM = _nodesService.CreateNodeVM(info, Context, _nodePlacement, showInInputs, ExecuteCode, RegisterCodeView, SelectInputWithLine, SelectOutput, RecreateNode);
                nodeVM.SetPosition(top, left, false);

                Panel.SetZIndex(nodeVM.NodeItemView, 2);
                _allPlacedViewNodes.Add(nodeVM);

                return nodeVM;
            }
        }

        /// <summary>
        /// Пересоздать все вхождения нода для проекта (такой нод находился в использовании в проекте)
        /// </summary>
        private void RecreateNode(NodeItemViewModelBase oldNode, NodeItemViewModelBase newNode)
        {
            // A null oldNode only adds. Either way the collection change refreshes the inputs list
            // and the user-form flag.
            if (oldNode != null)
            {
                _allPlacedViewNodes.Remove(oldNode);
            }

            _allPlacedViewNodes.Add(newNode);
        }

        /// <summary>
        /// Создает вьюшки для нодов, которые были созданы для проекта
        /// </summary>
        private List<(NodeItemViewModelBase node, NodeToSave nodeInfo)> CreateVMNodesForProject(
            string projectName, ProjectNodes projectFromSaved,
            Action<NodeInputViewModel> selectInput,
            Action<NodeItemViewModelBase> selectOutput)
        {
            var errorNodeList = string.Empty;
            var nodesVM = new List<(NodeItemViewModelBase, NodeToSave)>();

            // The first pass builds a view model for every saved node found in the catalog. Links
            // are not set yet because they may point to nodes later in the list.
            foreach (var savedNode in projectFromSaved.Nodes)
            {
                // The saved node is matched against the catalog through GetNodeSavedPattern. The
                // catalog entry's folder, view type, assembly path and manifest folder then
                // replace the saved ones.
                var infoNode = _searchNodeEngine.GetNodeByFunc(x => _projectService.GetNodeSavedPattern(x, savedNode));
                if (infoNode != null)
                {
                    savedNode.NodeInfo.Folder = infoNode.Folder;
                    savedNode.NodeInfo.ViewType = infoNode.ViewType;
                    savedNode.NodeInfo.PathAssembly = infoNode.PathAssembly;
                    savedNode.NodeInfo.ManifestFolder = infoNode.ManifestFolder;

                    // Inner nodes get no execute, code-window or replacement callbacks. Their
                    // inputs visibility comes from ShowInInputs and is false when that is absent.
                    var node = _nodesService.CreateNodeVM(savedNode.NodeInfo, Context,
                        _nodePlacement, savedNode.ShowInInputs.GetValueOrDefault(),
                        null, null,
                        selectInput, selectOutput, null, false);

                    // A user-given name wins; an empty one falls back to the catalog node name.
                    node.Name = string.IsNullOrEmpty(savedNode.UserNodeName) ? savedNode.NodeInfo.NodeName : savedNode.UserNodeName;

                    nodesVM.Add((node, savedNode));

                    continue;
                }
                else
                {
                    // Nodes not found are left out of the result and gathered for a single message
                    // after both passes.
                    errorNodeList += $"Нод {savedNode.NodeInfo.NodeName}" + $"| Библиотека: {savedNode.NodeInfo.PathAssembly}";
                }
            }

            // The second pass restores values and links now that every found node exists.
            foreach (var (n, nodeToSave) in nodesVM)
            {
                NodesService.SetValuesToNodeVM(n, nodeToSave, nodesVM, _nodePlacement, selectOutput, selectInput);
            }

            if (!string.IsNullOrEmpty(errorNodeList))
            {
                CommonViewService.ShowMessage($"Не найдено для нода {projectName}:\n{errorNodeList}");
            }
            return nodesVM;
        }

        /// <summary>
        /// Выделяет ноды, попавшие в прямоугольник выделения
        /// </summary>
        /// <param name="selectOnlyInner">true - выделять только ноды, полностью попавшие в прямоугольник</param>
        /// <param name="isCtrlPressed">true - не снимать выделение с остальных нодов</param>
        public void SelectNodesByRectangle(Point start, Point end, bool selectOnlyInner, bool isCtrlPressed)
        {
            // The corners are normalized so dragging in any direction gives the same box: start
            // (100,50) and end (0,0) give left 0, top 0, right 100, bottom 50.
            var left = start.X < end.X ? start.X : end.X;
            var top = start.Y < end.Y ? start.Y : end.Y;
            var right = start.X > end.X ? start.X : end.X;
            var bottom = start.Y > end.Y ? start.Y : end.Y;

            foreach (var node in _allPlacedViewNodes)
            {
                var width = node.NodeItemView.ActualWidth;
                var height = node.NodeItemView.ActualHeight;

                // A node fully inside the box is selected in either mode.
                if (top <= node.CurrentTop && left <= node.CurrentLeft
                    && node.CurrentTop + height <= bottom && node.CurrentLeft + width <= right)
                {
                    node.SelectByRectangle();
                    continue;
                }

                // In touch mode, a node also counts when any of its four edges crosses either
                // diagonal of the selection box. The diagonals join start to end and the other two
                // corners.
                if (!selectOnlyInner)
                {
                    var topLeft = new Point(node.CurrentLeft, node.CurrentTop);
                    var topRight = new Point(node.CurrentLeft + width, node.CurrentTop);
                    var bottomRight = new Point(node.CurrentLeft + width, node.CurrentTop + height);
                    var bottomLeft = new Point(node.CurrentLeft, node.CurrentTop + height);
                    var diagonalStart = new Point(start.X, end.Y);
                    var diagonalEnd = new Point(end.X, start.Y);

                    if (GetIntersectionPoint(topLeft, topRight, start, end).HasValue || GetIntersectionPoint(topLeft, topRight, diagonalStart, diagonalEnd).HasValue)
                    {
                        node.SelectByRectangle();
                        continue;
                    }
                    if (GetIntersectionPoint(topRight, bottomRight, start, end).HasValue || GetIntersectionPoint(topRight, bottomRight, diagonalStart, diagonalEnd).HasValue)
                    {
                        node.SelectByRectangle();
                        continue;
                    }
                    if (GetIntersectionPoint(bottomRight, bottomLeft, start, end).HasValue || GetIntersectionPoint(bottomRight, bottomLeft, diagonalStart, diagonalEnd).HasValue)
                    {
                        node.SelectByRectangle();
                        continue;
                    }
                    if (GetIntersectionPoint(bottomLeft, topLeft, start, end).HasValue || GetIntersectionPoint(bottomLeft, topLeft, diagonalStart, diagonalEnd).HasValue)
                    {
                        node.SelectByRectangle();
                        continue;
                    }
                }

                // Nodes that were not caught lose their selection unless Ctrl is held; caught
                // nodes skip this step through continue.
                if (node.IsSelected && !isCtrlPressed)
                {
                    node.Unselect();
                }
            }
        }

        /// <summary>
        /// Возвращает точку пересечения двух отрезков или null, если они не пересекаются
        /// </summary>
        private Point? GetIntersectionPoint(Point start1, Point end1, Point start2, Point end2)
        {
            // Solves start1 + t1*d1 = start2 + t2*d2 with cross products; the denominator is the
            // cross product of the two direction vectors.
            var dx1 = end1.X - start1.X;
            var dy1 = end1.Y - start1.Y;
            var dx2 = end2.X - start2.X;
            var dy2 = end2.Y - start2.Y;

            var denominator = dx1 * dy2 - dx2 * dy1;
            // Zero means the segments are parallel or collinear; they are reported as not
            // intersecting even when they overlap.
            if (denominator == 0)
            {
                return null;
            }

            var t1 = ((start2.X - start1.X) * dy2 - (start2.Y - start1.Y) * dx2) / denominator;
            var t2 = ((start2.X - start1.X) * dy1 - (start2.Y - start1.Y) * dx1) / denominator;

            // Both parameters within 0 to 1 means the crossing lies on both segments. For
            // (0,0)-(2,0) and (1,-1)-(1,1), the denominator is 4, t1 and t2 are 0.5, and the point
            // is (1,0).
            if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
            {
                return new Point { X = start1.X + t1 * dx1, Y = start1.Y + t1 * dy1 };
            }

            return null;
        }

        /// <summary>
        /// Снимает выделение со всех нодов
        /// </summary>
        public void UnselectNodes()
        {
            // ToList takes a snapshot of the selected nodes before Unselect changes IsSelected.
            foreach (var node in _allPlacedViewNodes.Where(x => x.IsSelected).ToList())
            {
                node.Unselect();
            }
        }

        /// <summary>
        /// Удаляет выделенные ноды
        /// </summary>
        public void DeleteSelectedNodes()
        {
            var changes = new List<ChangeDelete>();
            // A snapshot is taken because removal changes the state the filter reads. Nodes stay
            // in the collection until RegisterChange purges those marked removed.
            foreach (var node in _allPlacedViewNodes.Where(x => x.IsSelected).ToList())
            {
                node.Remove();
                changes.Add(new ChangeDelete(node));
            }

            // The whole deletion is one undo batch, sent through the App hook that Initial points
            // at RegisterChange; the batch is sent even when it is empty.
            App.RegisterChangeActions?.Invoke(changes);
        }

        /// <summary>
        /// Запоминает начальные позиции выделенных нодов перед перемещением
        /// </summary>
        private void StartMoveSelectedNodes(object sender, MouseEventArgs e)
        {
            // While rectangle selection is on, a press starts a box, not a move.
            if (RectSelectionMode)
            {
                return;
            }

            // Stored in canvas coordinates; MoveSelectedNodes measures each step from it.
            _startNodeMovePosition = e.GetPosition(_nodePlacement);

            // The pre-move positions of all selected nodes are registered as one batch at press
            // time, so undo returns them to where the drag began. A press with nothing selected
            // registers nothing.
            var changes = new List<ChangeBase>();
            foreach (var node in _allPlacedViewNodes)
            {
                if (!node.IsRemoved && node.IsSelected)
                {
                    changes.Add(new ChangeMove(node, node.CurrentLeft, node.CurrentTop));
                }
            }

            if (changes.Any())
            {
                App.RegisterChangeActions?.Invoke(changes);
            }
        }

        /// <summary>
        /// Перемещает выделенные ноды вслед за мышью
        /// </summary>
        private void MoveSelectedNodes(object sender, MouseEventArgs e)
        {
            // Move events without the left button held are hovering, not dragging.
            if (e.LeftButton == MouseButtonState.Released)
            {
                return;
            }
            if (RectSelectionMode)
            {
                return;
            }

            var position = e.GetPosition(_nodePlacement);
            // The delta is measured from the previous event, not from the press. For example, a
            // reference of (100,100) and a mouse at (110,95) move a node at left 50, top 40 to
            // left 60, top 35.
            var delta = position - _startNodeMovePosition;

            foreach (var node in _allPlacedViewNodes)
            {
                if (!node.IsRemoved && node.IsSelected)
                {
                    node.SetPosition(node.CurrentTop + delta.Y, node.CurrentLeft + delta.X, false);
                }
            }

            // Advancing the reference point keeps the next delta incremental.
            _startNodeMovePosition = position;
        }

        /// <summary>
        /// Отменяет последнее действие
        /// </summary>
        public void GoBack()
        {
            // With an empty stack there is nothing to undo, and the flags stay as they are.
            if (_changesBack.Count == 0)
            {
                return;
            }

            // One pop undoes a whole batch, such as all nodes of one drag or one deletion.
            var changes = _changesBack.Pop();
            var redoChanges = new List<ChangeBase>();
            foreach (var change in changes)
            {
                var node = change.Node;
                // A move or update may refer to an instance that has since been removed and
                // replaced. In that case the live node with the same Id is used instead.
                if (node.IsRemoved && (change.Type == ChangeType.Update || change.Type == ChangeType.Move))
                {
                    node = _allPlacedViewNodes.FirstOrDefault(x => !x.IsRemoved && x.Id == node.Id);
                }

                // ReDo applies the change to the node and returns the change that reverses it,
                // which goes on the redo stack.
                redoChanges.Add(change.ReDo(node));
            }

            _changesForward.Push(redoChanges);
            CanGoForward = _changesForward.Count > 0;
            CanGoBack = _changesBack.Count > 0;
        }

        /// <summary>
        /// Повторяет отмененное действие
        /// </summary>
        public void GoForward()
        {
            if (_changesForward.Count == 0)
            {
                return;
            }

            // Mirrors GoBack: the reversing changes go back on the undo stack. RegisterChange is
            // not called, so the rest of the redo stack survives.
            var changes = _changesForward.Pop();
            var undoChanges = new List<ChangeBase>();
            foreach (var change in changes)
            {
                var node = change.Node;
                if (node.IsRemoved && (change.Type == ChangeType.Update || change.Type == ChangeType.Move))
                {
                    node = _allPlacedViewNodes.FirstOrDefault(x => !x.IsRemoved && x.Id == node.Id);
                }

                undoChanges.Add(change.ReDo(node));
            }

            _changesBack.Push(undoChanges);
            CanGoForward = _changesForward.Count > 0;
            CanGoBack = _changesBack.Count > 0;
        }

        /// <summary>
        /// Обновляет линии связей между нодами
        /// </summary>
        public void UpdateLinkLines()
        {
            foreach (var node in _allPlacedViewNodes)
            {
                // Each node updates only the lines leaving its output, so every line is reached
                // through its source node.
                node.LinesFromOutput.ForEach(l => l.Update());
            }
        }

        /// <summary>
        /// Remembers the output picked for linking; SelectInput consumes and clears it.
        /// </summary>
        private void SelectOutput(NodeItemViewModelBase selectedNodeOutput)
        {
            _selectedNodeOutput = selectedNodeOutput;
        }

        private void SelectInputWithLine(NodeInputViewModel nodeInput)
        {
            SelectInput(nodeInput, true);
        }

        private void SelectInputWithoutLine(NodeInputViewModel nodeInput)
        {
            SelectInput(nodeInput, false);
        }

        /// <summary>
        /// Соединяет вход с выбранным выходом или разрывает существующую связь
        /// </summary>
        private void SelectInput(NodeInputViewModel nodeInput, bool withLine)
        {
            // A free input links to the picked output, if there is one. An output that already
            // feeds this input's owner is not linked again, so one output feeds a given node at
            // most once.
            if (nodeInput.IsFree)
            {
                if (_selectedNodeOutput != null)
                {
                    if (_selectedNodeOutput.NextNodes.Contains(nodeInput.Owner))
                    {
                        return;
                    }

                    nodeInput.SetInput(_selectedNodeOutput, withLine);
                    _selectedNodeOutput.NextNodes.Add(nodeInput.Owner);
                    _selectedNodeOutput.LinesFromOutput.Add(nodeInput.Line);
                }
            }
            else
            {
                // Clicking an occupied input unlinks it from its source, which is read from the
                // input rather than from the current pick.
                _selectedNodeOutput = nodeInput.InputNode;
                nodeInput.RemoveInput();
                _selectedNodeOutput.NextNodes.Remove(nodeInput.Owner);
                _selectedNodeOutput.LinesFromOutput.Remove(nodeInput.Line);
            }

            // The pick is cleared in every case, so each link needs a fresh click on an output.
            _selectedNodeOutput = null;
        }

        /// <summary>
        /// Выполняет код всех нодов
        /// </summary>
        private void ExecuteCode()
        {
            // The progress bar is shown before the run and hidden as soon as Invoke or Raise
            // returns.
            InitProgressBar();

            // Without _revitContext, the graph runs directly on this thread. Otherwise, under
            // CADType.Revit, the same action is handed to _revitContext.Raise.
            if (_revitContext == null)
            {
                ExecuteAction().Invoke();
            }
            else if (App.CADType == CADType.Revit)
            {
                _revitContext.Raise(ExecuteAction());
            }

            CloseProgressBar();
        }

        private Action ExecuteAction()
        {
            return () =>
            {
                // Sinks are live nodes with no downstream nodes, and the run starts from them. The
                // query is lazy, so it is evaluated again by the loop.
                var lastNodes = _allPlacedViewNodes.Where(x => !x.IsRemoved && x.NextNodes.Count == 0);
                if (lastNodes.Any())
                {
                    // The scene is cleared only when there is something to run.
                    Context.ClearScene();

                    foreach (var node in lastNodes)
                    {
                        node.ExecuteNode();
                    }

                    // After all sinks have run, ResetExecuted is called on every listed node so
                    // the next run starts afresh.
                    foreach (var node in _allPlacedViewNodes)
                    {
                        node.ResetExecuted();
                    }
                }
            };
        }

        private void RegisterChange(ChangeBase change)
        {
            // Wraps a single change as a batch of one.
            RegisterChange(new[] { change });
        }

        /// <summary>
        /// Регистрирует действия для возможности отмены
        /// </summary>
        private void RegisterChange(IEnumerable<ChangeBase> change)
        {
            // Any registered edit marks the project unsaved.
            NeedToSave = true;
            _changesBack.Push(change);
            // A new edit invalidates the redo history.
            _changesForward.Clear();

            // Nodes marked removed leave the collection here; the change objects still hold
            // references to them.
            foreach (var removedNode in _allPlacedViewNodes.Where(x => x.IsRemoved).ToList())
            {
                _allPlacedViewNodes.Remove(removedNode);
            }

            CanGoBack = true;
            CanGoForward = false;
        }

        /// <summary>
        /// Code windows are tracked so that CloseAllCodeViews can close all of them.
        /// </summary>
        private void RegisterCodeView(CodeView codeView)
        {
            _allOpenedCodeViews.Add(codeView);
        }

        /// <summary>
        /// Закрывает все открытые окна кода
        /// </summary>
        public void CloseAllCodeViews()
        {
            _allOpenedCodeViews.ForEach(x =>
            {
                x.CloseTotal = true;
                x.Close();
            });
        }

        #endregion // Grid

        #region Progress Bar

        /// <summary>
        /// Индикатор выполнения кода
        /// </summary>
        ProgressBar _nodesProgressBar;

        private void InitProgressBar()
        {
            _nodesProgressBar.Visibility = Visibility.Visible;
            _nodesProgressBar.Value = 0;
            _nodesProgressBar.Minimum = 0;
            // Maximum counts every listed node, including removed ones and nodes that never run.
            _nodesProgressBar.Maximum = _allPlacedViewNodes.Count;
        }

        private void CloseProgressBar()
        {
            _nodesProgressBar.Visibility = Visibility.Hidden;
            _nodesProgressBar.Value = 0;
        }

        private void UpdateProgress(NodeItemViewModelBase node)
        {
            // Called through App.AfterExecutedNode once per executed node. Invoke moves the
            // increment onto the bar's dispatcher and waits for it to finish.
            _nodesProgressBar.Dispatcher.Invoke(() => _nodesProgressBar.Value++, DispatcherPriority.Background);
        }

        #endregion // Progress Bar

        private UserViewModel _currentUser;
        private IRevitContext _revitContext;
        private ProjectService _projectService;
        private UserService _userService;
        private NodesService _nodesService;
        private Panel _nodePlacement;

        #region Menu

        #region UI setting

        /// <summary>
        /// Сетка для пользовательского вида
        /// </summary>
        Grid _userUIplace;

        /// <summary>
        /// Вид
        /// </summary>
        private ModelView<NodeSpaceMode> _selectedNodeSpaceMode;

        private ModelView<NodeSpaceMode> _inputsUISpaceMode;
        private ModelView<NodeSpaceMode> _userUISpaceMode;

        /// <summary>
        /// true - пользовательский вид нужно перестроить при переходе к нему
        /// </summary>
        private bool _needToUpdateUserUISetting;

        ObservableCollection<ModelView<NodeSpaceMode>> _nodeSpaceModeSource;
        /// <summary>
        /// Модели представлений
        /// </summary>
        public ObservableCollection<ModelView<NodeSpaceMode>> NodeSpaceModeSource => _nodeSpaceModeSource;

        /// <summary>
        /// Builds a new list on every read: live nodes that are allowed and chosen for the inputs
        /// view, sorted by Name. The user form and its settings dialog are built from this list.
        /// </summary>
        public List<NodeItemViewModelBase> AllInputsNodes => _allPlacedViewNodes
            .Where(x => !x.IsRemoved && x.CanBeShownInInputs && x.ShowInInputs)
            .OrderBy(x => x.Name)
            .ToList();

        /// <summary>
        /// The mode flags are derived from SelectedNodeSpaceMode, whose setter raises their change
        /// notifications.
        /// </summary>
        public bool IsWorkMode => SelectedNodeSpaceMode.Value == NodeSpaceMode.Work;

        public bool IsInputsMode => SelectedNodeSpaceMode.Value == NodeSpaceMode.Inputs;

        public bool IsUserUIMode => SelectedNodeSpaceMode.Value == NodeSpaceMode.UserUI;

        public ModelView<NodeSpaceMode> SelectedNodeSpaceMode
        {
            get => _selectedNodeSpaceMode;
            set
            {
                _selectedNodeSpaceMode = value;
                RaisePropertyChanged(nameof(SelectedNodeSpaceMode));
                RaisePropertyChanged(nameof(IsWorkMode));
                RaisePropertyChanged(nameof(IsInputsMode));
                RaisePropertyChanged(nameof(IsUserUIMode));

                // The user form is rebuilt only when its mode is entered after the nodes changed.
                // Entering it again without changes reuses the controls already built.
                if (IsUserUIMode && _needToUpdateUserUISetting)
                {
                    LoadUserUI();
                    _needToUpdateUserUISetting = false;
                }
            }
        }

        /// <summary>
        /// Обновляет вид в зависимости от текущего пользователя и скрытия кода
        /// </summary>
        public void UpdateViewSettings(UserViewModel currentUser)
        {
            _currentUser = currentUser;
            CanShowCode = true;

            // A project without an author is adopted by the current user, if there is one.
            if (!AuthorId.HasValue)
            {
                AuthorId = currentUser?.User.Id;
            }

            // Hidden code stays visible only to the author. Anyone else gets the user-form mode
            // listed and the code view blocked.
            if (IsCodeHide && (currentUser == null || currentUser.User.Id != AuthorId))
            {
                UpdateUserUISettingView(false);
                CanShowCode = false;
            }

            // Mode choice: the code view when allowed, otherwise the user form if one exists,
            // otherwise the inputs list.
            if (CanShowCode)
            {
                _nodePlacement.Visibility = Visibility.Visible;
                foreach (var node in _allPlacedViewNodes)
                {
                    // Lines are refreshed because the canvas may just have been made visible.
                    node.LinesFromOutput?.ForEach(l => l?.Update());
                }
                SelectedNodeSpaceMode = NodeSpaceModeSource.FirstOrDefault();
            }
            else if (UISetting != null)
            {
                SelectedNodeSpaceMode = _userUISpaceMode;
            }
            else
            {
                SelectedNodeSpaceMode = _inputsUISpaceMode;
            }

            // Hiding is offered only to the signed-in author, and only while the code is not yet
            // hidden.
            HideCodeButton.IsEnabled = currentUser?.User != null && currentUser.User.Id == AuthorId && !IsCodeHide;
        }

        /// <summary>
        /// Скрывает код проекта
        /// </summary>
        private async void HideCode()
        {
            // Hiding needs a positive balance; the user service call below returns the updated
            // balance.
            if (_currentUser.Balance <= 0)
            {
                CommonViewService.ShowMessage("Недостаточно средств");
                return;
            }

            if (CommonViewService.AskUserToHideProject(IsCodeHide))
            {
                try
                {
                    // A project that was never saved has no Id yet, so one is created for the user
                    // service to record.
                    if (!Id.HasValue)
                    {
                        Id = Guid.NewGuid();
                    }
                    var user = await _userService.SetProjectCodeHide(Id.Value, _currentUser.User);
                    _currentUser.Balance = user.Balance;
                    // Saving with true sets IsCodeHide through SetIsCodeHide and writes the hidden
                    // flag to the file.
                    SaveProject(true);
                }
                catch (Exception ex)
                {
                    // On any failure in the call or the save, IsCodeHide is cleared and the
                    // message is shown.
                    IsCodeHide = false;
                    CommonViewService.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Открывает окно настройки пользовательского интерфейса
        /// </summary>
        private void UpdateUISetting()
        {
            // The form requires a saved project with at least one node in the inputs view.
            if (string.IsNullOrEmpty(Path))
            {
                CommonViewService.ShowMessage("Сохраните проект и разместите ноды.");
                return;
            }

            if (!AllInputsNodes.Any())
            {
                CommonViewService.ShowMessage("Нет подходящих нодов для отображения.");
                return;
            }

            // Without an existing setting, a default one is built from the inputs and the path.
            var currentSetting = UISetting ?? UISettingService.CreateDefault(AllInputsNodes, Path);
            // DeleteUISetting is handed to the dialog as its delete action. isDeleted reports that
            // it was used, and in that case nothing is applied.
            var (setting, isDeleted) = CommonViewService.OpenDialogUserUISetWindow(AllInputsNodes, DeleteUISetting, currentSetting);

            if (setting != null && !isDeleted)
            {
                // Applying marks the project unsaved, rebuilds the form now and switches to its
                // mode.
                UISetting = setting;
                LoadUserUI();
                UpdateUserUISettingView(true);
            }
        }

        /// <summary>
        /// Удаляет настройку пользовательского интерфейса
        /// </summary>
        private void DeleteUISetting()
        {
            if (CommonViewService.AskAreYouSure() == MessageBoxResult.Yes)
            {
                // Clearing the setting also removes its mode, falls back to the first mode and
                // empties the form grid.
                UISetting = null;
                if (NodeSpaceModeSource.Contains(_userUISpaceMode))
                {
                    NodeSpaceModeSource.Remove(_userUISpaceMode);
                }
                SelectedNodeSpaceMode = NodeSpaceModeSource.FirstOrDefault();
                _userUIplace.Children.Clear();
            }
        }

        /// <summary>
        /// Lists the user-form mode once a setting exists, and with moveToUserUI also switches to
        /// it. Without a setting nothing happens.
        /// </summary>
        private void UpdateUserUISettingView(bool moveToUserUI = false)
        {
            if (UISetting == null)
            {
                return;
            }

            if (!NodeSpaceModeSource.Contains(_userUISpaceMode))
            {
                NodeSpaceModeSource.Add(_userUISpaceMode);
            }

            if (moveToUserUI && SelectedNodeSpaceMode != _userUISpaceMode)
            {
                SelectedNodeSpaceMode = _userUISpaceMode;
            }
        }

        /// <summary>
        /// Строит пользовательский интерфейс по настройке
        /// </summary>
        private void LoadUserUI()
        {
            if (UISetting == null)
            {
                return;
            }

            // Replaces the form with one freshly translated from the setting and the current
            // inputs.
            _userUIplace.Children.Clear();
            _userUIplace.Children.Add(UISettingService.TranslateSettingToXAML(AllInputsNodes, UISetting));
        }

        #endregion // UI setting

        #region Project

        /// <summary>
        /// Открывает перетащенный файл проекта
        /// </summary>
        public void OpenDropProject(string path)
        {
            // The load is started without awaiting. Path is set first because ShowLoadedProject
            // reads it.
            Path = path;
            ShowLoadedProject(true);
        }

        /// <summary>
        /// Загружает проект из файла и отображает его
        /// </summary>
        /// <param name="reload">true - очистить текущий проект перед загрузкой</param>
        private async Task ShowLoadedProject(bool reload)
        {
            // A reload clears everything left from the previous project, including the undo
            // history and the console.
            if (reload)
            {
                _allPlacedViewNodes.Clear();
                _nodePlacement.Children.Clear();
                _lastCreatedNode = null;
                Context.ClearScene();
                ConsoleView.Clear();
                _changesBack.Clear();
                _changesForward.Clear();
                CanGoBack = false;
                CanGoForward = false;
                // The previous project's user form goes; the mode list is left on its first mode.
                SelectedNodeSpaceMode = NodeSpaceModeSource.FirstOrDefault();
                NodeSpaceModeSource.Remove(_userUISpaceMode);
                _userUIplace.Children.Clear();
            }

            // A null result from LoadProject aborts the load with a message; when reloading, the
            // cleared state from above remains.
            var project = _projectService.LoadProject(Path);
            if (project == null)
            {
                CommonViewService.ShowMessage("Проект не может быть открыт");
                Path = string.Empty;
                return;
            }

            Id = project.Id;
            AuthorId = project.AuthorId;
            IsCodeHide = project.IsCodeHide;
            Is3DOpen = project.Is3DOpen ?? true;
            UISetting = project.UserUISetting;
            // The two setters above mark the project changed; a project just loaded is not.
            NeedToSave = false;
            // The saved scroll and zoom are applied at the end, after the nodes exist.
            var workViewSet = project.WorkPlaceSetting;

            // The canvas stays hidden while the nodes are rebuilt; UpdateViewSettings shows it
            // again when the code may be shown.
            _nodePlacement.Visibility = Visibility.Hidden;
            try
            {
                // Node views are created through CreateNodeViewElement, so each one lands in
                // _allPlacedViewNodes just as when it is added by hand.
                _projectService.UpdateViewFromLoadedFile(project, _searchNodeEngine, CreateNodeViewElement, SelectOutput, SelectInputWithLine, _nodePlacement);
            }
            catch (Exception ex)
            {
                // The project is shown as far as it loaded, under no path, so a save does not
                // overwrite its file.
                CommonViewService.ShowMessage(ex.Message);
                Path = string.Empty;
            }

            if (IsCodeHide)
            {
                try
                {
                    // A hidden flag from the file is checked with the user service, whose answer
                    // replaces it. If the check fails, the file's flag is kept.
                    IsCodeHide = await _userService.IsProjectHided(Id.Value);
                }
                catch (Exception ex)
                {
                    CommonViewService.ShowMessage(ex.Message);
                }
            }

            if (UISetting != null)
            {
                // The form is built now so it is ready if UpdateViewSettings selects its mode.
                LoadUserUI();
            }

            if (reload)
            {
                foreach (var placedNode in _allPlacedViewNodes)
                {
                    // On reload, each node's outgoing lines are updated when its view raises
                    // Loaded.
                    placedNode.NodeItemView.Loaded += (s, e) => placedNode.LinesFromOutput?.ForEach(l => l?.Update());
                }
            }

            UpdateViewSettings(_currentUser);

            // Scroll and zoom are restored only when this user may see the canvas.
            if (workViewSet != null && !IsCodeHide)
            {
                _mainWindow.scrollViewer.ScrollToHorizontalOffset(workViewSet.OffsetX);
                _mainWindow.scrollViewer.ScrollToVerticalOffset(workViewSet.OffsetY);
                _mainWindow.scaleTransform.ScaleX = workViewSet.Scale;
                _mainWindow.scaleTransform.ScaleY = workViewSet.Scale;
            }
        }

        /// <summary>
        /// Сохраняет проект
        /// </summary>
        public void SaveProject(bool isCodeHide = false)
        {
            // A project without an Id is saved as a new file under a fresh Id.
            if (!Id.HasValue)
            {
                Id = Guid.NewGuid();
                SaveAsProject(isCodeHide);
                return;
            }

            // The plain Save command passes false, so an author saving a hidden project is warned
            // and the flag is cleared.
            SetIsCodeHide(isCodeHide);

            var viewSetting = new WorkPlaceViewSetting
            {
                Scale = _mainWindow.scaleTransform.ScaleX,
                OffsetX = _mainWindow.scrollViewer.HorizontalOffset,
                OffsetY = _mainWindow.scrollViewer.VerticalOffset
            };

            // The current path is passed. An empty path back from the service leaves Path
            // unchanged and NeedToSave true.
            var savedPath = _projectService.SaveProject(Id.Value, AuthorId, IsCodeHide, Is3DOpen, _allPlacedViewNodes, UISetting, viewSetting, Path);
            if (!string.IsNullOrEmpty(savedPath))
            {
                Path = savedPath;
                NeedToSave = false;
            }
            UpdateViewSettings(_currentUser);
        }

        /// <summary>
        /// Сохраняет проект в новый файл
        /// </summary>
        private void SaveAsProject(bool isCodeHide = false)
        {
            SetIsCodeHide(isCodeHide);

            var viewSetting = new WorkPlaceViewSetting
            {
                Scale = _mainWindow.scaleTransform.ScaleX,
                OffsetX = _mainWindow.scrollViewer.HorizontalOffset,
                OffsetY = _mainWindow.scrollViewer.VerticalOffset
            };

            if (!Id.HasValue)
            {
                Id = Guid.NewGuid();
            }

            // Unlike SaveProject, string.Empty is passed instead of Path.
            var savedPath = _projectService.SaveProject(Id.Value, AuthorId, IsCodeHide, Is3DOpen, _allPlacedViewNodes, UISetting, viewSetting, string.Empty);
            if (!string.IsNullOrEmpty(savedPath))
            {
                Path = savedPath;
                NeedToSave = false;
            }

            UpdateViewSettings(_currentUser);
        }

        /// <summary>
        /// Устанавливает признак скрытия кода (только для автора проекта)
        /// </summary>
        private void SetIsCodeHide(bool isCodeHide)
        {
            // Only the author changes the hidden flag; for anyone else it stays as loaded. With no
            // user and no author, null equals null and the check passes.
            if (_currentUser?.User.Id != AuthorId)
            {
                return;
            }

            if (isCodeHide)
            {
                IsCodeHide = true;
                return;
            }

            if (IsCodeHide)
            {
                CommonViewService.ShowMessageIfCodeWasHidden();
                IsCodeHide = false;
            }
        }

        private void OpenProject()
        {
            // An empty path leaves the current project open unchanged.
            var path = _projectService.OpenFile();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            Path = path;
            ShowLoadedProject(true);
        }

        /// <summary>
        /// Сохраняет текущий проект и создает новый
        /// </summary>
        private void CreateProject()
        {
            // The current project is saved first through SaveProject, under its own path or as a
            // new file when it has no Id.
            SaveProject(false);

            // Node views are removed before the list is cleared.
            foreach (var node in _allPlacedViewNodes)
            {
                node.Remove();
            }

            _allPlacedViewNodes.Clear();
            _changesBack.Clear();
            _changesForward.Clear();
            CanGoBack = false;
            CanGoForward = false;
            Context.ClearScene();
            ConsoleView.Clear();
            Path = string.Empty;
            Id = Guid.NewGuid();
            // The new project is the current user's, with its code shown and no user form.
            AuthorId = null;
            IsCodeHide = false;
            UISetting = null;
            NeedToSave = false;
            _nodePlacement.Visibility = Visibility.Visible;
            // UpdateViewSettings runs before the mode removal, so the first mode is already
            // selected when the user-form mode leaves the list.
            UpdateViewSettings(_currentUser);
            NodeSpaceModeSource.Remove(_userUISpaceMode);
            _userUIplace.Children.Clear();
        }

        #endregion // Project
        #endregion // Menu
    }
}
