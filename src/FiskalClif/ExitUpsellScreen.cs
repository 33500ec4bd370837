/*
 * Shows a randomly chosen promo image with two pulsing button prompts and acts on the player's
 * choice. The constructor picks the image name. LoadContent loads that image and the two button
 * textures, and borrows the title screen's font. Draw paints the picture, the button icons and
 * their labels each frame. In HandleInput, the select button replaces this screen with the options
 * menu and an ad viewer, while the cancel button asks the score sync manager to stop and exits the
 * game from its callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using ScreenManagement;
using Util;
using FiskalClif.ScoreMgmt;

namespace FiskalClif
{
    internal class ExitUpsellScreen : GameScreen
    {
        /// <summary>
        /// Content name of the promo image, picked once per screen instance from ads.
        /// </summary>
        private readonly string UpsellSource;
        private Texture2D TexA;
        private Texture2D TexB;
        private Texture2D UpsellImg = null;
        /// <summary>
        /// Content names the constructor picks from; some names appear more than once in the list.
        /// </summary>
        private static string[] ads = new string[]
        {
            "drinkards-ad",
            "beerpong-ad",
            "ad-3d",
            "drinkards-ad",
            "beerpong-ad",
            "beerpong-ad",
        };

        static Color ShowColor = new Color(166, 166, 255);
        static Color ExitColor = new Color(186, 186, 245);
        static Vector2 ShowMorePos = new Vector2(220, 600);
        static Vector2 ExitPos = new Vector2(900, 600);
        /// <summary>
        /// Moves a label from its button's center to the right and upward, because the icons are
        /// drawn centered on their positions.
        /// </summary>
        static Vector2 TextOffset = new Vector2(52, -45);
        SpriteFont Font;

        public ExitUpsellScreen()
        {
            UpsellSource = Utils.RandomSelection(ads);
        }

        public override void LoadContent()
        {
            if (UpsellSource != null)
                UpsellImg = Owner.Game.Content.Load<Texture2D>(UpsellSource);
            TexA = Owner.Game.Content.Load<Texture2D>("button-a");
            TexB = Owner.Game.Content.Load<Texture2D>("button-b");
            Font = TitleScreen.BigFont;

            base.LoadContent();
        }

        bool isExitingGame = false;
        public override void HandleInput(InputState input)
        {
            PlayerIndex pi;
            if (input.IsMenuSelect(ControllingPlayer, out pi))
            {
                // This screen closes before the new screens are added. OptionsMenu(true) starts on
                // its "More Games!" entry, and the ad viewer is added after it for the player who
                // pressed select.
                ExitScreen();
                Owner.AddScreen(new OptionsMenu(true), null);
                Owner.AddScreen(new AdViewScreen(pi, Game1.AdComp), pi);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out pi))
            {
                // Exiting is left to the callback, so the game closes only when the sync manager's
                // stop invokes it.
                MyScores.Inst.SyncMgr.stop(() => Owner.Game.Exit(), true);
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            Owner.SpriteBatch.Begin();
            if (UpsellImg != null)
                Owner.SpriteBatch.Draw(UpsellImg, Vector2.Zero, Color.White * TransitionAlpha);
            // The blend factor ramps from 0 to 0.999 during even seconds and from 1 down to 0.001
            // during odd ones, giving a two-second pulse between black and the button color. For
            // example, at 3.25 s the factor is (1000 - 250) / 1000 = 0.75.
            Color showColor = Color.Lerp(Color.Black, ShowColor,
                (gameTime.TotalGameTime.Seconds % 2 == 0 ? gameTime.TotalGameTime.Milliseconds : 1000 - gameTime.TotalGameTime.Milliseconds) / 1000.0f);
            Color exitColor = Color.Lerp(Color.Black, ExitColor,
                (gameTime.TotalGameTime.Seconds % 2 == 0 ? gameTime.TotalGameTime.Milliseconds : 1000 - gameTime.TotalGameTime.Milliseconds) / 1000.0f);
            // Both icons use TexA's center as origin and a 0.64 scale, so each is centered on
            // ShowMorePos or ExitPos.
            Vector2 origin = new Vector2(TexA.Width, TexA.Height) * 0.5f;
            Owner.SpriteBatch.Draw(TexB, ExitPos, null, Color.White, 0f, origin, 0.64f, SpriteEffects.None, 0f);
            // Each label is drawn twice: first a black copy one pixel down and right as a shadow,
            // then the pulsing color over it.
            Owner.SpriteBatch.DrawString(Font, "Exit",
                ExitPos + TextOffset + Vector2.One, Color.Black,
                0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(Font, "Exit",
                ExitPos + TextOffset, exitColor,
                0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.Draw(TexA, ShowMorePos, null, Color.White, 0f, origin, 0.64f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(Font, "Show Me!",
                ShowMorePos + TextOffset + Vector2.One, Color.Black,
                0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            // The label flashes yellow on frames where the millisecond part of the total game time
            // is 0.
            Owner.SpriteBatch.DrawString(Font, "Show Me!",
                ShowMorePos + TextOffset, gameTime.TotalGameTime.Milliseconds < 1 ? Color.Yellow : showColor,
                0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

            Owner.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
