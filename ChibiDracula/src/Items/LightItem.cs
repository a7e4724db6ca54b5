/*
 * Pairs a shadow mesh, built from the given edge list, with a light mesh drawn at a z-offset of
 * -0.25. Both are registered as meshes of this render item. The setters forward colour, alpha,
 * angle and radii to the light, and after a radius change they copy the light's resulting Radius
 * into the shadow's cull radius so the two stay matched.
 */
using Microsoft.Xna.Framework;
using ChibiDracula.Meshes;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Shaders;
using Quasar; using Quasar.Global;
using Quasar.Textures;

namespace ChibiDracula.Items {
	internal class LightItem : RenderItem {
		#region Properties
		public Vector3 LightDiffuse { get { return this.light.Diffuse; } set { this.light.Diffuse = value; } }

		public float LightAlpha { set { this.light.Alpha = value; } }

		/// <summary>
		/// The cull radius is refreshed after assignment so it follows the light's recomputed
		/// Radius.
		/// </summary>
		public float LightInnerRadius {
			set {
				this.light.InnerRadius = value;
				if (shadow != null)
					this.shadow.CullRadius = this.light.Radius;
			}
		}
		public float LightOuterRadius {
			set {
				this.light.OuterRadius = value;
				if (shadow != null)
					this.shadow.CullRadius = this.light.Radius;
			}
		}

		public float LightAngle { set { this.light.Angle = value; } }
		#endregion

		protected ShadowMesh shadow;
		protected LightMesh light;
		
		public LightItem(List<ShadowMesh.Edge> shadowEdgeList) : base() {
			this.DebugColor = Color.Yellow;
			#region Sombras
			shadow = new ShadowMesh();
			this.shadow.EdgeList = shadowEdgeList;
			this.shadow.ShadowScale = 100;
			shadow.DebugColor = Color.Blue;
			this.addMesh(shadow);
			#endregion
			#region Cono de vision
			light = new LightMesh(12);
			light.DebugColor = Color.Black;
			light.ZValue = -0.25f;
			this.addMesh(light);
			#endregion
		}


		protected override void DoRender() {
			base.DoRender();
		}
	}
}
