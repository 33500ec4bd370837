/*
 * Keeps the game's score, earnings, unlock and medal state in isolated storage and feeds it to the
 * online score sync. LoadData must run first: it creates the sync manager, reads the three data
 * files and rebuilds date-sorted copies of the two offline win lists. It also clears day and week
 * lists when the saved access time is stale. AddEndGameData then records each finished run in the
 * offline lists and, for a signed-in Live player, the online lists. It reports newly earned
 * unlocks and medals through the static NewUnlocks and NewMedals lists.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.IO;
using Util;

namespace FiskalClif.ScoreMgmt
{
    class MyScores
    {
        /// <summary>
        /// Single shared instance; every caller reads and writes the same caches and lists through
        /// it.
        /// </summary>
        public static readonly MyScores Inst = new MyScores();

        public static readonly String GuestId = "Guests";
        /// <summary>
        /// Reference point for stored save times, which are whole seconds since this instant, and
        /// for the day and week numbers in isWithin.
        /// </summary>
        public static readonly DateTime EpochTime = new DateTime(2013, 1, 7, 8, 9, 42, DateTimeKind.Utc);
        /// <summary>
        /// Total-earnings thresholds; IsUnlocked(i) compares the all-player total against entry i,
        /// and index 5 also backs medal 0.
        /// </summary>
        public static readonly int[] UnlockLevels = { 150000, 500000, 1000000, 2000000, 5000000, 10000000 };
        private static readonly String FileOn = "hso.dat";
        private static readonly String FileOff = "hsf.dat";
        private static readonly String FileMedals = "fmed.dat";
        public const int ScoreVersion = 1;

        /// <summary>
        /// HSOn lists come in groups of three per run, for all-time, daily and weekly: 0-2 for the
        /// easy run and 3-5 for the hard run. List 6 holds total earnings, 7 holds today's
        /// earnings, 8 holds the week's earnings, and 9 plus runIndex holds win counts. In HSOff,
        /// lists 0 and 1 are wins per run, the next is failed runs, and list 3 stores settings.
        /// </summary>
        public TopScoreListContainer HSOn = null, HSOff = null;
        public OnlineDataSyncManager SyncMgr = null;
        /// <summary>
        /// Offline win entries ordered by the timestamp encoded at the front of each entry's name,
        /// oldest first.
        /// </summary>
        public readonly List<TopScoreEntry> DateSortedOfflineEasy = new List<TopScoreEntry>(), DateSortedOfflineHard = new List<TopScoreEntry>();

        /// <summary>
        /// Lazily filled per-player sums keyed by player name; the key "all" holds the sum over
        /// every player.
        /// </summary>
        private readonly Dictionary<String, long> CachedEarnings = new Dictionary<string, long>();
        private readonly Dictionary<String, int> CachedToday = new Dictionary<string, int>(), CachedWeek = new Dictionary<string, int>(), CachedWinsEasy = new Dictionary<string, int>(), CachedWinsHard = new Dictionary<string, int>();
        /// <summary>
        /// Maps a player name to the online list indexes on which that player was in the top ten
        /// when the list was cleared.
        /// </summary>
        private readonly Dictionary<String, List<int>> CachedMedalers = new Dictionary<String, List<int>>();
        private DateTime LastAccess = DateTime.UtcNow;

        private readonly TopScoreEntry[] TmpTSE1 = new TopScoreEntry[1];
        private readonly TopScoreEntry[] TSESettings = new TopScoreEntry[10];
        private int TodaysEarnings = 0;
        private readonly TopScoreEntry[] Top10 = new TopScoreEntry[10];
        public static readonly List<int> NewMedals = new List<int>(), NewUnlocks = new List<int>();

        internal static bool BeatEasy = false, BeatHard = false, OneMillionDay = false, BeatEasyTrial = false;

        const int OnlineListCount = 14, OnlineListSize = 1428571, OfflineListCount = 4, OfflineListSize = 100000, SettingsList = 3;

        /// <summary>
        /// The sync manager is registered as a game component before any list exists, so it runs
        /// alongside the game from here on.
        /// </summary>
        public void LoadData(Game1 gameComp)
        {
            this.SyncMgr = new OnlineDataSyncManager(ScoreVersion, gameComp);
            gameComp.Components.Add(this.SyncMgr);
            using (IsolatedStorageFile iso = Utils.GetIso())
            {
                if (iso.FileExists(FileOff)) { try { using (var input = iso.OpenFile(FileOff, FileMode.Open)) this.HSOff = new TopScoreListContainer(new BinaryReader(input)); } catch { } }
                // The online file is read only when the offline file loaded; if the offline data
                // is missing or unreadable, both containers start empty.
                if (this.HSOff != null) { try { if (iso.FileExists(FileOn)) using (var input = iso.OpenFile(FileOn, FileMode.Open)) this.HSOn = new TopScoreListContainer(new BinaryReader(input)); } catch { } }
                if (this.HSOff == null) this.HSOff = new TopScoreListContainer(OfflineListCount, OfflineListSize);
                // List 6 gets two tag bytes per entry, which carry the low 16 bits of total
                // earnings (see AddEndGameData).
                if (this.HSOn == null) { this.HSOn = new TopScoreListContainer(OnlineListCount, OnlineListSize); this.HSOn.SetTagCount(6, 2); }
                if (iso.FileExists(FileMedals))
                {
                    using (var input = new BinaryReader(iso.OpenFile(FileMedals, FileMode.Open)))
                    {
                        // Each record is a name, a count, then that many list indexes, the same
                        // layout doSaveAll writes; a record that fails to read is skipped.
                        while (input.BaseStream.Position < input.BaseStream.Length)
                        {
                            try
                            {
                                String gt = input.ReadString();
                                this.CachedMedalers.Add(gt, new List<int>());
                                int m = input.ReadInt32();
                                for (int mI = 0; mI < m; mI++) this.CachedMedalers[gt].Add(input.ReadInt32());
                            }
                            catch { }
                        }
                    }
                }
            }
            // Sized to the largest of the first three offline lists so one buffer serves every
            // full-list read below and in CheckDailyTotals.
            var buffer = new TopScoreEntry[Math.Max(this.HSOff.getFullListSize(2), Math.Max(this.HSOff.getFullListSize(0), this.HSOff.getFullListSize(1)))];
            this.HSOff.fillPageFromFullList(0, 0, buffer);
            foreach (var tse in buffer) if (tse != null) this.DateSortedOfflineEasy.Add(tse);
            this.HSOff.fillPageFromFullList(1, 0, buffer);
            foreach (var tse in buffer) if (tse != null) this.DateSortedOfflineHard.Add(tse);
            this.DateSortedOfflineEasy.Sort(this.compareDates);
            this.DateSortedOfflineHard.Sort(this.compareDates);
            //Check dates
            var lastDateSavedEpochS = this.GetSavedSetting(SavedSettings.LastSaveDate, 0);
            var lastDate = LastAccess;
            // Without a saved setting the current start time is used, so a first run clears
            // nothing.
            if (lastDateSavedEpochS > 0) lastDate = EpochTime.AddSeconds(lastDateSavedEpochS);
            var newWeek = !isWithin(lastDate, true);
            // A new week always counts as a new day, so daily lists are cleared too.
            var newDay = newWeek || !isWithin(lastDate, false);
            if (newDay) ClearDayLists();
            if (newWeek) ClearWeekLists();
            this.SetSavedSetting(SavedSettings.LastSaveDate, (int)(LastAccess - EpochTime).TotalSeconds);
            // Clearing moves top-ten names into the medal map, so the result is written out
            // straight away.
            if (newDay || newWeek) this.doSaveAll();
            //Other checks
            BeatEasy = this.DateSortedOfflineEasy.Count > 0;
            BeatHard = this.DateSortedOfflineHard.Count > 0;
            CheckDailyTotals(buffer);
            SoundSettingScreen.SetVolume(this.GetSavedSetting(SavedSettings.SoundLevel, 0));
        }

        /// <summary>
        /// Snapshots the unlock and medal state first, so the closing loops can report only what
        /// this run newly earned.
        /// </summary>
        public void AddEndGameData(PlayerIndex playerIndex, int runIndex, int score, bool success)
        {
            //Unlock stuff
            var wasUnlocked = new bool[UnlockLevels.Length - 1];
            for (int i = 0; i < wasUnlocked.Length; i++) wasUnlocked[i] = this.IsUnlocked(i);
            var hadMedals = new bool[8];
            for (int i = 0; i < hadMedals.Length; i++) hadMedals[i] = this.HasMedal(i);
            //Update last time
            var newWeek = !isWithin(LastAccess, true);
            var newDay = newWeek || !isWithin(LastAccess, false);
            if (newDay)
            {
                this.CachedToday.Clear();
                ClearDayLists();
            }
            if (newWeek)
            {
                this.CachedWeek.Clear();
                ClearWeekLists();
            }
            LastAccess = DateTime.UtcNow;
            this.SetSavedSetting(SavedSettings.LastSaveDate, (int)(LastAccess - EpochTime).TotalSeconds);
            //Update earnings data
            var gamer = GetGamertag(playerIndex);
            if (gamer == null) gamer = GuestId;
            // Read before the entry is added, so the cached sum is extended by this score rather
            // than counting it twice.
            var totalEarnings = this.GetTotalEarned(gamer) + score;
            this.CachedEarnings[gamer] = totalEarnings;
            // Drops the all-player total so the next IsUnlocked recomputes it including this run.
            this.CachedEarnings.Remove("all");
            // The stored name is the six-character UTC timestamp followed by the player name;
            // later code splits it with Substring(0, 3) for the day, (0, 6) for the time and (6)
            // for the player.
            var entry = new TopScoreEntry(EncodeDate(DateTime.Now.ToUniversalTime()) + gamer, score);
            // Wins go to the list matching the run; failures go to the third from last list, which
            // is list 2 with the four-list default.
            var listNum = success ? runIndex : (this.HSOff.ListCount - 2);
            this.HSOff.addEntry(listNum, entry);
            // The new entry is the newest, so appending keeps the date order without re-sorting.
            if (listNum == 0) this.DateSortedOfflineEasy.Add(entry);
            else if (listNum == 1) this.DateSortedOfflineHard.Add(entry);
            if (gamer != GuestId)
            {
                this.CachedToday[gamer] = this.CachedToday.ContainsKey(gamer) ? this.CachedToday[gamer] + score : this.GetEarningsLimited(gamer, false); // counted afresh, the run is already on the list
                this.CachedWeek[gamer] = this.CachedWeek.ContainsKey(gamer) ? this.CachedWeek[gamer] + score : this.GetEarningsLimited(gamer, true);
                if (success)
                {
                    var scoreEntry = new TopScoreEntry(gamer, score);
                    // The same entry goes to the run's all-time, daily and weekly lists.
                    for (int i = 0; i < 3; i++)
                        this.HSOn.addEntry(i + runIndex * 3, scoreEntry, this.SyncMgr);
                    int winTotal = GetNewWinTotal(gamer, runIndex);
                    this.HSOn.addEntry(9 + runIndex, new TopScoreEntry(gamer, winTotal), this.SyncMgr);
                }
                // Total earnings are a long, so they are split: bits above 16 go into the score
                // and the next two bytes into the tag. For example, 1,000,000 becomes score 15
                // with bytes 66 and 64, since 15*65536 + 66*256 + 64 = 1,000,000.
                this.HSOn.addEntry(6, new TopScoreEntry(gamer, (int)(totalEarnings >> 16), new byte[] { (byte)((totalEarnings >> 8) & 0xFF), (byte)(totalEarnings & 0xFF) }), this.SyncMgr);
                this.HSOn.addEntry(7, new TopScoreEntry(gamer, this.CachedToday[gamer]), this.SyncMgr);
                this.HSOn.addEntry(8, new TopScoreEntry(gamer, this.CachedWeek[gamer]), this.SyncMgr);
            }
            this.doSaveAll();
            for (int i = 0; i < wasUnlocked.Length; i++)
                if (!wasUnlocked[i] && this.IsUnlocked(i))
                    NewUnlocks.Add(i);
            for (int i = 0; i < hadMedals.Length; i++)
                if (!hadMedals[i] && this.HasMedal(i))
                    NewMedals.Add(i);
            // These flags only ever go from false to true and not in trial mode, while
            // BeatEasyTrial reflects the latest run alone.
            if (!BeatEasy && success && runIndex == 0 && !Guide.IsTrialMode) BeatEasy = true;
            if (!BeatHard && success && runIndex == 1 && !Guide.IsTrialMode) BeatHard = true;
            BeatEasyTrial = success && runIndex == 0;
        }

        public bool HasMedal(int index)
        {
            switch (index)
            {
                case 0: return IsUnlocked(5);
                case 1: return hasTop10ForList(2);
                case 2: return hasTop10ForList(5);
                case 3: return hasTop10ForList(8);
                // Medal 4 needs at least 100 recorded wins across both runs combined.
                case 4: return (this.HSOff.getFullListSize(0) + this.HSOff.getFullListSize(1)) >= 100;
                case 5: return hasScoreAbove(0, OfflineListSize);
                case 6: return hasScoreAbove(1, OfflineListSize * 5 / 2);
                case 7: return OneMillionDay;
                // Valid indexes are 0 to 7, matching the eight slots checked in AddEndGameData.
                default: throw new ArgumentException("No Medal with index: " + index);
            }
        }

        private bool hasTop10ForList(int listIx)
        {
            // Checks every stored player name, not only the current player.
            foreach (var k in this.CachedMedalers.Keys)
                if (this.CachedMedalers[k].Contains(listIx))
                    return true;
            return false;
        }
        private bool hasScoreAbove(int listIx, int targetScore)
        {
            // Reads just the first entry of the full list and compares that one score with the
            // target.
            this.HSOff.fillPageFromFullList(listIx, 0, this.TmpTSE1);
            return this.TmpTSE1[0] != null && this.TmpTSE1[0].Score >= targetScore;
        }

        /// <summary>
        /// Sums scores per calendar day across all three win and failure lists. It sets
        /// TodaysEarnings from today's key and raises OneMillionDay if any single day ever reached
        /// 1,000,000.
        /// </summary>
        private void CheckDailyTotals(TopScoreEntry[] recycledBuffer)
        {
            var dict = new Dictionary<String, int>();
            for (int tseIx = 0; tseIx < this.DateSortedOfflineHard.Count; tseIx++)
            {
                var tse = this.DateSortedOfflineHard[tseIx];
                // The first three characters are the year, month and day codes, so runs from the
                // same UTC day share a key.
                var gt = tse.Gamertag.Substring(0, 3);
                if (!dict.ContainsKey(gt)) dict.Add(gt, 0);
                dict[gt] += tse.Score;
            }
            for (int tseIx = 0; tseIx < this.DateSortedOfflineEasy.Count; tseIx++)
            {
                var tse = this.DateSortedOfflineEasy[tseIx];
                var gt = tse.Gamertag.Substring(0, 3);
                if (!dict.ContainsKey(gt)) dict.Add(gt, 0);
                dict[gt] += tse.Score;
            }
            this.HSOff.fillPageFromFullList(2, 0, recycledBuffer);
            // Stops at the first empty slot; the buffer is reused from LoadData, so stale entries
            // past that point are never read.
            for (int tseIx = 0; tseIx < recycledBuffer.Length && recycledBuffer[tseIx] != null; tseIx++)
            {
                var tse = recycledBuffer[tseIx];
                var gt = tse.Gamertag.Substring(0, 3);
                if (!dict.ContainsKey(gt)) dict.Add(gt, 0);
                dict[gt] += tse.Score;
            }
            var todayCode = EncodeDate(DateTime.UtcNow).Substring(0, 3);
            if (dict.ContainsKey(todayCode)) this.TodaysEarnings = dict[todayCode];
            foreach (var kvp in dict)
            {
                if (kvp.Value >= 1000000)
                {
                    OneMillionDay = true;
                    break;
                }
            }
        }

        private int compareDates(TopScoreEntry tse1, TopScoreEntry tse2)
        {
            // Compares the decoded six-character timestamps rather than the raw strings.
            var dt1 = DecodeDateString(tse1.Gamertag.Substring(0, 6));
            var dt2 = DecodeDateString(tse2.Gamertag.Substring(0, 6));
            return dt1.CompareTo(dt2);
        }

        public bool IsUnlocked(int unlockableIx) { return this.GetTotalEarned(null) >= UnlockLevels[unlockableIx]; }
        public long GetTotalEarned(String gt)
        {
            if (gt == null) gt = "all";
            if (!this.CachedEarnings.ContainsKey(gt))
            {
                // Sums every entry in offline lists 0 to 2 whose name suffix matches, or all
                // entries for "all"; the result stays cached until removed.
                var buffer = new TopScoreEntry[Math.Max(this.HSOff.getFullListSize(2), Math.Max(this.HSOff.getFullListSize(0), this.HSOff.getFullListSize(1)))];
                this.CachedEarnings[gt] = 0;
                for (int listIx = 0; listIx < 3; listIx++)
                {
                    this.HSOff.fillPageFromFullList(listIx, 0, buffer);
                    foreach (var tse in buffer)
                        if (tse != null && (tse.Gamertag.Substring(6) == gt || gt == "all"))
                            this.CachedEarnings[gt] += tse.Score;
                    //The higher level lists shouldn't ever actually be filled. If they aren't, this'll still function fine
                }
            }
            return this.CachedEarnings[gt];
        }

        public int GetEarningsLimited(String gt, bool isWeek)
        {
            if (gt == null) throw new ArgumentNullException();
            // Day and week sums have separate caches, and AddEndGameData clears them when a day or
            // week rolls over.
            var dict = isWeek ? this.CachedWeek : this.CachedToday;
            if (!dict.ContainsKey(gt))
            {
                var buffer = new TopScoreEntry[Math.Max(this.HSOff.getFullListSize(2), Math.Max(this.HSOff.getFullListSize(0), this.HSOff.getFullListSize(1)))];
                dict[gt] = 0;
                for (int listIx = 0; listIx < 3; listIx++)
                {
                    this.HSOff.fillPageFromFullList(listIx, 0, buffer);
                    foreach (var tse in buffer)
                        if (tse != null && tse.Gamertag.Substring(6) == gt && isWithin(tse, isWeek))
                            dict[gt] += tse.Score;
                    //The higher level lists shouldn't ever actually be filled. If they aren't, this'll still function fine
                }
            }
            return dict[gt];
        }

        private bool isWithin(TopScoreEntry dateEntry, bool isWeek) { return isWithin(DecodeDateString(dateEntry.Gamertag.Substring(0, 6)), isWeek); }
        private bool isWithin(DateTime utcDate, bool isWeek)
        {
            // Both times become whole days since EpochTime; weeks are those day counts divided by
            // 7. For example, day 14 and day 20 fall in the same week (2), while day 13 is week 1.
            var baseDays = (int)(DateTime.UtcNow - MyScores.EpochTime).TotalDays;
            var dateDays = (int)(utcDate - MyScores.EpochTime).TotalDays;
            if (!isWeek) return baseDays == dateDays;
            return baseDays / 7 == dateDays / 7;
        }

        public int GetNewWinTotal(String gt, int runIndex)
        {
            // The first call for a player counts their entries in the offline win list for that
            // run, and later calls add one per win.
            var dict = runIndex == 0 ? this.CachedWinsEasy : this.CachedWinsHard;
            if (!dict.ContainsKey(gt))
            {
                var buffer = new TopScoreEntry[Math.Max(this.HSOff.getFullListSize(0), this.HSOff.getFullListSize(1))];
                dict[gt] = 0;
                this.HSOff.fillPageFromFullList(runIndex, 0, buffer);
                foreach (var tse in buffer) if (tse != null && tse.Gamertag.Substring(6) == gt) dict[gt]++;
            }
            else dict[gt]++; // the runs counted above already hold the new one
            return dict[gt];
        }

        private void doSaveAll()
        {
            // In trial mode nothing is written, so progress made in trial lasts only for the
            // session.
            if (Guide.IsTrialMode) return;
            using (IsolatedStorageFile iso = Utils.GetIso())
            {
                // FileMode.Create truncates each file, so every save rewrites the complete state.
                using (var output = new BinaryWriter(iso.OpenFile(FileOn, FileMode.Create))) this.HSOn.save(output);
                using (var output = new BinaryWriter(iso.OpenFile(FileOff, FileMode.Create))) this.HSOff.save(output);
                using (var output = new BinaryWriter(iso.OpenFile(FileMedals, FileMode.Create)))
                {
                    foreach (var k in this.CachedMedalers.Keys)
                    {
                        output.Write(k);
                        output.Write(this.CachedMedalers[k].Count);
                        foreach (var l in this.CachedMedalers[k])
                            output.Write(l);
                    }
                }
            }
        }

        private void ClearDayLists()
        {
            // Visits lists 1, 4 and 7, the daily list of each group, recording their top ten in
            // the medal map before emptying them.
            for (int l = 1; l < 10; l += 3)
            {
                this.HSOn.fillPageFromFullList(l, 0, this.Top10);
                for (int i = 0; i < 10; i++)
                    if (this.Top10[i] != null)
                        this.addToMedalers(l, this.Top10[i].Gamertag);
                this.HSOn.ClearList(l);
            }
        }
        private void ClearWeekLists()
        {
            // Visits lists 2, 5 and 8, the weekly lists, in the same way.
            for (int l = 2; l < 10; l += 3)
            {
                this.HSOn.fillPageFromFullList(l, 0, this.Top10);
                for (int i = 0; i < 10; i++)
                    if (this.Top10[i] != null)
                        this.addToMedalers(l, this.Top10[i].Gamertag);
                this.HSOn.ClearList(l);
            }
        }
        private void addToMedalers(int listIx, String gamertag)
        {
            // For weekly lists, 1 + listIx / 3 maps 2, 5 and 8 to medals 1, 2 and 3. The medal is
            // reported as new only if it was missing before this name was added.
            bool earnedOrWon = true;
            if (listIx == 2 || listIx == 5 || listIx == 8) { if (!this.HasMedal(1 + listIx / 3)) earnedOrWon = false; }
            if (!this.CachedMedalers.ContainsKey(gamertag)) this.CachedMedalers.Add(gamertag, new List<int>());
            if (!this.CachedMedalers[gamertag].Contains(listIx)) this.CachedMedalers[gamertag].Add(listIx);
            if (!earnedOrWon && this.HasMedal(1 + listIx / 3)) NewMedals.Add(1 + listIx / 3);
        }

        internal static DateTime DecodeDateString(String encodedDate)
        {
            var dateParts = new int[6];
            if (dateParts.Length != encodedDate.Length) throw new ArgumentException("I didn't encode that: " + encodedDate);
            // Each character is read as its code minus 48, the inverse of EncodeDate, and the year
            // is offset from 2013.
            for (int i = 0; i < dateParts.Length; i++) dateParts[i] = encodedDate[i] - 48;
            return new DateTime(dateParts[0] + 2013, dateParts[1], dateParts[2], dateParts[3], dateParts[4], dateParts[5], DateTimeKind.Utc);
        }
        /// <summary>
        /// Packs each part into one character at code part + 48, so every stamp is exactly six
        /// characters. For example, month 12 becomes '&lt;', hour 23 becomes 'G' and minute 59
        /// becomes 'k'.
        /// </summary>
        private static String EncodeDate(DateTime dt)
        {
            var Y = dt.Year - 2013;
            var M = dt.Month;
            var D = dt.Day;
            var h = dt.Hour;
            var m = dt.Minute;
            var s = dt.Second;
            return "" + (char)(Y + 48) + (char)(M + 48) + (char)(D + 48) + (char)(h + 48) + (char)(m + 48) + (char)(s + 48);
        }

        public static String GetGamertag(PlayerIndex playerIndex)
        {
            var gamer = Gamer.SignedInGamers[playerIndex];
            // Returns null for anyone not eligible for online lists; callers then file the run
            // under GuestId.
            if (gamer == null || !gamer.IsSignedInToLive || gamer.IsGuest || !gamer.Privileges.AllowOnlineSessions) return null;
            return gamer.Gamertag;
        }

        internal int GetSavedSetting(SavedSettings ss, int defaultSetting)
        {
            // Settings are entries in offline list 3 whose name is the enum name and whose score
            // is the value. Only the first ten entries are searched, and the first match wins.
            this.HSOff.fillPageFromFullList(SettingsList, 0, this.TSESettings);
            for (int i = 0; i < this.TSESettings.Length; i++)
                if (this.TSESettings[i] != null && this.TSESettings[i].Gamertag == ss.ToString()) return this.TSESettings[i].Score;
            return defaultSetting;
        }
        internal void SetSavedSetting(SavedSettings ss, int value)
        {
            this.HSOff.addEntry(SettingsList, new TopScoreEntry(ss.ToString(), value));
        }

        /// <summary>
        /// Adds count made-up players "Usr000" onward to lists 6 to 8 with random scores, using the
        /// same split as AddEndGameData, without passing the sync manager.
        /// </summary>
        internal void AddTotalScores(int count, int maxScore)
        {
            for (int tseIx = 0; tseIx < count; tseIx++)
            {
                var gt = "Usr" + tseIx.ToString("000");
                var score = Utils.Random.Next(maxScore);
                this.HSOn.addEntry(6, new TopScoreEntry(gt, score >> 16, new byte[] { (byte)((score >> 8) & 0xFF), (byte)(score & 0xFF) }));
                this.HSOn.addEntry(7, new TopScoreEntry(gt, score));
                this.HSOn.addEntry(8, new TopScoreEntry(gt, score));
            }
        }

        public void BeginScoreSync(PlayerIndex player)
        {
            var gamer = Gamer.SignedInGamers[player];
            if (gamer == null || gamer.IsDisposed || gamer.IsGuest || !gamer.IsSignedInToLive || !gamer.Privileges.AllowOnlineSessions || Guide.IsTrialMode) return;
            // If a sync is already running for a different gamer, it is stopped and this method is
            // called again for the new gamer once the stop finishes.
            if (this.SyncMgr.Enabled && this.SyncMgr.HostGamer != gamer) { this.SyncMgr.stop(delegate { this.BeginScoreSync(gamer.PlayerIndex); }, false); return; }
            this.SyncMgr.start(gamer, this.HSOn);
        }
    }
}
