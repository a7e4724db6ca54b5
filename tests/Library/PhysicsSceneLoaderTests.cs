/*
 * Loads the "Scene" physics scene once into static bodies, each tagged in `UserData` with its
 * element's name. The tests then check each element's fixtures: chains become linked edges, boxes
 * and circles become polygons, and concave polygons are split into convex parts.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Quasar.GameUtils.Farseer;
using Xunit;

namespace Tests.Library
{
    public class PhysicsSceneLoaderTests
    {
        static readonly List<Body> Bodies = PhysicsSceneLoader.LoadPhysicsScene("Scene", new World(Vector2.Zero));

        static List<Shape> Shapes(string name) =>
            Bodies.Single(b => (string)b.UserData == name).FixtureList.Cast<Fixture>().Select(f => f.Shape).ToList();

        /// <summary>
        /// Vertices are ordered by X, then Y, so the comparison ignores winding and starting
        /// vertex.
        /// </summary>
        static Vector2[] Sorted(Vertices vertices) => vertices.OrderBy(v => v.X).ThenBy(v => v.Y).ToArray();

        [Fact]
        public void LoadsOneStaticBodyPerElementWithItsShapes()
        {
            Assert.All(Bodies, b => Assert.Equal(BodyType.Static, b.BodyType));

            var edges = Shapes("wall").Cast<EdgeShape>().ToList();
            // The wall is a chain (0,0), (4,0), (4,3), (0,3) stored as three edges.
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 3) }, edges.Select(e => e.Vertex1));
            // Only the first edge lacks a previous ghost vertex, and only the last lacks a next
            // one.
            Assert.Equal(new[] { false, true, true }, edges.Select(e => e.HasVertex0));
            Assert.Equal(new[] { true, true, false }, edges.Select(e => e.HasVertex3));
            Assert.Equal(new Vector2(0, 0), edges[1].Vertex0);
            Assert.Equal(new Vector2(0, 3), edges[1].Vertex3);

            var box = Assert.IsType<PolygonShape>(Assert.Single(Shapes("crate")));
            // The crate is a 2 by 4 box centred at (10,5).
            Assert.Equal(new[] { new Vector2(9, 3), new Vector2(9, 7), new Vector2(11, 3), new Vector2(11, 7) }, Sorted(box.Vertices));

            var circle = Assert.IsType<PolygonShape>(Assert.Single(Shapes("pillar")));
            // The pillar circle becomes a 12-sided polygon with all vertices at distance 1 from
            // (-5,5).
            Assert.Equal(12, circle.Vertices.Count);
            Assert.All(circle.Vertices, v => Assert.Equal(1f, Vector2.Distance(v, new Vector2(-5, 5)), 0.001f));
        }

        [Fact]
        public void SkipsTriggersAndOddLines()
        {
            // Trigger elements such as "zone" produce no body at all.
            Assert.DoesNotContain("zone", Bodies.Select(b => b.UserData));
            // "broken" still gets a body, but none of its unreadable lines add a fixture.
            Assert.Empty(Shapes("broken"));
        }

        [Fact]
        public void AMissingSceneIsAnError()
        {
            Assert.Throws<System.InvalidOperationException>(() => PhysicsSceneLoader.LoadPhysicsScene("Missing", new World(Vector2.Zero)));
        }

        [Fact]
        public void SplitsPolygonIntoConvexParts()
        {
            var parts = Shapes("rock").Cast<PolygonShape>().Select(p => p.Vertices).ToList();
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.True(p.IsConvex()));
            // The two convex parts together keep the rock's full area of 10.
            Assert.Equal(10f, parts.Sum(p => p.GetArea()), 0.001f);
        }
    }
}
