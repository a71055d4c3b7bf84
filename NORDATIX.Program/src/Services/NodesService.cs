/*
 * Turns node descriptions (NodeInfo) into the node catalog and into node view models, and walks
 * the resulting graph to run or reset nodes. GetNodeFolders builds the catalog folder tree from
 * four sources: a built-in set, manifest files in the program's node-pack folder, manifest files
 * in the user's node-pack folder, and user script files. CreateNodeVM, or CreateProjectNodeVM for
 * a saved project, turns one entry into a view model. For assembly-backed kinds it calls LoadNode,
 * which uses the manifest folder that LoadNodesInfo stored on the entry to resolve a relative
 * assembly path. SetValuesToNodeVM then restores a saved node's extra inputs, its links and its
 * values, and RunInnerNodes and ResetExecutedInnerNodes walk upstream through input links so each
 * node's sources are handled before the node itself.
 */
using Microsoft.Win32;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.ViewModels.Nodes;
using NORDATIX.Program.Views.Components;
using NORDATIX.Program.Views.Components.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using NORDATIX.API.Common;

namespace NORDATIX.Program.Services
{
    /// <summary>
    /// Holds no fields, so every method depends only on its arguments, the file system and the
    /// static SettingService and App members.
    /// </summary>
    internal class NodesService
    {
        /// <summary>
        /// Resolves the assembly file, loads it and creates the class named by PathExecuteClass
        /// through its parameterless constructor. It builds one input view model per
        /// NodeInputAttribute on that class. Any failure, a missing file or any exception, yields
        /// the error item from ErrorItemData instead of throwing, so callers always get a
        /// NodeItemData.
        /// </summary>
        private NodeItemData LoadNode(NodeInfo nodeInfo, Panel nodePlace)
        {
            var pathAssem = nodeInfo.PathAssembly;
            // PathAssembly is tried as given first. Only if no file exists there is it treated as
            // relative to the manifest folder; for example "Pack.dll" with ManifestFolder
            // "C:\packs\A" becomes "C:\packs\A\Pack.dll".
            if (!File.Exists(pathAssem))
            {
                var manifestFolder = nodeInfo.ManifestFolder;
                // An entry with no manifest folder is resolved against the program's inner
                // node-pack folder.
                if (string.IsNullOrEmpty(manifestFolder))
                { 
                    //Загрузка из папки программы
                    manifestFolder = SettingService.GetNodePacksPath(Constants.PATH_TO_INNER_NODES);
                }
                pathAssem = Path.Combine(manifestFolder, nodeInfo.PathAssembly);
            }
            // This second check covers both the path as given and the combined path, so reaching
            // the try block means a file exists.
            if (!File.Exists(pathAssem))
            {
                return ErrorItemData(nodeInfo, pathAssem);
            }

            try
            {
                var assembly = Assembly.LoadFrom(pathAssem);                                
                // GetType returns null when the class name is not found in the assembly; the next
                // line then throws, and the catch turns that into the error item.
                var type = assembly.GetType(nodeInfo.PathExecuteClass);               
                var nodeItemInputs = type.GetCustomAttributes<NodeInputAttribute>();
                // The class needs a public parameterless constructor and must implement INode; a
                // missing constructor or a failed cast also ends in the catch.
                var node = (INode)type.GetConstructor(Array.Empty<Type>()).Invoke(Array.Empty<object>());

                // The inputs are created in the order reflection returns the attributes, and the
                // count passed alongside is the number of those attributes.
                var nodeVMInputs = nodeItemInputs.Select(x => new NodeInputViewModel(x.Name, x.InputType, nodePlace)).ToList();
                return new NodeItemData(nodeInfo, node, nodeVMInputs, nodeItemInputs.Count());
            }
            catch (Exception ex)
            {
                // Writes the node name, the stack trace and a separator line; when App.ConsoleView
                // is null nothing is logged, but the error item is still returned.
                App.ConsoleView?.Error($"{nodeInfo.Name}");
                App.ConsoleView?.Error($"{ex.StackTrace}");
                App.ConsoleView?.Write($"-------------");
                return ErrorItemData(nodeInfo, pathAssem);
            }
        }

        /// <summary>
        /// Substitutes a NodeNotFoundError node whose text names the node, the class and the
        /// assembly path that was tried, with no inputs and a count of 0, so a broken node can
        /// still be placed.
        /// </summary>
        private NodeItemData ErrorItemData(NodeInfo nodeInfo, string pathToAssembly)
        {
            //Ошибка внутри данного нода
            return new NodeItemData(nodeInfo, new NodeNotFoundError($"Name: {nodeInfo.NodeName}\nClass: {nodeInfo.PathExecuteClass}\nAssembly path: {pathToAssembly}"), new List<NodeInputViewModel>(), 0);
        }

        /// <summary>
        /// Depth-first post-order walk: for each input linked to an upstream node it first runs
        /// that node's own sources, then executes the current node last. For a chain A→B→C, calling
        /// it on C executes A, then B, then C. An upstream node reached through two links is
        /// visited once per link.
        /// </summary>
        public void RunInnerNodes(NodeItemViewModelBase nodeItemBase)
        {
            foreach (var input in nodeItemBase.ViewInputs)
            {
                if (input.InputNode is not null)
                {
                    // Recursion happens only when every entry of the upstream node's ViewInputs is
                    // non-null; otherwise that branch is skipped, but the current node still
                    // executes.
                    if (input.InputNode.ViewInputs.All(x => x is not null))
                    {
                        RunInnerNodes(input.InputNode);
                    }
                }
            }
            nodeItemBase.ExecuteNode();
        }

        /// <summary>
        /// Uses the same walk and the same skip rule as RunInnerNodes, so it reaches the same
        /// nodes; each node is reset after its sources.
        /// </summary>
        public void ResetExecutedInnerNodes(NodeItemViewModelBase nodeItemBase)
        {
            foreach (var input in nodeItemBase.ViewInputs)
            {
                if (input.InputNode is not null)
                {
                    if (input.InputNode.ViewInputs.All(x => x is not null))
                    {
                        ResetExecutedInnerNodes(input.InputNode);
                    }
                }
            }
            nodeItemBase.ResetExecuted();
        }

        /// <summary>
        /// Builds the view model that stands for a whole saved project. Its CADType is the first
        /// Revit or Rhino type found among the project's nodes. For types [Any, Rhino, Revit] the
        /// result is Rhino; with no Revit or Rhino node it stays Any.
        /// </summary>
        public NodeFromProjectViewModel CreateProjectNodeVM(NodeInfo nodeInfo, INVPData context, List<(NodeItemViewModelBase, NodeToSave)> projectNodes, System.Windows.Controls.Panel nodePlacement, Action<NodeInputViewModel> selectInput, Action<NodeItemViewModelBase> selectOutput, Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation)
        {
            CADType? modelType = CADType.Any;
            //Для каждого нода посчитать CAD Type
            foreach (var item in projectNodes)
            {
                // After a Revit match, continue skips the Rhino test for that item; the next
                // iteration sees a non-Any type and breaks, so the first match wins either way.
                if (item.Item1.NodeInfo.CADType == CADType.Revit && modelType == CADType.Any)
                {
                    modelType = item.Item1.NodeInfo.CADType;
                    continue;
                }
                if (item.Item1.NodeInfo.CADType == CADType.Rhino && modelType == CADType.Any)
                { 
                    modelType = item.Item1.NodeInfo.CADType;
                }
                if (modelType != CADType.Any)
                {
                    break;
                }
            }
            // Writes into the NodeInfo object passed in, so the caller's instance carries the
            // computed type afterwards.
            nodeInfo.CADType = modelType;

            return new NodeFromProjectViewModel(context, nodePlacement, nodeInfo, projectNodes, selectInput, selectOutput, actionAfterRecreation, true);
        }
        /// <summary>
        /// Picks the view model class from NodeType. Built-in kinds are constructed directly;
        /// Button and every unlisted type, such as Loaded, go through LoadNode. Project returns
        /// null because CreateProjectNodeVM handles it. isPlaceOnView and the selection callbacks
        /// are passed through unchanged.
        /// </summary>
        public NodeItemViewModelBase CreateNodeVM(NodeInfo nodeInfo, INVPData context, Panel nodePlacement, bool showInInputs,
            Action runProgram,
            Action<CodeView> registerCodeView,
            Action<NodeInputViewModel> selectInput,
            Action<NodeItemViewModelBase> selectOutput,
            Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
            bool isPlaceOnView = true)
        {
            NodeItemViewModelBase nodeVM = null;
            switch (nodeInfo.NodeType)
            {
                // Leaves nodeVM null, so callers receive null for Project entries, including the
                // script entries built in GetNodeFolders.
                case NodeType.Project:
                    break;
                case NodeType.Number:
                    // Number and Text share one view and differ only in value type, while Bool
                    // uses its own view; views are passed as factories so each view model creates
                    // its own instance.
                    nodeVM = new NodeSimpleInputViewModel<double>(() => new NodeSimpleInputView(), nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.NumberSlider:
                    nodeVM = new NodeNumberSliderViewModel(nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Text:
                    nodeVM = new NodeSimpleInputViewModel<string>(() => new NodeSimpleInputView(), nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Bool:
                    nodeVM = new NodeSimpleInputViewModel<bool>(() => new NodeBooleanInputView(), nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.List:
                    nodeVM = new NodeCreateListViewModel(nodeInfo, nodePlacement, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Watch:
                    nodeVM = new NodeWatchViewModel(nodeInfo, nodePlacement, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Python:
                    // Python is the only kind that receives the runProgram and registerCodeView
                    // callbacks.
                    nodeVM = new NodePythonCodeViewModel(context, nodeInfo, nodePlacement, runProgram, registerCodeView, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Func:
                    nodeVM = new NodeCreateFuncFromNodeViewModel(nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.Button:
                    // Button nodes come from an assembly like the default kind but get a button
                    // view model; LoadNodesInfo keeps the Button type from manifests for this
                    // case.
                    var itemData = LoadNode(nodeInfo, nodePlacement);
                    nodeVM = new NodeButtonViewModel(context, nodePlacement, itemData, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.RunBranch:
                    nodeVM = new NodeRunBranchByIndexViewModel(nodeInfo, nodePlacement, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.RunBranches:
                    nodeVM = new NodeRunSelectedBranchesViewModel(nodeInfo, nodePlacement, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                case NodeType.ConsoleLog:
                    nodeVM = new NodeConsoleLogViewModel(() => new NodeConsoleLogView(), nodePlacement, nodeInfo, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
                default:
                    // The default case covers Loaded, which LoadNodesInfo assigns to every
                    // manifest entry that is not a Button.
                    var itemLoaded = LoadNode(nodeInfo, nodePlacement);
                    nodeVM = new NodeItemLoadedViewModel(context, nodePlacement, itemLoaded, selectInput, selectOutput, actionAfterRecreation, isPlaceOnView);
                    break;
            }
            // Needed for the Project case, where no view model was created.
            if (nodeVM is not null)
            {
                nodeVM.ShowInInputs = showInInputs;
            }
            return nodeVM;
        }

        /// <summary>
        /// Builds the catalog in this order: built-in common folder, program node-pack manifests,
        /// user node-pack manifests, then user scripts. The top-level folders are then sorted by
        /// name. Manifest entries whose Folder matches an existing top-level folder are merged into
        /// it rather than duplicated.
        /// </summary>
        public List<NodeFolder> GetNodeFolders()
        {
            var allNodes = new List<INodeItemFolder>();

            // Built-in kinds have no PathAssembly or ManifestFolder, because CreateNodeVM
            // constructs them directly rather than loading them.
            var defaultNodes = new List<INodeItemFolder>()
            {
                                new NodeInfo()
                {
                    NodeType = NodeType.Number,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "Number",
                    Text = "Нод для ввода чисел",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME
                },
                new NodeInfo()
                {
                    NodeType = NodeType.NumberSlider,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "NumberSlider",
                    Text = "Нод для ввода чисел с помощью слайдера",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.Text,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "Text",
                    Text = "Нод для ввода текста",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.Bool,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "Bool",
                    Text = "Да/Нет",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.List,
                    ViewType = NodeViewType.NoResults,
                    CoderName = "Ivan Petrov",
                    NodeName = "List",
                    Text = "Создание списков",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.Python,
                    ViewType = NodeViewType.Hide,
                    CoderName = "Ivan Petrov",
                    NodeName = "Python",
                    Text = "Создание нода с помощью языка IronPython",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.Func,
                    ViewType = NodeViewType.Hide,
                    CoderName = "Ivan Petrov",
                    NodeName = "Func",
                    Text = "Создание действия из нода для передачи в нод цикл",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.Watch,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "Watch",
                    Text = "Просмотр результата",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.RunBranch,
                    ViewType = NodeViewType.NoResults,
                    CoderName = "Ivan Petrov",
                    NodeName = "RunBranch",
                    Text = "Запуск ветки",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.RunBranches,
                    ViewType = NodeViewType.NoResults,
                    CoderName = "Ivan Petrov",
                    NodeName = "RunBranches",
                    Text = "Запуск выбранных веток",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                },
                new NodeInfo()
                {
                    NodeType = NodeType.ConsoleLog,
                    ViewType = NodeViewType.Simple,
                    CoderName = "Ivan Petrov",
                    NodeName = "ConsoleLog",
                    Text = "Запись информации в консоль",
                    Folder=Constants.VIEW_COMMON_FOLDER_NAME

                }
            };
            // Added before any manifest is read, so a manifest whose Folder names the common
            // folder merges into it.
            var defaultFolder = new NodeFolder(Constants.VIEW_COMMON_FOLDER_NAME, defaultNodes);
            allNodes.Add(defaultFolder);
            

            var allManifests = GetAllNodePacksManifests(Constants.PATH_TO_INNER_NODES);
            if (allManifests.Any())
            {
                foreach (var manifestItem in allManifests)
                {
                    LoadNodesInfo(manifestItem, allNodes);
                }
            }

            // Directory.GetFiles throws when the directory is missing, so the user node-pack
            // folder must exist for the catalog to build.
            var pathFiles = Directory.GetFiles(SettingService.GetUserNodePacksPath(), Constants.MANIFEST_PATTERN);
            if (pathFiles.Any())
            {
                foreach (var manifestItemInUserFolder in pathFiles)
                {
                    LoadNodesInfo(manifestItemInUserFolder, allNodes);
                }
            }

            // Each matching file becomes a Project entry named by its file name, with PathAssembly
            // holding the script file's path.
            var userScriptNodePaths = Directory.GetFiles(SettingService.GetUserNodeFromScriptsPath(), Constants.FILE_FORMAT_PATTERN);
            if (userScriptNodePaths.Any())
            {
                var scriptNodes = new List<INodeItemFolder>();
                foreach (var nodePathItem in userScriptNodePaths)
                {
                    var nameFile = Path.GetFileName(nodePathItem);
                    var nodeInfo = new NodeInfo()
                    {
                        NodeType = NodeType.Project,
                        ViewType = NodeViewType.Hide,
                        NodeName = nameFile,
                        Folder=Constants.VIEW_SCRIPTS_FOLDER_NAME,
                        PathAssembly = nodePathItem
                    };
                    scriptNodes.Add(nodeInfo);
                }
                // The scripts folder is added only when at least one script file was found.
                var scriptFolder = new NodeFolder(Constants.VIEW_SCRIPTS_FOLDER_NAME, scriptNodes);
                allNodes.Add(scriptFolder);
            }

            // Cast<NodeFolder> requires every top-level item to be a NodeFolder, which holds
            // because only folders are added at this level. The sort orders top-level folders
            // only; their contents keep insertion order.
            var allNodesSorted = allNodes.Cast<NodeFolder>().OrderBy(x => x.Name).ToList();
            return allNodesSorted;
        }

        /// <summary>
        /// Lists manifests matching MANIFEST_PATTERN directly in the resolved folder;
        /// Directory.GetFiles does not search subfolders by default.
        /// </summary>
        private string[] GetAllNodePacksManifests(string localManifestsFolderPath)
        {
            return Directory.GetFiles(SettingService.GetNodePacksPath(localManifestsFolderPath), Constants.MANIFEST_PATTERN);
        }

        /// <summary>
        /// Reads one manifest as an array of NodeInfo, stamps each entry with the manifest's folder
        /// and a node type, groups entries by Folder, and adds each group to the matching folder in
        /// the tree.
        /// </summary>
        private void LoadNodesInfo(string manifestPath, List<INodeItemFolder> allNodes)
        {
            // Stored on every entry so LoadNode can later resolve a relative PathAssembly against
            // this folder.
            var manifestFolder = Directory.GetParent(manifestPath).FullName;
            var defaultType = NodeType.Loaded;
            var nodes = SettingService.Deserialize<NodeInfo[]>(File.ReadAllText(manifestPath)).OrderBy(x => x.Name);
            if (nodes.Any())
            {
                // A Folder key may be dotted, for example "Geometry.Curves", which
                // GetNodeFolderByName turns into nested folders.
                var groups = nodes.GroupBy(x => x.Folder);

                foreach (var item in groups)
                {
                    var nodesInFolder = item.Select<NodeInfo, INodeItemFolder>(x =>
                    {
                        // Any other declared type, including a built-in kind, becomes Loaded, so
                        // CreateNodeVM sends the entry through the reflection path.
                        x.NodeType = x.NodeType == NodeType.Button ? NodeType.Button : defaultType;
                        x.ManifestFolder = manifestFolder;
                        return x;
                    }).OrderBy(x => x.Name).ToList();

                    // Folder entries are placed ahead of plain nodes, matching the folders-first
                    // order that GetNodeFolderByName relies on when inserting.
                    var itemFolders = nodesInFolder.Where(x => x is NodeFolder).ToList();
                    var itemNodes = nodesInFolder.Where(x => x is NodeInfo).ToList();

                    // Returns the existing folder for the key or creates the missing levels, then
                    // returns the deepest one.
                    var existFolder = GetNodeFolderByName(allNodes, item.Key, manifestFolder);
                    if (existFolder is not null)
                    {
                        // Items are appended after what the folder already holds and are not
                        // re-sorted against it.
                        existFolder.Items.AddRange(itemFolders);
                        existFolder.Items.AddRange(itemNodes);
                        continue;
                    }
                    var nodeFolder = new NodeFolder(item.Key, manifestFolder, itemFolders.Concat(itemNodes).ToList());
                    allNodes.Add(nodeFolder);


                }
            }
        }

        /// <summary>
        /// Splits the dotted name into levels and descends one level at a time, matching only
        /// folders by exact name and creating any missing level. New folders take the manifest
        /// folder passed in. For "A.B", where A exists and holds only [n1], B is created inside A,
        /// giving [B, n1], and B is returned.
        /// </summary>
        private NodeFolder GetNodeFolderByName(IList<INodeItemFolder> folders, string name, string manifest)
        {
            var namesList = name.Split('.');

            IList<INodeItemFolder> currentFolders = folders;
            NodeFolder result = null;
            for (int i = 0; i < namesList.Length; i++)
            {
                var folderLevelName = namesList[i];
                // Only folders are matched, so a node of the same name gets a folder beside it.
                var foundFolder = currentFolders.OfType<NodeFolder>().FirstOrDefault(x => x.Name == folderLevelName);
                if (foundFolder is not null)
                {
                    result = foundFolder;
                    currentFolders = result.Items;
                    continue;
                }
                result = new NodeFolder(folderLevelName, manifest, new List<INodeItemFolder>());
                // The insert index is the number of folders already at this level, so the new
                // folder lands after them and ahead of the nodes; for example [F1, F2, n1] becomes
                // [F1, F2, New, n1]. At the top level, where all items are folders, the new folder
                // is appended.
                var countFolders = currentFolders.Where(x => x is NodeFolder).Count();
                currentFolders.Insert(countFolders, result);
                currentFolders = result.Items;
            }
            return result;
        }

        /// <summary>
        /// Restores a saved node in three steps. First, view models with a variable input count get
        /// enough inputs. Next, each saved link is replayed by passing the source node to
        /// selectOutput and then this node's input to selectInput. Last, stored values are set.
        /// Inputs must exist before links are replayed.
        /// </summary>
        public static void SetValuesToNodeVM(NodeItemViewModelBase nodeVM, NodeToSave saved, List<(NodeItemViewModelBase, NodeToSave)> existedNodes, Panel nodePlacement, Action<NodeItemViewModelBase> selectOutput, Action<NodeInputViewModel> selectInput)
        {
            //Добавить инпуты если имееются
            var nodeVMAsList = nodeVM as NodeCreateListViewModel;
            if (nodeVMAsList is not null)
            {
                // This only grows the input list; a view model that already has as many inputs as
                // saved, or more, is left unchanged.
                for (int i = nodeVMAsList.ViewInputs.Count; i < saved.Inputs.Count; i++)
                {
                    nodeVMAsList.AddNewInput();
                }
            }

            var nodeVMAsBranch = nodeVM as NodeRunBranchByIndexViewModel;
            if (nodeVMAsBranch is not null)
            {
                for (int i = nodeVMAsBranch.ViewInputs.Count; i < saved.Inputs.Count; i++)
                {
                    nodeVMAsBranch.AddNewInput();
                }
            }

            var nodeVMAsBranches = nodeVM as NodeRunSelectedBranchesViewModel;
            if (nodeVMAsBranches is not null)
            {
                for (int i = nodeVMAsBranches.ViewInputs.Count; i < saved.Inputs.Count; i++)
                {
                    nodeVMAsBranches.AddNewInput();
                }
            }

            var nodeVMAsPython = nodeVM as NodePythonCodeViewModel;
            if (nodeVMAsPython is not null)
            {
                for (int i = nodeVMAsPython.ViewInputs.Count; i < saved.Inputs.Count; i++)
                {
                    nodeVMAsPython.AddNewInput();
                }
            }

            // Each saved input is a nullable Id, with a value only when the input was linked. The
            // source node is looked up by that Id in existedNodes, so it must already be there;
            // otherwise FirstOrDefault yields a default tuple whose Item1 is null.
            for (int i = 0; i < saved.Inputs.Count; i++)
            {
                var savedInput = saved.Inputs[i];
                if (savedInput.HasValue)
                {
                    var existNodeSavedData = existedNodes.FirstOrDefault(x => x.Item2.Id == savedInput);
                    // Either callback may be null, in which case that half of the link step is
                    // skipped.
                    if (selectOutput is not null)
                    {
                        selectOutput(existNodeSavedData.Item1);
                    }

                    NodeInputViewModel input = null;
                    // If the node has fewer inputs than the saved index, a generic object input is
                    // appended at the end. For example, with 2 inputs and a link saved at index 2,
                    // ViewInputs[2] throws and the new input becomes index 2.
                    try
                    {
                        input = nodeVM.ViewInputs[i];
                    }
                    catch (Exception)
                    {
                        input = new NodeInputViewModel("object", typeof(object), nodePlacement);
                        input.SetOwner(nodeVM, selectInput);
                        nodeVM.ViewInputs.Add(input);
                    }
                    if (selectInput is not null)
                    {
                        selectInput(input);
                    }
                }
            }
            // With no saved values, links are restored but nothing else.
            if (saved.Values is null)
            {
                return;
            }

            //Если стринг
            var nodeVMAsString = nodeVM as INodeWithInput<string>;
            if (nodeVMAsString is not null)
            {
                var savedStringValue = saved.Values.FirstOrDefault(x => x.PropName == "InputValue");
                if (savedStringValue is not null)
                {
                    if (savedStringValue.Value is not null)
                    {
                        nodeVMAsString.InputValue = savedStringValue.Value.ToString();
                    }
                }
            }
            else
            {
                //Если числовая переменная
                var nodeVMAsNumber = nodeVM as INodeWithInput<double>;
                if (nodeVMAsNumber is not null)
                {
                    var savedDoubleValue = saved.Values.FirstOrDefault(x => x.PropName == "InputValue");
                    if (savedDoubleValue is not null)
                    {
                        if (savedDoubleValue.Value is not null)
                        {
                            // The pattern matches only a boxed double, so a saved number held as
                            // another numeric type leaves InputValue unchanged.
                            if (savedDoubleValue.Value is double value)
                            {
                                nodeVMAsNumber.InputValue = value;
                            }
                        }
                    }
                    //Если числовая переменная максимум, минимум и шаг
                    var nodeVMAsNumberSlider = nodeVM as NodeNumberSliderViewModel;
                    if (nodeVMAsNumberSlider is not null)
                    {
                        SetSavedValueFromSlider(nodeVMAsNumberSlider, "Max", saved.Values);
                        SetSavedValueFromSlider(nodeVMAsNumberSlider, "Min", saved.Values);
                        SetSavedValueFromSlider(nodeVMAsNumberSlider, "Step", saved.Values);
                    }
                }
                else
                {
                    //Если логическая переменная
                    var nodeVMAsBool = nodeVM as INodeWithInput<bool>;
                    if (nodeVMAsBool is not null)
                    {
                        var savedBoolValue = saved.Values.FirstOrDefault(x => x.PropName == "InputValue");
                        if (savedBoolValue is not null)
                        {
                            if (savedBoolValue.Value is not null)
                            {
                                if (savedBoolValue.Value is bool value)
                                {
                                    nodeVMAsBool.InputValue = value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the view model implements none of the three
                        // INodeWithInput interfaces checked above.
                        var nodeVMAsConsole = nodeVM as NodeConsoleLogViewModel;
                        if (nodeVMAsConsole is not null)
                        {
                            var savedStringValue = saved.Values.FirstOrDefault(x => x.PropName == "InputValue");
                            if (savedStringValue is not null)
                            {
                                if (savedStringValue.Value is not null)
                                {
                                    nodeVMAsConsole.InputValue = savedStringValue.Value.ToString();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one property by name and does nothing if it is absent. When the property is
        /// found, the direct (double) unboxing cast throws if the stored value is null or is not a
        /// boxed double, unlike the pattern check used for InputValue in SetValuesToNodeVM.
        /// </summary>
        private static void SetSavedValueFromSlider(NodeNumberSliderViewModel sliderVM, string prop, IEnumerable<NodeValue> values)
        {
            var savedValue = values.FirstOrDefault(x => x.PropName == prop);
            if (savedValue is not null)
            {
                if (prop == "InputValue")
                    sliderVM.InputValue = (double)savedValue.Value;
                if (prop == "Max")
                    sliderVM.Max = (double)savedValue.Value;
                if (prop == "Min")
                    sliderVM.Min = (double)savedValue.Value;
                if (prop == "Step")
                    sliderVM.Step = (double)savedValue.Value;
            }
        }
    }
}
