/*
 * Numeric source node. Its output is InputValue, or, once SetHiddenInput has created a hidden
 * input, the value held by the node connected to that input. Min, Max and Step start at 0, 1000
 * and 100, and together with InputValue they are the values handed over for saving.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeNumberSliderViewModel : NodeItemViewModelBase, INodeWithInput<double>
    {
        private double _inputValue;
        public double InputValue
        {
            get => _inputValue;
            set
            {
                _inputValue = value;
                RaisePropertyChanged(nameof(InputValue));
            }
        }
        public object GetInputValue()
        {
            return InputValue;
        }
        private double _min;
        public double Min
        {
            get => _min;
            set {
                _min = value;
                RaisePropertyChanged(nameof(Min));
            }
        }
        private double _max = 1000;
        public double Max
        {
            get => _max;
            set
            {
                _max = value;
                RaisePropertyChanged(nameof(Max));
            }
        }
        private double _step = 100;
        public double Step
        {
            get => _step;
            set
            {
                _step = value;
                RaisePropertyChanged(nameof(Step));
            }
        }
        public NodeInputViewModel HiddenInput { get; private set; }

        /// <summary>
        /// The node is created with no inputs, so the base constructor sets CanBeShownInInputs and
        /// ShowInInputs to true.
        /// </summary>
        public NodeNumberSliderViewModel(Panel nodePlacement, NodeInfo nodeInfo, Action<NodeInputViewModel> selectInput, Action<NodeItemViewModelBase> selectOutput, Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation, bool isPlaceOnView) : base(nodeInfo, () => new NodeNumberSliderView(), nodePlacement, isPlaceOnView, new List<NodeInputViewModel>(), selectInput, selectOutput, actionAfterRecreation)
        {
        }

        public void SetHiddenInput()
        {
            // The hidden input is not added to ViewInputs, so the base class's input handling in
            // RunInputsNodes, Remove and ToSave never sees it.
            HiddenInput = new NodeInputViewModel(Name, typeof(double), NodePlacement);
        }

        public void SetInputValue(object value)
        {
            // This is an unboxing cast, so the object must hold a double; a boxed int throws
            // InvalidCastException.
            InputValue = (double) value;
        }

        protected override void Execute()
        {
            double value = InputValue;
            if(HiddenInput != null)
            {
                // The upstream Result is read without calling ExecuteNode, so the connected node
                // must already have run in the same pass and hold a boxed double.
                value = (double)HiddenInput.InputNode.Result.Value;
            }
            Result = new NodeResult(value);
        }

        public override List<NodeValue> GetValues()
        {
            return new List<NodeValue>()
            {
                new NodeValue(){PropName = nameof(InputValue), Value = InputValue},
                new NodeValue(){PropName = nameof(Max), Value = Max},
                new NodeValue(){PropName = nameof(Min), Value = Min},
                new NodeValue(){PropName = nameof(Step), Value = Step}
            };
        }
        public override NodeItemViewModelBase Copy()
        {
            // The copy receives a copied NodeInfo and the same callbacks, but InputValue, Min, Max
            // and Step start again at their defaults.
            return new NodeNumberSliderViewModel(NodePlacement, NodeInfo.Copy(), _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
