/*
 * Backs a list of Outlook command-line switches with a view model. The constructor builds one Item
 * per command, sorts the items by title and indexes them by command ID. It also registers each
 * command's localized aliases in a search index; for container commands it registers each child
 * command's aliases instead. Typing in the search box runs Search, which keeps up to five matching
 * commands that the current Outlook version supports in SearchBoxItems; picking one scrolls the
 * owning ListView to its Item and selects it. IsValid, IsOutlookMustBeClosed and ToCmdLine each
 * walk the checked, supported items, and SetDebug lets debug bindings override the version and
 * display flags before forcing the Items binding to refresh.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using JaldaRel;
using LangEx;
using System.Collections.ObjectModel;
using OLToolbox.Layers.OutlookCommandsVMItems;

namespace OLToolbox.Layers
{
  internal class OutlookCommandsVM : FrameworkElementVM
  {
    private const string MODULENAME = "OutlookCommandsVM";

    #region Nested
    /// <summary>
    /// One search-index hit: the command that owns a list Item, plus the child command whose alias
    /// matched when the owner is a container, or _null_ otherwise.
    /// </summary>
    private class SearchResult
    {
      public EOutlookCmd eCmd { get; private set; }
      public OutlookCmd Cmd { get { return OutlookCmd.MapV[eCmd]; } }
      public EOutlookCmd eCmdChild { get; private set; }
      public OutlookCmd CmdChild { get { return eCmdChild == EOutlookCmd._null_ ? null : OutlookCmd.Map[eCmdChild]; } }

      public SearchResult(EOutlookCmd eCmd, EOutlookCmd eCmdChild = EOutlookCmd._null_)
      {
        this.eCmd = eCmd;
        this.eCmdChild = eCmdChild;
      }
      public override string ToString()
      {
        return eCmdChild == EOutlookCmd._null_ ? eCmd.ToString() : eCmd.ToString() + "::" + eCmdChild.ToString();
      }
      /// <summary>
      /// A child hit is judged by the child's own support, so a container shows up only through
      /// children that the given version supports.
      /// </summary>
      public bool IsSupported(EOutlookVersion ver)
      {
        return (eCmdChild == EOutlookCmd._null_) ? Cmd.IsSupported(ver) : CmdChild.IsSupported(ver);
      }

      /// <summary>
      /// Packs the low 16 bits of each enum into one int, for example eCmd 3 and child 5 give
      /// 0x00030005, so results that are equal by Equals always hash alike.
      /// </summary>
      public override int GetHashCode()
      {
        return (((int)eCmd & 0xFFFF) << 16 | ((int)eCmdChild & 0xFFFF));
      }
      public override bool Equals(object o)
      {
        SearchResult oo = o as SearchResult;
        return oo != null && eCmd == oo.eCmd && eCmdChild == oo.eCmdChild;
      }
    }

    /// <summary>
    /// One row in the search drop-down, wrapping the list Item it points to and taking its title,
    /// theme brush and icon for display.
    /// </summary>
    internal class SearchBoxItem
    {
      private const string MODULENAME = "OutlookCommandsVM.SearchBoxItem";

      public Item Item { get; private set; }
      private OutlookCommandsVM Parent { get { return Item.Parent; } }
      public EOutlookCmd eCmd { get { return Item.Cmd.ID; } }
      public RelayCommand ExecCommand { get; private set; }
      public System.Windows.Media.Geometry GeometryData { get; set; }
      public System.Windows.Media.Brush ThemeColor { get { return Globals.ThemeColorBrush; } }
      public string Header { get { return Item.Title; } }
      public SearchBoxItem(Item item)
      {
        Item = item;
        ExecCommand = new RelayCommand(Exec);
        GeometryData = System.Windows.Application.Current.TryFindResource("InstallationFixIcon") as System.Windows.Media.Geometry;
      }
      /// <summary>
      /// Scrolls the ListView to the wrapped Item and selects it, then empties the search box. That
      /// re-runs Search with empty text, which clears the drop-down; any exception is only logged.
      /// </summary>
      private void Exec(object o)
      {
        try
        {
          Parent.m_ctlListView.ScrollIntoView(Item);
          Parent.m_ctlListView.SelectedItem = Item;
          Parent.ClearSearchBox(o);
        }
        catch (Exception ex)
        {
          Globals.Log.Error(MODULENAME + ".Exec", ex);
        }
      }
    }
    #endregion
    #region Consts

    /// <summary>
    /// Bit flags meant to be combined with |; Force is bit 2, value 4, so bit 1 is not assigned.
    /// </summary>
    [Flags]
    enum ESetFlags
    {
      None = 0,
      RaisePropertyChanged = 1 << 0,
      Force = 1 << 2,
    }
    #endregion
    #region Fields

    private string m_sSearchText = String.Empty;

    /// <summary>
    /// Command ID to Item lookup, used by Search to turn a hit back into its list Item.
    /// </summary>
    private Dictionary<EOutlookCmd, Item> m_cmd2item;
    /// <summary>
    /// Alias index filled once in the constructor; each alias maps to a SearchResult.
    /// </summary>
    private SearchAliases<SearchResult> m_SearchAliases;
    private bool m_bAnyFound;
    private bool m_bMoreFound;

    private bool m_bForceItemVisibility;
    private bool m_bShowItemCmdLine;

    /// <summary>
    /// Starts from the detected Outlook version; SetDebug can override it later.
    /// </summary>
    private EOutlookVersion m_eOutlookVersion = (EOutlookVersion)JaldaRel.OutlookInfo.Version;
    /// <summary>
    /// The list that SearchBoxItem.Exec scrolls and selects in.
    /// </summary>
    private System.Windows.Controls.ListView m_ctlListView;
    #endregion
    #region Properties
    public EOutlookVersion OutlookVersion
    {
      get { return m_eOutlookVersion; }
      // Routes through SetDebug so the per-version flags and Items are re-raised together.
      set { SetDebug(value, null, null); }
    }
    public LangEx.OutlookCommandsCtlSection Lang { get; private set; }
    public List<Item> Items { get; private set; }
    #region Search
    public string SearchBoxText
    {
      get { return m_sSearchText; }
      set { SetSearchBoxText(value); }
    }
    public string SearchBoxNotFoundText { get { return Globals.Lang.Layer1.SEARCH_BOX_NOTFOUND_TEXT; } }
    public string SearchBoxWatermark { get { return Globals.Lang.Layer1.SEARCH_BOX_WATERMARK_SWITCHES; } }

    public RelayCommand SearchBoxClearCommand { get; private set; }
    public RelayCommand SearchBoxSearchCommand { get; private set; }
    public System.Collections.ObjectModel.ObservableCollection<SearchBoxItem> SearchBoxItems { get; private set; }
    /// <summary>
    /// Raises the change only when the value really flips, so bindings see one notification per
    /// real change.
    /// </summary>
    public bool SearchBoxIsAnyFound { get { return m_bAnyFound; } private set { if (m_bAnyFound != value) { m_bAnyFound = value; OnPropertyChanged("SearchBoxIsAnyFound"); } } }
    public bool SearchBoxIsMoreFound { get { return m_bMoreFound; } private set { if (m_bMoreFound != value) { m_bMoreFound = value; OnPropertyChanged("SearchBoxIsMoreFound"); } } }
    #endregion
    // DEBUG
    public Visibility DebugVisibility { get { return Globals.Options == null || Globals.Options.IsDebug ? Visibility.Visible : Visibility.Collapsed; } }
    /// <summary>
    /// Each version flag works like a radio button: setting it to any value, even false, switches
    /// the version to that flag's release.
    /// </summary>
    public bool OutlookVersion_Is2000 { get { return OutlookVersion == EOutlookVersion.n2000; } set { SetDebug(EOutlookVersion.n2000, null, null); } }
    public bool OutlookVersion_Is2002 { get { return OutlookVersion == EOutlookVersion.n2002; } set { SetDebug(EOutlookVersion.n2002, null, null); } }
    public bool OutlookVersion_Is2003 { get { return OutlookVersion == EOutlookVersion.n2003; } set { SetDebug(EOutlookVersion.n2003, null, null); } }
    public bool OutlookVersion_Is2007 { get { return OutlookVersion == EOutlookVersion.n2007; } set { SetDebug(EOutlookVersion.n2007, null, null); } }
    public bool OutlookVersion_Is2010 { get { return OutlookVersion == EOutlookVersion.n2010; } set { SetDebug(EOutlookVersion.n2010, null, null); } }
    public bool OutlookVersion_Is2013 { get { return OutlookVersion == EOutlookVersion.n2013; } set { SetDebug(EOutlookVersion.n2013, null, null); } }
    public bool OutlookVersion_Is2016 { get { return OutlookVersion == EOutlookVersion.n2016; } set { SetDebug(EOutlookVersion.n2016, null, null); } }

    public bool ForceItemVisibility 
    {
      get { return m_bForceItemVisibility; }
      set { SetDebug(null, value, null); }
    }
    public bool ShowItemCmdLine
    {
      get { return m_bShowItemCmdLine; }
      set { SetDebug(null, null, value); }
    }
    #endregion
    #region Constructors
    public OutlookCommandsVM(System.Windows.Controls.ListView ctlListView)
    {
      m_ctlListView = ctlListView;
      // Falls back to a section built on an empty Lang when no global language is loaded, so Lang
      // is never null for the bindings.
      Lang = Globals.Lang != null ? Globals.Lang.OutlookCommandsCtl : new LangEx.OutlookCommandsCtlSection(new JaldaRel.IO.Lang(null));


      #region Items

      Items = new List<Item>();
      Items.Add(new ItemFilebox(this, EOutlookCmd._open_file_));
      Items.Add(new ItemFilebox(this, EOutlookCmd.print_msg));
      Items.Add(new ItemSafe(this));
      Items.Add(new ItemCreateMessage(this));

      Items.Add(new ItemTextbox(this, EOutlookCmd.show_help));
      Items.Add(new ItemTextbox(this, EOutlookCmd.select_folder));
      Items.Add(new ItemTextbox(this, EOutlookCmd.share));
      Items.Add(new ItemTextbox(this, EOutlookCmd.create_profile));
      Items.Add(new ItemTextbox(this, EOutlookCmd.profile));

      Items.Add(new Item(this, EOutlookCmd.check_mail_client));
      Items.Add(new Item(this, EOutlookCmd.clean_autocomplete_cache));
      Items.Add(new Item(this, EOutlookCmd.clean_categories));
      Items.Add(new Item(this, EOutlookCmd.clean_client_rules));
      Items.Add(new Item(this, EOutlookCmd.clean_conv_on_going_actions));
      Items.Add(new Item(this, EOutlookCmd.clean_dmrecords));
      Items.Add(new Item(this, EOutlookCmd.clean_finders));
      Items.Add(new Item(this, EOutlookCmd.clean_freebusy));
      Items.Add(new Item(this, EOutlookCmd.clean_from_addresses));
      Items.Add(new Item(this, EOutlookCmd.clean_ips));
      Items.Add(new Item(this, EOutlookCmd.clean_mailtip_cache));
      Items.Add(new Item(this, EOutlookCmd.clean_profile));
      Items.Add(new Item(this, EOutlookCmd.clean_reminders));
      Items.Add(new Item(this, EOutlookCmd.clean_roamed_prefs));
      Items.Add(new Item(this, EOutlookCmd.clean_rules));
      Items.Add(new Item(this, EOutlookCmd.clean_server_rules));
      Items.Add(new Item(this, EOutlookCmd.clean_sharing));
      Items.Add(new Item(this, EOutlookCmd.clean_sniff));
      Items.Add(new Item(this, EOutlookCmd.clean_subscriptions));
      Items.Add(new Item(this, EOutlookCmd.clean_views));
      Items.Add(new Item(this, EOutlookCmd.clean_weather));
      Items.Add(new Item(this, EOutlookCmd.explorer));
      Items.Add(new Item(this, EOutlookCmd.finder));
      Items.Add(new Item(this, EOutlookCmd.first_run));
      Items.Add(new Item(this, EOutlookCmd.folder));
      Items.Add(new Item(this, EOutlookCmd.import_nk2));
      Items.Add(new Item(this, EOutlookCmd.manage_profiles));
      Items.Add(new Item(this, EOutlookCmd.profiles));
      Items.Add(new Item(this, EOutlookCmd.recycle));
      Items.Add(new Item(this, EOutlookCmd.remigrate_categories));
      Items.Add(new Item(this, EOutlookCmd.reset_folder_names));
      Items.Add(new Item(this, EOutlookCmd.reset_folders));
      Items.Add(new Item(this, EOutlookCmd.reset_form_regions));
      Items.Add(new Item(this, EOutlookCmd.reset_navpane));
      Items.Add(new Item(this, EOutlookCmd.reset_quick_steps));
      Items.Add(new Item(this, EOutlookCmd.reset_search_criteria));
      Items.Add(new Item(this, EOutlookCmd.reset_shared_folders));
      Items.Add(new Item(this, EOutlookCmd.reset_todobar));
      Items.Add(new Item(this, EOutlookCmd.restore));
      Items.Add(new Item(this, EOutlookCmd.rpc_diag));
      Items.Add(new Item(this, EOutlookCmd.run_unit_tests));
      Items.Add(new Item(this, EOutlookCmd.sniff));

      // Sorting by title fixes the display order; the lookup and the alias index below are filled
      // in this sorted order.
      Items.Sort(Item.SortCmpByTitle);

      m_cmd2item = new Dictionary<EOutlookCmd, Item>();
      foreach (Item i in Items)
      {
        // Keyed by command ID; if two items shared an ID, the later one in sorted order would win.
        m_cmd2item[i.Cmd.ID] = i;
      }
      #endregion
      #region Search

      m_SearchAliases = new SearchAliases<SearchResult>();
      OutlookCmd outlookCmd;
      OutlookCmdContainer outlookCmdContainer;
      foreach (var i in Items)
      {
        outlookCmd = i.Cmd;
        // Container commands have no aliases of their own here; each child registers its aliases
        // under the container's ID with the child's ID attached.
        outlookCmdContainer = outlookCmd.IsContainer ? (OutlookCmdContainer)outlookCmd : null;
        if (outlookCmdContainer == null)
        {
          m_SearchAliases.Add(Lang.GetCmdAliases(outlookCmd.ID), new SearchResult(outlookCmd.ID));
        }
        else
        {
          foreach (var j in outlookCmdContainer.cmds)
          {
            m_SearchAliases.Add(Lang.GetCmdAliases(j.ID), new SearchResult(outlookCmd.ID, j.ID));
          }
        }
      }
      // Logs the finished alias index at a detailed level for diagnosis.
      Globals.Log.Info3(MODULENAME, m_SearchAliases.ToString());

      SearchBoxSearchCommand = new RelayCommand(Search);
      SearchBoxClearCommand = new RelayCommand(ClearSearchBox);
      SearchBoxItems = new ObservableCollection<SearchBoxItem>();

      #endregion
    }
    #endregion
    #region Methods
    /// <summary>
    /// Null arguments leave that setting alone, and a value equal to the current one raises
    /// nothing.
    /// </summary>
    public void SetDebug(EOutlookVersion? version, bool? forceItemVisibility, bool? showItemCmdLine)
    {
      bool bRaisePropertyChanged = false;
      if (version != null && m_eOutlookVersion != version.Value)
      {
        m_eOutlookVersion = version.Value;
        OnPropertyChanged("OutlookVersion");
        OnPropertyChanged("OutlookVersion_Is2000");
        OnPropertyChanged("OutlookVersion_Is2002");
        OnPropertyChanged("OutlookVersion_Is2003");
        OnPropertyChanged("OutlookVersion_Is2007");
        OnPropertyChanged("OutlookVersion_Is2010");
        OnPropertyChanged("OutlookVersion_Is2013");
        OnPropertyChanged("OutlookVersion_Is2016");
        bRaisePropertyChanged = true;
      }
      if (forceItemVisibility != null && m_bForceItemVisibility != forceItemVisibility.Value)
      {
        m_bForceItemVisibility = forceItemVisibility.Value;
        OnPropertyChanged("ForceItemVisibility");
        bRaisePropertyChanged = true;
      }
      if (showItemCmdLine != null && m_bShowItemCmdLine != showItemCmdLine.Value)
      {
        m_bShowItemCmdLine = showItemCmdLine.Value;
        OnPropertyChanged("ShowItemCmdLine");
        bRaisePropertyChanged = true;
      }
      // Any real change must refresh items whose visibility or command-line display depends on
      // these settings.
      if (bRaisePropertyChanged)
      {
        // Setting Items to null and raising a change, then restoring the same list and raising
        // again, makes the bindings see a different value twice. That makes them drop and rebuild
        // their rows, which re-raising with an unchanged reference would not ensure.
        var lastItems = Items;
        Items = null;
        OnPropertyChanged("Items");
        Items = lastItems;
        OnPropertyChanged("Items");
      }
    }
    /// <summary>
    /// Stops at the first checked, supported item that is not Valid and returns false; unchecked or
    /// unsupported items are never checked. With bSilent false, it first shows a warning chosen by
    /// the failure kind, falling back to the generic invalid-value text.
    /// </summary>
    public bool IsValid(bool bSilent)
    {
      EItemValidStatus eStatus;
      string sMsg;
      foreach (Item item in Items)
      {
        if (item.IsSupported && item.IsChecked)
        {
          eStatus = item.ValidStatus;
          if (eStatus != EItemValidStatus.Valid)
          {
            if (bSilent == false)
            {
              sMsg = string.Format(Lang.MSG_INVALID_VALUE, item.Title);
              switch (eStatus)
              {
                case EItemValidStatus.TextEmpty:
                  sMsg = string.Format(Lang.MSG_TEXT_EMPTY, item.Title);
                  break;
                case EItemValidStatus.FilenameEmpty:
                  sMsg = string.Format(Lang.MSG_FILENAME_EMPTY, item.Title);
                  break;
                case EItemValidStatus.FilenameExtEmpty:
                case EItemValidStatus.FilenameExtUnknown:
                case EItemValidStatus.FilenameExtUnsupported:
                  // A plain file argument gets the general unsupported-file text; otherwise the
                  // message names the file extensions the command accepts.
                  sMsg = item.Cmd.ArgType == EOutlookCmdArg.File ? Lang.MSG_UNSUPPORTED_INPUT_FILE : Lang.MSG_UNSUPPORTED_INPUT_FILE_EXT(item.Cmd.ArgTypeAsFileExt);
                  break;
                case EItemValidStatus.ShareUrlEmpty:
                  sMsg = string.Format(Lang.MSG_SHAREURL_EMPTY, item.Title);
                  break;
                case EItemValidStatus.ShareUrlNoValidProtocol:
                  sMsg = string.Format(Lang.MSG_SHAREURL_INVALID_PROTOCOL, item.Title);
                  break;
                case EItemValidStatus.ShareUrlNoValue:
                  sMsg = string.Format(Lang.MSG_SHAREURL_NO_VALUE, item.Title);
                  break;
                case EItemValidStatus.AttachEmpty:
                  sMsg = string.Format(Lang.MSG_CREATE_ITEM__ATTACH_EMPTY, item.Title);
                  break;
                case EItemValidStatus.NoteWithAttach:
                  sMsg = string.Format(Lang.MSG_CREATE_ITEM__ATTACH2NOTE, item.Title);
                  break;
                default:
                  // Any status not listed above is logged as an assertion and keeps the generic
                  // message.
                  Globals.Log.Assert(false, MODULENAME + ".IsValid", "EItemValidStatus");
                  break;
              };
              if (bSilent == false)
              {
                MessageBox.Show(sMsg, Globals.Lang.Globals.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
              }
            }
            return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// True as soon as any checked, supported item needs Outlook closed; false for an empty or
    /// unchecked list.
    /// </summary>
    public bool IsOutlookMustBeClosed()
    {
      foreach (Item i in Items)
      {
        if (i.IsSupported && i.IsChecked && i.IsOutlookMustBeClosed)
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Joins the command lines of checked, supported, valid items in list order. For example, two
    /// items giving "/a" and "/b" with the default separator yield "/a /b"; no qualifying items
    /// yield an empty string.
    /// </summary>
    public string ToCmdLine(string separator = " ")
    {
      string sRet = String.Empty;
      foreach (Item item in Items)
      {
        if (item.IsSupported && item.IsChecked && item.IsValid)
        {
          sRet += String.Format("{0}{1}", sRet.Length == 0 ? "" : separator, item.ToCmdLine());
        }
      }
      return sRet;
    }
    /// <summary>
    /// Empties the search first, which also empties the drop-down, and then resets every item.
    /// </summary>
    public void Clear()
    {
      SetSearchBoxText(String.Empty);
      foreach (Item item in Items)
      {
        item.Clear();
      }
    }
    #region Search
    private void ClearSearchBox(object o) { SetSearchBoxText(String.Empty); }
    /// <summary>
    /// Stores the text and raises the change before searching, so the box and the suggestions stay
    /// in step; errors are logged, not thrown.
    /// </summary>
    private void SetSearchBoxText(string value)
    {
      try
      {
        m_sSearchText = value;
        OnPropertyChanged("SearchBoxText");
        Search();
      }
      catch (Exception ex)
      {
        Globals.Log.Error(MODULENAME + ".SetSearchBoxText", ex);
      }
    }
    /// <summary>
    /// Also bound as the search command, hence the unused parameter. Empty text leaves results
    /// null, so the drop-down is cleared below.
    /// </summary>
    private void Search(object o = null)
    {
      try
      {
        List<SearchResult> results = null;
        int added = 0;
        int removed = 0;
        int replaced = 0;
        if (String.IsNullOrEmpty(m_sSearchText) == false)
        {
          results = m_SearchAliases.Search(m_sSearchText);
        }
        // Filter out non-supporting
        if (results != null && results.Count > 0)
        {
          // Walks backwards so RemoveAt does not shift entries that are still to be checked.
          for (int i = results.Count - 1; i >= 0; i--)
          {
            SearchResult searchResult = results[i];
            if (searchResult.IsSupported(OutlookVersion) == false)
            {
              results.RemoveAt(i);
            }
          }
        }
        // Filter containers
        for (int i = 0, c = results == null ? 0 : results.Count; i < c; i++)
        {
          if(results[i].eCmdChild != EOutlookCmd._null_)
          {
            EOutlookCmd eCmd = results[i].eCmd;
            results.RemoveAt(i);
            results.Insert(i, new SearchResult(eCmd));
            for(int j = results.Count - 1; j > i; j--)
            {
              if(results[j].eCmd == eCmd)
              {
                results.RemoveAt(j);
              }
            }
            c = results.Count;
          }
        }

        // Update List
        if (results == null || results.Count == 0)
        {
          if (SearchBoxItems.Count > 0)
          {
            SearchBoxItems.Clear();
            removed = SearchBoxItems.Count;
          }
        }
        else
        {
          // The drop-down shows at most five hits, taken from the start of the results.
          int pickLen = results.Count < 5 ? results.Count : 5;
          // Remove extras
          for (int i = SearchBoxItems.Count - 1; i >= 0; i--)
          {
            SearchBoxItem item = SearchBoxItems[i];
            bool bRemove = true;
            for (int j = 0; j < pickLen && bRemove != false; j++)
            {
              SearchResult found = results[j];
              bRemove = item.eCmd != found.eCmd;
            }
            if (bRemove)
            {
              SearchBoxItems.RemoveAt(i);
              removed++;
            }
          }
          // Insert new/changed items
          for (int i = 0; i < pickLen; i++)
          {
            SearchResult found = results[i];

            SearchBoxItem item = null;
            if (i >= SearchBoxItems.Count)
            {
              SearchBoxItems.Add(new SearchBoxItem(m_cmd2item[found.eCmd]));
              added++;
            }
            else
            {
              item = SearchBoxItems[i];
              if (item.eCmd == found.eCmd)
              {
                replaced++;
                continue;
              }
              SearchBoxItems.Insert(i, new SearchBoxItem(m_cmd2item[found.eCmd]));
              added++;
              // the same command shown further down moves up here: drop its old entry
              for (int j = SearchBoxItems.Count - 1; j > i; j--)
              {
                if (SearchBoxItems[j].eCmd == found.eCmd)
                {
                  SearchBoxItems.RemoveAt(j);
                  removed++;
                }
              }
            }
          }
          // After both passes the row count should equal pickLen; the assertion logs a mismatch.
          Globals.Log.Assert(SearchBoxItems.Count == pickLen, MODULENAME + ".Search", "249");
        }
        SearchBoxIsAnyFound = SearchBoxItems.Count > 0;
        // Signals more hits than the five shown; results is non-null whenever any row exists.
        SearchBoxIsMoreFound = SearchBoxIsAnyFound ? results.Count > 5 : false;
      }
      catch (Exception ex)
      {
        Globals.Log.Error(MODULENAME + ".Search", ex);
      }
    }
    #endregion
    #endregion
  }
}
