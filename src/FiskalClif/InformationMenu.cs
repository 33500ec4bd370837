/*
 * Help menu whose three entry indices match InfoScreen's pages, so choosing an entry opens that
 * page; SetSelectedIndex lets a page move the highlight as the user cycles pages.
 */
using Microsoft.Xna.Framework;
using ScreenManagement;

namespace FiskalClif
{
    class InformationMenu : FKMenuScreen
    {
        public InformationMenu()
            : base("How To")
        {
            MenuEntries.Add(new FKMenuEntry("Basics"));
            MenuEntries.Add(new FKMenuEntry("Items"));
            MenuEntries.Add(new FKMenuEntry("Strategy"));
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            Owner.AddScreen(new InfoScreen(entryIndex, this), ControllingPlayer);
            base.OnSelectEntry(entryIndex, playerIndex);
        }

        internal void SetSelectedIndex(int newSelIx)
        {
            this.SelectedIndex = newSelIx;
        }
    }
}
