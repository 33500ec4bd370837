using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using FiskalClif;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Xunit;

namespace FiskalClif.Tests;

/// <summary>
/// One real Game1 for every test, on a thread of its own: MonoGame runs one Game at a time, and
/// its OpenGL context belongs to the thread that made it. Tests hand their work to that thread.
/// Saved scores go to a folder of the test run's own.
/// </summary>
public sealed class GameFixture : IDisposable
{
    private readonly BlockingCollection<Action> work = new();
    private readonly Thread thread;
    internal Game1 Game;
    internal ScreenManager Screens;

    public GameFixture()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("fiskalclif-tests").FullName);
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.Start();
        Run(() =>
        {
            Game = new Game1();
            Game.RunOneFrame();
            Screens = Game.Components.OfType<ScreenManager>().Single();
        });
    }

    /// <summary>
    /// Runs the action on the game's thread and rethrows what it throws.
    /// </summary>
    public void Run(Action action)
    {
        if (Thread.CurrentThread == thread)
        {
            action();
            return;
        }
        ExceptionDispatchInfo error = null;
        using var done = new ManualResetEventSlim();
        work.Add(() =>
        {
            try { action(); }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            done.Set();
        });
        done.Wait();
        error?.Throw();
    }

    public void Frames(int count) => Run(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); });

    internal GameScreen Top => Screens.GetScreens().Last();

    /// <summary>
    /// Closes every screen above the title screen, as at the start.
    /// </summary>
    public void BackToTitle() => Run(() =>
    {
        foreach (GameScreen screen in Screens.GetScreens().Skip(1))
            Screens.RemoveScreen(screen);
    });

    /// <summary>
    /// An input state in which the given keys have just been pressed on the keyboard.
    /// </summary>
    internal static InputState Press(params Keys[] keys)
    {
        var input = new InputState();
        for (int i = 0; i < InputState.MaxInputs; i++)
            input.CurrentKeyboardStates[i] = new KeyboardState(keys);
        return input;
    }

    public void Dispose() => work.CompleteAdding();
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
