/*
 * Tests TopScoreListContainer on its own, with no game. The tests cover how addEntry keeps one
 * best entry per gamertag and ranks by score, then by tag bytes. They also cover how pages and
 * ranks are filled and the capacity cap applied, how save and the reading constructor round-trip
 * lists with tags, and how transfer records written in rounds merge into another container. The
 * page helper renders each slot as rank:gamertag=score, or null past the end of the list.
 */
using FiskalClif.ScoreMgmt;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace FiskalClif.Tests;

public class TopScoreListContainerTests
{
    private static string[] page(TopScoreListContainer hs, int list, int pageIndex, int length)
    {
        var entries = new TopScoreEntry[length];
        hs.fillPageFromFullList(list, pageIndex, entries);
        return entries.Select(e => e == null ? null : e.RankAtLastPageFill + ":" + e.Gamertag + "=" + e.Score).ToArray();
    }

    [Fact]
    public void EachGamertagKeepsItsBestScoreInOrder()
    {
        var hs = new TopScoreListContainer(2, 10);
        hs.addEntry(0, new TopScoreEntry("a", 50));
        hs.addEntry(0, new TopScoreEntry("b", 70));
        hs.addEntry(0, new TopScoreEntry("a", 40));
        hs.addEntry(0, new TopScoreEntry("c", 70));
        // Equal scores keep insertion order, so b, first to reach 70, ranks above c; a's 40 does
        // not replace its 50.
        Assert.Equal(["1:b=70", "2:c=70", "3:a=50", null], page(hs, 0, 0, 4));

        // A score that is not lower replaces the gamertag's entry; the other list is untouched.
        hs.addEntry(0, new TopScoreEntry("a", 70));
        hs.addEntry(0, new TopScoreEntry("b", 70));
        // Re-adding an equal score moves the gamertag behind the others with that score: a and
        // then b are re-added at 70, leaving c first.
        Assert.Equal(["1:c=70", "2:a=70", "3:b=70"], page(hs, 0, 0, 3));
        Assert.Equal(0, hs.getFullListSize(1));

        // Totals stored as MyScores.AddEndGameData stores them rank by their tag bytes within a score,
        // and a lower total does not replace the gamertag's entry.
        hs.SetTagCount(1, 2);
        // Worked example: 70000 is stored as score 1 with tags 17 and 112, 65000 as 0 with 253 and
        // 232, 50000 as 0 with 195 and 80, and 30000 as 0 with 117 and 48, so 70000 leads on score
        // and the rest follow by first tag byte.
        void addTotal(string gamertag, int total) => hs.addEntry(1, new TopScoreEntry(gamertag, total >> 16, [(byte)(total >> 8), (byte)total]));
        foreach (int total in new[] { 30000, 50000, 70000, 65000 })
            addTotal("t" + total, total);
        // 40000 is below t65000's stored total, so the earlier entry stays.
        addTotal("t65000", 40000);
        Assert.Equal(["1:t70000=1", "2:t65000=0", "3:t50000=0", "4:t30000=0"], page(hs, 1, 0, 4));
    }

    [Fact]
    public void PagesRanksAndTheCap()
    {
        var hs = new TopScoreListContainer(1, 5);
        // Seven entries meet a cap of five, so g1 and g2 are dropped and g7 leads.
        for (int i = 1; i <= 7; i++)
            hs.addEntry(0, new TopScoreEntry("g" + i, i * 10));
        Assert.Equal(5, hs.getFullListSize(0));
        // Page 1 of two slots holds ranks 3 and 4; page 2 has only rank 5, so its second slot is
        // null; a zero-length page stays empty.
        Assert.Equal(["3:g5=50", "4:g4=40"], page(hs, 0, 1, 2));
        Assert.Equal(["5:g3=30", null], page(hs, 0, 2, 2));
        Assert.Empty(page(hs, 0, 0, 0));

        var entries = new TopScoreEntry[2];
        // g4 has rank 4, which falls on page 1 with two slots per page, so that index is returned
        // and the page starts at rank 3.
        Assert.Equal(1, hs.fillPageThatContainsGamertagFromFullList(0, entries, "g4"));
        Assert.Equal(3, entries[0].RankAtLastPageFill);
        // A gamertag not in the list gives -1 and clears every slot to null.
        Assert.Equal(-1, hs.fillPageThatContainsGamertagFromFullList(0, entries, "g1"));
        Assert.Equal([null, null], entries);

        // After ClearList the list is empty and ranks start again at 1.
        hs.ClearList(0);
        Assert.Equal(0, hs.getFullListSize(0));
        hs.addEntry(0, new TopScoreEntry("g7", 1));
        Assert.Equal(["1:g7=1"], page(hs, 0, 0, 1));
    }

    [Fact]
    public void SavedListsLoadAgainWithTheirTags()
    {
        var hs = new TopScoreListContainer(3, 100);
        hs.SetTagCount(2, 2);
        hs.addEntry(0, new TopScoreEntry("a", 5));
        hs.addEntry(2, new TopScoreEntry("b", 9, [1, 2]));
        var stream = new MemoryStream();
        hs.save(new BinaryWriter(stream));

        // The BinaryReader constructor reads back the list count, the entries and the tag bytes
        // that save wrote.
        var loaded = new TopScoreListContainer(new BinaryReader(new MemoryStream(stream.ToArray())));
        Assert.Equal(3, loaded.ListCount);
        Assert.Equal(["1:a=5"], page(loaded, 0, 0, 1));
        var entries = new TopScoreEntry[1];
        loaded.fillPageFromFullList(2, 0, entries);
        Assert.Equal([1, 2], entries[0].Tags);

        // Reading only the first 20 bytes of the saved data fails with an exception.
        Assert.ThrowsAny<Exception>(() => new TopScoreListContainer(new BinaryReader(new MemoryStream(stream.ToArray(), 0, 20))));
    }

    [Fact]
    public void RecordsWrittenByOneContainerMergeIntoAnother()
    {
        var from = new TopScoreListContainer(2, 100);
        from.SetTagCount(1, 2);
        from.addEntry(0, new TopScoreEntry("a", 5));
        from.addEntry(0, new TopScoreEntry("b", 3));
        from.addEntry(1, new TopScoreEntry("a", 7, [3, 4]));
        var to = new TopScoreListContainer(2, 100);
        to.SetTagCount(1, 2);
        to.addEntry(0, new TopScoreEntry("b", 9));

        var writer = new PacketWriter();
        // Sending runs between startSynchronization and endSynchronization: each round is
        // prepared, then writeTransferRecord is called until it returns false.
        from.startSynchronization();
        for (int round = 0; round < from.synchronizationRounds(); round++)
        {
            from.prepareForSending(round);
            while (from.writeTransferRecord(writer)) { }
        }
        from.endSynchronization();

        var reader = new PacketReader();
        // Copies the written bytes into a PacketReader and rewinds it before reading.
        reader.BaseStream.Write(((MemoryStream)writer.BaseStream).ToArray());
        reader.BaseStream.Position = 0;
        int records = 0;
        while (to.readTransferRecord(reader)) records++;
        Assert.Equal(3, records);
        // b's own 9 outranks the incoming 3 and stays, a with 5 joins below it, and list 1
        // receives a's tag bytes.
        Assert.Equal(["1:b=9", "2:a=5"], page(to, 0, 0, 2));
        var entries = new TopScoreEntry[1];
        to.fillPageFromFullList(1, 0, entries);
        Assert.Equal([3, 4], entries[0].Tags);
    }
}
