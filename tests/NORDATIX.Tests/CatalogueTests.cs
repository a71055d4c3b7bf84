/*
 * Checks two things: how NodesService.GetNodeFolders builds the node catalogue, and how
 * ProjectService finds a saved node in that catalogue again. The catalogue is built from the
 * built-in nodes, manifests in the built-in packs folder and the user packs folder, and project
 * files in the user scripts folder. The first test writes throwaway manifests and a script into
 * the real folders that SettingService reports, reads the catalogue, and deletes those files in a
 * finally block. The last test overwrites the shipped libs_path.txt and writes its text back
 * afterwards, so these tests share disk state with the application.
 */
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Services;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// The node catalogue, and how a saved node finds its catalogue entry again.
/// </summary>
public class CatalogueTests
{
    /// <summary>
    /// Builds a manifest entry in which only Folder, NodeName and NodeType vary; a dotted Folder
    /// such as "Pack.Sub" names a nested folder path.
    /// </summary>
    private static NodeInfo Info(string folder, string name, NodeType type) =>
        new NodeInfo { Folder = folder, NodeName = name, NodeType = type, PathAssembly = "pack.dll", PathExecuteClass = "Pack." + name };

    /// <summary>
    /// Picks the single sub-folder with the given name and skips a node of the same name; Single
    /// throws if there is none or more than one.
    /// </summary>
    private static NodeFolder Folder(IEnumerable<INodeItemFolder> items, string name) =>
        (NodeFolder)items.Single(x => x is NodeFolder && x.Name == name);

    [Fact]
    public void GetNodeFolders_MergesBuiltInPacksUserLibsAndScripts()
    {
        var packManifest = Path.Combine(SettingService.GetNodePacksPath("NodePacks"), "tests_pack.nodeitem");
        var userManifest = Path.Combine(SettingService.GetUserNodePacksPath(), "tests_user.nodeitem");
        var script = Path.Combine(SettingService.GetUserNodeFromScriptsPath(), "tests_script.nvproj");
        try
        {
            // The pack manifest holds one entry in a nested folder and one button in the same
            // folder as the built-in nodes.
            File.WriteAllText(packManifest, SettingService.Serialize(new[]
            {
                Info("Pack.Sub", "PackNode", NodeType.Number),
                Info("Общие", "PackButton", NodeType.Button)
            }));
            // The user manifest adds to the same Pack.Sub folder, puts a node straight into Pack,
            // and opens a Pack.UserTop folder whose name clashes with that node.
            File.WriteAllText(userManifest, SettingService.Serialize(new[]
            {
                Info("Pack.Sub", "UserNode", NodeType.Loaded),
                Info("Pack", "UserTop", NodeType.Watch),
                Info("Pack.UserTop", "Zeta", NodeType.Loaded)
            }));
            // An empty .nvproj file is enough for the catalogue to list it.
            File.WriteAllText(script, "");

            var folders = new NodesService().GetNodeFolders();

            var common = Folder(folders, "Общие").Items.Cast<NodeInfo>().ToList();
            // Twelve entries are expected, the built-in nodes plus PackButton, and PackButton
            // keeps its Button type through the merge.
            Assert.Equal(12, common.Count);
            Assert.Contains(common, x => x.NodeName == "ConsoleLog" && x.NodeType == NodeType.ConsoleLog);
            Assert.Equal(NodeType.Button, common.Single(x => x.NodeName == "PackButton").NodeType);

            // Sub-folders stay ahead of nodes, also one named as a node; every manifest entry but a
            // button becomes Loaded.
            var pack = Folder(folders, "Pack");
            // Sub and the first UserTop are folders, and the last UserTop is the Watch node from
            // the user manifest.
            Assert.Equal(new[] { "Sub", "UserTop", "UserTop" }, pack.Items.Select(x => x.Name));
            Assert.Equal("Zeta", ((NodeInfo)Folder(pack.Items, "UserTop").Items.Single()).NodeName);
            var sub = Folder(pack.Items, "Sub").Items.Cast<NodeInfo>().ToList();
            Assert.Equal(new[] { "PackNode", "UserNode" }, sub.Select(x => x.NodeName));
            // Items[2] is that UserTop node, so its Watch type and PackNode's Number type both
            // come back as Loaded.
            Assert.All(sub.Append((NodeInfo)pack.Items[2]), x => Assert.Equal(NodeType.Loaded, x.NodeType));
            // ManifestFolder is the directory of the manifest each entry came from, even when two
            // manifests fill the same folder.
            Assert.Equal(Path.GetDirectoryName(packManifest), sub[0].ManifestFolder);
            Assert.Equal(Path.GetDirectoryName(userManifest), sub[1].ManifestFolder);

            // A script node keeps the full file path in PathAssembly, takes its file name as
            // NodeName and is typed Project.
            var scriptNode = Folder(folders, "SCRIPTS").Items.Cast<NodeInfo>().Single(x => x.PathAssembly == script);
            Assert.Equal(NodeType.Project, scriptNode.NodeType);
            Assert.Equal("tests_script.nvproj", scriptNode.NodeName);

            // The built-in example lies two folder levels down and names its class in full.
            var example = Folder(Folder(folders, "Примеры").Items, "Геометрия").Items.Cast<NodeInfo>().Single();
            Assert.Equal("NORDATIX.ExampleNodes.CircleNode", example.PathExecuteClass);
        }
        finally
        {
            // File.Delete does not throw for a file that is missing, so this cleanup also works
            // when one of the writes above failed.
            File.Delete(packManifest);
            File.Delete(userManifest);
            File.Delete(script);
        }
    }

    [Fact]
    public void SavedNode_IsFoundByIdFirst_ThenByTypeWithNameOrAssemblyAndClass()
    {
        var id = Guid.NewGuid();
        var byId = new NodeInfo { Id = id, NodeName = "A", NodeType = NodeType.Loaded, PathAssembly = "a.dll", PathExecuteClass = "Pack.A" };
        var inner = new NodeInfo { NodeName = "B", NodeType = NodeType.Loaded, PathAssembly = @"C:\libs\b.dll", PathExecuteClass = "Pack.B" };
        // byId sits at the top level and inner one folder down, so a hit on inner shows that the
        // search goes into sub-folders.
        var folders = new List<NodeFolder>
        {
            new NodeFolder("top", new List<INodeItemFolder> { byId, new NodeFolder("inner", new List<INodeItemFolder> { inner }) })
        };
        NodeToSave Saved(Guid? savedId, string name, NodeType type, string assembly, string cls) =>
            new NodeToSave { NodeInfo = new NodeInfo { Id = savedId, NodeName = name, NodeType = type, PathAssembly = assembly, PathExecuteClass = cls } };
        var service = new ProjectService();

        // Name and class match inner, yet the Id wins and byId is returned; a saved node that
        // carries an Id does not match inner, which has none, by pattern.
        var savedById = Saved(id, "B", NodeType.Loaded, "x.dll", "Pack.B");
        Assert.Same(byId, service.SearchNodeFromSaved(folders, savedById));
        Assert.False(service.GetNodeSavedPattern(inner, savedById));

        // Without an Id, the same type and name are enough even though the assembly and the class
        // differ.
        var savedByName = Saved(null, "B", NodeType.Loaded, "x.dll", "Other");
        Assert.Same(inner, service.SearchNodeFromSaved(folders, savedByName));
        Assert.True(service.GetNodeSavedPattern(inner, savedByName));

        // A renamed node in a different directory still matches through the same file name b.dll
        // and the same class.
        var savedByClass = Saved(null, "Renamed", NodeType.Loaded, @"D:\old\b.dll", "Pack.B");
        Assert.Same(inner, service.SearchNodeFromSaved(folders, savedByClass));
        Assert.True(service.GetNodeSavedPattern(inner, savedByClass));

        // Everything except the type matches, and no node is found: a differing type rules the
        // node out.
        var otherType = Saved(null, "B", NodeType.Button, @"C:\libs\b.dll", "Pack.B");
        Assert.Null(service.SearchNodeFromSaved(folders, otherType));
        Assert.False(service.GetNodeSavedPattern(inner, otherType));
    }

    [Fact]
    public void LibsPaths_AreTheLinesOfTheShippedSettingsFile()
    {
        // The file sits in a Settings folder beside the assembly under test, and its shipped text
        // is kept so it can be written back.
        var file = Path.Combine(Path.GetDirectoryName(typeof(SettingService).Assembly.Location)!, "Settings", "libs_path.txt");
        Assert.True(File.Exists(file));
        var shipped = File.ReadAllText(file);
        try
        {
            // Mixed CRLF and LF line ends with a trailing newline still give exactly two paths,
            // with no empty entry at the end.
            File.WriteAllText(file, "/opt/python/lib\r\n/home/user/scripts\n");
            Assert.Equal(new[] { "/opt/python/lib", "/home/user/scripts" }, SettingService.GetLibsPaths());
        }
        finally
        {
            File.WriteAllText(file, shipped);
        }
    }
}
