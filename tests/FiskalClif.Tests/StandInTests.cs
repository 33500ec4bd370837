/*
 * Checks what trial mode blocks and what the full game allows: buying from the title, skipping the
 * story, opening the Hard run after an Easy win, and reaching the online score screen with its
 * friend list. Trial mode is on by default here. fullGame turns it off around a body and back on
 * in a finally block. console captures what a call writes to Console.Out, so printed messages can
 * be checked.
 */
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Xunit;

namespace FiskalClif.Tests;

/// <summary>
/// The trial, as the marketplace stand-in answers, and the full game, which a test may set.
/// </summary>
[Collection("Game")]
public class StandInTests(GameFixture fixture)
{
    private static readonly InputState Enter = GameFixture.Press(Keys.Enter);

    /// <summary>
    /// Swaps Console.Out for a StringWriter while the action runs, restores the previous writer
    /// even if the action throws, and returns all captured text.
    /// </summary>
    private static string console(Action action)
    {
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(previous); }
        return output.ToString();
    }

    private static void fullGame(Action action)
    {
        Guide.SimulateTrialMode = false;
        try { action(); }
        finally { Guide.SimulateTrialMode = true; }
    }

    /// <summary>
    /// Presses A twice in the story, which has two events in its first scene, then chooses the
    /// Hard Run after an Easy win in the trial; says whether the scene was skipped and the run opened.
    /// </summary>
    private (bool, bool) skipTheStoryAndPlayTheHardRun()
    {
        var story = new StoryScreen(0);
        fixture.Screens.AddScreen(story, PlayerIndex.One);
        for (int i = 0; i < 2; i++)
        {
            story.HandleInput(GameFixture.Press(Keys.A));
            story.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)), false, false);
        }

        // The only Easy win recorded is the trial's; the full game accepts it for the Hard run,
        // and the trial does not open the run.
        MyScores.BeatEasy = false;
        MyScores.BeatEasyTrial = true;
        var play = new PlayMenu();
        fixture.Screens.AddScreen(play, null);
        // Down then Enter chooses the Hard run, the second entry.
        play.HandleInput(GameFixture.Press(Keys.Down));
        play.HandleInput(Enter);
        return (Game1.story.Scenes[0].IsFinished, fixture.Top is LevelScreen);
    }

    [Fact]
    public void TheTrialCannotBuyNorSkipNorReachTheHardRunOrGlobalScores() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        var title = (TitleScreen)fixture.Top;
        title.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(4)), false, false);
        // After the intro, X is the buy request; in the trial the next update leaves a message box
        // over the title, two screens in all.
        title.HandleInput(GameFixture.Press(Keys.X));
        title.Update(new GameTime(), false, false);
        Assert.IsType<MessageBoxScreen>(fixture.Top);
        Assert.Equal(2, fixture.Screens.ScreenCount);

        Assert.Equal((false, false), skipTheStoryAndPlayTheHardRun());
        int count = fixture.Screens.ScreenCount;
        // Even after the Hard run is refused, asking for online scores in the trial pushes exactly
        // one message box.
        LevelScreen.TryToAccessOnlineHS(fixture.Screens, 0, false, PlayerIndex.One);
        Assert.IsType<MessageBoxScreen>(fixture.Top);
        Assert.Equal(count + 1, fixture.Screens.ScreenCount);
        fixture.BackToTitle();
    });

    [Fact]
    public void TheFullGameSkipsTheStoryAndOpensTheHardRunAfterAnEasyWin() => fixture.Run(() => fullGame(() =>
    {
        fixture.BackToTitle();
        Assert.Equal((true, true), skipTheStoryAndPlayTheHardRun());
        fixture.BackToTitle();
    }));

    [Fact]
    public void GlobalScoresAskToSignInThenShowTheGamerAndFriends() => fixture.Run(() => fullGame(() =>
    {
        fixture.BackToTitle();
        // With no gamer signed in, the request only prints a sign-in message and adds no screen.
        string said = console(() => LevelScreen.TryToAccessOnlineHS(fixture.Screens, 0, false, PlayerIndex.One));
        Assert.StartsWith("Please Sign In", said);
        Assert.Equal(1, fixture.Screens.ScreenCount);

        Gamer.SignedInGamers[PlayerIndex.One] = new SignedInGamer("Racer", PlayerIndex.One, "Buddy", "Ghost");
        try
        {
            said = console(() => LevelScreen.TryToAccessOnlineHS(fixture.Screens, 0, false, PlayerIndex.One));
            // Once signed in but with nothing to show, it prints a no-scores message instead.
            Assert.StartsWith("No High Scores", said);

            // Buddy takes the top of list 0, so Racer's entry does not lead.
            MyScores.Inst.HSOn.addEntry(0, new TopScoreEntry("Buddy", int.MaxValue));
            MyScores.Inst.AddEndGameData(PlayerIndex.One, 0, 70000, true);
            long total = MyScores.Inst.GetTotalEarned("Racer");
            var earners = new TopScoreEntry[1];
            MyScores.Inst.HSOn.fillPageThatContainsGamertagFromFullList(6, earners, "Racer");
            // Online list 6 splits the lifetime total across the score and two tag bytes: a total
            // of 70000 is stored as score 1 with tags 17 and 112, since 1 << 16 | 17 << 8 | 112 is
            // 70000.
            Assert.Equal(total, (long)earners[0].Score << 16 | earners[0].Tags[0] << 8 | earners[0].Tags[1]);

            LevelScreen.TryToAccessOnlineHS(fixture.Screens, 0, false, PlayerIndex.One);
            var online = Assert.IsType<HSOnlineScreen>(fixture.Top);
            // The screen keeps its pages in a private Scores field, read by reflection; page 0
            // belongs to list 0.
            var shown = (TopScoreEntry[][])typeof(HSOnlineScreen).GetField("Scores", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(online);
            var mine = shown[0].Single(e => e != null && e.Gamertag == "Racer");
            Assert.Equal(70000, mine.Score);
            // RankAtLastPageFill matches the entry's position on the page, counting from 1.
            Assert.Equal(mine.RankAtLastPageFill, Array.IndexOf(shown[0], mine) + 1);
            fixture.Frames(30);

            // Only the friend on the list is one to scroll to, and select invites.
            online.HandleInput(GameFixture.Press(Keys.Down));
            var friends = (List<FriendGamer>)typeof(HSOnlineScreen).GetField("Friends", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(online);
            Assert.Equal(["Buddy"], friends.Select(f => f.Gamertag));
            fixture.Frames(2);
            // Select on the friend prints the invitation text, checked here by a phrase in it.
            Assert.Contains("save U.S.", console(() => online.HandleInput(Enter)));
        }
        finally { Gamer.SignedInGamers[PlayerIndex.One] = null; }
        fixture.BackToTitle();
    }));
}
