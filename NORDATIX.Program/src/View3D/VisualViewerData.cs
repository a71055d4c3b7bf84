/*
 * Shows geometry in a 3D scene drawn with OpenGL on a WinForms GL control. The Create* methods
 * build geometry or Object3D values and the Add*To3D methods wrap them in view elements from
 * ViewElementFactory. Each element goes into _allElements, and UpdateView is set to request a
 * repaint. UpdateView = true invalidates the control, Paint calls RenderScene, and RenderScene
 * draws only while the flag is set, then clears it and swaps buffers. Mouse and keyboard handlers
 * move the shared camera, or cast a pick ray that toggles selection. The constructor runs GL calls
 * in Initial, so the control's context has to be current by then.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Nodes;
using NORDATIX.Program.View3D.Models;
using NORDATIX.Program.View3D.Models.Elements;
using NORDATIX.Program.View3D.Models.Shaders;
using NORDATIX.Program.View3D.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORDATIX.Program.View3D
{
    partial class VisualViewerData : INVPData
    {
        /// <summary>
        /// Target of every render; its Width and Height feed the viewport, the camera aspect ratio
        /// and the mapping of mouse pixels to pick rays.
        /// </summary>
        private OpenTK.GLControl _control;
        /// <summary>
        /// One camera is shared by every view element made here; its callback sets UpdateView, so
        /// camera changes request a repaint.
        /// </summary>
        private ICamera _camera;
        /// <summary>
        /// Mouse position from the previous move event of a middle-button drag, used to compute
        /// each move's delta.
        /// </summary>
        private OpenTK.Vector2 _lastPos;
        /// <summary>
        /// Its cursor shows the drag state, and its Unloaded event releases GL resources.
        /// </summary>
        private Window _mainWnd;

        private ShaderFactory _shaderFactory;

        /// <summary>
        /// Grid and axes built in Initial: drawn every frame without distance culling and left in
        /// place by ClearScene and RemoveElement.
        /// </summary>
        private List<IViewRender> _baseViewElements = new List<IViewRender>();
        /// <summary>
        /// User elements: distance-culled when drawn, removable by id, and the only candidates for
        /// picking.
        /// </summary>
        private List<IViewRender> _allElements = new List<IViewRender>();

        /// <summary>
        /// Filled and emptied by left-click toggling; Escape empties it.
        /// </summary>
        private List<IViewRender> _selectedElements = new List<IViewRender>();

        /// <summary>
        /// True until the first move event of a drag records a start point; MiddleMouseUp sets it
        /// again.
        /// </summary>
        private bool _firstMove = true;
        /// <summary>
        /// Step added to or taken from Fov on each Ctrl+wheel event.
        /// </summary>
        private float _mouseZoomSpeed = 2f;
        /// <summary>
        /// Set by MouseHover, which WinForms raises after the pointer rests, and cleared by
        /// MouseLeave; keys, wheel, double clicks and drag moves are ignored while it is false.
        /// </summary>
        private bool _isMouseOver;
        /// <summary>
        /// Starts true so the first Paint draws the scene.
        /// </summary>
        private bool _updateView = true;
        /// <summary>
        /// True only during the RenderScene call made by the reset-colour action, so elements
        /// recompute their colours just once.
        /// </summary>
        private bool _needUpdateColor;

        /// <summary>
        /// Setting true invalidates the control, which raises Paint and so RenderScene; several
        /// sets before the paint coalesce into one repaint. Setting false has no side effect.
        /// </summary>
        public bool UpdateView
        {
            get => _updateView;
            private set
            {
                _updateView = value;
                if (_updateView)
                {
                    _control.Invalidate();
                }
            }
        }

        /// <summary>
        /// _control must be assigned before Initial, which reads its size for the camera aspect
        /// ratio and issues GL calls.
        /// </summary>
        public VisualViewerData(OpenTK.GLControl control, Window window, View3DSettingsViewModel view3DSettings) 
        {
            _control = control;
            _mainWnd = window;
            _shaderFactory = new ShaderFactory();
            Initial(view3DSettings);

            // Every Paint goes through RenderScene, which returns at once unless a repaint was
            // requested.
            control.Paint += (s, e) =>
            {
                RenderScene();
            };
            // GL cleanup is tied to the window's Unloaded event, not to the control.
            window.Unloaded += OpenTkControl_Unloaded;

            control.MouseWheel += OnMouseWheel;
            control.MouseDown += MouseDown;
            // Handles only the middle button, ending a drag started in MouseDown.
            control.MouseUp += MiddleMouseUp;
            control.MouseHover += (s, e) => _isMouseOver = true;
            control.MouseLeave += (s, e) => _isMouseOver = false;

            control.SizeChanged += (s, e) => OnResize();
            control.KeyDown += KeyPressEvent;
            control.MouseDoubleClick += DoubleMouseClick;
        }

        /// <summary>
        /// Disposes and drops only user elements; the grid and axes stay. RenderScene runs at once,
        /// so the Paint raised by the setter finds the flag already cleared and draws nothing more.
        /// </summary>
        public void ClearScene()
        {
            foreach (var element in _allElements)
            {
                element.Dispose();
            }
            _allElements.Clear();
            UpdateView = true;
            RenderScene();
        }

        /// <summary>
        /// Sets the colour that GL.Clear fills the colour buffer with on every render.
        /// </summary>
        private void UpdateBackColor()
        {
            OpenTK.Graphics.OpenGL.GL.ClearColor(_camera.BackgroundColor.R, _camera.BackgroundColor.G, _camera.BackgroundColor.B, _camera.BackgroundColor.A);
        }

        /// <summary>
        /// The camera starts at (1500, 1500, 3000) and looks at a grid at the origin. Axis lines
        /// run 100 units along X, Y and Z.
        /// </summary>
        private void Initial(View3DSettingsViewModel view3DSettings)
        {
            _camera = new Camera(() => UpdateView = true, view3DSettings, new XYZ(1500.0, 1500.0, 3000.0), _control.Width / (float)_control.Height);
            UpdateBackColor();

            // Enabled once here; RenderScene clears the depth buffer each frame so that nearer
            // fragments hide farther ones.
            OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);

            var grid = new FlatGridView3D(XYZ.Zero, 5000f, 5000f, 100f, _camera, _shaderFactory);
            _baseViewElements.Add(grid);

            var axisX = ViewElementFactory.Create3DViewLine(new Line(XYZ.Zero, XYZ.BasicX * 100d), LineViewType.AxisX, _camera, _shaderFactory);
            _baseViewElements.Add(axisX);

            var axisY = ViewElementFactory.Create3DViewLine(new Line(XYZ.Zero, XYZ.BasicY * 100d), LineViewType.AxisY, _camera, _shaderFactory);
            _baseViewElements.Add(axisY);

            var axisZ = ViewElementFactory.Create3DViewLine(new Line(XYZ.Zero, XYZ.BasicZ * 100d), LineViewType.AxisZ, _camera, _shaderFactory);
            _baseViewElements.Add(axisZ);

            // The steps run in this order: set the new clear colour, force a render with
            // _needUpdateColor on so elements recompute their colours, then turn the flag off so
            // later renders skip that work. Scene elements beyond their view distance at that
            // moment are not drawn, so they are not updated in that pass.
            view3DSettings.SetActionToResetColor(() =>
            {
                UpdateBackColor();
                UpdateView = true;
                _needUpdateColor = true;
                RenderScene();
                _needUpdateColor = false;
            });
        }

        private void RenderScene()
        {
            if (!UpdateView)
            {
                return;
            }

            // Both buffers are cleared; a stale depth buffer would hide this frame's geometry.
            OpenTK.Graphics.OpenGL.GL.Clear(OpenTK.Graphics.OpenGL.ClearBufferMask.ColorBufferBit | OpenTK.Graphics.OpenGL.ClearBufferMask.DepthBufferBit);
            OpenTK.Graphics.OpenGL.GL.Viewport(0, 0, _control.Width, _control.Height);

            foreach (IViewRender element in _baseViewElements)
            {
                if (_needUpdateColor)
                {
                    element.UpdateColorDueBackgroundChanged();
                }    
                element.Render();
            }

            // Each scene element is drawn only if its ViewPoint is closer to this position than
            // its limit from GetMaxViewDistance.
            var cameraPosition = _camera.GetPositionInXYZ();

            foreach (var element in _allElements)
            {
                var maxViewDistance = GetMaxViewDistance(element);
                if (element.ViewPoint.DistanceTo(cameraPosition) < maxViewDistance)
                {
                    if (_needUpdateColor)
                    {
                        element.UpdateColorDueBackgroundChanged();
                    }
                    element.Render();
                }
            }

            // Only a later assignment of true through the setter schedules the next repaint.
            UpdateView = false;

            // The frame is built in the back buffer and shown only here.
            _control.SwapBuffers();
        }

        /// <summary>
        /// Points and point-like spheres use MinDistance, lines use LineDistance, and everything
        /// else uses MaxDistance. For example, with MinDistance 100, a point 150 units from the
        /// camera is not drawn.
        /// </summary>
        private double GetMaxViewDistance(IViewRender element)
        {
            if (element is PointView3D)
            {
                return _camera.View3DSettings.MinDistance;
            }
            if (element is SphereView3D sphere)
            {
                return sphere.IsPoint ? _camera.View3DSettings.MinDistance : _camera.View3DSettings.MaxDistance;
            }
            else if (element is LineView3D line)
            {
                return _camera.View3DSettings.LineDistance;
            }

            return _camera.View3DSettings.MaxDistance;
        }

        /// <summary>
        /// Buffers, vertex array and program are unbound before the elements are disposed. Both
        /// lists keep their disposed entries.
        /// </summary>
        private void OpenTkControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unbound buffers
            OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, 0);
            OpenTK.Graphics.OpenGL.GL.BindVertexArray(0);
            OpenTK.Graphics.OpenGL.GL.UseProgram(0);

            _baseViewElements.ForEach(x => x.Dispose());
            _allElements.ForEach(x => x.Dispose());
        }

        /// <summary>
        /// Returns the same XYZ that was registered for display.
        /// </summary>
        public XYZ CreatePoint(double x, double y, double z)
        {
            var point = new XYZ(x, y, z);
            AddPointTo3D(point);
            return point;
        }

        /// <summary>
        /// Creates a sphere
        /// </summary>
        /// <param name="point">center of the sphere</param>
        /// <param name="radius">radius of the sphere</param>
        /// <returns>Sphere CAD object</returns>
        public Object3D CreateSphere(XYZ point, double radius)
        {
            // The returned Object3D receives the sphere's volume, 4/3·π·r³; with r = 2 that is
            // about 33.51.
            var sphere = new Object3D(4d / 3 * Math.PI * Math.Pow(radius, 3));
            // The view is built from the centre and radius, independent of the returned Object3D.
            AddSphereTo3D(point, radius);
            return sphere;
        }

        public XYZ CreatePoint(XYZ point)
        {
            return CreatePoint(point.X, point.Y, point.Z);
        }

        public Line CreateLine(XYZ start, XYZ end)
        {
            var line = new Line(start, end);
            AddLineTo3D(line);
            return line;
        }

        public Line CreateLine(Line line)
        {
            return CreateLine(line.Start, line.End);
        }

        public Polygon CreatePolygon(XYZ center, double radius, int angleCount, double rotation, bool withSurface)
        {
            // For example, rotation 90 becomes about 1.571.
            var polygon = Polygon.Create(center, radius, angleCount, rotation * Math.PI / 180); //convert to radians
            polygon.WithSurface = withSurface;
            // The surface is added after the outline so it can attach to that outline's view; both
            // end up in _allElements.
            var fView = AddFigureTo3D(polygon);
            if (withSurface)
            {
                AddSurfaceTo3D(polygon, fView, true);
            }
            return polygon;
        }

        public Circle CreateCircle(XYZ center, double radius, bool withSurface)
        {
            var circle = Circle.Create(center, radius);
            circle.WithSurface = withSurface;
            var fView = AddFigureTo3D(circle);
            if (withSurface)
            {
                AddSurfaceTo3D(circle, fView, true);
            }
            return circle;
        }

        /// <summary>
        /// The points are turned into a polygon, so the surface is built with isPolygon true.
        /// </summary>
        public Figure CreateFigure(IList<XYZ> points, bool withSurface)
        {
            var polygon = Polygon.Create(points);
            polygon.WithSurface = withSurface;
            var fView = AddFigureTo3D(polygon);
            if (withSurface)
            {
                AddSurfaceTo3D(polygon, fView, true);
            }
            return polygon;
        }

        public Polyline CreatePolyline(IEnumerable<XYZ> points)
        {
            var polyline = new Polyline(points);
            AddPolylineTo3D(polyline);
            return polyline;
        }

        public object GetCADContext() => App.CADContext;

        public API.Common.CADType GetCADType() => App.CADType;

        public API.Common.INVPConsole Console => App.ConsoleView;

        /// <summary>
        /// Every Add*To3D method appends without checking for duplicates, so adding the same
        /// geometry twice draws it twice.
        /// </summary>
        public void AddLineTo3D(Line line)
        {
            var view3D = ViewElementFactory.Create3DViewLine(line, LineViewType.Common, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public void AddPointTo3D(XYZ point)
        {
            var view3D = ViewElementFactory.Create3DViewPoint(point, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public void AddSphereTo3D(XYZ point, double radius)
        {
            var view3D = ViewElementFactory.Create3DViewSphere(point, radius, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public FigureView3D AddFigureTo3D(Figure figure)
        {
            var view3D = ViewElementFactory.Create3DFigure(figure, LineViewType.Common, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
            return view3D;
        }

        public void AddPolylineTo3D(Polyline polyline)
        {
            // The view uses polyline.Id, the first point and the segments from GetLines, so
            // RemoveElement with that id removes it.
            var view3D = ViewElementFactory.Create3DFigure(polyline.Id, polyline.Points.FirstOrDefault(), polyline.GetLines(), LineViewType.Common, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        /// <summary>
        /// The surface carries figure.Id, so RemoveElement with that id removes it too; it is also
        /// linked to figureView3D.Surface.
        /// </summary>
        public void AddSurfaceTo3D(Figure figure, FigureView3D figureView3D, bool isPolygon)
        {
            figure.WithSurface = true;
            var surfaceView = ViewElementFactory.Create3DSurface(figure.Id, figure.GetPoints(), isPolygon, _camera, _shaderFactory);
            figureView3D.Surface = surfaceView;
            _allElements.Add(surfaceView);
            UpdateView = true;
        }

        /// <summary>
        /// elementId is the Object3D id from CreateExtrusion, which lets RemoveElement find the
        /// view.
        /// </summary>
        public void AddExtrusionTo3D(Guid elementId, Figure figure, XYZ direction, double length)
        {
            var view3D = ViewElementFactory.CreateExtrusion3D(elementId, figure, direction, length, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public void AddTransitionTo3D(Guid elementId, Figure profile1, Figure profile2)
        {
            var view3D = ViewElementFactory.CreateTransition3D(elementId, profile1, profile2, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public void AddTransitionTo3D(Guid elementId, List<Figure> profiles)
        {
            var view3D = ViewElementFactory.CreateTransition3D(elementId, profiles, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        public void AddTransitionTo3D(Guid elementId, Figure profile, Line path)
        {
            var view3D = ViewElementFactory.CreateTransition3D(elementId, profile, path, _camera, _shaderFactory);
            _allElements.Add(view3D);
            UpdateView = true;
        }

        /// <summary>
        /// The profile is moved from point to point along the path, each copy from the one before,
        /// and the copies are joined as one transition.
        /// </summary>
        public void AddTransitionTo3D(Guid elementId, Figure profile, Polyline path)
        {
            var profiles = new List<Figure>();
            foreach (var point in path.Points)
            {
                // profiles ends with one entry per path point; an empty path gives an empty list.
                profiles.Add((profiles.LastOrDefault() ?? profile).MoveToPoint(point));
            }
            AddTransitionTo3D(elementId, profiles);
        }

        /// <summary>
        /// Volume is area × length, independent of direction: area 2 and length 5 give 10.
        /// </summary>
        public Object3D CreateExtrusion(Figure figure, XYZ direction, double length)
        {
            var object3D = new Object3D(figure.GetArea() * length);
            AddExtrusionTo3D(object3D.Id, figure, direction, length);
            return object3D;
        }

        /// <summary>
        /// The sign from the normal's angle is removed again by Math.Abs, so volume is profile1's
        /// area times the distance between centres: area 4 with centres 3 apart gives 12.
        /// profile2's area is not used.
        /// </summary>
        public Object3D CreateTransition(Figure profile1, Figure profile2)
        {
            var line = new Line(profile1.GetCenter(), profile2.GetCenter());
            var angle = profile1.GetNormal().AngleTo(line.Vector);
            var sign = Math.Sign(angle);
            var length = line.Length * sign;

            var object3D = new Object3D(Math.Abs(profile1.GetArea() * length));
            AddTransitionTo3D(object3D.Id, profile1, profile2);
            return object3D;
        }

        /// <summary>
        /// Each consecutive pair adds the earlier profile's area times the distance between
        /// centres. Areas 2 and 3 with gaps 1 and 2 give 2·1 + 3·2 = 8. With fewer than two
        /// profiles the volume is 0.
        /// </summary>
        public Object3D CreateTransition(List<Figure> profiles)
        {
            double volume = 0;
            for (int i = 1; i < profiles.Count; i++)
            {
                var profile1 = profiles[i - 1];
                var profile2 = profiles[i];

                var line = new Line(profile1.GetCenter(), profile2.GetCenter());
                var angle = profile1.GetNormal().AngleTo(line.Vector);
                var sign = Math.Sign(angle);
                var length = line.Length * sign;
                volume += Math.Abs(profile1.GetArea() * length);
            }

            var object3D = new Object3D(volume);
            AddTransitionTo3D(object3D.Id, profiles);
            return object3D;
        }

        /// <summary>
        /// Volume is profile area × path length: area 2 along a path of length 10 gives 20.
        /// </summary>
        public Object3D CreateTransition(Figure profile, Polyline path)
        {
            var object3D = new Object3D(profile.GetArea() * path.GetLength());
            AddTransitionTo3D(object3D.Id, profile, path);
            return object3D;
        }

        public Object3D CreateTransition(Figure profile, Line path)
        {
            var object3D = new Object3D(profile.GetArea() * path.Length);
            AddTransitionTo3D(object3D.Id, profile, path);
            return object3D;
        }

        /// <summary>
        /// Matches are copied with ToList first, because removing from _allElements while
        /// enumerating it would throw. Every element with the id is removed, and an unknown id
        /// changes nothing.
        /// </summary>
        public void RemoveElement(Guid elementId)
        {
            foreach (var element in _allElements.Where(x => x.Id == elementId).ToList())
            {
                _allElements.Remove(element);
                element.Dispose();
                UpdateView = true;
            }
        }

        /// <summary>
        /// Reads key state through WPF Keyboard rather than args; only the first match in the order
        /// Escape, W, S, A, D is acted on per event.
        /// </summary>
        private void KeyPressEvent(object sender, System.Windows.Forms.KeyEventArgs args)
        {
            if (!_isMouseOver)
            {
                return;
            }

            if (Keyboard.IsKeyDown(Key.Escape))
            {
                _selectedElements.ForEach(x => 
                {
                    x.SetSelected(false);
                });
                UpdateView = true;
                _selectedElements.Clear();
            }
            else if (Keyboard.IsKeyDown(Key.W))
            {
                _camera.MoveCameraForward(1);
                UpdateView = true;
            }
            else if (Keyboard.IsKeyDown(Key.S))
            {
                _camera.MoveCameraForward(-1);
                UpdateView = true;
            }
            else if (Keyboard.IsKeyDown(Key.A))
            {
                _camera.MoveByHorizontal(-1);
                UpdateView = true;
            }
            else if (Keyboard.IsKeyDown(Key.D))
            {
                _camera.MoveByHorizontal(1);
                UpdateView = true;
            }
        }

        /// <summary>
        /// Wheel up without Ctrl moves the view 1 step, and wheel down moves it -1. With Ctrl, Fov
        /// changes by _mouseZoomSpeed instead: wheel up takes 45 to 43, wheel down takes it to 47.
        /// </summary>
        private void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!_isMouseOver)
            {
                return;
            }

            if (e.Delta > 0)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    _camera.Fov -= _mouseZoomSpeed;
                }
                else
                {
                    _camera.MoveCameraView(1);
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _camera.Fov += _mouseZoomSpeed;
            }
            else
            {
                _camera.MoveCameraView(-1);
            }
            UpdateView = true;
        }

        /// <summary>
        /// A middle press subscribes the drag handler, which MiddleMouseUp unsubscribes. A left
        /// press picks.
        /// </summary>
        private void MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                _control.MouseMove += RotateViewAroundCenter;
                _mainWnd.Cursor = Cursors.SizeAll;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                PickObjectOnScreen(e.X, e.Y);
            }
        }

        private void PickObjectOnScreen(int mouseX, int mouseY)
        {
            // Pixels map to normalized device coordinates, with y flipped because screen y grows
            // downward. On an 800×600 control, mouse (600, 150) gives x = 0.5 and y = 0.5.
            float x = 2.0f * mouseX / _control.Width - 1;
            float y = 1 - 2.0f * mouseY / _control.Height;
            float z = 1.0f;

            var rayNormalizedCoordinates = new OpenTK.Vector3(x, y, z);
            // z = -1 and w = 1 place the point on the near plane in clip space.
            var rayClipCoords = new OpenTK.Vector4(rayNormalizedCoordinates.X, rayNormalizedCoordinates.Y, -1.0F, 1.0F);
            // OpenTK multiplies row vectors on the left, so the inverse projection takes clip
            // space back to eye space.
            var rayEyeCoords = rayClipCoords * OpenTK.Matrix4.Invert(_camera.GetProjectionMatrix());
            // Setting w to 0 turns the eye-space result into a direction rather than a point, so
            // the inverse view matrix rotates it without translating it.
            rayEyeCoords = new OpenTK.Vector4(rayEyeCoords.X, rayEyeCoords.Y, -1.0F, 0.0F);
            // The resulting world direction is normalized and cast from _camera.Position in
            // FindClosestElementHitByRay.
            var rayWorldCoordinates = (rayEyeCoords * OpenTK.Matrix4.Invert(_camera.GetViewMatrix())).Xyz;
            rayWorldCoordinates.Normalize();

            FindClosestElementHitByRay(rayWorldCoordinates);
        }

        /// <summary>
        /// The hit with the smallest result wins. Null or NaN results are skipped, and on a tie the
        /// earlier element in _allElements is kept. The winner's selection is toggled; deselecting
        /// repaints at once, and selecting also records the winner's ViewPoint on the camera.
        /// </summary>
        private void FindClosestElementHitByRay(OpenTK.Vector3 rayWorldCoordinates)
        {
            IViewRender closestElement = null;
            double? closestResult = null;
            foreach (var element in _allElements)
            {
                var result = element.IntersectsRay(rayWorldCoordinates, _camera.Position);
                if (result.HasValue && !double.IsNaN(result.Value))
                {
                    if (!closestResult.HasValue)
                    {
                        closestResult = result;
                        closestElement = element;
                    }
                    else if (result < closestResult)
                    {
                        closestResult = result;
                        closestElement = element;
                    }
                }
            }

            if (closestElement != null)
            {
                if (_selectedElements.Contains(closestElement))
                {
                    closestElement.SetSelected(false);
                    _selectedElements.Remove(closestElement);
                    UpdateView = true;
                    RenderScene();
                }
                else
                {
                    closestElement.SetSelected(true);
                    _selectedElements.Add(closestElement);
                    _camera.LastSelectedPosition = closestElement.ViewPoint;
                }
            }
        }

        /// <summary>
        /// Unsubscribing stops camera moves until the next middle press.
        /// </summary>
        private void MiddleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                _control.MouseMove -= RotateViewAroundCenter;
                _mainWnd.Cursor = Cursors.Arrow;
                // The next drag starts from where it is pressed, not from where this one ended.
                _firstMove = true;
            }
        }

        /// <summary>
        /// A middle double click resets the camera.
        /// </summary>
        private void DoubleMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!_isMouseOver)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                _camera.ResetPosition();
                UpdateView = true;
            }
        }

        /// <summary>
        /// The first event of a drag only records the position. After that, Ctrl rotates by the
        /// pixel delta. Without Ctrl the view pans one step along the larger axis, using only the
        /// delta's sign: a move of (5, -2) gives MoveByHorizontal(-1), and a tie such as (3, 3)
        /// pans vertically.
        /// </summary>
        private void RotateViewAroundCenter(object sender, System.Windows.Forms.MouseEventArgs e)
        {            
            if (!_isMouseOver)
            {
                return;
            }

            var point = e.Location;            

            float x = point.X;
            float y = point.Y;
            _mainWnd.Cursor = Cursors.SizeAll;

            if (_firstMove)
            {
                _lastPos = new OpenTK.Vector2(x, y);
                _firstMove = false;
            }
            else
            {
                var deltaX = x - _lastPos.X;
                var deltaY = y - _lastPos.Y;

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    _camera.RotateAroundViewPoint(deltaX, deltaY);
                }
                else
                {
                    if (Math.Abs(deltaX) > Math.Abs(deltaY))
                    {
                        _camera.MoveByHorizontal(-Math.Sign(deltaX));
                    }
                    else
                    {
                        _camera.MoveByVertical(Math.Sign(deltaY));
                    }
                }

                _lastPos = new OpenTK.Vector2(x, y);
                UpdateView = true;
            }
        }

        /// <summary>
        /// The viewport and aspect ratio follow the control size: 800×600 gives about 1.333.
        /// </summary>
        private void OnResize()
        {
            OpenTK.Graphics.OpenGL.GL.Viewport(0, 0, _control.Width, _control.Height);
            _camera.AspectRatio = _control.Width / (float)_control.Height;
            UpdateView = true;
        }
    }
}
