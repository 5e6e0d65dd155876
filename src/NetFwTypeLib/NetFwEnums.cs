namespace NetFwTypeLib
{
    /// <summary>
    /// IP protocol numbers as the system type library defines them.
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
    }

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1,
    }
}
