/*
 * Keeps a recent-projects list in a plain text file, one path per line with the newest first, and
 * saves and loads projects as encrypted XML through SecurityService. SaveProject and LoadProject
 * fall back to file dialogs when given no path, and each path they succeed on moves to the top of
 * the list. After a load, UpdateViewFromLoadedFile matches each saved node against the current
 * node library with GetNodeSavedPattern, creates the view models, then wires them together in a
 * second pass. SearchNodeFromSaved applies the same matching to a folder tree instead of the
 * search engine.
 */
using Microsoft.Win32;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.ViewModels.Nodes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace NORDATIX.Program.Services
{
    internal class ProjectService
    {
        /// <summary>
        /// Path of the recent-projects file. The constructor makes sure the file exists, so the
        /// reads below do not hit a missing file on first run.
        /// </summary>
        private readonly string _recentFilesDB;
        private readonly SecurityService _securityService;

        public ProjectService()
        {
            _recentFilesDB = SettingService.GetRecentsFilePath();
            // Creates an empty list on first run. Dispose releases the handle that File.Create
            // opens, so the later WriteAllText calls on the same file are not blocked.
            if (!File.Exists(_recentFilesDB))
                File.Create(_recentFilesDB).Dispose();
            // Every project file is encrypted with the key resource named by
            // Constants.FILE_SECRETE.
            _securityService = new SecurityService(Constants.FILE_SECRETE);
        }

        /// <summary>
        /// Rewrites the list without the given path. Matching is exact, case-sensitive string
        /// equality, and a path that is not in the list still causes the file to be rewritten with
        /// the same entries.
        /// </summary>
        public void RemovePath(string path)
        {
            var recentFiles = File.ReadAllLines(_recentFilesDB).ToList();
            if (recentFiles.Contains(path))
                recentFiles.Remove(path);
            var text = string.Join("\n", recentFiles);
            File.WriteAllText(_recentFilesDB, text);
        }

        /// <summary>
        /// Nodes flagged IsRemoved are left out. The rest are converted with ToSave and bundled
        /// with the project flags and UI settings into one ProjectNodes object.
        /// </summary>
        public string SaveProject(Guid projectId, int? authorId, bool isCodeHide, bool is3DOpen, 
            IEnumerable<NodeItemViewModelBase> placedNodes, UserUISetting userUISetting, 
            WorkPlaceViewSetting workPlaceViewSetting, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                // If the save dialog is cancelled, null goes back to the caller, nothing is
                // written and the recent list is untouched.
                filePath = SaveFile(Constants.FILE_FORMAT);
                if (string.IsNullOrEmpty(filePath))
                    return filePath;
            }

            var nodesToSave = placedNodes.Where(x => !x.IsRemoved).Select(x => x.ToSave()).ToList();
            var nodes = new ProjectNodes
            {
                Id = projectId,
                AuthorId = authorId,
                IsCodeHide = isCodeHide,
                Is3DOpen = is3DOpen,
                Nodes = nodesToSave,
                UserUISetting = userUISetting,
                WorkPlaceSetting = workPlaceViewSetting
            };
            // The file is written before the list is updated, so a failed write throws before the
            // path is recorded.
            _securityService.SerializeAndEncrypt(filePath, nodes);
            AddRecentFile(filePath);
            return filePath;
        }

        /// <summary>
        /// Moves the path to the front and removes any earlier copy first, so each path appears
        /// once. Example: list [b, a] with new path a gives [a, b].
        /// </summary>
        private void AddRecentFile(string newFilePath)
        {
            var recentFiles = File.ReadAllLines(_recentFilesDB).ToList();
            if (recentFiles.Contains(newFilePath))
                recentFiles.Remove(newFilePath);
            recentFiles.Insert(0, newFilePath);
            var text = string.Join("\n", recentFiles);
            File.WriteAllText(_recentFilesDB, text);
        }

        /// <summary>
        /// Returns null when the open dialog is cancelled or when reading fails. Failures are shown
        /// to the user, not thrown.
        /// </summary>
        public ProjectNodes LoadProject(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = OpenFile();
                if (string.IsNullOrEmpty(path))
                    return null;
            }
            ProjectNodes project = null;
            try
            {
                // DeserializeAndDecrypt shows and absorbs its own decoding errors and returns
                // null, so this catch mainly sees a missing file.
                project = _securityService.DeserializeAndDecrypt<ProjectNodes>(path);
                AddRecentFile(path);
            }
            catch (Exception ex)
            {
                CommonViewService.ShowMessage(ex.Message);
            }
            return project;
        }

        /// <summary>
        /// Searches one folder level at a time. The NodeInfo items directly in the given folders
        /// are tried first by Id, then by the fallback pattern. Only if both miss does it recurse
        /// into the child folders of all of them together, and it returns null once a level has no
        /// subfolders.
        /// </summary>
        public NodeInfo SearchNodeFromSaved(IEnumerable<NodeFolder> folders, NodeToSave savedNode)
        {
            var nodes = folders.SelectMany(x => x.Items.Where(i => i is NodeInfo).Cast<NodeInfo>());
            if (savedNode.NodeInfo.Id != null)
            {
                var node = nodes.FirstOrDefault(x => x.Id == savedNode.NodeInfo.Id);
                if (node != null)
                    return node;
            }
            // The fallback key is the assembly file name: a saved path like C:\libs\Pack\Nodes.dll
            // becomes Nodes.dll, so a node still matches after its library moved, provided
            // NodeType and PathExecuteClass also match. With no saved assembly path, only NodeType
            // plus NodeName can match.
            var assemblyPath = savedNode.NodeInfo.PathAssembly?.Split('\\').LastOrDefault();
            var currentNode = nodes
                .FirstOrDefault(x => x.NodeType == savedNode.NodeInfo.NodeType
                && (x.NodeName == savedNode.NodeInfo.NodeName
                || (assemblyPath != null && x.PathAssembly?.EndsWith(assemblyPath) == true && x.PathExecuteClass == savedNode.NodeInfo.PathExecuteClass)));

            if (currentNode == null)
            {
                var newFolders = folders.SelectMany(x => x.Items.Where(i => i is NodeFolder).Cast<NodeFolder>());
                if (!newFolders.Any())
                    return null;
                return SearchNodeFromSaved(newFolders, savedNode);
            }

            return currentNode;
        }

        /// <summary>
        /// Applies the same matching rule as SearchNodeFromSaved to a single candidate, with one
        /// difference: when the saved node has an Id, only the Id decides and the name and assembly
        /// fallback is never tried.
        /// </summary>
        public bool GetNodeSavedPattern(NodeInfo info, NodeToSave saved)
        {
            if (saved.NodeInfo.Id != null)
            {
                return info.Id == saved.NodeInfo.Id;
            }

            var assemblyPath = saved.NodeInfo.PathAssembly?.Split('\\').LastOrDefault();

            return info.NodeType == saved.NodeInfo.NodeType
                && (info.NodeName == saved.NodeInfo.NodeName
                || (assemblyPath != null && info.PathAssembly?.EndsWith(assemblyPath) == true && info.PathExecuteClass == saved.NodeInfo.PathExecuteClass));
        }

        /// <summary>
        /// Two passes are needed. The first creates a view model for every saved node still found
        /// in the library. The second hands each one the complete list, so SetValuesToNodeVM can
        /// reach nodes created later in the first pass. Saved nodes with no library match are
        /// skipped and are absent from that list.
        /// </summary>
        public void UpdateViewFromLoadedFile(ProjectNodes projectNodes, SearchNodeEngine searchNodeEngine,
            Func<NodeInfo, double, double, bool, NodeItemViewModelBase> createNodeViewElement,
                Action<NodeItemViewModelBase> selectOutput, Action<NodeInputViewModel> selectInput, Panel nodePlacement)
        {
            var nodesData = new List<(NodeItemViewModelBase viewModel, NodeToSave savedNode)>();
            foreach (var savedNode in projectNodes.Nodes)
            {
                var currentNode = searchNodeEngine.GetNodeByFunc(x => GetNodeSavedPattern(x, savedNode));

                if (currentNode != null)
                {
                    // Folder, view type, assembly path and manifest folder come from the installed
                    // library rather than the file, so the node is built against the current
                    // installation.
                    savedNode.NodeInfo.Folder = currentNode.Folder;
                    savedNode.NodeInfo.ViewType = currentNode.ViewType;
                    savedNode.NodeInfo.PathAssembly = currentNode.PathAssembly;
                    savedNode.NodeInfo.ManifestFolder = currentNode.ManifestFolder;
                    // A null ShowInInputs counts as true.
                    var newNode = createNodeViewElement(savedNode.NodeInfo, savedNode.PositionY, savedNode.PositionX,
                        savedNode.ShowInInputs ?? true);

                    // An empty user-given name falls back to the library node name.
                    newNode.Name = string.IsNullOrEmpty(savedNode.UserNodeName) ? savedNode.NodeInfo.NodeName : savedNode.UserNodeName;
                    // Gives the new view model the Id stored in the file.
                    newNode.SetId(savedNode.Id);
                    
                    nodesData.Add((newNode, savedNode));
                }
            }

            foreach (var data in nodesData)
            {
                NodesService.SetValuesToNodeVM(data.viewModel, data.savedNode, nodesData, nodePlacement, selectOutput, selectInput);
            }
        }

        public IEnumerable<string> ShowAllProjects()
        {
            // Read lazily: the file is opened when the caller starts enumerating and stays open
            // until enumeration ends.
            return File.ReadLines(_recentFilesDB);
        }

        public string OpenFile()
        {
            var filter = "nvproj files (*.nvproj)|*.nvproj|All files (*.*)|*.*";
            var OpenFileDialog = new OpenFileDialog { Filter = filter };
            if (OpenFileDialog.ShowDialog() == true)
                return OpenFileDialog.FileName;
            return null;
        }

        private string SaveFile(string fileFormat)
        {
            // Builds a single-entry dialog filter from the format. For nvproj it yields "nvproj
            // files (*.nvproj)|*.nvproj". Returns null on cancel.
            var filter = fileFormat + " files (*."+ fileFormat + ")|*." + fileFormat;
            var saveFileDialog = new SaveFileDialog { Filter = filter };
            if (saveFileDialog.ShowDialog() == true)
                return saveFileDialog.FileName;
            return null;
        }
    }
}
