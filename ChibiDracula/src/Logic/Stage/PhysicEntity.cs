using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

namespace ChibiDracula.Logic.Stage
{
    /**
     * Given an stage, position and size, this entity will create a physics representation for it in the current stage.
     * If the previous CharacterEntity is a more generic approach, this class can be seen as a DrawablePhysicEntity, that
     * is a visible entity with physics representation in the stage.
     */
    abstract class PhysicEntity : CharacterEntity
    {
        protected Body entityBody;
        protected Fixture entityFixture;
        
        //------------------------------------------------------------------------------------
        public PhysicEntity(Stage stage, Vector2 startPosition, float radius, bool isKinematic) : base(stage, startPosition, radius)
        {
            InitPhysics(stage.World, isKinematic);
        }

        //------------------------------------------------------------------------------------
        protected override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
            Body.Position = Position;
        }
        
        //------------------------------------------------------------------------------------
        /**
         * Given a world and if the entity is kinematic or not, create a physic entity for it in the given world.
         * Override to customize fixture/body generation in derived classes.
         */
        protected virtual void InitPhysics(World world, bool isKinematic)
        {
            entityBody = BodyFactory.CreateBody(world, Position);
            entityBody.IgnoreGravity = true;
            entityBody.BodyType = isKinematic ? BodyType.Kinematic : BodyType.Dynamic;
            entityBody.SleepingAllowed = false;
            entityBody.FixedRotation = true;
            entityBody.LinearDamping = 0;
            
            //Define its collidable shape as an ellipse
            var verticesCircle = FarseerPhysics.Common.PolygonTools.CreateEllipse(Radius,Radius*0.35f,8);
            var entityShape = new PolygonShape(verticesCircle,1.0f);
            entityFixture = entityBody.CreateFixture(entityShape);
            entityFixture.CollisionCategories = Category.Cat3;
            entityFixture.UserData = this;
            entityFixture.IsSensor = false;
        }

        //------------------------------------------------------------------------------------
        public Body Body { get { return entityBody; } }

        //------------------------------------------------------------------------------------
        public Fixture Fixture { get { return entityFixture; } }

        //------------------------------------------------------------------------------------
        public bool Enabled
        {
            get { return entityBody.Enabled; }
            set { SetEnabled(value); }
        }
        
        //------------------------------------------------------------------------------------
        public Vector2 Speed { get { return entityBody.LinearVelocity; } }

        //------------------------------------------------------------------------------------
        protected virtual void SetEnabled(bool value)
        {
            if (Enabled == value) return;
            entityBody.Enabled = value;
        }

        //------------------------------------------------------------------------------------
        public Vector3 WorldPosition { get { return  GameGlobals.WorldPosition(Position); } }

        //------------------------------------------------------------------------------------
        public override void Update()
        {
            Position = Body.Position;
            base.Update();            
        }
    }
}
