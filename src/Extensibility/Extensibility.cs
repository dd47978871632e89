/*
 * Local COM declarations of the contract a host uses to load and unload an add-in. The host calls
 * the IDTExtensibility2 methods on the add-in object, starting with OnConnection and ending with
 * OnDisconnection, and passes the enum values below to say why it connects or disconnects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Extensibility
{
    [TypeLibType(16)]
    [ComVisible(false)]
    [CompilerGenerated]
    [Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4")]
    [TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_ConnectMode")]
    public enum ext_ConnectMode
    {
        /// <summary>
        /// Values are implicit, from 0 for ext_cm_AfterStartup to 5 for ext_cm_UISetup, and
        /// likewise 0 to 3 for ext_DisconnectMode; they must match the host's numbering, so members
        /// must not be reordered or inserted.
        /// </summary>
        ext_cm_AfterStartup,
        ext_cm_Startup,
        ext_cm_External,
        ext_cm_CommandLine,
        ext_cm_Solution,
        ext_cm_UISetup
    }

    [Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4")]
    [TypeLibType(16)]
    [ComVisible(false)]
    [CompilerGenerated]
    [TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_DisconnectMode")]
    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown,
        ext_dm_UserClosed,
        ext_dm_UISetupComplete,
        ext_dm_SolutionClosed
    }

    /// <summary>
    /// No InterfaceType is given, so the interface is dual: vtable calls follow declaration order,
    /// and the DispIds serve late-bound calls.
    /// </summary>
    [Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")]
    [ComImport]
    [CompilerGenerated]
    [TypeLibType(16)]
    [ComVisible(false)]
    [TypeIdentifier]
    public interface IDTExtensibility2
    {
        [DispId(1)]
        void OnConnection([MarshalAs(UnmanagedType.IDispatch)] [In] object Application, [In] ext_ConnectMode ConnectMode, [MarshalAs(UnmanagedType.IDispatch)] [In] object AddInInst, [In] ref Array custom);

        [DispId(2)]
        void OnDisconnection([In] ext_DisconnectMode RemoveMode, [In] ref Array custom);

        [DispId(3)]
        void OnAddInsUpdate([In] ref Array custom);

        [DispId(4)]
        void OnStartupComplete([In] ref Array custom);

        [DispId(5)]
        void OnBeginShutdown([In] ref Array custom);
    }
}
