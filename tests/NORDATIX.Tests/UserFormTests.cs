/*
 * Checks how UISettingService lays out a default user form from a project's nodes, and that a form
 * setting survives conversion to XML and back. CreateDefault places input nodes in column 0 and
 * button nodes in column 1 in the order given, skips other node types, and sizes the grid from the
 * two counts. GetXMLCode and GetSetting are expected to undo each other exactly.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels.Nodes;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// The default user form and its XML. Node view models take a WPF Panel, so they are made here
/// without their constructor, holding only the Id, Name and NodeInfo that the form reads.
/// </summary>
public class UserFormTests
{
    /// <summary>
    /// NodeInfo is written through its backing field, while Id and Name go through SetId and the
    /// Name setter.
    /// </summary>
    private static NodeItemViewModelBase Node<T>(string name, NodeType type) where T : NodeItemViewModelBase
    {
        var node = (NodeItemViewModelBase)RuntimeHelpers.GetUninitializedObject(typeof(T));
        node.SetId(Guid.NewGuid());
        node.Name = name;
        typeof(NodeItemViewModelBase).GetField("<NodeInfo>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(node, new NodeInfo { NodeName = name, NodeType = type });
        return node;
    }

    [Fact]
    public void CreateDefault_PutsInputsInColumn0AndButtonsInColumn1()
    {
        var text = Node<NodeSimpleInputViewModel<string>>("Текст", NodeType.Text);
        var slider = Node<NodeNumberSliderViewModel>("Слайдер", NodeType.NumberSlider);
        var button = Node<NodeButtonViewModel>("Кнопка", NodeType.Button);
        var loaded = Node<NodeItemLoadedViewModel>("Нод", NodeType.Loaded);

        // The nodes are passed as text, loaded, button, slider, and the loaded node gets no place
        // on the form.
        var setting = UISettingService.CreateDefault(new[] { text, loaded, button, slider }, @"/projects/plan.nvproj");

        // The title is the file name taken from the project path.
        Assert.Equal("plan.nvproj", setting.Title);
        var grid = setting.MainGrid;
        // Inputs keep their relative order, so text takes row 0 and slider row 1.
        Assert.Equal(new[] { (text.Id, 0, 0, NodeType.Text), (slider.Id, 1, 0, NodeType.NumberSlider) },
            grid.Inputs.Select(x => (x.NodeId, x.Row, x.Column, x.NodeType)));
        Assert.Equal(new[] { (button.Id, 0, 1, "Кнопка") }, grid.Buttons.Select(x => (x.NodeId, x.Row, x.Column, x.Name)));
        Assert.Equal(2, grid.ColumnCount);
        // Two inputs against one button, which counts as two rows, give 2 rows.
        Assert.Equal(2, grid.RowCount);

        // The buttons side counts one row more: one input and two buttons give three rows.
        var buttons = UISettingService.CreateDefault(new[] { text, button, Node<NodeButtonViewModel>("Ещё", NodeType.Button) }, "p.nvproj");
        Assert.Equal(3, buttons.MainGrid.RowCount);

        var none = UISettingService.CreateDefault(new[] { loaded }, "p.nvproj");
        // A form with nothing on it still gets one column and one row.
        Assert.Equal((1, 1), (none.MainGrid.ColumnCount, none.MainGrid.RowCount));
    }

    [Fact]
    public void XmlCode_RoundTripsTheLayout()
    {
        var nodeId = Guid.NewGuid();
        var setting = new UserUISetting
        {
            Title = "Форма",
            FontSize = 16,
            MainGrid = new GridUISet
            {
                RowCount = 2,
                ColumnCount = 2,
                Buttons = { new ButtonUISet { NodeId = nodeId, Name = "Пуск", Column = 1, BorderRadius = "4,8" } },
                Grids = { new GridUISet { Row = 1, Inputs = { new InputUISet { NodeId = nodeId, NodeType = NodeType.Bool } } } }
            }
        };

        // Serializing the parsed setting again must give the same XML, so nothing is lost or
        // reordered.
        var xml = UISettingService.GetXMLCode(setting);
        var back = UISettingService.GetSetting(xml);

        Assert.Equal(xml, UISettingService.GetXMLCode(back));
        Assert.Equal("Пуск", back.MainGrid.Buttons.Single().Name);
        // BorderRadius comes back as the same string it was set to.
        Assert.Equal("4,8", back.MainGrid.Buttons.Single().BorderRadius);
        // A nested grid comes back with its input's type and node Id.
        Assert.Equal(NodeType.Bool, back.MainGrid.Grids.Single().Inputs.Single().NodeType);
        Assert.Equal(nodeId, back.MainGrid.Grids.Single().Inputs.Single().NodeId);
    }
}
