// Stand-in for Farseer Physics' API over Aether.Physics2D: Farseer's factories, handed to Aether's body helpers.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world, Vector2 position = default, float rotation = 0, object userData = null)
        {
            var body = new Body { UserData = userData };
            world.Add(body);
            body.SetTransform(position, rotation);
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachEdge(Vector2 start, Vector2 end, Body body, object userData = null) =>
            WithUserData(body.CreateEdge(start, end), userData);

        public static Fixture AttachRectangle(float width, float height, float density, Vector2 offset, Body body, object userData = null) =>
            WithUserData(body.CreateRectangle(width, height, density, offset), userData);

        /// <summary>
        /// Unlike Farseer's, which takes an optional user data object for the new fixtures, this
        /// takes none, so their UserData stays null.
        /// </summary>
        public static List<Fixture> AttachCompoundPolygon(List<Vertices> list, float density, Body body) =>
            body.CreateCompoundPolygon(list.ConvertAll(v => (nkast.Aether.Physics2D.Common.Vertices)v), density).ConvertAll(f => (Fixture)f);

        static Fixture WithUserData(nkast.Aether.Physics2D.Dynamics.Fixture fixture, object userData)
        {
            var f = (Fixture)fixture;
            f.UserData = userData;
            return f;
        }
    }
}
