/*
 * Exercises the end-of-run bookkeeping in MyScores against the shared game. AddEndGameData is
 * called for a signed-in gamer, then the offline and online TopScoreListContainer lists, the
 * lifetime totals and the unlock and medal queues are checked. The file also covers music setting
 * persistence, saving in full versus trial mode, and the weekly reset that LoadData applies. Tests
 * in the "Game" collection share MyScores.Inst and its static queues, so each test reads baseline
 * values first, clears the queues it checks and signs gamers out in finally blocks.
 */
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ScreenManagement;
using Xunit;

namespace FiskalClif.Tests;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so these take turns on the single game
/// instance.
/// </summary>
[Collection("Game")]
public class ScoreTests(GameFixture fixture)
{
    [Fact]
    public void AWonAndALostRunGoToTheirListsAndTheLifetimeTotal() => fixture.Run(() =>
    {
        var scores = MyScores.Inst;
        // The gamer must be signed in on the pad index passed to AddEndGameData, here Two; the
        // finally block signs it out again.
        Gamer.SignedInGamers[PlayerIndex.Two] = new SignedInGamer("Scorer", PlayerIndex.Two);
        MyScores.NewUnlocks.Clear();
        MyScores.NewMedals.Clear();
        // MyScores.Inst keeps entries from earlier tests, so list sizes and the total are read
        // first and every check below is relative to them.
        int won = scores.HSOff.getFullListSize(0), lost = scores.HSOff.getFullListSize(2);
        long total = scores.GetTotalEarned(null);
        var onlineEntry = new TopScoreEntry[1];
        try
        {
            scores.AddEndGameData(PlayerIndex.Two, 0, 100000, true);
            // A one-slot page finds Scorer's entry in online list 9, which reads 1 after this
            // first win and 2 after the next Easy win below.
            scores.HSOn.fillPageThatContainsGamertagFromFullList(9, onlineEntry, "Scorer");
            Assert.Equal(1, onlineEntry[0].Score);
            // Online list 7 holds the run's own score of 100000.
            scores.HSOn.fillPageThatContainsGamertagFromFullList(7, onlineEntry, "Scorer");
            Assert.Equal(100000, onlineEntry[0].Score);
            Assert.Equal(won + 1, scores.HSOff.getFullListSize(0));
            Assert.Equal(total + 100000, scores.GetTotalEarned(null));
            // Offline gamertags carry a six-character prefix before the gamer's name, so
            // Substring(6) recovers it from the newest entry in date order.
            Assert.Equal("Scorer", scores.DateSortedOfflineEasy.Last().Gamertag.Substring(6));
            Assert.Equal([5], MyScores.NewMedals);

            MyScores.NewUnlocks.Clear();
            // Worked example: if the total after the win is 130000 and the first unlock level
            // above it is 150000, next is that level's index and toNext is 20000, so the lost run
            // lands the total exactly on the level.
            int next = Array.FindIndex(MyScores.UnlockLevels, level => level > total + 100000);
            int toNext = (int)(MyScores.UnlockLevels[next] - total - 100000);

            // A lost run goes to offline list 2 rather than the won list, but its score still adds
            // to the lifetime total.
            scores.AddEndGameData(PlayerIndex.Two, 0, toNext, false);
            Assert.Equal(lost + 1, scores.HSOff.getFullListSize(2));
            Assert.Equal(won + 1, scores.HSOff.getFullListSize(0));
            Assert.Equal(MyScores.UnlockLevels[next], scores.GetTotalEarned(null));
            // The per-gamertag total counts only this gamer's runs, 100000 plus toNext, while the
            // null total covers all gamers.
            Assert.Equal(100000 + toNext, scores.GetTotalEarned("Scorer"));
            // Reaching a level exactly is enough to queue its unlock, and only that one index is
            // queued.
            Assert.Equal([next], MyScores.NewUnlocks);

            scores.AddEndGameData(PlayerIndex.Two, 0, 1, true);
            scores.HSOn.fillPageThatContainsGamertagFromFullList(9, onlineEntry, "Scorer");
            Assert.Equal(2, onlineEntry[0].Score);

            // The first Hard win counts the Hard runs alone.
            scores.AddEndGameData(PlayerIndex.Two, 1, 1, true);
            scores.HSOn.fillPageThatContainsGamertagFromFullList(10, onlineEntry, "Scorer");
            Assert.Equal(1, onlineEntry[0].Score);
        }
        finally { Gamer.SignedInGamers[PlayerIndex.Two] = null; }

        // Both are announced once the player is back in the menus.
        fixture.BackToTitle();
        // The title holds three screens afterwards: itself plus one message for each queued
        // announcement, and the medal queue is drained.
        TitleScreen.AddNotificationMessages(fixture.Screens);
        Assert.Equal(3, fixture.Screens.ScreenCount);
        Assert.Empty(MyScores.NewMedals);
        // Returning to the title again removes those messages before the next test.
        fixture.BackToTitle();
    });

    [Fact]
    public void AHundredWonRunsEarnTheMedal() => fixture.Run(() =>
    {
        // A fresh MyScores with its own containers keeps this count apart from the shared
        // instance; offline has four lists of up to 1000 entries.
        var scores = new MyScores { HSOff = new TopScoreListContainer(4, 1000), HSOn = new TopScoreListContainer(14, 1000) };
        // The 99 entries alternate between offline lists 0 and 1, giving 50 and 49; medal 4 counts
        // both lists together, so it appears only when the hundredth entry lands in list 1.
        for (int i = 0; i < 99; i++)
            scores.HSOff.addEntry(i % 2, new TopScoreEntry("run" + i, 1));
        Assert.False(scores.HasMedal(4));
        scores.HSOff.addEntry(1, new TopScoreEntry("run99", 1));
        Assert.True(scores.HasMedal(4));
    });

    /// <summary>
    /// Opens the music setting screen, presses Up for on or Down for off and confirms with Enter.
    /// It then checks that the saved MusicEnabled value is even for on and odd for off, and that
    /// the player volume matches.
    /// </summary>
    private static void chooseMusic(ScreenManager screens, bool on)
    {
        var music = new MusicSettingScreen();
        screens.AddScreen(music, null);
        music.HandleInput(GameFixture.Press(on ? Keys.Up : Keys.Down));
        music.HandleInput(GameFixture.Press(Keys.Enter));
        Assert.Equal(on ? 0 : 1, MyScores.Inst.GetSavedSetting(SavedSettings.MusicEnabled, 0) % 2);
        Assert.Equal(on ? MusicSettingScreen.EnabledVolume : 0, MediaPlayer.Volume);
    }

    [Fact]
    public void MusicCanBeTurnedOffOnAndOffAgain() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        chooseMusic(fixture.Screens, false);
        chooseMusic(fixture.Screens, true);
        // RestartTrack follows the saved setting: the volume stays at EnabledVolume after music is
        // turned on and at 0 after it is turned off.
        Game1.RestartTrack();
        Assert.Equal(MusicSettingScreen.EnabledVolume, MediaPlayer.Volume);
        chooseMusic(fixture.Screens, false);
        Game1.RestartTrack();
        Assert.Equal(0, MediaPlayer.Volume);
        fixture.BackToTitle();
    });

    [Fact]
    public void TheFullGameSavesScoresForTheNextStartWhileTheTrialWritesNothing() => fixture.Run(() =>
    {
        Gamer.SignedInGamers[PlayerIndex.Three] = new SignedInGamer("Saver", PlayerIndex.Three);
        // With trial mode off, the Hard win is written to hsf.dat; the finally block turns trial
        // mode back on, as the other tests expect.
        Guide.SimulateTrialMode = false;
        try { MyScores.Inst.AddEndGameData(PlayerIndex.Three, 1, 1234, true); }
        finally { Guide.SimulateTrialMode = true; }
        // These bytes are the reference: the trial-mode lost run that follows must leave the file
        // identical.
        byte[] saved = savedBytes("hsf.dat");
        try { MyScores.Inst.AddEndGameData(PlayerIndex.Three, 0, 4321, false); }
        finally { Gamer.SignedInGamers[PlayerIndex.Three] = null; }
        Assert.Equal(saved, savedBytes("hsf.dat"));

        // A second MyScores loading from isolated storage shows what the next start would read.
        var next = new MyScores();
        next.LoadData(fixture.Game);
        // Taking next.SyncMgr out of the game's components keeps this extra instance's sync
        // manager out of the update loop.
        fixture.Game.Components.Remove(next.SyncMgr);
        Assert.Contains(next.DateSortedOfflineHard, e => e.Score == 1234 && e.Gamertag.EndsWith("Saver"));
        Assert.True(next.HSOn.getFullListSize(6) > 0);
    });

    /// <summary>
    /// Reads a whole isolated-storage file into memory so two saves can be compared byte for byte;
    /// both streams are disposed on return.
    /// </summary>
    private static byte[] savedBytes(string name)
    {
        using var iso = Util.Utils.GetIso();
        using var file = iso.OpenFile(name, FileMode.Open);
        var bytes = new MemoryStream();
        file.CopyTo(bytes);
        return bytes.ToArray();
    }

    [Fact]
    public void ANewWeekClearsTheDayAndWeekListsAndKeepsTheirTopTenForTheMedals() => fixture.Run(() =>
    {
        // Speedy enters online lists 1, 2 and 0, each with a score of 10.
        var online = new TopScoreListContainer(14, 100);
        online.addEntry(1, new TopScoreEntry("Speedy", 10));
        online.addEntry(2, new TopScoreEntry("Speedy", 10));
        online.addEntry(0, new TopScoreEntry("Speedy", 10));
        var offline = new TopScoreListContainer(4, 100);
        // Offline list 3 keeps the last save date as an entry keyed by SavedSettings.LastSaveDate
        // whose score is seconds since MyScores.EpochTime; eight days back puts that save in an
        // earlier week.
        offline.addEntry(3, new TopScoreEntry(SavedSettings.LastSaveDate.ToString(),
            (int)(DateTime.UtcNow.AddDays(-8) - MyScores.EpochTime).TotalSeconds));
        using (var iso = Util.Utils.GetIso())
        {
            using (var output = new BinaryWriter(iso.OpenFile("hso.dat", FileMode.Create))) online.save(output);
            using (var output = new BinaryWriter(iso.OpenFile("hsf.dat", FileMode.Create))) offline.save(output);
            // Deleting fmed.dat means any medal seen after loading was awarded by the load itself.
            if (iso.FileExists("fmed.dat")) iso.DeleteFile("fmed.dat");
        }

        var scores = new MyScores();
        scores.LoadData(fixture.Game);
        fixture.Game.Components.Remove(scores.SyncMgr);
        // After loading, lists 1 and 2 are empty and list 0 keeps Speedy; the cleared lists award
        // medal 1 but not medal 2.
        Assert.Equal(0, scores.HSOn.getFullListSize(1));
        Assert.Equal(0, scores.HSOn.getFullListSize(2));
        Assert.Equal(1, scores.HSOn.getFullListSize(0));
        Assert.True(scores.HasMedal(1));
        Assert.False(scores.HasMedal(2));
    });
}
