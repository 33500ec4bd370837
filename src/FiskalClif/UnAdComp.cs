/*
 * Full-screen ad browser drawn as a game component, with three views driven by DisplayState. Main
 * shows a scrolling list of ad buttons, Detail expands one ad with its long description and a
 * timed screenshot, and Screenshots fills the screen with one image. Each Update reads menu input,
 * changes the view or selection, then eases the list position and every button height toward
 * computed targets, so Draw only renders the current state. Setting Closed, through Close or
 * cancel on Main, makes the next Update remove the component, reset it to Main, hide it and raise
 * OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Util;

namespace FiskalClif
{
    public class UnAdComp : DrawableGameComponent
    {
        /// <summary>
        /// LoadContent runs here so the sprite batch and textures exist before the component is
        /// added. Heights start at ButtonHeight so buttons grow from their normal size. The closing
        /// Input.Update primes the input state before the first frame.
        /// </summary>
        public UnAdComp(Game game, PlayerIndex? controllingPlayer, UnAd[] ads, SpriteFont font, Texture2D banner) : base(game)
        {
            ControllingPlayer = controllingPlayer;
            Ads = ads;
            Font = font;
            Banner = banner;
            LoadContent();
            AdHeights = new float[Ads.Length];
            for (int i = 0; i < AdHeights.Length; i++)
                AdHeights[i] = ButtonHeight;
            ShortOptions.CutOffOverflow = true;
            LongOptions.CutOffOverflow = true;
            LongOptions.Scale = 0.9f;

            Input.Update();
        }

        //Ad Lib
        public readonly UnAd[] Ads;
        public readonly Texture2D Banner;
        public readonly SpriteFont Font;
        /// <summary>
        /// Caps the Detail screenshot height at width × 0.5625.
        /// </summary>
        private const float ScreenshotAspect = 0.5625f; //9/16: aspect for screenshots


        //Control Strings
        private readonly Dictionary<string, string> CompletedHashes = new Dictionary<string,string>();

        //Display Properties
        public Point ScreenSize = new Point(1280, 720);
        public PlayerIndex? ControllingPlayer;
        public Color TitleText = Color.Black;
        public Color Background = Color.Black, ScreenshotBackground = Color.Black;
        public Color ButtonTop = Color.Gray, ButtonBottom = Color.DarkGray, ButtonBorder = Color.LightGray;
        public Color Selector = Color.Yellow, SelectorBorder = Color.Orange;
        public Color ScreenshotTextHighlight = Color.Lerp(Color.White, Color.Black, 0.05f);
        public Color ScreenshotTextShadow = Color.Lerp(Color.White, Color.Black, 0.95f);
        /// <summary>
        /// Space kept above the list when a Banner is set; a value of zero also stops DrawBanner
        /// from drawing.
        /// </summary>
        public int BannerHeight = 160;
        /// <summary>
        /// A selected button grows from ButtonHeight to ButtonSelectHeight, and that 60-pixel
        /// difference is reserved when counting how many buttons fit.
        /// </summary>
        public int ButtonHeight = 120, ButtonSelectHeight = 180, ButtonSpacing = 2, ButtonBorderWidth = 3;
        public int SelectorSize = 25;
        public int ScreenshotTextY = 640;
        public float FontScaleTitle = 1.9f, FontScaleKeywords = 1.4f, FontScaleScreenshot = 0.75f;
        public Color ShortText { get { return ShortOptions.Color; } set { ShortOptions.Color = value; } }
        public Color LongText { get { return LongOptions.Color; } set { LongOptions.Color = value; } }
        /// <summary>
        /// ShortText and LongText read and write the colors of these two option sets.
        /// </summary>
        public TextBox.TextBoxOptions ShortOptions = new TextBox.TextBoxOptions();
        public TextBox.TextBoxOptions LongOptions = new TextBox.TextBoxOptions();

        //Input management
        private bool blockFirstInput = true;
        private ScreenManagement.InputState Input = new ScreenManagement.InputState();

        //Spritebatch operations
        private SpriteBatch Spb = null;
        /// <summary>
        /// A 1×1 white texture, tinted and stretched for the background, borders and selector.
        /// </summary>
        private Texture2D Pixel = null;
        /// <summary>
        /// A 1×2 texture holding ButtonTop and ButtonBottom; stretched over a button, the sampling
        /// blends them into a vertical gradient.
        /// </summary>
        private Texture2D ButtonGradient = null;
        private Texture2D AButtonTex;

        //Movement management
        private Vector2 Position = Vector2.Zero;
        private Vector2 TargPosition = Vector2.Zero;
        private static readonly TimeSpan ScreenshotTime = TimeSpan.FromMilliseconds(2500);
        /// <summary>
        /// Index of the screenshot shown for the selected ad, or -1 when it has none.
        /// </summary>
        private int SsIx = -1;
        /// <summary>
        /// Time left before the screenshot advances by itself; every switch resets it to 2.5
        /// seconds.
        /// </summary>
        private TimeSpan ssNext = ScreenshotTime;
        /// <summary>
        /// Detail box height from the previous draw; the fullscreen hint waits until this stops
        /// changing.
        /// </summary>
        private int lastDetailHeight = 0;
        /// <summary>
        /// Animated height of each ad button, one entry per ad.
        /// </summary>
        private readonly float[] AdHeights;

        //Event for closing
        public event EventHandler OnClose;

        //Displays
        private DisplayState displayState = DisplayState.Main;
        public DisplayState DisplayState { get { return displayState; } private set { displayState = value; } }

        private int selectedIndex = 0;
        public int SelectedIndex { get { return selectedIndex; } private set { selectedIndex = value; } }

        //Animation start delay
        private TimeSpan StartDelay = TimeSpan.FromMilliseconds(150);

        /// <summary>
        /// Applies colors, regenerating graphics.
        /// </summary>
        public void ApplyColors()
        {
            // Writes the texture only when it does not exist yet or its two texels differ from
            // ButtonTop and ButtonBottom, so unchanged colors cause no upload. It needs the
            // graphics device, and LoadContent calls it.
            bool changed = ButtonGradient == null;
            if (!changed)
            {
                Color[] newGradient = new Color[2];
                ButtonGradient.GetData<Color>(newGradient);
                changed = newGradient[0] != ButtonTop || newGradient[1] != ButtonBottom;
            }
            if (changed)
            {
                if (ButtonGradient == null)
                    ButtonGradient = new Texture2D(Game.GraphicsDevice, 1, 2);
                ButtonGradient.SetData<Color>(new[] { ButtonTop, ButtonBottom });
            }
        }

        /// <summary>
        /// Closes the ad viewer.
        /// </summary>
        public void Close()
        {
            // Takes effect on the next Update, which tears the component down.
            DisplayState = DisplayState.Closed;
        }

        /// <summary>
        /// Horizontal margin scaled to screen width: 7% from 1280 up (89.6 at 1280), 4% from 480
        /// up, otherwise 5 pixels.
        /// </summary>
        float BorderWidth { get { if (ScreenSize.X >= 1280) return ScreenSize.X * 0.07f; else if (ScreenSize.X >= 480) return ScreenSize.X * 0.04f; return 5; } }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (DisplayState == DisplayState.Closed)
            {
                // Removal, the reset to Main and blockFirstInput let the component be added again
                // later; hiding it is what makes AdViewScreen exit.
                Game.Components.Remove(this);
                DisplayState = DisplayState.Main;
                Enabled = Visible = false;
                blockFirstInput = true;
                if (OnClose != null) OnClose(this, EventArgs.Empty);
            }
            else
            {
                Input.Update();
                if (blockFirstInput)
                    blockFirstInput = false;
                else
                {
                    PlayerIndex dummyIndex;
                    bool select = Input.IsMenuSelect(ControllingPlayer, out dummyIndex);
                    bool cancel = Input.IsMenuCancel(ControllingPlayer, out dummyIndex);
                    bool up = Input.IsMenuUp(ControllingPlayer);
                    bool down = Input.IsMenuDown(ControllingPlayer);
                    // Left and right move screenshots only when exactly one of them is newly
                    // pressed; pressing both cancels out below.
                    bool scrPrev = Input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out dummyIndex) || Input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out dummyIndex) || Input.IsNewKeyPress(Keys.Left, ControllingPlayer, out dummyIndex);
                    bool scrNext = Input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out dummyIndex) || Input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out dummyIndex) || Input.IsNewKeyPress(Keys.Right, ControllingPlayer, out dummyIndex);

                    // Only one action is taken per update, with cancel checked first. Cancel steps
                    // back from Screenshots to Detail to Main, and from Main it closes the viewer.
                    if (cancel)
                    {
                        if (DisplayState == DisplayState.Screenshots)
                            DisplayState = DisplayState.Detail;
                        else if (DisplayState == DisplayState.Detail)
                        {
                            DisplayState = DisplayState.Main;
                        }
                        else
                            DisplayState = DisplayState.Closed;
                    }
                    else if (select)
                    {
                        if (DisplayState == DisplayState.Main)
                        {
                            DisplayState = DisplayState.Detail;
                            // Detail opens on the first screenshot, or -1 if the ad has none, and
                            // restarts the auto-advance timer.
                            SsIx = Ads[SelectedIndex].GetScreenCount() > 0 ? 0 : -1;
                            ssNext = ScreenshotTime;
                        }
                        else if (DisplayState == DisplayState.Detail)
                            DisplayState = DisplayState.Screenshots;
                    }
                    else if (up && DisplayState == DisplayState.Main)
                        SelectedIndex = (SelectedIndex == 0 ? Ads.Length - 1 : SelectedIndex - 1);
                    else if (down && DisplayState == DisplayState.Main)
                        SelectedIndex = (SelectedIndex == Ads.Length - 1 ? 0 : SelectedIndex + 1);
                    else if (scrNext != scrPrev && DisplayState == DisplayState.Screenshots)
                        switchScreenshot(scrNext);

                    // Top of the list: the side margin, below the banner when there is one.
                    TargPosition = new Vector2(BorderWidth, ButtonSpacing + (Banner != null ? BannerHeight : 0));
                    // Rows that fit below the top after reserving the selected button's extra
                    // height, minus one. For example, at 720 high with a banner, (720 − 162 − 60)
                    // / 122 = 4.08 truncates to 4, which leaves 3.
                    int vAds = (int)((ScreenSize.Y - TargPosition.Y - (ButtonSelectHeight - ButtonHeight)) / (ButtonHeight + ButtonSpacing)) - 1;
                    // If more ads exist than fit, the list scrolls. The target is interpolated
                    // from the top row, for the first ad, down to vAds rows lower, for the last
                    // ad, and then shifted up by the selected index's rows. For example, with 10
                    // ads, vAds 3 and index 9, the target is 528 − 1098 = −570.
                    if (vAds < Ads.Length)
                    {
                        TargPosition.Y = MathHelper.Lerp(TargPosition.Y, TargPosition.Y + vAds * (ButtonHeight + ButtonSpacing), (float)SelectedIndex / (Ads.Length - 1));
                        TargPosition.Y -= (ButtonHeight + ButtonSpacing) * SelectedIndex;
                    }
                    Position.X = BorderWidth;
                    // X snaps to the margin, while Y moves toward the target at two thirds of the
                    // screen height per second and never overshoots.
                    if (Position.Y < TargPosition.Y)
                        Position.Y = Math.Min(TargPosition.Y, Position.Y + (float)gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * (2f / 3f));
                    else if (Position.Y > TargPosition.Y)
                        Position.Y = Math.Max(TargPosition.Y, Position.Y - (float)gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * (2f / 3f));

                    // Each button eases toward its target at screen height / 0.7 per second (about
                    // 1029 px/s at 720). Unselected buttons aim for ButtonHeight, the selected one
                    // for ButtonSelectHeight, and in Detail or Screenshots for the full area below
                    // the banner.
                    for (int i = 0; i < Ads.Length; i++)
                    {
                        float adTargHeight = ButtonHeight;
                        if (i == SelectedIndex)
                        {
                            adTargHeight = ButtonSelectHeight;
                            if (DisplayState == DisplayState.Detail || DisplayState == DisplayState.Screenshots)
                                adTargHeight = ScreenSize.Y - (Banner != null ? BannerHeight : 0) - ButtonSpacing * 2;
                        }
                        if (AdHeights[i] < adTargHeight)
                            AdHeights[i] = (float)Math.Min(adTargHeight, AdHeights[i] + gameTime.ElapsedGameTime.TotalSeconds * (ScreenSize.Y * (1f / 0.7f)));
                        else if (AdHeights[i] > adTargHeight)
                            AdHeights[i] = (float)Math.Max(adTargHeight, AdHeights[i] - gameTime.ElapsedGameTime.TotalSeconds * (ScreenSize.Y * (1f / 0.7f)));
                    }

                    // The timer runs in every open view and switches the screenshot every 2.5
                    // seconds.
                    ssNext -= gameTime.ElapsedGameTime;
                    if (ssNext < TimeSpan.Zero)
                        switchScreenshot(true);
                }
            }
        }

        /// <summary>
        /// Moves SsIx forward or back with wrap-around over the selected ad's screenshots, so with
        /// 3 shots forward from 2 gives 0 and back from 0 gives 2; with no shots it sets -1. The
        /// timer always restarts.
        /// </summary>
        private void switchScreenshot(bool forward)
        {
            ssNext = ScreenshotTime;
            if (Ads[SelectedIndex].GetScreenCount() > 0)
            {
                if (forward)
                    SsIx = (SsIx + 1) % Ads[SelectedIndex].GetScreenCount();
                else
                    SsIx = (SsIx > 0 ? SsIx - 1 : Ads[SelectedIndex].GetScreenCount() - 1);
            }
            else
                SsIx = -1;
        }

        /// <summary>
        /// Closed draws nothing. The order inside each case sets the layering, and Screenshots
        /// leaves out the banner so the image covers the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (DisplayState == DisplayState.Closed)
                return;
            Spb.Begin();
            switch (DisplayState)
            {
                case DisplayState.Main:
                    DrawBackground();
                    DrawAdList();
                    DrawBanner();
                    break;
                case DisplayState.Detail:
                    DrawBackground();
                    DrawBanner();
                    DrawAdFull();
                    break;
                case DisplayState.Screenshots:
                    DrawBackground();
                    DrawScreenshot();
                    break;
                default:
                    throw new Exception("Unknown DisplayState: " + DisplayState);
            }
            Spb.End();
        }

        /// <summary>
        /// The Spb check means the constructor's call and the framework's later call create these
        /// resources only once.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
            if (Spb != null)
                return;
            Spb = new SpriteBatch(Game.GraphicsDevice);
            Pixel = new Texture2D(Game.GraphicsDevice, 1, 1);
            Pixel.SetData<Color>(new[] { Color.White });
            AButtonTex = Game.Content.Load<Texture2D>("button-a");
            ApplyColors();
        }

        private void DrawBackground()
        {
            Spb.Draw(Pixel,
                new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Background);
        }

        private void DrawBanner()
        {
            if (BannerHeight > 0 && Banner != null)
                Spb.Draw(Banner, new Rectangle(0, 0, ScreenSize.X, BannerHeight), Color.White);
        }

        private void DrawAdList()
        {
            // Stacks buttons down from Position and stops once pos passes the screen bottom. Both
            // the loop and the button bounds add ButtonSpacing, so each gap is 4 pixels.
            Vector2 pos = Position;
            for (int i = 0; i < Ads.Length && pos.Y < ScreenSize.Y; i++, pos.Y += ButtonSpacing)
                if (i == SelectedIndex)
                    DrawAdSel(i, ref pos);
                else DrawAdDesel(i, ref pos);
        }

        /// <summary>
        /// Moves pos to the button's bottom so the caller can place the next one.
        /// </summary>
        private void DrawAdDesel(int ix, ref Vector2 pos)
        {
            Rectangle bounds = new Rectangle((int)pos.X, (int)pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth * 2), (int)AdHeights[ix]);
            pos.Y = bounds.Bottom;
            DrawButtonBase(bounds, Ads[ix]);
        }

        private void DrawAdSel(int ix, ref Vector2 pos)
        {
            Rectangle bounds = new Rectangle((int)pos.X, (int)pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth * 2), (int)AdHeights[ix]);
            pos.Y = bounds.Bottom;
            DrawButtonBase(bounds, Ads[ix]);
            // Selector square is inset from the left edge and centered vertically; with size 25
            // its x offset is 12 + 1 = 13.
            int selBoxX = bounds.X + SelectorSize / 2 + SelectorSize % 2;
            int selBoxY = bounds.Y + bounds.Height / 2 - SelectorSize / 2;
            DrawBorderedRect(new Rectangle(selBoxX, selBoxY, SelectorSize, SelectorSize), Pixel, Selector, SelectorBorder, ButtonBorderWidth);
            // Short description starts right of the box art and below the scaled title. For
            // example, with BoxAspect 1 it starts 100 + 168 + 3 = 271 pixels from the left.
            int descLeft = (int)(SelectorSize * 4 + (ButtonSelectHeight - ButtonBorderWidth * 4) * Ads[ix].BoxAspect + ButtonBorderWidth);
            int descTop = (int)(Font.MeasureString(Ads[ix].Title).Y * FontScaleTitle + ButtonBorderWidth * 2);
            Rectangle descBounds = new Rectangle(bounds.X + descLeft, bounds.Y + descTop, bounds.Width - descLeft - ButtonBorderWidth, bounds.Height - descTop - ButtonBorderWidth);
            TextBox.DrawTextBox(Spb, Font, Ads[ix].ShortDescription, descBounds, ShortOptions);
        }

        private void DrawAdFull()
        {
            //Full bounding box
            UnAd ad = Ads[SelectedIndex];
            int top = Banner != null ? BannerHeight : 0;
            // Height is capped at the space below the banner, so the growing box never runs off
            // screen.
            Rectangle bounds = new Rectangle((int)(BorderWidth), top + ButtonSpacing, ScreenSize.X - (int)(BorderWidth * 2), (int)Math.Min(ScreenSize.Y - top - ButtonSpacing * 2, AdHeights[SelectedIndex]));

            DrawButtonBase(bounds, ad);

            // Detail area begins under a header strip ButtonHeight + 28 tall, and its height is
            // clamped at zero while the box is still small.
            Rectangle detRect = new Rectangle(bounds.X, bounds.Y + ButtonHeight + 28, bounds.Width, bounds.Height);
            detRect.Height = Math.Max(0, detRect.Height - ButtonHeight - 30);

            // The left half holds the long description, inset from the border, and the right half
            // holds the screenshot.
            Rectangle ssInnerRect = new Rectangle(detRect.X, detRect.Y, detRect.Width / 2, detRect.Height);
            Rectangle ssOuterRect = ssInnerRect;
            ssOuterRect.X += (int)(ButtonBorderWidth * 2.5f);
            ssOuterRect.Width -= (int)(ButtonBorderWidth * 4);
            TextBox.DrawTextBox(Spb, Font, ad.LongDescription, ssOuterRect, LongOptions);

            if (SsIx >= 0) //There was an image
            {
                ssInnerRect.X += ssInnerRect.Width;
                ssInnerRect.Width -= (int)(ButtonBorderWidth * 1.5f);
                // Keeps the 16:9 shape by capping height at width × 0.5625.
                ssInnerRect.Height = Math.Min(ssInnerRect.Height, (int)(ssInnerRect.Width * ScreenshotAspect));
                Spb.Draw(ad.GetScreen(SsIx), ssInnerRect, Color.White);

                Vector2 aPos = new Vector2(ssInnerRect.X + 50, ssInnerRect.Bottom + 4);
                // The hint appears only when the height matches the last frame, that is, once the
                // expand animation has finished.
                if (bounds.Height == lastDetailHeight)
                {
                    Spb.Draw(AButtonTex, aPos, null, Color.White, 0, Vector2.Zero, 0.25f, SpriteEffects.None, 0);
                    Spb.DrawString(Font, "View Fullscreen", aPos + Vector2.UnitX * 45, LongText);
                }
                lastDetailHeight = bounds.Height;
            }
        }

        /// <summary>
        /// Draws a standard ad viewing base.
        /// </summary>
        /// <param name="bounds">The bounding box of the background</param>
        private void DrawButtonBase(Rectangle bounds, UnAd ad)
        {
            // Box art height is limited to ButtonHeight in Detail and to 168 (ButtonSelectHeight
            // less four border widths) otherwise, and never exceeds the button's height less four
            // border widths. Width follows BoxAspect, and keywords are drawn only in Detail.
            int innerBoundsHeight = DisplayState == DisplayState.Detail ? ButtonHeight : ButtonSelectHeight - ButtonBorderWidth * 4;
            DrawBorderedRect(bounds, ButtonGradient, Color.White, ButtonBorder, ButtonBorderWidth);
            int boxHeight = Math.Min(bounds.Height - ButtonBorderWidth * 4, innerBoundsHeight);
            int boxWidth = (int)(boxHeight * ad.BoxAspect);
            bounds = new Rectangle(bounds.X + SelectorSize * 2 + ButtonBorderWidth, bounds.Y + ButtonBorderWidth * 2, boxWidth, boxHeight);
            Spb.Draw(ad.GetBox(), bounds, Color.White);
            Vector2 titlePos = new Vector2(bounds.X + boxWidth + SelectorSize * 2, bounds.Y);
            Spb.DrawString(Font, ad.Title, titlePos, TitleText, 0f, Vector2.Zero, FontScaleTitle, SpriteEffects.None, 0f);
            if (DisplayState == DisplayState.Detail && ad.Keywords != null)
                Spb.DrawString(Font, ad.Keywords, titlePos + Vector2.UnitY * (Font.LineSpacing * FontScaleTitle), TitleText * 0.75f, 0f, Vector2.Zero, FontScaleKeywords, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws a bordered rectangle.
        /// </summary>
        /// <param name="background">The background image for the container.</param>
        /// <param name="bgColor">The background tint.</param>
        /// <param name="borderColor">The border color</param>
        /// <param name="width">The width of the border</param>
        private void DrawBorderedRect(Rectangle bounds, Texture2D background, Color bgColor, Color borderColor, int width)
        {
            // Draws the fill, then four border strips of the given width inside the edges: top,
            // left, bottom, right.
            Spb.Draw(background, bounds, bgColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, bounds.Width, width), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, width, bounds.Height), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y + bounds.Height - width, bounds.Width, width), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X + bounds.Width - width, bounds.Y, width, bounds.Height), borderColor);
        }

        private void DrawScreenshot()
        {
            UnAd ad = Ads[SelectedIndex];
            // Stretches the current screenshot over the whole screen. A counter such as "2 | 5"
            // appears only when the ad has two or more shots.
            Spb.Draw(ad.GetScreen(SsIx), new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Color.White);
            int ssCount = ad.GetScreenCount();
            if (ssCount < 2)
                return;
            string stats = (SsIx + 1) + " | " + ssCount;
            Vector2 center = Font.MeasureString(stats) / 2;
            // Centered on the viewport width rather than ScreenSize.
            Vector2 pos = new Vector2(Spb.GraphicsDevice.Viewport.Width / 2f, ScreenshotTextY);
            // Two shadow copies offset 1.3 pixels down-right and up-left, with the highlight drawn
            // on top, outline the counter.
            Spb.DrawString(Font, stats, pos + (1.3f * Vector2.One), ScreenshotTextShadow, 0, center, FontScaleScreenshot, SpriteEffects.None, 0);
            Spb.DrawString(Font, stats, pos - (1.3f * Vector2.One), ScreenshotTextShadow, 0, center, FontScaleScreenshot, SpriteEffects.None, 0);
            Spb.DrawString(Font, stats, pos, ScreenshotTextHighlight, 0, center, FontScaleScreenshot, SpriteEffects.None, 0);
        }
    }
}
