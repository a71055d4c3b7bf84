/*
 * Input placement tied to a node by NodeId; NodeType picks the rendered control.
 */
using NORDATIX.Program.Models.Nodes;
using System;

namespace NORDATIX.Program.Models.UISetting
{
	public class InputUISet : BaseUISet
    {
		public Guid NodeId { get; set; }
		public string Name { get; set; }
		public NodeType NodeType { get; set; }
    }
}
