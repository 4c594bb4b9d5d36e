namespace HCICmds
{
    /// <summary>
    /// A one-byte on/off parameter, as the device's commands take it.
    /// </summary>
    public enum EnableDisable : byte
    {
        Disable = 0x00,
        Enable = 0x01,
    }

    /// <summary>
    /// The first byte of every HCI UART packet. Vendor (extended) commands travel in the same
    /// command packet as the standard ones.
    /// </summary>
    public enum PacketType : byte
    {
        Command = 0x01,
        ExtCommand = 0x01,
        AsyncData = 0x02,
        SyncData = 0x03,
        Event = 0x04,
    }
}
