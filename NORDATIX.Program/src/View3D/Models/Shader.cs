/*
 * Compiles a vertex and a fragment shader from source, links them into one GL program and deletes
 * the separate shader objects once linked. After linking, the constructor reads every active
 * uniform's location into a dictionary, which the typed setters then look up by name. All calls
 * need a current GL context on the calling thread.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL4;
using System;
using System.Collections.Generic;

namespace NORDATIX.Program.View3D.Models
{
    internal class Shader
    {
        public readonly int Handle;

        /// <summary>
        /// Filled once from the linked program's active uniforms; a name the linker dropped or
        /// never saw is missing, and the setters then throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, int> _uniformLocations;

        /// <summary>
        /// https://www.khronos.org/opengl/wiki/Shader
        /// </summary>
        public Shader(string vertShader, string fragShader)
        {
            // https://opentk.net/learn/chapter1/2-hello-triangle.html?tabs=onecolor-net

            int vertexShader = GL.CreateShader(ShaderType.VertexShader);
            GL.ShaderSource(vertexShader, vertShader);
            CompileShader(vertexShader);

            int fragmentShader = GL.CreateShader(ShaderType.FragmentShader);
            GL.ShaderSource(fragmentShader, fragShader);
            CompileShader(fragmentShader);

            Handle = GL.CreateProgram();

            GL.AttachShader(Handle, vertexShader);
            GL.AttachShader(Handle, fragmentShader);

            // A failed link throws without the program info log, unlike a failed compile.
            LinkProgram(Handle);

            // When the shader program is linked, it no longer needs the individual shaders attached to it; the compiled code is copied into the shader program.
            GL.DetachShader(Handle, vertexShader);
            GL.DetachShader(Handle, fragmentShader);

            // Delete the no longer useful individual shaders;
            GL.DeleteShader(fragmentShader);
            GL.DeleteShader(vertexShader);

            GL.GetProgram(Handle, GetProgramParameterName.ActiveUniforms, out var numberOfUniforms);
            _uniformLocations = new Dictionary<string, int>();

            // Loop over all the uniforms,
            for (int i = 0; i < numberOfUniforms; i++)
            {
                // get the name of this uniform,
                string key = GL.GetActiveUniform(Handle, i, out _, out _);

                // get the location,
                int location = GL.GetUniformLocation(Handle, key);

                // and then add it to the dictionary.
                _uniformLocations.Add(key, location);
            }
        }

        private static void CompileShader(int shader)
        {
            GL.CompileShader(shader);

            GL.GetShader(shader, ShaderParameter.CompileStatus, out var code);
            // Compile failure throws with the driver's info log in the message.
            if (code != (int)All.True)
            {
                var infoLog = GL.GetShaderInfoLog(shader);
                throw new Exception($"Error occurred whilst compiling Shader({shader}).\n\n{infoLog}");
            }
        }

        private static void LinkProgram(int program)
        {
            GL.LinkProgram(program);
            GL.GetProgram(program, GetProgramParameterName.LinkStatus, out int code);
            if (code != (int)All.True)
            {
                throw new Exception($"Error occurred whilst linking Program({program})");
            }
        }

        // A wrapper function that enables the shader program.
        public void Use()
        {
            GL.UseProgram(Handle);
        }

        public int GetAttribLocation(string attribName)
        {
            return GL.GetAttribLocation(Handle, attribName);
        }

        public void SetInt(string name, int data)
        {
            // glUniform writes to the program currently in use, so each setter binds this program
            // first and leaves it bound afterwards.
            GL.UseProgram(Handle);
            GL.Uniform1(_uniformLocations[name], data);
        }

        public void SetFloat(string name, float data)
        {
            GL.UseProgram(Handle);
            GL.Uniform1(_uniformLocations[name], data);
        }

        public void SetMatrix4(string name, Matrix4 data)
        {
            GL.UseProgram(Handle);
            // Passing true makes GL transpose the matrix on upload, so the shader sees OpenTK's
            // storage with rows and columns swapped.
            GL.UniformMatrix4(_uniformLocations[name], true, ref data);
        }

        public void SetVector3(string name, Vector3 data)
        {
            GL.UseProgram(Handle);
            GL.Uniform3(_uniformLocations[name], data);
        }
    }
}
