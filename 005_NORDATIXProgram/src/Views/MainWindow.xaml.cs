using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using Form = System.Windows.Forms.Form;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.Forms.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Panel = System.Windows.Controls.Panel;
using Point = System.Windows.Point;

namespace NORDATIX.Program.Views
{
    public partial class MainWindow : Window
    {
        private Point?      _lastCenterPositionOnTarget;
        private Point?      _lastMousePositionOnTarget;
        private Point?      _lastDragPoint;

        private MainWindowViewModel _mainWindowVM;

        private Point _startSelectionMouse;
        private Point _endSelectionMouse;

        private Rectangle _selectionRectangle               = null;
        /// <summary>
        /// Selection fill is shared across every rectangle, and its opacity is set to 0.5 each time
        /// one is drawn.
        /// </summary>
        private SolidColorBrush _selectionColor             = (SolidColorBrush)new BrushConverter().ConvertFrom("#BDD4CE");
        private SolidColorBrush _selectionColorContour      = (SolidColorBrush)new BrushConverter().ConvertFrom("#C7D5E2");
        internal MainWindow(string filePath, Action afterProjectClosed, IRevitContext revitContext)
        {
            InitializeComponent();

            this._mainWindowVM      = new  MainWindowViewModel(this, filePath, afterProjectClosed, revitContext);
            this.DataContext        = this._mainWindowVM;

            Initial();
        }

        internal MainWindow(string filePath, Action afterProjectClosed)
        {
            InitializeComponent();

            this._mainWindowVM      = new MainWindowViewModel(this, filePath, afterProjectClosed);
            this.DataContext        = this._mainWindowVM;

            Initial();
        }

        /// <summary>
        /// Handlers go on the ScrollViewer rather than the canvas, so panning, zooming and
        /// rectangle selection also work over empty space outside the nodes.
        /// </summary>
        private void Initial()
        {
            this.Top                    = 10;
            this.Left                   = 10;

            this.scrollViewer.ScrollChanged             += OnScrollViewerScrollChanged;
            this.scrollViewer.MouseUp                   += OnMouseWheelButtonUp;
            this.scrollViewer.MouseMove                 += OnMouseMove;
            this.scrollViewer.PreviewMouseWheel         += OnPreviewMouseWheel;
            this.scrollViewer.PreviewMouseDown          += OnMouseWheelButtonDown;
        }

        private void NodeInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                if ((sender as FrameworkElement).DataContext is Models.Nodes.NodeInfo n)
                {
                    (DataContext as MainWindowViewModel).ProjectVM.AddNodeViewToPanel(n);
                }
            }
        }

        /// <summary>
        /// Dragging from the catalogue is suppressed while a rectangle selection is in progress, so
        /// the two gestures do not start together.
        /// </summary>
        private void NodeInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._mainWindowVM.ProjectVM.RectSelectionMode)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if ((sender as FrameworkElement).DataContext is Models.Nodes.NodeInfo n)
                {
                    DragDrop.DoDragDrop(sender as FrameworkElement, new DataObject(DataFormats.Serializable, n), DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// While the middle button is held, the view scrolls by the opposite of the mouse delta; a
        /// move of +20 px right lowers HorizontalOffset by 20, so the canvas follows the cursor.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(this.scrollViewer);

                double dX = posNow.X - _lastDragPoint.Value.X;
                double dY = posNow.Y - _lastDragPoint.Value.Y;

                this._lastDragPoint = posNow;

                this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset - dX);
                this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - dY);
            }

            NodesPlacement_MouseMove(sender, e);
        }

        private void OnMouseWheelButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                Point mousePos = e.GetPosition(this.scrollViewer);

                // Presses over the scrollbars, beyond the viewport, start no pan, so the
                // scrollbars keep working.
                if (mousePos.X <= this.scrollViewer.ViewportWidth && mousePos.Y < this.scrollViewer.ViewportHeight) //make sure we still can use the scrollbars
                {
                    this.scrollViewer.Cursor = Cursors.SizeAll;
                    this._lastDragPoint = mousePos;
                    Mouse.Capture(this.scrollViewer);
                }
            }

            // Only a press on the ScrollViewer itself, not on a node inside it, starts rectangle
            // selection.
            if ((e.Source as FrameworkElement) is ScrollViewer)
            {
                NodesPlacement_MouseLeftButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Each wheel notch changes scale by 0.1; zooming out stops once scale rounds to 0.1, so it
        /// never reaches zero or goes negative. The mouse position is saved before scaling so
        /// OnScrollViewerScrollChanged can keep that point under the cursor.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this._lastMousePositionOnTarget = Mouse.GetPosition(this.NodesPlacement);

            double width = 0.1;

            if (e.Delta > 0)
            {
                this.scaleTransform.ScaleX += width;
                this.scaleTransform.ScaleY += width;
            }

            if (e.Delta < 0 && Math.Round(this.scaleTransform.ScaleX, 2) > width && Math.Round(this.scaleTransform.ScaleY, 2) > width)
            {
                this.scaleTransform.ScaleX -= 0.1;
                this.scaleTransform.ScaleY -= 0.1;
            }

            Point centerOfViewport = new Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);

            // The viewport centre in canvas coordinates is kept as a fallback anchor when no mouse
            // position is saved.
            this._lastCenterPositionOnTarget = this.scrollViewer.TranslatePoint(centerOfViewport, this.NodesPlacement);

            e.Handled = true;
        }

        private void OnMouseWheelButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                this.scrollViewer.Cursor = Cursors.Arrow;
                this.scrollViewer.ReleaseMouseCapture();
                this._lastDragPoint = null;
            }
            else if (e.ChangedButton == MouseButton.Left)
            {
                this.NodesPlacement_MouseLeftButtonUp(sender, e);
            }
            
        }

        /// <summary>
        /// Runs after a zoom changes the extent and scrolls so the anchor point (mouse, else
        /// viewport centre) stays where it was on screen. The mouse anchor is cleared after one
        /// use.
        /// </summary>
        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow    = null;

                if (!this._lastMousePositionOnTarget.HasValue)
                {
                    if (this._lastCenterPositionOnTarget.HasValue)
                    {
                        Point centerOfViewport = new Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);
                        Point centerOfTargetNow = this.scrollViewer.TranslatePoint(centerOfViewport, this.NodesPlacement);

                        targetBefore    = this._lastCenterPositionOnTarget;
                        targetNow       = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore    = this._lastMousePositionOnTarget;
                    targetNow       = Mouse.GetPosition(this.NodesPlacement);

                    this._lastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels    = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels    = targetNow.Value.Y - targetBefore.Value.Y;

                    // Converts canvas units to scroll pixels; with extent 2000 and canvas width
                    // 1000 the factor is 2, so a 15-unit drift scrolls 30 px.
                    double multiplicatorX   = e.ExtentWidth / this.NodesPlacement.Width;
                    double multiplicatorY   = e.ExtentHeight / this.NodesPlacement.Height;

                    double newOffsetX = this.scrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = this.scrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // If the canvas Width or Height is unset (NaN), the factors are NaN and
                    // scrolling is skipped.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    this.scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    this.scrollViewer.ScrollToVerticalOffset(newOffsetY);
                }
            }
        }

        /// <summary>
        /// Keeps the newest console output in view.
        /// </summary>
        private void ConsoleViewTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ConsoleViewSV.ScrollToEnd();
        }

        private void NodesPlacement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._mainWindowVM.ProjectVM.RectSelectionMode = true;
            this._startSelectionMouse = e.GetPosition(NodesPlacement);
        }

        private void NodesPlacement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this._mainWindowVM.ProjectVM.RectSelectionMode = false;
        }

        /// <summary>
        /// Releasing the left button anywhere ends the selection and removes the rectangle, even if
        /// the button-up event was missed.
        /// </summary>
        private void NodesPlacement_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                if (this._selectionRectangle != null)
                {
                    this.NodesPlacement.Children.Remove(this._selectionRectangle);
                    this._selectionRectangle = null;
                }
                this._mainWindowVM.ProjectVM.RectSelectionMode = false;
                return;
            }
            
            if (_mainWindowVM.ProjectVM.RectSelectionMode)
            {
                this._endSelectionMouse = e.GetPosition(NodesPlacement);

                CreateSelectionForm();
            }
        }

        /// <summary>
        /// The rectangle is rebuilt on every mouse move, and the old one is removed first so only
        /// one stays on the canvas.
        /// </summary>
        private void CreateSelectionForm()
        {
            if (this._selectionRectangle != null)
                this.NodesPlacement.Children.Remove(this._selectionRectangle);

            this._selectionRectangle = new Rectangle();

            _selectionColor.Opacity = 0.5;
            this._selectionRectangle.Fill   = _selectionColor;
            
            // Width and height use absolute values, and the top-left is the smaller coordinate, so
            // dragging in any direction gives a valid rectangle.
            this._selectionRectangle.Width  = Math.Abs(this._endSelectionMouse.X - this._startSelectionMouse.X);
            this._selectionRectangle.Height = Math.Abs(this._endSelectionMouse.Y - this._startSelectionMouse.Y);

            double xPos     = this._endSelectionMouse.X < this._startSelectionMouse.X
                                ? this._endSelectionMouse.X
                                : this._startSelectionMouse.X;

            double yPos     = this._endSelectionMouse.Y < this._startSelectionMouse.Y
                                ? this._endSelectionMouse.Y
                                : this._startSelectionMouse.Y;

            // Dragging right to left adds a dashed outline and passes false to
            // SelectNodesByRectangle, which marks it as a different selection kind; zero
            // horizontal movement counts as right to left.
            bool selectionL2R = (this._endSelectionMouse.X - this._startSelectionMouse.X) > 0;

            if (!selectionL2R)
            {
                this._selectionRectangle.Stroke =_selectionColorContour;
                this._selectionRectangle.StrokeThickness = 2d;
                this._selectionRectangle.StrokeDashArray = new DoubleCollection(new double[] { 6d, 1d });
                this._selectionRectangle.StrokeDashOffset = 5d;
            }

            Canvas.SetLeft(this._selectionRectangle, xPos);
            Canvas.SetTop(this._selectionRectangle, yPos);
            // The very high Z-index keeps the rectangle drawn above the nodes.
            Panel.SetZIndex(this._selectionRectangle, 999999);
            this.NodesPlacement.Children.Add(this._selectionRectangle);

            // Holding either Ctrl key is passed to SelectNodesByRectangle alongside the rectangle.
            this._mainWindowVM.ProjectVM.SelectNodesByRectangle(this._startSelectionMouse, this._endSelectionMouse, selectionL2R, Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            // Set again after selection so selection mode stays on while the drag continues.
            this._mainWindowVM.ProjectVM.RectSelectionMode = true;
        }
    }
}
