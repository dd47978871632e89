/*
 * COM interface for a session object, bound by its IID through ComImport, with each member tagged
 * by its dispatch ID. Strings are marshalled as BSTRs, optional arguments as VARIANTs, and the
 * returned folder and dialog objects as interface pointers. C# callers may omit the optional
 * arguments, which are then passed as Type.Missing.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Redemption
{
    [Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOSession
    {
        string ProfileName { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        void Logon([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ProfileName,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Password,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ShowDialog,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object NewSession,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ParentWindowHandle,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object NoMail);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(10)]
        RDOFolder GetFolderFromID([In] [MarshalAs(UnmanagedType.BStr)] string EntryIDFolder,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object EntryIDStore,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Flags);
        [DispId(0x6002003A)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOSelectFoldersDialog GetSelectFoldersDialog();
    }

}
