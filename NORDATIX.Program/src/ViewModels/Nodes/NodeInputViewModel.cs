using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    /// <summary> Входной порт ноды </summary>
    internal class NodeInputViewModel : ViewModelBase
    {
        /// <summary>
        /// A port holds at most one source node. IsFree is true exactly when no source is set
        /// through SetInput.
        /// </summary>
        private NodeItemViewModelBase _inputNode;
        private Panel _nodePlacement;
        private Action<NodeInputViewModel> _selectInput;
        private bool _isFree = true;

        /// <summary> Имя </summary>
        public string Name { get; }

        /// <summary>Тип входного порта</summary>
        public Type InputType { get; }

        /// <summary> Пустой ли порт? </summary>
        public bool IsFree
        {
            get => _isFree;
            private set
            {
                _isFree = value;
                RaisePropertyChanged(nameof(IsFree));
            }
        }

        /// <summary> Нод, подключенный к этому порту </summary>
        public NodeItemViewModelBase InputNode
        {
            get => _inputNode;
            private set
            {
                _inputNode = value;
                RaisePropertyChanged(nameof(InputNode));
            }
        }

        /// <summary> Нод, к которому принадлежит этот порт </summary>
        public NodeItemViewModelBase Owner { get; set; }

        /// <summary> Линия, которая рисуется между нодами, если подключен нод </summary>
        public LineForNodes Line { get; set; }

        /// <summary> Представление порта </summary>
        public NodeInputView InputView { get; private set; }

        /// <summary> Команда для выбора порта ввода для соединения нодов </summary>
        public RelayCommand<object> SelectInputCommand { get; private set; }

        public NodeInputViewModel(string name, Type inputType, Panel nodePlacement)
        {
            Name = name;
            InputType = inputType;
            _nodePlacement = nodePlacement;
        }

        /// <summary> Задать входной нод </summary>
        /// <param name="node"> Нод </param>
        public void SetInput(NodeItemViewModelBase node, bool withLine = true)
        {
            // InputNode is assigned before the line is built, because LineForNodes takes
            // _inputNode. With withLine false, any existing Line is kept as it was.
            IsFree = false;
            InputNode = node;
            if (withLine)
                Line = new LineForNodes(_inputNode, this, _nodePlacement);
        }

        /// <summary> Удаление нода, подключенного к это порту </summary>
        public void RemoveInput()
        {
            // The drawn line is removed before the references are cleared. Only this side is
            // reset: the source node's followers and lines are left as they are.
            Line?.Remove();
            InputNode = null;
            Line = null;
            IsFree = true;
        }

        /// <summary> Задать нод, которому порт принадлежит </summary>
        /// <param name="owner"> Нод, которому принадлежит порт </param>
        /// <param name="selectInput"> Действия по выбору порта для соединения </param>
        public void SetOwner(NodeItemViewModelBase owner, Action<NodeInputViewModel> selectInput)
        {
            SetOwner(owner);
            _selectInput = selectInput;
            // SelectInputCommand exists only after this overload. The one-argument SetOwner leaves
            // it null.
            SelectInputCommand = new RelayCommand<object>(SelectInput);
        }


        /// <summary> Задать нод, которому порт принадлежит </summary>
        /// <param name="owner"> Нод, которому принадлежит порт </param>
        public void SetOwner(NodeItemViewModelBase owner)
        {
            Owner = owner;
        }

        /// <summary> Задать представление порта </summary>
        /// <param name="inputView"> Представление порта </param>
        public void SetInputView(NodeInputView inputView)
        {
            InputView = inputView;
        }

        /// <summary> Команда для выбора порта ввода для соединения нодов </summary>
        private void SelectInput(object sender)
        {
            // The clicked view replaces InputView, which becomes null if sender is not a
            // NodeInputView.
            InputView = sender as NodeInputView;
            _selectInput?.Invoke(this);
        }

        /// <summary>
        /// Only name, type and placement are copied. The copy has no owner, source, line, view or
        /// command.
        /// </summary>
        public NodeInputViewModel Copy()
        {
            return new NodeInputViewModel(Name, InputType, _nodePlacement);
        }
    }
}
