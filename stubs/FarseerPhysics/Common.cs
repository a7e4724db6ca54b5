// Stand-in for Farseer Physics' API over Aether.Physics2D: Farseer's geometry helpers, handed to Aether's.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using A = nkast.Aether.Physics2D.Common;

namespace FarseerPhysics.Common
{
    public class Vertices : A.Vertices
    {
        public Vertices(IEnumerable<Vector2> vertices) : base(vertices) { }
    }

    public struct Transform
    {
        /// <summary>
        /// Unlike Farseer's Transform, which exposes position and rotation as public fields, this
        /// one only wraps an Aether transform used by MathUtils.Mul and Body.GetTransform.
        /// </summary>
        internal A.Transform Inner;
    }

    public static class MathUtils
    {
        public static Vector2 Mul(ref Transform T, ref Vector2 v) => A.Transform.Multiply(ref v, ref T.Inner);
    }

    public static class PolygonTools
    {
        public static Vertices CreateEllipse(float xRadius, float yRadius, int numberOfEdges) =>
            new Vertices(A.PolygonTools.CreateEllipse(xRadius, yRadius, numberOfEdges));
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    public enum TriangulationAlgorithm { Bayazit = 1 }

    public static class Triangulate
    {
        public static List<Vertices> ConvexPartition(Vertices vertices, TriangulationAlgorithm algorithm, bool discardAndFixInvalid, float tolerance) =>
            A.Decomposition.Triangulate.ConvexPartition(vertices, (A.Decomposition.TriangulationAlgorithm)algorithm, discardAndFixInvalid, tolerance, false)
                .ConvertAll(part => new Vertices(part));
    }
}
