/*
 * A menu for one difficulty level (0 Easy, 1 Hard) that offers play, local scores and global
 * scores, plus "Most Wins" once that level has been beaten. Each selection pushes a new screen
 * onto Owner. TryToAccessOnlineHS guards every global list, and PlayMenu uses it too. Trial mode
 * gets an upsell box, a gamer that fails IsValidGamer gets a sign-in message, and an
 * ArgumentException from HSOnlineScreen is shown as not being on the list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ScreenManagement;

namespace FiskalClif
{
    class LevelScreen : FKMenuScreen
    {
        readonly static string[] LevelTitles = new string[] { "Easy", "Hard"};
        readonly int LevelIx;
        /// <summary>
        /// levelIx indexes LevelTitles, so only 0 and 1 are accepted.
        /// </summary>
        public LevelScreen(int levelIx) : base(LevelTitles[levelIx])
        {
            LevelIx = levelIx;
            MenuEntries.Add(new FKMenuEntry("Play " + LevelTitles[levelIx]));
            MenuEntries.Add(new FKMenuEntry("My Scores"));
            MenuEntries.Add(new FKMenuEntry("Global Scores"));
            // Because && binds tighter than ||, this reads (level 0 and BeatEasy) or (level 1 and
            // BeatHard).
            if(levelIx == 0 && ScoreMgmt.MyScores.BeatEasy || LevelIx == 1 && ScoreMgmt.MyScores.BeatHard)
                MenuEntries.Add(new FKMenuEntry("Most Wins"));
        }

        protected override void OnSelectEntry(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            if (entryIndex == 0)
                Owner.AddScreen(new StoryScreen(LevelIx), playerIndex);
            else
                    if (entryIndex == 1)
                        Owner.AddScreen(new HSOfflineScreen(LevelIx, null), playerIndex);
                    else
                        if (entryIndex == 2)
                            TryToAccessOnlineHS(Owner, LevelIx * 3, ScoreMgmt.MyScores.BeatHard, playerIndex);
                        else
                            if (entryIndex == 3)
                                TryToAccessOnlineHS(Owner, LevelIx + 9, false, playerIndex);

            // The base handler runs after the new screen has been pushed.
            base.OnSelectEntry(entryIndex, playerIndex);
        }

        internal static void TryToAccessOnlineHS(ScreenManager smgr, int listIx0, bool showDayWeek, PlayerIndex pi)
        {
            #region make sure they aren't in the trial
            if (!Guide.IsTrialMode)
            { //ok, go on 'n play
                if (HSOnlineScreen.IsValidGamer(Gamer.SignedInGamers[pi]))
                {
                    try
                    {
                        smgr.AddScreen(new HSOnlineScreen(listIx0, showDayWeek, pi), pi);
                    }
                    catch (System.ArgumentException)
                    {
                        Guide.BeginShowMessageBox(pi, "No High Scores",
                            "You aren't on this Global High Score list. You gotta have money to see money, so get out to the track!",
                            new string[] { "Ok" }, 0, MessageBoxIcon.None,
                            iasr => Guide.EndShowMessageBox(iasr), null);
                    }
                }
                else
                {
                    Guide.BeginShowMessageBox(pi, "Please Sign In",
                        "You must be signed into Xbox LIVE and have online permissions to access Global High Scores.",
                        new string[] { "Ok" }, 0, MessageBoxIcon.None,
                        iasr => Guide.EndShowMessageBox(iasr), null);
                }
            }
            else
            {
                // In trial mode an in-game MessageBoxScreen is used instead of the Guide, with no
                // controlling player.
                smgr.AddScreen(new MessageBoxScreen(
                    "Please upgrade to the Full Version to access Global High Scores, and compete to be top Cat! Press X at any time!"), null);
            }
            #endregion
        }
    }
}
