/*
 * Event data naming which player's controller raised an event; the index is fixed at construction
 * and only read afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace ScreenManagement
{
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// No setter, so handlers cannot change the index.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
