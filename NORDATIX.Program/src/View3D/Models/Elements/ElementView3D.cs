/*
 * Wraps one OpenGL mesh for drawing. The constructor uploads vertices and indices into buffers
 * recorded in a vertex array object, builds a shader from an embedded vertex shader plus the
 * shared lighting fragment shader, and sets the initial color and light uniforms. Render then sets
 * the camera matrices and light position on each call and draws. SetSelected and
 * UpdateColorDueBackgroundChanged only rewrite the objectColor uniform, while IntersectsRay picks
 * by distance along a ray. Every GL call here, Dispose included, needs the GL context current on
 * the calling thread.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;
using NORDATIX.Program.View3D.Models.Shaders;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;

namespace NORDATIX.Program.View3D.Models.Elements
{
    /// <summary>
    /// Абстрактный элемент для рендера
    /// </summary>
    internal abstract class ElementView3D : IViewRender, IViewElement, IDisposable
    {
        private PrimitiveType _primitiveType;
        private ICamera _camera;

        /// <summary>
        /// Null leaves the current GL line width unchanged for this element.
        /// </summary>
        private float? _lineThickness;
        /// <summary>
        /// Null means Render uses the camera's own light position; otherwise this point is moved
        /// into view space on each render.
        /// </summary>
        private XYZ _lightPosition;
        /// <summary>
        /// The construction color, restored on deselection and used as the input of every
        /// background recoloring, so repeated recolorings do not compound.
        /// </summary>
        private Vector3 _currentColor;

        /// <summary>
        /// Id элемента
        /// </summary>
        public Guid Id { get; private set; }

        public int VertexBufferObject { get; private set; }
        public int VertexArrayObject { get; private set; }
        public int ElementBufferObject { get; private set; }
        public MeshData MeshData { get; private set; }
        public Shader Shader { get; private set; }


        /// <summary>
        /// Координаты, где отрендерились элемент
        /// </summary>
        public XYZ ViewPoint { get; }

        public bool Selected { get; private set; }

        protected ElementView3D(
            Guid id,
            XYZ viewPoint,
            PrimitiveType primitiveType,
            MeshData meshData,
            string shaderPlacement,
            Vector3 color,
            ICamera camera,
            ShaderFactory shaderFactory,
            float? lineThickness = null,
            XYZ lightPosition = null)
        {
            Id = id;
            ViewPoint = viewPoint;
            _camera = camera;
            _primitiveType = primitiveType;
            _lineThickness = lineThickness;
            _lightPosition = lightPosition;
            _currentColor = color;
            MeshData = meshData;
            VertexArrayObject = GL.GenVertexArray();
            // The VAO is bound first so the buffer bindings and attribute layout below are stored
            // in it, and Render only has to rebind it.
            GL.BindVertexArray(VertexArrayObject);
            // Создаем VBO для вершин
            VertexBufferObject = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, VertexBufferObject);
            // Size is in bytes: the number of floats times 4.
            GL.BufferData(BufferTarget.ArrayBuffer, meshData.Vertices.Length * sizeof(float), meshData.Vertices, BufferUsageHint.StaticDraw);
            GL.EnableVertexAttribArray(0); // 0 - это атрибут позиции вершины

            // Создаем EBO для индексов
            ElementBufferObject = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, ElementBufferObject);
            // Binding the element buffer while the VAO is bound makes it part of the VAO, so
            // DrawElements in Render reads these indices; they are uploaded as ints, matching
            // DrawElementsType.UnsignedInt.
            GL.BufferData(BufferTarget.ElementArrayBuffer, meshData.Indices.Length * sizeof(int), meshData.Indices, BufferUsageHint.StaticDraw);

            // For PLACE_ELEMENT_SHADER_NAME this requests "shader_placement.vert".
            var shaderCode = shaderFactory.GetShaderByName(shaderPlacement + '.' + ShaderFactory.SHADER_PLACE_FORMAT);
            var lightingCode = shaderFactory.GetShaderByName(ShaderFactory.SHADER_LIGHTING);
            Shader = new Shader(shaderCode, lightingCode);
            var aPositionLocation = Shader.GetAttribLocation("aPosition");
            GL.EnableVertexAttribArray(aPositionLocation); // Указываем, что используем атрибут aPosition
            // Each vertex takes MESH_DATA_LINE_LENGTH floats; the position is its first three
            // floats at byte offset 0, read from the buffer bound to ArrayBuffer above.
            GL.VertexAttribPointer(aPositionLocation, 3, VertexAttribPointerType.Float, false, MeshGenerator.MESH_DATA_LINE_LENGTH * sizeof(float), 0);

            var normalAttributeLocation = Shader.GetAttribLocation("aNormal");
            GL.EnableVertexAttribArray(normalAttributeLocation);
            // The normal is the next three floats, starting at byte offset 3 * 4 = 12.
            GL.VertexAttribPointer(normalAttributeLocation, 3, VertexAttribPointerType.Float, false, MeshGenerator.MESH_DATA_LINE_LENGTH * sizeof(float), 3 * sizeof(float));

            Shader.SetVector3("objectColor", color);
            Shader.SetVector3("lightColor", _camera.LightColor);
            Shader.SetInt("shininess", _camera.LightShininess);
        }

        /// <summary>
        /// Изменить выделение элемента
        /// </summary>
        /// <param name="selected"></param>
        public void SetSelected(bool selected)
        {
            Selected = selected;
            if (selected)
            {
                // Selection shows as pure blue, and Render draws the new color at once.
                Shader.SetVector3("objectColor", new Vector3(0.0f, 0.0f, 1.0f));
                Render();
            }
            else
            {
                // Restores the construction color, not a color set later by
                // UpdateColorDueBackgroundChanged.
                Shader.SetVector3("objectColor", _currentColor);
                Render();
            }
        }

        /// <summary>
        /// Определить пересекает ли луч объект
        /// </summary>
        /// <param name="rayDirection"></param>
        /// <param name="rayOrigin"></param>
        /// <returns></returns>
        public double? IntersectsRay(Vector3 rayDirection, Vector3 rayOrigin)
        {
            // The hit test treats the element as a unit sphere around its view point moved into
            // view space, and the ray starts at rayOrigin.
            Vector3 position = _camera.UpdatePlacementToViewSystem(ViewPoint);
            // 1 Переместить луч в систему координат объекта
            var deltaVector = position - rayOrigin;

            // 2 Получить квадрат расстояния
            var lengthInPow = deltaVector.LengthSquared;

            // 3 Получить размер радиуса
            float radius = 1f;

            // 4 Проверить расстояние до центра
            if (lengthInPow < radius)
            {
                // The ray origin lies inside the unit sphere, so the hit distance is 0.
                return 0.0f;
            }

            // Projection of the center offset onto the ray; it is a distance only when
            // rayDirection has unit length, and a negative value puts the center behind the
            // origin.
            var toTarget = Vector3.Dot(rayDirection, deltaVector);
            if (toTarget < 0.0f)
            {
                // Луч не пересекает объект
                return null;
            }

            // Example: center (0,0,5), origin (0,0,0), direction (0,0,1) gives lengthInPow 25 and
            // toTarget 5, so delta = 1 + 25 - 25 = 1.
            float delta = radius + toTarget * toTarget - lengthInPow;
            if (delta < 0f)
            {
                // Луч не пересекает объект
                return null;
            }

            // Distance to the near side of the sphere; in that example 5 - 1 = 4.
            return toTarget - Math.Sqrt(delta);
        }

        public void UpdateColorDueBackgroundChanged()
        {
            // Recomputed from the construction color on each call.
            Vector3 color = _camera.UpdateColorDueBackgroundChanged(_currentColor);
            Shader.SetVector3("objectColor", color);
        }

        /// <summary>
        /// Отрендерить
        /// </summary>
        public void Render()
        {
            Shader.Use();
            // A light given at construction is moved into view space each frame, so it follows the
            // camera transform.
            var lightPosition = _lightPosition is null ? _camera.LightPosition : _camera.UpdatePlacementToViewSystem(_lightPosition);
            var translationMatrix = Matrix4.Identity;

            // The identity model matrix draws vertices at the coordinates the mesh generator gave
            // them.
            Shader.SetMatrix4("model", translationMatrix);
            Shader.SetMatrix4("view", _camera.GetViewMatrix());
            Shader.SetMatrix4("projection", _camera.GetProjectionMatrix());
            Shader.SetVector3("lightPos", lightPosition);
            Shader.SetVector3("viewPos", _camera.Position);

            GL.BindVertexArray(VertexArrayObject);

            if (_primitiveType == PrimitiveType.LineStrip || _primitiveType == PrimitiveType.Lines)
            {
                if (_lineThickness.HasValue)
                {
                    // The line width is set before the draw call, so it applies to this line.
                    GL.LineWidth(_lineThickness.Value);
                }
            }

            if (_primitiveType == PrimitiveType.Points)
            {
                // Only the first vertex is drawn for points.
                GL.DrawArrays(PrimitiveType.Points, 0, 1);
                GL.PointSize(4.0f);
            }
            else
            {
                // Draws all indices with the primitive type chosen at construction.
                GL.DrawElements(_primitiveType, MeshData.Indices.Length, DrawElementsType.UnsignedInt, 0);
            }

            // Отвязываем VAO, если требуется
            GL.BindVertexArray(0);
        }

        public void Dispose()
        {
            // Frees the buffers, the VAO and the shader program; the element must not be rendered
            // afterwards.
            GL.DeleteBuffer(VertexBufferObject);
            GL.DeleteBuffer(ElementBufferObject);
            GL.DeleteVertexArray(VertexArrayObject);
            GL.DeleteProgram(Shader.Handle);
        }
    }
}
