/*
 * Models the standard Bluetooth HCI commands and the enums their parameters take. Each command
 * class is a plain data holder. It has a cmdName string, a 16-bit opCodeValue set by its
 * initializer, and settable properties whose initial values are the parameter defaults. No class
 * here validates, encodes or sends anything, so range checks and byte layout are left to whatever
 * code consumes the instances. Each enum's underlying type (byte or ushort) fixes the width of the
 * value it carries.
 */
namespace HCICmds.HCI
{
    /// <summary>
    /// The same address-type enum serves the white-list add and remove commands and the
    /// privacy-mode peer, so a new member affects all three classes that use it.
    /// </summary>
    public enum LEAddrTypes : byte
    {
        Public = 0x00,
        Random = 0x01,
    }

    /// <summary>
    /// Only these three HCI error codes are offered for refusing a remote connection-parameter
    /// request. They fill the status property of
    /// HCI_LERemoteConnectionParameterRequestNegativeReply.
    /// </summary>
    public enum RejectReasons : byte
    {
        UnsupportedRemoteFeature = 0x1A,
        UnspecifiedError = 0x1F,
        UnacceptableConnParams = 0x3B,
    }

    /// <summary>
    /// Values combine two bits: bit 0 means no transmit preference and bit 1 means no receive
    /// preference, so NoTxRxPreference is 0x01 | 0x02 = 0x03.
    /// </summary>
    public enum AllPhys : byte
    {
        UseTxRxPhy = 0x00,
        NoTxPreference = 0x01,
        NoRxPreference = 0x02,
        NoTxRxPreference = 0x03,
    }

    /// <summary>
    /// Two bytes wide, unlike the other PHY enums. Only the phyOptions property of HCI_LESetPhy
    /// uses it.
    /// </summary>
    public enum PhyOptions : ushort
    {
        NoPreference = 0x0000,
        PreferS2 = 0x0001,
        PreferS8 = 0x0002,
    }

    /// <summary>
    /// Receive has a single coded value (0x03), while TxPhy splits coded into S8 (0x03) and S2
    /// (0x04), so the two enums cannot be cast into each other member for member.
    /// </summary>
    public enum RxPhy : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCoded = 0x03,
    }

    public enum TxPhy : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCodedS8 = 0x03,
        PhyCodedS2 = 0x04,
    }

    public enum ModulationIndex : byte
    {
        Standard = 0x00,
        Stable = 0x01,
    }

    /// <summary>
    /// These carry the same numbers as DtmPacketPattern in HCICmds.HCIExt, but the two are distinct
    /// types, so a value must be cast to move between them.
    /// </summary>
    public enum DtmPktPatterns : byte
    {
        Prbs9 = 0x00,
        Bits11110000 = 0x01,
        Bits10101010 = 0x02,
        Prbs15 = 0x03,
        AllOnes = 0x04,
        AllZeros = 0x05,
        Bits00001111 = 0x06,
        Bits01010101 = 0x07,
    }

    public enum PrivacyModes : byte
    {
        NetworkPrivacy = 0x00,
        DevicePrivacy = 0x01,
    }

    /// <summary>
    /// Opcodes follow the HCI layout: the top 6 bits are the group and the low 10 bits are the
    /// command. For example, 0x0C03 &gt;&gt; 10 = 0x03, leaving command 0x003.
    /// </summary>
    public class HCI_Reset
    {
        /// <summary>
        /// cmdName and opCodeValue are public fields rather than properties, so Type.GetProperties
        /// on any command class returns only its parameters. Both fields stay writable on an
        /// instance.
        /// </summary>
        public string cmdName = "HCI_Reset";
        public ushort opCodeValue = 0x0C03;
    }

    public class HCI_ReadLocalSupportedFeatures
    {
        public string cmdName = "HCI_ReadLocalSupportedFeatures";
        public ushort opCodeValue = 0x1003;
    }

    public class HCI_ReadBdAddr
    {
        public string cmdName = "HCI_ReadBdAddr";
        public ushort opCodeValue = 0x1009;
    }

    /// <summary>
    /// 0x1405 &gt;&gt; 10 = 0x05, the status group. connHandle selects the link being queried.
    /// </summary>
    public class HCI_ReadRSSI
    {
        public string cmdName = "HCI_ReadRSSI";
        public ushort opCodeValue = 0x1405;
        public ushort connHandle { get; set; } = 0x0000;
    }

    /// <summary>
    /// LE commands sit in group 0x08: 0x2003 &gt;&gt; 10 = 8, with command 0x003.
    /// </summary>
    public class HCI_LEReadLocalSupportedFeatures
    {
        public string cmdName = "HCI_LEReadLocalSupportedFeatures";
        public ushort opCodeValue = 0x2003;
    }

    public class HCI_LEReadWhiteListSize
    {
        public string cmdName = "HCI_LEReadWhiteListSize";
        public ushort opCodeValue = 0x200F;
    }

    public class HCI_LEClearWhiteList
    {
        public string cmdName = "HCI_LEClearWhiteList";
        public ushort opCodeValue = 0x2010;
    }

    public class HCI_LEAddDeviceToWhiteList
    {
        public string cmdName = "HCI_LEAddDeviceToWhiteList";
        public ushort opCodeValue = 0x2011;
        public LEAddrTypes addrType { get; set; } = LEAddrTypes.Public;
        /// <summary>
        /// The address is kept as six colon-separated hex byte pairs in a string. No format check
        /// happens here, so a malformed value passes through unchanged to whatever parses it.
        /// </summary>
        public string devAddr { get; set; } = "00:00:00:00:00:00";
    }

    public class HCI_LERemoveDeviceFromWhiteList
    {
        public string cmdName = "HCI_LERemoveDeviceFromWhiteList";
        public ushort opCodeValue = 0x2012;
        public LEAddrTypes addrType { get; set; } = LEAddrTypes.Public;
        public string devAddr { get; set; } = "00:00:00:00:00:00";
    }

    public class HCI_LEConnectionUpdate
    {
        public string cmdName = "HCI_LEConnectionUpdate";
        public ushort opCodeValue = 0x2013;
        public ushort handle { get; set; } = 0x0000;
        /// <summary>
        /// Both interval values count 1.25 ms steps: 0x0050 = 80 gives 100 ms, and 0x00A0 = 160
        /// gives 200 ms.
        /// </summary>
        public ushort connIntervalMin { get; set; } = 0x0050;
        public ushort connIntervalMax { get; set; } = 0x00A0;
        public ushort connLatency { get; set; } = 0x0000;
        /// <summary>
        /// The supervision timeout counts 10 ms steps, so 0x03E8 = 1000 is 10 s.
        /// </summary>
        public ushort connTimeout { get; set; } = 0x03E8;
        public ushort minimumLength { get; set; } = 0x0000;
        public ushort maximumLength { get; set; } = 0x0000;
    }

    public class HCI_LEReadRemoteUsedFeatures
    {
        public string cmdName = "HCI_LEReadRemoteUsedFeatures";
        public ushort opCodeValue = 0x2016;
        public ushort connHandle { get; set; } = 0x0000;
    }

    public class HCI_LELongTermKeyRequestedReply
    {
        public string cmdName = "HCI_LELongTermKeyRequestedReply";
        public ushort opCodeValue = 0x201A;
        public ushort handle { get; set; } = 0x0000;
        /// <summary>
        /// The key string holds sixteen colon-separated byte pairs, which is 128 bits.
        /// </summary>
        public string longTermKey { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
    }

    public class HCI_LELongTermKeyRequestedNegativeReply
    {
        public string cmdName = "HCI_LELongTermKeyRequestedNegativeReply";
        public ushort opCodeValue = 0x201B;
        public ushort handle { get; set; } = 0x0000;
    }

    public class HCI_LEReceiverTest
    {
        public string cmdName = "HCI_LEReceiverTest";
        public ushort opCodeValue = 0x201D;
        /// <summary>
        /// This is a channel index, not a frequency; frequency = 2402 + 2 × N MHz, so 0 is 2402 MHz
        /// and 39 is 2480 MHz.
        /// </summary>
        public byte rxChannel { get; set; } = 0x00;
    }

    public class HCI_LETransmitterTest
    {
        public string cmdName = "HCI_LETransmitterTest";
        public ushort opCodeValue = 0x201E;
        public byte txChannel { get; set; } = 0x00;
        /// <summary>
        /// 0x25 = 37 payload bytes per test packet. testData is a hex string here, whereas
        /// HCI_LEEnhancedTransmitterTest takes a DtmPktPatterns value instead.
        /// </summary>
        public byte testDataLength { get; set; } = 0x25;
        public string testData { get; set; } = "00";
    }

    public class HCI_LETestEnd
    {
        public string cmdName = "HCI_LETestEnd";
        public ushort opCodeValue = 0x201F;
    }

    /// <summary>
    /// This class repeats the parameter set and defaults of HCI_LEConnectionUpdate. The two are
    /// separate classes, so a changed default must be made in both.
    /// </summary>
    public class HCI_LERemoteConnectionParameterRequestReply
    {
        public string cmdName = "HCI_LERemoteConnectionParameterRequestReply";
        public ushort opCodeValue = 0x2020;
        public ushort handle { get; set; } = 0x0000;
        public ushort connIntervalMin { get; set; } = 0x0050;
        public ushort connIntervalMax { get; set; } = 0x00A0;
        public ushort connLatency { get; set; } = 0x0000;
        public ushort connTimeout { get; set; } = 0x03E8;
        public ushort minimumLength { get; set; } = 0x0000;
        public ushort maximumLength { get; set; } = 0x0000;
    }

    public class HCI_LERemoteConnectionParameterRequestNegativeReply
    {
        public string cmdName = "HCI_LERemoteConnectionParameterRequestNegativeReply";
        public ushort opCodeValue = 0x2021;
        public ushort handle { get; set; } = 0x0000;
        /// <summary>
        /// The default is 0x3B, the unacceptable-connection-parameters code.
        /// </summary>
        public RejectReasons status { get; set; } = RejectReasons.UnacceptableConnParams;
    }

    public class HCI_LESetDataLength
    {
        public string cmdName = "HCI_LESetDataLength";
        public ushort opCodeValue = 0x2022;
        public ushort handle { get; set; } = 0x0000;
        /// <summary>
        /// 251 bytes is the largest LE data payload. The time default is 251 payload bytes plus 14
        /// bytes of framing, at 8 µs per byte on the 1M PHY: (251 + 14) × 8 = 2120 µs.
        /// </summary>
        public ushort txOctets { get; set; } = 251;
        public ushort txTime { get; set; } = 2120;
    }

    public class HCI_LESetResolvablePrivateAddressTimeout
    {
        public string cmdName = "HCI_LESetResolvablePrivateAddressTimeout";
        public ushort opCodeValue = 0x202E;
        /// <summary>
        /// The value is in seconds: 0x0384 = 900, so the resolvable private address changes every
        /// 15 minutes.
        /// </summary>
        public ushort rpaTimeout { get; set; } = 0x0384;
    }

    public class HCI_LEReadMaxDataLength
    {
        public string cmdName = "HCI_LEReadMaxDataLength";
        public ushort opCodeValue = 0x202F;
    }

    public class HCI_LEReadPhy
    {
        public string cmdName = "HCI_LEReadPhy";
        public ushort opCodeValue = 0x2030;
        public ushort handle { get; set; } = 0x0000;
    }

    public class HCI_LESetDefaultPhy
    {
        public string cmdName = "HCI_LESetDefaultPhy";
        public ushort opCodeValue = 0x2031;
        public AllPhys allPhys { get; set; } = AllPhys.UseTxRxPhy;
        /// <summary>
        /// EnableDisable is declared in the parent HCICmds namespace. It resolves here without a
        /// using directive because HCICmds.HCI is nested inside that namespace. The defaults allow
        /// 1M and 2M but not coded, in both directions.
        /// </summary>
        public EnableDisable txPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable txPhy2M { get; set; } = EnableDisable.Enable;
        public EnableDisable txPhyCoded { get; set; } = EnableDisable.Disable;
        public EnableDisable rxPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable rxPhy2M { get; set; } = EnableDisable.Enable;
        public EnableDisable rxPhyCoded { get; set; } = EnableDisable.Disable;
    }

    public class HCI_LESetPhy
    {
        public string cmdName = "HCI_LESetPhy";
        public ushort opCodeValue = 0x2032;
        public ushort handle { get; set; } = 0x0000;
        public AllPhys allPhys { get; set; } = AllPhys.UseTxRxPhy;
        public EnableDisable txPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable txPhy2M { get; set; } = EnableDisable.Enable;
        public EnableDisable txPhyCoded { get; set; } = EnableDisable.Disable;
        public EnableDisable rxPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable rxPhy2M { get; set; } = EnableDisable.Enable;
        public EnableDisable rxPhyCoded { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// PreferS2 (0x0001) and PreferS8 (0x0002) choose a coding for coded transmission;
        /// NoPreference leaves the choice to the controller.
        /// </summary>
        public PhyOptions phyOptions { get; set; } = PhyOptions.NoPreference;
    }

    public class HCI_LEEnhancedReceiverTest
    {
        public string cmdName = "HCI_LEEnhancedReceiverTest";
        public ushort opCodeValue = 0x2033;
        public byte rxChannel { get; set; } = 0x00;
        public RxPhy phy { get; set; } = RxPhy.Phy1M;
        public ModulationIndex dtmModIndex { get; set; } = ModulationIndex.Standard;
    }

    public class HCI_LEEnhancedTransmitterTest
    {
        public string cmdName = "HCI_LEEnhancedTransmitterTest";
        public ushort opCodeValue = 0x2034;
        public byte txChannel { get; set; } = 0x00;
        public byte testDataLength { get; set; } = 0x25;
        public DtmPktPatterns dtmPktPattern { get; set; } = DtmPktPatterns.Prbs9;
        public TxPhy txPhy { get; set; } = TxPhy.Phy1M;
    }

    public class HCI_LEReadTxPower
    {
        public string cmdName = "HCI_LEReadTxPower";
        public ushort opCodeValue = 0x204B;
    }

    public class HCI_LEReadRfPathCompCmd
    {
        public string cmdName = "HCI_LEReadRfPathCompCmd";
        public ushort opCodeValue = 0x204C;
    }

    /// <summary>
    /// Compensations are signed, in units of 0.1 dB.
    /// </summary>
    public class HCI_LEWriteRfPathCompCmd
    {
        public string cmdName = "HCI_LEWriteRfPathCompCmd";
        public ushort opCodeValue = 0x204D;
        /// <summary>
        /// Both values are signed 16-bit, so -125 means -12.5 dB, and the range runs from -3276.8
        /// dB to 3276.7 dB.
        /// </summary>
        public short rfTxPathComp { get; set; } = 0x0000;
        public short rfRxPathComp { get; set; } = 0x0000;
    }

    public class HCI_LESetPrivacyMode
    {
        public string cmdName = "HCI_LESetPrivacyMode";
        public ushort opCodeValue = 0x204E;
        public LEAddrTypes peerAddrType { get; set; } = LEAddrTypes.Public;
        public string address { get; set; } = "00:00:00:00:00:00";
        public PrivacyModes privacyMode { get; set; } = PrivacyModes.DevicePrivacy;
    }
}
