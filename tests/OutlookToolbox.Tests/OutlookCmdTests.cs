/*
 * Checks how the OutlookCmd entries in Map and MapV build Outlook command lines. It covers
 * argument quoting, the outlook: folder prefix, version limits, the per-extension choice inside
 * the open-file container, and the parts of the create-item and safe containers. It then checks
 * the ItemRules validators and command-line helpers that sit on top of those commands. Every test
 * only reads the static command tables, so the tests share no mutable state and can run in any
 * order.
 */
using System.Linq;
using JaldaRel;
using OLToolbox.Layers.OutlookCommandsVMItems;
using Xunit;
using static JaldaRel.EOutlookVersion;
using static OLToolbox.Layers.OutlookCommandsVMItems.EItemValidStatus;

namespace OutlookToolbox.Tests
{
    // OutlookCmd and its containers; then ItemRules, the WPF-free rules that the OutlookCommandsVM items use (an item
    // itself needs its OutlookCommandsVM, a WPF DependencyObject that Mono cannot load).
    public class OutlookCmdTests
    {
        /// <summary>
        /// Each cast fails if MapV holds another type under that key, and the class then fails to
        /// initialise, so every test in it fails, not just the one using the field.
        /// </summary>
        static readonly OutlookCmdOpenFile OpenFile = (OutlookCmdOpenFile)OutlookCmd.MapV[EOutlookCmd._open_file_];
        static readonly OutlookCmdCreateItem CreateItem = (OutlookCmdCreateItem)OutlookCmd.MapV[EOutlookCmd._create_item_];
        static readonly OutlookCmdSafe Safe = (OutlookCmdSafe)OutlookCmd.MapV[EOutlookCmd._safe_];
        /// <summary>
        /// Left as the base type because it is only passed to ItemRules, which takes any command.
        /// </summary>
        static readonly OutlookCmd PrintMsg = OutlookCmd.MapV[EOutlookCmd.print_msg];

        [Fact]
        public void ArgumentsAreQuotedWhereNeeded_FoldersGetTheOutlookPrefix()
        {
            var profile = OutlookCmd.Map[EOutlookCmd.profile];
            var select = OutlookCmd.Map[EOutlookCmd.select_folder];

            // A command with no argument comes back as its bare switch.
            Assert.Equal("/cleanrules", OutlookCmd.Map[EOutlookCmd.clean_rules].ToCmdLine());
            Assert.Equal("/profile Work", profile.ToCmdLine("Work"));
            // Embedded quotes are dropped and the whole argument is quoted for its space: My
            // "Work" becomes "My Work". A null argument still yields an empty quoted pair, so the
            // switch is never left dangling.
            Assert.Equal("/profile \"My Work\"", profile.ToCmdLine("My \"Work\""));
            Assert.Equal("/profile \"\"", profile.ToCmdLine(null));
            // The share URL comes back quoted even though it has no space, unlike the plain
            // profile name above.
            Assert.Equal("/share \"feed://news.example/rss\"", OutlookCmd.Map[EOutlookCmd.share].ToCmdLine("feed://news.example/rss"));
            // A bare folder name gets the outlook: prefix unquoted; a name already carrying the
            // prefix, here in upper case, is kept as given and quoted for its space.
            Assert.Equal("/select outlook:Inbox", select.ToCmdLine("Inbox"));
            Assert.Equal("/select \"OUTLOOK:Sent Items\"", select.ToCmdLine("OUTLOOK:Sent Items"));
        }

        [Fact]
        public void VersionLimits_AContainerHasThoseOfItsCommands()
        {
            // Per the asserts, open_xnk is supported from 2003 through 2007 only; ToCmdLineEx
            // returns null for an unsupported version rather than a line.
            var xnk = OutlookCmd.Map[EOutlookCmd.open_xnk];     // 2003 to 2007

            Assert.False(xnk.IsSupported(n2002));
            Assert.True(xnk.IsSupported(n2007));
            Assert.False(xnk.IsSupported(n2010));
            Assert.Null(xnk.ToCmdLineEx(n2010, "a.xnk"));
            Assert.Equal("/x a.xnk", xnk.ToCmdLineEx(n2003, "a.xnk"));
            // OpenFile fails on 2000 while Safe passes, each following the limits of the commands
            // it contains.
            Assert.False(OpenFile.IsSupported(n2000));
            Assert.True(Safe.IsSupported(n2000));
        }

        [Fact]
        public void OpenFileTakesTheCommandOfTheExtension()
        {
            // The switch comes from the file extension, matched regardless of case (.ICS gives
            // /ical); an extension with no command (.txt) gives null.
            Assert.Equal(@"/f C:\Mail\a.msg", OpenFile.ToCmdLine(@"C:\Mail\a.msg"));
            Assert.Equal("/ical \"C:\\My Files\\x.ICS\"", OpenFile.ToCmdLine(@"C:\My Files\x.ICS"));
            // A null version applies no limit; the trailing true picks the prompting variant of
            // the prf import.
            Assert.Equal(@"/importprf C:\p.prf", OpenFile.ToCmdLineEx(null, @"C:\p.prf"));
            Assert.Equal(@"/promptimportprf C:\p.prf", OpenFile.ToCmdLineEx(null, @"C:\p.prf", true));
            Assert.Null(OpenFile.ToCmdLine(@"C:\a.txt"));
            // IsSupportedArg checks an extension against a version, so .xnk follows the 2003 to
            // 2007 range of open_xnk.
            Assert.True(OpenFile.IsSupportedArg(".xnk", n2007));
            Assert.False(OpenFile.IsSupportedArg(".xnk", n2010));
        }

        [Fact]
        public void CreateItemPartsFollowTheVersion()
        {
            // Parts are /a, /c, /m in that order. With a null version all three appear; 2002 drops
            // /m; 2000 keeps only /a. With 2000 and no attachment nothing is left, so the result
            // is null.
            Assert.Equal(@"/a C:\a.txt /c IPM.Note /m a@b.example", CreateItem.ToCmdLineEx(null, @"C:\a.txt", "IPM.Note", "a@b.example"));
            Assert.Equal(@"/a C:\a.txt /c IPM.Note", CreateItem.ToCmdLineEx(n2002, @"C:\a.txt", "IPM.Note", "a@b.example"));
            Assert.Equal(@"/a C:\a.txt", CreateItem.ToCmdLineEx(n2000, @"C:\a.txt", "IPM.Note"));
            Assert.Null(CreateItem.ToCmdLineEx(n2000, null, "IPM.Note"));
        }

        [Fact]
        public void SafeTakesItsFlagsOrAll()
        {
            // all gives a bare /safe. Otherwise each set flag becomes its own /safe:n. On 2016 the
            // no_poll_mail part is dropped, leaving /safe:1, and none gives null.
            Assert.Equal("/safe", Safe.ToCmdLineEx(null, EOutlookCmdSafeFlag.all));
            Assert.Equal("/safe:1 /safe:3", Safe.ToCmdLineEx(null, EOutlookCmdSafeFlag.no_preview | EOutlookCmdSafeFlag.no_extensions));
            Assert.Equal("/safe:1", Safe.ToCmdLineEx(n2016, EOutlookCmdSafeFlag.no_preview | EOutlookCmdSafeFlag.no_poll_mail));
            Assert.Equal("/safe:4", Safe.ToCmdLine(EOutlookCmdSafeFlag.no_customize));
            Assert.Null(Safe.ToCmdLineEx(null, EOutlookCmdSafeFlag.none));
            // Of ItemRules.SafeLevels, only these three map to a command that 2016 supports, kept
            // in SafeLevels order.
            Assert.Equal(new[] { EOutlookCmdSafeFlag.all, EOutlookCmdSafeFlag.no_preview, EOutlookCmdSafeFlag.no_extensions },
                ItemRules.SafeLevels.Where(f => ItemRules.SafeLevelCmd(Safe, f).IsSupported(n2016)).ToArray());
        }

        [Fact]
        public void ItemRules_TextsAndShareUrls()
        {
            var profile = OutlookCmd.MapV[EOutlookCmd.profile];
            var share = OutlookCmd.MapV[EOutlookCmd.share];

            Assert.Equal(TextEmpty, ItemRules.ValidateText(profile, "  "));
            Assert.Equal(Valid, ItemRules.ValidateText(profile, "Work"));
            Assert.Equal(ShareUrlEmpty, ItemRules.ValidateText(share, null));
            Assert.Equal(ShareUrlNoValidProtocol, ItemRules.ValidateText(share, "http://calendar.example"));
            Assert.Equal(ShareUrlNoValue, ItemRules.ValidateText(share, "stssync://  "));
            Assert.Equal(Valid, ItemRules.ValidateText(share, " WEB://calendar.example/cal.ics"));
        }

        [Fact]
        public void ItemRules_Files()
        {
            // Surrounding white space and quotes are stripped before checking, so " \"\" " is
            // empty. The checks run as: empty name, then missing extension, then extension with no
            // command, then a command the version or the given command does not support. For
            // example, .eml on PrintMsg gives FilenameExtUnsupported, not FilenameExtUnknown.
            Assert.Equal(FilenameEmpty, ItemRules.ValidateFile(OpenFile, " \"\" ", n2016));
            Assert.Equal(FilenameExtEmpty, ItemRules.ValidateFile(OpenFile, @"C:\Mail\a", n2016));
            Assert.Equal(FilenameExtUnknown, ItemRules.ValidateFile(OpenFile, "a.txt", n2016));
            Assert.Equal(FilenameExtUnsupported, ItemRules.ValidateFile(OpenFile, "a.xnk", n2016));
            Assert.Equal(FilenameExtUnsupported, ItemRules.ValidateFile(PrintMsg, "a.eml", n2016));
            Assert.Equal(Valid, ItemRules.ValidateFile(PrintMsg, "\"a.MSG\"", n2016));

            // FileCmdLine trims and unquotes the input, then quotes again only where the path
            // needs it; the last argument selects the prompting prf import.
            Assert.Equal("/promptimportprf \"C:\\My Files\\p.prf\"", ItemRules.FileCmdLine(OpenFile, n2016, "\"C:\\My Files\\p.prf\"", true));
            Assert.Equal(@"/p C:\a.msg", ItemRules.FileCmdLine(PrintMsg, n2016, @" C:\a.msg ", false));
            // FindFileCmd picks the command for the extension; the .otm command needs Outlook
            // closed, the .msg one does not.
            Assert.True(ItemRules.IsOutlookMustBeClosed(ItemRules.FindFileCmd(OpenFile, "x.otm", false)));
            Assert.False(ItemRules.IsOutlookMustBeClosed(ItemRules.FindFileCmd(OpenFile, "x.msg", false)));
            // The dialog filter lists the command's supported extensions under the first caption,
            // then an all-files entry under the second.
            Assert.Equal("Outlook files (*.msg)|*.msg|All files (*.*)|*.*", ItemRules.FileFilter(PrintMsg, n2016, "Outlook files", "All files"));
        }

        [Fact]
        public void ItemRules_CreateItem()
        {
            // On 2016 an empty attachment is fine when a class is given, but a note with an
            // attachment is refused. On 2000 only /a exists, so a blank attachment is AttachEmpty
            // and no note check applies.
            Assert.Equal(Valid, ItemRules.ValidateCreateItem(CreateItem, "", EMessageClass.Contact, n2016));
            Assert.Equal(NoteWithAttach, ItemRules.ValidateCreateItem(CreateItem, "a.txt", EMessageClass.Note, n2016));
            Assert.Equal(AttachEmpty, ItemRules.ValidateCreateItem(CreateItem, " ", EMessageClass.Mail, n2000));
            Assert.Equal(Valid, ItemRules.ValidateCreateItem(CreateItem, "a.txt", EMessageClass.Note, n2000));   // no /c, so no note
            // With no attachment the /a part is omitted; the /m argument is trimmed and quoted
            // because of its space.
            Assert.Equal("/c IPM.Task /m \"a@b.example&subject=Hi there\"",
                ItemRules.CreateItemCmdLine(CreateItem, n2016, "", EMessageClass.Task, " a@b.example&subject=Hi there "));
        }
    }
}
