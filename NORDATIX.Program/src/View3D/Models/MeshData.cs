/*
 * Pairs a flat float vertex array with an int index array.
 */
using NORDATIX.API.Geometry;
using NORDATIX.API.Geometry.Interfaces;

namespace NORDATIX.Program.View3D.Models
{
    public struct MeshData
    {
        public float[] Vertices;
        public int[] Indices;
    }
}
