/*
 * Pops up over the race when the car goes off the edge. On loading it records the run's end data
 * with the score board. Each frame it draws a dimmed overlay with a title, the money, the time
 * left and a prompt, all sliding into place with the transition. On a menu select it closes and
 * has TitleScreen post its notification messages to the same owner.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

using Util;
using FiskalClif.ScoreMgmt;
namespace FiskalClif.Gameplay
{
  /// <summary>
  /// Shown when the car leaves the road without a 1-up: records the lost run once, shows the money
  /// and the time that was left, and on select closes and announces new unlocks and medals.
  /// </summary>
  class DeathScreen : GameScreen
  {
    readonly int RunIndex;
    readonly int Score;
    readonly TimeSpan TimeRemaining;

    SpriteFont BigFont;

    static readonly string Title = "Over the Edge!";
    static readonly string Message = "Press A to get back on the road!";

    public DeathScreen(int runIndex, int money, TimeSpan timeRemaining)
    {
      RunIndex = runIndex;
      Score = money;
      TimeRemaining = timeRemaining;
      // A slow 800 ms entry against a 60 ms exit, so the screen eases in but vanishes almost at
      // once when dismissed.
      TransitionOnTime = TimeSpan.FromMilliseconds(800);
      TransitionOffTime = TimeSpan.FromMilliseconds(60);
      IsPopup = true;
    }

    public override void LoadContent()
    {
      BigFont = Owner.Game.Content.Load<SpriteFont>("mainfont4");
      // Runs once, when the screen's content loads, so the lost run is recorded a single time
      // however long the screen stays up.
      MyScores.Inst.AddEndGameData((PlayerIndex)ControllingPlayer, RunIndex, Score, false);

      base.LoadContent();
    }

    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex;

      if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
      {
        // The screen exits before the notifications are queued.
        ExitScreen();
        TitleScreen.AddNotificationMessages(Owner);
      }

      base.HandleInput(input);
    }

    public override void Draw(GameTime gameTime)
    {
      // The whole block is pushed down by 600 pixels times TransitionPosition, so at position 1 it
      // sits 600 pixels below centre and at 0 it rests on the viewport centre.
      Vector2 center = Utils.GetCenter(Owner.GraphicsDevice.Viewport) + Vector2.UnitY * 600 * TransitionPosition;
      string money = @"$" + Score.ToString("N0");
      // Seconds below ten get a leading zero: 1 minute 5 seconds reads "with 1:05 left to go".
      // Only Minutes and Seconds are used, so any whole hours are not shown.
      string time = "with " + TimeRemaining.Minutes + (TimeRemaining.Seconds < 10 ? ":0" : ":") + TimeRemaining.Seconds + " left to go";

      Owner.SpriteBatch.Begin();
      // Alpha is squared before the 0.65 factor, so the overlay darkens late in the fade: at
      // TransitionAlpha 0.5 the black is at 0.1625.
      Utils.FillViewport(Owner.SpriteBatch, Color.Black * (TransitionAlpha * TransitionAlpha * .65f));

      drawCentered(BigFont, Title, center - Vector2.UnitY * 150, Color.Red);
      drawCentered(BigFont, money, center - Vector2.UnitY * 50, Color.Yellow);
      drawCentered(Owner.Font, time, center + Vector2.UnitY * 20, Color.White);
      drawCentered(Owner.Font, Message, center + Vector2.UnitY * 100, Color.White);

      Owner.SpriteBatch.End();

      base.Draw(gameTime);
    }

    void drawCentered(SpriteFont font, string text, Vector2 center, Color color)
    {
      Vector2 loc = center - font.MeasureString(text) / 2;
      // A black copy offset 2 pixels right and down is drawn first and acts as a drop shadow under
      // the coloured text.
      Owner.SpriteBatch.DrawString(font, text, loc + Vector2.One * 2, Color.Black * TransitionAlpha);
      Owner.SpriteBatch.DrawString(font, text, loc, color * TransitionAlpha);
    }
  }
}
