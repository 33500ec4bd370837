/*
 * Shows lifetime earnings, the medals earned and a progress meter toward the unlock thresholds on
 * a fixed background, closing on cancel. The constructor takes the total and the eight medal flags
 * from MyScores once, so the display stays the same while the screen is open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

using Util;

namespace FiskalClif.ScoreMgmt
{
  class AwardScreen : GameScreen
  {
    Texture2D Background;
    Texture2D MeterTex;
    readonly float TotalScore;

    Color MeterColor = Color.Red;
    Vector2 ScreenLocation = new Vector2(140, 70);
    Vector2 MeterLoc = new Vector2(128, 128);
    float MeterHt = 384;
    float MeterWidth = 16;

    bool[] earnedMedals = new bool[8];
    /// <summary>
    /// Offsets from ScreenLocation, one for each medal index in earnedMedals and
    /// TitleScreen.Medals.
    /// </summary>
    readonly Vector2[] MedalLocs = { new Vector2(718, 69), 
                                     new Vector2(606, 256), 
                                     new Vector2(734, 256), 
                                     new Vector2(862, 256), 
                                     new Vector2(486, 398), 
                                     new Vector2(614, 398), 
                                     new Vector2(742, 398), 
                                     new Vector2(870, 398)};
    public AwardScreen()
    {
      TotalScore = MyScores.Inst.GetTotalEarned(null);
      for (int i = 0; i < earnedMedals.Length; i++)
        earnedMedals[i] = MyScores.Inst.HasMedal(i);
    }

    public override void LoadContent()
    {
      Background = Owner.Game.Content.Load<Texture2D>("awardscreen");
      MeterTex = Owner.Game.Content.Load<Texture2D>("award-meter");

      base.LoadContent();
    }

    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex;

      if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
      {
        ExitScreen();
      }

      base.HandleInput(input);
    }

    public override void Draw(GameTime gameTime)
    {
      Owner.SpriteBatch.Begin();
      Owner.SpriteBatch.Draw(Background, ScreenLocation, Color.White * TransitionAlpha);

      Owner.SpriteBatch.DrawString(Owner.Font, "Lifetime Earnings: $" + TotalScore.ToString("N0"),
        new Vector2(380, 570), Color.Black);

      DrawMeter();

      drawMedals();
      Owner.SpriteBatch.End();
      base.Draw(gameTime);
    }

    private void DrawMeter()
    {
      // The meter is built bottom-up in segments a sixth of MeterHt tall (64 px), one per unlock
      // level, each starting where the previous one ended.
      Vector2 btm = ScreenLocation + MeterLoc + new Vector2(MeterWidth / 2, MeterHt);
      Vector2 top = btm - Vector2.UnitY * MeterHt / 6;

      for (int i = 0; i < MyScores.UnlockLevels.Length; i++, btm = top)
      {
        top = btm - Vector2.UnitY * MeterHt / 6;

        // The first level not yet reached gets only the earned fraction of a segment; with levels
        // of, say, 1000 and 5000 and a total of 3000, the first segment is full, the second is
        // half height (32 px), and the loop then stops.
        if (TotalScore < MyScores.UnlockLevels[i])
          top += Vector2.UnitY * (1 - getPctUnlocked(i)) * MeterHt / 6;

        Owner.SpriteBatch.DrawLine(btm, top, MeterWidth, Gameplay.GameplayScreen.SpeedClasses[i + 1]);
        
        if (TotalScore < MyScores.UnlockLevels[i])
          break;
      }

      // The frame texture is drawn after the segments so it lies over them.
      Owner.SpriteBatch.Draw(MeterTex, ScreenLocation + MeterLoc, Color.White);
    }

    private void drawMedals()
    {
      for (int i = 0; i < earnedMedals.Length; i++)
        if (earnedMedals[i])
          Owner.SpriteBatch.Draw(TitleScreen.Medals[i], ScreenLocation + MedalLocs[i], Color.White);
    }

    private float getPctUnlocked(int i)
    {
      // Progress is measured from the previous threshold, or from 0 for the first level.
      float minLevel = i > 0 ? MyScores.UnlockLevels[i - 1] : 0;
      return (TotalScore - minLevel) / (MyScores.UnlockLevels[i] - minLevel);
    }

  }
}
