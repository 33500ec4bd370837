/*
 * Shows one of three help pages chosen by index. Pages 0 and 1 draw a fixed image, and page 2
 * draws a title with a column of strategy tips, both over a fading white fill. Select opens the
 * next page in the cycle 0→1→2→0, moves the parent menu's highlight to match, and exits this
 * screen, while cancel only exits. Tip text sizes are measured once and kept in static fields
 * shared by every instance.
 */
using System;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Util;

namespace FiskalClif
{
    class InfoScreen : GameScreen
    {
        Texture2D BGTex = null, tScreen;
        readonly int Index;
        readonly InformationMenu ParentScreen;

        static string TipsTitle = "The Strategy";
        static string[] Tips = new string[]
        {
            "Watch the Car's tilt to tell how close you are to falling.",
            "Avoid using all of your Stimulus, or you must wait for it to refill.",
            "Try pressing the R-Stick gently to slowly drain Stimulus.",
            "Your friction decreases at higher speeds.",
            "Find the fastest Speed you can handle and try to stay there.",
            "Use a Tarp whenever you start to lose control.",
            "You can only post a High Score if you survive the entire run."
        };
        /// <summary>
        /// Null until the first tips page loads; drawTips centers each tip with these sizes.
        /// </summary>
        static Vector2[] tipSizes = null;
        static Vector2 TitleTopCenter = new Vector2(640, 72), TipStart = new Vector2(640, 220);
        static float TipHeight = 400;
        static Vector2 tipTitleSize;

        public InfoScreen(int index, InformationMenu parent) : base()
        {
            Index = index;
            this.TransitionOnTime = this.TransitionOffTime = Utils.HalfSecond;
            ParentScreen = parent;
        }

        public override void LoadContent()
        {
            tScreen = Owner.Game.Content.Load<Texture2D>("title-screen");
            // Only pages 0 and 1 load a background image; the tips page instead measures its
            // strings the first time it loads.
            if (Index < 2)
                BGTex = Owner.Game.Content.Load<Texture2D>(Index == 0 ? "the-basics" : "the-items");
            else if (tipSizes == null)
            {
                tipTitleSize = TitleScreen.BigFont.MeasureString(TipsTitle);
                tipSizes = new Vector2[Tips.Length];
                for (int i = 0; i < Tips.Length; i++)
                    tipSizes[i] = Owner.Font.MeasureString(Tips[i]);
            }
            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex index;
            if (input.IsMenuCancel(ControllingPlayer, out index))
                this.ExitScreen();
            else if (input.IsMenuSelect(ControllingPlayer, out index))
            {
                // (Index + 1) % 3 wraps the cycle, so page 2 leads back to 0; the parent is
                // updated so returning to the menu shows the page last viewed.
                Owner.AddScreen(new InfoScreen((Index + 1) % 3, ParentScreen), ControllingPlayer);
                if (ParentScreen != null)
                    ParentScreen.SetSelectedIndex((Index + 1) % 3);
                this.ExitScreen();
            }
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            Owner.SpriteBatch.Begin();
            // Squaring TransitionAlpha eases the fade, and at full alpha the fill is 84% white.
            Owner.SpriteBatch.FillViewport(Color.White * (0.84f * TransitionAlpha * TransitionAlpha));
            if (Index == 0 || Index == 1)
                drawImage();
            else
                drawTips();
            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private void drawTips()
        {
            Owner.SpriteBatch.DrawString(TitleScreen.BigFont, TipsTitle, TitleTopCenter,
                Color.Black, 0, Vector2.UnitX * (tipTitleSize / 2), 1, SpriteEffects.None, 0);
            // Spreads the seven tips evenly over 400 pixels: 400 / 6 ≈ 66.7, so tip 3 is centered
            // at y = 220 + 200 = 420.
            float locDiff = TipHeight / (Tips.Length - 1);
            for (int i = 0; i < Tips.Length; i++)
                Owner.SpriteBatch.DrawString(Owner.Font, Tips[i], TipStart + Vector2.UnitY * (int)(i * locDiff),
                    Color.Black, 0, tipSizes[i] / 2, 1, SpriteEffects.None, 0);
        }

        void drawImage()
        {
            // Thrown if an image page is drawn without an image having been loaded.
            if (BGTex == null)
                throw new InvalidOperationException("No BgImg for Info!");
            Owner.SpriteBatch.Draw(BGTex, new Vector2(128, 72), Color.White * TransitionAlpha);
        }
    }
}
