using NORDATIX.API.Geometry;
using NORDATIX.Program.Services;
using NORDATIX.Program.View3D.ViewModels;
using OpenTK;
using OpenTK.Graphics;
using System;

namespace NORDATIX.Program.View3D.Models
{
    /// <summary>
    /// Fly-style camera whose angles come from pitch and yaw. Model points in millimetres become
    /// OpenGL units of one foot, with Y and Z swapped.
    /// </summary>
    internal class Camera : ICamera
    {
        // Массив векторов, которые указывают в направлении трёх локальных осей камеры
        private Vector3 _front;
        private Vector3 _up = Vector3.UnitY;
        private Vector3 _right = Vector3.UnitX;

        // Углы поворота камеры (углы Эйлера)
        private float _pitch;
        /// <summary>
        /// Stored in radians. The Pitch, Yaw and Fov properties take and return degrees.
        /// </summary>
        private float _yaw;
        // Поле зрения камеры (в градусах)
        private float _fov = MathHelper.PiOver2;

        // Последняя выбранная точка объекта, чтобы при попытке отдалиться не улетать далеко вглубь.
        public XYZ _lastSelectedPosition = XYZ.Zero;
        /// <summary>
        /// Last Selected Point on Automatic Resize
        /// </summary>
        public XYZ LastSelectedPosition
        {
            get => _lastSelectedPosition;
            set
            {
                _lastSelectedPosition = value;
                // Setting the position redraws the scene, if a render action was given.
                _renderScene?.Invoke();
            }
        }

        /// <summary>
        /// Нужна для обновления просмотра после изменения настроек
        /// </summary>
        private Action _renderScene;

        public float AspectRatio { get; set; }
        #region View

        #region Camera vectors
        /// <summary>
        /// Коррекция камеры
        /// </summary>
        public Vector3 Position { get; set; }
        /// <summary>
        /// Указывает вперёд (локальная ось Z)
        /// </summary>
        public Vector3 Front => _front;
        /// <summary>
        /// Указывает вверх камеры (локальная ось Y)
        /// </summary>
        public Vector3 Up => _up;
        /// <summary>
        /// Указывает вправо камеры (локальная ось X)
        /// </summary>
        public Vector3 Right => _right;
        #endregion
        #region Position camera Angles
        public float Pitch
        {
            get => MathHelper.RadiansToDegrees(_pitch);
            set
            {
                // Kept within ±89° so Front never lines up with UnitY. If it did, the cross
                // product in UpdateVectors would be zero and could not be normalised.
                var angle = MathHelper.Clamp(value, -89f, 89f);
                _pitch = MathHelper.DegreesToRadians(angle);
                UpdateVectors();
            }
        }

        public float Yaw
        {
            get => MathHelper.RadiansToDegrees(_yaw);
            private set
            {
                _yaw = MathHelper.DegreesToRadians(value);
                UpdateVectors();
            }
        }
        public float Fov
        {
            get => MathHelper.RadiansToDegrees(_fov);
            set
            {
                // For example, 120 becomes 90 and 0 becomes 1 before conversion to radians.
                var angle = MathHelper.Clamp(value, 1f, 90f);
                _fov = MathHelper.DegreesToRadians(angle);
            }
        }
        #endregion

        /// <summary>
        /// Возвращает матрицу вида, используя функцию LookAt из OpenTK 
        /// </summary>
        /// <returns></returns>
        // https://opentk.net/learn/chapter1/2-hello-triangle.html?tabs=onecolor-net
        public Matrix4 GetViewMatrix()
        {
            return Matrix4.LookAt(Position, Position + _front, _up);
        }
        /// <summary>
        /// Возвращает матрицу проекции (перспективная проекция), используя функцию CreatePerspectiveFieldOfView из OpenTK
        /// </summary>
        /// <returns></returns>
        public Matrix4 GetProjectionMatrix()
        {
            return Matrix4.CreatePerspectiveFieldOfView(_fov, AspectRatio, 0.01f, _sensitivityMinStepMM);
        }

        // https://learnopengl.com/Getting-started/Camera
        private void UpdateVectors()
        {
            // Получаем новый вектор "вперёд" используя сферические координаты 
            _front.X = (float)Math.Cos(_pitch) * (float)Math.Cos(_yaw);
            _front.Y = (float)Math.Sin(_pitch);
            _front.Z = (float)Math.Cos(_pitch) * (float)Math.Sin(_yaw);

            // Нормализация вектора переднего (вперед), чтобы получить единичный
            _front = Vector3.Normalize(_front);          
            // Right comes from world up, so the camera never rolls. Up is then rebuilt to be at
            // right angles to Front and Right.
            _right = Vector3.Normalize(Vector3.Cross(_front, Vector3.UnitY));

            // Снова нормализация векторов передней и правой для получения верхнего вектора
            _up = Vector3.Normalize(Vector3.Cross(_right, _front));
        }

        /// <summary>
        /// Переводит точку из миллиметров в условные единицы OpenGL (футы), меняя местами оси Y и Z
        /// </summary>
        /// <param name="viewPoint">Точка на плоскости</param>
        /// <returns>Условная точка в OpenGL</returns>
        public static Vector3 ConvertPoint(XYZ viewPoint)
        {
            // 304.8 mm is one foot. For example, (304.8, 609.6, 914.4) mm becomes (1, 3, 2).
            return new Vector3((float)viewPoint.X / Constants.CONVERT_NUM_VALUE, (float)viewPoint.Z / Constants.CONVERT_NUM_VALUE, (float)viewPoint.Y / Constants.CONVERT_NUM_VALUE);
        }

        /// <summary>
        /// Переводит позицию камеры из условных единиц OpenGL (футы) в миллиметры, меняя местами оси Y и Z
        /// </summary>
        /// <returns>Позиция камеры в миллиметрах</returns>
        public XYZ GetPositionInXYZ()
        {
            // Inverse of ConvertPoint: (1, 3, 2) becomes (304.8, 609.6, 914.4) mm.
            return new XYZ(Position.X * Constants.CONVERT_NUM_VALUE, Position.Z * Constants.CONVERT_NUM_VALUE, Position.Y * Constants.CONVERT_NUM_VALUE);
        }

        #endregion 

        #region Constructors
        public Camera(Action renderScene, View3DSettingsViewModel view3DSettings, XYZ cameraPosition, float aspectRatio)
        {
            _renderScene = renderScene;
            View3DSettings = view3DSettings;
            _startCameraPosition = cameraPosition;
            AspectRatio = aspectRatio;

            ResetPosition();
            UpdateVectors();
        }
        #endregion

        #region Lighting and navigation
        public OpenTK.Graphics.Color4 BackgroundColor 
        { 
            get 
            {
                // The byte channels are scaled to 0..1, so only exact 255/255/255 or 0/0/0 compare
                // equal to White or Black below.
                return new Color4(View3DSettings.BackgroundColor_R, View3DSettings.BackgroundColor_G, View3DSettings.BackgroundColor_B, View3DSettings.BackgroundColor_A);
            } 
        }

        public Vector3 UpdateColorDueBackgroundChanged(Vector3 currentColor)
        {
            // Only on a pure white or black background each channel becomes |c − background|. A
            // white (1,1,1) object on white turns black (0,0,0), and on black it stays white. Any
            // other background leaves the colour unchanged.
            if (BackgroundColor == Color4.White || BackgroundColor == Color4.Black)
            {
                var r = Math.Abs(currentColor.X - BackgroundColor.R);
                var g = Math.Abs(currentColor.Y - BackgroundColor.G);
                var b = Math.Abs(currentColor.Z - BackgroundColor.B);
                return new Vector3(r, g, b);
            }
            return currentColor;
        }
        public NORDATIX.Program.View3D.ViewModels.View3DSettingsViewModel View3DSettings { get; }
        /// <summary>
        /// 100 mm / 304.8 ≈ 0.328 OpenGL units per step.
        /// </summary>
        private float _sensitivity => _sensitivityMM / Constants.CONVERT_NUM_VALUE;
        private float _sensitivityMM = 100;

        public Vector3 LightPosition
        {
            get => UpdatePlacementToViewSystem(_lightPositionXYZ);
        }
        public Vector3 LightColor { get; } = new Vector3(1f, 1f, 1f);
        public int LightShininess { get; } = 4;
        // Light position
        private readonly XYZ _lightPositionXYZ = new XYZ(10000, 10000, 10000);

        public Vector3 UpdatePlacementToViewSystem(XYZ viewPoint)
        {
            return ConvertPoint(viewPoint);
        }

        public void RotateAroundViewPoint(float deltaX, float deltaY)
        {
            const int rotationStep = 5;
            // Изменение углов камеры
            float tempYaw = Math.Sign(deltaX) * _sensitivity * rotationStep;
            float tempPitch = Math.Sign(deltaY) * _sensitivity * rotationStep;

            Yaw += tempYaw;
            Pitch -= tempPitch / 2;

            // Shifts the position sideways against the turn.
            Position -= Right * tempYaw/10;
            Position += Up * tempPitch / 20;
        }
        public void MoveByHorizontal(int direction)
        {
            Position += Right * Math.Sign(direction) * _sensitivity/2;
        }
        public void MoveByVertical(int direction)
        {
            Position += Up * Math.Sign(direction) * _sensitivity/2;
        }
        public void MoveCameraView(int direction)
        {
            // Direction is not reduced to its sign here, so 3 moves three steps.
            Position += Front * _sensitivity * direction;
        }
        public void MoveCameraForward(int direction)
        {
            // Front is flattened onto the horizontal plane, so this move keeps the height. The
            // pitch clamp guarantees a non-zero horizontal part.
            Position += (new Vector3(Front.X, 0, Front.Z).Normalized() * _sensitivity * direction);
        }
        private XYZ _startCameraPosition;
        public void ResetPosition()
        {
            Position = UpdatePlacementToViewSystem(_startCameraPosition);
            // Start view: 45° downward, yaw −135°.
            _pitch = -MathHelper.PiOver4;
            _yaw = -3 * MathHelper.PiOver4;
            UpdateVectors();
            _sensitivityMM = _sensitivityMinStepMM;
        }
        const float _sensitivityMinStepMM = 100;
        #endregion
    }
}
