/*
 * Describes one product the application offers. It is either an installable product with setup
 * links and installer upgrade codes, or a web service with a login page. The constructor and every
 * setter are private, so instances come only from the two static factories. Callers read links and
 * names, ask GetProductInfo for the installed-product record found by upgrade code, and build
 * localization keys from BaseLID plus a postfix through GetLID.
 */
namespace OLToolbox
{
	public class CProduct
	{
		public EProduct ID { get; private set; }

		public string Name { get; private set; }

		public string Website { get; private set; }

		/// <summary>
		/// Appends the shared language-defined argument string to Website; when Website is null the
		/// result is that argument string alone.
		/// </summary>
		public string Website_withArgs
		{
			get
			{
				return Website + Globals.Lang.Globals._WEBSITE_ARGS;
			}
		}

		public string WebsiteLogin { get; private set; }

		public string WebsiteLogin_withArgs
		{
			get
			{
				return WebsiteLogin + Globals.Lang.Globals._WEBSITE_ARGS;
			}
		}

		public string WebsiteDoc { get; private set; }

		public bool IsWebService { get; private set; }
		public string SetupLink { get; private set; }
		public string SetupLink_x64 { get; private set; } = null;

		public string ISDisplayName { get; private set; }

		public string ISUpgradeCode { get; private set; }

		public string ISUpgradeCode_x64 { get; private set; } = null;

		/// <summary>
		/// True whenever no 64-bit setup link exists, which includes every web service because
		/// CreateWebService leaves SetupLink_x64 null.
		/// </summary>
		public bool IsX86Only
		{
			get
			{
				return string.IsNullOrEmpty(SetupLink_x64);
			}
		}

		public string LaunchFilename { get; private set; } = null;

		private	CProduct()
		{
		}
		
		public static CProduct CreateProduct(
				EProduct ID,
				string Name,
				string Website,
				string WebsiteDoc,
				string SetupLink,
				string SetupLink_x64,
				string ISDisplayName,
				string ISUpgradeCode,
				string ISUpgradeCode_x64 = null,
				string LaunchFilename = null
			)
		{
			return new CProduct()
			{
				ID = ID,
				Name = Name,
				Website = Website,
				WebsiteDoc = WebsiteDoc,
				WebsiteLogin = null,
				IsWebService = false,
				ISUpgradeCode = ISUpgradeCode,
				ISUpgradeCode_x64 = ISUpgradeCode_x64,
				ISDisplayName = ISDisplayName,
				SetupLink = SetupLink,
				SetupLink_x64 = SetupLink_x64,
				LaunchFilename = LaunchFilename
			};
		}

		/// <summary>
		/// LaunchFilename is not assigned here, so web services keep its null default.
		/// </summary>
		public static CProduct CreateWebService(
				EProduct ID,
				string Name,
				string Website,
				string WebsiteDoc,
				string WebsiteLogin
			)
		{
			return new CProduct()
			{
				ID = ID,
				Name = Name,
				Website = Website,
				WebsiteDoc = WebsiteDoc,
				WebsiteLogin = WebsiteLogin,
				IsWebService = true,
				ISUpgradeCode = null,
				ISUpgradeCode_x64 = null,
				ISDisplayName = null,
				SetupLink = null,
				SetupLink_x64 = null
			};
		}

		/// <summary>
		/// Returns null for web services without calling ISTools. For products it looks up
		/// ISUpgradeCode first. It tries ISUpgradeCode_x64 only when that lookup found nothing and
		/// the x64 code is non-empty and different, so a shared code is not queried twice.
		/// </summary>
		internal JaldaRel.ISTools.ProductInfo	GetProductInfo()
		{
			JaldaRel.ISTools.ProductInfo	clsProduct = null;

			if (!IsWebService)
			{
				clsProduct = JaldaRel.ISTools.GetProductInfo(ISUpgradeCode);

				if ((clsProduct == null) && !string.IsNullOrEmpty(ISUpgradeCode_x64) && (ISUpgradeCode_x64 != ISUpgradeCode))
				{
					clsProduct = JaldaRel.ISTools.GetProductInfo(ISUpgradeCode_x64);
				}
			}

			return clsProduct;
		}
		
		public string BaseLID
		{
			get
			{
				switch (ID)
				{
				case EProduct.Sync2:
					return "LID_SYNC2";
				case EProduct.Sync2Cloud:
					return "LID_SYNC2CLOUD";
				case EProduct.SyncGene:
					return "LID_SYNCGENE";
				case EProduct.Mergix:
					return "LID_MERGIX";
				case EProduct.DuplicateRemover:
					return "LID_DR";
				case EProduct.DuplicateKiller:
					return "LID_DK";
				case EProduct.SafePSTBackup:
					return "LID_SAFEPSTBACKUP";
				case EProduct.OstPstViewer:
					return "LID_OSTPSTVIEWER";
				case EProduct.OST2:
					return "LID_OST2";
				case EProduct.PSTSplitter:
					return "LID_PSTSPLITTER";
				case EProduct.PSTMerger:
					return "LID_PSTMERGER";
				case EProduct.PSTMover:
					return "LID_PSTMOVER";
				case EProduct.vCardWizard:
					return "LID_VCARDWIZARD";
				case EProduct.SendLater:
					return "LID_SENDLATER";
				// An unlisted ID trips the assertion and yields an empty string, so GetLID then
				// returns the postfix alone.
				default:
					Globals.Log.Assert(false, "CProduct.GetBaseLID", "EProductID");
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Appends sPostFix to BaseLID, then pads with spaces on the right up to cchMax characters;
		/// it never truncates. Example: "LID_DK" plus "_X" is 8 characters, so cchMax 10 adds two
		/// spaces, while the default 0 adds none.
		/// </summary>
		public string GetLID(string sPostFix, int cchMax = 0)
		{
			string	sLID = BaseLID + sPostFix;

			for (int i = sLID.Length; i < cchMax; i++)
			{
				sLID += " ";
			}

			return sLID;
		}
	}
}
