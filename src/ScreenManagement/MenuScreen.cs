/*
 * The base of every menu: a title over a list of entries, one of them selected. Up and down move
 * the selection and wrap around, select raises the chosen entry's Selected event through
 * OnSelectEntry, and cancel calls OnCancel, which exits the menu. The entries are stacked under
 * TitleHeight, centred on x = 640 at rest, and slide in and out sideways with the transition.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    public abstract class MenuScreen : GameScreen
    {
        private readonly List<MenuEntry> menuEntries = new List<MenuEntry>();
        private readonly string menuTitle;

        /// <summary>
        /// The menu's own font; null means the manager's font.
        /// </summary>
        public SpriteFont Font;

        /// <summary>
        /// The top of the entry area; the title is drawn above it.
        /// </summary>
        public float TitleHeight = 240;

        public MenuScreen(string title)
        {
            menuTitle = title;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public List<MenuEntry> MenuEntries { get { return menuEntries; } }

        public int SelectedIndex { get; protected set; }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer) && --SelectedIndex < 0)
                SelectedIndex = menuEntries.Count - 1;

            if (input.IsMenuDown(ControllingPlayer) && ++SelectedIndex >= menuEntries.Count)
                SelectedIndex = 0;

            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                OnSelectEntry(SelectedIndex, playerIndex);
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Stacks the entries one under another, each Position the centre of its text, sliding in
        /// from the left and out to the right.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            float x = 640 + (ScreenState == ScreenState.TransitionOn ? -256 : 512) * transitionOffset;
            float y = TitleHeight;

            foreach (MenuEntry entry in menuEntries)
            {
                entry.GetWidth(this);
                float height = entry.GetHeight(this);
                entry.Position = new Vector2(x, y + height / 2);
                y += height;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            UpdateMenuEntryLocations();
            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, IsActive && i == SelectedIndex, gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Owner.SpriteBatch;
            SpriteFont font = Font != null ? Font : Owner.Font;
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Draw(this, IsActive && i == SelectedIndex, gameTime);

            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Vector2 titlePosition = new Vector2(640, TitleHeight / 2 - 100 * (float)Math.Pow(TransitionPosition, 2));
            spriteBatch.DrawString(font, menuTitle, titlePosition, Color.Black * TransitionAlpha, 0,
                titleOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
