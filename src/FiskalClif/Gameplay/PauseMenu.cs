/*
 * Builds a pause popup over the gameplay screen with Continue, How-To, Options and Abort. Every
 * choice closes the popup. How-To and Options open their screen for the same player first, and
 * Abort also exits the gameplay screen.
 */
using Microsoft.Xna.Framework;
using ScreenManagement;

namespace FiskalClif.Gameplay {
  class PauseMenu : FKMenuScreen {
    private readonly GameplayScreen GPS;

    public PauseMenu(GameplayScreen gpsOwner) : base("Paused") {
      MenuEntries.Add(new FKMenuEntry("Continue"));
      MenuEntries.Add(new FKMenuEntry("How-To"));
      MenuEntries.Add(new FKMenuEntry("Options"));
      MenuEntries.Add(new FKMenuEntry("Abort"));
      GPS = gpsOwner;
      IsPopup = true; //Don't fade the game screen as the information screen comes up.
      TransitionOnTime = TransitionOffTime = Util.Utils.TenthSecond; //Super-fast screen transition.
    }

    protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex) {
      // Entry indices follow the order in which the entries were added. Index 0, Continue, only
      // closes the popup.
      if (entryIndex == 1) {
        Owner.AddScreen(new InformationMenu(), playerIndex);
      } else if (entryIndex == 2) {
        Owner.AddScreen(new OptionsMenu(), playerIndex);
      } else if (entryIndex == 3) {
        // Abort ends the gameplay screen this popup was opened from.
        GPS.ExitScreen();
      }
      ExitScreen();
      base.OnSelectEntry(entryIndex, playerIndex);
    }
  }
}
