/*
 * Scales an element with a wobble that fades out. After Start, each DoUpdate offsets the base
 * scale by the sine and cosine of the running clock and blends back toward the base as the length
 * runs out, then holds the base scale.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;

namespace ChibiDracula.Behaviors;

internal class WobbleBehavior : Behavior
{
    		private Vector3 variation;

		private Vector3 baseScale;

		private float speed;

		private float length;

		/// <summary>
		/// Timer value when the wobble began. It stays 0 until Start is called, so elapsed time
		/// counts from the timer's zero and an unstarted wobble usually just holds the base scale.
		/// </summary>
		private long startWobble;

		public Vector3 BaseScale
		{
			get
			{
				return baseScale;
			}
			set
			{
				baseScale = value;
			}
		}

		public WobbleBehavior(Vector3 baseScale, Vector3 variation, float speed, float length)
		{
			this.baseScale = baseScale;
			this.variation = variation;
			this.speed = speed;
			this.length = length;
			startWobble = 0L;
		}

		public WobbleBehavior(float length)
			: this(Vector3.One, new Vector3(0.2f), 20f, length)
		{
		}

		public WobbleBehavior()
			: this(Vector3.One, new Vector3(0.2f), 20f, 1.5f)
		{
		}

		public void Start()
		{
			startWobble = Timer.DefaultTimer.CurrentTotalTime;
		}

		public override void DoUpdate(Element element)
		{
			float elapsedSeconds = Timer.DefaultTimer.TimeSince(startWobble) * 0.001f;
			if (elapsedSeconds >= length)
			{
				element.Transform.Scale = baseScale;
				return;
			}
			// With the defaults (length 1.5, variation 0.2), at 0.75 seconds perc is 0.5, so the
			// offset is halved to at most 0.1. X and Z follow sine while Y follows cosine, so they
			// peak out of phase.
			float perc = GameMath.Saturate(elapsedSeconds / length);
			float x = (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * speed);
			float y = (float)Math.Cos(Timer.DefaultTimer.TotalTimeSeconds * speed);
			element.Transform.Scale = Vector3.Lerp(new Vector3(baseScale.X + x * variation.X, baseScale.Y + y * variation.Y, baseScale.Z + x * variation.Z), baseScale, perc);
		}
}
