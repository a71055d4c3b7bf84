/*
 * Contract for nodes exposing a NodeResult and accepting a replacement result value.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Models.Nodes
{
    internal interface INodeResult
    {
        NodeResult Result { get; }
        void SetNewResult(object result);
    }
}
