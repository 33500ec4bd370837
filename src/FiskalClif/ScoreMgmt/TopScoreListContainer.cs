/*
 * Keeps a number of high-score lists. Each list holds at most one entry per gamertag, sorted by
 * score, highest first: a new entry replaces that gamertag's entry when it does not rank lower and
 * is dropped otherwise, and past the list size the lowest entry goes. Entries of a list may carry
 * a number of tag bytes, which order entries of equal score, first byte first. The lists are saved
 * to and read from a binary stream, and synchronised with another player's container one list a
 * round, a record per entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Net;

namespace FiskalClif.ScoreMgmt
{
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        private readonly int MaxListSize;
        private readonly List<TopScoreEntry>[] Lists;
        private readonly Dictionary<String, TopScoreEntry>[] ByGamertag;
        private readonly int[] TagCounts;

        private readonly Queue<KeyValuePair<int, TopScoreEntry>> AddedWhileSyncing = new Queue<KeyValuePair<int, TopScoreEntry>>();
        private bool isSyncing = false;
        private int sendList, sendIx;

        public TopScoreListContainer(int listCount, int maxListSize)
        {
            this.MaxListSize = maxListSize;
            this.Lists = new List<TopScoreEntry>[listCount];
            this.ByGamertag = new Dictionary<String, TopScoreEntry>[listCount];
            this.TagCounts = new int[listCount];
            for (int l = 0; l < listCount; l++)
            {
                this.Lists[l] = new List<TopScoreEntry>();
                this.ByGamertag[l] = new Dictionary<String, TopScoreEntry>();
            }
        }

        /// <summary>
        /// Reads what save wrote; throws on data it cannot read.
        /// </summary>
        public TopScoreListContainer(BinaryReader reader) : this(reader.ReadInt32(), reader.ReadInt32())
        {
            for (int l = 0; l < this.ListCount; l++)
            {
                this.SetTagCount(l, reader.ReadInt32());
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    this.addEntry(l, readEntry(reader, this.TagCounts[l]));
            }
        }

        public int ListCount { get { return this.Lists.Length; } }

        public void SetTagCount(int listIx, int count) { this.TagCounts[listIx] = count; }

        public void save(BinaryWriter writer)
        {
            writer.Write(this.ListCount);
            writer.Write(this.MaxListSize);
            for (int l = 0; l < this.ListCount; l++)
            {
                writer.Write(this.TagCounts[l]);
                writer.Write(this.Lists[l].Count);
                foreach (var tse in this.Lists[l])
                    writeEntry(writer, tse, this.TagCounts[l]);
            }
        }

        private static void writeEntry(BinaryWriter writer, TopScoreEntry tse, int tagCount)
        {
            writer.Write(tse.Gamertag);
            writer.Write(tse.Score);
            for (int t = 0; t < tagCount; t++)
                writer.Write(tse.Tags != null && t < tse.Tags.Length ? tse.Tags[t] : (byte)0);
        }

        private static TopScoreEntry readEntry(BinaryReader reader, int tagCount)
        {
            return new TopScoreEntry(reader.ReadString(), reader.ReadInt32(), tagCount > 0 ? reader.ReadBytes(tagCount) : null);
        }

        /// <summary>
        /// Compares by score, then by the list's tag bytes, first byte first.
        /// </summary>
        private int compare(int listIx, TopScoreEntry a, TopScoreEntry b)
        {
            int c = a.Score.CompareTo(b.Score);
            for (int t = 0; c == 0 && t < this.TagCounts[listIx]; t++)
                c = a.Tags[t].CompareTo(b.Tags[t]);
            return c;
        }

        public void addEntry(int listIx, TopScoreEntry entry)
        {
            var list = this.Lists[listIx];
            TopScoreEntry old;
            if (this.ByGamertag[listIx].TryGetValue(entry.Gamertag, out old))
            {
                if (this.compare(listIx, entry, old) < 0) return;
                list.Remove(old);
            }
            // After every entry of the same or a higher score and tags
            int lo = 0, hi = list.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (this.compare(listIx, list[mid], entry) >= 0) lo = mid + 1;
                else hi = mid;
            }
            list.Insert(lo, entry);
            this.ByGamertag[listIx][entry.Gamertag] = entry;
            if (list.Count > this.MaxListSize)
            {
                this.ByGamertag[listIx].Remove(list[list.Count - 1].Gamertag);
                list.RemoveAt(list.Count - 1);
            }
        }

        /// <summary>
        /// Adds the entry, and lets a synchronisation under way send it too.
        /// </summary>
        public void addEntry(int listIx, TopScoreEntry entry, OnlineDataSyncManager syncMgr)
        {
            this.addEntry(listIx, entry);
            if (this.isSyncing && syncMgr.Enabled)
                this.AddedWhileSyncing.Enqueue(new KeyValuePair<int, TopScoreEntry>(listIx, entry));
        }

        public int getFullListSize(int listIx) { return this.Lists[listIx].Count; }

        /// <summary>
        /// Fills page with the entries from rank pageIndex * page.Length + 1 on, null after the last.
        /// </summary>
        public void fillPageFromFullList(int listIx, int pageIndex, TopScoreEntry[] page)
        {
            var list = this.Lists[listIx];
            for (int i = 0; i < page.Length; i++)
            {
                int rank = pageIndex * page.Length + i;
                page[i] = rank >= 0 && rank < list.Count ? list[rank] : null;
                if (page[i] != null) page[i].RankAtLastPageFill = rank + 1;
            }
        }

        /// <summary>
        /// Fills the page that holds the gamertag's entry and returns its index, or fills the page
        /// with nulls and returns -1 when the gamertag isn't on the list.
        /// </summary>
        public int fillPageThatContainsGamertagFromFullList(int listIx, TopScoreEntry[] page, String gamertag)
        {
            TopScoreEntry tse;
            int pageIndex = this.ByGamertag[listIx].TryGetValue(gamertag, out tse) ?
                this.Lists[listIx].IndexOf(tse) / page.Length : -1;
            this.fillPageFromFullList(listIx, pageIndex, page);
            return pageIndex;
        }

        public void ClearList(int listIx)
        {
            this.Lists[listIx].Clear();
            this.ByGamertag[listIx].Clear();
        }

        #region IOnlineSyncTarget
        public int synchronizationRounds() { return this.ListCount; }

        public void startSynchronization()
        {
            this.AddedWhileSyncing.Clear();
            this.isSyncing = true;
        }

        public void endSynchronization()
        {
            this.isSyncing = false;
            this.AddedWhileSyncing.Clear();
        }

        public void prepareForSending(int syncRound)
        {
            this.sendList = syncRound;
            this.sendIx = 0;
        }

        /// <summary>
        /// Writes one record (the list, the gamertag, the score and the tags): first the entries
        /// added while the synchronisation runs, then the round's list.
        /// </summary>
        public bool writeTransferRecord(PacketWriter writer)
        {
            KeyValuePair<int, TopScoreEntry> record;
            if (this.AddedWhileSyncing.Count > 0)
                record = this.AddedWhileSyncing.Dequeue();
            else if (this.sendIx < this.Lists[this.sendList].Count)
                record = new KeyValuePair<int, TopScoreEntry>(this.sendList, this.Lists[this.sendList][this.sendIx++]);
            else
                return false;
            writer.Write((byte)record.Key);
            writeEntry(writer, record.Value, this.TagCounts[record.Key]);
            return true;
        }

        /// <summary>
        /// Merges one received record by the addEntry rule.
        /// </summary>
        public bool readTransferRecord(PacketReader reader)
        {
            if (reader.BaseStream.Position >= reader.BaseStream.Length) return false;
            int listIx = reader.ReadByte();
            this.addEntry(listIx, readEntry(reader, this.TagCounts[listIx]));
            return true;
        }
        #endregion
    }
}
