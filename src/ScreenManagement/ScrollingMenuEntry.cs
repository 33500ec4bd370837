using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace ScreenManagement
{
    /// <summary>
    /// A subclass of MenuEntry which tracks the position of the menu entry, instead
    /// of the 'selected' state.
    /// 
    /// The Position is not set by this screen. It is just updated by the screen. This way,
    /// extensions of this class can decide how to move the currently selected menu entry.
    /// </summary>
    public class ScrollingMenuEntry : MenuEntry
    {
        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public ScrollingMenuEntry(string text)
            : base(text) { }

        /// <summary>
        /// Gets the alpha value at which to draw this menu entry, depending
        /// on whether or not it is in the menu screen's viewable area.
        /// </summary>
        /// <param name="screen">The MenuScreen in which this entry resides.</param>
        public float GetAlpha(MenuScreen screen)
        {
            // Use this (rather than a viewport) to calculate the relative
            // y position of the menu entry, since our local viewport is not
            // available.
            float baseToVirtualTransformationY =
                screen.Owner.GraphicsDevice.Viewport.Height;

            float alpha = screen.TransitionAlpha * screen.TransitionAlpha;
            if (Position.Y < .75f * screen.TitleHeight ||
                 Position.Y >= baseToVirtualTransformationY)
                alpha *= 0; 
            else if (Position.Y < screen.TitleHeight)
                alpha *= (Position.Y - .75f * screen.TitleHeight) / (.25f * screen.TitleHeight);

            // Since the menu is scrolling AWAY from a certain entry based on 
            // the currently selected index, the correct alpha is obtained by
            // checking if its Y-position is after the bottom margin.
            else if (screen is ScrollingMenuScreen)
            {
                ScrollingMenuScreen menuScreen = screen as ScrollingMenuScreen;
                if (Position.Y > baseToVirtualTransformationY - menuScreen.BottomMargin)
                    alpha *= 1f - (Position.Y - (baseToVirtualTransformationY - menuScreen.BottomMargin)) / (menuScreen.BottomMargin);
            }

            return alpha;
        }

        /// <summary>
        /// Draw the menu entry.
        /// </summary>
        /// <param name="screen">The menu screen on which this menu entry resides.</param>
        /// <param name="isSelected">Whether or not this entry is selected.</param>
        /// <param name="gameTime">Time elapsed since the last Update() call.</param>
        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Color the text yellow and pulse its scale if the entry is selected,
            // and otherwise draw it white at normal size.
            Color color = isSelected ? Color.Yellow : Color.White;
            float scale = 1 + (isSelected ? 0.11f * Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f : 0);

            color *= GetAlpha(screen);

            // Center the text vertically on its position.
            Vector2 origin = new Vector2(0, screen.Owner.Font.LineSpacing / 2);

            screen.Owner.SpriteBatch.DrawString(screen.Owner.Font, Text, Position,
                color, 0, origin, scale, SpriteEffects.None, 0);
        }
    }
}
