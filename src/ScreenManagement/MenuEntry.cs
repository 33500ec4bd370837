/*
 * Draws a menu entry's text centered on its position, while Update eases a 0–1 selection fade up
 * or down. A fully selected entry is 2.5% larger and gets a black drop shadow. The hosting
 * MenuScreen supplies the position, the font and the transition alpha. Its Owner manager supplies
 * the SpriteBatch and a fallback font. GetWidth must run before Draw, because it caches the
 * measured size that Draw uses as the centering origin. Choosing the entry raises Selected through
 * OnSelectEntry.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ScreenManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
		/// <summary>
		/// These statics seed each new entry's SelectedColor and DeselectedColor when it is
		/// constructed, so changing them later only affects entries created afterwards.
		/// </summary>
		public static Color SelectedColorDefault = Color.Yellow;
		public static Color DeselectedColorDefault = Color.White;
        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        private string text;


        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        protected float selectionFade;
        
        /// <summary>
        /// The position at which the entry is drawn. This is set by the MenuScreen
        /// each frame in Update.
        /// </summary>
        private Vector2 position;


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }


        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Color SelectedColor = SelectedColorDefault ;
        public Color DeselectedColor = DeselectedColorDefault ;
        

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
 

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // The null check skips raising the event when nobody has subscribed, since invoking a
            // null delegate would throw.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        // The size of the measured string is calculated during GetWidth, to avoid
        // re-calculation every frame.
        public Vector2 MeasuredSize = Vector2.Zero;
		
		/// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // The fade moves 4 units per second, so a full change takes a quarter second; at 60
            // fps each frame adds or removes about 0.067, and the result is clamped to the 0–1
            // range.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }




        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected,
                                            GameTime gameTime)
        {
            // Draw the selected entry in selected color, otherwise deselected color.
            Color color = isSelected ? SelectedColor : DeselectedColor;

            // Slightly enlarge the selected menu entry.
            float PulsateSpeed = 1.0f;

            // The scale follows the fade rather than isSelected: a fade of 1 gives 1.025, a fade
            // of 0.5 gives 1.0125, and a fade of 0 gives 1.
            float scale = 1 + PulsateSpeed * 0.025f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color *= screen.TransitionAlpha * screen.TransitionAlpha;

            // Draw text, centered on the middle of each line.
             ScreenManager screenManager = screen.Owner;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = SelectFont(screen);
            // The origin is half the size cached by GetWidth, so the text is centered on position;
            // if GetWidth has not run, MeasuredSize is zero and the text is drawn from its
            // top-left corner instead.
            Vector2 origin = MeasuredSize / 2;

            // The shadow is drawn first, offset 1.5 pixels down and right, so the main text covers
            // it. Its alpha is TransitionAlpha squared times 0.8, so an alpha of 0.5 gives 0.2. It
            // follows isSelected rather than the fade, so it appears and disappears instantly.
            if (isSelected)
            {
                // draw a drop shadow in black
                spriteBatch.DrawString(font, text, position + 1.5f * Vector2.One,  Color.Black * (screen.TransitionAlpha * screen.TransitionAlpha *0.8f), 0,
                            origin, scale, SpriteEffects.None, 0);
            }
            
            spriteBatch.DrawString(font, text, position,
                                              color, 0,
                                              origin, scale, SpriteEffects.None, 0);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // The height is the font's line spacing regardless of the text, so an empty entry
            // still takes a full line.
            return SelectFont(screen).LineSpacing;
        }


        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            // The size is measured and cached here only, so after Text changes GetWidth must be
            // called again before Draw can center the new text correctly.
            MeasuredSize = SelectFont(screen).MeasureString(Text);
            return (int)MeasuredSize.X;
        }

        SpriteFont SelectFont(MenuScreen screen)
        {
            // The screen's own font wins, and the owning ScreenManager's font is used only when
            // the screen's font is null.
            return screen.Font != null? screen.Font : screen.Owner.Font;
        }
    }
}
