/*
 * Offers Easy and Hard runs, awards, and Top Earners once WonHard is unlocked. Indexes 0 and 1
 * open a LevelScreen for that level, but Hard is refused with an explanatory message box until an
 * Easy run is beaten. Indexes 2 and 3 push the award screen or the global list check.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using FiskalClif.ScoreMgmt;
using ScreenManagement;

namespace FiskalClif
{
    class PlayMenu : FKMenuScreen
    {
        public PlayMenu()
            : base("")
        {
            MenuEntries.Add(new FKMenuEntry("Easy Run"));
            MenuEntries.Add(new FKMenuEntry("Hard Run"));
            MenuEntries.Add(new FKMenuEntry("Awards"));
            if(MyScores.Inst.IsUnlocked(Achievements.WonHard))
                MenuEntries.Add(new FKMenuEntry("Top Earners"));
        }

        protected override void OnSelectEntry(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // The entry index doubles as the level index passed to LevelScreen: 0 is Easy and 1 is
            // Hard.
            if (entryIndex < 2)
            {
                // An Easy win recorded during the trial counts as BeatEasy once the game is no
                // longer in trial mode.
                if (MyScores.BeatEasyTrial && !Guide.IsTrialMode)
                    MyScores.BeatEasy = true;
                if (entryIndex == 1 && !MyScores.BeatEasy)
                {
                    // The "finish Easy first" message shows outside the trial or when no trial
                    // Easy win exists. Trial players who have beaten Easy are told instead that
                    // Hard needs the full game.
                    if (!Guide.IsTrialMode || !MyScores.BeatEasyTrial)
                        Owner.AddScreen(new MessageBoxScreen(
                            "Hold on there!  You need to finish an Easy Run before we let you take our only AmeriCar onto the Hard track!"),
                            null);
                    else
                        Owner.AddScreen(new MessageBoxScreen(
                            "Sorry, but you can't play the Hard Run in the Trial. Try unlocking the Full Game (Just Press X!) and come back here for a greater challenge!"),
                            null);
                }
                else
                    Owner.AddScreen(new LevelScreen(entryIndex), null);
            }
            else
                if (entryIndex == 2)
                    Owner.AddScreen(new ScoreMgmt.AwardScreen(), null);
                else if (entryIndex == 3)
                {
                    // Top Earners opens global list 6 with day and week views.
                    LevelScreen.TryToAccessOnlineHS(Owner, 6, true, playerIndex);
                }
            // The base handler runs after any screen has been pushed.
            base.OnSelectEntry(entryIndex, playerIndex);
        }
    }
}
