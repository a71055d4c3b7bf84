/*
 * Runs single node view models outside the UI. Each node is made without its constructor and is
 * given, by reflection, only the ports, results and private fields its ExecuteNode reads. Source
 * builds an upstream port whose node already holds a result, so the node under test reads that
 * value as its input. Each test then calls ExecuteNode and checks Result, IsFailed or the node's
 * display properties.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.ViewModels.Nodes;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// Running nodes. Node view models and ports take a WPF Panel, so they are made here without their
/// constructor, holding only what a run reads.
/// </summary>
public class NodeRunTests
{
    /// <summary>
    /// Allocates without running any constructor, so every field stays null or default until it is
    /// set below.
    /// </summary>
    private static T Make<T>() => (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

    /// <summary>
    /// Looks up the property on the type that declares it; SetValue also works through a non-public
    /// setter.
    /// </summary>
    private static void Set<T>(object target, string property, object value) =>
        typeof(T).GetProperty(property)!.SetValue(target, value);

    /// <summary>
    /// Sets a private instance field; the name must match exactly, or GetField returns null and the
    /// call throws a NullReferenceException.
    /// </summary>
    private static void SetField<T>(object target, string field, object value) =>
        typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(target, value);

    /// <summary>
    /// A port wired to a node that has already run and gives the value.
    /// </summary>
    private static NodeInputViewModel Source(object value)
    {
        // The node's generic type does not limit the value that is placed in its Result.
        var node = Make<NodeSimpleInputViewModel<double>>();
        Set<NodeItemViewModelBase>(node, nameof(NodeItemViewModelBase.Result), new NodeResult(value));
        // Marks the node as already run.
        Set<NodeItemViewModelBase>(node, nameof(NodeItemViewModelBase.IsExecuted), true);
        var port = Make<NodeInputViewModel>();
        Set<NodeInputViewModel>(port, nameof(NodeInputViewModel.InputNode), node);
        return port;
    }

    [Fact]
    public void Watch_DropsTheOldListTreeWhenTheValueIsNotAList()
    {
        var watch = Make<NodeWatchViewModel>();
        Set<NodeItemViewModelBase>(watch, nameof(NodeItemViewModelBase.ViewInputs), new ObservableCollection<NodeInputViewModel> { Source(5.0) });
        // The tree a list shown earlier left behind.
        Set<NodeWatchViewModel>(watch, nameof(NodeWatchViewModel.WatchList), new List<TreeFolder> { new TreeFolder("1") });

        // The scalar 5.0 gives the text 5 and clears the tree that an earlier list left behind.
        watch.ExecuteNode();

        Assert.Equal("5", watch.WatchValue);
        Assert.Null(watch.WatchList);
    }

    [Fact]
    public void RunSelectedBranches_TakesAnIntegerListOfIndexes()
    {
        var branches = Make<NodeRunSelectedBranchesViewModel>();
        // One leading input holds the index list; the remaining inputs are the branches, here "a"
        // at index 0 and "b" at index 1.
        SetField<NodeRunSelectedBranchesViewModel>(branches, "_startCountInputs", 1);
        Set<NodeItemViewModelBase>(branches, nameof(NodeItemViewModelBase.ViewInputs),
            new ObservableCollection<NodeInputViewModel> { Source(new List<int> { 1, 0 }), Source("a"), Source("b") });

        branches.ExecuteNode();

        Assert.False(branches.IsFailed);
        // The indexes [1, 0] pick the branches in that order, which gives b and then a.
        Assert.Equal(new object[] { "b", "a" }, (List<object>)branches.Result.Value);
    }

    [Fact]
    public void Python_GivesNoValueWhenTheScriptSetsNone()
    {
        var python = Make<NodePythonCodeViewModel>();
        Set<NodeItemViewModelBase>(python, nameof(NodeItemViewModelBase.ViewInputs), new ObservableCollection<NodeInputViewModel> { Source(2) });
        // The run reports through _resultView, and this one writes whatever it receives into
        // OutValue.
        SetField<NodePythonCodeViewModel>(python, "_resultView",
            new ResultView(value => Set<NodePythonCodeViewModel>(python, nameof(NodePythonCodeViewModel.OutValue), value)));

        // Input 2 times 3 gives 6.
        python.InputValue = "Result.Set(Inputs[0] * 3)";
        python.ExecuteNode();
        Assert.Equal(6, python.Result.Value);

        // Clears the executed state so that the second ExecuteNode runs again.
        python.ResetExecuted();
        // A script that never calls Result.Set runs without failing and leaves the value null.
        python.InputValue = "x = Inputs[0]";
        python.ExecuteNode();
        Assert.False(python.IsFailed);
        Assert.Null(python.Result.Value);
    }

    [Fact]
    public void ProjectNode_LeavesAnUnwiredInnerInputItsOwnValue()
    {
        var inner = Make<NodeSimpleInputViewModel<double>>();
        Set<NodeItemViewModelBase>(inner, nameof(NodeItemViewModelBase.ViewInputs), new ObservableCollection<NodeInputViewModel>());
        // The field behind NextNodes is set to an empty collection instead of null.
        SetField<NodeItemViewModelBase>(inner, "<NextNodes>k__BackingField", new ObservableCollection<NodeItemViewModelBase>());
        inner.InputValue = 7.0;
        var project = Make<NodeFromProjectViewModel>();
        Set<NodeItemViewModelBase>(project, nameof(NodeItemViewModelBase.IsNodeExist), true);
        // The project node's only port is left unwired, so its InputNode is null.
        Set<NodeItemViewModelBase>(project, nameof(NodeItemViewModelBase.ViewInputs), new ObservableCollection<NodeInputViewModel> { Make<NodeInputViewModel>() });
        // Maps the project's first input to inner.
        SetField<NodeFromProjectViewModel>(project, "_allInputsNodes", new List<INodeWithInput> { inner });
        SetField<NodeFromProjectViewModel>(project, "_projectNodes", new List<(NodeItemViewModelBase, NodeToSave)> { (inner, new NodeToSave()) });

        // With nothing wired, inner keeps its own 7.0, and the project's result lists that value.
        project.ExecuteNode();

        Assert.Equal(new object[] { 7.0 }, (List<object>)project.Result.Value);
    }
}
