using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Outlook
{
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

	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	[ComImport]
	[ComEventInterface(typeof(ApplicationEvents_10), typeof(ApplicationEvents_10))]
	[ComVisible(false)]
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_10_Event")]
	[CompilerGenerated]
	public interface ApplicationEvents_10_Event
	{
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

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	[ComImport]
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
		[DispId(12289)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Name { get; set; }
	}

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
}
