/*
 * An open chain of segments with no closing edge. It is built either from points, giving one Line
 * for each consecutive pair, or from lines, with Points rebuilt as every start plus the last end.
 * GetLength sums the segment lengths.
 */
namespace NORDATIX.API.Geometry;

public class Polyline : Interfaces.IViewElement
{
    public Guid Id { get; }
    public IEnumerable<XYZ> Points { get; }
    private List<Line> _lines = new();

    internal Polyline(IEnumerable<XYZ> points)
    {
        Id = Guid.NewGuid();
        Points = points;

        var pointsList = points.ToList();
        for (var index = 1; index < pointsList.Count; index++)
        {
            var startPoint = pointsList[index - 1];
            var endPoint = pointsList[index];
            var line = new Line(startPoint, endPoint);
            _lines.Add(line);
        }
    }

    public IEnumerable<Line> GetLines() => _lines;

    internal Polyline(IEnumerable<Line> lines)
    {
        Id = Guid.NewGuid();
        _lines = lines.ToList();

        var points = new List<XYZ>();
        foreach (var line in lines)
            points.Add(line.Start);
        // An empty line sequence has no Last element, so this throws.
        points.Add(lines.Last().End);

        Points = points;
    }

    public double GetLength() => _lines.Sum(line => line.Length);
}
