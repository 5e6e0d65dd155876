/*
 * Gives managed code typed access to a Windows Firewall rule COM object. Reading or writing any
 * property here makes the runtime call IDispatch::Invoke on the object, using that property's
 * dispatch id as a property get or put. Strings cross the boundary as BSTRs, and ints and enums
 * cross as 32-bit integers. TypeIdentifier marks the interface for type equivalence, so the
 * runtime matches it to the system type library's interface by its GUID rather than by assembly.
 * INetFwRules.Add and the collection's items take objects of this type.
 */
namespace NetFwTypeLib
{
    /// <summary>
    /// COM firewall rule interface; like INetFwPolicy2, calls bind through IDispatch by the system
    /// type library's DispId values.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface INetFwRule
    {
        /// <summary>
        /// The rule name, which RemoveFirewallRule later looks rules up by.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string Name
        {
            // InternalCall with the Runtime code type means this getter has no IL body: the
            // runtime's COM interop supplies it and routes the call through IDispatch with
            // dispatch id 1.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The accessor repeats the property's dispatch id so that the put goes to the same id
            // as the get; the value is marshaled as a BSTR for the call.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(1)]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Full path of the program the rule admits.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        string ApplicationName
        {
            // The BSTR returned by the COM object for id 3 is converted by the marshaler into a
            // managed string.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The path is sent as a property put with id 3; this interface does not check or
            // change the text.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(3)]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// An NET_FW_IP_PROTOCOL_ value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        int Protocol
        {
            // Protocol needs no MarshalAs because an int travels as a plain 32-bit integer, so the
            // value read back is the raw number, such as 6 for TCP.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(5)]
            get;
            // The property is typed int, not NET_FW_IP_PROTOCOL_, so callers cast:
            // (int)NET_FW_IP_PROTOCOL_UDP sends 17, and the compiler checks no range.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(5)]
            set;
        }

        /// <summary>
        /// A port or a range such as "50000-50019".
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        string LocalPorts
        {
            // Ports read back as one string, so a range comes back as text such as "50000-50019",
            // not as numbers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The port text goes out as a BSTR under id 6, and this interface does no parsing of
            // it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(6)]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Whether the rule applies to inbound or outbound traffic.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        NET_FW_RULE_DIRECTION_ Direction
        {
            // An enum with an int underlying type marshals as a 32-bit integer, so a number with
            // no named member still reads back, cast to NET_FW_RULE_DIRECTION_.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(11)]
            get;
            // NET_FW_RULE_DIR_IN (1) is the only named member, so writing any other direction
            // needs a cast number.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(11)]
            set;
        }

        /// <summary>
        /// Whether the rule is in force.
        /// </summary>
        [System.Runtime.InteropServices.DispId(14)]
        bool Enabled
        {
            // Through IDispatch a bool travels as a VARIANT_BOOL, where true is -1 and false is 0,
            // and the marshaler converts it both ways.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(14)]
            get;
            // A put with id 14 sets whether the rule is in force without removing it from the
            // collection.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(14)]
            set;
        }

        /// <summary>
        /// The group the rule is listed under.
        /// </summary>
        [System.Runtime.InteropServices.DispId(15)]
        string Grouping
        {
            // Grouping reads back as a BSTR, like the other string properties.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(15)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The group text is sent as given under id 15; this interface holds no list of groups
            // to check it against.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(15)]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Bitmask of the firewall profiles the rule applies to.
        /// </summary>
        [System.Runtime.InteropServices.DispId(16)]
        int Profiles
        {
            // Profiles is a plain int in which each bit stands for one profile, so several
            // profiles combine by OR-ing their bits.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(16)]
            get;
            // The put replaces the whole mask under id 16, so adding one profile means reading the
            // mask, OR-ing in the bit and writing the result back.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(16)]
            set;
        }

        /// <summary>
        /// Whether matching traffic is allowed or blocked.
        /// </summary>
        [System.Runtime.InteropServices.DispId(18)]
        NET_FW_ACTION_ Action
        {
            // Action marshals as a 32-bit integer under id 18, the same way as Direction.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(18)]
            get;
            // NET_FW_ACTION_ALLOW (1) is the only named member, so setting it sends 1 with
            // dispatch id 18.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [System.Runtime.InteropServices.DispId(18)]
            set;
        }
    }
}
