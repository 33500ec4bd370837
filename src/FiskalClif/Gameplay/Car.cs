/*
 * Simulates one car. Steering moves it sideways with drifting momentum, and a boost meter drains
 * while boosting and refills over time. Forward speed never drops below MinSpeed and advances
 * YPos. UpdatePhysics runs these steps once per frame, and UpdateEffects drops each effect whose
 * Update returns false.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Util;
using System;

namespace FiskalClif.Gameplay {
	class Car {
		private const float BoostRecharge = 0.21f;
		private const float BoostDischarge = 0.84f;
		internal static readonly Vector2 CarSize = new Vector2 (0.1f, 0.1f);

		public readonly float MinSpeed;
		private float LowDrift = 0.85f;
		private float HighDrift = 1.0f;
		private float SpeedClassCurve = 1.1f;

		public float XPos = 0.0f;
		public float YPos = 0.0f;
		public float Momentum = 0.0f;

		public float Speed = 0.0f;
		public float Boost = 1.0f;
		public float BoostMax = 1.0f;
		private bool boostCharging;

		public List<ItemEffect> Effects = new List<ItemEffect> ();
		public float SpeedBonus = 0.0f;
		public bool ReverseWheels = false;
		public float ExtraWidth = 0.0f;

		private const float SpeedBoostCoeff = 0.11f;

		public Car (float minSpeed, float boostMax) {
			MinSpeed = minSpeed;
			XPos = 0.5f;
			BoostMax = boostMax;
		}

		public bool BoostCharging {
			get { return this.boostCharging; }
			set { this.boostCharging = value; }
		}

		/// <summary>
		/// The hit box sits at a fixed height of 0.2, spanning 0.15 to 0.25 in Y, so only XPos
		/// moves it.
		/// </summary>
		public Vector2 HitBoxTopLeft { get { return new Vector2 (this.XPos - Car.CarSize.X / 2, 0.2f + Car.CarSize.Y / 2); } }
		public Vector2 HitBoxBotRight { get { return new Vector2 (this.XPos + Car.CarSize.X / 2, 0.2f - Car.CarSize.Y / 2); } }

		public byte SpeedClass {
			get {
				return (byte)(10*Utils.EasySigmoid (SpeedBonus + Speed, MinSpeed, SpeedClassCurve));
			}
		}

		public void UpdateEffects (float secs) {
			for (int i = 0; i < Effects.Count; ++i) {
				// Stepping i back after removal keeps the element that slid into slot i from being
				// skipped.
				if (!Effects [i].Update (secs))
					Effects.RemoveAt (i--);
			}
		}

		public void UpdatePhysics (float secsElapsed, Vector2 wheel, float boost) {
			float wheelForce = wheel.Y;
			if (ReverseWheels) wheelForce = wheel.X;
			//momentum
			float dx = Momentum + secsElapsed*(Math.Sign(wheelForce)*(wheelForce*wheelForce)*0.3f*0.5f*0.7f);
			Momentum = dx*MathHelper.Lerp (LowDrift, HighDrift, 0.5f*(1.0f + Utils.EasySigmoid (Speed, 0.6f, 0.2f)));
			XPos += dx;

			// While recharging, requests are ignored; a request larger than the meter empties it
			// and starts recharging, which ends only at BoostMax.
			if (!BoostCharging) {
				boost *= BoostDischarge*secsElapsed;
			} else {
				boost = 0.0f;
			}
			if (Boost < boost) {
				Boost = boost = 0.0f;
				BoostCharging = true;
			} else {
				Boost -= boost;
				Boost += secsElapsed*BoostRecharge;
				if (Boost >= BoostMax) {
					Boost = BoostMax;
					BoostCharging = false;
				}
			}
			Speed = Math.Max (Speed + boost * SpeedBoostCoeff, MinSpeed);
			//move
			YPos += Speed*secsElapsed;
		}
	}
}
