/*
 * Two event-handler signatures for a folder-selection dialog, marked for COM type equivalence by
 * type-library GUID and name. Both pass a bool by reference, so the value the handler assigns
 * reaches the caller; the second also passes an RDOFolder as an interface pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Redemption
{
    [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOSelectFoldersDialogEvents_OnBeforeCloseEventHandler")]
    public delegate void IRDOSelectFoldersDialogEvents_OnBeforeCloseEventHandler([In] [Out] ref bool Cancel);
    [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOSelectFoldersDialogEvents_OnSelectFolderEventHandler")]
    public delegate void IRDOSelectFoldersDialogEvents_OnSelectFolderEventHandler([In] [MarshalAs(UnmanagedType.Interface)] RDOFolder Folder, [In] [Out] ref bool EnableOkButton);
}
