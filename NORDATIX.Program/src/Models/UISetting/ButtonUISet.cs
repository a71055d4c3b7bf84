/*
 * Places a button in a grid, tied to a node by NodeId.
 */
using System;

namespace NORDATIX.Program.Models.UISetting
{
	public class ButtonUISet : BaseUISet
    {
		public Guid NodeId { get; set; }
        public string Name { get; set; }
	}
}
