/*
 * Reads an XML physics scene through the engine content manager and turns each child of the root
 * element into a Farseer body in the given world. The element name (Line, Polygon, Box or Circle)
 * chooses which helper attaches fixtures, and the element's name attribute becomes the body's
 * UserData. Elements marked isTrigger="True" create no body. Any failure is rethrown as an
 * InvalidOperationException that names the file.
 */
using System;
using System.Collections.Generic;
using Quasar.Global;
using Quasar.ContentPipeline;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics;

namespace Quasar.GameUtils.Farseer
{
    public static class PhysicsSceneLoader
    {
        /// <summary>
        /// Returns the created bodies in document order. An element with an unrecognised name still
        /// yields a body, but with no fixtures.
        /// </summary>
        public static List<Body> LoadPhysicsScene(string filename, World world)
        {
            var retVal = new List<Body>();
            try
            {
                XmlSource source = Engine.ContentManager.Load<XmlSource>(filename);
                XDocument xDoc = XDocument.Parse(source.XmlCode);

                foreach (XElement xe in xDoc.Root.Elements())
                {

                    // A missing attribute counts as "False"; a value Boolean.Parse does not accept
                    // throws, and the catch below wraps it.
                    bool isTrigger = Boolean.Parse(XDocHelper.GetAttribute(xe, "isTrigger", "False"));

                    if (!isTrigger)
                    {
                        Body body = BodyFactory.CreateBody(world);
                        body.UserData = XDocHelper.GetAttribute(xe, "name");
                        switch (xe.Name.LocalName){
                            case "Line":
                                CreateLineGeom(xe, body);
                                break;
                            case "Polygon":
                                CreatePolygonGeom(xe, body);
                                break;
                            case "Box":
                                CreateBoxGeom(xe, body);
                                break;
                            case "Circle" :
                                CreateCircleGeom(xe, body);
                                break;
                        }

                        
                        retVal.Add(body);
                    }
                }

            }catch(Exception e)
            {
                // The original exception is kept as the inner exception.
                throw new InvalidOperationException("Physics scene " + filename + " could not be loaded", e);
            }

            return retVal;
        }


        static void CreateLineGeom(XElement xe, Body body)
        {
            // The points are read as independent pairs, each pair giving one edge fixture.
            List<Vector2> vertices = XDocHelper.ParseVector2ListAttribute(xe, "points");

            // An odd count attaches nothing, so the body is left without fixtures.
            if (vertices.Count % 2 != 0)
                return;

            int count = vertices.Count / 2;

            for(int i = 0; i < count; i++)
            {
                Vector2 v1 = vertices[i*2];
                Vector2 v2 = vertices[i*2+1];


                var fixture = FixtureFactory.AttachEdge(v1, v2, body);

                // Neighbouring edges are linked. With points a,b,c,d,e,f the middle edge (c,d)
                // gets Vertex0 = a and Vertex3 = f.
                if (i > 0)
                {
                    ((EdgeShape)fixture.Shape).HasVertex0 = true;
                    ((EdgeShape)fixture.Shape).Vertex0 = vertices[(i - 1)*2];
                }


                if (i < count-1)
                {
                    ((EdgeShape)fixture.Shape).HasVertex3 = true;
                    ((EdgeShape)fixture.Shape).Vertex3 = vertices[(i + 1) * 2+1];
                }
            }
        }

        static void CreatePolygonGeom(XElement xe, Body body)
        {
            List<Vector2> vertices = XDocHelper.ParseVector2ListAttribute(xe, "points");

            Vertices verts = new Vertices(vertices);
            // The vertices are put into counter-clockwise order before the polygon is split into
            // convex parts with Bayazit's method.
            verts.ForceCounterClockWise();

            List<Vertices> convexParts = Triangulate.ConvexPartition(verts, TriangulationAlgorithm.Bayazit, true, 0.001f);  

            // Each convex part becomes a fixture with density 1.
            FixtureFactory.AttachCompoundPolygon(convexParts, 1, body);
        }

        static void CreateBoxGeom(XElement xe, Body body)
        {
            float width = XDocHelper.ParseFloatAttribute(xe, "width");
            float height = XDocHelper.ParseFloatAttribute(xe, "height");
            Vector2 position = XDocHelper.ParseVector2Attribute(xe, "position");

            // Density 1, with the rectangle offset from the body origin by position.
            FixtureFactory.AttachRectangle(width, height, 1f, position, body);
        }

        static void CreateCircleGeom(XElement xe, Body body)
        {
            Vector2 position = XDocHelper.ParseVector2Attribute(xe, "position");
            float radius = XDocHelper.ParseFloatAttribute(xe, "radius");
            
            // The circle is stored as a 12-vertex polygon moved by position, not as a CircleShape,
            // so the debug mesh draws it through its polygon branch.
            Vertices vertices = PolygonTools.CreateEllipse(radius, radius, 12);
            for (int i = 0; i < vertices.Count; ++i)
                vertices[i] += position;

            PolygonShape shape = new PolygonShape(vertices, 1);
            body.CreateFixture(shape);
        }

    }
}
