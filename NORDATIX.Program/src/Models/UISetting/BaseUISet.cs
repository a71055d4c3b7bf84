/*
 * Layout and style fields shared by grid, input and button settings, stored with XmlSerializer.
 * Thickness, margin and radius are comma-separated integer strings read when the UI is built.
 * DataContext stays out of the XML and is set only during building.
 */
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels.Nodes;
using System.Xml.Serialization;

namespace NORDATIX.Program.Models.UISetting
{
	public abstract class BaseUISet
	{
		public int Row { get; set; }
		public int RowSpan { get; set; }
		public int Column { get; set; }
		public int ColumnSpan { get; set; }
		public double FontSize { get; set; }
		public string BorderThickness { get; set; }
		public string BorderRadius { get; set; }
		public string Margin { get; set; }
		public string Background { get; set; } = CommonViewService.WhiteColor;
		public int FontWeight { get; set; } = 200;
		public string BorderColor { get; set; } = CommonViewService.WhiteColor;
		[XmlIgnore]
		internal NodeItemViewModelBase DataContext { get; set; }
	}
}
