/*
 * Pops up a text message on a dimmed backdrop, sized to the text and centered, and closes on a
 * select or a cancel press from the controlling player.
 */
using Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
  class MessageBoxScreen : GameScreen
  {
    const float MaxWidth = 900;
    readonly string OriginalString;
    string ModMessage;
    SpriteFont Font;
    Rectangle OuterRect;
    Vector2 MessageLoc;

    public MessageBoxScreen(string message)
    {
      ModMessage = OriginalString = message;

      IsPopup = true;

      TransitionOnTime = TransitionOffTime = Utils.HalfSecond;
    }

    public override void LoadContent()
    {
      background = Owner.Game.Content.Load<Texture2D>("msgboxbg");

      Font = Owner.Game.Content.Load<SpriteFont>("mainfont2");

      // ModMessage is passed by ref, so the measuring call may replace it; the drawn text is
      // whatever it leaves there, fitted to MaxWidth.
      Vector2 size = FiskalClif.TextBox.MeasureTextBox(Font, ref ModMessage, MaxWidth, 0);

      // Centers the text; on a 1280x720 viewport a 900x200 block starts at (190, 260), and Inflate
      // then pads it to (160, 244, 960, 232).
      OuterRect = new Rectangle((int)((Owner.GraphicsDevice.Viewport.Width - size.X) / 2),
                           (int)((Owner.GraphicsDevice.Viewport.Height - size.Y) / 2),
                           (int)size.X, (int)size.Y);
      // Taken before Inflate so the text keeps the unpadded corner.
      MessageLoc = new Vector2(OuterRect.X, OuterRect.Y);
      OuterRect.Inflate(30, 16);

      base.LoadContent();
    }


    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex;

      if (input.IsMenuSelect(ControllingPlayer, out playerIndex) ||
          input.IsMenuCancel(ControllingPlayer, out playerIndex))
      {
        ExitScreen();
      }

      base.HandleInput(input);
    }

    Texture2D background;
    public override void Draw(GameTime gameTime)
    {
      Owner.SpriteBatch.Begin();

      Utils.FillViewport(Owner.SpriteBatch, Color.Black * (0.4f * TransitionAlpha));

      Owner.SpriteBatch.Draw(background, OuterRect, Color.White * TransitionAlpha);
      // The squared alpha makes the text show up later in the fade than the box.
      Owner.SpriteBatch.DrawString(Font, ModMessage, MessageLoc,
        Color.Black *(TransitionAlpha * TransitionAlpha));

      Owner.SpriteBatch.End();

      base.Draw(gameTime);
    }
  }
}
