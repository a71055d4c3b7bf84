using NORDATIX.Program.ViewModels.Nodes;
using NORDATIX.Program.Models.Nodes;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NORDATIX.Program.Models.UISetting
{
    /// <summary>
    /// Shared layout and style for one element of the user input form, serialized to XML with the
    /// project; Row, Column and their spans place it in the parent grid.
    /// </summary>
    public abstract class BaseUISet
    {
        public string? Background { get; set; } = "#FFFFFF";
        public int FontWeight { get; set; } = 200;
        public string BorderColor { get; set; } = "#FFFFFF";

        public int Row { get; set; }
        public int RowSpan { get; set; }
        public int Column { get; set; }
        public int ColumnSpan { get; set; }

        public double FontSize { get; set; }

        public string? BorderThickness { get; set; }
        public string? BorderRadius { get; set; }
        public string? Margin { get; set; }

        /// <summary>
        /// Excluded from XML because the view model exists only at runtime and must be rebound
        /// after loading.
        /// </summary>
        [XmlIgnore]
        internal NodeItemViewModelBase DataContext { get; set; }
    }
    /// <summary>
    /// A form button bound to a canvas node by NodeId.
    /// </summary>
    public class ButtonUISet : BaseUISet
    {
        public Guid NodeId { get; set; }
        public string? Name { get; set; }
    }
    /// <summary>
    /// A grid that nests inputs, buttons and further grids; the lists start empty so a fresh grid
    /// serializes without nulls.
    /// </summary>
    public class GridUISet : BaseUISet
    {
        public List<InputUISet> Inputs { get; set; } = new List<InputUISet>();
        public List<ButtonUISet> Buttons { get; set; } = new List<ButtonUISet>();
        public List<GridUISet> Grids { get; set; } = new List<GridUISet>();

        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
    }
    /// <summary>
    /// A form input bound to a canvas node by NodeId, with NodeType kept so the right editor can be
    /// chosen.
    /// </summary>
    public class InputUISet : BaseUISet
    {
        public Guid NodeId { get; set; }
        public string? Name { get; set; }
        public NodeType NodeType { get; set; }
    }
}
