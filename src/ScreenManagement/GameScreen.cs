/*
 * The base of every screen the ScreenManager holds. Update runs the screen's transition: an exiting
 * screen transitions off and then removes itself from its Owner, a screen covered by another
 * transitions off until it is Hidden, and any other screen transitions on until it is Active.
 * TransitionPosition runs from 1 (fully off) to 0 (fully on).
 */
using System;
using Microsoft.Xna.Framework;

namespace ScreenManagement
{
    public abstract class GameScreen
    {
        private float transitionPosition = 1;
        private bool otherScreenHasFocus;

        #region Properties
        /// <summary>
        /// The manager that holds this screen; AddScreen sets it.
        /// </summary>
        public ScreenManager Owner { get; internal set; }

        /// <summary>
        /// The player whose input this screen reads, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// A popup doesn't cover the screens beneath it.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public bool IsExiting { get; protected internal set; }

        public ScreenState ScreenState { get; protected internal set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        public float TransitionPosition { get { return transitionPosition; } }

        public float TransitionAlpha { get { return 1f - transitionPosition; } }

        /// <summary>
        /// True while the screen has the focus and is transitioning on or active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Lets the manager hand this screen input while it is still transitioning on.
        /// </summary>
        public bool AcceptInputImmediately { get; protected set; }
        #endregion

        #region Methods
        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void HandleInput(InputState input) { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!updateTransition(gameTime, TransitionOffTime, 1))
                    Owner.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
                ScreenState = updateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            else
                ScreenState = updateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
        }

        /// <summary>
        /// Moves the transition one frame in the given direction, and says whether it is still under way.
        /// </summary>
        private bool updateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            transitionPosition += delta * direction;

            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Marks the screen as exiting and removes it at once when it has no transition off, else
        /// lets it transition off first.
        /// </summary>
        public void ExitScreen()
        {
            IsExiting = true;
            if (TransitionOffTime == TimeSpan.Zero)
                Owner.RemoveScreen(this);
        }
        #endregion
    }
}
