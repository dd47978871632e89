/*
 * Runs an Outlook COM add-in that puts a unified-inbox button on six explorer ribbon tabs and on
 * the search contextual tab, and works with a separate OutlookToolbox.exe process through
 * copy-data messages. The host's OnConnection only initializes the Outlook globals. The real
 * connect runs from OnStartupComplete or from a call that GetCustomUI queues on a hidden control,
 * whichever comes first. m_eConnectStatus is shared by every ribbon callback: controls are hidden,
 * disabled and inert unless it is Connected. Button clicks either pass a command to the running
 * app window or start the executable. Commands coming back from the app can trigger an Instant
 * Search in the active explorer.
 */
using Microsoft.Office.Core;
using Extensibility;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Security.Cryptography.X509Certificates;
using stdole;

namespace OLToolbox
{
	[GuidAttribute("9B9D32A2-70F0-40C5-A05A-7EB66F3DD9BD"),
	ProgId("OLToolBoxAddin.Connect")]
	public partial class Connect : Object, Extensibility.IDTExtensibility2, Microsoft.Office.Core.IRibbonExtensibility
	{
		const string MODULENAME = "Connect";

		/// <summary>
		/// One-character suffixes added to control ids so each tab gets unique ids; every callback
		/// strips the last character to recover the shared base id, e.g.
		/// "OLToolbox.btnUnifiedInbox" + "M" becomes "OLToolbox.btnUnifiedInboxM" and back.
		/// </summary>
		const string RIBBON_POSTFIX_APPOINTMENT_ = "A";
		const string RIBBON_POSTFIX_CONTACT_ = "C";
		const string RIBBON_POSTFIX_JOURNAL_ = "J";
		const string RIBBON_POSTFIX_MAIL_ = "M";
		const string RIBBON_POSTFIX_NOTE_ = "N";
		const string RIBBON_POSTFIX_TASK_ = "T";
		const string RIBBON_POSTFIX_SEPARATE_ = "S";
		const string RIBBON_POSTFIX_SEARCH_ = "F";

		const string RID_E_GRP_ = "OLToolbox.grp";
		const string RID_E_BTN_UNIFIED_INBOX_ = "OLToolbox.btnUnifiedInbox";

		/// <summary>
		/// Lifecycle state of the add-in. The private OnConnection runs only from None, so after
		/// Error or Disconnected the add-in does not connect again in this instance.
		/// </summary>
		enum EConnectStatus : int
		{
			Error = -1,
			None = 0,
			Connecting = 1,
			Connected = 2,
			Disconnecting = 3,
			Disconnected = 4,
		};
		EConnectStatus m_eConnectStatus = EConnectStatus.None;

		public Connect()
		{
		}

		/// <summary>
		/// Hidden 1x1 control whose window handle lets BeginInvoke queue work on the thread that
		/// created it; GetCustomUI and InstantSearch use it to defer calls.
		/// </summary>
		System.Windows.Forms.Control m_ctlSTA = null;
		/// <summary>
		/// Delegates are kept in fields so the same instances can be removed on disconnect, and the
		/// Explorers object stays referenced while its event is hooked.
		/// </summary>
		Outlook.ApplicationEvents_10_QuitEventHandler m_delegateOnOutlookQuit = null;
		Outlook.Explorers m_explorers = null;
		Outlook.ExplorersEvents_NewExplorerEventHandler m_delegateNewExplorer = null;
		Office.IRibbonUI m_ribbon = null;
		/// <summary>
		/// Named mutex created without taking ownership; it exists from connect until
		/// OnDisconnection closes it.
		/// </summary>
		System.Threading.Mutex m_mutex = null;
		JaldaRel.Windows.Forms.FormCopyData m_frmCopyData = null;
		/// <summary>
		/// Makes the AutoRun check in Explorer_GetCustomUI happen only once per Connect instance.
		/// </summary>
		bool m_firstExplorer = true;

		/// <summary>
		/// Host entry point; it only hands the Application object to Globals and logs, leaving the
		/// full connect for later.
		/// </summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			Globals.InitOutlook(application as Outlook.Application);
			Globals.Log.Info3(MODULENAME + ".OnConnection", connectMode.ToString());
		}

		private void OnConnection(bool bStartup)
		{
			// Guard that makes repeated calls no-ops, including the second of the two possible
			// triggers.
			if (m_eConnectStatus != EConnectStatus.None)
				return;

			Globals.Log.Info3(MODULENAME + ".OnConnection", "{ //" + bStartup.ToString());

			try
			{
				// Steps run in order and any throw jumps to the catch, so resources created before
				// the failure stay in their fields for OnDisconnection to release.
				m_eConnectStatus = EConnectStatus.Connecting;

				if (!Globals.Init(IntPtr.Zero))
					throw new Exception("Globals.Init failed");

				m_mutex = new System.Threading.Mutex(false, Globals.ADDIN_MUTEX);

				m_ctlSTA_Create();

				m_frmCopyData = new JaldaRel.Windows.Forms.FormCopyData(Globals.ADDIN_WINDOW_NAME);
				m_frmCopyData.OnCopyData += OnCopyData;

				m_delegateOnOutlookQuit = new Outlook.ApplicationEvents_10_QuitEventHandler(OnOutlookQuit);
				Globals.OutlookApp.Quit += m_delegateOnOutlookQuit;

				m_explorers = Globals.OutlookApp.Explorers;
				m_delegateNewExplorer = new Outlook.ExplorersEvents_NewExplorerEventHandler(OnNewExplorer);
				m_explorers.NewExplorer += m_delegateNewExplorer;

				m_eConnectStatus = EConnectStatus.Connected;
			}
			catch (Exception e)
			{
				// Error hides and disables every ribbon control and makes GetCustomUI return an
				// empty string.
				m_eConnectStatus = EConnectStatus.Error;
				Globals.Log.Error(MODULENAME + ".OnConnection", e);
			}

			Globals.Log.Info3(MODULENAME + ".OnConnection", "} //" + m_eConnectStatus.ToString());
		}

		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		public void OnStartupComplete(ref System.Array custom)
		{
			Globals.Log.Info3(MODULENAME + ".OnStartupComplete", "{");

			// If GetCustomUI already queued the connect, the status may still be None here;
			// whichever call runs second returns at the guard.
			if (m_eConnectStatus == EConnectStatus.None)
				OnConnection(true);

			Globals.Log.Info3(MODULENAME + ".OnStartupComplete", "}");
		}

		/// <summary>
		/// Passes bFinal false: the add-in is torn down but the log stays open and no GC runs. A
		/// later host OnDisconnection finds the fields null and mostly skips them before closing
		/// the log.
		/// </summary>
		public void OnBeginShutdown(ref Array custom)
		{
			Globals.Log.Info3(MODULENAME + ".OnBeginShutdown", "->");

			OnDisconnection(false);
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
		{
			Globals.Log.Info3(MODULENAME + ".OnDisconnection", "->");

			OnDisconnection();
		}

		private void OnOutlookQuit()
		{
			Globals.Log.Info3(MODULENAME + ".OnOutlookQuit", "->");

			OnDisconnection();
		}

		/// <summary>
		/// May be called before OnStartupComplete. In that case it creates the hidden control and
		/// queues OnConnection, which runs after this callback returns. The status is still None at
		/// the check below, so the Explorer ribbon XML is still returned. Any other ribbon id gets
		/// an empty string.
		/// </summary>
		public string GetCustomUI(string RibbonID)
		{
			string ret = string.Empty;

			Globals.Log.Info3(MODULENAME + ".GetCustomUI", "{ //" + RibbonID);

			try
			{
				if (m_eConnectStatus == EConnectStatus.None)
				{
					m_ctlSTA_Create();
					if (m_ctlSTA == null)
						throw new Exception("m_ctlSTA == null");
					m_ctlSTA.BeginInvoke(new Action(() => { OnConnection(true); }));
				}

				if ((m_eConnectStatus != EConnectStatus.Error) && (RibbonID == "Microsoft.Outlook.Explorer"))
					ret = Explorer_GetCustomUI();
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".GetCustomUI", e);
			}

			Globals.Log.Info3(MODULENAME + ".GetCustomUI", "} //" + RibbonID);

			return ret;
		}

		/// <summary>
		/// Returns true at once if the control already exists. The caller checks the field rather
		/// than the return value.
		/// </summary>
		private bool m_ctlSTA_Create()
		{
			try
			{
				if (m_ctlSTA != null)
					return true;

				m_ctlSTA = new System.Windows.Forms.Control();

				m_ctlSTA.Size = new System.Drawing.Size(1, 1);
				m_ctlSTA.Location = new System.Drawing.Point(0, 0);
				m_ctlSTA.SuspendLayout();
				// CreateControl does not create a handle for a control whose Visible is false, so
				// Visible is set true around the call and then cleared; BeginInvoke needs that
				// handle.
				m_ctlSTA.Visible = true;
				m_ctlSTA.CreateControl();
				m_ctlSTA.Visible = false;
				m_ctlSTA.ResumeLayout();

				return true;
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".m_ctlSTA_Create", e);
				return false;
			}
		}


		/// <summary>
		/// Teardown order: mutex, notify the app and close the copy-data window, unhook and release
		/// explorers, release the ribbon, unhook Quit, Globals.Done, dispose the hidden control. A
		/// throw logs and skips the remaining inner steps, but the status still ends as
		/// Disconnected.
		/// </summary>
		private void OnDisconnection(bool bFinal = true)
		{
			try
			{
				try
				{
					if (m_mutex != null)
					{
						m_mutex.Close();
						m_mutex = null;
					}

					if (m_frmCopyData != null)
					{
						// Sent before Close because SendCopyData sends through m_frmCopyData; a
						// zero handle makes it look up the app window first.
						SendCopyData(IntPtr.Zero, "OnAddinDone");

						m_frmCopyData.Close();
						m_frmCopyData = null;
					}

					DoneGUI(true);

					if (m_ribbon != null)
					{
						Globals.ReleaseComObject(m_ribbon);
						m_ribbon = null;
					}

					if (m_delegateOnOutlookQuit != null)
					{
						if (Globals.OutlookApp != null)
							Globals.OutlookApp.Quit -= m_delegateOnOutlookQuit;
						m_delegateOnOutlookQuit = null;
					}

					Globals.Done();

					if (m_ctlSTA != null)
					{
						m_ctlSTA.Dispose();
						m_ctlSTA = null;
					}

					// Only the final pass closes the log, and it does so last so the earlier steps
					// can still log.
					if (bFinal)
					{
						Globals.Log.LogEnd();
						
						Globals.Log.Dispose();
					}
				}
				catch (Exception e)
				{
					Globals.Log.Error(MODULENAME + ".OnDisconnection(internal)", e);
				}
			}
			finally
			{
				// In the finally block so the collection runs even if logging in the catch fails.
				if (bFinal)
					System.GC.Collect();
			}

			m_eConnectStatus = EConnectStatus.Disconnected;
		}

        /// <summary>
        /// Does nothing when releaseExplorers is false. Otherwise it removes the NewExplorer
        /// handler before releasing the Explorers COM object.
        /// </summary>
        private void DoneGUI(bool releaseExplorers)
		{
			if (releaseExplorers)
			{
				if (m_explorers != null)
				{
					if (m_delegateNewExplorer != null)
					{
						m_explorers.NewExplorer -= m_delegateNewExplorer;
						m_delegateNewExplorer = null;
					}

					Globals.ReleaseComObject(m_explorers);
					m_explorers = null;
				}
			}
		}


		/// <summary>
		/// Only logs; no per-explorer work is done.
		/// </summary>
		private void OnNewExplorer(Outlook.Explorer explorer)
		{
			Globals.Log.Info1(MODULENAME + ".OnNewExplorer", "->");
		}

		/// <summary>
		/// Builds the ribbon XML. The 2009/07 customUI namespace is used from Outlook 2010 on and
		/// the 2006/01 namespace before that. Each pass adds a group and a large button with the
		/// tab's suffix, e.g. pass 1 gives group "OLToolbox.grpM" after built-in "GroupMailDelete"
		/// and button "OLToolbox.btnUnifiedInboxM". All labels, images and states come from the
		/// callbacks named in the XML.
		/// </summary>
		private string Explorer_GetCustomUI()
		{
			string xml = string.Format("<customUI xmlns=\"{0}\" onLoad=\"Ribbon_OnLoad\">\n",
				Globals.OutlookVersion>=(int)JaldaRel.EOutlookVersion.n2010 ? "http://schemas.microsoft.com/office/2009/07/customui" : "http://schemas.microsoft.com/office/2006/01/customui");
			xml += "<ribbon>\n";

			xml += "<tabs>\n";

			string xmlTab;
			string postfix = null;
			for (int nTab = 1; nTab <= 6; nTab++)
			{
				xmlTab = null;
				postfix = null;

				switch (nTab)
				{
				case 1:
					postfix = RIBBON_POSTFIX_MAIL_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabMail");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupMailDelete");
					break;
				case 2:
					postfix = RIBBON_POSTFIX_APPOINTMENT_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabCalendar");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupCalendarNew");
					break;
				case 3:
					postfix = RIBBON_POSTFIX_CONTACT_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabContacts");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupDelete");
					break;
				case 4:
					postfix = RIBBON_POSTFIX_JOURNAL_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabJournals");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupDelete");
					break;
				case 5:
					postfix = RIBBON_POSTFIX_NOTE_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabNotes");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupDelete");
					break;
				case 6:
					postfix = RIBBON_POSTFIX_TASK_;
					xmlTab = string.Format("<tab idMso       =\"{0}\">\n", "TabTasks");
					xmlTab += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
						RID_E_GRP_ + postfix, "GroupDelete");
					break;
				default:
					Globals.Log.Assert(false, MODULENAME + ".Explorer_GetCustomUI", "720");
					break;
				}

				if (!string.IsNullOrEmpty(xmlTab))
				{
					xmlTab += string.Format("<button id       =\"{0}\"\n   onAction      =\"Button_Action\"\n   getScreentip  =\"Button_GetScreentip\"\n   getLabel      =\"Control_GetLabel\"\n   getVisible    =\"Control_GetVisible\"\n   getEnabled    =\"Control_GetEnabled\"\n   getImage      = \"Button_GetImage\"\n   size          = \"large\"/>\n",
						RID_E_BTN_UNIFIED_INBOX_ + postfix);
					xmlTab += "</group></tab>\n";

					xml += xmlTab;
				}
			}

			xml += "</tabs>\n";

			// The search tab id differs before and from Outlook 2016. Its group and button use the
			// "F" suffix and sit after "GroupSearchScope".
			xml += "<contextualTabs>\n<tabSet idMso=\"TabSetSearch\">\n"
				+ string.Format("<tab idMso=\"{0}\">\n", Globals.OutlookVersion < (int)JaldaRel.EOutlookVersion.n2016 ? "TabSearchQuery" : "TabSearchQueryRefineSearchFirst");
			xml += string.Format("<group id        =\"{0}\"\n   getLabel      =\"Control_GetLabel\"\n   insertAfterMso=\"{1}\">\n",
				RID_E_GRP_ + RIBBON_POSTFIX_SEARCH_, "GroupSearchScope")
				+ string.Format("<button id       =\"{0}\"\n   onAction      =\"Button_Action\"\n   getScreentip  =\"Button_GetScreentip\"\n   getLabel      =\"Control_GetLabel\"\n   getVisible    =\"Control_GetVisible\"\n   getEnabled    =\"Control_GetEnabled\"\n   getImage      = \"Button_GetImage\"\n   size          = \"large\"/>\n",
					RID_E_BTN_UNIFIED_INBOX_ + RIBBON_POSTFIX_SEARCH_) + "</group>\n";
			xml += "</tab></tabSet></contextualTabs>\n";

			xml += "</ribbon>\n";
			xml += "</customUI>\n";

			// Side effect on the first build: if the profile's unified-inbox options have AutoRun
			// set, the unified inbox is opened right away.
			if (m_firstExplorer)
			{
				m_firstExplorer = false;

				var sProfileName = Globals.OutlookProfileName;

				if (Globals.Options.UnifiedInbox(sProfileName).AutoRun)
					OnUnifiedInbox();
			}

			return xml;
		}

		public void Ribbon_OnLoad(Office.IRibbonUI ribbonUI)
		{
			Globals.Log.Info3(MODULENAME + ".Ribbon_OnLoad", "->");

			try
			{
				// Kept only so OnDisconnection can release it.
				m_ribbon = ribbonUI;
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".Ribbon_OnLoad", e);
			}
		}

		/// <summary>
		/// Does nothing unless Connected. An empty control id makes Substring throw, and the catch
		/// logs it. Any base id other than the button's is logged as unknown.
		/// </summary>
		public void Button_Action(IRibbonControl control)
		{
			string id = "";
			string sPostfix = "";

			if (m_eConnectStatus != EConnectStatus.Connected)
				return;

			try
			{
				id = control.Id;
				sPostfix = id.Substring(id.Length - 1);
				id = id.Substring(0, id.Length - 1);

				switch (id)
				{
				case RID_E_BTN_UNIFIED_INBOX_:
					OnUnifiedInbox();
					break;

				default:
					Globals.Log.Error(MODULENAME + ".Button_Action", "unknown id=" + control.Id);
					break;
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".Button_Action", e, id + sPostfix);
			}
		}

		/// <summary>
		/// Maps the button to its localized tooltip; an unknown id, a failure or a null lookup all
		/// yield "".
		/// </summary>
		public string Button_GetScreentip(IRibbonControl control)
		{
			string strRet = null;
			string id = "";
			string sPostfix = "";

			if (m_eConnectStatus != EConnectStatus.Connected)
				return string.Empty;

			try
			{
				id = control.Id;
				sPostfix = id.Substring(id.Length - 1);
				id = id.Substring(0, id.Length - 1);

				switch (id)
				{
				case RID_E_BTN_UNIFIED_INBOX_:
					strRet = Globals.Lang["RID_E_BTN_UNIFIED_INBOX_TT"];
					break;

				default:
					Globals.Log.Error(MODULENAME + ".Button_GetScreentip", "unknown id=" + control.Id);
					break;
				}
			}
			catch (Exception e)
			{
				Globals.Log.ErrorFormat(MODULENAME + ".Button_GetScreentip",
					0, "{0}:\n\t{1}",
					id + sPostfix, e.ToString());
			}

			return (strRet == null) ? "" : strRet;
		}

		/// <summary>
		/// The icon is scaled to 32x32 through PrimaryDPI and converted to IPictureDisp. Null is
		/// returned when not connected, for unknown ids, or on failure.
		/// </summary>
		public IPictureDisp Button_GetImage(IRibbonControl control)
		{
			IPictureDisp piccRet = null;
			string id = "";
			string sPostfix = "";

			if (m_eConnectStatus != EConnectStatus.Connected)
				return null;

			try
			{
				id = control.Id;
				sPostfix = id.Substring(id.Length - 1);
				id = id.Substring(0, id.Length - 1);

				switch (id)
				{
				case RID_E_BTN_UNIFIED_INBOX_:
					piccRet = Globals.IconToPictureDisp(
						JaldaRel.PrimaryDPI.Scale(Properties.Resources.UnifiedInbox, new Size(32, 32)));
					break;

				default:
					Globals.Log.Error(MODULENAME + ".Button_GetImage", "unknown id=" + control.Id);
					break;
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".Button_GetImage", e,
					id + sPostfix);
			}

			return piccRet;
		}

		/// <summary>
		/// Visibility and enabled state depend only on the connection status, not on the control.
		/// </summary>
		public bool Control_GetVisible(IRibbonControl control)
		{
			if (m_eConnectStatus != EConnectStatus.Connected)
				return false;

			return true;
		}

		public bool Control_GetEnabled(IRibbonControl control)
		{
			if (m_eConnectStatus != EConnectStatus.Connected)
				return false;

			return true;
		}

		/// <summary>
		/// Strips the suffix and maps to a localized string, e.g. "OLToolbox.grpT" →
		/// "OLToolbox.grp" → Lang["RID_E_GRP"]. Unknown ids fall back to the full control id as the
		/// label.
		/// </summary>
		public string Control_GetLabel(IRibbonControl control)
		{
			string strRet = null;
			string id = "";
			string sPostfix = "";

			if (m_eConnectStatus != EConnectStatus.Connected)
				return string.Empty;

			try
			{
				id = control.Id;
				sPostfix = id.Substring(id.Length - 1);
				id = id.Substring(0, id.Length - 1);

				switch (id)
				{
				case RID_E_GRP_:
					strRet = Globals.Lang["RID_E_GRP"];
					break;
				case RID_E_BTN_UNIFIED_INBOX_:
					strRet = Globals.Lang["RID_E_BTN_UNIFIED_INBOX"];
					break;
				default:
					strRet = control.Id;
					break;
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".Control_GetLabel", e, id + sPostfix);
			}

			return (strRet == null) ? "" : strRet;
		}
		
		/// <summary>
		/// Tries Explorer.Search. If that throws and do2nTry is set, it switches the explorer to
		/// the default Inbox and queues one retry with do2nTry false through the hidden control, so
		/// there are at most two attempts. The retry fetches a fresh ActiveExplorer, because this
		/// call releases its own in finally.
		/// </summary>
		private void InstantSearch(string query, OlSearchScope scope, bool do2nTry = true)
		{
			bool bSuccess = false;
			Explorer explorer = null;

			try 
			{
				explorer = Globals.OutlookApp.ActiveExplorer();
				if (explorer == null)
					throw new Exception("ActiveExplorer is null");

				try
				{
					explorer.Search(query, scope);
					bSuccess = true;
				}
				catch (Exception ex)
				{
					Globals.Log.Warning2(MODULENAME + ".InstantSearch", "explorer.Search failed, truing switch to inbox & search\n" + ex.ToString());
				}

				if (!bSuccess)
				{
					if (do2nTry)
					{
						NameSpace nms = null;
						MAPIFolder foldInbox = null;

						try
						{
							nms = Globals.OutlookApp.Session;

							foldInbox = nms.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
							explorer.CurrentFolder = foldInbox;

							m_ctlSTA.BeginInvoke(new Action(() => { InstantSearch(query, scope, false); }));
						}
						catch (Exception e)
						{
							Globals.Log.Error(MODULENAME + ".InstantSearch", e);
						}
						finally 
						{
							Globals.ReleaseComObject(foldInbox);
							Globals.ReleaseComObject(nms);
						}
					}
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".InstantSearch", e);
			}
			finally 
			{
				Globals.ReleaseComObject(explorer);
			}
		}

		/// <summary>
		/// Returns the default Inbox's display name, or "Inbox" when the lookup fails or gives an
		/// empty name; the duration is logged.
		/// </summary>
		private string GetInboxName()
		{
			string sInboxName = null;

			NameSpace nms = null;
			MAPIFolder foldInbox = null;

			Globals.Log.TimingStart();

			try 
			{
				nms = Globals.OutlookApp.Session;
				foldInbox = nms.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
				sInboxName = foldInbox.Name;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				Globals.Log.Error(MODULENAME + ".GetInboxName", e.HResult, e.ToString());
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".GetInboxName", e);
			}
			finally
			{
				Globals.ReleaseComObject(foldInbox);
				Globals.ReleaseComObject(nms);
			}

			Globals.Log.TimingEnd2(MODULENAME + ".GetInboxName", "");

			return string.IsNullOrEmpty(sInboxName) ? "Inbox" : sInboxName;
		}

		/// <summary>
		/// Index 0 reads the session's default Inbox. Indices 1..Count read each store's Inbox,
		/// because the Stores collection is 1-based, so the loop runs Count+1 times. Names are
		/// deduplicated case-insensitively and keep the order in which they were first seen.
		/// </summary>
		private List<string> GetInboxNames()
		{
			List<string> foldernames = new List<string>();

			NameSpace nms = null;
			Outlook.Stores stores = null;
			try 
			{
				nms = Globals.OutlookApp.Session;
				stores = nms.Stores;

				for(int i = 0; i <= stores.Count; i++)
				{
					Outlook.Store store = null;
					MAPIFolder foldInbox = null;
					try 
					{
						if (i == 0)
							foldInbox = nms.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
						else
						{
							store = stores[i];
							foldInbox = store.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
						}
						if (foldInbox != null)
						{
							string sName = foldInbox.Name;

							bool bFound = false;
							foreach (string sFoldername in foldernames)
							{
								if (string.Compare(sFoldername, sName, true) == 0)
								{
									bFound = true;
									break;
								}
							}
							if (!bFound)
								foldernames.Add(sName);
						}
					}
					catch (System.Runtime.InteropServices.COMException e)
					{
						// One specific HRESULT is skipped without logging; any other COM error on
						// a store is logged. A failing store never stops the loop.
						if (e.HResult != unchecked((Int32)0x8004010F))
							Globals.Log.Error(MODULENAME + ".GetInboxNames", e, "store[" + i.ToString() + "]");
					}
					catch (Exception e)
					{
						Globals.Log.Error(MODULENAME + ".GetInboxNames", e, "store[" + i.ToString() + "]");
					}
					finally 
					{
						Globals.ReleaseComObject(foldInbox);
						Globals.ReleaseComObject(store);
					}
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".GetInboxNames", e);
			}
			finally
			{
				Globals.ReleaseComObject(stores);
				Globals.ReleaseComObject(nms);
			}

			return foldernames;
		}

		/// <summary>
		/// Reads the profile's unified-inbox options. If no source folders are stored or the
		/// refresh flag is set, they are replaced with the default Inbox name (falling back to
		/// "Inbox"), the flag is cleared and a reset is marked. A reset sends or launches
		/// "UnifiedInbox.Show"; otherwise it uses "UnifiedInbox.Exec".
		/// </summary>
		private void OnUnifiedInbox()
		{
			try
			{
				var sProfileName = Globals.OutlookProfileName;

				var options = Globals.Options.UnifiedInbox(sProfileName);

				var arrSourceInboxes = options.InboxFolders;
				bool bForciblyResetSource = false;
				if ((arrSourceInboxes == null) || (arrSourceInboxes.Length == 0)
					|| options.InboxFolders_RefreshFromAddin)
				{
					var names = new List<string>();
					names.Add(GetInboxName());
					if (names.Count > 0)
					{
						arrSourceInboxes = names.ToArray();
						arrSourceInboxes = OptionsEx.UnifiedInboxOptions.FixFolderNames(arrSourceInboxes, null);
					}
					if ((arrSourceInboxes == null) || (arrSourceInboxes.Length == 0))
					{
						arrSourceInboxes = new string[] { "Inbox" };
					}

					options.InboxFolders = arrSourceInboxes;
					options.InboxFolders_RefreshFromAddin = false;

					bForciblyResetSource = true;
				}

				// Cases: app running and window found within the wait → send a message. App not
				// running, or exited during the wait → launch the exe. Still running but no window
				// → only a warning is logged.
				IntPtr hwndApp = IntPtr.Zero;
				bool bAppIsRunning = false;
				if (Globals.IsAppRunning)
				{
					hwndApp = Globals.WaitAppWnd(5000);
					if (hwndApp == IntPtr.Zero)
						bAppIsRunning = Globals.IsAppRunning;
				}

				if (hwndApp != IntPtr.Zero)
				{
					if (bForciblyResetSource)
						SendCopyData(hwndApp,
							"UnifiedInbox.Show", Globals.OutlookProfileName);
					else
						SendCopyData(hwndApp,
							"UnifiedInbox.Exec", Globals.OutlookProfileName);
				}
				else if (!bAppIsRunning)
				{
					string sAppArguments = null;
					if (bForciblyResetSource)
						sAppArguments = string.Format("-UnifiedInbox.Show   -OutlookProfile \"{0}\"", EscapeArgument(Globals.OutlookProfileName));
					else
						sAppArguments = string.Format("-UnifiedInbox.Exec   -OutlookProfile \"{0}\"", EscapeArgument(Globals.OutlookProfileName));

					// The profile name is escaped and wrapped in quotes so it reaches the exe as a
					// single argument.
					if (!Globals.Exec(Path.Combine(Globals.AppPath, "OutlookToolbox.exe"), sAppArguments))
					{
						Globals.Log.Error(MODULENAME + ".OnUnifiedInbox", "Cant run OutlookToolbox.exe");
					}
				}
				else
				{
					Globals.Log.Warning(MODULENAME + ".OnUnifiedInbox", "timeout, TODO: msgbox app is busy / try again later");
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".OnUnifiedInbox", e);
			}
		}

		/// <summary>
		/// Escapes a value for a double-quoted Windows command-line argument. Backslashes before a
		/// quote are doubled plus one, and trailing backslashes are doubled because a closing quote
		/// follows. E.g. a\"b becomes a\\\"b, and C:\dir\ becomes C:\dir\\. Null or empty input is
		/// returned unchanged.
		/// </summary>
		private static string EscapeArgument(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			var sb = new StringBuilder();
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
					sb.Append('\\', backslashes * 2 + 1);
				else
					sb.Append('\\', backslashes);
				backslashes = 0;
				sb.Append(c);
			}
			sb.Append('\\', backslashes * 2);
			return sb.ToString();
		}

		/// <summary>
		/// Handles commands from the app, case-insensitively. GetAddinSessionName replies to the
		/// sender's window with the profile name. UnifiedInbox.Exec runs an all-folders Instant
		/// Search built from the profile's options. Any other command is only logged.
		/// </summary>
		private void OnCopyData(object sender, JaldaRel.Windows.CopyDataEventArgs ea)
		{
			try
			{
				Globals.Log.Info3(MODULENAME + ".OnCopyData", ea.Cmd);

				if (string.Compare(ea.Cmd, "GetAddinSessionName", true) == 0)
				{
					m_frmCopyData.SendCopyData(ea.hwndFrom, "GetAddinSessionName.Reply", Globals.OutlookProfileName);
				}
				else if (string.Compare(ea.Cmd, "UnifiedInbox.Exec", true) == 0)
				{
					InstantSearch(Globals.Options.UnifiedInbox(Globals.OutlookProfileName).BuildQuery(), OlSearchScope.olSearchScopeAllFolders);
				}
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".OnCopyData", e);
			}
		}

		/// <summary>
		/// A zero handle means "find the app window"; if none is found, nothing is sent and nothing
		/// is logged.
		/// </summary>
		private void SendCopyData(IntPtr hwndApp, string cmd, params object[] args)
		{
			try
			{
				if (hwndApp == IntPtr.Zero)
				{
					hwndApp = Globals.FindAppWnd();
					if (hwndApp == IntPtr.Zero)
						return;
				}

				m_frmCopyData.SendCopyData(hwndApp, cmd, args);
			}
			catch (Exception e)
			{
				Globals.Log.Error(MODULENAME + ".SendCopyData", e);
			}
		}
	}
}
