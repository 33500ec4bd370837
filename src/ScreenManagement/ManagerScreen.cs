/*
 * Hosts a nested ScreenManager inside a screen and forwards the screen's update, draw, load and
 * unload calls to it, so the inner manager runs its own screens while this screen is active. The
 * inner manager is initialized in LoadContent and disposed in UnloadContent. Each frame its work
 * runs before the base screen logic.
 */
using Microsoft.Xna.Framework;

namespace ScreenManagement
{
    public class ManagerScreen : GameScreen 
    {
        #region Properties
        public readonly ScreenManager ScreenManager;
        #endregion
        #region Constructors
        public ManagerScreen(Game game)
        {
            ScreenManager = new ScreenManager(game);
        }
        #endregion
        #region Abstract Methods
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            ScreenManager.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.Draw(gameTime);
            base.Draw(gameTime);
        }

        public override void LoadContent()
        {
            ScreenManager.Initialize();
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            ScreenManager.Dispose();
            base.UnloadContent();
        }
        #endregion
    }
}
