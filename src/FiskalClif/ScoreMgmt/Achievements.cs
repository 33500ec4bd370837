namespace FiskalClif.ScoreMgmt
{
    /// <summary>
    /// Unlock indices, as MyScores.IsUnlocked takes them.
    /// </summary>
    static class Achievements
    {
        /// <summary>
        /// The unlock that opens the Global Earnings High Scores (TitleScreen.UnlockMessages[1]).
        /// </summary>
        public const int WonHard = 1;
    }
}
