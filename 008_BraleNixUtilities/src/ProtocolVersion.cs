namespace BraleNix.Utilities
{
    /// <summary>
    /// Panel protocol (database) versions: the value is the protocol number, so plain comparison
    /// orders them. The v*/P* names are the same versions under their short names.
    /// </summary>
    public enum ProtocolVersion
    {
        Unknown = 0,
        PROTOCOL_1000 = 1000,
        PROTOCOL_2000 = 2000,
        v2_00 = 2000,
        PROTOCOL_3000 = 3000,
        v3_00 = 3000,
        PROTOCOL_4001 = 4001,
        PROTOCOL_4002 = 4002,
        P4002 = 4002,
        PROTOCOL_4004 = 4004,
        v4_04 = 4004,
        PROTOCOL_4005 = 4005
    }
}
