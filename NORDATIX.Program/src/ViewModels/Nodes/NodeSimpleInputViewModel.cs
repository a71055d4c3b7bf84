/*
 * A generic node that holds one user-entered value of type T and has no visible input ports. Its
 * result is that value, unless SetHiddenInput has created a hidden input and a node has been wired
 * to it; then the wired node's result is used. Setting the value through the property or through
 * SetInputValue raises change notification and resets the executed state.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeSimpleInputViewModel<T>
        : NodeItemViewModelBase,
        INodeWithInput<T>
    {
        private T _inputValue;

        public T InputValue
        {
            get => _inputValue;
            set
            {
                _inputValue = value;
                RaisePropertyChanged("InputValue");
                // Resetting on every set marks the node for re-execution, so the next run picks up
                // the new value.
                ResetExecuted();
            }
        }
        public object GetInputValue() => InputValue;
        public NodeInputViewModel HiddenInput { get; private set; }
        public void SetHiddenInput()
        {
            HiddenInput = new NodeInputViewModel(Name, typeof(T), NodePlacement);
        }
        public void SetInputValue(object value)
        {
            // The cast throws InvalidCastException when value is not a T, and
            // NullReferenceException when value is null and T is a value type such as double.
            InputValue = (T)value;
        }

        public NodeSimpleInputViewModel(Func<UserControl> createNodeItemView, System.Windows.Controls.Panel nodePlacement,
                                        NodeInfo nodeInfo,
                                        System.Action<NodeInputViewModel> selectInput,
                                        System.Action<NodeItemViewModelBase> selectOutput,
                                        System.Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                        bool isPlaceOnView)
            : base(nodeInfo, createNodeItemView, nodePlacement, isPlaceOnView, new List<NodeInputViewModel>(), selectInput, selectOutput, actionAfterRecreation)
        {
        }

        protected override void Execute()
        {
            T result = InputValue;
            if (HiddenInput != null && HiddenInput.InputNode != null)
            {
                // Reads the wired node's existing Result without executing that node, so its
                // result must already be set and must hold a T.
                result = (T)HiddenInput.InputNode.Result.Value;
            }
            Result = new NodeResult(result);
        }

        public override List<NodeValue> GetValues()
        {
            List<NodeValue> values = new List<NodeValue>();
            // Only string, double and bool values are saved, under the name "InputValue"; for any
            // other T the list comes back empty.
            if (this is INodeWithInput<string> t1)
            {
                values.Add(new NodeValue { PropName = "InputValue", Value = t1.InputValue });
            }
            else if (this is INodeWithInput<double> t2)
            {
                values.Add(new NodeValue { PropName = "InputValue", Value = t2.InputValue });
            }
            else if (this is INodeWithInput<bool> t3)
            {
                values.Add(new NodeValue { PropName = "InputValue", Value = t3.InputValue });
            }

            return values;
        }

        public override NodeItemViewModelBase Copy()
        {
            // InputValue and HiddenInput are not handed to the new instance.
            return new NodeSimpleInputViewModel<T>(_createNodeItemView, NodePlacement, NodeInfo.Copy(),
                                        _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
