/*
 * Checks the CProducts catalogue and the MSI lookups in ISTools and CProduct.GetProductInfo. The
 * catalogue tests read only static data. The lookup tests write keys through Install, which
 * records each one in m_written for Dispose to delete. ISTools.Guid2Hex packs both the upgrade
 * code (the key name) and the product code (the value name). The lookup therefore goes from
 * upgrade code to packed product code to an Uninstall key in HKLM or HKCU, and that root decides
 * ForAllUsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaRel;
using Microsoft.Win32;
using OLToolbox;
using Xunit;

namespace OutlookToolbox.Tests
{
    public class ProductsTests : IDisposable
    {
        const string UPGRADECODES = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes";
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        readonly List<Tuple<RegistryKey, string>> m_written = new List<Tuple<RegistryKey, string>>();

        public void Dispose()
        {
            foreach (var w in m_written)
                w.Item1.DeleteSubKeyTree(w.Item2, false);
        }

        // What an MSI install leaves: HKLM UpgradeCodes\<packed upgrade code> naming the packed product code, and the Uninstall\<product code> key.
        string Install(string sUpgradeCode, RegistryKey rkRoot, bool bUninstallKey = true)
        {
            // Upper-case braced form, the same form GetProductInfo and UpgradeCode2ProductCode are
            // expected to return.
            string sProductCode = Guid.NewGuid().ToString("B").ToUpper();
            string sKey = UPGRADECODES + @"\" + ISTools.Guid2Hex(sUpgradeCode);
            m_written.Add(Tuple.Create(Registry.LocalMachine, sKey));
            using (var rk = Registry.LocalMachine.CreateSubKey(sKey))
                rk.SetValue(ISTools.Guid2Hex(sProductCode), "");
            // With false only the UpgradeCodes entry exists, which GetProductInfo must report as
            // not installed.
            if (bUninstallKey)
            {
                m_written.Add(Tuple.Create(rkRoot, UNINSTALL + @"\" + sProductCode));
                using (var rk = rkRoot.CreateSubKey(UNINSTALL + @"\" + sProductCode))
                {
                    rk.SetValue("DisplayName", "Test product");
                    rk.SetValue("DisplayVersion", "2.80.1");
                    // Written as a DWord and read back as EstimatedSizeKB.
                    rk.SetValue("EstimatedSize", 1234, RegistryValueKind.DWord);
                    rk.SetValue("InstallLocation", @"C:\Program Files\braveBex\Test\");
                }
            }
            return sProductCode;
        }

        [Fact]
        public void Products_EveryEProductHasOneAndOnlyPremiumSupportIsAWebService()
        {
            var all = Enum.GetValues(typeof(EProduct)).Cast<EProduct>().Select(e => CProducts.Instance[e]).ToList();

            // There are 15 EProduct values, each with an entry whose ID matches its key. A value
            // outside the enum, here 0, indexes to null rather than throwing.
            Assert.Equal(15, all.Count);
            Assert.All(all, p => Assert.NotNull(p));
            foreach (EProduct e in Enum.GetValues(typeof(EProduct)))
                Assert.Equal(e, CProducts.Instance[e].ID);
            Assert.All(all, p => Assert.StartsWith("https://www.bravebex.example/", p.Website));
            Assert.Equal(EProduct.PremiumSupport, Assert.Single(all, p => p.IsWebService).ID);
            Assert.Equal("Premium Support", CProducts.Instance[EProduct.PremiumSupport].Name);
            Assert.Null(CProducts.Instance[(EProduct)0]);
        }

        [Fact]
        public void Products_HaveSetupsAndDistinctUpgradeCodes()
        {
            // Web services have no setup, so they are left out. x64 codes are taken only from
            // products not limited to x86. Each code must already be in upper-case braced form and
            // appear once, so one upgrade code names one product and bitness.
            var products = Enum.GetValues(typeof(EProduct)).Cast<EProduct>().Select(e => CProducts.Instance[e]).Where(p => !p.IsWebService).ToList();
            var codes = products.Select(p => p.ISUpgradeCode).Concat(products.Where(p => !p.IsX86Only).Select(p => p.ISUpgradeCode_x64)).ToList();

            Assert.All(products, p => Assert.EndsWith(".exe", p.SetupLink));
            Assert.All(codes, c => Assert.Equal(c, Guid.Parse(c).ToString("B").ToUpper()));
            Assert.Equal(codes.Count, codes.Distinct().Count());
            Assert.False(CProducts.Instance[EProduct.SendLater].IsX86Only);
            Assert.True(CProducts.Instance[EProduct.OST2].IsX86Only);
        }

        [Fact]
        public void GetProductInfo_FindsTheProductByItsUpgradeCode()
        {
            CProduct p = CProducts.Instance[EProduct.Sync2];
            // Only the x86 upgrade code is installed; the Uninstall key under HKLM gives
            // ForAllUsers true.
            string sProductCode = Install(p.ISUpgradeCode, Registry.LocalMachine);

            var pi = p.GetProductInfo();

            Assert.Equal(p.ISUpgradeCode, pi.UpgradeCode);
            Assert.Equal(sProductCode, pi.ProductCode);
            Assert.True(pi.ForAllUsers);
            Assert.Equal("2.80.1", pi.DisplayVersion);
            Assert.Equal(1234, pi.EstimatedSizeKB);
            Assert.Equal(@"C:\Program Files\braveBex\Test\", pi.InstallLocation);
        }

        [Fact]
        public void GetProductInfo_FindsTheX64CodeWhenOnlyThatIsInstalled()
        {
            CProduct p = CProducts.Instance[EProduct.SendLater];
            // Only the x64 code is installed, and GetProductInfo still finds it and reports that
            // code.
            string sProductCode = Install(p.ISUpgradeCode_x64, Registry.LocalMachine);

            var pi = p.GetProductInfo();

            Assert.Equal(p.ISUpgradeCode_x64, pi.UpgradeCode);
            Assert.Equal(sProductCode, pi.ProductCode);
        }

        [Fact]
        public void GetProductInfo_FindsAPerUserInstall()
        {
            CProduct p = CProducts.Instance[EProduct.OST2];
            // The Uninstall key goes under HKCU while UpgradeCodes stays in HKLM, which
            // GetProductInfo reads as a per-user install.
            Install(p.ISUpgradeCode, Registry.CurrentUser);

            Assert.False(p.GetProductInfo().ForAllUsers);
        }

        [Fact]
        public void GetProductInfo_NothingInstalledOrNoUninstallKeyGivesNull()
        {
            // This first line expects none of the products to be installed on the test machine.
            Assert.All(Enum.GetValues(typeof(EProduct)).Cast<EProduct>(), e => Assert.Null(CProducts.Instance[e].GetProductInfo()));

            Install(CProducts.Instance[EProduct.Mergix].ISUpgradeCode, Registry.LocalMachine, false);
            Assert.Null(CProducts.Instance[EProduct.Mergix].GetProductInfo());
        }

        [Fact]
        public void PackedGuids_ConvertBothWays()
        {
            // Packing reverses the first three groups (12345678 becomes 87654321, 9abc becomes
            // CBA9, def0 becomes 0FED) and swaps the two digits of each later byte (12 becomes 21,
            // ..., f0 becomes 0F). The result is upper case. Hex2Guid accepts lower case and
            // throws ArgumentException for a short string or a non-hex digit.
            Assert.Equal("87654321CBA90FED21436587A9CBED0F", ISTools.Guid2Hex("{12345678-9abc-def0-1234-56789abcdef0}"));
            Assert.Equal("{12345678-9ABC-DEF0-1234-56789ABCDEF0}", ISTools.Hex2Guid("87654321cba90fed21436587a9cbed0f"));
            Assert.Throws<ArgumentException>(() => ISTools.Hex2Guid("87654321CBA90FED"));
            Assert.Throws<ArgumentException>(() => ISTools.Hex2Guid("X7654321CBA90FED21436587A9CBED0F"));
        }

        [Fact]
        public void UpgradeCodeAndProductCode_MapToEachOther()
        {
            string sUpgradeCode = CProducts.Instance[EProduct.PSTMover].ISUpgradeCode;
            string sProductCode = Install(sUpgradeCode, Registry.LocalMachine);

            // Both directions go through the UpgradeCodes key; a product code with no entry gives
            // null.
            Assert.Equal(sProductCode, ISTools.UpgradeCode2ProductCode(sUpgradeCode));
            Assert.Equal(sUpgradeCode, ISTools.ProductCode2UpgradeCode(sProductCode));
            Assert.Null(ISTools.ProductCode2UpgradeCode(Guid.NewGuid().ToString("B")));
        }
    }
}
