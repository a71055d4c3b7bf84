/*
 * Base view model for one node on the graph canvas. It owns the node's WPF view, its input slots
 * and the lines drawn from its output, and subclasses supply the node's behaviour through Execute
 * and Copy. The constructor builds the commands and then calls CreateView, which adds the view to
 * NodePlacement with this object as its DataContext. ExecuteNode runs Execute at most once until
 * ResetExecuted is called. RunInputsNodes pulls upstream results through that same memoized call,
 * so a subclass that uses it evaluates each upstream node no more than once per reset. Renames and
 * deletions are reported through App hooks, and ToSave flattens the node and its links into Ids.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Changes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal abstract class NodeItemViewModelBase : ViewModelBase, INodeResult
    {
        /// <summary>
        /// SetId overwrites this value when a node is recreated, so the replacement keeps the
        /// identity that ToSave writes into other nodes' link lists.
        /// </summary>
        public Guid Id { get; private set; }
        public bool IsRemoved { get; private set; }
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public NodeInfo NodeInfo { get; }
        private NodeResult _result;
        public NodeResult Result
        {
            get => _result;
            protected set
            {
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }

        /// <summary>
        /// Starts as the success code, and ExecuteNode puts it back after every successful run.
        /// </summary>
        private string _errorMsg = Constants.Code_Succeeded;
        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                _errorMsg = value;
                RaisePropertyChanged(nameof(ErrorMsg));
            }
        }

        private bool _isFailed;
        public bool IsFailed
        {
            get => _isFailed;
            set
            {
                _isFailed = value;
                RaisePropertyChanged(nameof(IsFailed));
            }
        }

        private bool _isMovable = true;
        public bool IsMovable
        {
            get => _isMovable;
            set
            {
                _isMovable = value;
                RaisePropertyChanged(nameof(IsMovable));
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            private set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
        private bool _showInInputs;
        public bool ShowInInputs
        {
            get => _showInInputs;
            set
            {
                _showInInputs = value;
                RaisePropertyChanged(nameof(ShowInInputs));
                RaisePropertyChanged(nameof(HideFromInputsCommandView));
                // Toggling through HideShowFromInputsCommand also refreshes the command label and
                // notifies app-wide listeners through App.ShowInputChanged.
                App.ShowInputChanged?.Invoke();
            }
        }
        /// <summary>
        /// True only when the node was constructed with no inputs; the CollectionChanged handler
        /// sets it to false as soon as any input is added later.
        /// </summary>
        public bool CanBeShownInInputs { get; protected set; }
        public string HideFromInputsCommandView => ShowInInputs ? "Скрыть" : "Показать";

        /// <summary>
        /// This is the memo flag for ExecuteNode; it is set only after a successful Execute.
        /// </summary>
        public bool IsExecuted { get; protected set; }
        public bool WasMoved { get; protected set; }

        /// <summary>
        /// NextNodes holds the downstream nodes fed by this output, and LinesFromOutput holds the
        /// lines drawn from it; Remove and UpdatePositionWithPause walk both.
        /// </summary>
        public ObservableCollection<NodeItemViewModelBase> NextNodes { get; } = new ObservableCollection<NodeItemViewModelBase>();
        public ObservableCollection<NodeInputViewModel> ViewInputs { get; protected set; }
        public List<LineForNodes> LinesFromOutput { get; } = new List<LineForNodes>();

        public UserControl NodeItemView { get; private set; }
        public double CurrentTop { get; private set; } = 0d;
        public double CurrentLeft { get; private set; } = 0d;

        public RelayCommand SetOutputCommand { get; }
        public RelayCommand<NodeInputViewModel> SetInputCommand { get; }

        public RelayCommand SetUserNameCommand { get; }
        public RelayCommand HideShowFromInputsCommand { get;}
        public RelayCommand CopyNodeCommand { get; }
        public bool IsNodeExist { get; protected set; } = true;
        /// <summary>
        /// When this is false, CreateView returns early and NodeItemView stays null, yet
        /// SetPosition, Remove and ToSave use the view directly.
        /// </summary>
        protected bool _isPlaceOnView = true;

        protected Panel NodePlacement;
        protected Func<UserControl> _createNodeItemView;
        protected Action<NodeInputViewModel> _selectInput;
        protected Action<NodeItemViewModelBase> _selectOutput;
        /// <summary>
        /// Receives the old node and its replacement; the old node is null when the call comes from
        /// CopyNode.
        /// </summary>
        protected Action<NodeItemViewModelBase, NodeItemViewModelBase> _actionAfterRecreation;

        public NodeItemViewModelBase(NodeInfo nodeInfo, Func<UserControl> createNodeItemView, Panel nodePlacement, bool isPlaceOnView, IEnumerable<NodeInputViewModel> viewInputs, Action<NodeInputViewModel> selectInput, Action<NodeItemViewModelBase> selectOutput, Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation)
        {
            Id = Guid.NewGuid();
            NodeInfo = nodeInfo;
            NodePlacement = nodePlacement;
            // The inputs are copied into a new collection, and each one gets this node as its
            // owner along with the selection callback.
            ViewInputs = new ObservableCollection<NodeInputViewModel>(viewInputs);
            Name = nodeInfo.NodeName;
            CanBeShownInInputs = ViewInputs.Count == 0;
            ShowInInputs = CanBeShownInInputs;
            foreach (var input in ViewInputs)
            {
                input.SetOwner(this, selectInput);
            }
            // Only added items are handled here; removing an input leaves CanBeShownInInputs
            // unchanged.
            ViewInputs.CollectionChanged += new NotifyCollectionChangedEventHandler((object s, NotifyCollectionChangedEventArgs e) =>
            {
                if (e.NewItems is null)
                {
                    return;
                }
                foreach (NodeInputViewModel input in e.NewItems)
                {
                    input.SetOwner(this, selectInput);
                }
                CanBeShownInInputs = false;

            });

            _createNodeItemView = createNodeItemView;
            _selectInput = selectInput;
            _selectOutput = selectOutput;
            _actionAfterRecreation = actionAfterRecreation;
            _isPlaceOnView = isPlaceOnView;
            SetOutputCommand = new RelayCommand(SetOutput);
            SetInputCommand = new RelayCommand<NodeInputViewModel>(SetInput);
            SetUserNameCommand = new RelayCommand(ChangeNodeName);
            HideShowFromInputsCommand = new RelayCommand(() =>
            {
                ShowInInputs = !ShowInInputs;
            });
            CopyNodeCommand = new RelayCommand(CopyNode);
            // CreateView runs last so that the commands exist before the view binds to this
            // DataContext. Because a base constructor finishes before a subclass constructor body
            // starts, subclasses already see NodeItemView set, or null when the node is not
            // placed.
            CreateView();
        }

        public void SetId(Guid id)
        {
            Id = id;
        }

        private void CreateView()
        {
            if (!_isPlaceOnView)
            {
                return;
            }
            NodeItemView = _createNodeItemView?.Invoke();
            NodeItemView.DataContext = this;
            // Left button down selects the node and left button up unselects it; a double-click
            // goes to the Shift-gated removal handler.
            NodeItemView.MouseLeftButtonDown += SelectNode;
            NodeItemView.MouseLeftButtonUp += UnSelectNode;
            NodeItemView.MouseDoubleClick += Remove;
            NodePlacement.Children.Add(NodeItemView);
            IsSelected = false;
            foreach (NodeInputViewModel input in ViewInputs)
            {
                input.RemoveInput();
            }
            // Marks the node as live on the canvas; Remove sets it back to true.
            IsRemoved = false;
        }
        public abstract NodeItemViewModelBase Copy();

        protected abstract void Execute();
        public void ExecuteNode()
        {
            try
            {
                // The return inside the try skips App.AfterExecutedNode, so that callback fires
                // only when Execute actually ran, whether it succeeded or failed.
                if (IsExecuted)
                {
                    return;
                }
                Execute();
                // Set only after Execute returns without throwing, so a failed node stays
                // unexecuted and is retried on the next ExecuteNode call.
                IsExecuted = true;
                ErrorMsg = Constants.Code_Succeeded;
                IsFailed = false;
            }
            catch (Exception e)
            {
                // Exceptions do not propagate to callers; they are recorded in ErrorMsg and
                // IsFailed. When a console exists, the node name, the message, the stack trace and
                // a separator are written to it.
                ErrorMsg = e.Message;
                IsFailed = true;
                if (!(App.ConsoleView is null))
                {
                    App.ConsoleView.Error(Name);
                    App.ConsoleView.Error(ErrorMsg);
                    if (e.StackTrace != null)
                    {
                        App.ConsoleView.Error(e.StackTrace);
                    }
                    App.ConsoleView.Write("-----------------");
                }
            }
            App.AfterExecutedNode?.Invoke(this);
        }

        /// <summary>
        /// Clears only this node's flag. Each node has to be reset before a rerun, or its cached
        /// Result is reused.
        /// </summary>
        public void ResetExecuted()
        {
            IsExecuted = false;
        }

        public NodeItemViewModelBase RecreateNodeElement()
        {
            // Copy builds a fresh node with a new Guid, so the old Id and the current position are
            // applied before the callback receives both nodes.
            NodeItemViewModelBase newNode = Copy();
            newNode.SetId(Id);
            newNode.SetPosition(CurrentTop, CurrentLeft);
            _actionAfterRecreation?.Invoke(this, newNode);
            return newNode;
        }

        public void SetNewResult(object result)
        {
            Result = new NodeResult(result);
        }

        /// <summary>
        /// Teardown order: detach downstream nodes, then drop upstream links, then remove this
        /// node's own output lines, and finally remove the view.
        /// </summary>
        public void Remove()
        {
            //Уведомляем зависимости об удалении выходной ноды, если такие есть
            foreach (NodeItemViewModelBase node in NextNodes)
            {
                node.ViewInputs.FirstOrDefault(x => x.InputNode == this).RemoveInput();
            }
            NextNodes.Clear();

            //Удаляем всех зависимости
            foreach (NodeInputViewModel input in ViewInputs)
            {
                // For each input, this node is taken out of the upstream node's NextNodes, and any
                // upstream line that ends at one of this node's inputs is dropped.
                input.InputNode?.NextNodes.Remove(this);
                input.InputNode?.LinesFromOutput.RemoveAll(x => x.Input.Owner == this);
                input.RemoveInput();
            }

            foreach (LineForNodes line in LinesFromOutput)
            {
                line.Remove();
            }
            LinesFromOutput.Clear();

            //Удаляем из отображения
            NodePlacement.Children.Remove(NodeItemView);
            NodeItemView.MouseLeftButtonDown -= SelectNode;
            NodeItemView.MouseLeftButtonUp -= UnSelectNode;
            IsSelected = false;
            IsRemoved = true;
        }

        public void SetPosition(double y, double x, bool withPause = false)
        {
            // The comparison uses the requested values before clamping. A node at left 0 asked to
            // go to x = -10 gets WasMoved = true, yet its position stays at 0.
            if (CurrentTop != y || CurrentLeft != x)
            {
                WasMoved = true;
            }
            // Negative coordinates are clamped to zero; for example, y = -5 and x = 30 give top 0
            // and left 30.
            CurrentTop = y < 0 ? 0d : y;
            CurrentLeft = x < 0 ? 0d : x;
            Canvas.SetTop(NodeItemView, CurrentTop);
            Canvas.SetLeft(NodeItemView, CurrentLeft);
            Panel.SetZIndex(NodeItemView, 2);
            // This call is not awaited. Without withPause the method has no await, so the lines
            // update before SetPosition returns; with withPause they update after a 1 ms delay.
            UpdatePositionWithPause(withPause);
        }

        public void SelectByRectangle()
        {
            IsSelected = true;
        }
        public void Unselect()
        {
            IsSelected = false;
        }

        protected List<NodeResult> RunInputsNodes()
        {
            // The result has one entry per input, in ViewInputs order, with null for an
            // unconnected input. For three inputs with the second one unconnected, it returns
            // [A.Result, null, C.Result].
            var nodeInputParams = ViewInputs.Select(x => x.InputNode);
            var inputParams = new List<NodeResult>();
            foreach (var inputNode in nodeInputParams)
            {
                if (inputNode is null)
                {
                    inputParams.Add(null);
                    continue;
                }
                // ExecuteNode is memoized and never throws, so an upstream node that failed still
                // contributes whatever Result it currently holds.
                inputNode.ExecuteNode();
                inputParams.Add(inputNode.Result);
            }
            return inputParams;
        }

        private async Task UpdatePositionWithPause(bool withPause)
        {
            if (withPause)
            {
                await Task.Delay(1);
            }
            // Both ends are refreshed: the lines coming into this node's inputs and the lines
            // leaving its output.
            Dispatcher.CurrentDispatcher.Invoke(() => {
                foreach (NodeInputViewModel input in ViewInputs)
                {
                    input.Line?.Update();
                }
                foreach (LineForNodes line in LinesFromOutput)
                {
                    line.Update();
                }
            });
        }

        private void Remove(object s, MouseButtonEventArgs e)
        {
            // A double-click deletes the node only while a Shift key is held. The deletion is
            // registered as a ChangeDelete after Remove has detached everything.
            if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                return;
            }
            Remove();
            ChangeDelete deleteAction = new ChangeDelete(this);
            App.RegisterChangeAction?.Invoke(deleteAction);
        }

        private void SetOutput()
        {
            _selectOutput?.Invoke(this);
        }
        private void SetInput(NodeInputViewModel selectedInput)
        {
            _selectInput?.Invoke(selectedInput);
        }

        private void SelectNode(object s, MouseButtonEventArgs e)
        {
            // Nodes that are not movable ignore mouse selection; SelectByRectangle still selects
            // them.
            if (!IsMovable)
            {
                return;
            }
            IsSelected = true;
        }
        
        private void UnSelectNode(object s, MouseButtonEventArgs e)
        {
            if (!IsMovable)
            {
                return;
            }
            //Не отменяем выделение при зажатом Ctrl
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
                
            Unselect();
        }

        private void ChangeNodeName()
        {
            (bool flag, string newName) = CommonViewService.GetStrFromUser("Новое имя", Name);
            // When GetStrFromUser returns a false flag, the name is left unchanged and no change
            // is recorded.
            if (!flag)
            {
                return;
            }
            // The change is recorded before the assignment, so the record holds the previous name.
            ChangeUpdate onChangeAction = new ChangeUpdate(this, nameof(Name), Name);
            App.RegisterChangeAction?.Invoke(onChangeAction);
            Name = newName;
        }
        /// <summary>
        /// Subclasses override this to list the property values that need saving; the base node has
        /// none.
        /// </summary>
        public virtual List<NodeValue> GetValues()
        {
            return new List<NodeValue>();
        }
        public NodeToSave ToSave()
        {
            GetValues();
            // The position is read from the view's Canvas attached properties. Inputs keeps one
            // entry per input, with a null Id for an unconnected slot, so its order matches
            // ViewInputs.
            return new NodeToSave()
            { 
                Id = Id,
                NodeInfo = NodeInfo,
                UserNodeName = Name,
                PositionX = Canvas.GetLeft(NodeItemView),
                PositionY = Canvas.GetTop(NodeItemView),
                ShowInInputs = ShowInInputs,
                NextNodes = NextNodes.Select(x => x.Id).ToList(),
                Inputs = ViewInputs.Select(x => x.InputNode?.Id).ToList(),
                Values = GetValues()
            };
        }

        private void CopyNode()
        {
            NodeItemViewModelBase newNode = Copy();
            // The copy keeps the new Guid it got from Copy and is placed 20 units below and to the
            // right of the original.
            newNode.SetPosition(CurrentTop + 20, CurrentLeft + 20);
            _actionAfterRecreation?.Invoke(null, newNode);
        }
    }
}
