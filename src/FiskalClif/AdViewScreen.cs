/*
 * Hosts an ad viewer component as a screen. On the first update where the screen is active and not
 * exiting, it enables and shows the component and adds it to the game's components. Once the
 * component has hidden itself, the screen exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Util;

namespace FiskalClif
{
	class AdViewScreen : GameScreen
	{
		readonly UnAdComp AdComp;
		public AdViewScreen(PlayerIndex pi, UnAdComp adComp)
			: base()
		{
			AdComp = adComp;
			TransitionOnTime = TransitionOffTime = Utils.QuarterSecond;
			AdComp.ControllingPlayer = pi;
		}
		/// <summary>
		/// Guards the add so the component is registered with the game only once.
		/// </summary>
		bool added = false;
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			if (ScreenState == ScreenManagement.ScreenState.Active && !IsExiting)
			{
				if (!added)
				{
					AdComp.Enabled = AdComp.Visible = added = true;
					Owner.Game.Components.Add(AdComp);
				}
				else if (!AdComp.Visible)
				{
					ExitScreen();
				}
			}
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
	}
}
