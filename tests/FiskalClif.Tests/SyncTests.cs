/*
 * Runs two OnlineDataSyncManager instances against each other in one process. Each is bound to a
 * signed-in gamer and its own TopScoreListContainer, and they are stepped with alternating Update
 * calls of one sixtieth of a second. A manager starts disabled and is enabled by start; within a
 * few frames the two exchange entries, tag bytes included. stop either calls back at once or waits
 * for the transfer to end. The last test checks that the trial starts no sync and that the upsell
 * screen asks the game to exit.
 */
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FiskalClif.Tests;

[Collection("Game")]
public class SyncTests(GameFixture fixture)
{
    private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

    /// <summary>
    /// Builds three lists of up to 100 entries; list 2 carries two tag bytes, the score's low byte
    /// and then 7, so a transfer can be checked for tags.
    /// </summary>
    private static TopScoreListContainer lists(string gamertag, int score)
    {
        var hs = new TopScoreListContainer(3, 100);
        hs.SetTagCount(2, 2);
        hs.addEntry(0, new TopScoreEntry(gamertag, score));
        hs.addEntry(2, new TopScoreEntry(gamertag, score, [(byte)score, 7]));
        return hs;
    }

    /// <summary>
    /// Fills a one-slot page with the gamertag's entry, which is null when the gamertag is absent.
    /// </summary>
    private static TopScoreEntry find(TopScoreListContainer hs, int list, string gamertag)
    {
        var page = new TopScoreEntry[1];
        hs.fillPageThatContainsGamertagFromFullList(list, page, gamertag);
        return page[0];
    }

    [Fact]
    public void TwoPlayersEndUpWithEachOthersEntries() => fixture.Run(() =>
    {
        TopScoreListContainer ann = lists("Ann", 5), bob = lists("Bob", 9);
        var annSync = new OnlineDataSyncManager(MyScores.ScoreVersion, fixture.Game);
        var bobSync = new OnlineDataSyncManager(MyScores.ScoreVersion, fixture.Game);
        Assert.False(annSync.Enabled);
        annSync.start(new SignedInGamer("Ann", PlayerIndex.One), ann);
        bobSync.start(new SignedInGamer("Bob", PlayerIndex.Two), bob);
        annSync.Update(Frame);
        bobSync.Update(Frame);
        annSync.Update(Frame);

        // An entry added while the transfer runs goes along.
        ann.addEntry(0, new TopScoreEntry("Late", 3), annSync);
        // Ten more rounds of alternating frames let the transfer finish in both directions.
        for (int i = 0; i < 10; i++)
        {
            bobSync.Update(Frame);
            annSync.Update(Frame);
        }

        foreach (var hs in new[] { ann, bob })
        {
            // Both containers end with the same list 0 order, Bob's 9 above Ann's 5, and with both
            // tag pairs intact in list 2.
            Assert.Equal(["Bob", "Ann"], new[] { find(hs, 0, "Bob"), find(hs, 0, "Ann") }.Select(e => e.Gamertag));
            Assert.Equal([9, 7], find(hs, 2, "Bob").Tags);
            Assert.Equal([5, 7], find(hs, 2, "Ann").Tags);
        }
        Assert.NotNull(find(bob, 0, "Late"));
        annSync.stop(() => { }, true);
        bobSync.stop(() => { }, true);
    });

    [Fact]
    public void StopCallsBackAtOnceWhenIdleAndAfterTheTransferOtherwise() => fixture.Run(() =>
    {
        var idle = new OnlineDataSyncManager(MyScores.ScoreVersion, fixture.Game);
        bool stopped = false;
        // With no transfer running, stop calls the callback before it returns.
        idle.stop(() => stopped = true, false);
        Assert.True(stopped);

        var host = new OnlineDataSyncManager(MyScores.ScoreVersion, fixture.Game);
        var guest = new OnlineDataSyncManager(MyScores.ScoreVersion, fixture.Game);
        TopScoreListContainer hostLists = lists("Host", 1), guestLists = lists("Guest", 2);
        host.start(new SignedInGamer("Host", PlayerIndex.One), hostLists);
        guest.start(new SignedInGamer("Guest", PlayerIndex.Two), guestLists);
        host.Update(Frame);
        guest.Update(Frame);
        host.Update(Frame);

        stopped = false;
        // During a transfer the callback is held back and the manager stays enabled until the
        // exchange finishes, which the loop allows up to ten rounds for.
        host.stop(() => stopped = true, false);
        Assert.False(stopped);
        Assert.True(host.Enabled);
        for (int i = 0; i < 10 && !stopped; i++)
        {
            guest.Update(Frame);
            host.Update(Frame);
        }
        Assert.True(stopped);
        // Once stopped, the manager is disabled, its HostGamer is cleared and the guest's entry
        // has arrived.
        Assert.False(host.Enabled);
        Assert.Null(host.HostGamer);
        Assert.NotNull(find(hostLists, 0, "Guest"));
        guest.stop(() => { }, true);
    });

    [Fact]
    public void TheTrialStartsNoSyncAndTheUpsellScreenEndsTheGame() => fixture.Run(() =>
    {
        Gamer.SignedInGamers[PlayerIndex.One] = new SignedInGamer("Racer", PlayerIndex.One);
        // In the trial, BeginScoreSync leaves the sync manager disabled even for a signed-in
        // gamer.
        try { MyScores.Inst.BeginScoreSync(PlayerIndex.One); }
        finally { Gamer.SignedInGamers[PlayerIndex.One] = null; }
        Assert.False(MyScores.Inst.SyncMgr.Enabled);

        fixture.BackToTitle();
        var upsell = new ExitUpsellScreen();
        fixture.Screens.AddScreen(upsell, null);
        // Game keeps its exit request in the private _shouldExit field; it is read by reflection
        // and reset so the shared game keeps running.
        var shouldExit = typeof(Game).GetField("_shouldExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        upsell.HandleInput(GameFixture.Press(Keys.Escape));
        Assert.True((bool)shouldExit.GetValue(fixture.Game));
        shouldExit.SetValue(fixture.Game, false);
        fixture.BackToTitle();
    });
}
