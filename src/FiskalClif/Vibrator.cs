/*
 * Drives timed gamepad vibration for four players. Pulse only records the settings and marks the
 * player as queued. The VibeComp component that Init adds to the game calls update every frame,
 * and update starts queued pulses, stamps their start time, and stops each pulse once its duration
 * has passed. Init must therefore run before any call to Pulse, and vibration starts on the next
 * game update, not at the moment Pulse is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FiskalClif {
  /// <summary>
  /// Vibrator Class - Simplifies working with the xbox gamepad vibration function.
  /// </summary>
  /// <remarks>
  /// You must call Vibrator.Init from your game constructor in order to use this class.
  /// </remarks>
  public static class Vibrator {
    /// <summary>
    /// Map player index (array index) to last pulse start time (game time)
    /// Value will be TimeSpan.MinValue if a pulse is queued; 
    /// TimeSpan.Zero if no pulse is running; or game time the pulse started
    /// </summary>
    private static TimeSpan[] pulses = new TimeSpan[4];

    /// <summary> Map player index (array index) to his current pulse settings (duration/left/right) </summary>
    private static PulseData[] pulseSettings = new PulseData[4];

    /// <summary> Vibrator comp (has update method; inserted in Game.Components in Init) </summary>
    private static VibeComp VC = null;

    /// <summary>
    /// Initializes the Vibrator class.
    /// </summary>
    /// <param name="game">The Game</param>
    /// <remarks>
    /// This inserts a GameComponent inside the game component list. 
    /// (You may remove this manually but if you do, you'll have wiser things to think about)
    /// </remarks>
    public static void Init(Game game) {
      // Returns early if a VibeComp is already registered, so calling Init more than once adds
      // only one component.
      foreach (IGameComponent igc in game.Components)
        if (igc.GetType() == typeof(VibeComp)) return;
      game.Components.Add(VC = new VibeComp(game));
    }

    /// <summary>
    /// Pulse the specified player's controller
    /// </summary>
    /// <param name="playerIndex">Target player</param>
    /// <remarks>Uses Vibrator.DefaultPulseTime, Vibrator.DefaultPowerLeft, Vibrator.DefaultPowerRight</remarks>
    public static void Pulse(PlayerIndex playerIndex) {
      // The shorter overloads only supply defaults and pass them to the four-argument Pulse.
      Pulse(playerIndex, DefaultPulseTime, DefaultPowerLeft, DefaultPowerRight);
    }

    /// <summary>
    /// Pulse the specified player's controller
    /// </summary>
    /// <param name="playerIndex">The target player</param>
    /// <param name="duration">How long to vibrate for</param>
    /// <remarks>Uses Vibrator.DefaultPowerLeft and Vibrator.DefaultPowerRight</remarks>
    public static void Pulse(PlayerIndex playerIndex, TimeSpan duration) {
      Pulse(playerIndex, duration, DefaultPowerLeft, DefaultPowerRight);
    }

    /// <summary>
    /// Pulse the specified player's controller
    /// </summary>
    /// <param name="playerIndex">The target player</param>
    /// <param name="leftPower">The power for the left trigger spin</param>
    /// <param name="rightPower">the power for the right trigger spin</param>
    /// <remarks>Uses Vibrator.DefaultPulseTime</remarks>
    public static void Pulse(PlayerIndex playerIndex, float leftPower, float rightPower) {
      Pulse(playerIndex, DefaultPulseTime, leftPower, rightPower);
    }

    /// <summary>
    /// Pulse the specified player's controller
    /// </summary>
    /// <param name="playerIndex">The target player</param>
    /// <param name="duration">How long to vibrate for</param>
    /// <param name="leftPower">The power for the left trigger spin</param>
    /// <param name="rightPower">the power for the right trigger spin</param>
    public static void Pulse(PlayerIndex playerIndex, TimeSpan duration, float leftPower, float rightPower) {
      if (VC == null) throw new InvalidOperationException("Cannot use Vibration because Vibrator.Init wasn't called!");
      if (duration <= TimeSpan.Zero) throw new ArgumentException("duration must be greater than TimeSpan.Zero");
      // A pulse needs at least one motor above zero. For example, left -1 with right 0.5 is
      // accepted and the left power is then clamped to 0.
      if (leftPower <= 0 && rightPower <= 0) throw new ArgumentException("must set either left or right power > 0");
      int ix = (int)playerIndex;
      // Marks the pulse as queued. A call during a running pulse restarts it with the new settings
      // on the next update.
      pulses[ix] = TimeSpan.MinValue;
      // Powers are clamped to the range 0 to 1, so 1.5 becomes 1.
      pulseSettings[ix] = new PulseData(duration, MathHelper.Clamp(leftPower, 0, 1), MathHelper.Clamp(rightPower, 0, 1));
    }

    /// <summary>
    /// Cancels the pulse (if any) for the specified player
    /// </summary>
    /// <param name="playerIndex">The player</param>
    public static void CancelPulse(PlayerIndex playerIndex) {
      // Stops the motors at once and returns the slot to its idle state.
      GamePad.SetVibration(playerIndex, 0, 0);
      pulses[((int)playerIndex)] = TimeSpan.Zero;
    }

    /// <summary>
    /// Default double-pulse duration
    /// (Two pulses in this amount of time.)
    /// </summary>
    public static TimeSpan DefaultPulseTime = TimeSpan.FromMilliseconds(270);

    /// <summary>
    /// Default power (0-1) to apply to triggers by default.
    /// </summary>
    public static float DefaultPowerLeft = 0.42f;

    /// <summary>
    /// Default power (0-1) to apply to triggers by default.
    /// </summary>
    public static float DefaultPowerRight = 0.35f;

    /// <summary> Game Component update calls these methods </summary>
    private static void update(GameTime gt) {
      for (int i = 0; i < pulses.Length; ++i) {
        // A queued pulse starts its motors here, and its start time is taken from the game clock.
        if (pulses[i] == TimeSpan.MinValue) {
          //new pulse
          GamePad.SetVibration((PlayerIndex)i, pulseSettings[i].Left, pulseSettings[i].Right);
          // A start at game time zero is stamped a tick later, since zero marks an idle slot.
          pulses[i] = gt.TotalGameTime == TimeSpan.Zero ? TimeSpan.FromTicks(1) : gt.TotalGameTime;
        } else if (pulses[i] == TimeSpan.Zero) {
          //no current pulse
        } else {
          //pulsing! test if elapsed
          if (gt.TotalGameTime - pulses[i] >= pulseSettings[i].Duration)
            CancelPulse((PlayerIndex)i);
        }
      }
    }

    /// <summary>
    /// Exists only so that the game's component loop calls the static update each frame.
    /// </summary>
    private class VibeComp : GameComponent {
      public VibeComp(Game g) : base(g) { }

      public override void Update(GameTime gameTime) {
        update(gameTime);
        base.Update(gameTime);
      }
    }

    /// <summary>
    /// Holds the duration and the clamped motor powers of a player's most recent Pulse call.
    /// </summary>
    private struct PulseData {
      public readonly TimeSpan Duration;
      public readonly float Left;
      public readonly float Right;

      public PulseData(TimeSpan dur, float left, float right) {
        Duration = dur;
        Left = left;
        Right = right;
      }
    }
  }
}
