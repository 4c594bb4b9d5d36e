/*
 * Models GATT command requests as plain data classes, one per command, where each command class
 * has a public cmdName and opCodeValue field plus auto-properties whose initializers give a ready
 * default, so a fresh instance is already a complete request. Byte payloads and UUIDs are held as
 * strings of colon-separated hex bytes, while GATT_ReadMultiCharValues takes a semicolon list of
 * handles instead. WriteElement is the one nested type, held five at a time by
 * GATT_ReliableWrites. No class has methods or shared state; each instance keeps its own values.
 */
using System.ComponentModel;

namespace HCICmds.GATT
{
    /// <summary>
    /// Backed by ushort so each member casts directly to a 16-bit value; 0x2800 and 0x2801 are the
    /// Bluetooth GATT primary and secondary service declaration types, and GATT_AddService picks
    /// one of them as its uuid.
    /// </summary>
    public enum GattServiceUUID : ushort
    {
        PrimaryService = 0x2800,
        SecondaryService = 0x2801,
    }

    /// <summary>
    /// One prepared write of GATT_ReliableWrites.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WriteElement
    {
        /// <summary>
        /// ExpandableObjectConverter lets a PropertyGrid open each element as a nested node, so the
        /// entries of GATT_ReliableWrites.writeElement can be edited in place. valueLen is a byte,
        /// 0 to 255, and nothing in this class derives it from value, so changing one leaves the
        /// other as it was.
        /// </summary>
        public byte valueLen { get; set; } = 0x00;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
        /// <summary>
        /// Same colon-separated hex form as the other value strings; the default "00:00" spells two
        /// zero bytes.
        /// </summary>
        public string value { get; set; } = "00:00";
    }

    /// <summary>
    /// cmdName and opCodeValue are public fields rather than properties, so TypeDescriptor-based
    /// views such as a PropertyGrid list only the properties; every command class in this file
    /// follows that split.
    /// </summary>
    public class GATT_ExchangeMTU
    {
        public string cmdName = "GATT_ExchangeMTU";
        public ushort opCodeValue = 0xFD82;
        /// <summary>
        /// Each GATT class that has a connHandle starts it at 0xFFFE, so an instance left unedited
        /// carries that same value; GATT_AddService, GATT_DelService and GATT_AddAttribute have no
        /// connHandle.
        /// </summary>
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort clientRxMTU { get; set; } = 23;
    }

    public class GATT_DiscAllPrimaryServices
    {
        public string cmdName = "GATT_DiscAllPrimaryServices";
        public ushort opCodeValue = 0xFD90;
        public ushort connHandle { get; set; } = 0xFFFE;
    }

    public class GATT_DiscPrimaryServiceByUUID
    {
        public string cmdName = "GATT_DiscPrimaryServiceByUUID";
        public ushort opCodeValue = 0xFD86;
        public ushort connHandle { get; set; } = 0xFFFE;
        public string value { get; set; } = "00:18";
    }

    public class GATT_FindIncludedServices
    {
        public string cmdName = "GATT_FindIncludedServices";
        public ushort opCodeValue = 0xFDB0;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// The default range 0x0001 to 0xFFFF covers every nonzero ushort handle; the discovery and
        /// read-by-UUID classes below reuse the same pair with the same defaults.
        /// </summary>
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
    }

    public class GATT_DiscAllChars
    {
        public string cmdName = "GATT_DiscAllChars";
        public ushort opCodeValue = 0xFDB2;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
    }

    public class GATT_DiscCharsByUUID
    {
        public string cmdName = "GATT_DiscCharsByUUID";
        public ushort opCodeValue = 0xFD88;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
        /// <summary>
        /// The UUID is held in the same colon-separated hex string form as the value payloads, not
        /// as a number.
        /// </summary>
        public string type { get; set; } = "00:2A";
    }

    public class GATT_DiscAllCharDescs
    {
        public string cmdName = "GATT_DiscAllCharDescs";
        public ushort opCodeValue = 0xFD84;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
    }

    public class GATT_ReadCharValue
    {
        public string cmdName = "GATT_ReadCharValue";
        public ushort opCodeValue = 0xFD8A;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
    }

    public class GATT_ReadUsingCharUUID
    {
        public string cmdName = "GATT_ReadUsingCharUUID";
        public ushort opCodeValue = 0xFDB4;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
        public string type { get; set; } = "00:2A";
    }

    public class GATT_ReadLongCharValue
    {
        public string cmdName = "GATT_ReadLongCharValue";
        public ushort opCodeValue = 0xFD8C;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
    }

    public class GATT_ReadMultiCharValues
    {
        public string cmdName = "GATT_ReadMultiCharValues";
        public ushort opCodeValue = 0xFD8E;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// Unlike the colon-separated byte strings elsewhere, this is a semicolon-separated list of
        /// 0x-prefixed handles; the default "0x0001;0x0002" names two handles.
        /// </summary>
        public string handles { get; set; } = "0x0001;0x0002";
    }

    public class GATT_WriteNoRsp
    {
        public string cmdName = "GATT_WriteNoRsp";
        public ushort opCodeValue = 0xFDB6;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_SignedWriteNoRsp
    {
        public string cmdName = "GATT_SignedWriteNoRsp";
        public ushort opCodeValue = 0xFDB8;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_WriteCharValue
    {
        public string cmdName = "GATT_WriteCharValue";
        public ushort opCodeValue = 0xFD92;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_WriteLongCharValue
    {
        public string cmdName = "GATT_WriteLongCharValue";
        public ushort opCodeValue = 0xFD96;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
        public string value { get; set; } = "00:00";
    }

    public class GATT_ReliableWrites
    {
        public string cmdName = "GATT_ReliableWrites";
        public ushort opCodeValue = 0xFDBA;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// numRequests is its own byte, not derived from writeElement: by default it reads 1 while
        /// the array holds 5 elements, and nothing in this class compares the two.
        /// </summary>
        public byte numRequests { get; set; } = 0x01;
        /// <summary>
        /// Each new instance builds its own array and five separate WriteElement objects, so edits
        /// to one instance's elements never reach another's; the public setter can still replace
        /// the array with one of any length.
        /// </summary>
        public WriteElement[] writeElement { get; set; } = new WriteElement[]
        {
            new WriteElement(), new WriteElement(), new WriteElement(), new WriteElement(), new WriteElement()
        };
    }

    public class GATT_ReadCharDesc
    {
        public string cmdName = "GATT_ReadCharDesc";
        public ushort opCodeValue = 0xFDBC;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
    }

    public class GATT_ReadLongCharDesc
    {
        public string cmdName = "GATT_ReadLongCharDesc";
        public ushort opCodeValue = 0xFDBE;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
    }

    public class GATT_WriteCharDesc
    {
        public string cmdName = "GATT_WriteCharDesc";
        public ushort opCodeValue = 0xFDC0;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_WriteLongCharDesc
    {
        public string cmdName = "GATT_WriteLongCharDesc";
        public ushort opCodeValue = 0xFDC2;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
        public string value { get; set; } = "00:00";
    }

    public class GATT_Notification
    {
        public string cmdName = "GATT_Notification";
        public ushort opCodeValue = 0xFD9B;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// authenticated is an EnableDisable toggle defaulting to Disable; GATT_Indication has the
        /// same property with the same default.
        /// </summary>
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_Indication
    {
        public string cmdName = "GATT_Indication";
        public ushort opCodeValue = 0xFD9D;
        public ushort connHandle { get; set; } = 0xFFFE;
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class GATT_AddService
    {
        public string cmdName = "GATT_AddService";
        public ushort opCodeValue = 0xFDFC;
        /// <summary>
        /// Typed as GattServiceUUID so an editor offers only the two declared service types, though
        /// a cast can still store any other ushort.
        /// </summary>
        public GattServiceUUID uuid { get; set; } = GattServiceUUID.PrimaryService;
        public ushort numAttrs { get; set; } = 0x0002;
        public byte encKeySize { get; set; } = 16;
    }

    public class GATT_DelService
    {
        public string cmdName = "GATT_DelService";
        public ushort opCodeValue = 0xFDFD;
        public ushort handle { get; set; } = 0x0001;
    }

    public class GATT_AddAttribute
    {
        public string cmdName = "GATT_AddAttribute";
        public ushort opCodeValue = 0xFDFE;
        /// <summary>
        /// Here the attribute type is a colon-separated hex string, unlike GATT_AddService, which
        /// uses the GattServiceUUID enum.
        /// </summary>
        public string uuid { get; set; } = "00:00";
        /// <summary>
        /// Eight independent toggles follow; by default only read is enabled, and nothing here
        /// rules out any mix of them.
        /// </summary>
        public EnableDisable read { get; set; } = EnableDisable.Enable;
        public EnableDisable write { get; set; } = EnableDisable.Disable;
        public EnableDisable authenRead { get; set; } = EnableDisable.Disable;
        public EnableDisable authenWrite { get; set; } = EnableDisable.Disable;
        public EnableDisable authorRead { get; set; } = EnableDisable.Disable;
        public EnableDisable authorWrite { get; set; } = EnableDisable.Disable;
        public EnableDisable encryptRead { get; set; } = EnableDisable.Disable;
        public EnableDisable encryptWrite { get; set; } = EnableDisable.Disable;
    }
}
