/*
 * Models the GAP advertising, scanning and initiating commands as data classes, with byte-backed
 * enums supplying the codes for their choice fields. Every command class carries a public cmdName
 * and opCodeValue field plus auto-properties whose initializers form a default request; several
 * have nothing beyond those two fields. GapAdv_setParam, GapScan_setParam and GapInit_setPhyParam
 * pair an id enum with one value property per setting, while their get counterparts carry the id
 * without the values. No class holds methods or shared state.
 */
namespace HCICmds.GAP
{
    /// <summary>
    /// The ids GapAdv_setParam can encode; its Send throws for any other.
    /// </summary>
    public enum AdvParamId : byte
    {
        /// <summary>
        /// Each id lines up by name with a group of GapAdv_setParam properties: PROPS with the
        /// seven prop toggles, PRIMARY_CHANNEL_MAP with channel37 to channel39, and the two
        /// intervals with intervalMin and intervalMax.
        /// </summary>
        GAP_ADV_PARAM_PROPS = 0x00,
        GAP_ADV_PARAM_PRIMARY_INTERVAL_MIN = 0x01,
        GAP_ADV_PARAM_PRIMARY_INTERVAL_MAX = 0x02,
        GAP_ADV_PARAM_PRIMARY_CHANNEL_MAP = 0x03,
        GAP_ADV_PARAM_PEER_ADDRESS_TYPE = 0x04,
        GAP_ADV_PARAM_PEER_ADDRESS = 0x05,
        GAP_ADV_PARAM_FILTER_POLICY = 0x06,
        GAP_ADV_PARAM_TX_POWER = 0x07,
        GAP_ADV_PARAM_PRIMARY_PHY = 0x08,
        GAP_ADV_PARAM_SECONDARY_PHY = 0x09,
        /// <summary>
        /// The values skip 0x0A, so (AdvParamId)0x0A is legal C# but matches no member.
        /// </summary>
        GAP_ADV_PARAM_SID = 0x0B,
    }

    /// <summary>
    /// There is no 2M member, and Coded is 0x03 here while ScanPrimPhys and InitPhys use 0x04 for
    /// Coded, so a cast between these enums changes what Coded means.
    /// </summary>
    public enum AdvPrimaryPhy : byte
    {
        Phy1M = 0x01,
        PhyCoded = 0x03,
    }

    /// <summary>
    /// Unlike AdvPrimaryPhy this adds Phy2M, and the three codes run 1 to 3 as plain consecutive
    /// values.
    /// </summary>
    public enum AdvSecondaryPhy : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCoded = 0x03,
    }

    public enum AdvEnableOptions : byte
    {
        UseMax = 0x00,
        UseDuration = 0x01,
        UseMaxEvents = 0x02,
    }

    public enum AdvDataTypes : byte
    {
        AdvData = 0x00,
        ScanRspData = 0x01,
    }

    public enum PeriodicAdvDataOperations : byte
    {
        /// <summary>
        /// CompleteData's 0x03 equals FirstFragment | LastFragment (0x01 | 0x02), and
        /// IntermediateFragment is 0x00.
        /// </summary>
        IntermediateFragment = 0x00,
        FirstFragment = 0x01,
        LastFragment = 0x02,
        CompleteData = 0x03,
    }

    public enum ScanTypes : byte
    {
        Passive = 0x00,
        Active = 0x01,
    }

    /// <summary>
    /// Coded is 0x04 here, as in InitPhys, but 0x03 in AdvPrimaryPhy; GapScan_getPhyParams takes
    /// one of these two.
    /// </summary>
    public enum ScanPrimPhys : byte
    {
        Phy1M = 0x01,
        PhyCoded = 0x04,
    }

    /// <summary>
    /// The ids GapScan_setParam can encode; its Send throws for any other.
    /// </summary>
    public enum ScanParamId : byte
    {
        SCAN_PARAM_RPT_FIELDS = 0x00,
        SCAN_PARAM_PRIM_PHYS = 0x01,
        SCAN_PARAM_FLT_POLICY = 0x02,
        SCAN_PARAM_FLT_PDU_TYPE = 0x03,
        SCAN_PARAM_FLT_MIN_RSSI = 0x04,
        SCAN_PARAM_FLT_DISC_MODE = 0x05,
        SCAN_PARAM_FLT_DUP = 0x06,
        /// <summary>
        /// This is the only id with no matching value property in GapScan_setParam; the other seven
        /// each line up with properties there.
        /// </summary>
        SCAN_PARAM_NUM_ADV_RPT_READ_ONLY = 0x07,
    }

    public enum ScanFilterPolicy : byte
    {
        /// <summary>
        /// Four codes, 0x00 to 0x03; GapScan_setParam defaults to All.
        /// </summary>
        All = 0x00,
        WhiteList = 0x01,
        AllRpa = 0x02,
        WhiteListRpa = 0x03,
    }

    public enum ScanFilterDiscModes : byte
    {
        /// <summary>
        /// GapScan_setParam defaults to All (0x03), not None.
        /// </summary>
        None = 0x00,
        General = 0x01,
        Limited = 0x02,
        All = 0x03,
        Disable = 0x04,
    }

    public enum ScanFilterDuplicates : byte
    {
        Disable = 0x00,
        Enable = 0x01,
        ResetEachPeriod = 0x02,
    }

    /// <summary>
    /// The ids GapInit_setPhyParam can encode; its Send throws for any other.
    /// </summary>
    public enum InitPhyParamId : byte
    {
        /// <summary>
        /// Six ids, 0x00 to 0x05, each lining up with one ushort property of GapInit_setPhyParam,
        /// from scanInterval to supervisionTimeout.
        /// </summary>
        INIT_PHYPARAM_SCAN_INTERVAL = 0x00,
        INIT_PHYPARAM_SCAN_WINDOW = 0x01,
        INIT_PHYPARAM_CONN_INT_MIN = 0x02,
        INIT_PHYPARAM_CONN_INT_MAX = 0x03,
        INIT_PHYPARAM_CONN_LATENCY = 0x04,
        INIT_PHYPARAM_SUP_TIMEOUT = 0x05,
    }

    /// <summary>
    /// 1, 2 and 4 are single bits, though the enum has no [Flags] attribute; GapInit_getPhyParam
    /// takes one PHY from here, while GapInit_setPhyParam and GapInit_connect use three separate
    /// toggles instead.
    /// </summary>
    public enum InitPhys : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCoded = 0x04,
    }

    /// <summary>
    /// Holds the full advertising setup in one request: advertising properties as seven toggles,
    /// the channel map as three, then the peer, filter, power, PHY and SID settings;
    /// GapAdv_setParam repeats the same set with every default unchanged.
    /// </summary>
    public class GapAdv_create
    {
        public string cmdName = "GapAdv_create";
        public ushort opCodeValue = 0xFE3E;
        public EnableDisable propConnectable { get; set; } = EnableDisable.Enable;
        public EnableDisable propScannable { get; set; } = EnableDisable.Enable;
        public EnableDisable propDirected { get; set; } = EnableDisable.Disable;
        public EnableDisable propHdc { get; set; } = EnableDisable.Disable;
        public EnableDisable propLegacy { get; set; } = EnableDisable.Enable;
        public EnableDisable propAnonymous { get; set; } = EnableDisable.Disable;
        public EnableDisable propTxPower { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// Intervals are uint here and in GapAdv_setParam but ushort in
        /// GapAdv_SetPeriodicAdvParams; the default 0xA0 is 160.
        /// </summary>
        public uint intervalMin { get; set; } = 0x0000A0;
        public uint intervalMax { get; set; } = 0x0000A0;
        public EnableDisable channel37 { get; set; } = EnableDisable.Enable;
        public EnableDisable channel38 { get; set; } = EnableDisable.Enable;
        public EnableDisable channel39 { get; set; } = EnableDisable.Enable;
        /// <summary>
        /// Named peerAddrTypes here but peerAddressType in GapAdv_setParam and GapInit_connect, so
        /// code that matches properties by name must treat the two spellings apart.
        /// </summary>
        public PeerAddrTypes peerAddrTypes { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string peerAddress { get; set; } = "00:00:00:00:00:00";
        public AdvFilterPolicy filterPolicy { get; set; } = AdvFilterPolicy.All;
        /// <summary>
        /// sbyte holds -128 to 127; the default 0x7F is 127, the type's maximum, also used in
        /// GapAdv_setParam.
        /// </summary>
        public sbyte txPower { get; set; } = 0x7F;
        public AdvPrimaryPhy primaryPhy { get; set; } = AdvPrimaryPhy.Phy1M;
        public AdvSecondaryPhy secondaryPhy { get; set; } = AdvSecondaryPhy.Phy1M;
        public byte sid { get; set; } = 0x00;
    }

    public class GapAdv_enable
    {
        public string cmdName = "GapAdv_enable";
        public ushort opCodeValue = 0xFE3F;
        /// <summary>
        /// One byte, 0 to 255; every GapAdv class but GapAdv_create takes such a handle, all
        /// defaulting to 0.
        /// </summary>
        public byte handle { get; set; } = 0x00;
        public AdvEnableOptions enableOptions { get; set; } = AdvEnableOptions.UseMax;
        /// <summary>
        /// A single ushort holds the value for whichever of UseDuration or UseMaxEvents
        /// enableOptions picks; it defaults to 0, paired with UseMax.
        /// </summary>
        public ushort durationMaxEvent { get; set; } = 0x0000;
    }

    public class GapAdv_disable
    {
        public string cmdName = "GapAdv_disable";
        public ushort opCodeValue = 0xFE40;
        public byte handle { get; set; } = 0x00;
    }

    public class GapAdv_destroy
    {
        public string cmdName = "GapAdv_destroy";
        public ushort opCodeValue = 0xFE41;
        public byte handle { get; set; } = 0x00;
    }

    public class GapAdv_setParam
    {
        public string cmdName = "GapAdv_setParam";
        public ushort opCodeValue = 0xFE42;
        public byte handle { get; set; } = 0x00;
        /// <summary>
        /// paramId names one setting, yet the class carries a property for every id at the same
        /// time; changing paramId leaves all those values as they were.
        /// </summary>
        public AdvParamId paramId { get; set; } = AdvParamId.GAP_ADV_PARAM_PROPS;
        public EnableDisable propConnectable { get; set; } = EnableDisable.Enable;
        public EnableDisable propScannable { get; set; } = EnableDisable.Enable;
        public EnableDisable propDirected { get; set; } = EnableDisable.Disable;
        public EnableDisable propHdc { get; set; } = EnableDisable.Disable;
        public EnableDisable propLegacy { get; set; } = EnableDisable.Enable;
        public EnableDisable propAnonymous { get; set; } = EnableDisable.Disable;
        public EnableDisable propTxPower { get; set; } = EnableDisable.Disable;
        public uint intervalMin { get; set; } = 0x0000A0;
        public uint intervalMax { get; set; } = 0x0000A0;
        public EnableDisable channel37 { get; set; } = EnableDisable.Enable;
        public EnableDisable channel38 { get; set; } = EnableDisable.Enable;
        public EnableDisable channel39 { get; set; } = EnableDisable.Enable;
        public PeerAddrTypes peerAddressType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string peerAddress { get; set; } = "00:00:00:00:00:00";
        public AdvFilterPolicy filterPolicy { get; set; } = AdvFilterPolicy.All;
        public sbyte txPower { get; set; } = 0x7F;
        public AdvPrimaryPhy primaryPhy { get; set; } = AdvPrimaryPhy.Phy1M;
        public AdvSecondaryPhy secondaryPhy { get; set; } = AdvSecondaryPhy.Phy1M;
        public byte sid { get; set; } = 0x00;
    }

    public class GapAdv_getParam
    {
        public string cmdName = "GapAdv_getParam";
        public ushort opCodeValue = 0xFE43;
        public byte handle { get; set; } = 0x00;
        /// <summary>
        /// Only the handle and id; unlike GapAdv_setParam there are no value properties.
        /// </summary>
        public AdvParamId paramId { get; set; } = AdvParamId.GAP_ADV_PARAM_PROPS;
    }

    public class GapAdv_loadData
    {
        public string cmdName = "GapAdv_loadData";
        public ushort opCodeValue = 0xFE44;
        public byte handle { get; set; } = 0x00;
        public AdvDataTypes advDataType { get; set; } = AdvDataTypes.AdvData;
        /// <summary>
        /// dataLength is a ushort set apart from advData: the default 3 matches the three bytes of
        /// "02:01:06", and nothing here recounts it when advData changes.
        /// </summary>
        public ushort dataLength { get; set; } = 0x0003;
        public string advData { get; set; } = "02:01:06";
    }

    public class GapAdv_setEventMask
    {
        public string cmdName = "GapAdv_setEventMask";
        public ushort opCodeValue = 0xFE45;
        public byte handle { get; set; } = 0x00;
        /// <summary>
        /// Six toggles, four enabled by default: scanReqReceived, advSetTerminated,
        /// advStartAfterEnable and advEndAfterDisable; advStart and advEnd start disabled.
        /// </summary>
        public EnableDisable scanReqReceived { get; set; } = EnableDisable.Enable;
        public EnableDisable advSetTerminated { get; set; } = EnableDisable.Enable;
        public EnableDisable advStartAfterEnable { get; set; } = EnableDisable.Enable;
        public EnableDisable advStart { get; set; } = EnableDisable.Disable;
        public EnableDisable advEnd { get; set; } = EnableDisable.Disable;
        public EnableDisable advEndAfterDisable { get; set; } = EnableDisable.Enable;
    }

    public class GapAdv_SetPeriodicAdvParams
    {
        public string cmdName = "GapAdv_SetPeriodicAdvParams";
        public ushort opCodeValue = 0xFE46;
        public byte handle { get; set; } = 0x00;
        /// <summary>
        /// PascalCase names and ushort intervals, unlike the uint intervalMin and intervalMax of
        /// GapAdv_create; the default 0x0050 is 80.
        /// </summary>
        public ushort IntervalMin { get; set; } = 0x0050;
        public ushort IntervalMax { get; set; } = 0x0050;
        public ushort Properties { get; set; } = 0x0000;
    }

    public class GapAdv_setPeriodicAdvData
    {
        public string cmdName = "GapAdv_setPeriodicAdvData";
        public ushort opCodeValue = 0xFE47;
        public byte handle { get; set; } = 0x00;
        public PeriodicAdvDataOperations Operation { get; set; } = PeriodicAdvDataOperations.CompleteData;
        /// <summary>
        /// PayloadLength is a byte, so at most 255, where GapAdv_loadData uses a ushort dataLength;
        /// the default 3 again matches the three bytes of "02:01:06".
        /// </summary>
        public byte PayloadLength { get; set; } = 0x03;
        public string Data { get; set; } = "02:01:06";
    }

    public class GapAdv_SetPeriodicAdvEnable
    {
        public string cmdName = "GapAdv_SetPeriodicAdvEnable";
        public ushort opCodeValue = 0xFE48;
        /// <summary>
        /// Enable is a raw byte defaulting to 1, not an EnableDisable toggle, and is declared
        /// before handle, the reverse of the other GapAdv classes.
        /// </summary>
        public byte Enable { get; set; } = 0x01;
        public byte handle { get; set; } = 0x00;
    }

    public class GapScan_enable
    {
        public string cmdName = "GapScan_enable";
        public ushort opCodeValue = 0xFE51;
        /// <summary>
        /// Defaults are period 0, duration 0x03E8 (1000) and maxNumRecords 0.
        /// </summary>
        public ushort period { get; set; } = 0x0000;
        public ushort duration { get; set; } = 0x03E8;
        public byte maxNumRecords { get; set; } = 0x00;
    }

    public class GapScan_disable
    {
        public string cmdName = "GapScan_disable";
        public ushort opCodeValue = 0xFE52;
    }

    public class GapScan_setPhyParams
    {
        public string cmdName = "GapScan_setPhyParams";
        public ushort opCodeValue = 0xFE53;
        /// <summary>
        /// Two separate toggles select the primary PHYs, where GapScan_getPhyParams takes a single
        /// ScanPrimPhys value.
        /// </summary>
        public EnableDisable primPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable primPhyCoded { get; set; } = EnableDisable.Disable;
        public ScanTypes scanType { get; set; } = ScanTypes.Active;
        /// <summary>
        /// interval and window both default to 0x0320, 800, so the window equals the interval.
        /// </summary>
        public ushort interval { get; set; } = 0x0320;
        public ushort window { get; set; } = 0x0320;
    }

    public class GapScan_getPhyParams
    {
        public string cmdName = "GapScan_getPhyParams";
        public ushort opCodeValue = 0xFE54;
        public ScanPrimPhys primPhy { get; set; } = ScanPrimPhys.Phy1M;
    }

    public class GapScan_setParam
    {
        public string cmdName = "GapScan_setParam";
        public ushort opCodeValue = 0xFE55;
        /// <summary>
        /// scanParamId names one setting while every value property stays set; advReportFields,
        /// primPhy1M with primPhyCoded, filterPolicy, pduTypeFilter, minimumRssi, filterDiscMode
        /// and duplicateFilter line up with ids 0x00 to 0x06.
        /// </summary>
        public ScanParamId scanParamId { get; set; } = ScanParamId.SCAN_PARAM_RPT_FIELDS;
        /// <summary>
        /// 0x0FFF sets the low twelve bits of the ushort and clears the top four.
        /// </summary>
        public ushort advReportFields { get; set; } = 0x0FFF;
        public EnableDisable primPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable primPhyCoded { get; set; } = EnableDisable.Disable;
        public ScanFilterPolicy filterPolicy { get; set; } = ScanFilterPolicy.All;
        public ushort pduTypeFilter { get; set; } = 0x0000;
        /// <summary>
        /// -128 is the smallest sbyte value.
        /// </summary>
        public sbyte minimumRssi { get; set; } = -128;
        public ScanFilterDiscModes filterDiscMode { get; set; } = ScanFilterDiscModes.All;
        public ScanFilterDuplicates duplicateFilter { get; set; } = ScanFilterDuplicates.Enable;
    }

    public class GapScan_getParam
    {
        public string cmdName = "GapScan_getParam";
        public ushort opCodeValue = 0xFE56;
        public ScanParamId scanParamId { get; set; } = ScanParamId.SCAN_PARAM_RPT_FIELDS;
    }

    public class GapScan_setEventMask
    {
        public string cmdName = "GapScan_setEventMask";
        public ushort opCodeValue = 0xFE57;
        /// <summary>
        /// A 32-bit mask; the default 0 clears every bit.
        /// </summary>
        public uint eventMask { get; set; } = 0x00000000;
    }

    public class GapScan_getAdvReport
    {
        public string cmdName = "GapScan_getAdvReport";
        public ushort opCodeValue = 0xFE58;
        public byte reportIndex { get; set; } = 0x00;
    }

    public class GapScan_PeriodicAdvCreateSync
    {
        public string cmdName = "GapScan_PeriodicAdvCreateSync";
        public ushort opCodeValue = 0xFE59;
        public byte advSID { get; set; } = 0x00;
        /// <summary>
        /// The two option toggles and the five syncType toggles are independent; by default only
        /// optionPeriodicAdvReport is enabled.
        /// </summary>
        public EnableDisable optionUsePeriodicAdvList { get; set; } = EnableDisable.Disable;
        public EnableDisable optionPeriodicAdvReport { get; set; } = EnableDisable.Enable;
        public PeerAddrTypes advAddrType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string advAddress { get; set; } = "00:00:00:00:00:00";
        public ushort skip { get; set; } = 0x0000;
        /// <summary>
        /// syncTimeout defaults to 0x07D0, 2000, and skip to 0.
        /// </summary>
        public ushort syncTimeout { get; set; } = 0x07D0;
        public EnableDisable syncTypeDoNotSyncAoaCte { get; set; } = EnableDisable.Disable;
        public EnableDisable syncTypeDoNotSyncAodCte1us { get; set; } = EnableDisable.Disable;
        public EnableDisable syncTypeDoNotSyncAodCte2us { get; set; } = EnableDisable.Disable;
        public EnableDisable syncTypeNotInUse { get; set; } = EnableDisable.Disable;
        public EnableDisable syncTypeSyncWithCteOnly { get; set; } = EnableDisable.Disable;
    }

    public class GapScan_PeriodicAdvCreateSyncCancel
    {
        public string cmdName = "GapScan_PeriodicAdvCreateSyncCancel";
        public ushort opCodeValue = 0xFE5A;
    }

    public class GapScan_PeriodicAdvTerminateSync
    {
        public string cmdName = "GapScan_PeriodicAdvTerminateSync";
        public ushort opCodeValue = 0xFE5B;
        /// <summary>
        /// syncHandle is a ushort, unlike the byte handle of the advertising classes.
        /// </summary>
        public ushort syncHandle { get; set; } = 0x0000;
    }

    public class GapScan_SetPeriodicAdvReceiveEnable
    {
        public string cmdName = "GapScan_SetPeriodicAdvReceiveEnable";
        public ushort opCodeValue = 0xFE5C;
        public ushort syncHandle { get; set; } = 0x0000;
        /// <summary>
        /// Enable is a raw byte defaulting to 1, as in GapAdv_SetPeriodicAdvEnable, but here it
        /// follows the handle.
        /// </summary>
        public byte Enable { get; set; } = 0x01;
    }

    public class GapScan_AddDeviceToPeriodicAdvList
    {
        public string cmdName = "GapScan_AddDeviceToPeriodicAdvList";
        public ushort opCodeValue = 0xFE5D;
        /// <summary>
        /// GapScan_AddDeviceToPeriodicAdvList and GapScan_RemoveDeviceFromPeriodicAdvList carry the
        /// same three properties with the same defaults.
        /// </summary>
        public PeerAddrTypes advAddrType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string advAddress { get; set; } = "00:00:00:00:00:00";
        public byte advSID { get; set; } = 0x00;
    }

    public class GapScan_RemoveDeviceFromPeriodicAdvList
    {
        public string cmdName = "GapScan_RemoveDeviceFromPeriodicAdvList";
        public ushort opCodeValue = 0xFE5E;
        public PeerAddrTypes advAddrType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string advAddress { get; set; } = "00:00:00:00:00:00";
        public byte advSID { get; set; } = 0x00;
    }

    public class GapScan_ReadPeriodicAdvListSize
    {
        public string cmdName = "GapScan_ReadPeriodicAdvListSize";
        public ushort opCodeValue = 0xFE5F;
    }

    public class GapScan_ClearPeriodicAdvList
    {
        public string cmdName = "GapScan_ClearPeriodicAdvList";
        /// <summary>
        /// 0xFE65 follows GapInit_cancelConnect's 0xFE64 numerically rather than the 0xFE5F of the
        /// class just above.
        /// </summary>
        public ushort opCodeValue = 0xFE65;
    }

    public class GapInit_setPhyParam
    {
        public string cmdName = "GapInit_setPhyParam";
        public ushort opCodeValue = 0xFE60;
        /// <summary>
        /// phy1M, phy2M and phyCoded are independent toggles with only phy1M enabled by default,
        /// and paramId names one of the six value properties below, all of which keep their values
        /// whatever paramId holds.
        /// </summary>
        public EnableDisable phy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable phy2M { get; set; } = EnableDisable.Disable;
        public EnableDisable phyCoded { get; set; } = EnableDisable.Disable;
        public InitPhyParamId paramId { get; set; } = InitPhyParamId.INIT_PHYPARAM_SCAN_INTERVAL;
        /// <summary>
        /// Defaults are scan interval and window 0x0010 (16), connection intervals 0x0050 (80),
        /// latency 0 and supervision timeout 0x07D0 (2000).
        /// </summary>
        public ushort scanInterval { get; set; } = 0x0010;
        public ushort scanWindow { get; set; } = 0x0010;
        public ushort minConnectionInterval { get; set; } = 0x0050;
        public ushort maxConnectionInterval { get; set; } = 0x0050;
        public ushort connectionLatency { get; set; } = 0x0000;
        public ushort supervisionTimeout { get; set; } = 0x07D0;
    }

    public class GapInit_getPhyParam
    {
        public string cmdName = "GapInit_getPhyParam";
        public ushort opCodeValue = 0xFE61;
        /// <summary>
        /// Only one PHY from InitPhys, unlike the three toggles of GapInit_setPhyParam.
        /// </summary>
        public InitPhys phy { get; set; } = InitPhys.Phy1M;
        public InitPhyParamId paramId { get; set; } = InitPhyParamId.INIT_PHYPARAM_SCAN_INTERVAL;
    }

    public class GapInit_connect
    {
        public string cmdName = "GapInit_connect";
        public ushort opCodeValue = 0xFE62;
        public PeerAddrTypes peerAddressType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string peerAddress { get; set; } = "00:00:00:00:00:00";
        /// <summary>
        /// Three toggles choose the initiating PHYs, with only 1M enabled by default; timeout
        /// defaults to 0.
        /// </summary>
        public EnableDisable initPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable initPhy2M { get; set; } = EnableDisable.Disable;
        public EnableDisable initPhyCoded { get; set; } = EnableDisable.Disable;
        public ushort timeout { get; set; } = 0x0000;
    }

    public class GapInit_connectWl
    {
        public string cmdName = "GapInit_connectWl";
        public ushort opCodeValue = 0xFE63;
        /// <summary>
        /// Same PHY toggles and timeout as GapInit_connect, but with no peer address fields.
        /// </summary>
        public EnableDisable initPhy1M { get; set; } = EnableDisable.Enable;
        public EnableDisable initPhy2M { get; set; } = EnableDisable.Disable;
        public EnableDisable initPhyCoded { get; set; } = EnableDisable.Disable;
        public ushort timeout { get; set; } = 0x0000;
    }

    public class GapInit_cancelConnect
    {
        public string cmdName = "GapInit_cancelConnect";
        /// <summary>
        /// No properties; only the cmdName and opCodeValue fields.
        /// </summary>
        public ushort opCodeValue = 0xFE64;
    }
}
