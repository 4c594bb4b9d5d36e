/*
 * Models the vendor-specific HCI commands and their parameter enums, in the same shape as the
 * standard set. Each class holds a cmdName, a 16-bit opCodeValue and settable parameter properties
 * whose initial values are the defaults. Every opcode here lies in group 0x3F, the HCI vendor
 * group: 0xFC00 >> 10 = 0x3F, and the low 10 bits (0x000 to 0x02B) give the command number.
 * Nothing in the file encodes, validates or sends these objects.
 */
namespace HCICmds.HCIExt
{
    public enum RxGain : byte
    {
        Standard = 0x00,
        High = 0x01,
    }

    /// <summary>
    /// Values are table steps, not dBm: cast to byte they run from 0x00 to 0x0C, so ZerodBm is 7.
    /// HCIExt_SetTxPowerDbmCmd and HCIExt_SetMaxDtmTxPowerDbmCmd take a signed dBm value instead.
    /// </summary>
    public enum TxPower : byte
    {
        Minus21dBm = 0x00,
        Minus18dBm = 0x01,
        Minus15dBm = 0x02,
        Minus12dBm = 0x03,
        Minus9dBm = 0x04,
        Minus6dBm = 0x05,
        Minus3dBm = 0x06,
        ZerodBm = 0x07,
        Plus1dBm = 0x08,
        Plus2dBm = 0x09,
        Plus3dBm = 0x0A,
        Plus4dBm = 0x0B,
        Plus5dBm = 0x0C,
    }

    public enum NvUsage : byte
    {
        NotInUse = 0x00,
        InUse = 0x01,
    }

    public enum CwMode : byte
    {
        Modulated = 0x00,
        Unmodulated = 0x01,
    }

    public enum FreqTune : byte
    {
        Down = 0x00,
        Up = 0x01,
    }

    /// <summary>
    /// None is 0xFF rather than the next index, which leaves 0x00 to 0x02 for the three ports. None
    /// is also the default port in HCIExt_MapPmIoPortCmd.
    /// </summary>
    public enum PmIoPort : byte
    {
        P0 = 0x00,
        P1 = 0x01,
        P2 = 0x02,
        None = 0xFF,
    }

    public enum PerTestCommand : byte
    {
        Reset = 0x00,
        Read = 0x01,
    }

    public enum BuildRevisionMode : byte
    {
        SetUserRevision = 0x00,
        ReadBuildRevision = 0x01,
    }

    public enum ResetType : byte
    {
        Hard = 0x00,
        Soft = 0x01,
    }

    /// <summary>
    /// The values match TxPhy in HCICmds.HCI, with separate S8 (0x03) and S2 (0x04) codings, but
    /// this is a distinct type. The receive test below uses it too, so a coded receiver must name a
    /// coding.
    /// </summary>
    public enum RfPhy : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCodedS8 = 0x03,
        PhyCodedS2 = 0x04,
    }

    /// <summary>
    /// These are numerically identical to DtmPktPatterns in HCICmds.HCI; only the member casing
    /// differs, and a cast is needed to convert between them.
    /// </summary>
    public enum DtmPacketPattern : byte
    {
        PRBS9 = 0x00,
        Bits11110000 = 0x01,
        Bits10101010 = 0x02,
        PRBS15 = 0x03,
        AllOnes = 0x04,
        AllZeros = 0x05,
        Bits00001111 = 0x06,
        Bits01010101 = 0x07,
    }

    /// <summary>
    /// 0xFC00 is command 0x000 of the vendor group.
    /// </summary>
    public class HCIExt_SetRxGainCmd
    {
        public string cmdName = "HCIExt_SetRxGainCmd";
        public ushort opCodeValue = 0xFC00;
        public RxGain rxGain { get; set; } = RxGain.Standard;
    }

    public class HCIExt_SetTxPowerCmd
    {
        public string cmdName = "HCIExt_SetTxPowerCmd";
        public ushort opCodeValue = 0xFC01;
        /// <summary>
        /// The default ZerodBm is table index 0x07, not the byte 0x00.
        /// </summary>
        public TxPower txPower { get; set; } = TxPower.ZerodBm;
    }

    public class HCIExt_OnePktPerEvtCmd
    {
        public string cmdName = "HCIExt_OnePktPerEvtCmd";
        public ushort opCodeValue = 0xFC02;
        public EnableDisable control { get; set; } = EnableDisable.Disable;
    }

    public class HCIExt_ClkDivideOnHaltCmd
    {
        public string cmdName = "HCIExt_ClkDivideOnHaltCmd";
        public ushort opCodeValue = 0xFC03;
        public EnableDisable control { get; set; } = EnableDisable.Disable;
    }

    public class HCIExt_DeclareNvUsageCmd
    {
        public string cmdName = "HCIExt_DeclareNvUsageCmd";
        public ushort opCodeValue = 0xFC04;
        /// <summary>
        /// The default is InUse (0x01), not the zero member.
        /// </summary>
        public NvUsage mode { get; set; } = NvUsage.InUse;
    }

    public class HCIExt_DecryptCmd
    {
        public string cmdName = "HCIExt_DecryptCmd";
        public ushort opCodeValue = 0xFC05;
        /// <summary>
        /// Each string holds 16 colon-separated byte pairs, one 128-bit block. No length check is
        /// made here.
        /// </summary>
        public string key { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string data { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
    }

    public class HCIExt_SetLocalSupportedFeaturesCmd
    {
        public string cmdName = "HCIExt_SetLocalSupportedFeaturesCmd";
        public ushort opCodeValue = 0xFC06;
        /// <summary>
        /// This is a 64-bit feature mask, and the default sets only bit 0.
        /// </summary>
        public ulong localFeatures { get; set; } = 0x0000000000000001;
    }

    public class HCIExt_SetFastTxRespTimeCmd
    {
        public string cmdName = "HCIExt_SetFastTxRespTimeCmd";
        public ushort opCodeValue = 0xFC07;
        public EnableDisable control { get; set; } = EnableDisable.Enable;
    }

    public class HCIExt_ModemTestTxCmd
    {
        public string cmdName = "HCIExt_ModemTestTxCmd";
        public ushort opCodeValue = 0xFC08;
        public CwMode cwMode { get; set; } = CwMode.Modulated;
        public byte txRfChannel { get; set; } = 0;
    }

    /// <summary>
    /// This command takes no parameters, unlike HCIExt_EnhancedModemHopTestTxCmd, which adds
    /// payload length, packet pattern and PHY.
    /// </summary>
    public class HCIExt_ModemHopTestTxCmd
    {
        public string cmdName = "HCIExt_ModemHopTestTxCmd";
        public ushort opCodeValue = 0xFC09;
    }

    public class HCIExt_ModemTestRxCmd
    {
        public string cmdName = "HCIExt_ModemTestRxCmd";
        public ushort opCodeValue = 0xFC0A;
        public byte rxRfChannel { get; set; } = 0;
    }

    public class HCIExt_EndModemTestCmd
    {
        public string cmdName = "HCIExt_EndModemTestCmd";
        public ushort opCodeValue = 0xFC0B;
    }

    public class HCIExt_SetBDADDRCmd
    {
        public string cmdName = "HCIExt_SetBDADDRCmd";
        public ushort opCodeValue = 0xFC0C;
        /// <summary>
        /// The address is six colon-separated hex byte pairs, in the same string form as the
        /// standard commands' addresses.
        /// </summary>
        public string bleDevAddr { get; set; } = "00:00:00:00:00:00";
    }

    public class HCIExt_SetSCACmd
    {
        public string cmdName = "HCIExt_SetSCACmd";
        public ushort opCodeValue = 0xFC0D;
        public ushort sca { get; set; } = 40;
    }

    public class HCIExt_SetFreqTuneCmd
    {
        public string cmdName = "HCIExt_SetFreqTuneCmd";
        public ushort opCodeValue = 0xFC0F;
        public FreqTune setFreqTune { get; set; } = FreqTune.Up;
    }

    public class HCIExt_SaveFreqTuneCmd
    {
        public string cmdName = "HCIExt_SaveFreqTuneCmd";
        public ushort opCodeValue = 0xFC10;
    }

    public class HCIExt_SetMaxDtmTxPowerCmd
    {
        public string cmdName = "HCIExt_SetMaxDtmTxPowerCmd";
        public ushort opCodeValue = 0xFC11;
        public TxPower txPower { get; set; } = TxPower.ZerodBm;
    }

    public class HCIExt_MapPmIoPortCmd
    {
        public string cmdName = "HCIExt_MapPmIoPortCmd";
        public ushort opCodeValue = 0xFC12;
        public PmIoPort pmIoPort { get; set; } = PmIoPort.None;
        public byte pmIoPortPin { get; set; } = 0;
    }

    public class HCIExt_DisconnectImmedCmd
    {
        public string cmdName = "HCIExt_DisconnectImmedCmd";
        public ushort opCodeValue = 0xFC13;
        public ushort connHandle { get; set; } = 0x0000;
    }

    public class HCIExt_PacketErrorRateCmd
    {
        public string cmdName = "HCIExt_PacketErrorRateCmd";
        public ushort opCodeValue = 0xFC14;
        public ushort connHandle { get; set; } = 0x0000;
        public PerTestCommand perTestCommand { get; set; } = PerTestCommand.Reset;
    }

    public class HCIExt_ExtendRfRangeCmd
    {
        public string cmdName = "HCIExt_ExtendRfRangeCmd";
        public ushort opCodeValue = 0xFC16;
    }

    public class HCIExt_HaltDuringRfCmd
    {
        public string cmdName = "HCIExt_HaltDuringRfCmd";
        public ushort opCodeValue = 0xFC19;
        public EnableDisable mode { get; set; } = EnableDisable.Enable;
    }

    public class HCIExt_SetPeripheralLatencyOverrideCmd
    {
        public string cmdName = "HCIExt_SetPeripheralLatencyOverrideCmd";
        public ushort opCodeValue = 0xFC1A;
        public EnableDisable control { get; set; } = EnableDisable.Disable;
    }

    public class HCIExt_BuildRevisionCmd
    {
        public string cmdName = "HCIExt_BuildRevisionCmd";
        public ushort opCodeValue = 0xFC1B;
        /// <summary>
        /// SetUserRevision is 0x00 while the default mode is ReadBuildRevision (0x01). userRevNum
        /// stays 0 unless a caller sets it.
        /// </summary>
        public BuildRevisionMode mode { get; set; } = BuildRevisionMode.ReadBuildRevision;
        public ushort userRevNum { get; set; } = 0x0000;
    }

    public class HCIExt_DelaySleepCmd
    {
        public string cmdName = "HCIExt_DelaySleepCmd";
        public ushort opCodeValue = 0xFC1C;
        public ushort delay { get; set; } = 0x0000;
    }

    public class HCIExt_ResetSystemCmd
    {
        public string cmdName = "HCIExt_ResetSystemCmd";
        public ushort opCodeValue = 0xFC1D;
        /// <summary>
        /// The default is Hard (0x00), the zero member.
        /// </summary>
        public ResetType type { get; set; } = ResetType.Hard;
    }

    public class HCIExt_OverlappedProcessingCmd
    {
        public string cmdName = "HCIExt_OverlappedProcessingCmd";
        public ushort opCodeValue = 0xFC1E;
        public EnableDisable mode { get; set; } = EnableDisable.Disable;
    }

    public class HCIExt_NumComplPktsLimitCmd
    {
        public string cmdName = "HCIExt_NumComplPktsLimitCmd";
        public ushort opCodeValue = 0xFC1F;
        /// <summary>
        /// limit is a single byte, so it ranges from 0 to 255. The default is 1, with flushOnEvent
        /// disabled.
        /// </summary>
        public byte limit { get; set; } = 0x01;
        public EnableDisable flushOnEvent { get; set; } = EnableDisable.Disable;
    }

    public class HCIExt_SetMaxDataLengthCmd
    {
        public string cmdName = "HCIExt_SetMaxDataLengthCmd";
        public ushort opCodeValue = 0xFC21;
        /// <summary>
        /// This uses the same 251-byte and 2120 µs pair as HCI_LESetDataLength, set for both
        /// directions: (251 + 14) × 8 µs = 2120 µs at 1 Mbit/s.
        /// </summary>
        public ushort txOctets { get; set; } = 251;
        public ushort txTime { get; set; } = 2120;
        public ushort rxOctets { get; set; } = 251;
        public ushort rxTime { get; set; } = 2120;
    }

    public class HCIExt_SetDtmTxPktCntCmd
    {
        public string cmdName = "HCIExt_SetDtmTxPktCntCmd";
        public ushort opCodeValue = 0xFC24;
        /// <summary>
        /// As a ushort, the count can be at most 65535; the default is 0.
        /// </summary>
        public ushort txPacketCount { get; set; } = 0;
    }

    public class HCIExt_EnhancedModemTestTxCmd
    {
        public string cmdName = "HCIExt_EnhancedModemTestTxCmd";
        public ushort opCodeValue = 0xFC27;
        /// <summary>
        /// CwMode is reused here as the modulated or unmodulated selector, next to an RfPhy choice
        /// that the plain HCIExt_ModemTestTxCmd lacks.
        /// </summary>
        public CwMode modemTestTxCommand { get; set; } = CwMode.Modulated;
        public RfPhy modemRfSetupPhyParameter { get; set; } = RfPhy.Phy1M;
        public byte rfChannel { get; set; } = 0;
    }

    public class HCIExt_EnhancedModemHopTestTxCmd
    {
        public string cmdName = "HCIExt_EnhancedModemHopTestTxCmd";
        public ushort opCodeValue = 0xFC28;
        /// <summary>
        /// 37 payload bytes is the same default as the 0x25 testDataLength of the standard
        /// transmitter tests.
        /// </summary>
        public byte payloadLength { get; set; } = 37;
        public DtmPacketPattern dtmPacketPattern { get; set; } = DtmPacketPattern.PRBS9;
        public RfPhy modemRfSetupPhyParameter { get; set; } = RfPhy.Phy1M;
    }

    public class HCIExt_EnhancedModemTestRxCmd
    {
        public string cmdName = "HCIExt_EnhancedModemTestRxCmd";
        public ushort opCodeValue = 0xFC29;
        public RfPhy modemRfSetupPhyParameter { get; set; } = RfPhy.Phy1M;
        public byte rfChannel { get; set; } = 0;
    }

    public class HCIExt_SetTxPowerDbmCmd
    {
        public string cmdName = "HCIExt_SetTxPowerDbmCmd";
        public ushort opCodeValue = 0xFC2A;
        /// <summary>
        /// dBm is signed so that negative powers fit; for example, -21 dBm is stored as -21.
        /// fraction is a separate unsigned byte.
        /// </summary>
        public sbyte dBm { get; set; } = 0;
        public byte fraction { get; set; } = 0;
    }

    public class HCIExt_SetMaxDtmTxPowerDbmCmd
    {
        public string cmdName = "HCIExt_SetMaxDtmTxPowerDbmCmd";
        public ushort opCodeValue = 0xFC2B;
        /// <summary>
        /// This takes the same signed dBm and fraction pair as HCIExt_SetTxPowerDbmCmd. It is the
        /// dBm counterpart of HCIExt_SetMaxDtmTxPowerCmd, which takes a TxPower table index.
        /// </summary>
        public sbyte dBm { get; set; } = 0;
        public byte fraction { get; set; } = 0;
    }
}
