namespace FiskalClif.Gameplay
{
	/// <summary>
	/// An item's effect on the car for a while. It acts through the car's public fields and undoes
	/// its change when it ends; Update says false once it is over.
	/// </summary>
	abstract class ItemEffect
	{
		public readonly int Id;
		protected readonly Car Car;
		private readonly float Duration;
		private float timeLeft;

		protected ItemEffect(Car car, int id, float duration)
		{
			Car = car;
			Id = id;
			Duration = timeLeft = duration;
		}

		/// <summary>
		/// What is left of the effect, from 1 down to 0.
		/// </summary>
		public float CompletionRatio { get { return timeLeft / Duration; } }

		public bool Update(float seconds)
		{
			if ((timeLeft -= seconds) > 0)
			{
				act(seconds);
				return true;
			}
			timeLeft = 0;
			end();
			return false;
		}

		protected virtual void act(float seconds) { }

		protected virtual void end() { }
	}

	/// <summary>
	/// Money counts at a higher speed class.
	/// </summary>
	class InflationEffect : ItemEffect
	{
		const float Bonus = 1f;

		public InflationEffect(Car car) : base(car, 3, 10) { car.SpeedBonus += Bonus; }

		protected override void end() { Car.SpeedBonus -= Bonus; }
	}

	/// <summary>
	/// Steering moves to the other axis.
	/// </summary>
	class RedTapeEffect : ItemEffect
	{
		public RedTapeEffect(Car car) : base(car, 6, 6) { car.ReverseWheels = true; }

		protected override void end() { Car.ReverseWheels = Car.Effects.Exists(e => e != this && e is RedTapeEffect); }
	}

	/// <summary>
	/// Flags on both sides of the car widen its reach for cash.
	/// </summary>
	class FlagEffect : ItemEffect
	{
		const float Width = 0.11f;

		public FlagEffect(Car car) : base(car, 7, 10) { car.ExtraWidth += Width; }

		protected override void end() { Car.ExtraWidth -= Width; }
	}

	/// <summary>
	/// The car slides to one side.
	/// </summary>
	class OilSpillEffect : ItemEffect
	{
		private readonly float Slide = Util.Utils.Random.Next(2) == 0 ? -0.02f : 0.02f;

		public OilSpillEffect(Car car) : base(car, 8, 3) { }

		protected override void act(float seconds) { Car.Momentum += Slide * seconds; }
	}

	/// <summary>
	/// The law holds the car's speed down.
	/// </summary>
	class LawEffect : ItemEffect
	{
		public LawEffect(Car car) : base(car, 9, 5) { }

		protected override void act(float seconds) { Car.Speed = System.Math.Min(Car.Speed, Car.MinSpeed + 0.1f); }
	}
}
