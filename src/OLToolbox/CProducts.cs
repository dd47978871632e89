using System.Collections.Generic;

namespace OLToolbox
{
	/// <summary>
	/// Singleton catalogue of products, keyed by EProduct. Each EProduct may be registered only
	/// once.
	/// </summary>
	internal class CProducts
	{
		private const string WEBSITE = "https://www.bravebex.example/";
		private const string WEBSITE_DOWNLOAD = WEBSITE + "download/";

		public static CProducts Instance { get; } = new CProducts();

		private readonly Dictionary<EProduct, CProduct> m_dicProducts = new Dictionary<EProduct, CProduct>();

		/// <summary>
		/// Returns null for an EProduct that was never registered.
		/// </summary>
		public CProduct this[EProduct ID]
		{
			get
			{
				CProduct	clsProduct;

				return m_dicProducts.TryGetValue(ID, out clsProduct) ? clsProduct : null;
			}
		}

		private CProducts()
		{
			// The upgrade codes below are made up (fixed and distinct): the products' real InstallShield/MSI upgrade codes are not available here.

			// Outlook add-ins: x86 and x64 setups, each with its own upgrade code
			AddAddin(EProduct.Sync2, "Sync2", "sync2", "{CFB64BB1-711C-4FCE-809C-A72F6E5B54D5}", "{9782E563-9764-43E6-9562-E32B2DD93953}", "Sync2.exe");
			// Add-ins without a launch file name pass null as sLaunchFilename.
			AddAddin(EProduct.DuplicateRemover, "Duplicate Remover", "duplicate-remover", "{74089FD5-8F47-407E-A27A-753917FD2700}", "{D99D680D-3DC5-4AE7-9019-647B300597E7}");
			AddAddin(EProduct.DuplicateKiller, "Duplicate Killer", "duplicate-killer", "{C0BB4A85-E7D8-4BED-946B-4FE15EE52A30}", "{3691A0B2-5047-440D-8A85-C37DDE78059E}");
			AddAddin(EProduct.SafePSTBackup, "Safe PST Backup", "safe-pst-backup", "{20123508-77A6-4D33-B752-9F9330F5A8C8}", "{D422118D-70EE-47C4-B299-279C7D94222D}", "SafePSTBackup.exe");
			AddAddin(EProduct.PSTSplitter, "PST Splitter", "pst-splitter", "{6FF596FD-5831-40DD-88D6-0B4888BD691A}", "{2C1EA451-3458-48BB-BFC4-D4BAB109855C}");
			AddAddin(EProduct.PSTMerger, "PST Merger", "pst-merger", "{6F7EB0A4-65C5-47D3-AA1C-C94F0426F643}", "{E3D23E5C-3B7A-4AA8-AADE-943D9C7BB869}");
			AddAddin(EProduct.SendLater, "Send Later", "send-later", "{B9F07E23-A4A4-4E62-A505-1060D35BFDBF}", "{626A057D-78F9-4F98-9CA8-082410E5C534}");

			// Stand-alone applications: x86 setup only
			AddApp(EProduct.Sync2Cloud, "Sync2 Cloud", "sync2-cloud", "{F8479F32-F380-42D0-B1DE-DD46B41A2877}", "Sync2Cloud.exe");
			AddApp(EProduct.SyncGene, "SyncGene", "syncgene", "{70AF801F-18B4-469C-86FF-71C3D074F108}", "SyncGene.exe");
			AddApp(EProduct.Mergix, "Mergix", "mergix", "{D88FAC4E-F48F-41B0-8599-A5A754F711A5}", "Mergix.exe");
			AddApp(EProduct.OstPstViewer, "OST PST Viewer", "ost-pst-viewer", "{4C4D0F12-54A7-477C-8C40-8836EE6B5307}", "OstPstViewer.exe");
			AddApp(EProduct.OST2, "OST2", "ost2", "{4E19CBA5-A1FE-410F-892D-E76DA8E3169B}", "OST2.exe");
			AddApp(EProduct.PSTMover, "PST Mover", "pst-mover", "{35FCAE20-02E5-4E34-9989-7CFF192793EC}", "PSTMover.exe");
			AddApp(EProduct.vCardWizard, "vCard Wizard", "vcard-wizard", "{3D445A4C-9B40-4F37-A3E3-73D0B3AC55D7}", "vCardWizard.exe");

			// Web service
			Add(CProduct.CreateWebService(
					EProduct.PremiumSupport,
					"Premium Support",
					WEBSITE + "premium-support/",
					WEBSITE + "premium-support/doc/",
					WEBSITE + "premium-support/login/"
				));
		}

		/// <summary>
		/// Builds every URL from sPage. For "pst-splitter" these are WEBSITE + "pst-splitter/",
		/// WEBSITE + "pst-splitter/doc/", WEBSITE_DOWNLOAD + "pst-splitter.exe" and
		/// WEBSITE_DOWNLOAD + "pst-splitter_x64.exe". sName is passed twice.
		/// </summary>
		private void AddAddin(EProduct ID, string sName, string sPage, string sUpgradeCode, string sUpgradeCode_x64, string sLaunchFilename = null)
		{
			Add(CProduct.CreateProduct(
					ID,
					sName,
					WEBSITE + sPage + "/",
					WEBSITE + sPage + "/doc/",
					WEBSITE_DOWNLOAD + sPage + ".exe",
					WEBSITE_DOWNLOAD + sPage + "_x64.exe",
					sName,
					sUpgradeCode,
					sUpgradeCode_x64,
					sLaunchFilename
				));
		}

		/// <summary>
		/// Same as AddAddin, but the x64 download and the x64 upgrade code are null.
		/// </summary>
		private void AddApp(EProduct ID, string sName, string sPage, string sUpgradeCode, string sLaunchFilename)
		{
			Add(CProduct.CreateProduct(
					ID,
					sName,
					WEBSITE + sPage + "/",
					WEBSITE + sPage + "/doc/",
					WEBSITE_DOWNLOAD + sPage + ".exe",
					null,
					sName,
					sUpgradeCode,
					null,
					sLaunchFilename
				));
		}

		private void Add(CProduct clsProduct)
		{
			// Dictionary.Add throws ArgumentException on a duplicate ID. The constructor would
			// then fail and Instance could not be created.
			m_dicProducts.Add(clsProduct.ID, clsProduct);
		}
	}
}
