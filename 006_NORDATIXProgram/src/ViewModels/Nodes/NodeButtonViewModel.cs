using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeButtonViewModel : NodeItemLoadedViewModel
    {
        public RelayCommand ExecuteCommand { get; }
        /// <summary>
        /// Runs the input nodes first and passes their results, in order, to the node's own Execute
        /// with the shared context.
        /// </summary>
        protected override void Execute()
        {
            var executeInputNodes = RunInputsNodes();
            if (IsNodeExist)
            {
                Result = NodeData.Node.Execute(Context, executeInputNodes);
                // Marked executed only when the node exists, so a missing node is tried again on
                // the next run.
                IsExecuted = true;
            }
        }

        public override NodeItemViewModelBase Copy()
        {
            return new NodeButtonViewModel(Context, NodePlacement, NodeData.Copy(),
                                                 _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }
    }
}
