/*
 * Checks UnifiedInboxVM against the per-profile options stored under Globals.Options.RegPath in
 * HKCU. Each test uses a fresh profile name, and Dispose deletes that profile's key. Init loads a
 * profile's options into the view model; Save writes them back only when they are valid and the
 * profile is known, after which IsChanged is false.
 */
using System;
using Microsoft.Win32;
using OLToolbox;
using OLToolbox.Layers;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class UnifiedInboxVMTests : IDisposable
    {
        readonly string m_sProfile = "Test." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Globals.Options.RegPath + @"\" + m_sProfile, false);
        }

        [Fact]
        public void InitShowsTheProfilesOptions_SaveWritesThemNormalised()
        {
            // The options are written before Init, so Init must read them; lists are shown joined
            // by Environment.NewLine.
            var options = Globals.Options.UnifiedInbox(m_sProfile);
            options.InboxFolders = new[] { "Inbox", "Posteingang" };
            var vm = new UnifiedInboxVM();

            vm.Init(m_sProfile);
            Assert.Equal("Inbox" + Environment.NewLine + "Posteingang", vm.InboxFolders);
            Assert.True(vm.IsSelectionInboxes && vm.IsValid && !vm.IsChanged);

            // Custom selection with no custom folders makes the view model invalid, so Save
            // refuses.
            vm.IsSelectionCustom = true;
            Assert.False(vm.IsValid);
            Assert.False(vm.Save());
            // Semicolons and line breaks both separate folders. Names are trimmed and unquoted,
            // and a repeat differing only in case is dropped: "work" goes and "Work" stays.
            vm.CustomFolders = " Work ;\"Shared\"\r\nwork\r\n";
            vm.Received = UnifiedInboxReceived.LastMonth;
            vm.IsRead = false;
            vm.AutoRun = true;
            Assert.True(vm.IsChanged);
            Assert.True(vm.Save());

            Assert.False(vm.IsChanged);
            Assert.Equal("Work" + Environment.NewLine + "Shared", vm.CustomFolders);
            Assert.Equal(new[] { "Work", "Shared" }, options.CustomFolders);
            // The inbox list keeps its saved value although the selection is now custom.
            Assert.Equal(new[] { "Inbox", "Posteingang" }, options.InboxFolders);
            Assert.Equal(UnifiedInboxSelection.custom, options.Selection);
            Assert.Equal(UnifiedInboxReceived.LastMonth, options.Received);
            Assert.False(options.IsRead.Value);
            Assert.True(options.AutoRun);
        }

        [Fact]
        public void WithoutAProfileNothingIsSaved()
        {
            var vm = new UnifiedInboxVM();

            // A null profile leaves IsProfileKnown false, so Save returns false even after an
            // edit.
            vm.Init(null);
            vm.InboxFolders = "Inbox";
            Assert.False(vm.IsProfileKnown);
            Assert.False(vm.Save());
        }
    }
}
