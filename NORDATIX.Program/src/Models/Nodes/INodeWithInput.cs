using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Models.Nodes
{
    internal interface INodeWithInput<T> : INodeWithInput, INodeResult
    {
        T InputValue { get; set; }
    }
    /// <summary>
    /// A node that holds a value entered by the user, which also serves as its hidden first input.
    /// </summary>
    internal interface INodeWithInput : INodeResult
    {
        /// <summary>
        /// Скрытый входной параметр текущей ноды и первый вход (скрытый) в наборе входов
        /// </summary>
        NodeInputViewModel HiddenInput { get; }
        void SetInputValue(object value);
        void SetHiddenInput();
        object GetInputValue();
    }
}
