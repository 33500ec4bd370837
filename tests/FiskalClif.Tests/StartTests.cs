/*
 * Checks that the shared game has loaded both tracks, both stories, four ads and both score
 * containers, and that the title screen it opens on moves to the main menu only after its intro.
 */
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FiskalClif.Tests;

[Collection("Game")]
public class StartTests(GameFixture fixture)
{
    [Fact]
    public void TheGameLoadsEverythingAndOpensOnTheTitleScreen() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        Assert.NotNull(Game1.EasyTrack);
        Assert.NotNull(Game1.HardTrack);
        Assert.NotEmpty(Game1.story.Scenes);
        Assert.NotEmpty(Game1.hardStory.Scenes);
        Assert.Equal(4, Game1.AdComp.Ads.Length);
        Assert.NotNull(MyScores.Inst.HSOn);
        Assert.NotNull(MyScores.Inst.HSOff);
        var title = Assert.IsType<TitleScreen>(fixture.Top);
        fixture.Frames(3);

        // Start does nothing during the intro, and opens the main menu after it.
        title.HandleInput(GameFixture.Press(Keys.Enter));
        Assert.IsType<TitleScreen>(fixture.Top);
        // An update with four seconds elapsed ends the intro.
        title.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(4)), false, false);
        title.HandleInput(GameFixture.Press(Keys.Enter));
        Assert.IsType<MainMenuScreen>(fixture.Top);
    });
}
