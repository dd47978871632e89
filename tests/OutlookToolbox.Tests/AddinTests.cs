/*
 * Loads the add-in through AddinHost and checks what it hands to Outlook: the ribbon XML for each
 * Outlook version, labels and screentips from the language file, how the Unified Inbox button
 * fills the profile's stored inbox folders, a WM_COPYDATA command that starts a search, and a
 * ribbon that goes inert after shutdown. Each test loads, acts and shuts down inside a using
 * block, so the profile's registry options are removed afterwards.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using JaldaRel.Windows;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class AddinTests
    {
        [Fact]
        public void Load_ConnectsAndGivesTheExplorerRibbonWithSevenUnifiedInboxButtons()
        {
            using (var host = new AddinHost("16.0.0.1"))
            {
                string sXml = host.Load();

                Assert.Contains("http://schemas.microsoft.com/office/2009/07/customui", sXml);
                Assert.Contains("TabSearchQueryRefineSearchFirst", sXml);
                // Counts buttons by splitting on "<button id": n occurrences give n+1 pieces, so
                // seven buttons give eight pieces, minus one is seven.
                Assert.Equal(7, sXml.Split(new[] { "<button id" }, StringSplitOptions.None).Length - 1);
                Assert.True((bool)host.Control("Control_GetVisible", "OLToolbox.btnUnifiedInboxM"));
                // Only the Explorer ribbon gets XML; the mail read inspector calls the same
                // callback and gets an empty string.
                Assert.Equal("", host.Call("GetCustomUI", "Microsoft.Outlook.Mail.Read"));
                host.Shutdown();
            }
        }

        /// <summary>
        /// Versions 12 and 14 each expect their own schema and the plain TabSearchQuery tab. The
        /// quote right after the name stops the match from hitting TabSearchQueryRefineSearchFirst,
        /// which version 16 expects.
        /// </summary>
        [Theory]
        [InlineData("12.0.0.1", "http://schemas.microsoft.com/office/2006/01/customui", "TabSearchQuery\"")]
        [InlineData("14.0.0.1", "http://schemas.microsoft.com/office/2009/07/customui", "TabSearchQuery\"")]
        public void Load_OlderOutlookGetsItsSchemaAndSearchTab(string sVersion, string sSchema, string sSearchTab)
        {
            using (var host = new AddinHost(sVersion))
            {
                string sXml = host.Load();

                Assert.Contains(sSchema, sXml);
                Assert.Contains(sSearchTab, sXml);
                host.Shutdown();
            }
        }

        [Fact]
        public void Ribbon_LabelsAndScreentipComeFromTheLanguageFile()
        {
            using (var host = new AddinHost())
            {
                host.Load();

                Assert.Equal("OutlookToolbox", host.Control("Control_GetLabel", "OLToolbox.grpM"));
                Assert.Equal("Unified Inbox", host.Control("Control_GetLabel", "OLToolbox.btnUnifiedInboxF"));
                Assert.Equal("Show the new mail of all your inboxes in one search result", host.Control("Button_GetScreentip", "OLToolbox.btnUnifiedInboxT"));
                // An id with no text in the language file comes back as its own label.
                Assert.Equal("OLToolbox.otherX", host.Control("Control_GetLabel", "OLToolbox.otherX"));
                host.Shutdown();
            }
        }

        [Fact]
        public void UnifiedInboxButton_StoresTheProfilesInboxOnFirstUse()
        {
            // The profile has two inboxes, and only the first, Posteingang, is expected to be
            // stored.
            using (var host = new AddinHost("16.0.0.1", "Posteingang", "Inbox"))
            {
                host.Load();
                var options = Globals.Options.UnifiedInbox(host.Profile);
                // InboxFolders starts null for the fresh profile; the button action then fills it
                // from the application's inbox.
                Assert.Null(options.InboxFolders);

                host.Control("Button_Action", "OLToolbox.btnUnifiedInboxM");

                Assert.Equal(new[] { "Posteingang" }, options.InboxFolders);
                host.Shutdown();
            }
        }

        [Fact]
        public void UnifiedInboxButton_KeepsChosenFoldersUnlessTheAppAsksForARefresh()
        {
            using (var host = new AddinHost("16.0.0.1", "Inbox"))
            {
                host.Load();
                var options = Globals.Options.UnifiedInbox(host.Profile);
                options.InboxFolders = new[] { "Mine", "Shared" };

                host.Control("Button_Action", "OLToolbox.btnUnifiedInboxA");
                Assert.Equal(new[] { "Mine", "Shared" }, options.InboxFolders);

                // The refresh flag makes the next action replace the custom list with the
                // profile's inbox, and the action clears the flag itself.
                options.InboxFolders_RefreshFromAddin = true;
                host.Control("Button_Action", "OLToolbox.btnUnifiedInboxA");
                Assert.Equal(new[] { "Inbox" }, options.InboxFolders);
                Assert.False(options.InboxFolders_RefreshFromAddin);
                host.Shutdown();
            }
        }

        [Fact]
        public void CopyData_UnifiedInboxExecFromTheAppSearchesAllFolders()
        {
            using (var host = new AddinHost("16.0.0.1", "Inbox"))
            {
                host.Load();
                var options = Globals.Options.UnifiedInbox(host.Profile);
                options.InboxFolders = new[] { "Inbox", "Work" };
                options.IsRead = false;

                // The add-in's private form is reached through reflection. Its handle is the
                // message target, and WndProc is invoked directly instead of sending the message
                // through Windows.
                var frm = (Form)typeof(Connect).GetField("m_frmCopyData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.Addin);
                // The command name and profile are packed into unmanaged memory for lParam. That
                // memory is freed in finally even if WndProc throws.
                IntPtr lParam = CopyDataHelper.AllocCopyData(new[] { "UnifiedInbox.Exec", host.Profile });
                try
                {
                    var msg = Message.Create(frm.Handle, CopyDataHelper.WM_COPYDATA, IntPtr.Zero, lParam);
                    typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frm, new object[] { msg });
                }
                finally
                {
                    CopyDataHelper.FreeCopyData(lParam);
                }

                // The query the explorer received must equal the one the options build: here two
                // folders joined by OR, followed by a received date. The scope enum is compared by
                // name through reflection.
                Assert.Equal(options.BuildQuery(), host.App.StandInExplorer.LastSearchQuery);
                Assert.StartsWith("folder:\"Inbox\" OR folder:\"Work\" received:>", host.App.StandInExplorer.LastSearchQuery);
                Assert.Equal("olSearchScopeAllFolders", typeof(OutlookStandIn.Explorer).GetProperty("LastSearchScope").GetValue(host.App.StandInExplorer).ToString());
                host.Shutdown();
            }
        }

        [Fact]
        public void Shutdown_ReleasesOutlookAndTheRibbonGoesInert()
        {
            using (var host = new AddinHost())
            {
                host.Load();

                host.Shutdown();

                // After shutdown the static OutlookApp property is null, and the ribbon callbacks
                // answer with disabled and an empty label.
                Assert.Null(typeof(Globals).GetProperty("OutlookApp").GetValue(null));
                Assert.False((bool)host.Control("Control_GetEnabled", "OLToolbox.btnUnifiedInboxM"));
                Assert.Equal("", host.Control("Control_GetLabel", "OLToolbox.btnUnifiedInboxM"));
            }
        }
    }
}
