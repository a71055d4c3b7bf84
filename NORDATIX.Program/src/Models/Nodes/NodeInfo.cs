/*
 * Defines the node catalogue model: folders and node descriptors share INodeItemFolder so both can
 * sit in one tree, and NodeNotFoundError is an INode placeholder whose Execute always throws
 * FileNotFoundException carrying its stored text. NodeInfo is the serializable descriptor of a
 * node, with assembly path, class path, kind and view type.
 */
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using System;
using System.Xml.Serialization;

namespace NORDATIX.Program.Models.Nodes
{
    internal class NodeNotFoundError : API.Nodes.INode
    {
        public string NodeErrorInfo { get; }

        public NodeNotFoundError(string nodeInfo)
        {
            NodeErrorInfo = nodeInfo;
        }

        public NodeResult Execute(INVPData context, System.Collections.Generic.List<NodeResult> inputs)
        {
            throw new System.IO.FileNotFoundException(NodeErrorInfo);
        }
    }
    internal interface INodeItemFolder
    {
        string Name { get; }
    }
    internal class NodeFolder : INodeItemFolder
    {
        public string Name { get; }
        /// <summary>
        /// The initializer's empty list is replaced by each constructor's argument, so Items is
        /// whatever list the caller passed.
        /// </summary>
        public System.Collections.Generic.List<INodeItemFolder> Items { get; } = new();
        public string ManifestFolder { get; }

        public NodeFolder(string name, System.Collections.Generic.List<INodeItemFolder> nodes)
        {
            Name = name;
            Items = nodes;
        }
        public NodeFolder(string name, string manifestFolder, System.Collections.Generic.List<INodeItemFolder> nodes)
        {
            Name = name;
            ManifestFolder = manifestFolder;
            Items = nodes;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class NodeInfo : INodeItemFolder
    {
        public Guid? Id { get; set; }
        public string? PathAssembly { get; set; }
        public string? PathExecuteClass { get; set; }
        public string? CoderName { get; set; }
        public string? Folder { get; set; }
        public string? NodeName { get; set; }
        /// <summary>
        /// Name reads NodeName, so ToString can fall back to PathExecuteClass while Name stays
        /// null.
        /// </summary>
        public string Name => NodeName;
        public string? Text { get; set; }
        public NodeType? NodeType { get; set; }
        public CADType? CADType { get; set; }
        public NodeViewType ViewType { get; set; }

        /// <summary>
        /// Kept out of the XML so it is not saved; Copy still carries it across.
        /// </summary>
        [XmlIgnore]
        internal string ManifestFolder { get; set; }

        public override string ToString()
        {
            return NodeName ?? PathExecuteClass;
        }

        /// <summary>
        /// Member-wise copy of every property, including the XML-ignored ManifestFolder.
        /// </summary>
        public NodeInfo Copy()
        {
            return new NodeInfo()
            {
                Id = Id,
                PathAssembly = PathAssembly,
                PathExecuteClass = PathExecuteClass,
                CoderName = CoderName,
                Folder = Folder,
                NodeName = NodeName,
                Text = Text,
                NodeType = NodeType,
                CADType = CADType,
                ViewType = ViewType,
                ManifestFolder = ManifestFolder
            };
        }
    }
}
