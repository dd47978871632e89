/*
 * Writes small language files into a temporary directory made for each test instance and checks
 * how Lang reads them. It covers the version signature, the Main section that names the global and
 * form sections, cpp and net format strings, escapes, quoted values followed by comments, and an
 * override file whose name ends in an underscore. The directory and all its files are deleted when
 * the test ends.
 */
using System;
using System.IO;
using JaldaRel.IO;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class LangTests : IDisposable
    {
        readonly string m_sDir = Path.Combine(Path.GetTempPath(), "OutlookToolbox.Tests." + Guid.NewGuid().ToString("N"));

        public LangTests()
        {
            Directory.CreateDirectory(m_sDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_sDir, true);
        }

        string Write(string sName, string sFormat, string sTexts, string sSignature = "4Team.LangIniFile")
        {
            string sFile = Path.Combine(m_sDir, sName);
            // The file has a version section with the signature and a Main section whose format,
            // globals and forms values name the other sections. Section A holds the test's texts,
            // section B a value followed by a comment, and Dlg a value with a semicolon inside
            // quotes and doubled quotes.
            File.WriteAllText(sFile,
                "[version]\nsignature = \"" + sSignature + "\"\nlang = \"English\"\nlangid = \"EN\"\n\n" +
                "[Main]\nformat = \"" + sFormat + "\"\nglobals = \"A, B\"\nforms = \"Dlg\"\n\n" +
                "[Main.A]\n" + sTexts + "\n[Main.B]\nB1 = \"from b\" ; comment\n\n[Main.Dlg]\nTitle = \"Dialog; \"\"quoted\"\"\"\n");
            return sFile;
        }

        [Fact]
        public void Init_ReadsGlobalsFormsEscapesAndCppFormat()
        {
            var lang = new Lang(Globals.Log);

            Assert.True(lang.Init(Write("en.lng", "cpp", "Hello = \"Hello %s, %d new\\nline\\ttab\""), "Main"));

            Assert.Equal("EN", lang.LangID);
            // With cpp format, %s and %d take the arguments in order, \n becomes CRLF and \t
            // becomes a tab. The key HELLO finds Hello, so case does not matter in lookups.
            Assert.Equal("Hello Ann, 3 new\r\nline\ttab", lang["HELLO", "Ann", 3]);
            Assert.Equal("from b", lang["B1"]);
            Assert.Equal("Dialog; \"quoted\"", lang.GetFormText("dlg", "title"));
            // A key that is not in the file comes back as the key itself.
            Assert.Equal("Missing", lang["Missing"]);
        }

        [Fact]
        public void Init_NetFormatUsesPlaceholders()
        {
            var lang = new Lang(Globals.Log);

            Assert.True(lang.Init(Write("en.lng", "net", "Hello = \"Hello {0}, {1} new\""), "Main"));

            Assert.Equal("Hello Ann, 3 new", lang["Hello", "Ann", 3]);
        }

        [Fact]
        public void Init_TheUnderscoreFileOverridesTexts()
        {
            string sFile = Write("en.lng", "cpp", "Hello = \"Hello\"\nKeep = \"kept\"");
            Write("en.lng_", "cpp", "Hello = \"Hi there\"");
            var lang = new Lang(Globals.Log);

            Assert.True(lang.Init(sFile, "Main"));

            Assert.Equal("Hi there", lang["Hello"]);
            Assert.Equal("kept", lang["Keep"]);
        }

        [Fact]
        public void Init_RefusesAFileWithoutSignatureOrMainSection()
        {
            var lang = new Lang(Globals.Log);

            Assert.False(lang.Init(Write("bad.lng", "cpp", "Hello = \"Hello\"", "Other.IniFile"), "Main"));
            // After a refused file, lookups still fall back to the key itself.
            Assert.Equal("Hello", lang["Hello"]);
            Assert.False(lang.Init(Write("en.lng", "cpp", "Hello = \"Hi\""), "Other"));
            Assert.Null(Lang.GetAvailableLangs(m_sDir, "en.lng"));
        }
    }
}
