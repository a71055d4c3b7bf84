/*
 * An input port that is named after a given node and keeps a reference to that node. The base port
 * gets the node's Name, the input type and the panel.
 */
using NORDATIX.Program.Views.Components;
using System;
using System.Windows.Controls;

namespace NORDATIX.Program.ViewModels.Nodes
{
    /// <summary> Входной порт ноды </summary>
    internal class NodeInputFromNodeViewModel : NodeInputViewModel
    {
        private readonly NodeItemViewModelBase _baseNode;
        public NodeInputFromNodeViewModel(NodeItemViewModelBase baseNode, Type inputType, Panel nodePlacement) : base(baseNode.Name, inputType, nodePlacement)
        {
            _baseNode = baseNode;
        }
    }
}
