/*
 * Sets up a 1280x720 multisampled window and a screen manager that opens on a title screen, then
 * loads the theme song, both road tracks, both story scripts, saved scores and the banner ads into
 * static fields. Other code reads those fields through the class. The first Update starts the
 * looping music, and the game exits once the screen manager holds no screens. A static reference
 * to the one instance lets the static RestartTrack reach the loaded song.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;
using ScreenManagement;
using FiskalClif.ScoreMgmt;
using FiskalClif.Gameplay;

namespace FiskalClif
{
    public class Game1 : Game
    {
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        private readonly ScreenManager SMgr;
        private Song themeSong;
        internal static Story story, hardStory;

        internal static FiskalClif.Gameplay.Track EasyTrack = null;
        internal static FiskalClif.Gameplay.Track HardTrack = null;
        internal static UnAdComp AdComp;

        /// <summary>
        /// Set in the constructor; RestartTrack also needs LoadContent to have loaded themeSong.
        /// </summary>
        private static Game1 inst;

        internal static float StartingPosition = .20f;

        private readonly Color
            BackgroundColor = new Color(214, 204, 154);

        /// <summary>
        /// Makes music start once, on the first Update, which comes after LoadContent has loaded
        /// the song.
        /// </summary>
        private bool playedOnce = false;

        public Game1()
        {
            inst = this;
            this.Components.Add(new GamerServicesComponent(this));
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples; cap them at what common drivers offer.
            graphics.PreparingDeviceSettings += (s, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            ScreenManagement.ScreenManager.DefaultFontAsset =
                "mainfont2";
            SMgr = new ScreenManagement.ScreenManager(this);
            Components.Add(SMgr);
            SMgr.AddScreen(new TitleScreen(), null);
            Vibrator.Init(this);
        }
        /// <summary>
        /// One buffer of four border rectangles, filled by GetRectangleBorders and reused on every
        /// margin draw.
        /// </summary>
        private static readonly Rectangle[] Bounds = new Rectangle[4];
        protected override void Initialize()
        {
            base.Initialize();

        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // load music
            themeSong = Content.Load<Song>( "Tsixes - Toutwoui");

            EasyTrack = new FiskalClif.Gameplay.Track("Content/track-easy.txt", this);
            HardTrack = new FiskalClif.Gameplay.Track("Content/track-hard.txt", this);
            // Both static Story settings are assigned before either Story is constructed.
            Story.DefaultFont = "mainfont2";
            Story.BubbleTex = Content.Load<Texture2D>("text-bubble");
            story = new Story(XmlReader.Create("Content/scenes.xml"), this);
            hardStory = new Story(XmlReader.Create("Content/scene-hard.xml"), this);

            MyScores.Inst.LoadData(this);

            // Builds one UnAd per row of UnAd.Ads. Columns 0 to 3 are always passed, with column 1
            // prefixed by "ads/". Column 4 is passed only when the row has five or more entries,
            // so a four-entry row gives null.
            UnAd[] ads = new UnAd[UnAd.Ads.GetLength(0)];
            for (int q = 0; q < ads.Length; q++)
                ads[q] = new UnAd(Content,
                UnAd.Ads[q][0], "ads/"+UnAd.Ads[q][1], UnAd.Ads[q][2], UnAd.Ads[q][3],
                UnAd.Ads[q].Length < 5 ? null : UnAd.Ads[q][4]);

            AdComp = new UnAdComp(this, null, ads,
                Content.Load<SpriteFont>("mainfont1"),
                Content.Load<Texture2D>("ads/dranoren_banner2"));

        }
        protected override void UnloadContent()
        {

        }
        protected override void Update(GameTime gameTime)
        {
            // exit if we have no screens left
            if (SMgr.ScreenCount < 1)
                Exit();

            if (!playedOnce)
            {
                playedOnce = true;
                RestartTrack();
            }

            base.Update(gameTime);
        }
        public static void RestartTrack()
        {
            MediaPlayer.IsRepeating = true;
            // The setting defaults to 0. An even value plays at 0.33 volume and an odd value
            // mutes, so 0 gives 0.33 and 1 gives 0.
            if( MyScores.Inst.GetSavedSetting( SavedSettings.MusicEnabled, 0)%2==0)
                MediaPlayer.Volume = MusicSettingScreen.EnabledVolume;
            else
                MediaPlayer.Volume = .00f;
            // The song plays even when muted, so the loop keeps running at volume zero.
            MediaPlayer.Play(inst.themeSong);
        }
        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw puts components such as screens and ads over the
            // background.
            GraphicsDevice.Clear(BackgroundColor);
            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws a one-pixel white frame inset by the given amounts. For example, 64 and 36 on a
        /// 1280x720 viewport frame the rectangle at (64,36) sized 1152x648.
        /// </summary>
        private void DrawScreenMargins(int pixelsInX, int pixelsInY)
        {
            spriteBatch.Begin();

            Util.Utils.GetRectangleBorders(
                    new Rectangle(pixelsInX, pixelsInY,
                            GraphicsDevice.Viewport.Width - 2*pixelsInX,
                            GraphicsDevice.Viewport.Height - 2 * pixelsInY),
                    1, Bounds);

            spriteBatch.Draw(Util.Utils.Pixel(GraphicsDevice),
                Bounds[0],  Color.White);
            spriteBatch.Draw(Util.Utils.Pixel(GraphicsDevice),
                Bounds[1],  Color.White);
            spriteBatch.Draw(Util.Utils.Pixel(GraphicsDevice),
                Bounds[2],  Color.White);
            spriteBatch.Draw(Util.Utils.Pixel(GraphicsDevice),
                Bounds[3], Color.White);

            spriteBatch.End();
        }
    }
}
