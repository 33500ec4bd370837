/*
 * Keys for persisted settings: save date, music toggle, sound level.
 */
namespace FiskalClif.ScoreMgmt
{
    enum SavedSettings { LastSaveDate, MusicEnabled, SoundLevel }
}
