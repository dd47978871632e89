/*
 * Checks OptionsEx and its Unified Inbox options for each profile, under a registry path unique to
 * each test instance, which Dispose removes from both HKCU and HKLM. Covers cleaning a list of
 * folder names, one options object per profile name regardless of case, and parsing the stored
 * received and selection values. Also covers the three-state IsRead, building the search query,
 * and reading user values before machine values.
 */
using System;
using Microsoft.Win32;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class OptionsExTests : IDisposable
    {
        readonly OptionsEx m_options = new OptionsEx(typeof(OptionsEx).Assembly.Location, "braveBex", "OutlookToolbox.Tests." + Guid.NewGuid().ToString("N"), Globals.Log);

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(m_options.RegPath, false);
            Registry.LocalMachine.DeleteSubKeyTree(m_options.RegPath, false);
        }

        [Fact]
        public void FixFolderNames_DropsQuotesEmptiesRepeatsAndBaseNames()
        {
            // Traced: the quotes are stripped from "Inbox", and the empty and null entries are
            // dropped. INBOX and Work repeat earlier names ignoring case, and Shared matches the
            // base name shared. That leaves Inbox and work, each in its first spelling.
            var names = OptionsEx.UnifiedInboxOptions.FixFolderNames(new[] { "\"Inbox\"", "", null, "work", "INBOX", "Work", "Shared" }, new[] { "shared" });

            Assert.Equal(new[] { "Inbox", "work" }, names);
            // When nothing is left, including a name that is only quotes, the result is null
            // rather than an empty array.
            Assert.Null(OptionsEx.UnifiedInboxOptions.FixFolderNames(new[] { "\"\"", "" }));
        }

        [Fact]
        public void UnifiedInbox_KeepsOptionsPerProfile()
        {
            var a = m_options.UnifiedInbox("Work");
            var b = m_options.UnifiedInbox("Home");
            a.InboxFolders = new[] { "Inbox" };
            a.Selection = UnifiedInboxSelection.custom;

            // Profile names ignore case, so WORK returns the same object; an empty name throws.
            Assert.Same(a, m_options.UnifiedInbox("WORK"));
            Assert.Null(b.InboxFolders);
            Assert.Equal(UnifiedInboxSelection.inboxes, b.Selection);
            Assert.Equal(new[] { "Inbox" }, a.InboxFolders);
            Assert.Equal(UnifiedInboxSelection.custom, a.Selection);
            Assert.Throws<ArgumentException>(() => m_options.UnifiedInbox(""));
        }

        [Theory]
        [InlineData(null, UnifiedInboxReceived.LastWeek, UnifiedInboxSelection.inboxes)]
        [InlineData("LASTMONTH", UnifiedInboxReceived.LastMonth, UnifiedInboxSelection.custom)]
        [InlineData("sometime", UnifiedInboxReceived.LastWeek, UnifiedInboxSelection.inboxes)]
        public void ReceivedAndSelection_ParseWhatTheRegistryHolds(string sStored, UnifiedInboxReceived eReceived, UnifiedInboxSelection eSelection)
        {
            var ui = m_options.UnifiedInbox("Work");
            // With nothing stored, the defaults are LastWeek and inboxes. LASTMONTH parses
            // regardless of case, and an unknown word falls back to the defaults.
            if (sStored != null)
                using (var rk = Registry.CurrentUser.CreateSubKey(m_options.RegPath + @"\Work"))
                {
                    rk.SetValue("UnifiedInbox.Received", sStored);
                    // Selection is stored as Custom for the custom case. Otherwise it gets the
                    // same text as Received, which does not parse as a selection and so gives
                    // inboxes.
                    rk.SetValue("UnifiedInbox.Selection", eSelection == UnifiedInboxSelection.custom ? "Custom" : sStored);
                }

            Assert.Equal(eReceived, ui.Received);
            Assert.Equal(eSelection, ui.Selection);
        }

        [Fact]
        public void IsRead_HasThreeStates()
        {
            var ui = m_options.UnifiedInbox("Work");
            Assert.Null(ui.IsRead);

            ui.IsRead = false;
            Assert.False(ui.IsRead.Value);
            Assert.True(ui.IsRead_IsFalse);

            ui.IsRead = true;
            Assert.True(ui.IsRead.Value);
            ui.IsRead = null;
            Assert.Null(ui.IsRead);
        }

        [Fact]
        public void BuildQuery_ForInboxesOrCustomFoldersWithPeriodAndReadState()
        {
            // LastMonth reaches back 32 days from today's date, formatted as a short date in the
            // current culture.
            string sSince = (DateTime.Now.Date - TimeSpan.FromDays(32)).ToShortDateString();

            // For inboxes, the inbox list is joined with OR and the custom list is ignored.
            // isread:false is appended only for false; null adds nothing.
            Assert.Equal("folder:\"Inbox\" OR folder:\"Work\" received:>" + sSince + " isread:false",
                OptionsEx.UnifiedInboxOptions.BuildQuery(UnifiedInboxSelection.inboxes, new[] { "Inbox", "Work" }, new[] { "X" }, UnifiedInboxReceived.LastMonth, false));
            Assert.Equal("folder:\"X\" received:>" + sSince,
                OptionsEx.UnifiedInboxOptions.BuildQuery(UnifiedInboxSelection.custom, new[] { "Inbox" }, new[] { "X" }, UnifiedInboxReceived.LastMonth, null));
            // A null inbox list with inboxes selected, or an empty custom list with custom
            // selected, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => OptionsEx.UnifiedInboxOptions.BuildQuery(UnifiedInboxSelection.inboxes, null, new[] { "X" }, UnifiedInboxReceived.LastWeek, null));
            Assert.Throws<ArgumentException>(() => OptionsEx.UnifiedInboxOptions.BuildQuery(UnifiedInboxSelection.custom, new[] { "Inbox" }, new string[0], UnifiedInboxReceived.LastWeek, null));
        }

        [Fact]
        public void Options_ReadTheUserValueFirstThenTheMachineValue()
        {
            var ui = m_options.UnifiedInbox("Work");
            Assert.False(ui.AutoRun);

            // There is no user value, so the machine value 1 reads as true. Setting false
            // afterwards makes AutoRun read false again, so the value just set wins over the
            // machine value.
            using (var rk = Registry.LocalMachine.CreateSubKey(m_options.RegPath + @"\Work"))
                rk.SetValue("UnifiedInbox.AutoRun", 1, RegistryValueKind.DWord);
            Assert.True(ui.AutoRun);

            ui.AutoRun = false;
            Assert.False(ui.AutoRun);
        }
    }
}
