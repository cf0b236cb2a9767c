/*
 * Checks the history log over a live database connection. Rows inserted after a recorded start
 * time come back newest first with their fields kept. A backdated row is removed when old rows are
 * purged, while a fresh row stays.
 */
using System.Linq;
using BrisaTra;
using Xunit;

namespace BraneZa.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void InsertedRowsComeBackNewestFirstAndOldOnesAreDeleted()
        {
            BraneZaDbController.Instance.EnsureConnection();
            // One millisecond is taken off so that the bound is earlier than both of the inserts
            // that follow.
            double since = DateTimeHelper.MilliSecondsSinceCentury - 1;
            Assert.True(HistoryEntry.Insert("C-1", "Ann Lee", "Save PDF", "Success", "first"));
            Assert.True(HistoryEntry.Insert("C-2", "Bob Day", "Print", "Success", "second"));

            var rows = HistoryEntry.GetAllSince(since);
            // Take(2) keeps the check to the two newest rows, which are the pair just inserted, in
            // reverse order of insertion.
            Assert.Equal(new[] { "second", "first" }, rows.Take(2).Select(r => r.Notes));
            Assert.Equal("C-2", rows[0].Number);
            Assert.Equal("Bob Day", rows[0].Name);

            // The 40 given here is larger than the 32 given to DeleteOlderThan below. This row
            // therefore falls inside the purge, and the rows inserted moments ago do not.
            HistoryEntry old = new HistoryEntry { Timestamp = DateTimeHelper.MilliSecondsSinceBeforeNow(40), Notes = "old", Activity = "Print" };
            Assert.True(old.Insert());
            Assert.Contains(HistoryEntry.GetAll(), r => r.Notes == "old");
            Assert.True(HistoryEntry.DeleteOlderThan(32));
            Assert.DoesNotContain(HistoryEntry.GetAll(), r => r.Notes == "old");
            Assert.Contains(HistoryEntry.GetAll(), r => r.Notes == "first");
        }
    }
}
