/*
 * Describes one promoted game and loads its art on demand from a content manager. Images are found
 * by name from ContentPrefix: the box cover is the prefix plus "box", and the screenshots are the
 * prefix plus 0, 1, 2 and so on. GetBox, GetScreenCount and GetScreen load on first use and keep
 * the result. The Load methods return early once loaded, so repeated calls do not reload. The
 * static Ads table holds text for several games in the order the constructor takes it after the
 * content manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Util;
using FiskalClif.ScoreMgmt;

namespace FiskalClif
{
    public class UnAd
    {
        public readonly Microsoft.Xna.Framework.Content.ContentManager Content;
        public readonly string Title, ContentPrefix;
        public readonly string ShortDescription, LongDescription;
        public readonly string Keywords;
        /// <summary>
        /// Filled by the static constructor; each inner array holds title, content prefix, short
        /// description, long description and keywords.
        /// </summary>
        public static readonly string[][] Ads;

        public UnAd(Microsoft.Xna.Framework.Content.ContentManager cmgr, string title, string contentPrefix, string shortDesc, string longDesc)
            : this(cmgr, title, contentPrefix, shortDesc, longDesc, null)
        { }
        public UnAd(Microsoft.Xna.Framework.Content.ContentManager cmgr, string title, string contentPrefix, string shortDesc, string longDesc, string keywords)
        {
            Content = cmgr;
            Title = title;
            ContentPrefix = contentPrefix;
            ShortDescription = shortDesc;
            LongDescription = longDesc;
            Keywords = keywords;
        }

        public float BoxAspect = 0.7083333f;
        Texture2D BoxArt = null;
        /// <summary>
        /// Loads on the first call; with prefix "dbp" the asset name is "dbpbox".
        /// </summary>
        public Texture2D GetBox()
        {
            if (BoxArt == null)
                LoadBox();
            return BoxArt;
        }

        Texture2D[] Screens = null;
        public int GetScreenCount()
        {
            // The count is whatever LoadScreens found, which can be 0 if no image numbered 0
            // exists.
            if (Screens == null)
                LoadScreens();
            return Screens.Length;
        }
        public Texture2D GetScreen(int index)
        {
            if (Screens == null)
                LoadScreens();
            // An index outside 0 to GetScreenCount() - 1 throws.
            return Screens[index];
        }

        public void LoadBox()
        {
            if (BoxArt != null)
                return;
            BoxArt = Content.Load<Texture2D>(ContentPrefix + "box");
        }

        public void LoadScreens()
        {
            // A non-null array, even an empty one, counts as loaded, so a scan that found nothing
            // is not retried.
            if (Screens != null)
                return;
            List<Texture2D> screens = new List<Texture2D>();
            // Scans "dbp0", "dbp1" and so on until Content.Load throws, and any exception ends the
            // list. Screenshots must therefore be numbered from 0 with no gap, since anything
            // after a missing number is never loaded.
            for (int i = 0; true; i++)
            {
                try
                {
                    screens.Add(Content.Load<Texture2D>(ContentPrefix + i));
                }
                catch
                {
                    break;
                }
            }
            Screens = screens.ToArray();
        }

        static UnAd()
        {
            // Entries line up with the six-argument constructor's title, contentPrefix, shortDesc,
            // longDesc and keywords parameters.
            Ads = new string[][] { // title, folderName, summary, description, tags
                new string[] {"Drinkards Beer Pong", "dbp", "Drinkards Beer Pong mixes up a cocktail of drinking and intense competition. Don't start a riot.",
                            "Play Beer Pong with Full 3D Physics in 3 detailed venues as you unlock over 25 custom tables.  " +
                            "With 2-4 Players including CPUs, customizable rules (Re-racks, Island Shots, even Bounce- Blocking), " +
                            "and LIVE multiplayer, this game has it all! Socialize and make new friends weekly on Beer Pong Thursday. " +
                            "Solo players can challenge the highest Global Scores in Streak Mode. Just check out the screenshots already!",
                            "\"xbox bing: drinkards\"" },
                new string[] {"3D-struction", "_3D-", "3D-struction brings eye-popping 3D graphics to a revamped classic game. Get your glasses.",
                            "Supporting 3D-TV, Anaglyph (Red/Cyan and Green/Magenta), and even Cross-Eyed 3D modes, this game is designed to pop! " +
                            "See through many layers of blocks as you clear 35 finely-crafted puzzles, alone or with a friend. " +
                            "Each level is a new challenge as you work to earn the maximum of 4 Stars of Commendation, so work quickly " +
                            "and create combos to earn your way to the top High Score!",
                            "\"xbox bing: colored glasses\"" },
                new string[] {"Drinkards", "drinkards", "Drinkards lowers inhibition, may cause chaos, and increases mood.  Please play responsibly.",
                            "Drinkards is the best party on Xbox! Bring your friends, then start drawing cards. " +
                            "The cards dictate who must drink. Try to stay sober though, or you'll quickly start failing both of two Sobriety Tests -- " +
                            "and lowest BAC wins! Up to 30 friends can play, so invite everyone! Please enjoy responsibly.",
                            "\"xbox bing: drinkards\"" },
                new string[] {"Snowball Showdown", "snowshow", "In Snowball Showdown, don your mittens for intense 2D combat on 5 maps with 6 winter weapons!",
                            "Snowball Showdown pits you against friends and the world! A charming top-down multiplayer shooter that provides the excitement " +
                            "of a snowball fight no matter what the weather is like outside! With Quick and Private game modes, Xbox LIVE play and multiplayer " +
                            "splitscreen, this is the \"coolest\" shooter around. At just 80 MSP, Snowball Showdown is also one of the best values in competitive gaming!",
                            "\"xbox bing: snowball showdown\"" },
            };
        }
    }
}
