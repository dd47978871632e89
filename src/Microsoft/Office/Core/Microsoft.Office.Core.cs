/*
 * Embedded Office ribbon and command-bar types. Office asks the add-in for ribbon XML through
 * IRibbonExtensibility and hands it an IRibbonUI, whose Invalidate makes Office re-query the
 * ribbon's callbacks. Office passes an IRibbonControl to those callbacks to identify the control.
 * CommandBars runs built-in commands by their idMso.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComVisible(false)]
    [CompilerGenerated]
    [ComImport]
    [TypeIdentifier]
    [Guid("000C0395-0000-0000-C000-000000000046")]
    public interface IRibbonControl
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Id { get; }
    }

    [TypeLibType(16)]
    [Guid("000C0396-0000-0000-C000-000000000046")]
    [ComVisible(false)]
    [CompilerGenerated]
    [ComImport]
    [TypeIdentifier]
    public interface IRibbonExtensibility
    {
        /// <summary>
        /// RibbonID names the kind of window Office is building UI for; the returned string is the
        /// ribbon XML for it, passed as a BSTR both ways.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCustomUI([In] [MarshalAs(UnmanagedType.BStr)] string RibbonID);
    }

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComVisible(false)]
    [CompilerGenerated]
    [ComImport]
    [TypeIdentifier]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    public interface IRibbonUI
    {
        [DispId(1)]
        void Invalidate();
    }

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComVisible(false)]
    [CompilerGenerated]
    [ComImport]
    [TypeIdentifier]
    [Guid("000C0302-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CommandBars
    {
        /// <summary>
        /// This IDispatch-only interface binds calls by this DispId, so the number must stay equal
        /// to Office's own; idMso is the ID of a built-in control.
        /// </summary>
        [DispId(1610809373)]
        void ExecuteMso([In] [MarshalAs(UnmanagedType.BStr)] string idMso);
    }
}
