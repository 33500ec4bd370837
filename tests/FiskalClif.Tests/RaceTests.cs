/*
 * Tests that touch the game go through fixture.Run, so they run on the fixture's game thread; the
 * track-piece and car-effect tests run on the test thread. The two race tests push a
 * GameplayScreen and step it by calling its Update and HandleInput directly instead of letting the
 * game loop drive it.
 */
using FiskalClif.Gameplay;
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FiskalClif.Tests;

[Collection("Game")]
public class RaceTests(GameFixture fixture)
{
    /// <summary>
    /// Each step passes one sixtieth of a second as elapsed time, so a race advances by the same
    /// fixed amount per call.
    /// </summary>
    private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

    [Fact]
    public void BothTracksLoadAndMalformedTracksAreRefused() => fixture.Run(() =>
    {
        Assert.Equal("Easy Street", Game1.EasyTrack.TrackName);
        Assert.Equal("Cliff Hanger", Game1.HardTrack.TrackName);
        // Samples y from 0 up to 4 in steps of 0.1; at each sample the hard track must be narrower
        // than the easy one.
        for (float y = 0; y < 4; y += 0.1f)
        {
            Assert.True(Game1.HardTrack.GetRightEdge(y) - Game1.HardTrack.GetLeftEdge(y) <
                Game1.EasyTrack.GetRightEdge(y) - Game1.EasyTrack.GetLeftEdge(y));
            Assert.InRange(Game1.EasyTrack.GetLeftEdge(y), 0, 1);
        }

        string file = Path.GetTempFileName();
        foreach (string piece in new[] { "k0", "z0", "kk", "a0a" })
        {
            File.WriteAllLines(file, ["Test", "road", "k0....c", piece]);
            if (piece == "k0")
                new Track(file, fixture.Game);
            else
                Assert.Contains("Line 3", Assert.ThrowsAny<Exception>(() => new Track(file, fixture.Game)).Message);
        }
    });

    [Fact]
    public void APiecePaysTheSameEachTimeAndMoreAtHigherSpeeds()
    {
        var piece = new TrackPiece(0.5f, 0.5f);
        int previous = -1;
        for (byte speedClass = 0; speedClass < 10; speedClass++)
        {
            var coins = new List<Vector2>();
            var bills = new List<Vector2>();
            // GetMoney appends to the same lists twice with the same arguments, so the second half
            // of the coins must equal the first half.
            piece.GetMoney(7, 0.3f, speedClass, coins, bills);
            piece.GetMoney(7, 0.3f, speedClass, coins, bills);
            Assert.Equal(coins.Take(coins.Count / 2), coins.Skip(coins.Count / 2));
            Assert.All(coins.Concat(bills), m => Assert.InRange(m.X, piece.Left, piece.Right));
            Assert.Equal(speedClass >= 6, bills.Count > 0);
            // A bill counts as 100 coins, and the total must never drop as speedClass rises.
            int money = coins.Count + 100 * bills.Count;
            Assert.True(money >= previous);
            previous = money;
        }
        Assert.True(previous > 2 * 100);
    }

    [Fact]
    public void PickupEffectsApplyAndWearOff()
    {
        var car = new Car(0.175f, 1);
        car.Speed = 2;
        car.Effects.Add(new InflationEffect(car));
        car.Effects.Add(new RedTapeEffect(car));
        car.Effects.Add(new RedTapeEffect(car));
        car.Effects.Add(new FlagEffect(car));
        car.Effects.Add(new LawEffect(car));
        car.Effects.Add(new OilSpillEffect(car));
        byte boosted = car.SpeedClass;
        Assert.True(car.ReverseWheels);
        Assert.True(car.ExtraWidth > 0);

        car.UpdateEffects(1);
        Assert.True(car.Speed < 0.3f);
        Assert.NotEqual(0, car.Momentum);
        Assert.Equal(6, car.Effects.Count);
        Assert.All(car.Effects, e => Assert.InRange(e.CompletionRatio, 0.01f, 0.99f));

        // Index 2 is the second RedTapeEffect; one effect is removed by hand, and the later
        // updates must clear the other five.
        car.Effects.RemoveAt(2);
        car.UpdateEffects(6);
        Assert.False(car.ReverseWheels);
        car.UpdateEffects(10);
        Assert.Empty(car.Effects);
        Assert.Equal(0, car.SpeedBonus);
        Assert.Equal(0, car.ExtraWidth);
        Assert.True(car.SpeedClass < boosted);
    }

    private GameplayScreen startRace()
    {
        fixture.BackToTitle();
        var race = new GameplayScreen(0, PlayerIndex.One);
        fixture.Screens.AddScreen(race, PlayerIndex.One);
        for (int i = 0; i < 200; i++)
            race.Update(Frame, false, false);
        return race;
    }

    [Fact]
    public void ARaceThatLastsTheTimeEndsInSuccess() => fixture.Run(() =>
    {
        var race = startRace();
        // One update with three minutes elapsed, then a normal frame, must leave a SuccessScreen
        // on top and the race removed.
        race.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMinutes(3)), false, false);
        race.Update(Frame, false, false);
        Assert.IsType<SuccessScreen>(fixture.Top);
        Assert.DoesNotContain(race, fixture.Screens.GetScreens());
        // Frames calls Run from inside Run, which runs inline on the game thread instead of
        // waiting on itself.
        fixture.Frames(1);
        Assert.Null(TitleScreen.GPScreen);
        fixture.BackToTitle();
    });

    [Fact]
    public void ACarThatLeavesTheRoadEndsInDeathAndALostRun() => fixture.Run(() =>
    {
        int lost = MyScores.Inst.HSOff.getFullListSize(2);
        MyScores.NewMedals.Clear();
        MyScores.NewUnlocks.Clear();
        var race = startRace();
        // Press leaves the last states empty, so Up counts as a new press on every call; the loop
        // stops once the race is no longer on top.
        var steer = GameFixture.Press(Keys.Up);
        for (int i = 0; i < 2000 && fixture.Top == race; i++)
        {
            race.HandleInput(steer);
            race.Update(Frame, false, false);
        }
        Assert.IsType<DeathScreen>(fixture.Top);
        Assert.Equal(lost + 1, MyScores.Inst.HSOff.getFullListSize(2));
        // Sixty frames pass before the Enter press, and ten more before the check for the title
        // screen.
        fixture.Frames(60);
        fixture.Top.HandleInput(GameFixture.Press(Keys.Enter));
        fixture.Frames(10);
        Assert.IsType<TitleScreen>(fixture.Top);
    });
}
