/*
 * Builds and sends analytics events for toolbox actions. Each Post method maps its arguments onto
 * a CEvent's category, action and label, adds the inherited TID and CID, and passes the event to
 * PostEvent along with the bMultiThread flag. The constructor fixes the values handed to the base
 * class. SkipPosting4Debug returns true whenever the PostEvents2GoogleAnalytics option is off.
 */
using JaldaRel;
using System;

namespace OLToolbox
{
  internal class GoogleAnalyticsEx : GoogleAnalytics
  {
    private const string MODULENAME = "GoogleAnalyticsEx";

    private const string STR_TID = "UA-00000000-0";

    public GoogleAnalyticsEx(string sAssemblyLocation)
      : base(STR_TID, sAssemblyLocation, "braveBex", "OutlookToolbox", Globals.Log)
    {
    }

    public override bool SkipPosting4Debug { get { return !Globals.Options.PostEvents2GoogleAnalytics; } }


    public void PostScanPstEvent(string sFileExtND, int cbFileSize, string sCategory = "ScanPST", bool bMultiThread = true)
    {
      // A null extension becomes an empty string before upper-casing, so a file without an
      // extension still posts; for example ".pst" is sent as ".PST". ProductVersion and the byte
      // size go in as extra CEvent arguments.
      PostEvent(new CEvent(TID, CID, sCategory, (sFileExtND ?? string.Empty).ToUpper(), ProductVersion, cbFileSize), bMultiThread);
    }



    public enum EOfficeSetupAction
    {
      Repair,
      QuickRepair,
      FullRepair,
      Modify
    }
    public void PostOfficeSetupEvent(EOfficeSetupAction eAction, string sAppDisplayName, string sCategory = "Office Setup", bool bMultiThread = true)
    {
      string sAction = null;
      // Each defined member maps to a display string with spaces. The default branch is reached
      // only by an undefined cast value: it asserts and then falls back to the enum name, so the
      // event is still posted.
      switch (eAction)
      {
        case EOfficeSetupAction.Repair:
          sAction = "Repair";
          break;
        case EOfficeSetupAction.QuickRepair:
          sAction = "Quick Repair";
          break;
        case EOfficeSetupAction.FullRepair:
          sAction = "Full Repair";
          break;
        case EOfficeSetupAction.Modify:
          sAction = "Modify";
          break;
        default:
          Log.Assert(false, "GoogleAnalyticsEx.PostOfficeSetupEvent", "eAction");
          sAction = eAction.ToString();
          break;
      }
      PostEvent(new CEvent(TID, CID, sCategory, sAction, sAppDisplayName), bMultiThread);
    }

    public void PostOfficeUpdateEvent(string sVersion, string sCategory = "Office Update", string sAction = "Start", bool bMultiThread = true)
    {
      PostEvent(new CEvent(TID, CID, sCategory, sAction, sVersion), bMultiThread);
    }

    public void PostOutlookVisualStyleEvent(bool bValue, string sCategory = "Outlook Visual Style", string sActionEnabled = "Enabled", string sActionDisabled = "Disabled", bool bMultiThread = true)
    {
      // The action is picked by bValue from the two caller-supplied strings, and the label is the
      // running Outlook version.
      PostEvent(new CEvent(TID, CID, sCategory, bValue ? sActionEnabled : sActionDisabled, JaldaRel.OutlookInfo.Version.ToString()), bMultiThread);
    }

    public void PostStartOutlookEvent(string sParams, string sCategory = "Start Outlook", bool bMultiThread = true)
    {
      PostEvent(new CEvent(TID, CID, sCategory, sParams, JaldaRel.OutlookInfo.Version.ToString()), bMultiThread);
    }

    public enum EProductAction
    {
      Download,
      Install,
      Launch,
      Uninstall,
      Login
    }
    public void PostProductEvent(EProduct eProduct, EProductAction eAction, string sCategory = "braveBex Product", bool bMultiThread = true)
    {
      // A product unknown to CProducts asserts and returns without posting, since the label needs
      // product.Name.
      CProduct product = CProducts.Instance[eProduct];
      string sAction = string.Empty;
      if (product == null)
      {
        Globals.Log.Assert(false, "GoogleAnalyticsEx.PostProductEvent", "eProduct");
        return;
      }

      // Every defined action is sent under its enum name. An undefined value asserts and still
      // posts, with an empty action.
      switch (eAction)
      {
        case EProductAction.Download:
        case EProductAction.Install:
        case EProductAction.Launch:
        case EProductAction.Uninstall:
        case EProductAction.Login:
          sAction = eAction.ToString();
          break;
        default:
          Globals.Log.Assert(false, "GoogleAnalyticsEx.PostProductEvent", "eAction");
          break;
      }

      PostEvent(new CEvent(TID, CID, sCategory, sAction, product.Name), bMultiThread);
    }

    public void PostIndexRebuildEvent(WSearch.EResult eResult, string sCategory = "Fix Outlook Search", string sAction = "Index Rebuild", bool bMultiThread = true)
    {
      PostEvent(new CEvent(TID, CID, sCategory, sAction, eResult.ToString()), bMultiThread);
    }

    public void PostAppStartedEvent(bool? pbPortable = null, bool? pbTrial7 = null, bool? pbDemo = null, string sCategory = "Application", string sAction = "Started", bool bMultiThread = true)
    {

      // Null arguments fall back to defaults: portability to Globals.IsPortable, and trial and
      // demo to false.
      bool bPortable = pbPortable != null ? (bool)pbPortable : Globals.IsPortable;
      bool bTrial7 = pbTrial7 != null ? (bool)pbTrial7 : false;
      bool bDemo = pbDemo != null ? (bool)pbDemo : false;
      // Portable plus trial without demo gives "Portable, Trial", while all defaults on a
      // non-portable copy give "Installable".
      string sLabel = string.Format("{0}{1}{2}",
        bPortable ? "Portable" : "Installable",
        bTrial7 ? ", Trial" : "",
        bDemo ? ", Demo" : "");

      PostEvent(new CEvent(TID, CID, sCategory, sAction, sLabel), bMultiThread);
    }
  }
}
