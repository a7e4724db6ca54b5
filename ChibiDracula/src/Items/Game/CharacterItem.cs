/*
 * Builds an on-screen character from a model definition, a faint blob shadow and, for awake NPCs,
 * dust particles. Each update turns the model to the entity's orientation on a fixed tilt and
 * shows dust only while the NPC is chasing. GetModelPath picks the model name from the entity
 * type, and skinned models play footsteps on their Step animation trigger. For the player and for
 * non-NPC characters, npc stays null, which skips all particle logic.
 */
using Quasar;
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using ChibiDracula.Logic;
using ChibiDracula.Scenes;
using Quasar.Shaders;
using Quasar.Meshes.SkinnedBodies;
using Quasar.Particles;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Microsoft.Xna.Framework.Input;
using Quasar.Xml;

namespace ChibiDracula.Items.Game
{
    class CharacterItem : EntityItem
    {
        protected static string GetModelPath(NPCEntity entity)
        {
            // Victims use the world Id and their own Id, as NPCs/Model + World.Id + Victim + Id.
            // Enemies use a suffix chosen by class name instead.
            if (entity is Victim)
            {
                return "NPCs/Model" + entity.Stage.Parameters.Level.World.Id + "Victim" + entity.Id;
            }
            else
            {
                string pathName = "NPCs/Model";
                switch (entity.Stage.Parameters.Level.World.Id)
                {
                    // Every world appends nothing here, so enemy model paths do not vary by world.
                    default:
                        pathName += "";
                        break;
                }

                switch (entity.GetType().Name)
                {
                    case "FastPatrolEnemy":
                    case "FastRotateViewEnemy":
                        pathName += "Fast";
                        break;
                    case "PatrolEnemy":
                    case "RotateViewEnemy":
                    case "RandomPatrolEnemy":
                        pathName += "Slow";
                        break;
                    case "RangedPatrolEnemy":
                    case "RangedRotateViewEnemy":
                        pathName += "Ranged";
                        break;
                    // An unlisted type breaks into an attached debugger and returns the bare
                    // NPCs/Model path.
                    default: System.Diagnostics.Debugger.Break(); break;
                }

                return pathName;
            }
        }

        private CharacterEntity character;
        private NPCEntity npc;

        protected RenderItem modelItem;
        protected RenderItem shadowItem;

        private ParticleSystem runParticles;


        public CharacterItem(CharacterEntity ent, string modelName, StageScene stageScene)
            : base(ent, stageScene)
        {
            character = ent;

            if (Entity.Stage.Player != ent)
            {
                npc = ent as NPCEntity;

                if (npc != null)
                {
                    // Sleeping NPCs get no dust system, and DoUpdate skips the dust for them.
                    // IsSleeping must therefore keep the value it had at construction, or a
                    // missing particle system would be touched.
                    if (!npc.IsSleeping)
                    {
                        runParticles = ParticleSystem.Load("DustWalk");
                        addChild(runParticles);
                    }
                }
            }
            // The shadow is a black quad 0.85 by 0.4 of a tile at 15% alpha, placed just behind
            // the item's origin.
            Sized2DRectangleMesh shadowMesh = new Sized2DRectangleMesh(Entity.Stage.Level.TileSize.ToVector2() * new Vector2(0.85f, 0.4f), TextureManager.Textures["BlobShadow"]);
            shadowMesh.Alpha = 0.15f;
            shadowMesh.FirstMaterial.SetForcedAlpha(true);
            shadowMesh.Shader = ShaderManager.Shaders["GUI"];
            shadowMesh.Diffuse = Vector3.Zero;
            shadowItem = new RenderItem(shadowMesh);
            shadowItem.Transform.Translation = new Vector3(0, 0, 0 - 0.01f);
            addChild(shadowItem);

            modelItem = Quasar.Xml.ModelLoader.LoadModelDefinition(modelName);
            modelItem.Mesh.FirstMaterial.SetForcedAlpha(true);
            modelItem.Transform.Translation = new Vector3(0, Entity.Stage.Level.TileSize.Y * 0.05f, 15);
            // A scale of 7 is the default here; VictimItem replaces it with 0.64.
            modelItem.Transform.Scale = new Vector3(7);
            addChild(modelItem);

            SkinnedMesh sMesh = modelItem.Mesh as SkinnedMesh;
            if (sMesh != null)
            {
                sMesh.OnAnimationTrigger += OnAnimationTrigger;
            }
        }

        protected virtual void OnAnimationTrigger(string triggerName, Vector3 triggerPosition)
        {
            switch(triggerName)
            {
                case "Step":
                    PlaySound("Footsteps/Hard");
                    break;
            }
        }


        //Update
        protected override void DoUpdate()
        {
            if (npc != null)
            {
                if (!npc.IsSleeping)
                    runParticles.EnableEmitters = npc.State == NPCState.Chase;
            }

            shadowItem.Visible = Visible;

            float angle = Entity.Orientation;

            // The model is tilted by 90 - 60.75 = 29.25 degrees about X, and turned about Y by the
            // orientation plus a quarter turn.
            modelItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(90 - 60.75f)) * Quaternion.CreateFromAxisAngle(Vector3.UnitY, angle + MathHelper.PiOver2);

            base.DoUpdate();
        }
    }
}
