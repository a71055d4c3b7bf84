/*
 * Contract for the 3D view camera: supplies view and projection matrices in OpenTK types, lighting
 * and background values, and conversion of API XYZ points into view space, alongside commands for
 * rotating, panning, moving forward and resetting.
 */
using OpenTK.Graphics;
using OpenTK;
using NORDATIX.Program.View3D.ViewModels;
using NORDATIX.API.Geometry;

namespace NORDATIX.Program.View3D.Models
{
    internal interface ICamera
    {
        Matrix4 GetViewMatrix();
        Matrix4 GetProjectionMatrix();
        Vector3 Position { get; }
        Vector3 LightPosition { get; }
        Vector3 UpdatePlacementToViewSystem(XYZ viewPoint);
        /// <summary>
        /// Takes a current color and returns one adjusted for the camera's background.
        /// </summary>
        Vector3 UpdateColorDueBackgroundChanged(Vector3 currentColor);
        Color4 BackgroundColor { get; }
        Vector3 LightColor { get; }
        int LightShininess { get; }
        View3DSettingsViewModel View3DSettings { get; }

        XYZ GetPositionInXYZ();
        XYZ LastSelectedPosition { get; set; }

        float Fov { get; set; }
        float AspectRatio { get; set; }
        void RotateAroundViewPoint(float deltaX, float deltaY);
        void MoveByHorizontal(int direction);
        void MoveByVertical(int direction);
        void MoveCameraView(int direction);
        void MoveCameraForward(int direction);
        void ResetPosition();
    }
}
