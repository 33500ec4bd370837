using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
    public class ScrollingMenuScreen : MenuScreen
    {
        private const float MenuScrollSpeed = 1.0f/12.0f;

        public ScrollingMenuScreen(string title)
            : base(title) 
        {
            BottomMargin = 100;
        }

        private float bottomMargin;
        public float BottomMargin { get { return bottomMargin; } set { bottomMargin = value; } }

        private bool firstUpdate = true;

        // This is used to keep track of how long one of these buttons has been held down
        private int upHold = 1, downHold = 1;
        protected int InitialHold = 75, SubsequentHold = 10;

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            for (int i = 0; i < 4; ++i) {
                
                // Ignore any input that is made against a different player.
                if (ControllingPlayer != null &&
                    (int)ControllingPlayer != i)
                    continue;

                if (input.IsMenuDown((PlayerIndex)i))
                    downHold = InitialHold;
                if (input.IsMenuUp((PlayerIndex)i))
                    upHold = InitialHold;

                if (input.CurrentGamePadStates[i].IsButtonDown(Buttons.DPadDown) ||
                    input.CurrentGamePadStates[i].IsButtonDown(Buttons.LeftThumbstickDown)
                    || input.CurrentKeyboardStates[i].IsKeyDown(Keys.Down))
                    downHold--;

                if (input.CurrentGamePadStates[i].IsButtonDown(Buttons.DPadUp) ||
                    input.CurrentGamePadStates[i].IsButtonDown(Buttons.LeftThumbstickUp) ||
                    input.CurrentKeyboardStates[i].IsKeyDown(Keys.Up))
                    upHold--;

                if (upHold <= 0 && SelectedIndex > 0)
                {
                    upHold = SubsequentHold;
                    SelectedIndex -= 1;
                }
                if (downHold <= 0 && SelectedIndex < (MenuEntries.Count - 1))
                {
                    downHold = SubsequentHold;
                    SelectedIndex += 1;
                }
            }
        }

        protected override void UpdateMenuEntryLocations()
        {
            // Use a vertical layout with independent center and scroll logic.
            // Menu entries will be centered as long as there is room to center
            // them; they will scroll other wise.
            float screenWidth = Owner.GraphicsDevice.Viewport.Width;
            float screenHeight = Owner.GraphicsDevice.Viewport.Height;

            // Make sure there are at least two menu entries (to prevent division by 0)
            if (MenuEntries.Count >= 2)
            {
                // Calculate available extra space
                float extraEntrySpace = screenHeight - (TitleHeight + BottomMargin + MenuEntries[MenuEntries.Count - 1].GetHeight(this));

                // Calculate the maximum space that could be taken up by all of the
                // entries
                float totalEntrySpace = 0.0f;
                for (int i = 0; i < MenuEntries.Count-1 && totalEntrySpace < extraEntrySpace; ++i)
                {
                    totalEntrySpace += MenuEntries[i].GetHeight(this);
                }

                if (extraEntrySpace > totalEntrySpace)
                {
                    extraEntrySpace = totalEntrySpace;
                }

                // Calculate how far along the scrollspace should be at this point
                float scrollOffset = extraEntrySpace * SelectedIndex / (MenuEntries.Count - 1);

                float yOffset = scrollOffset + TitleHeight;
                for (int i = SelectedIndex-1; i >= 0; i--)
                {
                    // Update the positions
                    float width = (screenWidth - MenuEntries[i].GetWidth(this)) / 2;
                    yOffset -= MenuEntries[i].GetHeight(this);
                    float dy = yOffset - MenuEntries[i].Position.Y;
                    MenuEntries[i].Position =
                        new Vector2(width, firstUpdate ? yOffset : MenuEntries[i].Position.Y + dy * MenuScrollSpeed);
                }

                yOffset = scrollOffset + TitleHeight;
                for (int i = SelectedIndex; i < MenuEntries.Count; ++i)
                {
                    // Update the positions
                    float width = (screenWidth - MenuEntries[i].GetWidth(this)) / 2;
                    float dy = yOffset - MenuEntries[i].Position.Y;
                    MenuEntries[i].Position =
                        new Vector2(width, firstUpdate ? yOffset : MenuEntries[i].Position.Y + dy * MenuScrollSpeed);
                    
                    yOffset += MenuEntries[i].GetHeight(this);
                }
                

                firstUpdate = false;
            }

            else if (MenuEntries.Count == 1)
            {
                MenuEntries[0].Position = new Vector2(
                    (screenWidth - MenuEntries[0].GetWidth(this)) / 2, TitleHeight);
            }
        }
    }
}
