using System;

namespace BTool
{
    /// <summary>
    /// One open link: its connection handle and the peer's address type and address.
    /// </summary>
    [Serializable]
    public class ConnectInfo
    {
        public ushort handle;
        public byte addrType;
        public string bDA = string.Empty;
    }
}
