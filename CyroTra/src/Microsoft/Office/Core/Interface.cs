/*
 * Declares COM interfaces for Office command bars and the VBA editor's VBE and Window objects.
 * Each [Guid] gives the interface identity and each [DispId] the automation member id that calls
 * are bound by. [TypeIdentifier] marks them as type-equivalent to other definitions with the same
 * Guid.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport()]
    [Guid("000C0302-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface _CommandBars : _IMsoDispObj, IEnumerable
    {
        /// <summary>
        /// All four arguments are optional VARIANTs, marshalled as UnmanagedType.Struct, so callers
        /// may pass any subset.
        /// </summary>
        [DispId(1610809352)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CommandBarControl FindControl(
            [Optional][In][MarshalAs(UnmanagedType.Struct)] object Type,
            [Optional][In][MarshalAs(UnmanagedType.Struct)] object Id,
            [Optional][In][MarshalAs(UnmanagedType.Struct)] object Tag,
            [Optional][In][MarshalAs(UnmanagedType.Struct)] object Visible);
    }
}

namespace Microsoft.Office.Core
{
    [ComImport()]
    [Guid("000C0308-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface CommandBarControl : _IMsoOleAccDispObj
    {
        [DispId(1610874892)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Execute();
    }
}

namespace Microsoft.Vbe.Interop
{
    [ComImport()]
    [Guid("0002E16B-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface Window
    {
        [DispId(106)]
        bool Visible
        {
            [DispId(106)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The setter shares DispId 106 with the getter and takes its value as an [In]
            // argument.
            [DispId(106)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
    }
}

namespace Microsoft.Vbe.Interop
{
    [ComImport()]
    [Guid("0002E166-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface VBE : Application
    {
        /// <summary>
        /// Only getters are declared, so both properties are read-only through this interface.
        /// </summary>
        [DispId(108)]
        Microsoft.Office.Core.CommandBars CommandBars
        {
            [DispId(108)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(204)]
        Microsoft.Vbe.Interop.Window MainWindow
        {
            [DispId(204)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
