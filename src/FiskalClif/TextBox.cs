/*
 * Word-wraps text to a pixel width with a SpriteFont. The same line breaking drives both drawing
 * within a rectangle and measuring wrapped text. procNextLine is the shared core: each call takes
 * one line from the current index and leaves the index so the caller's loop increment lands on the
 * next line's first character. DrawTextBox draws each line with the alignment, colour, spacing and
 * overflow cut-off in TextBoxOptions. MeasureTextBox returns the block's size and rewrites the
 * text with explicit line breaks. The obsolete older routine wraps inline without procNextLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FiskalClif
{
    public static class TextBox
    {

        /// <summary>
        /// A drop-in replacement for the builtin DrawString method which draws the given text 
        /// in the given rectangle.
        /// </summary>
        /// <param name="spb">SpriteBatch defined outside of this method</param>
        /// <param name="font">SpriteFont to use for drawing</param>
        /// <param name="text">Text for writing to the screen</param>
        /// <param name="bounds">Rectangle that specifies where to draw</param>
        public static void DrawTextBox( this SpriteBatch spb, SpriteFont font, String text, Rectangle bounds ) {
            // Uses the shared DefaultOptions instance, so changing its properties changes every
            // call of this overload.
            DrawTextBox(  spb,  font,  text,  bounds,  TextBoxOptions.DefaultOptions );
        }

        public static void DrawTextBox( this SpriteBatch spb, SpriteFont font, String text, Rectangle bounds, TextBoxOptions options ) {
            Vector2 drawHead = new Vector2( bounds.X, bounds.Y );
            Vector2 boundsSize = new Vector2( bounds.Width, bounds.Height );
            if( boundsSize.X < 0 || boundsSize.Y < 0 )
                throw new ArgumentException( "Invalid rectangle - negative width or height" );
            StringBuilder sb = new StringBuilder();
            Vector2 lineSize = Vector2.Zero;
            // Each pass draws one line; procNextLine moves i to the last character it used, and
            // the loop's ++ moves past it.
            for( int i=0; i<text.Length; ++i ) {
                procNextLine( text, ref i, font, boundsSize.X, sb );

                lineSize = font.MeasureString( sb );
                // Blank lines measure zero high, so each line takes at least one line spacing.
                lineSize.Y = Math.Max( font.LineSpacing, lineSize.Y );

                Vector2 drawPos = drawHead;
                // For bounds X=100 and width 300 with a 120-pixel line, Right gives X=280 and
                // Center gives 100 + 150 - 60 = 190.
                if ( options.Alignment == TextAlignments.Right ) drawPos.X = bounds.Right - lineSize.X;
                else if ( options.Alignment == TextAlignments.Center ) drawPos.X += ( bounds.Right - bounds.X ) / 2 - lineSize.X / 2;
                spb.DrawString( font, sb, drawPos, options.Color );
                sb.Remove( 0, sb.Length );

                drawHead.Y += lineSize.Y + options.AddedLineSpacing;
                // Checked after drawing, using the last line's height as a guess for the next, so
                // the first line always draws even when it is taller than the bounds.
                if ( options.CutOffOverflow && ( drawHead.Y + lineSize.Y > boundsSize.Y + bounds.Y ) )
                    return;
            }
        }

        /// <summary>
        /// Wraps like DrawTextBox but draws nothing: total height is each line's height plus
        /// addedLineSpacing, total width is the widest line, and empty text gives Vector2.Zero and
        /// "".
        /// </summary>
        public static Vector2 MeasureTextBox( this SpriteFont font, ref String text, float width, int addedLineSpacing ) {
            Vector2 total = Vector2.Zero;
            Vector2 boundsSize = new Vector2( width, 0 );
            StringBuilder newText = new StringBuilder();
            StringBuilder sb = new StringBuilder();
            Vector2 lineSize = Vector2.Zero;
            for ( int i=0; i<text.Length; ++i ) {
                procNextLine( text, ref i, font, boundsSize.X, sb );
                lineSize = font.MeasureString( sb );
                lineSize.Y = Math.Max( font.LineSpacing, lineSize.Y );
                // AppendLine adds a break after every line, the last one included.
                newText.AppendLine( sb.ToString() );
                sb.Remove( 0, sb.Length );
                total.Y += lineSize.Y + addedLineSpacing;
                total.X = Math.Max( total.X, lineSize.X );
            }
            text = newText.ToString();
            return total;
        }

        /// <summary>
        /// Puts into line the longest part of src from ix that fits in width, breaking at the last
        /// whitespace or at '\n'. For "hello world" when only 8 characters fit, it overflows at
        /// index 8, cuts back to the space at 5, returns "hello", and leaves ix at 5 so the next
        /// line starts at "world".
        /// </summary>
        static void procNextLine( String src, ref int ix, SpriteFont f, float width, StringBuilder line ) {
            line.Remove( 0, line.Length );
            int lastWhitespaceIx = -1;
            int beginIx = ix;
            for ( ; ix < src.Length; ++ix ) {
                line.Append( src[ ix ] );
                if ( src[ ix ] == '\n' ) { lastWhitespaceIx = ix; break; }
                else if ( Char.IsWhiteSpace( src[ ix ] ) ) lastWhitespaceIx = ix;
                else if ( f.MeasureString( line ).X > width ) {
                    if ( lastWhitespaceIx < 0 )
                        // If width is too short to even fit a single character, don't hang on this loop
                        // forever but don't step ix below its starting point either.
                        do {
                            line.Remove( line.Length - 1, 1 );
                            // Records the index of the first character removed; for "abcdefgh"
                            // with room for three, the line is "abc" and the cut is at 3.
                            lastWhitespaceIx = line.Length + beginIx;
                        } while ( f.MeasureString( line ).X > width );
                    break;
                }
            }
            // If the text ran out without overflow, the whole rest is one line even if it holds
            // whitespace.
            if ( lastWhitespaceIx < 0 || ix >= src.Length ) lastWhitespaceIx = line.Length + beginIx;
            int lineLength = (ix = lastWhitespaceIx) - beginIx;
            // Drops the breaking whitespace or '\n' and anything after it.
            line.Remove( lineLength, line.Length - lineLength );
            // A word cut without whitespace goes on at its cut character, which the caller's ++ would skip.
            if ( ix > beginIx && ix < src.Length && !Char.IsWhiteSpace( src[ ix ] ) ) --ix;
        }

        /// <summary>
        /// Wraps character by character, measuring the whole line each time and cutting back to the
        /// last space or newline when the line gets too wide or hits '\n'.
        /// </summary>
        [Obsolete]
        static void oldDrawTextBox( this SpriteBatch spb, SpriteFont font, String text, Rectangle bounds, TextBoxOptions options ) {
            Vector2 drawHead = new Vector2( bounds.X, bounds.Y );
            Vector2 boundsSize = new Vector2( bounds.Width, bounds.Height );
            if( boundsSize.X < 0 || boundsSize.Y < 0 )
                throw new ArgumentException( "Invalid rectangle - negative width or height" );
            Vector2 lineSize = Vector2.Zero;
            StringBuilder sb = new StringBuilder();
            int lastSpacePos = -1;
            for ( int i = 0; i < text.Length; i++ ) {
                char c = text[ i ];
                if ( text[ i ] == ' ' || text[ i ] == '\n' ) lastSpacePos = i;
                sb.Append( text[ i ] );
                lineSize = font.MeasureString( sb );
                if ( lineSize.X > boundsSize.X || text[ i ] == '\n' ) {
                    if ( lastSpacePos == -1 )
                        lastSpacePos = i - 1;
                    // remove to last completed word
                    sb.Remove( sb.Length - ( i - lastSpacePos ), i - lastSpacePos );
                    if ( sb[ sb.Length - 1 ] == ' ' || sb[ sb.Length - 1 ] == '\n' )
                        sb.Remove( sb.Length - 1, 1 );
                    lineSize = font.MeasureString( sb );

                    // Resumes after the break point; with no space, i - 1 makes the loop retry the
                    // current character on the next line.
                    i = lastSpacePos;
                    lastSpacePos = -1;

                    Vector2 drawPos = drawHead;
                    if ( options.Alignment == TextAlignments.Right ) drawPos.X = bounds.Right - lineSize.X;
                    else if ( options.Alignment == TextAlignments.Center ) drawPos.X += ( bounds.Right - bounds.X ) / 2 - lineSize.X/2;
                    spb.DrawString( font, sb, drawPos, options.Color );
                    sb.Remove( 0, sb.Length );
                    drawHead.Y += lineSize.Y + options.AddedLineSpacing;
                    if ( options.CutOffOverflow && ( drawHead.Y + lineSize.Y > boundsSize.Y + bounds.Y ) ) {
                        break;
                    }
                }
            }
            // The text after the last break is still in sb and is drawn here, unless the cut-off
            // test stops it.
            if ( !options.CutOffOverflow || ( drawHead.Y + lineSize.Y <= boundsSize.Y + bounds.Y ) ) {
                Vector2 drawPos = drawHead;
                if ( options.Alignment == TextAlignments.Right ) drawPos.X = bounds.Right - lineSize.X;
                else if ( options.Alignment == TextAlignments.Center ) drawPos.X += ( bounds.Right - bounds.X ) / 2 - lineSize.X/2;
                spb.DrawString( font, sb, drawPos, options.Color );
            }
        }

        public class TextBoxOptions
        {
            bool cutOffOverflow;
            TextAlignments alignment;
            Color color;
            int addedLineSpacing;
            float scale;

            public TextBoxOptions( bool cutOffOverflow, TextAlignments alignment, Color color, int addedLineSpacing ) {
                this.CutOffOverflow = cutOffOverflow;
                this.Alignment = alignment;
                this.Color = color;
                this.AddedLineSpacing = addedLineSpacing;
            }

            /// <summary>
            /// Defaults: left-aligned black text, no cut-off and no extra line spacing.
            /// </summary>
            public TextBoxOptions() {
                this.CutOffOverflow = false;
                this.Alignment = TextAlignments.Left;
                this.Color = Color.Black;
                this.AddedLineSpacing = 0;
            }

            /// <summary>
            /// A single shared, mutable instance.
            /// </summary>
            public static readonly TextBoxOptions DefaultOptions = new TextBoxOptions();

            public bool CutOffOverflow {
                get { return cutOffOverflow; }
                set { cutOffOverflow = value; }
            }

            public TextAlignments Alignment {
                get { return alignment; }
                set { alignment = value; }
            }

            public Color Color {
                get { return color; }
                set { color = value; }
            }

            public int AddedLineSpacing {
                get { return addedLineSpacing; }
                set { addedLineSpacing = value; }
            }

            public float Scale {
                get { return scale; }
                set { scale = value; }
            }
        }
    }
}
