/*
 * Builds a scrolling track from a text file. The first line is the name, the second is a texture
 * asset, and each later piece line encodes a width, a vertical offset and item columns. Ten pieces
 * make one unit of yDist. Draw tiles twelve pieces across the screen and gathers money and items
 * from the far pieces into shared static lists, then draws them. AppendNewItems hands out pickups
 * once per newly reached piece, and GetLeftEdge and GetRightEdge report piece bounds. The
 * constructor sets the static ScreenSize, SS10 and Icons that DrawMoney and DrawItem depend on.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FiskalClif.Gameplay
{
    class Track
    {
        const bool DebugTrack = false;
        readonly Rectangle[] SourceRects = new Rectangle[20];
        public static Vector2 ScreenSize;
        public static Vector2 SS10;
        private static readonly Rectangle[] IconSourceRects = new Rectangle[30];
        public readonly string TrackName, TrackSourceFile;
        readonly Texture2D TrackSource;
        public static Texture2D Icons;
        readonly TrackPiece[] TrackPieces;

        private readonly float HeightRatio,HeightOffset;
        private static readonly List<Vector2> CoinTemp = new List<Vector2>(120);
        private static readonly List<Vector2> BillTemp = new List<Vector2>(100);
        private static readonly List<TrackPickup> ItemTemp = new List<TrackPickup>(80);
        int lastMoneyIx = 100;
        static readonly SpriteEffects[] FlipFX = new SpriteEffects[]{SpriteEffects.None, SpriteEffects.FlipVertically,
            SpriteEffects.FlipHorizontally, SpriteEffects.FlipVertically|SpriteEffects.FlipHorizontally};

        public Track(string file, Game owner)
        {
            List<TrackPiece> tp = new List<TrackPiece>();
            List<TrackItem> tilist = new List<TrackItem>();
            string line;
            using (StreamReader sr = new StreamReader(file))
            {
                #region read from text file
                // A blank track name aborts loading.
                if ((TrackName = sr.ReadLine()).Trim().Length < 1)
                    throw new System.Exception("No track name");
                // The second line is a content asset name, kept in TrackSourceFile.
                if ((TrackSource = owner.Content.Load<Texture2D>(TrackSourceFile = sr.ReadLine())) == null)
                    throw new System.Exception("Shouldnt happen");
                // Error messages report ix0 + 2, which is the zero-based index of the line within
                // the file, counting the name and texture lines.
                for (int ix0 = 0; !sr.EndOfStream; ix0++)
                {
                    if ((line = sr.ReadLine().Trim()).Length < 1)
                        System.Diagnostics.Debug.WriteLine("Line " + (ix0 + 2) + ": Empty");
                    else
                        if (line[0] == '#')
                            System.Diagnostics.Debug.WriteLine("Line " + (ix0 + 2) + ": Comment " + line);
                        else
                        {
                            // The first character must be 'a' to 'm' (the width code), and the
                            // second must be a digit or 'a' to 'i' (the offset code).
                            if (line[0] < 'a' || line[0] > 'm'
                                || ((line[1] < '0' || line[1] > '9')
                                    && (line[1] < 'a' || line[1] >= 'j')))
                                throw new System.Exception("Line " + (ix0 + 2) + " is malformed. Aborting: " + line);
                            // Width codes 'a' to 'm' map to 0 to 12. Digits give offsets 0 to 9,
                            // and letters 'a' to 'i' give -1 to -9.
                            int width = line[0] - 'a', offset = int.MinValue;
                            if (line[1] >= '0' && line[1] <= '9')
                                offset = line[1] - '0';
                            else
                                if (line[1] >= 'a' && line[1] < 'j')
                                    offset = -(1 + (line[1] - 'a'));
                            try
                            {
                                if (offset == int.MinValue)
                                    throw new System.Exception("Not caught above?!");
                                // For example, "e3" gives a width of 4/20 + 0.2 = 0.4 and an
                                // offset of 13/20 = 0.65. Widths therefore range from 0.2 to 0.8
                                // and offsets from 0.05 to 0.95.
                                TrackPiece p = new TrackPiece(width / 20f + 0.2f, (10 + offset) / 20f);
                                tilist.Clear();
                                // Every character after the first two is a column a tenth of a
                                // unit apart. A lowercase letter at index 7 places item 'x' - 'a'
                                // at 0.5, and that position must lie right of p.Left and no more
                                // than 0.001 past p.Right. Other characters only space the
                                // columns.
                                for (int ix1 = 2; ix1 < line.Length; ix1++)
                                    if (line[ix1] >= 'a' && line[ix1] <= 'z')
                                    {
                                        if (((ix1 - 2) / 10f) <= p.Left)
                                            throw new System.Exception("Item out of track bounds (L): " + line[ix1]);
                                        if (((ix1 - 2) / 10f) > (p.Right + 0.001f))
                                            throw new System.Exception("Item out of track bounds (R): " + line[ix1]);
                                        tilist.Add(new TrackItem(line[ix1] - 'a', (ix1 - 2) / 10f));
                                    }
                                // Pieces without letters get no Items array assigned here, and
                                // both AppendNewItems and Draw check Items for null before calling
                                // GetItems.
                                if (tilist.Count > 0)
                                    p.Items = tilist.ToArray();
                                tp.Add(p);
                            }
                            catch (System.Exception oh)
                            {
                                // Any piece error, including out-of-bounds items, is rethrown with
                                // the track name, line index and raw line text.
                                throw new System.Exception(TrackName + ": Line " + (ix0 + 2) + " " + oh.Message + ": " + line); 
                            }
                        }
                }
                // The last piece is repeated until the count is a multiple of 4; 10 pieces become
                // 12. Draw picks flips by the unwrapped ix modulo 4, so this keeps each piece's
                // flip unchanged when yDist wraps around the track.
                while (tp.Count % 4 != 0)
                    tp.Add(new TrackPiece(tp[tp.Count - 1].Width, tp[tp.Count - 1].Offset));
                TrackPieces = tp.ToArray();
                #endregion
            }
            ScreenSize = new Vector2(owner.GraphicsDevice.Viewport.Width, owner.GraphicsDevice.Viewport.Height);
            // SS10.X is the on-screen width of one piece, so ten pieces span the screen.
            // Constructing another Track overwrites these statics.
            SS10 = ScreenSize / 10;
            //get source rects for track
            for (int ix0 = 0; ix0 < 20; ix0++)
                SourceRects[ix0] = new Rectangle(128 * (ix0 - 4), 0, 128, TrackSource.Height);
            //src rects for icons
            for (int ix0 = 0; ix0 < IconSourceRects.Length; ix0++)
                IconSourceRects[ix0] = new Rectangle((ix0 % 5) * 128, (ix0 / 5) * 128, 128, 128);
            // HeightRatio times the screen height equals the texture height, and HeightOffset
            // centers the texture vertically.
            HeightRatio = TrackSource.Height / ScreenSize.Y;
            HeightOffset = (ScreenSize.Y - TrackSource.Height) / 2;
            Icons = owner.Content.Load<Texture2D>("icons");
        }

        /// <summary>
        /// If the car has progressed onto a new track piece, many new things will appear
        /// </summary>
        /// <param name="yDist">Car position</param>
        /// <param name="coins">Coins to be had</param>
        /// <param name="bills">Bills to be had</param>
        /// <param name="items">Items to be had</param>
        public void AppendNewItems(float yDist, byte speedClass,
            List<Vector2> coins, List<Vector2> bills, List<TrackPickup> items)
        {
            // yDist wraps at the track length, Length/10 units, because ten pieces make one unit.
            yDist %= TrackPieces.Length / 10f;
            // The target is two pieces past the one under yDist, so pickups appear ahead of the
            // car.
            int curIx = (int)(yDist * 10) + 2;
            // Repeated calls within the same piece add nothing; only crossing into a new piece
            // emits pickups.
            if (lastMoneyIx == curIx) return;
            lastMoneyIx = curIx;
            // This is the fractional progress through the current piece (0 to 1). The resulting (3
            // - d) * 0.1 matches the df Draw computes for the same piece when SS10.X is 128.
            float displacementFactor = (yDist * 10f % 1f);
            // This wraps indices that run past the end; with 12 pieces, a curIx of 13 becomes 1.
            int ix = (lastMoneyIx + TrackPieces.Length) % TrackPieces.Length;
            TrackPieces[ix].GetMoney(ix, (3 - displacementFactor) * 0.1f, speedClass, coins, bills);
            if(TrackPieces[ix].Items != null)
                TrackPieces[ix].GetItems((3 - displacementFactor) * 0.1f, items);

        }

        /// <summary>
        /// Renders track in a 3D tunnel style, focused at yDist
        /// </summary>
        public void Draw(SpriteBatch sb, float yDist, byte speedClass, SpriteFont debugFont)
        {
            // ix0 is the piece under yDist. Drawing starts one piece earlier (ix1) so the partly
            // scrolled-off piece still fills the left edge.
            yDist %= TrackPieces.Length / 10f;
            int ix0 = (int)(yDist * 10),
                ix1 = ix0 - 1;
            // This is the pixel scroll within one piece. On a 1280-wide screen, a yDist of 0.25
            // gives 320 % 128 = 64, which is half a piece.
            float yoff = yDist * ScreenSize.X % SS10.X;

            Rectangle dr = new Rectangle((int)(-yoff), 0,
                (int)SS10.X, (int)(HeightRatio * ScreenSize.Y));
            // The static lists are reused across frames and must be cleared before the pieces
            // refill them.
            CoinTemp.Clear();
            BillTemp.Clear();
            ItemTemp.Clear();
            // The loop draws twelve slots (ix - ix1 runs from 0 to 11), stepping dr.X by one piece
            // width each time.
            for (int ix = ix1; ix - ix1 <= 11; ix++, dr.X += (int)(SS10.X))
            {
                // The double modulo keeps pIx in range when ix is -1 at the start of the track.
                int pIx = ((ix % TrackPieces.Length) + TrackPieces.Length) % TrackPieces.Length;
                // An Offset of 0.5 sits centered; on a 720-pixel screen, an Offset of 0.65 moves
                // the piece down 108 pixels.
                dr.Y = (int)(HeightOffset + (TrackPieces[pIx].Offset - 0.5f) * ScreenSize.Y);
                // Source rect i starts at x = 128 * (i - 4), so a width of 0.2 selects index 4 (x
                // 0) and 0.8 selects index 16 (x 1536). The extra 0.001 stops float rounding from
                // dropping the index by one. Adding 4 before the modulo keeps the flip index
                // nonnegative when ix is -1.
                sb.Draw(TrackSource, dr, SourceRects[(int)(20.001f * TrackPieces[pIx].Width)], Color.White,
                    0, Vector2.Zero, FlipFX[(4 + ix) % 4], 0);
                // Only slots 4 to 11 contribute pickups here; nearer pieces add nothing to the
                // preview.
                if (ix - ix1 > 3)
                {
                    // df places the piece's pickups by its slot minus the scroll fraction, in
                    // tenths of the screen.
                    float df = (ix - ix1 - yoff / 128f) * 0.1f;
                    TrackPieces[pIx].GetMoney(pIx, df, speedClass, CoinTemp, BillTemp);
                    if (TrackPieces[pIx].Items != null)
                        TrackPieces[pIx].GetItems(df, ItemTemp);
                }
            }
            // Coins and bills are drawn interleaved by index until both lists are exhausted,
            // whatever their lengths.
            for (int ix = 0; ; ix++)
            {
                if (ix < CoinTemp.Count)
                {
                    DrawMoney(sb, true, CoinTemp[ix]);
                    if (ix < BillTemp.Count)
                        DrawMoney(sb, false, BillTemp[ix]);
                }
                else
                    if (ix < BillTemp.Count)
                        DrawMoney(sb, false, BillTemp[ix]);
                    else
                        break;
            }
            // Items are drawn last, so they appear over the money.
            for (int ix = 0; ix < ItemTemp.Count; ix++)
                DrawItem(sb, ItemTemp[ix].ItemId, ItemTemp[ix].Location, 1f);
        }
        Rectangle getDestRect(int i, int pieceOffset, float yoff)
        {
            return new Rectangle((int)(SS10.X * i - yoff), (int)((pieceOffset - 5) * SS10.Y),
                (int)SS10.X, (int)ScreenSize.Y);
        }

        /// <summary>
        /// Tells you the latest yOffset of the right edge of the track
        /// </summary>
        internal float GetRightEdge(float yDist)
        {
            // The piece is chosen from the unwrapped yDist modulo the piece count. For a width of
            // 0.4 and an offset of 0.65, this returns 0.85, and GetLeftEdge returns 0.45.
            int t = (int)((yDist*10) % TrackPieces.Length);
            return TrackPieces[t].Width / 2 + TrackPieces[t].Offset;
        }

        /// <summary>
        /// Tells you the latest yOffset of the left edge of the track
        /// </summary>
        internal float GetLeftEdge(float yDist)
        {
            int t = (int)((yDist * 10)%TrackPieces.Length);
            return TrackPieces[t].Offset - TrackPieces[t].Width / 2;
        }
        public static void DrawMoney(SpriteBatch sb, bool isCoin, Vector2 loc)
        {
            // loc holds (vertical, horizontal) fractions, which are swapped into screen (x, y) and
            // scaled to pixels. The icon sheet is 5 columns of 128-pixel cells: index 0 is a coin
            // and 1 is a bill. The origin of 64 centers each half-size icon on its point.
            sb.Draw(Icons, new Vector2(loc.Y, loc.X) * ScreenSize, IconSourceRects[isCoin ? 0 : 1], Color.White, 0, Vector2.One * 64f,
                0.5f, SpriteEffects.None, 0);
        }
        public static void DrawItem(SpriteBatch sb, int itemId, Vector2 loc, float scale)
        {
            // Item icons start at sheet index 2, so itemId 0 uses the third cell.
            sb.Draw(Icons, new Vector2(loc.Y, loc.X) * ScreenSize, IconSourceRects[2 + itemId], Color.White, 0, Vector2.One * 64f,
                0.5f * scale, SpriteEffects.None, 0);
        }
    }
}
