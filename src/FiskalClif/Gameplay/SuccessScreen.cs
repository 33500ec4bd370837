/*
 * Shows the end-of-run result as a popup over the game: falling bills and coins, a darkened
 * overlay, a banner texture and the run's dollar score, with a prompt to continue. LoadContent
 * scatters the items above the screen and centers the text. Update drops the items and recycles
 * them, and Draw slides the text in by the transition offset. The first HandleInput call records
 * the run in MyScores and may push a trial or unlock message box; only later select presses close
 * the screen and queue pending unlock and medal notices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

using Util;
using FiskalClif.ScoreMgmt;
namespace FiskalClif.Gameplay
{
  class SuccessScreen : GameScreen
  {
    readonly int RunIndex;
    readonly int Score;
    readonly bool Success;

    SpriteFont BigFont;
    Vector2 ScoreLoc;
    Vector2 MessageLoc;
    Texture2D succTex;

    /// <summary>
    /// Pixel positions for 30 bills and 50 coins, each sent back above the top edge once it falls
    /// past Y 750.
    /// </summary>
    Vector2[] Dollars = new Vector2[30];
    Vector2[] Coins = new Vector2[50];


    static readonly string Message = "Press A to go earn more!";

    public SuccessScreen(int runIndex, int score)
    {
      RunIndex = runIndex;
      Score = score;
      Success = true;
      // A long 1.6 s fade-in against a near-instant 60 ms exit.
      TransitionOnTime =  TimeSpan.FromMilliseconds(1600); 
      TransitionOffTime = TimeSpan.FromMilliseconds(60);
      IsPopup = true;
    }

    public override void LoadContent()
    {
  
      for (int i = 0; i < Dollars.Length; i++)
        Dollars[i] = getItemLocation();

      for (int i = 0; i < Coins.Length; i++)
        Coins[i] = getItemLocation();

      BigFont = Owner.Game.Content.Load<SpriteFont>("mainfont4");
      succTex = Owner.Game.Content.Load<Texture2D>("fiskal-success");

      // Centers the formatted score and lifts it 50 px; N0 adds group separators and drops
      // decimals, so 1234567 is measured as "$1,234,567" where commas group digits.
      ScoreLoc = Utils.GetCenter(Owner.GraphicsDevice.Viewport)
        - BigFont.MeasureString(@"$" + Score.ToString("N0")) / 2 - Vector2.UnitY * 50;

      MessageLoc = Utils.GetCenter(Owner.GraphicsDevice.Viewport)
        - Owner.Font.MeasureString(Message) / 2 + Vector2.UnitY * 50;

      base.LoadContent();
    }

    static readonly string BeatEasyMessage = "Congratulations, Fiskal! You survived a perilous ride and earned some cash "
      + "in the process.  However we need more money - so we've unlocked an even more treacherous Hard Run!  Good Luck!";

    static readonly string BeatHardMessage = "You're our salvation, Fiskal Clif!  After this stunt we're almost out of bankruptcy, "
      + "but that doesn't mean your work is done.  This win unlocks Weekly and Daily score lists, and you can bring the U.S.A. prestige "
      + "(and valuable Medals) by getting in the Top 10 on them!";

    static readonly string TrialMessage = "You survived this Easy Run - but do you have what it takes to dominate the Hard Track, "
      + "and save the U.S. of A.? Upgrade to the Full Game and find out - press X at any time (like now!)";

    /// <summary>
    /// True until the first HandleInput call, which saves the score once per screen.
    /// </summary>
    bool scoreSave = true;
    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex;


      // Tested before scoreSave is cleared below, so a select press on the very first input frame
      // is ignored and cannot skip the save or its message boxes.
      if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && !scoreSave)
      {
        ExitScreen();
        TitleScreen.AddNotificationMessages(Owner);
      }
      
      if (scoreSave)
      {
        scoreSave = false;
        // Reads the Easy (RunIndex 0) or Hard flag before the save, so a change from false to true
        // after AddEndGameData marks a first clear of that run.
        bool wasBeater = RunIndex == 0 ? MyScores.BeatEasy : MyScores.BeatHard;
        MyScores.Inst.AddEndGameData((PlayerIndex)ControllingPlayer, RunIndex, Score, Success);

        if (Guide.IsTrialMode)
        {
          Owner.AddScreen(new  MessageBoxScreen(TrialMessage), ControllingPlayer);
        }
        else
        {
          if (!wasBeater && (RunIndex == 0 ? MyScores.BeatEasy : MyScores.BeatHard))
          {
            if (RunIndex == 0)
              Owner.AddScreen(new MessageBoxScreen(BeatEasyMessage), ControllingPlayer);
            else
              Owner.AddScreen(new MessageBoxScreen(BeatHardMessage), ControllingPlayer);
          }
        }
      }
      
      base.HandleInput(input);
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
      for (int i = 0; i < Dollars.Length; i++)
      {
        // 0.42 px per millisecond is 420 px per second; at a 16.7 ms frame each item drops about 7
        // px.
        Dollars[i] += Vector2.UnitY * .42f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        if (Dollars[i].Y > 750)
          Dollars[i] = getItemLocation();
      }
      for (int i = 0; i < Coins.Length; i++)
      {
        Coins[i] += Vector2.UnitY * .42f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        if (Coins[i].Y > 750)
          Coins[i] = getItemLocation();
      }

      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    public override void Draw(GameTime gameTime)
    {
      Vector2 myScore = ScoreLoc;
      Vector2 myMsg = MessageLoc;
      myScore.Y += 600 * TransitionPosition;
      myMsg.X += 600 * TransitionPosition;
      Owner.SpriteBatch.Begin();

      // Scales pixel positions to viewport fractions; on a 1280x720 viewport an item at (640, 360)
      // becomes 0.5 down and 0.5 across.
      Vector2 pctMove = new Vector2(1f / Owner.GraphicsDevice.Viewport.Width,
        1f / Owner.GraphicsDevice.Viewport.Height);
      for (int i = 0; i < Dollars.Length; i++)
        Track.DrawMoney(Owner.SpriteBatch, false, new Vector2(Dollars[i].Y * pctMove.Y, Dollars[i].X * pctMove.X)); // DrawMoney takes (down, across)

      for (int i = 0; i < Coins.Length; i++)
        Track.DrawMoney(Owner.SpriteBatch, true, new Vector2(Coins[i].Y * pctMove.Y, Coins[i].X * pctMove.X));

      // Squaring TransitionAlpha keeps the overlay light early in the fade-in and caps it at 65%
      // black.
      Utils.FillViewport(Owner.SpriteBatch, Color.Black * (TransitionAlpha * TransitionAlpha * .65f));

      Owner.SpriteBatch.Draw(succTex, Vector2.Zero + Vector2.UnitY * 50,
        Color.White * TransitionAlpha);

      // Black shifted down-right and white shifted up-left, with yellow on top, give the score a
      // two-tone edge 3 px wide.
      Owner.SpriteBatch.DrawString(BigFont, @"$" + Score.ToString("N0"), myScore + Vector2.One * 3,
        Color.Black);
      Owner.SpriteBatch.DrawString(BigFont, @"$" + Score.ToString("N0"), myScore - Vector2.One * 3,
        Color.White);
      Owner.SpriteBatch.DrawString(BigFont, @"$" + Score.ToString("N0"), myScore,
        Color.Yellow);

      Owner.SpriteBatch.DrawString(Owner.Font, Message, myMsg + Vector2.One,
         Color.Black);
      Owner.SpriteBatch.DrawString(Owner.Font, Message, myMsg,
         Color.White);

      Owner.SpriteBatch.End();
      

      base.Draw(gameTime);
    }

    private Vector2 getItemLocation()
    {
      // X spans the full width; Y starts at least 30 px above the top and up to a further screen
      // height higher, so items enter at staggered times.
      return new Vector2(
        Owner.GraphicsDevice.Viewport.Width * Utils.RandomFloat(),
        -(30 + Owner.GraphicsDevice.Viewport.Height * Utils.RandomFloat()));
    }
  }
}
