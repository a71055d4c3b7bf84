/*
 * Grid setting with row and column counts plus the inputs, buttons and nested grids it holds,
 * forming a recursive layout tree; each list starts empty.
 */
using NORDATIX.Program.ViewModels.Nodes;
using System.Collections.Generic;
using GridCol = System.Windows.Controls.ColumnDefinition;
using GridRow = System.Windows.Controls.RowDefinition;

namespace NORDATIX.Program.Models.UISetting
{
	public class GridUISet: BaseUISet
    {
		public int RowCount { get; set; }
		public int ColumnCount { get; set; }
		public List<InputUISet> Inputs { get; set; } = new List<InputUISet>();
		public List<ButtonUISet> Buttons { get; set; } = new List<ButtonUISet>();
		public List<GridUISet> Grids { get; set; } = new List<GridUISet>();
    }
}
