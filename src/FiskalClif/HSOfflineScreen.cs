/*
 * Two screens over the offline high-score lists. HSTestScreen turns one page of a list into
 * fixed-width text rows once, in its constructor. HSOfflineScreen pages through a list ten entries
 * at a time, sorted by score or by date, and draws a faint line graph behind it with one series of
 * scores per player name. Each graph is built the first time its sort mode is shown and kept after
 * that. Names and dates both come from the Gamertag string, whose first six characters are an
 * encoded date and whose rest is the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Util;
using FiskalClif.ScoreMgmt;
using System.Text;

namespace FiskalClif
{
    /// <summary>
    /// Draws a page of up to 25 entries as preformatted rows, with the page index and the total
    /// earnings.
    /// </summary>
    class HSTestScreen : GameScreen
    {
        /// <summary>
        /// Static, so every instance fills the same 25-slot buffer.
        /// </summary>
        static readonly TopScoreEntry[] Temp = new TopScoreEntry[25];

        readonly int Index;
        readonly int ListIndex;
        readonly List<String> HScores = new List<string>();
        readonly long TotalEarnings;

        public HSTestScreen( TopScoreListContainer hsData, int listIndex, string gt ) {
            // With a gamertag, Index becomes the page holding that gamertag's entry, or -1 when it
            // isn't listed. Without one, page 0 is filled and Index stays 0.
            if( gt != null )    Index = hsData.fillPageThatContainsGamertagFromFullList( listIndex, Temp, gt );
            else        hsData.fillPageFromFullList( listIndex, 0, Temp );
            
            ListIndex = listIndex;
            // The page is null after the last entry, so the loop stops at the first null.
            foreach( TopScoreEntry tse in Temp ) {
                if( tse == null ) break;
                // Columns are right-aligned to widths 5, 16, 15 and 20: rank, name, score and the
                // decoded date.
                HScores.Add( string.Format( "{0,5}{1,16}{2,15}{3,20}", tse.RankAtLastPageFill, tse.Gamertag.Substring( 6 ), tse.Score, MyScores.DecodeDateString( tse.Gamertag.Substring( 0, 6 ) ).ToShortDateString() ) );
            }
            // Totals are looked up for the given gamertag, or for MyScores.GuestId when none was
            // given.
            TotalEarnings = MyScores.Inst.GetTotalEarned( (gt == null) ? MyScores.GuestId : gt );
        }

        public override void HandleInput( InputState input ) {
            PlayerIndex pin;
            if( input.IsMenuCancel( ControllingPlayer, out pin ) ) ExitScreen();
            base.HandleInput( input );
        }

        public override void Draw( GameTime gameTime ) {
            Owner.SpriteBatch.Begin();

            Util.Utils.FillViewport( Owner.SpriteBatch, Color.White * .5f );
            Owner.SpriteBatch.DrawString( Owner.Font, "High Scores " + ListIndex, new Vector2( 550, 80 ), Color.Black, 0, Vector2.Zero, 1.4f, SpriteEffects.None, 0 );
            Vector2 pos = new Vector2( 180, 200 );
            foreach( String s in HScores )
                Owner.SpriteBatch.DrawString( Owner.Font, s, pos += Vector2.UnitY * 20, Color.Black * .9f );
            Owner.SpriteBatch.DrawString( Owner.Font, "" + Index, Vector2.One * 3, Color.Gray );
            Owner.SpriteBatch.DrawString( Owner.Font, "$" + TotalEarnings, new Vector2( 550, 650 ), Color.DarkSeaGreen );

            Owner.SpriteBatch.End();
            base.Draw( gameTime );
        }
    }

    /// <summary>
    /// Index picks the list (0 is shown as Easy, any other as Hard). pageIx runs from 0 to MaxPage.
    /// </summary>
    class HSOfflineScreen : GameScreen
    {
        readonly int Index;
        readonly int MaxPage;
        readonly TopScoreEntry[] DisplayedEntries = new TopScoreEntry[10];
        readonly String NewGT;

        static StringBuilder TempStr=new StringBuilder();
        bool sortDate = false;
        int pageIx = 0;

        static TopScoreListContainer HSOffline { get { return MyScores.Inst.HSOff; } }

        public HSOfflineScreen( int runIndex, string recentlyAddedGt ) {
            NewGT = recentlyAddedGt;
            Index = runIndex;
            // The last page index for ten-row pages: 25 entries give (25 - 1) / 10 = 2, so pages 0
            // to 2. An empty list gives 0.
            MaxPage = Math.Max( HSOffline.getFullListSize( Index ) - 1, 0 ) / DisplayedEntries.Length;
            // When a gamertag was just added, the page holding it is opened and its page index
            // becomes the current page.
            if( recentlyAddedGt != null )   pageIx = HSOffline.fillPageThatContainsGamertagFromFullList( Index, DisplayedEntries, recentlyAddedGt );
            else    fillPage();
        }

        /// <summary>
        /// Rank and score are left-aligned, the name right-aligned and the date written as
        /// yy/MM/dd. The builder is static and cleared on each call, so the returned text is only
        /// valid until the next call.
        /// </summary>
        StringBuilder formatEntry( TopScoreEntry topScoreEntry ) {
            TempStr.Length = 0;
            DateTime dt = MyScores.DecodeDateString( topScoreEntry.Gamertag.Substring( 0, 6 ) );
            TempStr.AppendFormat( "{0,-5}{1,-8}{2,15}{3,16:yy/MM/dd}", topScoreEntry.RankAtLastPageFill,
                topScoreEntry.Score, topScoreEntry.Gamertag.Substring( 6 ), dt );
            return TempStr;
        }

        /// <summary>
        /// One float array per player name, null until fillPage first needs that sort mode.
        /// maxDataPoint is shared by both graphs and only grows.
        /// </summary>
        private float[][] GraphByScore=null;
        private float[][] GraphByDate=null;
        private Dictionary<string,List<float>> GraphDataTmp = new Dictionary<string, List<float>>();
        private float maxDataPoint = 0;

        private Vector2 GraphPos = new Vector2( 240, 130 );
        private Vector2 GraphSize = new Vector2( 800, 480 );
        /// <summary>
        /// Only four colours, so drawGraph plots at most the first four series.
        /// </summary>
        private Color[] GraphColors = new Color[] { Color.Red, Color.Blue, Color.Yellow, Color.Green };

        public override void HandleInput( InputState input ) {
            PlayerIndex pi;
            // X toggles the sort order. Down and up move one page, clamped to 0..MaxPage, and
            // refill only when the page really changed.
            if( input.IsNewButtonPress( Buttons.X, ControllingPlayer, out pi ) || input.IsNewKeyPress( Keys.X, ControllingPlayer, out pi ) ) {
                swapSortType();
            } else if( input.IsMenuDown( ControllingPlayer ) ) {
                int prev = pageIx;
                pageIx = Math.Min( pageIx + 1, MaxPage );
                if( prev != pageIx ) fillPage();

            } else if( input.IsMenuUp( ControllingPlayer ) ) {
                int prev = pageIx;
                pageIx = Math.Max( pageIx - 1, 0 );
                if( prev != pageIx ) fillPage();

            } else if( input.IsMenuCancel( ControllingPlayer, out pi ) ) ExitScreen();

            base.HandleInput( input );
        }

        public override void Draw( GameTime gameTime ) {
            Owner.SpriteBatch.Begin();

            Owner.SpriteBatch.Draw( TitleScreen.MenuBG, TitleScreen.MenuBgLoc, Color.White * TransitionAlpha );
            // The y range is the highest score seen, rounded up.
            drawGraph( Owner.SpriteBatch, (sortDate)?GraphByDate:GraphByScore, (int)Math.Ceiling(maxDataPoint) );

            Vector2 pos = new Vector2( 250, 130 );
            // Ten rows spread over 60% of the viewport height: at a height of 720 that is 432 / 9
            // = 48 pixels between rows.
            float lh = Owner.SpriteBatch.GraphicsDevice.Viewport.Height *0.6f / ( DisplayedEntries.Length - 1 );
            for( int i=0;i<DisplayedEntries.Length && DisplayedEntries[i] != null;++i, pos.Y+=lh ) {
                // The just-added entry is drawn in red. The match uses the full Gamertag, date
                // prefix included.
                Owner.SpriteBatch.DrawString( Owner.Font, "" + DisplayedEntries[ i ].RankAtLastPageFill + ":", pos, (DisplayedEntries[i].Gamertag==NewGT)? Color.Red : Color.Black );
                Owner.SpriteBatch.DrawString( Owner.Font, "" + DisplayedEntries[ i ].Score, pos + Vector2.UnitX * 90, ( DisplayedEntries[ i ].Gamertag == NewGT ) ? Color.Red : Color.Black );
                Owner.SpriteBatch.DrawString( Owner.Font, DisplayedEntries[ i ].Gamertag.Substring( 6 ), pos + Vector2.UnitX * 240, ( DisplayedEntries[ i ].Gamertag == NewGT ) ? Color.Red : Color.Black );
                // The date prefix is decoded and shown in local time.
                Owner.SpriteBatch.DrawString( Owner.Font, MyScores.DecodeDateString( DisplayedEntries[ i ].Gamertag.Substring( 0, 6 ) ).ToLocalTime().ToString("MM/dd/yyyy"),
                                                    pos + Vector2.UnitX * 540, ( DisplayedEntries[ i ].Gamertag == NewGT ) ? Color.Red : Color.Black );
            }

            Owner.SpriteBatch.DrawString( Owner.Font, "Sorting By: " +((sortDate)?"Date":"Score"), new Vector2( 240, 610 ), Color.Black );
            Owner.SpriteBatch.DrawString( Owner.Font, "Press X to change", new Vector2( 750, 610 ), Color.Black );

            string difficulty = (Index == 0) ? "Easy" : "Hard";
            // A half-transparent copy, 2 pixels right and 1 down and at a slightly larger scale,
            // acts as the shadow under the blue label. Both are centred on their text.
            Owner.SpriteBatch.DrawString( TitleScreen.BigFont, difficulty, new Vector2( 642, 86 ), Color.Black*0.5f, 0, TitleScreen.BigFont.MeasureString( difficulty ) / 2f, 0.75f,SpriteEffects.None, 0);
            Owner.SpriteBatch.DrawString( TitleScreen.BigFont, difficulty, new Vector2( 640, 85 ), Color.Blue, 0, TitleScreen.BigFont.MeasureString( difficulty ) / 2f, 0.745f, SpriteEffects.None, 0 ); 
            Owner.SpriteBatch.End();
            base.Draw( gameTime );
        }

        private void swapSortType() {
            sortDate = !sortDate;
            // Each sort order starts again at its first page.
            pageIx = 0;
            fillPage();
        }

        /// <summary>
        /// Fills DisplayedEntries for the current sort order and page, and builds that order's
        /// graph the first time.
        /// </summary>
        private void fillPage() {
            if( sortDate == false ) //sort by score
            {
                if( GraphByScore == null ) {
                    // Walks every page of the full list through DisplayedEntries, grouping scores
                    // by name in rank order. One extra page is read, so 20 entries give 3 pages,
                    // and the inner loop stops at the first null.
                    int pages = (HSOffline.getFullListSize( Index ) / DisplayedEntries.Length) + 1;
                    for( int i = 0; i < pages; ++i ) {
                        HSOffline.fillPageFromFullList( Index, i, DisplayedEntries );
                        for( int j = 0; j < DisplayedEntries.Length && DisplayedEntries[j] != null; ++j ) {
                            string s = DisplayedEntries[j].Gamertag.Substring( 6 );
                            if( !GraphDataTmp.ContainsKey( s ) ) GraphDataTmp.Add( s, new List<float>() );
                            GraphDataTmp[s].Add( DisplayedEntries[j].Score );
                            if( maxDataPoint < DisplayedEntries[j].Score ) maxDataPoint = DisplayedEntries[j].Score;
                        }
                    }
                    GraphByScore = new float[GraphDataTmp.Keys.Count][];
                    int ix = 0;
                    foreach( string s in GraphDataTmp.Keys ) {
                        GraphByScore[ix++] = GraphDataTmp[s].ToArray();
                    }
                    // Long series are shrunk before the scratch dictionary is cleared for reuse by
                    // the other graph.
                    trimData( GraphByScore );
                    GraphDataTmp.Clear();
                }
                // Refilled last, because the graph build above overwrote the page buffer.
                HSOffline.fillPageFromFullList( Index, pageIx, DisplayedEntries );
            } else  //sort by date
            {
                // The date list is read from its end, and each series is reversed to match that
                // order.
                List<TopScoreEntry> store = (Index == 0) ? MyScores.Inst.DateSortedOfflineEasy : MyScores.Inst.DateSortedOfflineHard;
                if( GraphByDate == null ) {
                    foreach( TopScoreEntry e in store ) {
                        string s = e.Gamertag.Substring( 6 );
                        if( !GraphDataTmp.ContainsKey( s ) ) GraphDataTmp.Add( s, new List<float>() );
                        GraphDataTmp[s].Add( e.Score );
                        if( maxDataPoint < e.Score ) maxDataPoint = e.Score;
                    }
                    GraphByDate = new float[GraphDataTmp.Keys.Count][];
                    int ix = 0;
                    foreach( string s in GraphDataTmp.Keys ) {
                        GraphByDate[ix++] = GraphDataTmp[s].ToArray();
                        Array.Reverse( GraphByDate[ix - 1] );
                    }
                    trimData( GraphByDate );
                    GraphDataTmp.Clear();
                }
                int start = DisplayedEntries.Length * pageIx;
                for( int i = 0; i < DisplayedEntries.Length; ++i ) {
                    // Entries are taken back to front: with 15 stored and pageIx 1, rows are
                    // store[4] down to store[0], then null.
                    if( start < store.Count ) DisplayedEntries[i] = store[store.Count - start - 1];
                    else DisplayedEntries[i] = null;
                    ++start;
                }
            }
        }

        /// <summary>
        /// Caps each series at 500 points. Source index j goes to slot 500 * j / length, so later
        /// samples overwrite earlier ones: with 1000 samples, slot 0 ends up holding sample 1.
        /// </summary>
        private void trimData(float[][] data) {
            const int TargetArrayLength = 500;
            for( int i = 0; i < data.GetLength( 0 ); ++i ) {
                if( data[i].Length > TargetArrayLength ) {
                    float[] trimmedData = new float[TargetArrayLength];
                    for( int j = 0; j < data[i].Length; ++j ) trimmedData[(int)((float)TargetArrayLength * j / data[i].Length)] = data[i][j];
                    data[i] = trimmedData;
                }
            }
        }

        private void drawGraph( SpriteBatch sb, float[][] data, int rangeY ) {
            // min is the bottom-left corner, max the top-left and planeMax the bottom-right, so
            // the two lines are the y and x axes.
            Vector2 min = GraphPos + Vector2.UnitY * GraphSize;
            Vector2 max = GraphPos;
            Vector2 planeMax = GraphPos + GraphSize;

            Utils.DrawLine( sb, min, max, 4, Color.Black*0.42f );
            Utils.DrawLine( sb, min, planeMax, 4, Color.Black*0.42f );
            // The axes are drawn even before any graph exists.
            if( data == null ) return;
            for( int i = 0; i < Math.Min(data.GetLength(0), GraphColors.Length); ++i )
                plotData( sb, data[i], rangeY, GraphColors[i]*0.2f );
        }

        private void plotData( SpriteBatch sb, float[] data, float rangeY, Color c ) {
            // A single value becomes a horizontal line at its height, or at mid-height when rangeY
            // is 0. An empty series draws nothing.
            if( data.Length < 2 ) {
                if( data.Length == 1 ) {
                    float y = GraphSize.Y * 0.5f;
                    if( rangeY > 0 ) y = GraphSize.Y * (1-(data[0] / rangeY));

                    Utils.DrawLine( sb, GraphPos + Vector2.UnitY * y, GraphPos + new Vector2( GraphSize.X, y ), 2, c );
                }
            }
            else {
                float x, y;
                Vector2 prevPos = Vector2.Zero;
                for( int i = 0; i < data.Length; ++i ) {
                    // The first point sits at the right edge and the last at the left. Higher
                    // scores sit higher: with rangeY 1000, a score of 250 lands at y = 480 * 0.75
                    // = 360.
                    x = GraphSize.X * (1-((float)i / (data.Length-1)));
                    y = GraphSize.Y * (1-(data[i] / rangeY));

                    if( i > 0 ) Utils.DrawLine( sb, GraphPos + prevPos, GraphPos + new Vector2( x, y ), 2, c );
                    prevPos = new Vector2( x, y );
                }
            }
        }
    }
}
