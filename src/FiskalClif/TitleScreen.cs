/*
 * Runs the game's front screen: a 3.7 s intro splash that fades in and out, then the title art
 * with a blinking start prompt, a subtitle picked at random for each instance and, in trial mode,
 * a flashing Full Game prompt. A start press begins score sync, pushes the main menu and queues
 * pending notices, and in trial mode an X press opens the marketplace. LoadContent also fills
 * static fonts, textures and sounds that other screens read, so those stay null until it has run.
 * Drawing is skipped while GPScreen is set, and Update clears GPScreen once that screen is
 * exiting.
 */
using System;
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

using Util;

namespace FiskalClif
{

  class TitleScreen : GameScreen
  {
    internal static Texture2D[] Medals = new Texture2D[8];

    Texture2D tScreen = null;

    internal static Texture2D FrameTex;
    internal static Vector2 FrameCenter;

    internal static SpriteFont BigFont;
    internal static SpriteFont ItalicFont;

    Texture2D introScreen = null;

    internal static Texture2D MenuBG;
    internal static Vector2 MenuBgLoc;

    internal static SoundEffect CoinEffect;
    internal static SoundEffect BillEffect;
    internal static Texture2D XBtn;

    /// <summary>
    /// Pitches picked at random for each play so repeated coin and bill sounds vary; all lie within
    /// the -1 to 1 range that SoundEffect.Play accepts, where 0 leaves the pitch unchanged.
    /// </summary>
    static readonly float[] Pitches =
      { -2f / 9, 0, 0, 5f / 27, 1f / 3, .5f };

    public TitleScreen()
    {
      TransitionOffTime = Utils.TenthSecond;
    }

    public override void LoadContent()
    {
      introScreen = Owner.Game.Content.Load<Texture2D>("the-unallied-bum");
      MenuEntry.SelectedColorDefault = Color.Lerp(Color.White, Color.Yellow, .4f);
      MenuEntry.DeselectedColorDefault = Color.Black * .5f;
      tScreen = Owner.Game.Content.Load<Texture2D>("title-screen");
      FrameTex = Owner.Game.Content.Load<Texture2D>("menu-frame");
      // Half the frame size, used to center the frame texture on a point.
      FrameCenter = new Vector2(FrameTex.Width, FrameTex.Height) / 2f;
      BigFont = Owner.Game.Content.Load<SpriteFont>("mainfont4");
      ItalicFont = Owner.Game.Content.Load<SpriteFont>("mainfont3i");

      MenuBG = Owner.Game.Content.Load<Texture2D>("menu-bg");
      // Offset that centers the menu background in the viewport; it is negative when the texture
      // is larger than the screen.
      MenuBgLoc = new Vector2(-MenuBG.Width + Owner.GraphicsDevice.Viewport.Width,
        -MenuBG.Height + Owner.GraphicsDevice.Viewport.Height) / 2f;
      CoinEffect = Owner.Game.Content.Load<SoundEffect>("sfx/coin-2");
      BillEffect = Owner.Game.Content.Load<SoundEffect>("sfx/paper-3");

      for (int i = 0; i < Medals.Length; i++)
        Medals[i] = Owner.Game.Content.Load<Texture2D>("medals/medal" + i);
      XBtn = Owner.Game.Content.Load<Texture2D>("button-x");

      base.LoadContent();
    }

    internal static void PlayCoinSound()
    {
      // Volume is scaled by the sound setting, and the pan stays centered.
      CoinEffect.Play(.24f * SoundSettingScreen.Volume, Utils.RandomSelection(Pitches), 0);
    }

    internal static void PlayBillSound()
    {
      BillEffect.Play(.42f * SoundSettingScreen.Volume, Utils.RandomSelection(Pitches), 0);
    }

    public override void Draw(GameTime gameTime)
    {
      if (GPScreen == null)
      {
        float screenWidth = Owner.SpriteBatch.GraphicsDevice.Viewport.Bounds.Width;
        float screenHeight = Owner.SpriteBatch.GraphicsDevice.Viewport.Bounds.Height;

        Owner.SpriteBatch.Begin();

        if (introTime > TimeSpan.Zero)
        {
          // Fades the splash in over the first half second: 0.25 s in, the alpha is 0.5, and it
          // reaches 1 at 0.5 s.
          float alpha = Math.Min(1, (float)(IntroCD - introTime).TotalSeconds * 2);
          // In the last second the splash fades out instead: with 625 ms left the alpha is
          // (625-250)/750 = 0.5, and it stays 0 for the final 250 ms.
          if (introTime.Seconds == 0)
            alpha = Math.Max(0, (introTime.Milliseconds - 250) / 750f);
          Utils.FillViewport(Owner.SpriteBatch, Color.Black);
          Owner.SpriteBatch.Draw(introScreen,
            new Rectangle(0, 0, (int)screenWidth, (int)screenHeight), Color.White * alpha);
        }
        else
        {
          Owner.SpriteBatch.Draw(tScreen,
            new Rectangle(0, 0, (int)screenWidth, (int)screenHeight), Color.White);

          // The prompt's alpha follows the distance from mid-second, so it is opaque at each whole
          // second and invisible at the half.
          if (IsActive)
            Owner.SpriteBatch.DrawString(Owner.Font, "Press\n             Start",
            new Vector2(screenWidth * .5f, screenHeight * .47f),
            Color.Black * (Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f));

          //Title screen subtitle message below logo.
          string s = Subtitles[SubtitleIndex];
          Owner.SpriteBatch.DrawString(ItalicFont, s, new Vector2(640, 280) - ItalicFont.MeasureString(s) * .5f,
            Color.Blue * .8f);

          if (Guide.IsTrialMode)
          {
            // Tints the Full Game prompt for the first 80 ms of each second as a brief flash.
            Color c = gameTime.TotalGameTime.Milliseconds < 80 ?
              Color.Lerp(Color.Blue, Color.White, .25f) : Color.White;
            Owner.SpriteBatch.Draw(XBtn, new Vector2(210, 470), null, c, 0, Vector2.Zero, .6f,
              SpriteEffects.None, 0);
            Owner.SpriteBatch.DrawString(BigFont, "Full", new Vector2(161, 371), Color.Black);
            Owner.SpriteBatch.DrawString(BigFont, "Full", new Vector2(160, 370), c);
            Owner.SpriteBatch.DrawString(BigFont, "Game", new Vector2(131, 531), Color.Black);
            Owner.SpriteBatch.DrawString(BigFont, "Game", new Vector2(130, 530), c);
          }
        }
        Owner.SpriteBatch.End();
      }
      base.Draw(gameTime);
    }

    internal static Gameplay.GameplayScreen GPScreen = null;

    static readonly TimeSpan IntroCD = TimeSpan.FromSeconds(3.7);
    TimeSpan introTime = IntroCD;

    InputState inputState;
    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex = default(PlayerIndex);

      // No start press counts until the intro is over; the || chain stops at the first test that
      // matches, so playerIndex holds that press's player.
      bool pressStart = introTime <= TimeSpan.Zero &&
        (input.IsNewButtonPress(Buttons.A, null, out playerIndex) ||
        input.IsNewButtonPress(Buttons.Start, null, out playerIndex) ||
        input.IsNewKeyPress(Keys.Enter, null, out playerIndex));

      if (pressStart)
      {
        MyScores.Inst.BeginScoreSync(playerIndex);
        Owner.AddScreen(new MainMenuScreen(), null);

        AddNotificationMessages(Owner);
      }

      // Kept for Update's marketplace check, which uses the input from the latest HandleInput call
      // and does nothing before the first call.
      inputState = input;
      base.HandleInput(input);
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
      if (introTime > TimeSpan.Zero)
        introTime -= gameTime.ElapsedGameTime;

      // The base update is skipped only while this screen is transitioning off and covered by
      // another screen.
      if (ScreenState != ScreenState.TransitionOff || !coveredByOtherScreen)
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

      if (GPScreen != null && GPScreen.IsExiting)
        GPScreen = null;

      #region marketplace
      PlayerIndex playerIndex = default(PlayerIndex);
      bool buyGame = introTime <= TimeSpan.Zero && Guide.IsTrialMode &&
        (inputState != null) &&
        (inputState.IsNewButtonPress(Buttons.X, null, out playerIndex) ||
        inputState.IsNewKeyPress(Keys.X, null, out playerIndex));
      if (buyGame)
      {
        try
        {
          Guide.ShowMarketplace(playerIndex);
        }
        catch //Could not find the Xbox to buy game
        {
          var scrns = Owner.GetScreens();
          // If the top screen is already a message box, a sound plays instead of another failure
          // box, so repeated X presses don't stack boxes.
          if (scrns[scrns.Length - 1] as MessageBoxScreen != null)
            PlayBillSound();
          else
            Owner.AddScreen(new MessageBoxScreen("This controller could not purchase Fiskal Clif. \n"
              + "Please Sign In and try again, you won't be sorry!"), playerIndex);
        }
      }
      #endregion
    }

    static readonly string[] Subtitles ={
                          "The Edge of Destruction",
                          "Cat on the Brink",
                          "",
                          "Plight of AmeriCar",
                          "Nothing Sequestered",
                          "Sponsored by U.S. of A.",
                          "Loss of Monetary Control",
                          "And the Financial Meltdown",
                          "The Narrow Aversion"
                        };

    readonly int SubtitleIndex = Utils.Random.Next(Subtitles.Length);

    public static void AddNotificationMessages(ScreenManager scrMgr)
    {
      // Each new unlock index picks a line of UnlockMessages and each new medal index a
      // MedalMessageBox; both lists are then cleared so a second call does not repeat the notices.
      foreach (int i in MyScores.NewUnlocks)
        scrMgr.AddScreen(new MessageBoxScreen(UnlockMessages[i]),
          null);

      foreach (int ix in MyScores.NewMedals)
        scrMgr.AddScreen(new MedalMessageBox(ix),
          null);

      MyScores.NewMedals.Clear();
      MyScores.NewUnlocks.Clear();
    }

    static readonly string[] UnlockMessages = 
    { 
                    "Well Done! You have unlocked an extra Tarp - you never know when that will come in handy!",
                          "Ready for the big time? You have unlocked Global Earnings High Scores - now you'll know who is the top dog... er... cat.",
                      "Fantastic! You just unlocked a longer Stimulus Meter, giving you an edge in all future runs!",
                      "Hold on to your seat, because you just got a booster that will make you start each race at a higher speed than before! Zoom zoom, baby!",
                            "Now that you've earned the United Salesmen of Automobiles this much money, they were able to build you a brand new AmeriTRUCK! It may only be a cosmetic change, but it was worth every penny of your money!"
	};

    static readonly string[] MedalMessages ={
                        "You saved the company! This medal proves that you're a Hero, so wear it proudly!",
                        "You made it into the Top 10 in last week's Global Scores (Easy).  You want a medal? Ok here.",
                        "You made it into the Top 10 in last week's Global Scores (Hard).  You want a medal? Ok there.",
                        "Well done, sir! You were in the Top 10 Total Earners for the previous week - that must have been a lot of work, so have medal.",
                        "This medal is given to those who complete 100 races successfully, so don't take it lightly!",
                        "You have earned over $100,000 on the Easy run, which also earns a shiny medal!",
                        "For scoring an impressive $250,000 on Hard, we hereby commend your 'mad skillz' with a medal!",
                        "You accumulated over ONE MILLION DOLLARS in a single day, so we had to give you a medal. Don't do that impression though, that movie is mad old by now."
                      };

    /// <summary>
    /// A message box that also shows the medal's texture centered at (640, 520), fading in and out
    /// with the box.
    /// </summary>
    private class MedalMessageBox : MessageBoxScreen
    {
      readonly int Medal;
      static Vector2 Location = new Vector2(640, 520);

      public MedalMessageBox(int medalIx)
        : base(MedalMessages[medalIx])
      {
        Medal = medalIx;
      }

      public override void Draw(GameTime gameTime)
      {
        // The base box is drawn first so the medal lies over it, and the medal then gets its own
        // sprite batch.
        base.Draw(gameTime);
        var texture = Medals[Medal];
        var origin = .5f * new Vector2(texture.Width, texture.Height);
        Owner.SpriteBatch.Begin();
        Owner.SpriteBatch.Draw(texture, Location - origin, Color.White * TransitionAlpha);
        Owner.SpriteBatch.End();
      }


    }

  }
}
