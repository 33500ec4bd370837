/*
 * The top-level menu with four entries and an empty title. Selecting index 0 to 3 pushes the play,
 * how-to, options or exit-upsell screen, and any other index pushes nothing before the base
 * handler runs.
 */
using ScreenManagement;

namespace FiskalClif
{
    class MainMenuScreen : FKMenuScreen
    {
        public MainMenuScreen()
            : base("")
        {
            MenuEntries.Add(new FKMenuEntry("Play"));
            MenuEntries.Add(new FKMenuEntry("How-To"));
            MenuEntries.Add(new FKMenuEntry("Options"));
            MenuEntries.Add(new FKMenuEntry("Exit"));
        }

        protected override void OnSelectEntry(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            if (entryIndex == 0)
            {
                // The play and how-to screens get no controlling player, while options and exit
                // get the player who selected.
                Owner.AddScreen(new PlayMenu(), null);
            }
            else
                if (entryIndex == 1)
                {
                    Owner.AddScreen(new InformationMenu(), null);
                }
                else
                    if (entryIndex == 2)
                    {
                        Owner.AddScreen(new OptionsMenu(), playerIndex);
                    }
                    else
                    {
                        if (entryIndex == 3)
                            Owner.AddScreen(new ExitUpsellScreen(), playerIndex);
                    }
            // The base handler runs after the chosen screen has been pushed.
            base.OnSelectEntry(entryIndex, playerIndex);
        }
    }
}
