/*
 * Drives the shared game's screen stack with keyboard input. InputState values from
 * GameFixture.Press go straight to a screen's HandleInput, and fixture.Frames advances the game so
 * transitions finish and exiting screens leave the ScreenManager. The tests walk from the title
 * through the main menu to the How-To pages, then cover menu wrap-around and cancel, message
 * boxes, the pause menu, the ad viewer and a scrolling menu inside a ManagerScreen. After each
 * step they check fixture.Top and the screen list.
 */
using FiskalClif.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Xunit;

namespace FiskalClif.Tests;

[Collection("Game")]
public class ScreenTests(GameFixture fixture)
{
    /// <summary>
    /// Each of these reports its key as down this frame and up in the last, which is what menus
    /// read as a new press.
    /// </summary>
    private static readonly InputState Enter = GameFixture.Press(Keys.Enter), Escape = GameFixture.Press(Keys.Escape),
        Up = GameFixture.Press(Keys.Up), Down = GameFixture.Press(Keys.Down);

    /// <summary>
    /// Returns to the title, advances it four seconds so its intro is over, presses Enter and waits
    /// 40 frames, leaving the main menu on top.
    /// </summary>
    private MenuScreen openMainMenu()
    {
        fixture.BackToTitle();
        var title = (TitleScreen)fixture.Top;
        title.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(4)), false, false);
        title.HandleInput(Enter);
        fixture.Frames(40);
        return (MenuScreen)fixture.Top;
    }

    [Fact]
    public void TitleLeadsThroughTheMainMenuToHowToAndItsPages() => fixture.Run(() =>
    {
        var menu = openMainMenu();
        Assert.Equal(["Play", "How-To", "Options", "Exit"], menu.MenuEntries.Select(e => e.Text));

        // Down from Play selects How-To, the second entry.
        menu.HandleInput(Down);
        menu.HandleInput(Enter);
        var howTo = Assert.IsType<InformationMenu>(fixture.Top);
        fixture.Frames(40);
        // Enter on the How-To menu's first entry opens its first InfoScreen page.
        howTo.HandleInput(Enter);
        var basics = Assert.IsType<InfoScreen>(fixture.Top);
        fixture.Frames(40);

        // Select moves on to the next page, which the How-To menu then selects.
        basics.HandleInput(Enter);
        fixture.Frames(40);
        Assert.IsType<InfoScreen>(fixture.Top);
        // The first page is removed rather than kept under the second, and the How-To menu's
        // selection has moved to its second entry.
        Assert.DoesNotContain(basics, fixture.Screens.GetScreens());
        Assert.Equal(1, howTo.SelectedIndex);

        fixture.Top.HandleInput(Escape);
        fixture.Frames(40);
        Assert.Same(howTo, fixture.Top);
    });

    [Fact]
    public void MenuSelectionWrapsAndCancelBacksOutOneScreen() => fixture.Run(() =>
    {
        var menu = openMainMenu();
        // Up from the first of four entries wraps to index 3, and Down from there wraps back to 0.
        menu.HandleInput(Up);
        Assert.Equal(3, menu.SelectedIndex);
        menu.HandleInput(Down);
        Assert.Equal(0, menu.SelectedIndex);

        // A key held since the last frame is no new press.
        var held = GameFixture.Press(Keys.Down);
        // Copying the current keyboard states into the last ones makes Down look held since the
        // previous frame.
        held.CurrentKeyboardStates.CopyTo(held.LastKeyboardStates, 0);
        menu.HandleInput(held);
        Assert.Equal(0, menu.SelectedIndex);

        menu.HandleInput(Enter);
        var play = Assert.IsType<PlayMenu>(fixture.Top);
        fixture.Frames(40);
        play.HandleInput(Escape);
        // Cancel only starts the exit: the menu stays in the manager until its transition has run,
        // which 30 frames cover.
        Assert.True(play.IsExiting);
        Assert.Contains(play, fixture.Screens.GetScreens());
        fixture.Frames(30);
        Assert.DoesNotContain(play, fixture.Screens.GetScreens());
        Assert.Same(menu, fixture.Top);
    });

    [Fact]
    public void MessageBoxesCloseOnSelectOrCancel() => fixture.Run(() =>
    {
        // The same box is tried with select and with cancel; each time it must close and leave the
        // title on top.
        foreach (var input in new[] { Enter, Escape })
        {
            fixture.BackToTitle();
            var box = new MessageBoxScreen("Hello");
            fixture.Screens.AddScreen(box, null);
            fixture.Frames(40);
            box.HandleInput(input);
            fixture.Frames(40);
            Assert.IsType<TitleScreen>(fixture.Top);
        }

        // A word wider than the box is cut onto the next line with no letter lost.
        var word = new string('W', 100);
        // MeasureTextBox rewraps the string in place for a width of 900; removing the inserted
        // newlines must give back all 100 letters.
        fixture.Game.Content.Load<SpriteFont>("mainfont2").MeasureTextBox(ref word, 900, 0);
        Assert.Equal(new string('W', 100), word.Replace(Environment.NewLine, ""));
    });

    [Fact]
    public void ThePauseMenuOpensOnEscapeOrWhenThePadIsUnplugged() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        var race = new GameplayScreen(0, PlayerIndex.One);
        fixture.Screens.AddScreen(race, PlayerIndex.One);

        // No pad at all, as on a PC played with the keys: no pause.
        race.HandleInput(GameFixture.Press(Keys.Up));
        // A keyboard press with no pad connected leaves the race on top.
        Assert.Same(race, fixture.Top);

        // A fresh InputState has no current pad; giving it a connected last pad state makes the
        // pad look just unplugged.
        var unplugged = new InputState();
        unplugged.LastGamePadStates[0] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
        // A GamePadState built from its parts reports itself connected, which the unplug check
        // depends on.
        Assert.True(unplugged.LastGamePadStates[0].IsConnected);
        race.HandleInput(unplugged);
        Assert.IsType<PauseMenu>(fixture.Top);

        // Enter on the pause menu's selected entry returns to the race within 10 frames.
        fixture.Top.HandleInput(Enter);
        fixture.Frames(10);
        Assert.Same(race, fixture.Top);
        race.HandleInput(Escape);
        Assert.IsType<PauseMenu>(fixture.Top);
    });

    [Fact]
    public void MoreGamesShowsTheAdViewerUntilItCloses() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        var options = new OptionsMenu(true);
        fixture.Screens.AddScreen(options, PlayerIndex.One);
        fixture.Frames(40);
        // Enter on the options menu's first entry opens the ad viewer.
        options.HandleInput(Enter);
        var adView = Assert.IsType<AdViewScreen>(fixture.Top);
        fixture.Frames(30);
        Assert.Contains(Game1.AdComp, fixture.Game.Components);
        Assert.True(Game1.AdComp.Visible);

        // Closing the viewer takes its component away and the screen with it, and tells its listeners.
        int closed = 0;
        // Counting OnClose calls checks that the event fires exactly once.
        Game1.AdComp.OnClose += (s, e) => closed++;
        Game1.AdComp.Close();
        fixture.Frames(30);
        Assert.Equal(1, closed);
        Assert.DoesNotContain(Game1.AdComp, fixture.Game.Components);
        Assert.DoesNotContain(adView, fixture.Screens.GetScreens());
        Assert.Same(options, fixture.Top);
    });

    [Fact]
    public void AScrollingMenuWithAnOptionEntryRunsInsideAManagerScreen() => fixture.Run(() =>
    {
        fixture.BackToTitle();
        // ManagerScreen has a ScreenManager of its own, and the menu goes into that inner manager
        // rather than the fixture's.
        var host = new ManagerScreen(fixture.Game);
        fixture.Screens.AddScreen(host, null);
        var menu = new ScrollingMenuScreen("Settings");
        var option = new MenuOptionEntry("Level", ["Easy", "Hard"]);
        menu.MenuEntries.Add(option);
        menu.MenuEntries.Add(new ScrollingMenuEntry("Back"));
        host.ScreenManager.AddScreen(menu, null);
        fixture.Frames(5);

        // Each select moves the option to its next value and wraps from the last to the first; the
        // entry text shows label and value.
        menu.HandleInput(Enter);
        Assert.Equal("Level: Hard", option.Text);
        menu.HandleInput(Enter);
        Assert.Equal("Level: Easy", option.Text);
        menu.HandleInput(Down);
        Assert.Equal(1, menu.SelectedIndex);
        fixture.Frames(5);
        // After the frames, the second entry sits below the first.
        Assert.True(menu.MenuEntries[1].Position.Y > menu.MenuEntries[0].Position.Y);
        fixture.Screens.RemoveScreen(host);
    });
}
