/*
 * Declares COM interop interfaces for ADO connection and error objects, each identified by its
 * interface GUID. Through them managed code can set a connection string, open and close a
 * connection, and read an error's description. The members are reached by dispatch ids.
 * _Connection extends Connection15, which extends the empty _ADO base. [TypeIdentifier] lets these
 * local declarations stand for the same COM types wherever they are matched by GUID.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    /// <summary>
    /// ConnectionString is the default member with dispatch id 0, so a default-property access on
    /// the COM object maps to it. It is passed as a BSTR in both directions.
    /// </summary>
    [ComImport]
    [DefaultMember("ConnectionString")]
    [TypeIdentifier]
    [Guid("00000515-0000-0010-8000-00AA006D2EA4")]
    public interface Connection15 : _ADO
    {
        [DispId(0)]
        string ConnectionString
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
    
    /// <summary>
    /// Read-only view of an ADO error. Only Description is declared, with dispatch id 0 and
    /// returned as a BSTR.
    /// </summary>
    [ComImport]
    [Guid("00000500-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Description")]
    [TypeIdentifier]
    public interface Error
    {
        [DispId(0)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [ComImport]
    [Guid("00000550-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("ConnectionString")]
    [TypeIdentifier]
    public interface _Connection : Connection15
    {
        /// <summary>
        /// Redeclared with new so that this interface lists the property among its own members. The
        /// shared dispatch id 0 keeps it the same COM property as in Connection15.
        /// </summary>
        [DispId(0)]
        new string ConnectionString
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Close();

        /// <summary>
        /// Every argument is optional. Connection string, user and password default to empty
        /// strings and Options defaults to -1, so callers may pass only what they need.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void Open([In] [MarshalAs(UnmanagedType.BStr)] [Optional] [DefaultParameterValue("")] string ConnectionString, [In] [MarshalAs(UnmanagedType.BStr)] [Optional] [DefaultParameterValue("")] string UserID, [In] [MarshalAs(UnmanagedType.BStr)] [Optional] [DefaultParameterValue("")] string Password, [In] [Optional] [DefaultParameterValue(-1)] int Options);
    }

    /// <summary>
    /// Empty base interface: it declares no members, so only its GUID takes part in the interface
    /// chain.
    /// </summary>
    [ComImport]
    [Guid("00000534-0000-0010-8000-00AA006D2EA4")]
    [TypeIdentifier]
    public interface _ADO
    {
    }

    /// <summary>
    /// The Connection coclass interface (IID of _Connection); instances come from the ADODB.Connection CLSID.
    /// </summary>
    [ComImport]
    [Guid("00000550-0000-0010-8000-00AA006D2EA4")]
    public interface Connection : _Connection
    {
    }
}
