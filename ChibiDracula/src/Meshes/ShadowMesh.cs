/*
 * Builds 2D shadow geometry cast by occluding edges around a moving light. Callers fill the edge
 * list with AddEdge or EdgeList. Each Render reads the light position from the transform. If the
 * light moved, the edge count changed or a setting changed, UpdateData picks the edges near the
 * light whose normal faces it, and generateGeometry turns each of these into a quad stretched away
 * from the light by ShadowScale. Vertices are stored relative to the light, and the index buffer
 * is rebuilt only when more primitives are needed than ever before, so it only grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Quasar;
using Quasar.Global;
using Quasar.Global.Vertex;
using Quasar.Meshes.Generic;
using Quasar.Shaders;

namespace ChibiDracula.Meshes
{
    class ShadowMesh : IndexVertexMesh<VertexPositionColor>
    {
        #region Fields
        /// <summary>
        /// Set by any change that affects geometry; Render rebuilds and clears it.
        /// </summary>
        private bool dirtyShadows = true;

        /// <summary>
        /// Largest primitive count the buffers have been built for.
        /// </summary>
        private int lastPrimitiveCount = 0;
        /// <summary>
        /// Edge count at the last render; AddEdge does not set dirtyShadows, so a count change is
        /// detected here instead.
        /// </summary>
        private int lastEdgeCount = 0;
        private Transform transform = new Transform();

        private float shadowScale;
        private float cullRadius;
        /// <summary>
        /// Squared radius, compared against LengthSquared so no square root is needed.
        /// </summary>
        private double cullRadiusSq;

        private Vector2 lightPosition;

        List<Edge> edgeList;
        /// <summary>
        /// Subset of edgeList selected by UpdateData; one quad is built per entry.
        /// </summary>
        List<Edge> shadowEdgeList;
        #endregion

        #region Properties
        public float ShadowScale
        {
            get { return shadowScale; }
            // Negative scales are stored as their absolute value.
            set { shadowScale = Math.Abs(value); dirtyShadows = true; }
        }

        public float CullRadius
        {
            set
            {
                cullRadius = Math.Abs(value);
                cullRadiusSq = cullRadius * cullRadius;
                dirtyShadows = true;

                UpdateBoundingSphere();
            }
        }

        private void UpdateBoundingSphere()
        {
            // Fits the light area around the sphere
            boundingSphere = new BoundingSphere(
                Vector3.Zero,
                cullRadius * 1.05f
            );
        }
        #endregion

        #region Render Methods

        public override void Render(Transform motion)
        {
            // This also runs once after the list is emptied: the count drops from N to 0,
            // dirtyShadows is set, and the geometry is rebuilt with zero primitives.
            if (edgeList.Count > 0 || lastEdgeCount > 0)
            {
                // The setter marks dirtyShadows only when the position actually changes.
                LightPosition = GameMath._XY(motion.WorldTranslation);

                if (lastEdgeCount != edgeList.Count)
                {
                    dirtyShadows = true;
                    lastEdgeCount = edgeList.Count;
                }

                if (dirtyShadows)
                {
                    UpdateData();
                    generateGeometry();

                    dirtyShadows = false;
                }
            }

            base.Render(motion);
        }

        public override void RenderMaterial(Transform motion, int material)
        {
            // Only the world translation of motion is copied into the reused transform, because
            // the vertices are already relative to the light.
            transform.Translation = motion.WorldTranslation;

            base.RenderMaterial(transform, material);
        }
        #endregion
        #region RenderData

        Vector2 LightPosition
        {
            get { return lightPosition; }
            set { dirtyShadows |= lightPosition != value; lightPosition = value; }
        }

        public List<Edge> EdgeList
        {
            // A null assignment is ignored and the previous list is kept.
            set { if (value != null) edgeList = value; }
            get { return edgeList; }
        }

        #endregion
        #region Edges

        /// <summary>
        /// One occluding segment with a normal taken from pointA minus pointB.
        /// </summary>
        public struct Edge : IComparable<Edge>
        {
            public Vector2 pointA;
            public Vector2 pointB;
            public Vector2 normal;

            public Edge(Vector2 pointA, Vector2 pointB)
            {
                this.pointA = pointA;
                this.pointB = pointB;

                normal = GameMath.Normal(pointA - pointB);
            }

            /// <summary>
            /// Returns the sum of the squared distances between matching endpoints, truncated to
            /// int. For example, two edges shifted by (1,0) at both ends give 2, and identical
            /// edges give 0.
            /// </summary>
            public int CompareTo(Edge other)
            {
                float distA, distB;

                distA = ( pointA - other.pointA ).LengthSquared();
                distB = ( pointB - other.pointB ).LengthSquared();

                if (distA + distB <= 0) return 0;
                else return (int)(distA + distB);
            }
        }
        #endregion
        #region Manipulate Edges

        public ShadowMesh()
        {
            edgeList = new List<Edge>();
            shadowEdgeList = new List<Edge>();

            // The mesh has a single material driven by the Shadow shader, with red diffuse at full
            // alpha.
            Material mat = new Material();
            materials.Add(mat);
            mat.SetForcedAlpha(false);

            Shader = ShaderManager.Shaders["Shadow"];

            Alpha = 1f;
            Diffuse = Vector3.UnitX;

            PrimitiveCount = 0;

            // These go through the properties, so they also mark dirtyShadows and build the
            // bounding sphere.
            ShadowScale = 1.5f;
            CullRadius = 100f;
        }

        public void ClearEdges()
        {
            edgeList.Clear();
            dirtyShadows = true;
        }

        public void AddEdge(Vector2 pointA, Vector2 pointB)
        {
            edgeList.Add(new Edge(pointA, pointB));
        }
        #endregion

        private void initMesh()
        {
            // Four vertices and six indices per edge.
            initMesh(4 * shadowEdgeList.Count, 6 * shadowEdgeList.Count);

            unsafe
            {
                fixed (short* ptrIndices = indicesBuffer)
                {
                    for (int i = 0; i < shadowEdgeList.Count; ++i)
                    {
                        int offset = i * 4;
                        int offsetIndex = i * 6;
                        // Each quad is two triangles, (0,3,1) and (0,2,3). Vertices 0 and 1 are
                        // the edge ends, and 2 and 3 are their scaled copies. Indices are shorts,
                        // so at most 8192 edges fit (the last offset is 32764 + 3).
                        ptrIndices[offsetIndex + 0] = (short)(offset + 0);
                        ptrIndices[offsetIndex + 2] = (short)(offset + 1);
                        ptrIndices[offsetIndex + 1] = (short)(offset + 3);

                        ptrIndices[offsetIndex + 3] = (short)(offset + 0);
                        ptrIndices[offsetIndex + 5] = (short)(offset + 3);
                        ptrIndices[offsetIndex + 4] = (short)(offset + 2);
                    }
                }
            }

            updateMesh(false, true, false);
        }

        private void generateGeometry()
        {
            // Two triangles per edge. Going from 3 edges (6 primitives) to 5 (10) rebuilds the
            // indices; dropping back to 3 reuses the larger buffer.
            PrimitiveCount = shadowEdgeList.Count * 2;
            if (lastPrimitiveCount < PrimitiveCount)
            {
                lastPrimitiveCount = PrimitiveCount;
                initMesh();
            }

            if (shadowEdgeList.Count > 0)
            {
                unsafe
                {
                    fixed (VertexPositionColor* ptr = verticesBuffer)
                    {
                        for (int i = 0; i < shadowEdgeList.Count; ++i)
                        {
                            int offset = i * 4;

                            Edge edge = shadowEdgeList[i];

                            // Positions are relative to the light, so scaling pushes a point away
                            // from it. With scale 1.5, a point 10 units right of the light gets a
                            // far copy at 15.
                            Vector3 pointA = new Vector3(edge.pointA - lightPosition, 0);
                            Vector3 pointB = new Vector3(edge.pointB - lightPosition, 0);

                            ptr[offset + 0].Position = pointA;
                            ptr[offset + 1].Position = pointB;
                            ptr[offset + 2].Position = pointA * shadowScale;
                            ptr[offset + 3].Position = pointB * shadowScale;

                            // The color is rebuilt from Diffuse and Alpha on every regeneration.
                            ptr[offset + 0].Color = ptr[offset + 1].Color = 
                                ptr[offset + 2].Color = ptr[offset + 3].Color =
                                Color.FromNonPremultiplied(new Vector4(Diffuse, Alpha));
                        }
                    }
                }

                updateMesh(true, false, false);
            }
        }

        /// <summary>
        ///     Checks which edges should create shadows
        /// </summary>
        private void UpdateData()
        {
            // Each edge is tested in order: endpoint A near and facing, then endpoint B near and
            // facing, then the whole segment within cullRadius if either endpoint faces the light.
            shadowEdgeList.Clear();

            foreach (Edge edge in edgeList)
            {
                Vector2 toPoint = edge.pointA - LightPosition;
                bool isNear = toPoint.LengthSquared() < cullRadiusSq;
                toPoint.Normalize();
                bool isDotted = Vector2.Dot(edge.normal, toPoint) <= 0;

                if (isNear && isDotted)
                {
                    shadowEdgeList.Add(edge);
                }
                else
                {
                    Vector2 toPointB = edge.pointB - LightPosition;
                    bool isNearB = toPointB.LengthSquared() < cullRadiusSq;
                    toPointB.Normalize();
                    bool isDottedB = Vector2.Dot(edge.normal, toPointB) <= 0;

                    if (isNearB && isDottedB)
                    {
                        shadowEdgeList.Add(edge);
                    }
                    else
                    {
                        // Check if the edge is near enough to the light
                        float distance = GameMath.DistancePointToLine(edge.pointA, edge.pointB, LightPosition);

                        // This keeps an edge whose endpoints both lie outside the radius when the
                        // segment itself passes within it, such as a long wall whose middle is
                        // close to the light.
                        if (isDotted || isDottedB)
                        {
                            if (distance < cullRadius ) shadowEdgeList.Add(edge);
                        }
                    }
                }
            }
        }
    }
}
