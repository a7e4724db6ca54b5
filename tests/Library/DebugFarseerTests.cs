/*
 * Checks that `DebugFarseer` turns a physics world into one line mesh on `Update`, with one colour
 * per body and dimmed colours for disabled bodies. Each test builds its world, draws, and reads
 * the line vertices back from the mesh's internal buffer.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Quasar.GameUtils.Farseer.Items;
using Quasar.Meshes;
using Xunit;
using VertexPositionColor = Quasar.Global.Vertex.VertexPositionColor;

namespace Tests.Library
{
    public class DebugFarseerTests
    {
        static Mesh Draw(DebugFarseer debug)
        {
            // `Update` must run first, since the mesh is only filled by it.
            debug.Update();
            return debug.Meshes.Single();
        }

        // The lines' vertices, which the mesh keeps to itself.
        static VertexPositionColor[] Lines(Mesh mesh) =>
            MeshBuffers.Buffer<VertexPositionColor>(mesh, "verticesBuffer").Take(mesh.PrimitiveCount * 2).ToArray();

        [Fact]
        public void DrawsEveryFixtureAsLinesColouredPerBody()
        {
            var world = new World(Vector2.Zero);
            var moved = BodyFactory.CreateBody(world, new Vector2(10, 0));
            FixtureFactory.AttachRectangle(2, 2, 1, Vector2.Zero, moved);
            moved.CreateCircle(1, 1);
            var other = BodyFactory.CreateBody(world);
            FixtureFactory.AttachEdge(Vector2.Zero, Vector2.One, other);
            other.CreateChainShape(new Vertices(new[] { Vector2.Zero, Vector2.UnitX, Vector2.One }));
            var debug = new DebugFarseer(world);

            var lines = Lines(Draw(debug));

            // 4 rectangle sides, 16 circle segments, 1 edge and 2 chain segments make 23 lines, or
            // 46 vertices.
            Assert.Equal((4 + 16 + 1 + 2) * 2, lines.Length); // the open chain: two lines, not closed
            // The first 20 lines belong to the body at x = 10, and both the half-width 1 box and
            // the radius 1 circle keep x between 9 and 11.
            Assert.All(lines.Take(40), v => Assert.InRange(v.Position.X, 8.99f, 11.01f));
            Assert.Equal(new Vector3(1, 1, 0), lines[41].Position);
            Assert.NotEqual(lines[0].Color, lines[40].Color);

            // A null world yields an empty mesh rather than a failure.
            debug.World = null;
            Assert.Equal(0, Draw(debug).PrimitiveCount);
        }

        [Fact]
        public void DimsDisabledBodies()
        {
            var world = new World(Vector2.Zero);
            FixtureFactory.AttachEdge(Vector2.Zero, Vector2.One, BodyFactory.CreateBody(world));
            var disabled = BodyFactory.CreateBody(world);
            FixtureFactory.AttachEdge(Vector2.Zero, Vector2.One, disabled);
            disabled.Enabled = false;

            var lines = Lines(Draw(new DebugFarseer(world)));

            Assert.Equal(new Color(1f, 0f, 0f, 1f), lines[0].Color);
            // Vertex 2 starts the disabled body's line, which must carry the dimmed colour.
            Assert.Equal(new Color(0.25f, 0.5f, 0.5f, 0.5f), lines[2].Color);
        }
    }
}
