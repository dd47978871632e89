// Stand-in for Outlook itself, which cannot run here: plain objects implementing the project's
// Outlook interop interfaces (Application, NameSpace, Explorers, Explorer, Stores, Store, MAPIFolder)
// and the ribbon's IRibbonUI / IRibbonControl, so that the add-in's code runs as Outlook would drive it.
// One profile with one store per inbox folder name; the explorer keeps the last search it was given.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class Application : Outlook.Application
    {
        readonly NameSpace m_session;
        readonly Explorer m_explorer;
        readonly Explorers m_explorers = new Explorers();

        public Application(string sProfileName, string sVersion, params string[] arInboxNames)
        {
            Version = sVersion;
            m_session = new NameSpace(sProfileName, arInboxNames);
            m_explorer = new Explorer(m_session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox));
        }

        public string Version { get; private set; }
        public Outlook.NameSpace Session { get { return m_session; } }
        public Outlook.Explorer ActiveExplorer() { return m_explorer; }
        public Outlook.Explorers Explorers { get { return m_explorers; } }
        /// <summary>The active explorer as the stand-in class, for a host to read the search it was given.</summary>
        public Explorer StandInExplorer { get { return m_explorer; } }

        public event Outlook.ApplicationEvents_10_QuitEventHandler Quit;
    }

    public class NameSpace : Outlook.NameSpace
    {
        readonly Stores m_stores;

        public NameSpace(string sProfileName, string[] arInboxNames)
        {
            CurrentProfileName = sProfileName;
            m_stores = new Stores(arInboxNames);
        }

        public string CurrentProfileName { get; private set; }
        public Outlook.Stores Stores { get { return m_stores; } }

        public Outlook.MAPIFolder GetDefaultFolder(Outlook.OlDefaultFolders FolderType)
        {
            return m_stores[1].GetDefaultFolder(FolderType);
        }
    }

    public class Stores : Outlook.Stores
    {
        readonly List<Store> m_stores = new List<Store>();

        public Stores(string[] arInboxNames)
        {
            foreach (var sName in arInboxNames)
                m_stores.Add(new Store(sName));
        }

        public int Count { get { return m_stores.Count; } }

        /// <summary>1-based, as in Outlook.</summary>
        public Outlook.Store this[object Index] { get { return m_stores[Convert.ToInt32(Index) - 1]; } }
    }

    public class Store : Outlook.Store
    {
        readonly Folder m_inbox;

        public Store(string sInboxName)
        {
            m_inbox = new Folder(sInboxName);
        }

        public Outlook.MAPIFolder GetDefaultFolder(Outlook.OlDefaultFolders FolderType)
        {
            if (FolderType != Outlook.OlDefaultFolders.olFolderInbox)
                throw new System.Runtime.InteropServices.COMException("The folder does not exist in the stand-in Outlook", unchecked((int)0x8004010F));
            return m_inbox;
        }
    }

    public class Folder : Outlook.MAPIFolder
    {
        public Folder(string sName) { Name = sName; }

        public string Name { get; set; }
    }

    public class Explorer : Outlook.Explorer
    {
        public Explorer(Outlook.MAPIFolder folder) { CurrentFolder = folder; }

        public Outlook.MAPIFolder CurrentFolder { get; set; }
        /// <summary>The stand-in explorer has no ribbon commands of Outlook's own.</summary>
        public CommandBars CommandBars { get { return null; } }
        public string LastSearchQuery { get; private set; }
        public Outlook.OlSearchScope LastSearchScope { get; private set; }

        public void Search(string Query, Outlook.OlSearchScope SearchScope)
        {
            LastSearchQuery = Query;
            LastSearchScope = SearchScope;
        }
    }

    public class Explorers : Outlook.Explorers
    {
        public int Count { get { return 1; } }

        public event Outlook.ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public class RibbonUI : IRibbonUI
    {
        public void Invalidate() { }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string sId) { Id = sId; }

        public string Id { get; private set; }
    }
}
