/*
 * Builds the options menu and its two sub-menus for music and sound. OptionsMenu routes each entry
 * by its text to the music screen, the sound screen or the ad viewer. The music and sound screens
 * read a saved setting to pick their starting entry and write a new value on select. The choice
 * lives in the low part of that number (value mod 2 for music, mod 4 for sound), and the rest
 * counts up with each save. SoundSettingScreen also previews the highlighted level by applying it
 * to the shared Volume and playing a sound every 15 updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Util;
using Microsoft.Xna.Framework.Audio;
using FiskalClif.ScoreMgmt;

namespace FiskalClif
{
    // child menu system
    internal class OptionsMenu : FKMenuScreen
    {
        public OptionsMenu(bool highlightAds)
            : this()
        {
            // Index 2 is "More Games!", the third entry added by the other constructor.
            if (highlightAds)
                SelectedIndex = 2;
        }

        public OptionsMenu()
            : base("Options")
        {
            MenuEntries.Add(new FKMenuEntry("Music"));
            MenuEntries.Add(new FKMenuEntry("Sounds"));
            MenuEntries.Add(new FKMenuEntry("More Games!"));
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            string choice = MenuEntries[entryIndex].Text;
            // Entries are matched by their displayed text, so renaming an entry in the constructor
            // requires changing the string here too.
            if (choice == "Music")
                Owner.AddScreen(new MusicSettingScreen(), ControllingPlayer);
            if (choice == "Sounds")
                Owner.AddScreen(new SoundSettingScreen(), ControllingPlayer);
            if (choice == "More Games!")
                Owner.AddScreen(new AdViewScreen(playerIndex, Game1.AdComp), playerIndex);

            base.OnSelectEntry(entryIndex, playerIndex);
        }
    }

    internal class MusicSettingScreen : FKMenuScreen
    {
        internal const float EnabledVolume = 0.33f;

        public MusicSettingScreen()
            : base("Music")
        {

            MenuEntries.Add(new FKMenuEntry("On"));
            MenuEntries.Add(new FKMenuEntry("Off"));

            SelectedIndex = MyScores.Inst.GetSavedSetting(SavedSettings.MusicEnabled, 0) % 2; // %2 since the value counts up by two, with Off in its low bit
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            int value = 2 *
                (1 + 
                    MyScores.Inst.GetSavedSetting(SavedSettings.MusicEnabled, 0) / 2); // 0,1,2,3 => 0,0,1,1 => 2,2,4,4 [counts up from the old value, which only a value not lower replaces]
            // With a saved 3 (Off), value is 2 * (1 + 1) = 4, so On stores 4 and Off stores 5.
            // Reading back, 4 % 2 = 0 selects On and 5 % 2 = 1 selects Off.
            if (entryIndex == 0)
            {
                MyScores.Inst.SetSavedSetting(SavedSettings.MusicEnabled, value);
                // The new level is applied to the media player at once, not only saved.
                MediaPlayer.Volume = EnabledVolume;
            }
            else if (entryIndex == 1)
            {
                MyScores.Inst.SetSavedSetting(SavedSettings.MusicEnabled, value + 1);
                MediaPlayer.Volume = 0;
            }

            ExitScreen();
            base.OnSelectEntry(entryIndex, playerIndex);
        }
    }

    internal class SoundSettingScreen : FKMenuScreen
    {
        /// <summary>
        /// Static, so there is one sound level for the whole game, changed both by saving and by
        /// previewing.
        /// </summary>
        internal static float Volume;

        public SoundSettingScreen()
            : base("Sounds")
        {
            MenuEntries.Add(new FKMenuEntry("High"));
            MenuEntries.Add(new FKMenuEntry("Med"));
            MenuEntries.Add(new FKMenuEntry("Low"));
            MenuEntries.Add(new FKMenuEntry("Off"));

            SelectedIndex = MyScores.Inst.GetSavedSetting(SavedSettings.SoundLevel, 0) % 4; // %4 since the value counts up by four, with the level in its low bits
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            int value =
                4 *
                (1 +
                    MyScores.Inst.GetSavedSetting(SavedSettings.SoundLevel, 0) / 4); // 0,1,2,3,4 => 0,0,0,0,1 => 4,4,4,4,8 [counts up from the old value, which only a value not lower replaces]
            // Stores the highlighted entry's index in the low two bits. With a saved 6, value is 4
            // * (1 + 1) = 8, so picking Med stores 9, and 9 % 4 = 1 brings Med back next time.
            MyScores.Inst.SetSavedSetting(
                SavedSettings.SoundLevel,
                value + SelectedIndex);
            SetVolume(SelectedIndex);
            ExitScreen();
            base.OnSelectEntry(entryIndex, playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Undoes the preview by passing the full saved number, from which SetVolume takes the
            // level with mod 4. With nothing saved, the default 0 means High.
            SetVolume(MyScores.Inst.GetSavedSetting(SavedSettings.SoundLevel, 0));
            base.OnCancel(playerIndex);
        }

        int playDelay;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // playDelay starts at 0, so the first update plays a sound. After that one plays every
            // 15 updates: a coin two times in three on average, a bill otherwise.
            if (--playDelay <= 0)
            {
                if (Utils.Random.Next(3) != 0)
                    TitleScreen.PlayCoinSound();
                else
                    TitleScreen.PlayBillSound();
                playDelay = 15;
            }
            // Applying the highlighted level on every update lets the player hear each level while
            // moving through the list.
            SetVolume(SelectedIndex);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        internal static void SetVolume(int selectedVolume)
        {
            // Accepts either a menu index or a full saved value, since only the value mod 4
            // matters.
            switch (selectedVolume % 4)
            {
                case 3: // off
                    Volume = 0;
                    break;
                case 2: // low
                    Volume = 0.22f;
                    break;
                case 1: // med
                    Volume = 0.5f;
                    break;
                default: // high
                    Volume = 0.95f;
                    break;
            }
        }
    }
}
