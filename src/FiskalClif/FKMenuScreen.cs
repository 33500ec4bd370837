/*
 * A menu screen that centers its title and draws a background panel sized to its entries and faded
 * with the transition. It plays a coin sound when the highlighted entry changes and a bill sound
 * on select or cancel. Subclasses add entries in their constructors. UpdateMenuEntryLocations
 * records the widest entry in maxWidth, and Draw uses that width to size the panel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FiskalClif.ScoreMgmt;
using ScreenManagement;

namespace FiskalClif
{
    class FKMenuScreen : MenuScreen
    {
        Vector2 TitleLoc;
        float maxWidth = 0;
        public FKMenuScreen(string title)
            : base(title)
        {
            Font = TitleScreen.BigFont;
            // The title is centered on a 1280-pixel-wide screen, 200 pixels from the top.
            TitleLoc = new Vector2((1280f - Font.MeasureString(title).X) / 2.0f, 200f);
            TransitionOnTime = Util.Utils.HalfSecond;
            TransitionOffTime = Util.Utils.QuarterSecond;
        }

        public override void Draw(GameTime gameTime)
        {
            Owner.SpriteBatch.Begin();
            // This is the horizontal distance of the first entry from screen center (640), so the
            // panel slides along with the entries during transitions.
            float yoff = MenuEntries.Count > 0 ? MenuEntries[0].Position.X - 640f : 0;
            // The panel is 250 pixels wider than the widest entry, capped at the texture width;
            // for example, a maxWidth of 300 gives 550.
            float myWidth = System.Math.Min(TitleScreen.MenuBG.Width, 250f + maxWidth);
            // The panel is scaled horizontally only and shifted right by half the trimmed width,
            // which keeps it centered on the texture's original spot.
            Owner.SpriteBatch.Draw(TitleScreen.MenuBG,
                TitleScreen.MenuBgLoc + Vector2.UnitX*(yoff + 0.5f * (TitleScreen.MenuBG.Width - myWidth)),
                null, Color.White*TransitionAlpha, 0, Vector2.Zero, new Vector2(myWidth/TitleScreen.MenuBG.Width, 1), SpriteEffects.None, 0);
            for (int i = 0; i < MenuEntries.Count; i++)
                MenuEntries[i].Draw(this, IsActive && i == SelectedIndex, gameTime);
            Owner.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            // The index is read before and after base input handling, so the coin sound plays only
            // when the selection actually moved.
            int oldIx = SelectedIndex;
            base.HandleInput(input);
            if(oldIx != SelectedIndex)
                TitleScreen.PlayCoinSound();
        }

        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            TitleScreen.PlayBillSound();
            base.OnCancel(playerIndex);
        }

        protected override void OnSelectEntry(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            TitleScreen.PlayBillSound();
            base.OnSelectEntry(entryIndex, playerIndex);
        }

        protected override void UpdateMenuEntryLocations()
        {
            base.UpdateMenuEntryLocations();
            // Entries are pushed down by an offset that grows by diff before each use. With 4
            // entries (off 0, diff 10) the shifts are 10, 20, 30 and 40. With 3 entries (off 20,
            // diff 20) they are 40, 60 and 80.
            int off = (4 - MenuEntries.Count) * 20;
            int diff = (5 - MenuEntries.Count) * 10;
            foreach (MenuEntry me in MenuEntries)
            {
                // maxWidth only ever grows and is never reset, so it keeps the widest entry seen
                // over all layout passes.
                maxWidth = System.Math.Max(me.GetWidth(this), maxWidth);
                me.Position = new Vector2(me.Position.X,
                    me.Position.Y + (off += diff));
            }
        }
    }
}
