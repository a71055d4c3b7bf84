/*
 * Serializable shapes of a saved project: the project record with its node list and UI settings,
 * each node's descriptor, canvas position, property values and links, and the workspace scale and
 * offset.
 */
using NORDATIX.Program.Models.UISetting;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NORDATIX.Program.Models.Nodes
{
    public class NodeToSave
    {
        public Guid Id { get; set; }
        public NodeInfo NodeInfo { get; set; }
        public string? UserNodeName { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public bool? ShowInInputs { get; set; }

        public List<NodeValue>? Values { get; set; }
        /// <summary>
        /// Node links are held as Guids rather than object references; Inputs entries may be null.
        /// </summary>
        public List<Guid>? NextNodes { get; set; }
        public List<Guid?>? Inputs { get; set; }
    }

    public class ProjectNodes
    {
        public Guid Id { get; set; }
        public int? AuthorId { get; set; }
        public bool IsCodeHide { get; set; }
        public bool? Is3DOpen { get; set; }
        public List<NodeToSave>? Nodes { get; set; }
        public UserUISetting? UserUISetting { get; set; }
        public WorkPlaceViewSetting? WorkPlaceSetting { get; set; }
    }
    public class WorkPlaceViewSetting
    {
        public double Scale { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }
}
