/*
 * Draws a short-lived additive streak between two points, such as a shot's path. Show stretches a
 * unit sprite to the segment's length, centres it and rotates it to the segment's angle. DoUpdate
 * then fades it from 0.4 to nothing and hides it.
 */
using Quasar.Meshes;
using Quasar;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Shaders;
using Quasar.Global;
using Quasar.GUI;

namespace ChibiDracula.Items.Game
{
    class ProjectileItem : RenderItem
    {
        private Sized2DRectangleMesh sprite;
        private long appearTime = -1;
        public ProjectileItem()
        {
            sprite = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Projectile"]);
            sprite.Shader = ShaderManager.Shaders["SimpleAdd"];
            addMesh(sprite);
            this.Visible = false;
            // Positions given to Show are used without the parent's transform applied.
            this.Transform.IgnoreParent = true;
        }

        public void Show(Vector2 pos1, Vector2 pos2)
        {
            this.Visible = true;
            var diff = pos2 - pos1;


            // The length is the distance between the points, and the thickness is fixed at 8.
            sprite.Size = new Vector2( diff.Length(),8);
            // Centres the sprite at the midpoint, 10 above the parent's Z. A parent must be
            // attached before Show is called.
            this.Transform.Translation = new Vector3( pos1 + diff * 0.5f, this.Parent.Transform.Translation.Z + 10);
            float ang = GameMath.VectorAngle( ref diff);

            this.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, ang);

            appearTime = Timer.DefaultTimer.TotalTime;
        }

        protected override void DoUpdate()
        {
            if (Visible)
            {
                // Fades linearly over the first 1000 time units after Show, reaching 0.2 at 500.
                Alpha = 0.4f * (1 - GameMath.Saturate((Timer.DefaultTimer.TimeSince(appearTime) / 1000f)));
                if (Alpha < 0.01f)
                    Visible = false;
            }

            base.DoUpdate();
        }

    }

}
