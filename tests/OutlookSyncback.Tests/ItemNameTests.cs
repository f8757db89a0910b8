using System;
using System.Collections.Generic;
using System.IO;
using ADODB;
using OutlookSyncback.Core;
using Redemption;
using Xunit;

namespace OutlookSyncback.Tests
{
    /// <summary>
    /// OutlookItem.GetName: the name that decides which items on both sides are the same.
    /// </summary>
    public class ItemNameTests
    {
        /// <summary>
        /// The quoted property column carries the alias DisplayName, so ExecSQL fills that field
        /// from the item's DisplayName property.
        /// </summary>
        private const string AllColumns = "EntryID, MessageClass, ReceivedTime, SenderEmailAddress, To, Location, Start, End, Subject, \"http://schemas.microsoft.com/mapi/proptag/0x3001001F\" as DisplayName, StartDate, DueDate, Type";

        /// <summary>
        /// The expected names start with one letter for the item's kind, and date fields appear
        /// with their separators turned into hyphens.
        /// </summary>
        [Theory]
        // Mail is known by time, recipient and sender; the subject is not part of it.
        [InlineData("IPM.Note", "<date name='ReceivedTime'>2026-01-02T03:04:05</date><text name='To'>me@x</text><text name='SenderEmailAddress'>a@x</text><text name='Subject'>Hi</text>", "m_2026-01-02-03-04-05_me@x_a@x")]
        [InlineData("IPM.Appointment", "<date name='Start'>2026-01-02T10:00:00</date><date name='End'>2026-01-02T11:00:00</date><text name='Subject'>Talk</text><text name='Location'>Room</text>", "a_2026-01-02-10-00-00_2026-01-02-11-00-00_Talk_Room")]
        [InlineData("IPM.Task", "<date name='StartDate'>2026-01-01T00:00:00</date><date name='DueDate'>2026-02-01T00:00:00</date><text name='Subject'>Plan</text>", "t_2026-01-01-00-00-00_2026-02-01-00-00-00_Plan")]
        [InlineData("IPM.Contact", "<text name='DisplayName'>Anna Berg</text>", "c_AnnaBerg")]
        [InlineData("IPM.Activity", "<date name='Start'>2026-01-02T10:00:00</date><text name='Subject'>Call</text><text name='Type'>Phone call</text>", "j_2026-01-02-10-00-00_Call_Phonecall")]
        // Only word characters, dots, @ and hyphens stay; an absent property leaves its slot empty.
        [InlineData("IPM.StickyNote", "<text name='Subject'>Call/the bank?</text>", "n_Callthebank")]
        [InlineData("IPM.Note", "<text name='To'>me@x</text><text name='SenderEmailAddress'>a@x</text>", "m__me@x_a@x")]
        // A message class with no case of its own is named from the mail fields.
        [InlineData("IPM.Note.Custom", "<text name='To'>me@x</text>", "unknown___me@x_")]
        public void EachKindOfItemIsNamedFromItsOwnFields(string messageClass, string properties, string name)
        {
            Assert.Equal(new[] { name }, Names(AllColumns, "<item class='" + messageClass + "'>" + properties + "</item>"));
        }

        [Fact]
        public void ItemsOfTheSameNameAreNumberedInTurn()
        {
            string note = "<item class='IPM.StickyNote'><text name='Subject'>Same</text></item>";

            // The three notes are the same, so only the first keeps the bare name and the others
            // are expected to get 2 and 3.
            Assert.Equal(new[] { "n_Same", "n_Same2", "n_Same3" }, Names(AllColumns, note + note + note));
        }

        [Fact]
        public void AFieldTheQueryDidNotSelectMakesTheNameUnknown()
        {
            string mail = "<item class='IPM.Note'><text name='Subject'>Hi</text></item>";

            // Without the mail fields in the query, both mails are expected to be named unknown,
            // and the second is still numbered.
            Assert.Equal(new[] { "unknown", "unknown2" }, Names("EntryID, MessageClass, Subject", mail + mail));
        }

        /// <summary>
        /// Names the items of a folder as the synchronization does: each against those before it.
        /// </summary>
        private static List<string> Names(string columns, string items)
        {
            // This fixed temp path is rewritten on each call; the assembly runs its tests one at a
            // time, so calls never share the file.
            string store = Path.Combine(Path.GetTempPath(), "syncback-names.xml");
            File.WriteAllText(store, StoreXml.Store(StoreXml.Folder("Folder", 0, items)));
            // Logon reads OUTLOOK_STORE, so it has to be set before the session starts.
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", store);
            RDOSession session = RedemptionLoader.new_RDOSession();
            session.Logon();
            RDOFolder folder = session.Stores.DefaultStore.IPMRootFolder.Folders["Folder"];
            // ExecSQL matches FROM Folder ignoring case, so the lowercase from here still parses.
            var recordset = (Recordset)folder.Items.MAPITable.ExecSQL("SELECT " + columns + " from Folder");
            var byName = new Dictionary<string, OutlookItem>();
            var names = new List<string>();
            while (!recordset.EOF)
            {
                var item = new OutlookItem(recordset, folder.StoreID);
                names.Add(item.GetName(recordset, byName));
                // Each name must be stored before the next row is read so GetName can see it;
                // Dictionary.Add throws if a name repeats.
                byName.Add(names[names.Count - 1], item);
                recordset.MoveNext();
            }
            // Logoff detaches every store the session attached.
            session.Logoff();
            return names;
        }
    }
}
