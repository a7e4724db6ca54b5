// The buffers that a mesh keeps to itself, read by the tests of the meshes that fill them.
using System.Reflection;

namespace Tests
{
    static class MeshBuffers
    {
        /// <summary>A mesh's vertex or index buffer, a field of its generic base.</summary>
        public static T[] Buffer<T>(object mesh, string name) =>
            (T[])mesh.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mesh);
    }
}
