/*
 * Loads GLSL source text from resources embedded in the executing assembly, caching it by
 * requested name per instance, and supplies element colors. Solids get a fixed grey, while line
 * types map to colors, two of them adjusted for the background by the camera.
 */
using OpenTK;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NORDATIX.Program.View3D.Models.Shaders
{
    internal class ShaderFactory
    {
        /// <summary>
        /// ElementView3D joins this name with '.' and SHADER_PLACE_FORMAT; SHADER_LIGHTING is
        /// requested as given.
        /// </summary>
        public const string PLACE_ELEMENT_SHADER_NAME = "shader_placement";
        public const string SHADER_COLOR_FORMAT = "frag";
        public const string SHADER_PLACE_FORMAT = "vert";
        public const string SHADER_LIGHTING = "lighting.frag";

        /// <summary>
        /// Получить файл шейдера
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Файл шейдера</returns>
        public string GetShaderByName(string fileName)
        {
            var shaderString = string.Empty;
            // A cache hit returns without touching the assembly.
            if (_shaderCache.TryGetValue(fileName, out shaderString)) return shaderString;
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Resource names carry a namespace prefix, so matching is by suffix, and the first
            // listed resource with that ending wins.
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(fileName));
            // With no match, resourceName is null and GetManifestResourceStream throws
            // ArgumentNullException, so nothing is cached.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                shaderString = reader.ReadToEnd();
                _shaderCache[fileName] = shaderString;
                return shaderString;
            }
        }

        /// <summary>
        /// Получить цвет тел
        /// </summary>
        public Vector3 ExtrusionColor { get; } = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Получить цвет линий по типу отображения
        /// </summary>
        /// <param name="lineViewType"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public Vector3 GetLineColor(LineViewType lineViewType, ICamera camera)
        {
            // Black and white are passed through the camera's background adjustment; the axis,
            // edge and default colors stay fixed.
            switch (lineViewType)
            {
                case LineViewType.Common:
                    return camera.UpdateColorDueBackgroundChanged(new Vector3(0f, 0f, 0f));
                case LineViewType.Help:
                    return camera.UpdateColorDueBackgroundChanged(new Vector3(1f, 1f, 1f));
                case LineViewType.AxisX:
                    // Axes follow RGB order: X red, Y green, Z blue.
                    return new Vector3(1.0f, 0.0f, 0.0f);
                case LineViewType.AxisY:
                    return new Vector3(0.0f, 1.0f, 0.0f);
                case LineViewType.AxisZ:
                    return new Vector3(0.0f, 0.0f, 1.0f);
                case LineViewType.Edge:
                    // Edges stay black whatever the background.
                    return new Vector3(0.0f, 0.0f, 0.0f);
                default:
                    // Any other line type is drawn light blue.
                    return new Vector3(0.4f, 0.7f, 1f);
            }
        }

        /// <summary>
        /// Shared by all elements that use this factory instance, so each shader file is read once
        /// per instance.
        /// </summary>
        private Dictionary<string, string> _shaderCache = new Dictionary<string, string>();
    }
}
