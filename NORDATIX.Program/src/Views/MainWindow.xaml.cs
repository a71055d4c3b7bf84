/*
 * Code-behind for the main editor window: it builds a view model and hooks scroll-viewer mouse
 * events that pan the canvas with the middle button, zoom it with the wheel, and draw a rectangle
 * for box selection with the left button. A wheel step changes a scale transform and records the
 * canvas point under the cursor and at the viewport centre. The scroll-changed handler then shifts
 * the offsets so that point stays in place. Tree items add nodes by double click or drag. The view
 * model's RectSelectionMode flag is shared state: left press sets it, release clears it, and a set
 * flag blocks drags from the tree.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels;
using NORDATIX.Program.ViewModels.Nodes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace NORDATIX.Program.Views
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// One brush instance is shared by every selection rectangle; CreateSelectionForm sets its
		/// Opacity to 0.5 on each redraw.
		/// </summary>
		private SolidColorBrush _selectionColor = (SolidColorBrush)new BrushConverter().ConvertFrom(Constants.COLOR_LIGHT_GREEN);
		private SolidColorBrush _selectionColorContour = (SolidColorBrush)new BrushConverter().ConvertFrom(Constants.COLOR_BLUE);
		/// <summary>
		/// Both points are in canvas coordinates and set by the wheel handler. The scroll-changed
		/// handler prefers the mouse point and clears it after one use, falling back to the centre.
		/// </summary>
		private Point? _lastCenterPositionOnTarget;
		private Point? _lastMousePositionOnTarget;
		/// <summary>
		/// Non-null only while middle-button panning; it holds the last pointer position in
		/// scroll-viewer coordinates.
		/// </summary>
		private Point? _lastDragPoint;
		private MainWindowViewModel _mainWindowVM;

		internal MainWindow(string filePath, Action afterProjectClosed, IRevitContext revitContext)
		{
			InitializeComponent();
			_mainWindowVM = new MainWindowViewModel(this, filePath, afterProjectClosed, revitContext);
			DataContext = _mainWindowVM;
			// Must follow InitializeComponent, because Initial uses the named element
			// scrollViewer.
			Initial();
		}

		internal MainWindow(string filePath, Action afterProjectClosed)
		{
			InitializeComponent();
			_mainWindowVM = new MainWindowViewModel(this, filePath, afterProjectClosed);
			DataContext = _mainWindowVM;
			Initial();
		}

		private void Initial()
		{
			Top = 10;
			Left = 10;
			// The Preview events tunnel, so these handlers see wheel and button presses before the
			// canvas children do.
			scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
			scrollViewer.MouseUp += OnMouseWheelButtonUp;
			scrollViewer.MouseMove += OnMouseMove;
			scrollViewer.PreviewMouseWheel += OnPreviewMouseWheel;
			scrollViewer.PreviewMouseDown += OnMouseWheelButtonDown;
		}

		#region TreeViewItems Transfer Controls

		// Двойной клик по TreeViewItem для добавления ноды в Canvas
		private void NodeInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// ClickCount 2 limits this to a double click; a single click does nothing here.
			if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
			{
				if ((sender as FrameworkElement).DataContext is Program.Models.Nodes.NodeInfo nodeInfo)
				{
					(DataContext as MainWindowViewModel).ProjectVM.AddNodeViewToPanel(nodeInfo);
				}
			}
		}

		// Mouse Drag&Drop для TreeViewItem - начало Drag&Drop для добавления ноды в Canvas
		private void NodeInfo_MouseMove(object sender, MouseEventArgs e)
		{
			// While a box selection is in progress, moving over a tree item with the left button
			// held must not start a drag.
			if (_mainWindowVM.ProjectVM.RectSelectionMode) return;

			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if ((sender as FrameworkElement).DataContext is Program.Models.Nodes.NodeInfo nodeInfo)
				{
					// Package the data.
					DataObject data = new DataObject(DataFormats.Serializable, nodeInfo);

					// Inititate the drag-and-drop operation.
					DragDrop.DoDragDrop(sender as FrameworkElement, data, DragDropEffects.Move);
				}
			}
		}

		#endregion TreeView Controls

		#region Input View Scroll Controls

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Each move subtracts the pointer delta from the offsets, so the content follows the
			// pointer: moving 20 px right lowers the horizontal offset by 20.
			if (_lastDragPoint.HasValue)
			{
				Point posNow = e.GetPosition(scrollViewer);
				double dX = posNow.X - _lastDragPoint.Value.X;
				double dY = posNow.Y - _lastDragPoint.Value.Y;
				_lastDragPoint = posNow;
				scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - dX);
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - dY);
			}

			// Every move is also passed to the box-selection logic, whether or not panning is
			// active.
			NodesPlacement_MouseMove(sender, e);
		}

		private void OnMouseWheelButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Middle)
			{
				var mousePosView = e.GetPosition(scrollViewer);
				if (mousePosView.X <= scrollViewer.ViewportWidth && mousePosView.Y < scrollViewer.ViewportHeight) //make sure we still can use the scrollbars
				{
					scrollViewer.Cursor = Cursors.SizeAll;
					_lastDragPoint = mousePosView;
					// Capture keeps moves and the release coming to scrollViewer even outside it;
					// OnMouseWheelButtonUp releases it.
					Mouse.Capture(scrollViewer);
				}
			}

			// Only a left press on the empty canvas, not on a node or other child, starts box
			// selection.
			if (e.ChangedButton == MouseButton.Left && e.Source == NodesPlacement)
			{
				NodesPlacement_MouseLeftButtonDown(sender, e);
			}
		}

		private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			_lastMousePositionOnTarget = Mouse.GetPosition(NodesPlacement);
			var deltaScale = 0.1;

			if (e.Delta > 0)
			{
				scaleTransform.ScaleX += deltaScale;
				scaleTransform.ScaleY += deltaScale;
			}

			if (e.Delta < 0)
			{
				// Rounding to two places absorbs floating drift, so 0.2 minus 0.1 stops at 0.1,
				// which is not above 0.1; 0.1 is the smallest scale.
				if (System.Math.Round(scaleTransform.ScaleX, 2) > deltaScale && System.Math.Round(scaleTransform.ScaleY, 2) > deltaScale)
				{
					scaleTransform.ScaleX -= deltaScale;
					scaleTransform.ScaleY -= deltaScale;
				}
			}

			// The centre is captured before layout applies the new scale, giving the "before"
			// point for OnScrollViewerScrollChanged.
			var centerOfViewport = new Point(scrollViewer.ViewportWidth / 2, scrollViewer.ViewportHeight / 2);
			_lastCenterPositionOnTarget = scrollViewer.TranslatePoint(centerOfViewport, NodesPlacement);

			// Marking it handled stops the ScrollViewer from also scrolling its content on the
			// wheel.
			e.Handled = true;
		}

		private void OnMouseWheelButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The return ends here, so a middle release never reaches the selection logic.
			if (e.ChangedButton == MouseButton.Middle)
			{
				scrollViewer.Cursor = Cursors.Arrow;
				scrollViewer.ReleaseMouseCapture();
				_lastDragPoint = null;
				return;
			}

			if (e.ChangedButton == MouseButton.Left)
			{
				NodesPlacement_MouseLeftButtonUp(sender, e);
			}
		}

		private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Only an extent change, as after a zoom, triggers re-centring; plain scrolling leaves
			// the offsets alone.
			if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
			{
				Point? targetBefore = null;
				Point? targetNow = null;

				if (!_lastMousePositionOnTarget.HasValue)
				{
					if (_lastCenterPositionOnTarget.HasValue)
					{
						var centerOfViewport = new Point(scrollViewer.ViewportWidth / 2, scrollViewer.ViewportHeight / 2);
						Point centerOfTargetNow = scrollViewer.TranslatePoint(centerOfViewport, NodesPlacement);

						targetBefore = _lastCenterPositionOnTarget;
						targetNow = centerOfTargetNow;
					}
				}
				else
				{
					targetBefore = _lastMousePositionOnTarget;
					targetNow = Mouse.GetPosition(NodesPlacement);

					// Cleared so that a later extent change with no new wheel step falls back to
					// the centre point.
					_lastMousePositionOnTarget = null;
				}

				if (targetBefore.HasValue)
				{
					double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
					double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

					// The extent-to-canvas ratio converts canvas units to scroll units. With width
					// 1000 and extent 1500 (scale 1.5), a 10-unit drift moves the offset by 15.
					double multiplicatorX = e.ExtentWidth / NodesPlacement.Width;
					double multiplicatorY = e.ExtentHeight / NodesPlacement.Height;

					double newOffsetX = scrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
					double newOffsetY = scrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

					// An unset NodesPlacement size is NaN, which makes the offsets NaN, so
					// scrolling is skipped.
					if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
					{
						return;
					}

					scrollViewer.ScrollToHorizontalOffset(newOffsetX);
					scrollViewer.ScrollToVerticalOffset(newOffsetY);
				}
			}
		}

		#endregion Input View Scroll Controls

		#region ConsoleView Controls

		private void ConsoleViewTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Keeps the newest console text in view after every change.
			ConsoleViewSV.ScrollToEnd();
		}

		#endregion ConsoleView Controls

		#region NodesPlacement Controls

		/// <summary>
		/// Both selection points are in canvas coordinates; _selectionRectangle is the rectangle
		/// currently drawn, or null.
		/// </summary>
		private Point _startSelectionMouse;
		private Point _endSelectionMouse;
		private Rectangle _selectionRectangle;

		/// <summary>
		/// При нажатии левой кнопки мыши в рабочей плоскости начинаем создание прямоугольника выделения нод
		/// </summary>
		private void NodesPlacement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_mainWindowVM.ProjectVM.RectSelectionMode = true;
			_startSelectionMouse = e.GetPosition(NodesPlacement);
		}

		/// <summary>
		/// При отпускании левой кнопки мыши завершаем режим выделения нод
		/// </summary>
		private void NodesPlacement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_mainWindowVM.ProjectVM.RectSelectionMode = false;
		}

		/// <summary>
		/// Создаем полупрозрачный прямоугольник выделения нод
		/// </summary>
		private void NodesPlacement_MouseMove(object sender, MouseEventArgs e)
		{
			// A released button removes the rectangle and ends the mode. This also covers a
			// release that OnMouseWheelButtonUp never received.
			if (e.LeftButton == MouseButtonState.Released)
			{
				if (_selectionRectangle is not null)
				{
					NodesPlacement.Children.Remove(_selectionRectangle);
					_selectionRectangle = null;
				}

				_mainWindowVM.ProjectVM.RectSelectionMode = false;
				return;
			}

			if (_mainWindowVM.ProjectVM.RectSelectionMode)
			{
				_endSelectionMouse = e.GetPosition(NodesPlacement);
				CreateSelectionForm();
			}
		}

		/// <summary>
		/// Создаем полупрозрачный прямоугольник выделения нод
		/// </summary>
		private void CreateSelectionForm()
		{
			// The rectangle is rebuilt on every move instead of resized, so the old one must be
			// removed first.
			if (_selectionRectangle is not null)
				NodesPlacement.Children.Remove(_selectionRectangle);

			_selectionRectangle = new Rectangle();
			_selectionColor.Opacity = 0.5;
			_selectionRectangle.Fill = _selectionColor;
			_selectionRectangle.Width = System.Math.Abs(_endSelectionMouse.X - _startSelectionMouse.X);
			_selectionRectangle.Height = System.Math.Abs(_endSelectionMouse.Y - _startSelectionMouse.Y);
			// This picks the smaller coordinate as the corner. With start X 100 and end X 40,
			// -(100-40) is not above 0, so left is 40.
			var leftValue = -(_startSelectionMouse.X - _endSelectionMouse.X) > 0 ? _startSelectionMouse.X : _endSelectionMouse.X;
			var topValue = -(_startSelectionMouse.Y - _endSelectionMouse.Y) > 0 ? _startSelectionMouse.Y : _endSelectionMouse.Y;
			// Dragging rightward selects in containment mode. Dragging leftward draws a dashed
			// outline and passes false to SelectNodesByRectangle.
			var isContains = _endSelectionMouse.X - _startSelectionMouse.X > 0;

			if (!isContains)
			{
				_selectionRectangle.Stroke = _selectionColorContour;
				_selectionRectangle.StrokeThickness = 2;
				_selectionRectangle.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 6, 1 };
				_selectionRectangle.StrokeDashOffset = 5;
			}

			Canvas.SetLeft(_selectionRectangle, leftValue);
			Canvas.SetTop(_selectionRectangle, topValue);
			// The very high z-index keeps the rectangle above the nodes.
			Panel.SetZIndex(_selectionRectangle, 999999);

			NodesPlacement.Children.Add(_selectionRectangle);
			// Holding either Ctrl key is passed as the last argument of the selection call.
			_mainWindowVM.ProjectVM.SelectNodesByRectangle(_startSelectionMouse, _endSelectionMouse, isContains,
				Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
			_mainWindowVM.ProjectVM.RectSelectionMode = true;
		}

		#endregion
	}
}
