/*
 * An NPC that snaps to its cell when created. While alive it runs its behavior group each update,
 * before the base movement and orientation step. Dead and BeingEaten count as not alive, but
 * orientation still updates in those states.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Global;
using ChibiDracula.Logic.Stage.Behaviors;
using Quasar.Xml;

namespace ChibiDracula.Logic.Stage
{
	internal class NPCEntity : CharacterEntity
	{
		/// <summary>
		/// The default view cone is a third of a full turn, which is 120 degrees.
		/// </summary>
		private const float DEF_FOV = MathHelper.TwoPi / 3;

		//Variables
		protected BehaviorGroup ruleSet;
		public BehaviorGroup RuleSet { get { return ruleSet; } }

		private float fov = DEF_FOV;
		public float FOV
		{
			get { return fov; }
			protected set { fov = Math.Abs(value); }
		}

		public string Id { get; protected set; }

		private NPCState state;
		public NPCState State
		{
			get { return state; }
			internal set 
			{
				// The event fires only on a real change. The constructor writes the field
				// directly, so starting as Idle raises nothing.
				bool invoke = state != value;
				state = value;

				if (invoke)
					InvokeStateChange();
			}
		}

		private int visualRadius;
		public int VisualRadius
		{
			get { return visualRadius; }
			protected set { visualRadius = Math.Max(1, value); }
		}

		protected bool isSleeping;
		public bool IsSleeping
		{
			get { return isSleeping; }
		}

		public override bool IsAlive
		{
			get { return state != NPCState.Dead && state != NPCState.BeingEaten; }
		}

		//Constructor
		public NPCEntity(Stage stage, Vector2 startPosition, float radius)
			: base(stage, startPosition, radius)
		{
			Id = "Male";
			VisualRadius = GameGlobals.GuardVisualAwareRadius;
			// The start position goes through cell lookup and back, so the NPC starts at its
			// cell's world position rather than at the raw point.
			SetPosition(stage.CellToWorldPos(stage.WorldPosToCell(startPosition)));

			ruleSet = new BehaviorGroup();

			state = NPCState.Idle;
		}

		//Methods
		//Update
		public override void Update()
		{
			if (IsAlive) ruleSet.Update();
			base.Update();
		}

		public T GetBehavior<T>()
			where T : Behavior
		{
			return ruleSet.GetBehavior<T>();
		}

		public void AddBehavior(Behavior b)
		{
			ruleSet.AddBehavior(b);
		}
	}
}
