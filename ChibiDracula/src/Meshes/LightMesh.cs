/*
 * Builds a light shape as a fan of triangles. A center vertex sits at the origin, and each segment
 * boundary has an inner and an outer vertex pair. The index buffer is written once in the
 * constructor. Vertex positions are rebuilt lazily in Render whenever a setter has set
 * dirtyBuffer. PrimitiveCount stays 0 until the first UpdateData call.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Global.Vertex;
using Quasar.Meshes.Generic;
using Quasar.Shaders;

namespace ChibiDracula.Meshes {
	internal class LightMesh : IndexVertexMesh<VertexPositionColorUV> {
		#region Fields
		private float outerRadius;
		private float innerRadius;
		private float zValue;
		private float angle;
		private int segments;

		/// <summary>
		/// Starts true so that the first Render fills the vertex buffer.
		/// </summary>
		private bool dirtyBuffer = true;
		#endregion

		#region Properties
		public float OuterRadius {
			get {
				return outerRadius;
			}
			set {
				if(outerRadius != value)
					dirtyBuffer = true;
				outerRadius = System.Math.Abs(value);
				if(dirtyBuffer)
					UpdateBoundingSphere();
			}
		}

		public float InnerRadius {
			get {
				return innerRadius;
			}
			set {
				if(innerRadius != value)
					dirtyBuffer = true;
				innerRadius = Math.Abs(value);
				if(dirtyBuffer)
					UpdateBoundingSphere();
			}
		}

		public float ZValue {
			get {
				return zValue;
			}
			set {
				zValue = value;
				dirtyBuffer = true;
			}
		}

		public float Angle {
			get {
				return angle;
			}
			set {
				angle = GameMath.WrapAngle(value);
				dirtyBuffer = true;
			}
		}

		public int Segments {
			get {
				return segments;
			}
		}

		/// <summary>
		/// Outer vertices sit at innerRadius plus outerRadius. The setter splits the value evenly,
		/// so Radius = 10 gives 5 and 5.
		/// </summary>
		public float Radius {
			get {
				return innerRadius + outerRadius;
			}
			set {
				OuterRadius = InnerRadius = value * 0.5f;
			}
		}
		#endregion
		#region Constructor

		/// <summary>
		/// With angle at 2π, segments equals slices. Later Angle changes keep the segment count and
		/// spread it over the new arc.
		/// </summary>
		public LightMesh(int slices) {
			angle = MathHelper.TwoPi;
			//radius slices
			this.segments = (int)Math.Round(angle * slices / MathHelper.TwoPi);

			InnerRadius = OuterRadius = 0.5f;

			Material mtl = new Material();
			mtl.SetForcedAlpha(false);
			materials.Add(mtl);



			Shader = ShaderManager.Shaders["Light"];
			Diffuse = new Vector3(1,1,0.5f);
			Alpha = 0.25f;
			PrimitiveCount = 0;
			// Vertex count is 1 center plus (segments + 1) pairs. Index count is 9 per segment,
			// for three triangles.
			initMesh(segments * 2 + 3,9 * segments);
			initBuffer();
		}
		#endregion
		#region Functions

		public override void Render(Transform motion) {
			if(dirtyBuffer)
				UpdateData();
			base.Render(motion);
		}
		private unsafe void UpdateData() {
			dirtyBuffer = false;
			// Example: an angle of π/2 with 4 segments places boundaries at -45°, -22.5°, 0°,
			// 22.5° and 45°, centered on +X.
			float segmentAngle = angle / segments;
			fixed(VertexPositionColorUV* vtx = verticesBuffer) {
				vtx[0].Color = Color.White;
				vtx[0].Position = Vector3.Zero;
				// The V coordinate runs from 1 at the center to 0 on both rings.
				vtx[0].UV = new Vector2(0.5f,1);
				for(int i = 0;i <= segments;i++) {
					int backIndex = 1 + i * 2;
					int frontIndex = backIndex + 1;
					vtx[backIndex].Color = Color.White;
					vtx[frontIndex].Color = Color.White;
					vtx[backIndex].UV = new Vector2(0.5f,0);
					vtx[frontIndex].UV = new Vector2(0.5f,0);
					float currentAngle = segmentAngle * i - angle * 0.5f;

					Vector2 fwd = new Vector2((float)Math.Cos(currentAngle),(float)Math.Sin(currentAngle));
					vtx[backIndex].Position = new Vector3(fwd * InnerRadius,zValue);
					vtx[frontIndex].Position = new Vector3(fwd * Radius,zValue);
				}
			}
			updateMesh();
			PrimitiveCount = segments * 3;
		}
		private unsafe void initBuffer() {
			fixed(short* buffer = indicesBuffer) {
				// For segment i, back = 2i+1 and nextBack = 2i+3. The triangles are
				// center-nextBack-back, then the inner-to-outer quad split into
				// back-nextBack-back+1 and back+1-nextBack-nextBack+1.
				for(int i = 0;i < segments;i++) {
					int start = i * 9;
					int backIndex = i * 2 + 1;
					int nextBackIndex = backIndex + 2;
					buffer[start] = 0;
					buffer[start + 2] = (short)backIndex;
					buffer[start + 1] = (short)nextBackIndex;
					buffer[start + 3] = (short)backIndex;
					buffer[start + 5] = (short)(backIndex + 1);
					buffer[start + 4] = (short)nextBackIndex;
					buffer[start + 6] = (short)(backIndex + 1);
					buffer[start + 8] = (short)(nextBackIndex + 1);
					buffer[start + 7] = (short)nextBackIndex;
				}
			}
			updateMesh();
		}
		private void UpdateBoundingSphere() {
			// The bounding sphere is padded by 5 percent beyond the outer edge.
			boundingSphere = new BoundingSphere(Vector3.Zero,Radius * 1.05f);
		}
		#endregion

	}
}
