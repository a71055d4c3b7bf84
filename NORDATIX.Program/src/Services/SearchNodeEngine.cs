/*
 * Builds a flat list of the leaf NodeInfo items in the folder tree handed to the constructor, then
 * filters that list by a case-insensitive substring of the name. A search runs on a pool thread
 * and posts each match to the dispatcher captured at construction. There the match is appended
 * both to the result collection already handed out through setNewResult and to a cache entry for
 * that query. An empty or blank query restores the full folder list, a repeated query is rebuilt
 * from the cache, and Dispose clears the cache.
 */
using Microsoft.Scripting.Utils;
using NORDATIX.Program.Models.Nodes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace NORDATIX.Program.Services
{
    /// <summary>
    /// Движок поиска нод
    /// </summary>
    internal class SearchNodeEngine : IDisposable
    {
        /// <summary>
        /// Keyed by the lower-cased query as typed (not trimmed), so "abc" and "abc " are separate
        /// entries; each list gathers the items AddItems added for that query.
        /// </summary>
        private Dictionary<string, List<INodeItemFolder>> _cache = 
            new Dictionary<string, List<INodeItemFolder>>();

        private ObservableCollection<INodeItemFolder> _resultRef;

        private List<NodeFolder> _allNodeFolders;
        private List<NodeInfo> _allNodeInfos = new List<NodeInfo>();

        private Action<ObservableCollection<INodeItemFolder>> _setNewResult;

        // The dispatcher of the thread that creates the engine; a CAD host may have no WPF Application.
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public SearchNodeEngine(
            ObservableCollection<INodeItemFolder> source,
            Action<ObservableCollection<INodeItemFolder>> setNewResult)
        {
            _resultRef = source;
            // Every item of source must be a NodeFolder, or Cast throws InvalidCastException;
            // ToList takes a snapshot, so later changes to source are not seen here.
            _allNodeFolders = source.Cast<NodeFolder>().ToList();
            foreach (NodeFolder nodeFolder in _allNodeFolders)
            {
                GetAllNodeInfos(nodeFolder);
            }
            _setNewResult = setNewResult;
        }

        /// <summary>
        /// Returns the first leaf in depth-first folder order that satisfies pattern, or null when
        /// none does.
        /// </summary>
        public NodeInfo GetNodeByFunc(Func<NodeInfo, bool> pattern)
        {
            return _allNodeInfos.FirstOrDefault(pattern);
        }

        /// <summary>
        /// Walks the tree depth-first, collecting NodeInfo leaves in order and descending into
        /// nested folders; items of any other type are skipped.
        /// </summary>
        private void GetAllNodeInfos(NodeFolder nodeFolder)
        {
            foreach (var item in nodeFolder.Items)
            {
                if (item is NodeInfo nodeInfo)
                {
                    _allNodeInfos.Add(nodeInfo);
                    continue;
                }

                if (item is NodeFolder newNodeFolder)
                {
                    GetAllNodeInfos(newNodeFolder);
                }
            }
        }

        public void Dispose()
        {
            _cache.Clear();
        }

        /// <summary>
        /// Returns the internal list itself, so a caller that edits it also changes what an empty
        /// query shows.
        /// </summary>
        public List<NodeFolder> GetAllFolders()
        {
            return _allNodeFolders;
        }

        /// <summary>
        /// Начать поиск и инициализировать элементы
        /// </summary>
        public void SearchNodeByName(string nodeName)
        {
            // Lower-casing here and on each item name makes the match case-insensitive; a null
            // nodeName throws NullReferenceException.
            nodeName = nodeName.ToLower();
            if (string.IsNullOrEmpty(nodeName.Trim()))
            {
                // A query of only spaces, e.g. "   ", trims to empty and brings back the full
                // top-level folder list.
                _resultRef = new ObservableCollection<INodeItemFolder>(_allNodeFolders);
                _setNewResult.Invoke(_resultRef);
                return;
            }

            if (_cache.ContainsKey(nodeName))
            {
                // The cached list is copied into a new collection, so edits to the displayed
                // result do not alter the cache.
                _resultRef = new ObservableCollection<INodeItemFolder>(_cache[nodeName]);
                _setNewResult.Invoke(_resultRef);
                return;
            }

            // Each search fills a collection of its own, so a search still running adds nothing to
            // the results of a newer one.
            _resultRef = new ObservableCollection<INodeItemFolder>();
            // The empty collection is handed over before the search starts, so the caller binds to
            // it and sees items arrive as matches are posted.
            _setNewResult.Invoke(_resultRef);
            var result = _resultRef;
            // The entry is created up front because AddItems indexes _cache[name] directly and
            // would otherwise throw KeyNotFoundException; the same query typed again then takes
            // the cache branch.
            _cache.Add(nodeName, new List<INodeItemFolder>());

            Task.Run(() =>
            {
                // Runs on a pool thread; only the name checks happen here, and all collection
                // changes are posted back to the dispatcher.
                SearchNodes(_allNodeInfos, nodeName, result);
            });
        }

        private void SearchNodes(
           IEnumerable<INodeItemFolder> items,
           string name,
           ObservableCollection<INodeItemFolder> result)
        {
            foreach (var item in items)
            {
                // Substring test on lower-cased names; e.g. the query "pump" matches an item named
                // "Main Pump".
                if (item.Name.ToLower().Contains(name))
                {
                    // BeginInvoke queues the add on the dispatcher thread and returns at once, so
                    // the ObservableCollection and the cache lists are only changed on that
                    // thread.
                    _dispatcher.BeginInvoke(new Action(() =>
                    {
                        AddItems(item, result, name);
                    }));
                }
                if (item is NodeFolder folder)
                {
                    SearchNodes(folder.Items, name, result);
                    continue;
                }

            }
        }

        private void AddItems(INodeItemFolder nodeItemFolder, ObservableCollection<INodeItemFolder> result, string name)
        {
            // A matching folder contributes its direct children, not itself; a folder "Valves"
            // with three items adds those three.
            if (nodeItemFolder is NodeFolder nodeFolder)
            {
                CollectionUtils.AddRange(result, nodeFolder.Items);
                _cache[name].AddRange(nodeFolder.Items);
                return;
            }
            result.Add(nodeItemFolder);
            _cache[name].Add(nodeItemFolder);
        }
    }
}
