using System;

namespace FiskalClif.ScoreMgmt
{
    public class TopScoreEntry
    {
        public readonly String Gamertag;
        public readonly int Score;
        public readonly byte[] Tags;

        /// <summary>
        /// The 1-based rank, set each time a page is filled with this entry.
        /// </summary>
        public int RankAtLastPageFill;

        public TopScoreEntry(String gamertag, int score) : this(gamertag, score, null) { }

        public TopScoreEntry(String gamertag, int score, byte[] tags)
        {
            this.Gamertag = gamertag;
            this.Score = score;
            this.Tags = tags;
        }
    }
}
