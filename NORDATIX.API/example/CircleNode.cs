using NORDATIX.API.Geometry;
using NORDATIX.API.Nodes;

namespace NORDATIX.ExampleNodes;

/// <summary>
/// Draws a filled circle at the origin. The program makes one input port per NodeInput
/// attribute and passes the ports' results to Execute in port order.
/// </summary>
[NodeInput("Радиус", typeof(double))]
public class CircleNode : INode
{
    public NodeResult Execute(INVPData context, List<NodeResult> inputs)
    {
        // An unconnected port arrives as null.
        var radius = inputs[0]?.Value is double value ? value : 1000d;
        Circle circle = context.CreateCircle(context.CreatePoint(0, 0, 0), radius, true);
        context.Console?.Write($"Площадь круга: {circle.GetArea()}");
        return new NodeResult(circle);
    }
}
