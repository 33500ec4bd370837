/*
 * Keeps an ordered list of screens, where the last entry is the topmost, and drives them once per
 * frame. Update walks the list from the top down so that only the first visible screen receives
 * input, and every screen under a non-popup learns that it is covered. Draw walks the list from
 * the bottom up so that the topmost screen paints last. Screens added before LoadContent have
 * their content loaded there, and screens added afterwards load at once. Screens share the
 * manager's sprite batch, default font and a 1x1 white pixel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace ScreenManagement {
  /// <summary>
  /// The screen manager is a component which manages one or more GameScreen
  /// instances. It maintains a stack of screens, calls their Update and Draw
  /// methods at the appropriate times, and automatically routes input to the
  /// topmost active screen.
  /// </summary>
  public class ScreenManager : DrawableGameComponent {
    /// <summary>
    /// Loaded in LoadContent only when Font is still null, so a caller can assign Font first and
    /// this asset is never read.
    /// </summary>
    public static string DefaultFontAsset = "smgr-font"; //MUST BE CONTENT BUILDER ITEM NAME

    /// <summary>
    /// Set by LoadContent and never cleared; it decides whether AddScreen and RemoveScreen load or
    /// unload a screen's content at once.
    /// </summary>
    private bool isLoaded = false;
    /// <summary>
    /// Makes UnloadContent run its loop at most once.
    /// </summary>
    private bool isUnloaded = false;
    public readonly InputState Input = new InputState();
    private readonly List<GameScreen> screens = new List<GameScreen>();
    /// <summary>
    /// Per-frame copy of the screens, consumed from the end in Update, so screens added during a
    /// frame get their first update on the next frame.
    /// </summary>
    private readonly List<GameScreen> screensToUpdate = new List<GameScreen>();
    private string name;
    private Texture2D sharedPixel = null;
    private SpriteBatch spriteBatch;    // A default SpriteBatch shared by all the screens.
    private SpriteFont font;    // A default font shared by all the screens.

    /// <summary>
    /// Constructs a new screen manager component.
    /// </summary>
    public ScreenManager(Game game) : base(game) { }

    #region Properties

    public string Name {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// How many screens are in this manager?
    /// </summary>
    public int ScreenCount { get { return screens.Count; } }

    /// <summary>
    /// Gets the pixel.
    /// </summary>
    /// <value>The pixel.</value>
    public Texture2D Pixel { get { return sharedPixel; } }

    /// <summary>
    /// Gets or sets the SpriteBath share by all screens
    /// </summary>
    /// <value>The sprite batch.</value>
    public SpriteBatch SpriteBatch { get { return spriteBatch; } private set { spriteBatch = value; } }

    /// <summary>
    /// Gets or sets the default font.
    /// </summary>
    /// <value>The font.</value>
    public SpriteFont Font { get { return font; } set { font = value; } }

    #endregion

    /// <summary>
    /// Gets all screens. IMPORTANT: Do not modify this array. It is only constructed each time you call it.
    /// </summary>
    /// <returns></returns>
    public GameScreen[] GetScreens() {
      // Copies the list, so changes to the returned array do not touch the manager.
      return screens.ToArray();
    }

    /// <summary>
    /// Adds a new screen to the screen manager.
    /// </summary>
    /// <param name="screen">The screen.</param>
    /// <param name="controllingPlayer">The controlling player.</param>
    public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer) {
      // AddScreen resets the exiting flag and the transition state, so a screen instance that
      // exited earlier starts fresh when it is added again.
      screen.ControllingPlayer = controllingPlayer;
      screen.Owner = this;
      screen.IsExiting = false;
      screen.ScreenState = ScreenState.TransitionOn;

      // Before the manager has loaded, LoadContent loads this screen later together with the
      // others.
      if (isLoaded) {
        screen.LoadContent();
      }

      // Appended last, so the new screen becomes the topmost for input and is drawn over the rest.
      screens.Add(screen);
    }

    /// <summary>
    /// Removes a screen from the screen manager. You should normally
    /// use GameScreen.ExitScreen instead of calling this directly, so
    /// the screen can gradually transition off rather than just being
    /// instantly removed.
    /// </summary>
    /// <param name="screen">The screen.</param>
    public void RemoveScreen(GameScreen screen) {
      if (isLoaded)
        screen.UnloadContent();

      // Also dropped from the pending list, so a screen removed partway through Update is not
      // updated later in that same frame.
      screens.Remove(screen);
      screensToUpdate.Remove(screen);
    }

    /// <summary>
    /// Expensive, but useful method: returns a comma-delimited list of GameScreens in this manager.
    /// </summary>
    /// <returns></returns>
    public string TraceScreens() {
      // For example, a manager named "Main" holding a title screen under a pause menu gives "SMgr:
      // Main, TitleScreen, PauseMenu", listed from bottom to top.
      List<string> res = new List<string>();
      res.Add("SMgr: " + Name);
      foreach (GameScreen scr in screens)
        res.Add(scr.GetType().Name);
      return String.Join(", ", res.ToArray());
    }

    /// <summary>
    /// Updates all screens managed by the screen manager.
    /// </summary>
    public override void Update(GameTime gameTime) {
      // Input is read once per frame, before any screen runs, so every screen sees the same
      // snapshot.
      Input.Update();
      screensToUpdate.Clear();

      foreach (GameScreen screen in screens)
        screensToUpdate.Add(screen);

      // While the platform Guide is showing, focus starts out as taken, so no screen handles input
      // during that frame.
      bool otherScreenHasFocus = Guide.IsVisible;
      bool coveredByOtherScreen = false;

      while (screensToUpdate.Count > 0) {
        // Pop the topmost screen off the waiting list.
        GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

        screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

        screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        // A hidden screen neither takes focus nor covers the screens beneath it.
        if (screen.ScreenState == ScreenState.Hidden) continue;
        
        if (!otherScreenHasFocus) {
          // The topmost visible screen takes focus even when it is not ready for input, which
          // keeps input from reaching the screens below it during its transition.
          if (screen.ScreenState == ScreenState.Active || (screen.ScreenState == ScreenState.TransitionOn && screen.AcceptInputImmediately))
            screen.HandleInput(Input);

          // After the first visible screen, none of the screens below it receive input this frame.
          otherScreenHasFocus = true;
        }

        // If this is a popup screen that isn't wholly hidden, then don't allow screens behind it to update.
        if (!screen.IsPopup)
          coveredByOtherScreen = true;
      }
    }

    /// <summary>
    /// Tells each screen to draw itself.
    /// </summary>
    public override void Draw(GameTime gameTime) {
      // Walks from the bottom to the top, so each screen draws over the ones beneath it.
      foreach (GameScreen screen in screens) {
        if (screen.ScreenState == ScreenState.Hidden)
          continue;

        screen.Draw(gameTime);
      }
    }

    /// <summary>
    /// Loads graphics content.
    /// </summary>
    protected override void LoadContent() {
      if (isLoaded)
        throw new InvalidOperationException("Don't call LoadContent twice.");
      isLoaded = true;

      if (sharedPixel == null) {
        // The 1x1 white texture can be stretched and tinted to draw solid rectangles.
        sharedPixel = new Texture2D(Game.GraphicsDevice, 1, 1);
        sharedPixel.SetData<Color>(new Color[] { Color.White });
      }

      //Automatically load our default font
      if (Font == null)
        Font = Game.Content.Load<SpriteFont>(DefaultFontAsset);

      SpriteBatch = new SpriteBatch(Game.GraphicsDevice);
      foreach (GameScreen screen in screens)
        screen.LoadContent();
    }

    /// <summary>
    /// Unloads graphics content for all screens managed by the screen manager.
    /// </summary>
    protected override void UnloadContent() {
      if (isUnloaded) return;
      isUnloaded = true;

      foreach (GameScreen screen in screens)
        screen.UnloadContent();
    }

    /// <summary>
    /// String representation
    /// </summary>
    public override string ToString() {
      // With name "Main" the result ends in "(Main)"; with no name, only the base text is
      // returned.
      return base.ToString() + ((name == null) ? "" : "(" + name + ")");
    }
  }
}
