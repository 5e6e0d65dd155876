/*
 * Declares the Windows Firewall policy COM interface so its object can be called through
 * IDispatch. Only two members are declared, the current profile types and the rule collection, and
 * each call is dispatched by the DispId it carries.
 */
namespace NetFwTypeLib
{
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// Calls are matched to the COM object by dispatch ID, so DispId 1 here and DispId 7 below
        /// must keep the COM type's IDs; the managed property names do not select the member.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        int CurrentProfileTypes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(1)]
            get;
        }

        [System.Runtime.InteropServices.DispId(7)]
        INetFwRules Rules
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
