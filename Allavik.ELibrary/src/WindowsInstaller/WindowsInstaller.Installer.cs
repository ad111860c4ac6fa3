/*
 * COM interop declarations for two Windows Installer automation interfaces. Both are bound by GUID
 * and called late through IDispatch, and TypeIdentifier marks them as embedded types matched to
 * the real ones by that GUID. Installer gives a product-and-attribute lookup and a Products list,
 * and StringList lets that list be walked with foreach.
 */
namespace WindowsInstaller {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System;
    
    
    [ComImportAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("000C1090-0000-0000-C000-000000000046")]
    [TypeIdentifierAttribute()]
    public interface Installer {
        
        /// <summary>
        /// Both keys and the result cross as BSTRs, and IndexerName publishes this indexer as
        /// ProductInfo instead of the default Item.
        /// </summary>
        [IndexerNameAttribute("ProductInfo")]
        string this[[InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string Product, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string Attribute] {
            [MethodImplAttribute(MethodImplOptions.PreserveSig)]
            [DispIdAttribute(18)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
        }
        
        WindowsInstaller.StringList Products {
            [MethodImplAttribute(MethodImplOptions.PreserveSig)]
            [DispIdAttribute(35)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    }
    
    [ComImportAttribute()]
    [System.Reflection.DefaultMemberAttribute("Item")]
    [GuidAttribute("000C1095-0000-0000-C000-000000000046")]
    [TypeIdentifierAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StringList : System.Collections.IEnumerable {
        
        /// <summary>
        /// Dispatch id -4 is the standard COM enumerator member, and the custom marshaler turns its
        /// IEnumVARIANT into the IEnumerator that foreach uses.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        [DispIdAttribute(-4)]
        [return: MarshalAsAttribute(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }
}
