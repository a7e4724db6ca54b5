using Quasar.Global;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using ChibiDracula.Logic.Path;
using FarseerPhysics.Collision.Shapes;

namespace ChibiDracula.Logic.Stage.Components
{
    /**
     * A collidable component is a generic component used to give collision information to an element over the stage.
     * Given its constructor (stage, position, size and wether it is static or not), this element can be used to define
     * the collidable place of characters in the stage (they must not move on env components) or define static env components.
     * In the case of stage level generator, this component is used as a Collider for all the elements found in the stage level
     * map that can be collided with.
     * This kind of elements can be viewable or not, that is, if query for GetNearEntities, they will be granted or not.
     */
    class CollidableComponent
    {
        protected Body entityBody;
        protected Fixture entityFixture;

        private Stage stage;
        private Vector2 position;
        private Vector2 size;
        private bool isStatic;

        //------------------------------------------------------------------------------------
        public Vector2 Position
        {
            get { return position; }
            set 
            {
                //Only position and representation refresh for non static objects, i.e. movable
                if (!isStatic)
                {
                    position = value;
                    entityBody.Position = position;
                }
            }
        }

        //------------------------------------------------------------------------------------
        public bool IsViewable
        {
            get { return entityFixture.CollisionCategories == Category.Cat2; }
            set { entityFixture.CollisionCategories = value ? Category.Cat2 : Category.Cat1; }
        }

        //------------------------------------------------------------------------------------
        public CollidableComponent(Stage stage, Vector2 position, Vector2 size) : this(stage, position, size, true)
        {
        }

        //------------------------------------------------------------------------------------
        public CollidableComponent(Stage stage, Vector2 position, Vector2 size, bool isStatic)
        {
            this.isStatic = isStatic;
            this.stage = stage;
            this.position = position;
            this.size = size;

            //Init physics representation for object
            InitPhysics();
        }

        //------------------------------------------------------------------------------------
        protected virtual void InitPhysics()
        {
            entityBody = BodyFactory.CreateBody(stage.World, position);
            entityBody.IgnoreGravity = true;
            entityBody.BodyType = BodyType.Static;
            entityBody.SleepingAllowed = false;
            entityBody.FixedRotation = true;

            if (isStatic)
            {
                //If the component is static, its a simple rectangle component
                entityFixture = FixtureFactory.AttachRectangle(size.X,size.Y,1.0f,Vector2.Zero,entityBody);
            }
            else
            {
                //Define its collidable shape as an ellipse (same as the character that may crash with this element
                var verticesCircle = FarseerPhysics.Common.PolygonTools.CreateEllipse(size.X * 0.5f, size.Y * 0.5f * 0.75f, 8);
                var entityShape = new PolygonShape(verticesCircle, 1.0f);
                entityFixture = entityBody.CreateFixture(entityShape);
                entityFixture.CollisionCategories = Category.Cat2;
            }

            entityFixture.UserData = this;
            entityFixture.IsSensor = false;

            //For static components, update stage path representation, so characters can walk arround
            if (isStatic)
            {
                updateStagePaths();
            }
            IsViewable = true;
        }

        //------------------------------------------------------------------------------------
        public bool Enabled
        {
            get { return entityBody.Enabled; }
            set 
            {
                var change = Enabled != value;
                entityBody.Enabled = value;
                if (change) updateStagePaths(); 
            }
        }

        //------------------------------------------------------------------------------------
        protected void updateStagePaths()
        {
            var lowerLeft = stage.WorldPosToCell(position - size * 0.5f + stage.Level.TileSize * 0.5f);
            var topRight = lowerLeft + stage.WorldPosToCell(size + stage.Level.TileSize * 0.5f);
            stage.Paths.UpdatePaths(lowerLeft, topRight, Enabled ? CellType.Blocked : CellType.Walkable);
        }
    }
}
