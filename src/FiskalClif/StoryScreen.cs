/*
 * Plays the story scenes one after another before a level, then replaces itself with the gameplay
 * screen for that level. Pressing A on the gamepad or keyboard skips to the next part of the
 * scene, except in trial mode. In trial mode the press instead shows a message telling the player
 * that skipping needs the full game, and the message fades out. Update advances scenes and counts
 * the message time down, while Draw paints the current scene and the message.
 */
using System;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Util;
using FiskalClif.Gameplay;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace FiskalClif {
  class StoryScreen : GameScreen {
    private readonly Story Story;
    private readonly int LevelIx;
    private int sceneIndex = 0;

    private bool skipEnabled = true;
    
    private TimeSpan trialSkipMsg = TimeSpan.Zero;
    /// <summary>
    /// The message is centered at trialMsgLoc, which is horizontally at x = 640.
    /// </summary>
    private string TrialSkipStr = "You can only skip the story in the Full Game\nPress X and give yourself a Bailout!";
    private Vector2 trialMsgLoc = new Vector2(1280 / 2, 530);

    public StoryScreen(int levelIndex) {
      LevelIx = levelIndex;
      // Level 0 uses the normal story, and every other level index uses the hard story.
      Story = (levelIndex == 0 ? Game1.story : Game1.hardStory);
      // Resets the shared story so each playthrough starts at the first scene.
      Story.Reset();
      skipEnabled = !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
    }

    public override void HandleInput(InputState input) {
      PlayerIndex pi;
      if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out pi) || input.IsNewKeyPress(Keys.A, ControllingPlayer, out pi)) {
        // If trial mode ended after the screen was built, the first press only turns skipping on,
        // and the next press skips.
        if (skipEnabled) Story.Scenes[sceneIndex].SkipToNext();
        else if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode) skipEnabled = true;
        else trialSkipMsg = Util.Utils.TwoSeconds;
      }
      base.HandleInput(input);
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
      float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

      if (!IsExiting) {
        Story.Scenes[sceneIndex].Update(time);
        // Once the last scene finishes, sceneIndex equals the scene count. The IsExiting check
        // makes onFinished run only once.
        if (Story.Scenes[sceneIndex].IsFinished)
          if (++sceneIndex >= Story.Scenes.Count && !IsExiting)
            onFinished();
      }

      if (trialSkipMsg > TimeSpan.Zero)
        trialSkipMsg -= gameTime.ElapsedGameTime;

      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    private void onFinished() {
      // Expects a controlling player to be set, because Value is read directly.
      Owner.AddScreen(new GameplayScreen(LevelIx, ControllingPlayer.Value), ControllingPlayer);
      ExitScreen();
    }

    public override void Draw(GameTime gameTime) {
      // Once sceneIndex has moved past the last scene, Draw paints nothing.
      if (sceneIndex < Story.Scenes.Count) {
        Owner.SpriteBatch.Begin();

        Owner.SpriteBatch.Draw(Story.Scenes[sceneIndex].Background, new Rectangle(0, 0, Owner.GraphicsDevice.Viewport.Width, Owner.GraphicsDevice.Viewport.Height), Color.White);
        Story.Scenes[sceneIndex].Draw(Owner.SpriteBatch);

        if (trialSkipMsg > TimeSpan.Zero) {
          // The message stays fully opaque above half a second and then fades out. For example,
          // 300 ms left gives an opacity of 0.6.
          float opacity = trialSkipMsg > Utils.HalfSecond ? 1 : trialSkipMsg.Milliseconds / 500f;
          Vector2 size = TitleScreen.ItalicFont.MeasureString(TrialSkipStr);
          // The backing box pads the text by 4 px on every side.
          Rectangle box = new Rectangle((int)(trialMsgLoc.X - size.X / 2) - 4, (int)(trialMsgLoc.Y - size.Y / 2) - 4, (int)size.X + 8, (int)size.Y + 8);
          Owner.SpriteBatch.Draw(Utils.Pixel(Owner.GraphicsDevice), box, Color.White * (opacity * 0.8f));
          // A black shadow offset by one pixel, with its opacity squared so it fades faster than
          // the text.
          Owner.SpriteBatch.DrawString(TitleScreen.ItalicFont, TrialSkipStr, Vector2.One + trialMsgLoc - 0.5f * size, Color.Black * (opacity * opacity));
          Owner.SpriteBatch.DrawString(TitleScreen.ItalicFont, TrialSkipStr, trialMsgLoc - 0.5f * size, Color.Blue * opacity);
        }

        Owner.SpriteBatch.End();
      }
      base.Draw(gameTime);
    }
  }
}
