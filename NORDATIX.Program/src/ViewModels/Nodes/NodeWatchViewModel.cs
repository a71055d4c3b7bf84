/*
 * A node that shows the result of whatever is wired to its single input. Execute runs the upstream
 * node, takes its result as its own and sets WatchValue to that result's text. When the value is a
 * collection and not a string, it also builds a folder tree for WatchList on a background task;
 * otherwise WatchList is cleared. Which of the list view and the string view is visible depends
 * only on whether WatchList is null. CreateViewForLists recurses through nested collections, using
 * dynamic member access to detect key/value pairs and string-indexable collections.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace NORDATIX.Program.ViewModels.Nodes
{
    internal class NodeWatchViewModel : NodeItemViewModelBase
    {
        private string _watchValue;
        private List<TreeFolder> _watchList;

        public string WatchValue
        {
            get { return _watchValue; }
            private set
            {
                _watchValue = value;
                RaisePropertyChanged("WatchValue");
            }
        }
        public List<TreeFolder> WatchList
        {
            get { return _watchList; }
            private set
            {
                _watchList = value;
                RaisePropertyChanged("WatchList");
                // Both visibility properties are derived from WatchList, so they are raised again
                // whenever it changes.
                RaisePropertyChanged("ListViewVisibility");
                RaisePropertyChanged("StringViewVisibility");
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so in WPF the hidden view still takes up layout space.
        /// </summary>
        public Visibility ListViewVisibility { get { if (WatchList != null) return Visibility.Visible; else return Visibility.Hidden; } }
        public Visibility StringViewVisibility { get { if (WatchList != null) return Visibility.Hidden; else return Visibility.Visible; } }

        public NodeWatchViewModel(NodeInfo nodeInfo,
                                  System.Windows.Controls.Panel nodePlacement,
                                  Action<NodeInputViewModel> selectInput,
                                  Action<NodeItemViewModelBase> selectOutput,
                                  Action<NodeItemViewModelBase, NodeItemViewModelBase> actionAfterRecreation,
                                  bool isPlaceOnView)
            : base(nodeInfo, () => new NodeWatchView(), nodePlacement, isPlaceOnView,
                 new List<NodeInputViewModel>() { new NodeInputViewModel("нод", typeof(object), nodePlacement) },
                 selectInput, selectOutput, actionAfterRecreation)
        {
        }

        protected override void Execute()
        {
            // With no port, or with an unwired port, prevNode is null. Result then becomes null,
            // WatchValue becomes null and WatchList is cleared.
            var prevNode = ViewInputs.FirstOrDefault()?.InputNode;
            prevNode?.ExecuteNode();
            Result = prevNode?.Result;

            var result = Result?.Value;
            // The string type is excluded because a string is itself an IEnumerable of chars; it
            // is shown as text instead.
            if (Result?.ValueType != typeof(string) && result is IEnumerable list)
            {
                // The tree is built off the calling thread, and WatchList is assigned whenever the
                // build completes, which may be after Execute returns.
                Task.Run(() =>
                {
                    return WatchList = CreateViewForLists(list);
                });
            }
            else
            {
                WatchList = null;
            }

            // Uses NodeResult's own ToString rather than the ToString of the value it holds.
            WatchValue = Result?.ToString();
        }

        public override NodeItemViewModelBase Copy()
        {
            return new NodeWatchViewModel(NodeInfo.Copy(),
                                        NodePlacement, _selectInput, _selectOutput, _actionAfterRecreation, _isPlaceOnView);
        }

        /// <summary>
        /// Builds one tree level per collection: nested lists become "List" folders, key/value
        /// pairs become folders named by key, and plain items and strings become leaves. Null items
        /// and values become a "null" leaf.
        /// </summary>
        private List<TreeFolder> CreateViewForLists(IEnumerable value)
        {
            List<TreeFolder> listResult = new List<TreeFolder>();

            foreach (var item in value)
            {
                // Through covariance, IEnumerable<object> matches only collections of reference
                // types. A nested List<int> fails this test and falls through to the checks below.
                if (item is IEnumerable<object> list)
                {
                    var inList = CreateViewForLists(list);
                    TreeFolder fold = new TreeFolder("List", inList);
                    listResult.Add(fold);
                }
                else
                {
                    // Any object with Key and Value members, such as a dictionary's KeyValuePair,
                    // is read by dynamic binding. A binding failure means the item is not treated
                    // as a pair.
                    if (TryGetKeyValue(item, out var key, out var v))
                    {
                        var k = key.ToString();
                        if (v is IEnumerable e && !(v is string))
                        {
                            var inList = CreateViewForLists(e);
                            TreeFolder fold = new TreeFolder(k, inList);
                            listResult.Add(fold);
                        }
                        else
                        {
                            TreeFolder fold = new TreeFolder(k, new List<TreeFolder>() { new TreeFolder(v?.ToString() ?? "null") });
                            listResult.Add(fold);
                        }
                    }
                    else if (item != null && TryGetValue(value, item.ToString(), out var o))
                    {
                        if (o is IEnumerable e && !(o is string))
                        {
                            var inList = CreateViewForLists(e);
                            TreeFolder fold = new TreeFolder(item.ToString(), inList);
                            listResult.Add(fold);
                        }
                        else
                        {
                            TreeFolder fold = new TreeFolder(item.ToString(), new List<TreeFolder>() { new TreeFolder(o?.ToString() ?? "null") });
                            listResult.Add(fold);
                        }
                    }
                    else
                    {
                        TreeFolder fold = new TreeFolder(item?.ToString() ?? "null");
                        listResult.Add(fold);
                    }
                }
            }

            return listResult;
        }

        private bool TryGetValue(object element, string key, out object value)
        {
            value = null;
            try
            {
                // Any exception, whether a binder error for a missing indexer or a missing key,
                // makes this return false.
                value = (element as dynamic)[key];
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool TryGetKeyValue(object element, out object key, out object value)
        {
            key = null;
            value = null;
            try
            {
                // Both members must bind. If Value fails, key may already be set when false is
                // returned.
                key = (element as dynamic).Key;
                value = (element as dynamic).Value;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
