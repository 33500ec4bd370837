using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FiskalClif.Gameplay
{
    /// <summary>
    /// One tenth of the screen's width, ten to a unit of distance: the road's width and centre as
    /// fractions of the screen height, and the items that lie on it. Money and items are handed out
    /// as (lateral position, distance).
    /// </summary>
    class TrackPiece
    {
        public readonly float Width, Offset;
        public TrackItem[] Items = null;

        public TrackPiece(float width, float offset)
        {
            Width = width;
            Offset = offset;
        }

        public float Left { get { return Offset - Width / 2; } }
        public float Right { get { return Offset + Width / 2; } }

        /// <summary>
        /// Adds the piece's money: a line of coins, more of them at higher speed classes, and bills
        /// from speed class 6 on. The same piece and speed class always give the same money.
        /// </summary>
        public void GetMoney(int pieceIndex, float distance, byte speedClass, List<Vector2> coins, List<Vector2> bills)
        {
            float lane = Left + Width * (0.2f + 0.6f * (pieceIndex * 37 % 11) / 10f);
            int coinCount = 1 + speedClass / 2;
            for (int i = 0; i < coinCount; i++)
                coins.Add(new Vector2(lane, distance + i * 0.1f / coinCount));
            for (int i = 0; i < (speedClass - 4) / 2; i++)
                bills.Add(new Vector2(Offset + (lane < Offset ? 0.1f : -0.1f) * Width, distance + (i + 0.5f) * 0.05f));
        }

        public void GetItems(float distance, List<TrackPickup> items)
        {
            foreach (TrackItem item in Items)
                items.Add(new TrackPickup(item.Id, new Vector2(item.Position, distance)));
        }
    }

    /// <summary>
    /// An item lying on a piece: its id (a..z in the track file are 0..25) and lateral position.
    /// </summary>
    class TrackItem
    {
        public readonly int Id;
        public readonly float Position;

        public TrackItem(int id, float position)
        {
            Id = id;
            Position = position;
        }
    }

    /// <summary>
    /// An item handed out to the race, at (lateral position, distance).
    /// </summary>
    struct TrackPickup
    {
        public readonly int ItemId;
        public readonly Vector2 Location;

        public TrackPickup(int itemId, Vector2 location)
        {
            ItemId = itemId;
            Location = location;
        }
    }
}
