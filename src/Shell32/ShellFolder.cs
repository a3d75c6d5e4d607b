using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Reflection;
//BBCBDE60-C3FF-11CE-8350-444553540000
namespace Shell32 {
    /// <summary>
    /// The Guid must match the Shell32 Folder interface, because TypeIdentifier makes this local
    /// type stand in for it. Only some of its members are declared, so calls go through IDispatch
    /// by DispId rather than by vtable slot.
    /// </summary>
    [ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Title")]
    [TypeIdentifier]
    public interface Folder {
        /// <summary>
        /// DispId 0 is the default member, which is why DefaultMember names Title.
        /// </summary>
        [DispId(0)]
        string Title {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The dispatch IDs must match the shell's own type library exactly, or calls through
        /// IDispatch reach the wrong member.
        /// </summary>
        [DispId(1610743813)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        FolderItem ParseName([In][MarshalAs(UnmanagedType.BStr)] string bName);

        /// <summary>
        /// GetDetailsOf takes a FolderItem passed as a VARIANT together with a column index, and
        /// returns that column's text.
        /// </summary>
        [DispId(1610743817)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string GetDetailsOf([In][MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
    }
    /// <summary>
    /// TypeIdentifier lets this local copy be treated as the same type as the embedded shell
    /// interface. As with Folder, only Name is declared, so it is called through IDispatch.
    /// </summary>
    [ComImport]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Name")]
    [TypeIdentifier]
    public interface FolderItem {
        /// <summary>
        /// Name is both the default member and DispId 0, and it can be read and written.
        /// </summary>
        [DispId(0)]
        string Name {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

    }
}
