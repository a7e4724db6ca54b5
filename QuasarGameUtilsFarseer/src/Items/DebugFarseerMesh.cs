/*
 * Builds a line-list mesh that outlines every fixture in a Farseer world. Each call to updateMesh
 * walks the bodies and their fixtures and moves each shape's vertices into world space with the
 * body transform. It then maps them to 3D through transformOp and writes them as line segments
 * into verticesBuffer. Lines are coloured per body, and output stops at 4096 vertices. The owning
 * render item calls updateMesh every frame, and setting World switches to another world from the
 * next rebuild.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Global.Vertex;
using Quasar.Meshes.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Quasar.Shaders;

namespace Quasar.GameUtils.Farseer.Items
{
    public class DebugFarseerMesh : UserVertexMesh<VertexPositionColor>
    {
        /// <summary>
        /// May be null; updateMesh then produces an empty mesh.
        /// </summary>
        World world;

        /// <summary>
        /// Default 2D-to-3D mapping, which places the physics plane at z = 0.
        /// </summary>
        static Vector3 StandardTransform(Vector2 v){
            return new Vector3(v, 0f);
        }
        Func<Vector2, Vector3> transformOp;

        public DebugFarseerMesh(World world)
            : this(world, StandardTransform)
        { }

        public World World
        {
            set
            {
                world = value;
            }
        }

        public DebugFarseerMesh(World world, Func<Vector2, Vector3> transformOp)
        {
            this.transformOp = transformOp;
            this.world = world;

            // With LineList, each consecutive pair of vertices forms one segment, so vertices are
            // always written two at a time.
            this.PrimitiveType = Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList;
            this.Materials.Add(new Material());
            this.FirstMaterial.SetForcedAlpha(true);
            this.FirstMaterial.RenderPriority = Material.Priority.Main + 2000;
            this.FirstMaterial.Shader = ShaderManager.Shaders["VertexColor"];

            // 4096 is the same limit that updateMesh checks before it stops adding segments.
            initMesh(4096);
        }

        public void updateMesh()
        {
            // With no world, the primitive count is cleared so no old outlines remain in the mesh.
            if (world == null){
                PrimitiveCount = 0;
                PrepareRender();
                return;
            }

            int numVertices = 0;

            // Hue is bodyIndex / bodyCount, which spreads bodies around the colour wheel. The
            // division only runs inside the loop, where bodyCount is at least 1.
            int bodyCount = world.BodyList.Count;
            int bodyIndex = 0;
            foreach (Body body in this.world.BodyList) {
                Transform xf;
                // The body transform takes fixture vertices from local coordinates to world
                // coordinates.
                body.GetTransform(out xf);
                foreach (Fixture fixture in body.FixtureList) {
                    
                    // Shape types other than these four add nothing.
                    switch (fixture.Shape.ShapeType) {
                        case ShapeType.Polygon:
                            PolygonShape poly = fixture.Shape as PolygonShape;

                            // A polygon with one vertex or none has no edge, so the next fixture
                            // is taken.
                            if (poly.Vertices.Count <= 1)
                                continue;

                            // Closed loop: the modulo joins the last vertex back to the first, so
                            // n vertices give n segments (2n buffer entries).
                            for (int i = 0; i < poly.Vertices.Count; i++) {
                                Vector2 tmp = poly.Vertices[i];
                                Vector2 v1 = MathUtils.Mul(ref xf, ref tmp);

                                tmp = poly.Vertices[(i + 1) % poly.Vertices.Count];
                                Vector2 v2 = MathUtils.Mul(ref xf, ref tmp);

                                // Enabled bodies get saturation, value and alpha of 1, and
                                // disabled ones get 0.5 for all three. For example, with 4 bodies
                                // the third (index 2) gets hue 0.5.
                                Vector4 c = new Vector4(GameMath.HSVtoRGB(new Vector3((float)bodyIndex / bodyCount, fixture.Body.Enabled ? 1f : 0.5f, fixture.Body.Enabled ? 1f : 0.5f)), fixture.Body.Enabled ? 1f : 0.5f);

                                verticesBuffer[numVertices] = new VertexPositionColor(transformOp(v1), new Color(c));
                                verticesBuffer[1 + numVertices] = new VertexPositionColor(transformOp(v2), new Color(c));

                                numVertices += 2;

                                // The break only leaves this loop; the checks after the switch and
                                // after the fixture loop end the rest of the walk.
                                if (numVertices >= 4096) break;
                            }
                            break;

                        case ShapeType.Circle:

                            CircleShape circle = (CircleShape)fixture.Shape;

                            // Circles are drawn as 16 chords, each from angle i·2π/16 to
                            // (i+1)·2π/16, giving 32 buffer entries per circle.
                            const int segments = 16;

                            for (int i = 0; i < segments; ++i){

                                const float drawScale = 1.0f;
                                float rotation1 = ((float)(i * 2 * Math.PI / segments));
                                float rotation2 = ((float)((i + 1) * 2 * Math.PI / segments));

                                Vector2 v1 = GameMath.VectorFromAngle(rotation1, circle.Radius * drawScale);
                                v1 = MathUtils.Mul(ref xf, ref v1);

                                Vector2 v2 = GameMath.VectorFromAngle(rotation2, circle.Radius * drawScale);
                                v2 = MathUtils.Mul(ref xf, ref v2);

                                Vector4 c = new Vector4(GameMath.HSVtoRGB(new Vector3((float)bodyIndex / bodyCount, fixture.Body.Enabled ? 1f : 0.5f, fixture.Body.Enabled ? 1f : 0.5f)), fixture.Body.Enabled ? 1f : 0.5f);
                                verticesBuffer[numVertices] = new VertexPositionColor(transformOp(v1), new Color(c));
                                verticesBuffer[1 + numVertices] = new VertexPositionColor(transformOp(v2), new Color(c));

                                numVertices += 2;

                                if (numVertices >= 4096) break;
                            }

                            break;

                        case ShapeType.Edge:

                            var edge = fixture.Shape as EdgeShape;

                            // An edge adds exactly one segment between its two end vertices.
                            Vector2 w1 = edge.Vertex1;
                            w1 = MathUtils.Mul(ref xf, ref w1);

                            Vector2 w2 = edge.Vertex2;
                            w2 = MathUtils.Mul(ref xf, ref w2);

                            Vector4 c0 = new Vector4(GameMath.HSVtoRGB(new Vector3((float)bodyIndex / bodyCount, fixture.Body.Enabled ? 1f : 0.5f, fixture.Body.Enabled ? 1f : 0.5f)), fixture.Body.Enabled ? 1f : 0.5f);

                            verticesBuffer[numVertices] = new VertexPositionColor(transformOp(w1), new Color(c0));
                            verticesBuffer[1 + numVertices] = new VertexPositionColor(transformOp(w2), new Color(c0));

                            numVertices += 2;

                            if (numVertices >= 4096) break;

                            break;

                    case ShapeType.Chain:
                            var chain = fixture.Shape as ChainShape;

                            // A chain is open, so n vertices give n − 1 segments with no closing
                            // line.
                            if (chain.Vertices.Count <= 1)
                                continue;

                            for (int i = 0; i < chain.Vertices.Count - 1; i++) {
                                Vector2 tmp = chain.Vertices[i];
                                Vector2 v1 = MathUtils.Mul(ref xf, ref tmp);

                                tmp = chain.Vertices[i + 1];
                                Vector2 v2 = MathUtils.Mul(ref xf, ref tmp);

                                Vector4 c = new Vector4(GameMath.HSVtoRGB(new Vector3((float)bodyIndex / bodyCount, fixture.Body.Enabled ? 1f : 0.5f, fixture.Body.Enabled ? 1f : 0.5f)), fixture.Body.Enabled ? 1f : 0.5f);

                                verticesBuffer[numVertices] = new VertexPositionColor(transformOp(v1), new Color(c));
                                verticesBuffer[1 + numVertices] = new VertexPositionColor(transformOp(v2), new Color(c));

                                numVertices += 2;

                                if (numVertices >= 4096) break;
                            }
                            break;

                    }

                    // Stops scanning fixtures once the cap is reached. A break inside the switch
                    // only leaves the switch.
                    if (numVertices >= 4096) break;


                }

                // Stops scanning bodies once the cap is reached.
                if (numVertices >= 4096) break;

                bodyIndex++;
            }

            // Two vertices per line, so 10 vertices give 5 primitives.
            PrimitiveCount = numVertices/2;
            PrepareRender();
        }
    }
}
