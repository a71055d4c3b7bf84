/*
 * Draws a connector from a node's output to a node input on a shared WPF panel. Construction
 * builds it at once: anchor points in each view's own coordinates are transformed into panel
 * coordinates and joined by a stub-curve-stub Path added to the panel. Update replaces the path
 * using the current layout; Remove takes it off the panel and out of the output node's
 * LinesFromOutput list.
 */
using NORDATIX.Program.ViewModels.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NORDATIX.Program.Models.Nodes
{
    internal class LineForNodes
    {
        private Panel _placement;
        public UIElement Line { get; private set; }
        public NodeItemViewModelBase Output { get; }
        public NodeInputViewModel Input { get; }

        public LineForNodes(NodeItemViewModelBase output, NodeInputViewModel input, Panel placement)
        {
            Output = output;
            Input = input;
            _placement = placement;

            CreateLine();
        }
        public void CreateLine()
        {
            Point startingPoint = new Point(Output.NodeItemView.ActualWidth, Output.NodeItemView.ActualHeight / 2);
            // Anchors sit at the vertical middle: the output view's right edge and the input's
            // left edge, using the owner node's view when the input has no view of its own.
            Point endingPoint = new Point(0, (Input.InputView ?? Input.Owner.NodeItemView).ActualHeight / 2);
            try
            {
                startingPoint = Output.NodeItemView.TransformToAncestor(_placement).Transform(startingPoint);
                endingPoint = (Input.InputView ?? Input.Owner.NodeItemView).TransformToAncestor(_placement).Transform(endingPoint);
            }
            catch
            {
                // When either view cannot be transformed into the panel, the connector detaches
                // itself and is left with no line.
                Remove();
                Line = null;
                return;
            }

            Path path = CreateBezierCurve(startingPoint, endingPoint);
            this.Line = path;
            _placement.Children.Add(Line);
        }

        public static Path CreateBezierCurve(System.Windows.Point startPoint, System.Windows.Point endPoint)
        {
            Path path = new Path();

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = startPoint;

            Point secondPoint = new Point(startPoint.X + 5, startPoint.Y);
            Point beforeEndingPoint = new Point(endPoint.X - 20, endPoint.Y);

            PolyLineSegment pl1 = new PolyLineSegment();
            pl1.Points.Add(startPoint);
            pl1.Points.Add(secondPoint);
            pathFigure.Segments.Add(pl1);

            BezierSegment bezierSegment = new BezierSegment();
            double xDiff = endPoint.X - startPoint.X;
            // Control points sit half the horizontal gap inward: start (0,0) and end (100,50) give
            // stubs to (5,0) and from (80,50), with controls (55,0) and (30,50).
            bezierSegment.Point1 = new Point(secondPoint.X + xDiff / 2, secondPoint.Y);
            bezierSegment.Point2 = new Point(beforeEndingPoint.X - xDiff / 2, beforeEndingPoint.Y);
            bezierSegment.Point3 = beforeEndingPoint;
            pathFigure.Segments.Add(bezierSegment);

            PolyLineSegment pl2 = new PolyLineSegment();
            pl2.Points.Add(beforeEndingPoint);
            pl2.Points.Add(endPoint);
            pathFigure.Segments.Add(pl2);

            path.Data = new PathGeometry { Figures = new PathFigureCollection { pathFigure } };
            path.Stroke = System.Windows.Media.Brushes.Black;
            path.StrokeThickness = 1.5;

            return path;
        }

        public void Update()
        {
            // The old path goes before CreateLine adds a new one; a failed rebuild also drops the
            // connector from its output node.
            _placement.Children.Remove(Line);
            CreateLine();
        }
        public void Remove()
        {
            _placement.Children.Remove(Line);
            Output.LinesFromOutput.Remove(this);
        }
    }
}
