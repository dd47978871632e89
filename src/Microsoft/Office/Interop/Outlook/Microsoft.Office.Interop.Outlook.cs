/*
 * Embedded Outlook object-model types covering the application, its session, explorers, stores and
 * folders, plus the event pairs for application quit and new explorer windows. Each TypeIdentifier
 * interface is matched with Outlook's own type by GUID and name, so a local declaration and the
 * host's type count as one type at run time. Calls go through IDispatch by DispId, so a member's
 * DispId, not its position, links it to Outlook's member. A typical path goes Application.Session
 * to NameSpace.Stores, then to a Store and its default folder.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Outgoing interface that Outlook calls on event sinks; it shares its GUID with
	/// ApplicationEvents_10_Event, which lets the runtime pair the two.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed)]
	[ComImport]
	[CompilerGenerated]
	[Guid("0006300E-0000-0000-C000-000000000046")]
	[ComVisible(false)]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ApplicationEvents_10
	{
        [DispId(61447)]
        void Quit();
	}

	/// <summary>
	/// Adding a Quit handler with += makes the runtime connect a sink to Outlook's connection point
	/// for ApplicationEvents_10.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	[ComImport]
	[Guid("0006300E-0000-0000-C000-000000000046")]
	[ComEventInterface(typeof(ApplicationEvents_10), typeof(ApplicationEvents_10))]
	[ComVisible(false)]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_10_Event")]
	[CompilerGenerated]
	public interface ApplicationEvents_10_Event
	{
		/// <summary>
		/// DispId 61447 must equal the one on ApplicationEvents_10.Quit, since Outlook raises the
		/// event by that ID.
		/// </summary>
		[DispId(61447)]
        event ApplicationEvents_10_QuitEventHandler Quit;
	}

	[ComVisible(false)]
	[CompilerGenerated]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_10_QuitEventHandler")]
	public delegate void ApplicationEvents_10_QuitEventHandler();

    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed)]
	[Guid("00063078-0000-0000-C000-000000000046")]
	[ComVisible(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport]
	[TypeIdentifier]
	[CompilerGenerated]
	public interface ExplorersEvents
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		[DispId(61441)]
		void NewExplorer([In] [MarshalAs(UnmanagedType.Interface)] Explorer Explorer);
    }

    /// <summary>
    /// Same pattern as ApplicationEvents_10_Event: NewExplorer fires with the new Explorer each
    /// time Outlook opens an explorer window.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	[ComImport]
	[Guid("00063078-0000-0000-C000-000000000046")]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorersEvents_Event")]
	[ComEventInterface(typeof(ExplorersEvents), typeof(ExplorersEvents))]
	[CompilerGenerated]
	public interface ExplorersEvents_Event
	{
		[DispId(61441)]
		event ExplorersEvents_NewExplorerEventHandler NewExplorer;
	}

	[CompilerGenerated]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorersEvents_NewExplorerEventHandler")]
	[ComVisible(false)]
	public delegate void ExplorersEvents_NewExplorerEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Explorer Explorer);

	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed | TypeLibTypeFlags.FPreDeclId)]
	[Guid("00063006-0000-0000-C000-000000000046")]
	[ComVisible(false)]
	[ComImport]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[CompilerGenerated]
	public interface MAPIFolder
	{
		/// <summary>
		/// Name is read-write; setting it renames the folder in Outlook.
		/// </summary>
		[DispId(12289)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Name { get; set; }
	}

	/// <summary>
	/// Implicit values 0 to 3, passed unchanged to Explorer.Search; for example,
	/// olSearchScopeAllFolders is 1.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FLicensed)]
	[CompilerGenerated]
	[ComVisible(false)]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlSearchScope")]
	public enum OlSearchScope
	{
		olSearchScopeCurrentFolder,
		olSearchScopeAllFolders,
		olSearchScopeAllOutlookItems,
		olSearchScopeSubfolders
	}

	/// <summary>
	/// Members of the application object; Application below adds the Quit event on the same GUID.
	/// </summary>
	[ComImport]
	[CompilerGenerated]
	[Guid("00063001-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _Application
	{
		[DispId(278)]
		string Version { [return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(61451)]
		NameSpace Session { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(273)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Explorer ActiveExplorer();

		[DispId(281)]
		Explorers Explorers { [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	/// <summary>
	/// One COM object provides both the _Application members and the Quit event, so a single
	/// reference can call ActiveExplorer and also take a Quit handler.
	/// </summary>
	[ComImport]
	[CompilerGenerated]
	[Guid("00063001-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface Application : _Application, ApplicationEvents_10_Event
	{
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("00063002-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface NameSpace
	{
		[DispId(64213)]
		string CurrentProfileName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// Returns the default folder of the kind given by FolderType for the current profile.
		/// </summary>
		[DispId(8459)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);

		/// <summary>
		/// Stores lists the stores of the profile; Store.GetDefaultFolder then reaches the same
		/// kind of folder inside one particular store.
		/// </summary>
		[DispId(64216)]
		Stores Stores { [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("00063003-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Explorer
	{
		/// <summary>
		/// Setting CurrentFolder switches the folder this explorer window shows.
		/// </summary>
		[DispId(8449)]
		MAPIFolder CurrentFolder { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }

		[DispId(8448)]
		Microsoft.Office.Core.CommandBars CommandBars { [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// Runs a search in this explorer for the Query text over the given SearchScope.
		/// </summary>
		[DispId(64101)]
		void Search([In] [MarshalAs(UnmanagedType.BStr)] string Query, [In] OlSearchScope SearchScope);
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("0006300A-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _Explorers
	{
		[DispId(80)]
		int Count { get; }
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("0006300A-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface Explorers : _Explorers, ExplorersEvents_Event
	{
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("000630C6-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Stores
	{
		[DispId(80)]
		int Count { get; }

		/// <summary>
		/// Read-only indexer exposed to COM as Item with DispId 81; the index is marshaled as a
		/// VARIANT.
		/// </summary>
		[IndexerName("Item")]
		Store this[[In] [MarshalAs(UnmanagedType.Struct)] object Index] { [DispId(81)] [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	[ComImport]
	[CompilerGenerated]
	[Guid("000630C7-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Store
	{
		[DispId(64621)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);
	}

	/// <summary>
	/// Explicit values match Outlook's numbers and leave gaps; for example, olFolderInbox is 6 and
	/// olFolderCalendar is 9, so an int cast to this enum may name no member.
	/// </summary>
	[CompilerGenerated]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
	public enum OlDefaultFolders
	{
		olFolderDeletedItems = 3,
		olFolderOutbox = 4,
		olFolderSentMail = 5,
		olFolderInbox = 6,
		olFolderCalendar = 9,
		olFolderContacts = 10,
		olFolderDrafts = 16
	}
}
