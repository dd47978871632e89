/*
 * Loads English.lng from beside the add-in assembly into LangTexts for OutlookToolboxAddin.dll. It
 * checks texts from the typed section properties, from the string indexer with product and ribbon
 * ids, and from the Outlook command helpers. NoKeyIsMissing uses reflection to walk every string
 * property of every LangSection property. It also walks every Outlook command except _null_, every
 * message class and every product except PremiumSupport. A key used in code without a text in the
 * file therefore fails that test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JaldaRel;
using LangEx;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class LangExTests
    {
        static LangTexts Load()
        {
            string sFile = Path.Combine(Path.GetDirectoryName(typeof(Globals).Assembly.Location), "English.lng");
            var lang = new LangTexts(Globals.Log);
            Assert.True(lang.Init(sFile, "OutlookToolboxAddin.dll"));
            return lang;
        }

        [Fact]
        public void EachSectionGivesItsEnglishText()
        {
            var lang = Load();

            Assert.Equal("Outlook Toolbox", lang.Globals.APP_TITLE);
            Assert.Equal("Duplicate Killer", lang.Globals.DK);
            Assert.Equal("Unified Inbox", lang.Layer1.UNIFIED_INBOX_HEADER);
            Assert.Equal("Administrator", lang.MainWnd.TITLE__ADMIN_MODE);
            // MSG_INVALID_VALUE holds a string.Format placeholder, which is filled with the
            // value's name.
            Assert.Equal("The value of \"Profile\" is not valid.", string.Format(lang.OutlookCommandsCtl.MSG_INVALID_VALUE, "Profile"));
            Assert.Equal("Next", lang.RebuildIndexHelp.NEXT);
        }

        [Fact]
        public void TheIndexerGivesSetupSizesAndAddinTexts()
        {
            var lang = Load();
            var product = CProduct.CreateProduct(EProduct.SendLater, "Send Later", null, null, "setup.exe", "setup_x64.exe", null, null);

            // GetLID with a suffix gives the product's key for its setup size, which is then read
            // through the indexer.
            Assert.Equal("6.5 MB", lang[product.GetLID("_SETUPX86_SIZE")]);
            Assert.Equal("OutlookToolbox", lang["RID_E_GRP"]);
        }

        [Fact]
        public void OutlookCommandsGiveAliasesAndTheFileExtension()
        {
            var lang = Load();

            Assert.Contains("safe mode", lang.OutlookCommandsCtl.GetCmdAliases(EOutlookCmd.safe));
            Assert.Equal("This command needs a .msg file. Please choose a file of that type.", lang.OutlookCommandsCtl.MSG_UNSUPPORTED_INPUT_FILE_EXT(".msg"));
        }

        [Fact]
        public void NoKeyIsMissing()
        {
            // With DebugTexts a text found in the file comes back as "!text!", so it differs from its key even where
            // the English text is the key itself (OST2); a missing key comes back as the bare key.
            var lang = Load();
            lang.DebugTexts = true;
            // A found text has at least three characters: one character between two exclamation
            // marks, as in "!x!". An empty text, "!!", therefore counts as not found.
            Func<string, bool> found = s => s.Length > 2 && s[0] == '!' && s[s.Length - 1] == '!';

            foreach (var section in typeof(LangTexts).GetProperties().Where(p => typeof(LangSection).IsAssignableFrom(p.PropertyType)))
                foreach (var key in section.PropertyType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string)))
                    Assert.True(found((string)key.GetValue(section.GetValue(lang))), section.Name + "." + key.Name);
            foreach (EOutlookCmd eCmd in Enum.GetValues(typeof(EOutlookCmd)).Cast<EOutlookCmd>().Where(e => e != EOutlookCmd._null_))
            {
                Assert.True(found(lang.OutlookCommandsCtl.GetCmdAliases(eCmd)), "CMD_ALIASES_" + eCmd);
                Assert.True(found(lang.OutlookCommandsCtl.GetCmdTitle(eCmd)), "CMD_TITLE_" + eCmd);
            }
            foreach (EMessageClass eClass in Enum.GetValues(typeof(EMessageClass)))
                Assert.True(found(lang.OutlookCommandsCtl.GetMessageClassTitle(eClass)), "MESSAGE_CLASS_" + eClass);
            foreach (EProduct eProduct in Enum.GetValues(typeof(EProduct)).Cast<EProduct>().Where(e => e != EProduct.PremiumSupport))
            {
                // Products are built from only their enum value and name. The assertion message is
                // the product's BaseLID.
                var product = CProduct.CreateProduct(eProduct, eProduct.ToString(), null, null, null, null, null, null);
                Assert.True(found(lang[product.GetLID("_SETUPX86_SIZE")]) && found(lang[product.GetLID("_SETUPX64_SIZE")]), product.BaseLID);
            }
        }
    }
}
