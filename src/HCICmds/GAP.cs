/*
 * Declares the byte and ushort code enums for GAP, bond manager and SM commands. These are
 * followed by one data-only class per command, holding a cmdName, an opCodeValue and a defaulted,
 * settable property per parameter. Every opCodeValue here has 0xFE as its high byte. Several
 * commands come as a plain class and a Ble3 class that share one opcode but differ in their
 * parameters or id enum, so only the class or its cmdName tells them apart. Byte sequences are
 * colon-separated hex strings; only GAP_Config_SetParameter holds a byte array.
 */
using System.Linq;

namespace HCICmds.GAP
{
    /// <summary>
    /// AddrModes and AddrTypes both run 0x00-0x03 but name the values differently. A cast between
    /// them keeps the number, not the name, so Random (0x01) becomes Static.
    /// </summary>
    public enum AddrModes : byte
    {
        Public = 0x00,
        Random = 0x01,
        RpWithPublicId = 0x02,
        RpWithRandomId = 0x03,
    }

    /// <summary>
    /// Address types of the Ble3 stack.
    /// </summary>
    public enum AddrTypes : byte
    {
        Public = 0x00,
        Static = 0x01,
        PrivateNonResolve = 0x02,
        PrivateResolve = 0x03,
    }

    /// <summary>
    /// Two values only. GAPBondMgr_FindAddr and GAP_SetPrivacyMode both default to PublicOrPublicId
    /// (0x00).
    /// </summary>
    public enum PeerAddrTypes : byte
    {
        PublicOrPublicId = 0x00,
        RandomOrRandomId = 0x01,
    }

    /// <summary>
    /// GAP_DeviceDiscoveryRequestBle3 defaults to All (0x03), the highest member, not to the zero
    /// member.
    /// </summary>
    public enum DiscoveryModes : byte
    {
        NonDiscoverable = 0x00,
        General = 0x01,
        Limited = 0x02,
        All = 0x03,
    }

    /// <summary>
    /// The values run 0x00-0x04 without gaps. GAP_MakeDiscoverableBle3 defaults to the zero member.
    /// </summary>
    public enum AdvEventTypes : byte
    {
        ConnectableUndirected = 0x00,
        ConnectableDirectedHighDuty = 0x01,
        ScannableUndirected = 0x02,
        NonConnectableUndirected = 0x03,
        ConnectableDirectedLowDuty = 0x04,
    }

    /// <summary>
    /// Four values, 0x00-0x03. All (0x00) is the default in GAP_MakeDiscoverableBle3.
    /// </summary>
    public enum AdvFilterPolicy : byte
    {
        All = 0x00,
        WhiteListScan = 0x01,
        WhiteListConnect = 0x02,
        WhiteListScanConnect = 0x03,
    }

    /// <summary>
    /// Selects which of two data sets an update targets. GAP_UpdateAdvertisingDataBle3 defaults to
    /// AdvertisementData (0x01).
    /// </summary>
    public enum UpdateAdTypes : byte
    {
        ScanRspData = 0x00,
        AdvertisementData = 0x01,
    }

    /// <summary>
    /// The values are sparse: 0x0B, 0x0C, 0x13, 0x1D and 0x1E have no member, so a cast from them
    /// yields an unnamed value whose ToString is its decimal digits, e.g. "11". The named values
    /// stop at 0x21, except for the last member.
    /// </summary>
    public enum AdTypes : byte
    {
        Flags = 0x01,
        Uuid16More = 0x02,
        Uuid16Complete = 0x03,
        Uuid32More = 0x04,
        Uuid32Complete = 0x05,
        Uuid128More = 0x06,
        Uuid128Complete = 0x07,
        LocalNameShort = 0x08,
        LocalNameComplete = 0x09,
        TxPowerLevel = 0x0A,
        OobClassOfDevice = 0x0D,
        OobSimplePairingHashC = 0x0E,
        OobSimplePairingRandR = 0x0F,
        SmTk = 0x10,
        SmOobFlag = 0x11,
        PeripheralConnIntervalRange = 0x12,
        ServiceSolicitation16 = 0x14,
        ServiceSolicitation128 = 0x15,
        ServiceData = 0x16,
        PublicTargetAddr = 0x17,
        RandomTargetAddr = 0x18,
        Appearance = 0x19,
        AdvInterval = 0x1A,
        LeBdAddr = 0x1B,
        LeRole = 0x1C,
        ServiceSolicitation32 = 0x1F,
        ServiceData32 = 0x20,
        ServiceData128 = 0x21,
        /// <summary>
        /// 0xFF is the largest value a byte can hold.
        /// </summary>
        ManufacturerSpecific = 0xFF,
    }

    /// <summary>
    /// Sparse byte codes, with a gap between each pair, e.g. none between 0x05 and 0x13.
    /// GAP_TerminateLinkRequest defaults to RemoteUserTerminated (0x13).
    /// </summary>
    public enum DisconnectReasons : byte
    {
        AuthenticationFailure = 0x05,
        RemoteUserTerminated = 0x13,
        RemoteLowResources = 0x14,
        RemotePowerOff = 0x15,
        UnsupportedRemoteFeature = 0x1A,
        PairingWithUnitKeyNotSupported = 0x29,
        UnacceptableConnParams = 0x3B,
    }

    /// <summary>
    /// Five contiguous values, 0x00-0x04. GAP_Authenticate defaults both of its capability fields
    /// to NoInputNoOutput; GAPBondMgr_SetParameter defaults to DisplayOnly.
    /// </summary>
    public enum IOCaps : byte
    {
        DisplayOnly = 0x00,
        DisplayYesNo = 0x01,
        KeyboardOnly = 0x02,
        NoInputNoOutput = 0x03,
        KeyboardDisplay = 0x04,
    }

    /// <summary>
    /// Success or an SMP pairing failed reason.
    /// </summary>
    public enum SmpStatus : byte
    {
        /// <summary>
        /// Zero is the single success value; the failure reasons follow without gaps from 0x01 to
        /// 0x0C. GAPBondMgr_PasscodeRsp defaults to Success, while GAP_TerminateAuth defaults to
        /// UnspecifiedReason (0x08).
        /// </summary>
        Success = 0x00,
        PasskeyEntryFailed = 0x01,
        OobNotAvailable = 0x02,
        AuthenticationRequirements = 0x03,
        ConfirmValueFailed = 0x04,
        PairingNotSupported = 0x05,
        EncryptionKeySize = 0x06,
        CommandNotSupported = 0x07,
        UnspecifiedReason = 0x08,
        RepeatedAttempts = 0x09,
        InvalidParameters = 0x0A,
        DhKeyCheckFailed = 0x0B,
        NumericComparisonFailed = 0x0C,
    }

    /// <summary>
    /// GAP_RegisterConnEvent combines one member of this action with one of ConnEventTypes; by
    /// default it registers for AllConnEvents (0x02).
    /// </summary>
    public enum ConnEventActions : byte
    {
        Unregister = 0x00,
        Register = 0x01,
    }

    public enum ConnEventTypes : byte
    {
        ConnEstablished = 0x00,
        PhyUpdate = 0x01,
        AllConnEvents = 0x02,
    }

    /// <summary>
    /// Two ids, both used with GAP_Config_SetParameter. Choosing one does not change the length of
    /// the byte array that class carries.
    /// </summary>
    public enum ConfigParamIds : byte
    {
        GAP_CONFIG_PARAM_IRK = 0x00,
        GAP_CONFIG_PARAM_SRK = 0x01,
    }

    /// <summary>
    /// These ids and GapParamIdsBle3 overlap in number but not in name. For example, 0x01 is
    /// GAP_PARAM_PRIVATE_ADDR_INT here but TGAP_LIM_ADV_TIMEOUT in the Ble3 set, where the private
    /// address interval is 0x1D. A bare byte therefore cannot be read without knowing which set it
    /// belongs to.
    /// </summary>
    public enum GapParamIds : byte
    {
        GAP_PARAM_CONN_PARAM_TIMEOUT = 0x00,
        GAP_PARAM_PRIVATE_ADDR_INT = 0x01,
        GAP_PARAM_SM_TIMEOUT = 0x02,
        GAP_PARAM_SM_MIN_KEY_LEN = 0x03,
        GAP_PARAM_SM_MAX_KEY_LEN = 0x04,
        GAP_PARAM_LINK_UPDATE_DECISION = 0x05,
        GAP_PARAM_CONN_PAUSE_PERIPHERAL = 0x06,
    }

    /// <summary>
    /// Thirty-eight ids running without gaps from 0x00 to 0x25; only GAP_SetParamValueBle3 and
    /// GAP_GetParamValueBle3 use them.
    /// </summary>
    public enum GapParamIdsBle3 : byte
    {
        TGAP_GEN_DISC_ADV_MIN = 0x00,
        TGAP_LIM_ADV_TIMEOUT = 0x01,
        TGAP_GEN_DISC_SCAN = 0x02,
        TGAP_LIM_DISC_SCAN = 0x03,
        TGAP_CONN_EST_ADV_TIMEOUT = 0x04,
        TGAP_CONN_PARAM_TIMEOUT = 0x05,
        TGAP_LIM_DISC_ADV_INT_MIN = 0x06,
        TGAP_LIM_DISC_ADV_INT_MAX = 0x07,
        TGAP_GEN_DISC_ADV_INT_MIN = 0x08,
        TGAP_GEN_DISC_ADV_INT_MAX = 0x09,
        TGAP_CONN_ADV_INT_MIN = 0x0A,
        TGAP_CONN_ADV_INT_MAX = 0x0B,
        TGAP_CONN_SCAN_INT = 0x0C,
        TGAP_CONN_SCAN_WIND = 0x0D,
        TGAP_CONN_HIGH_SCAN_INT = 0x0E,
        TGAP_CONN_HIGH_SCAN_WIND = 0x0F,
        TGAP_GEN_DISC_SCAN_INT = 0x10,
        TGAP_GEN_DISC_SCAN_WIND = 0x11,
        TGAP_LIM_DISC_SCAN_INT = 0x12,
        TGAP_LIM_DISC_SCAN_WIND = 0x13,
        TGAP_CONN_EST_ADV = 0x14,
        TGAP_CONN_EST_INT_MIN = 0x15,
        TGAP_CONN_EST_INT_MAX = 0x16,
        TGAP_CONN_EST_SCAN_INT = 0x17,
        TGAP_CONN_EST_SCAN_WIND = 0x18,
        TGAP_CONN_EST_SUPERV_TIMEOUT = 0x19,
        TGAP_CONN_EST_LATENCY = 0x1A,
        TGAP_CONN_EST_MIN_CE_LEN = 0x1B,
        TGAP_CONN_EST_MAX_CE_LEN = 0x1C,
        TGAP_PRIVATE_ADDR_INT = 0x1D,
        TGAP_CONN_PAUSE_CENTRAL = 0x1E,
        TGAP_CONN_PAUSE_PERIPHERAL = 0x1F,
        TGAP_SM_TIMEOUT = 0x20,
        TGAP_SM_MIN_KEY_LEN = 0x21,
        TGAP_SM_MAX_KEY_LEN = 0x22,
        TGAP_FILTER_ADV_REPORTS = 0x23,
        TGAP_SCAN_RSP_RSSI_MIN = 0x24,
        TGAP_REJECT_CONN_PARAMS = 0x25,
    }

    /// <summary>
    /// The ids GAPBondMgr_SetParameter can encode; its Send throws for any other.
    /// </summary>
    public enum BondParamIds_Writeable : ushort
    {
        /// <summary>
        /// This set has 18 of the 26 BondParamIds values, with the same numbers. The eight not
        /// included are 0x0401, 0x040A, 0x040B, 0x040E and 0x0414-0x0417. Casting one of these from
        /// BondParamIds gives an unnamed value. The value 0x0413 is present, but under a different
        /// name than in BondParamIds.
        /// </summary>
        GAPBOND_PAIRING_MODE = 0x0400,
        GAPBOND_MITM_PROTECTION = 0x0402,
        GAPBOND_IO_CAPABILITIES = 0x0403,
        GAPBOND_OOB_ENABLED = 0x0404,
        GAPBOND_OOB_DATA = 0x0405,
        GAPBOND_BONDING_ENABLED = 0x0406,
        GAPBOND_KEY_DIST_LIST = 0x0407,
        GAPBOND_DEFAULT_PASSCODE = 0x0408,
        GAPBOND_ERASE_ALLBONDS = 0x0409,
        GAPBOND_KEYSIZE = 0x040C,
        GAPBOND_AUTO_SYNC_WL = 0x040D,
        GAPBOND_BOND_FAIL_ACTION = 0x040F,
        GAPBOND_ERASE_SINGLEBOND = 0x0410,
        GAPBOND_SECURE_CONNECTION = 0x0411,
        GAPBOND_ECCKEY_REGEN_POLICY = 0x0412,
        GAPBOND_GAPBOND_ECC_KEY = 0x0413,
        GAPBOND_LRU_BOND_REPLACEMENT = 0x0418,
        GAPBOND_ERASE_LOCAL_INFO = 0x0419,
    }

    /// <summary>
    /// Twenty-six contiguous ushort ids, 0x0400-0x0419. Each takes two bytes:
    /// DataUtils.GetByte32(0x0419, 0) gives 0x19 and index 1 gives 0x04.
    /// </summary>
    public enum BondParamIds : ushort
    {
        GAPBOND_PAIRING_MODE = 0x0400,
        GAPBOND_INITIATE_WAIT = 0x0401,
        GAPBOND_MITM_PROTECTION = 0x0402,
        GAPBOND_IO_CAPABILITIES = 0x0403,
        GAPBOND_OOB_ENABLED = 0x0404,
        GAPBOND_OOB_DATA = 0x0405,
        GAPBOND_BONDING_ENABLED = 0x0406,
        GAPBOND_KEY_DIST_LIST = 0x0407,
        GAPBOND_DEFAULT_PASSCODE = 0x0408,
        GAPBOND_ERASE_ALLBONDS = 0x0409,
        GAPBOND_AUTO_FAIL_PAIRING = 0x040A,
        GAPBOND_AUTO_FAIL_REASON = 0x040B,
        GAPBOND_KEYSIZE = 0x040C,
        GAPBOND_AUTO_SYNC_WL = 0x040D,
        GAPBOND_BOND_COUNT = 0x040E,
        GAPBOND_BOND_FAIL_ACTION = 0x040F,
        GAPBOND_ERASE_SINGLEBOND = 0x0410,
        GAPBOND_SECURE_CONNECTION = 0x0411,
        GAPBOND_ECCKEY_REGEN_POLICY = 0x0412,
        GAPBOND_ECC_KEYS = 0x0413,
        GAPBOND_REMOTE_OOB_SC_ENABLED = 0x0414,
        GAPBOND_REMOTE_OOB_SC_DATA = 0x0415,
        GAPBOND_LOCAL_OOB_SC_ENABLED = 0x0416,
        GAPBOND_LOCAL_OOB_SC_DATA = 0x0417,
        GAPBOND_LRU_BOND_REPLACEMENT = 0x0418,
        GAPBOND_ERASE_LOCAL_INFO = 0x0419,
    }

    /// <summary>
    /// GAPBondMgr_SetParameter defaults to WaitForRequest (0x01), not to the zero member.
    /// </summary>
    public enum PairingModes : byte
    {
        NoPairing = 0x00,
        WaitForRequest = 0x01,
        Initiate = 0x02,
    }

    /// <summary>
    /// Four contiguous values. GAPBondMgr_SetParameter defaults to TerminateLink (0x02).
    /// </summary>
    public enum BondFailActions : byte
    {
        NoAction = 0x00,
        InitiatePairing = 0x01,
        TerminateLink = 0x02,
        TerminateAndEraseBonds = 0x03,
    }

    /// <summary>
    /// Three contiguous values. GAPBondMgr_SetParameter defaults to Allow (0x01).
    /// </summary>
    public enum SecureConnections : byte
    {
        None = 0x00,
        Allow = 0x01,
        Only = 0x02,
    }

    /// <summary>
    /// GAP_SetPrivacyMode defaults to DevicePrivacy (0x01).
    /// </summary>
    public enum PrivacyModes : byte
    {
        NetworkPrivacy = 0x00,
        DevicePrivacy = 0x01,
    }

    /// <summary>
    /// Shares opcode 0xFE00 with GAP_DeviceInitBle3. This class carries an address mode and random
    /// address, while the Ble3 class carries a scan response count, two keys and a sign counter
    /// instead.
    /// </summary>
    public class GAP_DeviceInit
    {
        public string cmdName = "GAP_DeviceInit";
        public ushort opCodeValue = 0xFE00;
        public EnableDisable broadcasterProfileRole { get; set; } = EnableDisable.Disable;
        public EnableDisable observerProfileRole { get; set; } = EnableDisable.Disable;
        public EnableDisable peripheralProfileRole { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// Of the four role flags, only the central role defaults to Enable. The flags are
        /// independent, so several roles can be enabled together.
        /// </summary>
        public EnableDisable centralProfileRole { get; set; } = EnableDisable.Enable;
        public AddrModes addrMode { get; set; } = AddrModes.Public;
        /// <summary>
        /// A six-group colon-separated hex string, the same shape as the other address fields in
        /// this namespace.
        /// </summary>
        public string randomAddr { get; set; } = "00:00:00:00:00:00";
    }

    public class GAP_DeviceInitBle3
    {
        public string cmdName = "GAP_DeviceInitBle3";
        public ushort opCodeValue = 0xFE00;
        public EnableDisable broadcasterProfileRole { get; set; } = EnableDisable.Disable;
        public EnableDisable observerProfileRole { get; set; } = EnableDisable.Disable;
        public EnableDisable peripheralProfileRole { get; set; } = EnableDisable.Disable;
        public EnableDisable centralProfileRole { get; set; } = EnableDisable.Enable;
        public byte maxScanResponses { get; set; } = 0x05;
        public string irk { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string csrk { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        /// <summary>
        /// A four-byte counter. Split with DataUtils.GetByte32, the default 0x00000001 gives 0x01
        /// at index 0 and 0x00 at indexes 1 to 3.
        /// </summary>
        public uint signCounter { get; set; } = 0x00000001;
    }

    public class GAP_ConfigDeviceAddrBle3
    {
        public string cmdName = "GAP_ConfigDeviceAddrBle3";
        public ushort opCodeValue = 0xFE03;
        /// <summary>
        /// Defaults to Static (0x01), not to the zero member Public.
        /// </summary>
        public AddrTypes addrType { get; set; } = AddrTypes.Static;
        public string addr { get; set; } = "00:00:00:00:00:00";
    }

    public class GAP_DeviceDiscoveryRequestBle3
    {
        public string cmdName = "GAP_DeviceDiscoveryRequest";
        public ushort opCodeValue = 0xFE04;
        public DiscoveryModes mode { get; set; } = DiscoveryModes.All;
        public EnableDisable activeScan { get; set; } = EnableDisable.Enable;
        public EnableDisable whiteList { get; set; } = EnableDisable.Disable;
    }

    public class GAP_DeviceDiscoveryCancelBle3
    {
        public string cmdName = "GAP_DeviceDiscoveryCancelBle3";
        public ushort opCodeValue = 0xFE05;
    }

    public class GAP_MakeDiscoverableBle3
    {
        public string cmdName = "GAP_MakeDiscoverableBle3";
        public ushort opCodeValue = 0xFE06;
        public AdvEventTypes eventType { get; set; } = AdvEventTypes.ConnectableUndirected;
        public AddrTypes initiatorAddrType { get; set; } = AddrTypes.Public;
        public string initiatorAddr { get; set; } = "00:00:00:00:00:00";
        /// <summary>
        /// 0x07 has its low three bits set. Any byte is accepted here; there is no range check.
        /// </summary>
        public byte channelMap { get; set; } = 0x07;
        public AdvFilterPolicy filterPolicy { get; set; } = AdvFilterPolicy.All;
    }

    public class GAP_UpdateAdvertisingDataBle3
    {
        public string cmdName = "GAP_UpdateAdvertisingDataBle3";
        public ushort opCodeValue = 0xFE07;
        /// <summary>
        /// dataLen is a separate property and is not derived from advertData. The default
        /// advertData "02:01:06" parses to three bytes while dataLen stays 0x00, and setting either
        /// one leaves the other unchanged.
        /// </summary>
        public UpdateAdTypes adType { get; set; } = UpdateAdTypes.AdvertisementData;
        public byte dataLen { get; set; } = 0x00;
        public string advertData { get; set; } = "02:01:06";
    }

    public class GAP_EndDiscoverableBle3
    {
        public string cmdName = "GAP_EndDiscoverableBle3";
        public ushort opCodeValue = 0xFE08;
    }

    public class GAP_EstablishLinkRequestBle3
    {
        public string cmdName = "GAP_EstablishLinkRequestBle3";
        public ushort opCodeValue = 0xFE09;
        public EnableDisable highDutyCycle { get; set; } = EnableDisable.Disable;
        public EnableDisable whiteList { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// Both this and initiatorAddrType in GAP_MakeDiscoverableBle3 use the Ble3 AddrTypes
        /// values, not AddrModes.
        /// </summary>
        public AddrTypes addrTypePeer { get; set; } = AddrTypes.Public;
        public string peerAddr { get; set; } = "00:00:00:00:00:00";
    }

    public class GAP_TerminateLinkRequest
    {
        public string cmdName = "GAP_TerminateLinkRequest";
        public ushort opCodeValue = 0xFE0A;
        public ushort connHandle { get; set; } = 0xFFFE;
        public DisconnectReasons discReason { get; set; } = DisconnectReasons.RemoteUserTerminated;
    }

    /// <summary>
    /// Holds two independent parameter groups, those prefixed secReq_ and those prefixed pairReq_,
    /// with pairReq_Enable as a separate flag. No property here is derived from another, so
    /// changing one group leaves the other exactly as set.
    /// </summary>
    public class GAP_Authenticate
    {
        public string cmdName = "GAP_Authenticate";
        public ushort opCodeValue = 0xFE0B;
        public ushort connHandle { get; set; } = 0xFFFE;
        public IOCaps secReq_ioCaps { get; set; } = IOCaps.NoInputNoOutput;
        public EnableDisable secReq_oobAvailable { get; set; } = EnableDisable.Disable;
        public string secReq_oob { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string secReq_oobConfirm { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        /// <summary>
        /// This and the SC-only and ECC-key flags below are raw bytes rather than EnableDisable, so
        /// any value 0x00-0xFF can be stored.
        /// </summary>
        public byte secReq_localOobAvailable { get; set; } = 0x00;
        public string secReq_localOob { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public byte secReq_isSCOnlyMode { get; set; } = 0x00;
        public byte secReq_eccKeys_isUsed { get; set; } = 0x00;
        public string secReq_eccKeys_sK { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string secReq_eccKeys_pK_x { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string secReq_eccKeys_pK_y { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public EnableDisable secReq_authReqBonding { get; set; } = EnableDisable.Enable;
        public EnableDisable secReq_authReqManInTheMiddle { get; set; } = EnableDisable.Disable;
        public EnableDisable secReq_authReqSecureConnections { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// 0x10 is 16 decimal. The pairReq_ group has its own copy with the same default, and the
        /// two are not kept in step.
        /// </summary>
        public byte secReq_maxEncKeySize { get; set; } = 0x10;
        /// <summary>
        /// 0x77 is 119 decimal, binary 0111 0111; the same default appears in pairReq_keyDist and
        /// in GAPBondMgr_SetParameter.
        /// </summary>
        public byte secReq_keyDist { get; set; } = 0x77;
        public EnableDisable pairReq_Enable { get; set; } = EnableDisable.Disable;
        public IOCaps pairReq_ioCaps { get; set; } = IOCaps.NoInputNoOutput;
        public EnableDisable pairReq_oobDataFlag { get; set; } = EnableDisable.Disable;
        public EnableDisable pairReq_authReqBonding { get; set; } = EnableDisable.Enable;
        public EnableDisable pairReq_authReqManInTheMiddle { get; set; } = EnableDisable.Disable;
        public EnableDisable pairReq_authReqSecureConnections { get; set; } = EnableDisable.Disable;
        public byte pairReq_maxEncKeySize { get; set; } = 0x10;
        public byte pairReq_keyDist { get; set; } = 0x77;
    }

    public class GAP_PasskeyUpdate
    {
        public string cmdName = "GAP_PasskeyUpdate";
        public ushort opCodeValue = 0xFE0C;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// A plain six-character string with no ':' separators, unlike the hex byte strings.
        /// GAPBondMgr_PasscodeRsp carries its passcode as a uint instead.
        /// </summary>
        public string passKey { get; set; } = "000000";
    }

    public class GAP_PeripheralSecurityRequest
    {
        public string cmdName = "GAP_PeripheralSecurityRequest";
        public ushort opCodeValue = 0xFE0D;
        public ushort connHandle { get; set; } = 0xFFFE;
        public EnableDisable authReqBonding { get; set; } = EnableDisable.Enable;
        public EnableDisable authReqManInTheMiddle { get; set; } = EnableDisable.Disable;
        /// <summary>
        /// The same three flags as the secReq_authReq group in GAP_Authenticate, with the same
        /// defaults: bonding on, the other two off.
        /// </summary>
        public EnableDisable authReqSecureConnections { get; set; } = EnableDisable.Disable;
    }

    public class GAP_Signable
    {
        public string cmdName = "GAP_Signable";
        public ushort opCodeValue = 0xFE0E;
        public ushort connHandle { get; set; } = 0xFFFE;
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public string csrk { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public uint signCounter { get; set; } = 0x00000001;
    }

    public class GAP_Bond
    {
        public string cmdName = "GAP_Bond";
        public ushort opCodeValue = 0xFE0F;
        public ushort connHandle { get; set; } = 0xFFFE;
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public EnableDisable secureConnections { get; set; } = EnableDisable.Disable;
        public string secInfo_LTK { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        /// <summary>
        /// DIV is a two-byte number, RAND an eight-group hex string and LTKSize a byte whose
        /// default 0x10 is 16 decimal.
        /// </summary>
        public ushort secInfo_DIV { get; set; } = 0x0000;
        public string secInfo_RAND { get; set; } = "00:00:00:00:00:00:00:00";
        public byte secInfo_LTKSize { get; set; } = 0x10;
    }

    public class GAP_TerminateAuth
    {
        public string cmdName = "GAP_TerminateAuth";
        public ushort opCodeValue = 0xFE10;
        public ushort connHandle { get; set; } = 0xFFFE;
        public SmpStatus reason { get; set; } = SmpStatus.UnspecifiedReason;
    }

    public class GAP_UpdateLinkParamReq
    {
        public string cmdName = "GAP_UpdateLinkParamReq";
        public ushort opCodeValue = 0xFE11;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// In decimal the defaults are 80 for intervalMin, 160 for intervalMax and 1000 for
        /// connTimeout. Nothing here checks that intervalMin does not exceed intervalMax.
        /// </summary>
        public ushort intervalMin { get; set; } = 0x0050;
        public ushort intervalMax { get; set; } = 0x00A0;
        public ushort connLatency { get; set; } = 0x0000;
        public ushort connTimeout { get; set; } = 0x03E8;
    }

    public class GAP_UpdateLinkParamReqReply
    {
        public string cmdName = "GAP_UpdateLinkParamReqReply";
        public ushort opCodeValue = 0xFE12;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort intervalMin { get; set; } = 0x0050;
        public ushort intervalMax { get; set; } = 0x00A0;
        public ushort connLatency { get; set; } = 0x0000;
        public ushort connTimeout { get; set; } = 0x03E8;
        /// <summary>
        /// The reply repeats the request's four numbers and adds only this flag, which defaults to
        /// Enable.
        /// </summary>
        public EnableDisable accepted { get; set; } = EnableDisable.Enable;
    }

    public class GAP_RegisterConnEvent
    {
        public string cmdName = "GAP_RegisterConnEvent";
        public ushort opCodeValue = 0xFE13;
        /// <summary>
        /// action, connHandle and eventType are independent, so unregistering uses the same shape
        /// with action set to Unregister.
        /// </summary>
        public ConnEventActions action { get; set; } = ConnEventActions.Register;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ConnEventTypes eventType { get; set; } = ConnEventTypes.AllConnEvents;
    }

    public class GAP_SetParamValue
    {
        public string cmdName = "GAP_SetParamValue";
        public ushort opCodeValue = 0xFE30;
        /// <summary>
        /// Shares opcode 0xFE30 with GAP_SetParamValueBle3, and both carry a ushort value. Only the
        /// id enum differs, so the same id byte names a different parameter in each.
        /// </summary>
        public GapParamIds paramId { get; set; } = GapParamIds.GAP_PARAM_CONN_PARAM_TIMEOUT;
        /// <summary>
        /// A single ushort for every id, so each parameter value set through this class is limited
        /// to 0-65535.
        /// </summary>
        public ushort value { get; set; } = 0x0000;
    }

    public class GAP_SetParamValueBle3
    {
        public string cmdName = "GAP_SetParamValueBle3";
        public ushort opCodeValue = 0xFE30;
        public GapParamIdsBle3 paramId { get; set; } = GapParamIdsBle3.TGAP_GEN_DISC_ADV_MIN;
        public ushort value { get; set; } = 0x0000;
    }

    public class GAP_GetParamValue
    {
        public string cmdName = "GAP_GetParamValue";
        public ushort opCodeValue = 0xFE31;
        /// <summary>
        /// Mirrors the set command on opcode 0xFE31 with only the id and no value.
        /// </summary>
        public GapParamIds paramId { get; set; } = GapParamIds.GAP_PARAM_CONN_PARAM_TIMEOUT;
    }

    public class GAP_GetParamValueBle3
    {
        public string cmdName = "GAP_GetParamValueBle3";
        public ushort opCodeValue = 0xFE31;
        public GapParamIdsBle3 paramId { get; set; } = GapParamIdsBle3.TGAP_GEN_DISC_ADV_MIN;
    }

    public class GAP_ResolvePrivateAddrBle3
    {
        public string cmdName = "GAP_ResolvePrivateAddrBle3";
        public ushort opCodeValue = 0xFE32;
        /// <summary>
        /// Both parameters are hex strings: a sixteen-group key and a six-group address.
        /// </summary>
        public string irk { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string addr { get; set; } = "00:00:00:00:00:00";
    }

    public class GAP_SetAdvTokenBle3
    {
        public string cmdName = "GAP_SetAdvTokenBle3";
        public ushort opCodeValue = 0xFE33;
        public AdTypes adType { get; set; } = AdTypes.Flags;
        public byte advDataLen { get; set; } = 0x00;
        /// <summary>
        /// "06" has no ':' and is a single byte, so GetHexBytes and GetBytesFromString both give {
        /// 0x06 }. advDataLen is separate and stays 0x00 unless it is set.
        /// </summary>
        public string advData { get; set; } = "06";
    }

    public class GAP_RemoveAdvTokenBle3
    {
        public string cmdName = "GAP_RemoveAdvTokenBle3";
        public ushort opCodeValue = 0xFE34;
        /// <summary>
        /// Takes only the AD type, with no data or length.
        /// </summary>
        public AdTypes adType { get; set; } = AdTypes.Flags;
    }

    public class GAP_UpdateAdvTokensBle3
    {
        public string cmdName = "GAP_UpdateAdvTokensBle3";
        /// <summary>
        /// Carries no parameters at all; only the opcode and cmdName are sent.
        /// </summary>
        public ushort opCodeValue = 0xFE35;
    }

    public class GAPBondMgr_SetParameter
    {
        public string cmdName = "GAPBondMgr_SetParameter";
        public ushort opCodeValue = 0xFE36;
        /// <summary>
        /// The class keeps a typed value property for many of the writeable ids side by side, and
        /// paramId alone names which id is meant. The other value properties keep whatever they
        /// were last set to.
        /// </summary>
        public BondParamIds_Writeable paramId { get; set; } = BondParamIds_Writeable.GAPBOND_PAIRING_MODE;
        /// <summary>
        /// length is not computed from paramId or from any value property; it stays 0x00 until it
        /// is set.
        /// </summary>
        public byte length { get; set; } = 0x00;
        public PairingModes pairingMode { get; set; } = PairingModes.WaitForRequest;
        public EnableDisable mitmEnable { get; set; } = EnableDisable.Disable;
        public IOCaps bondIOCaps { get; set; } = IOCaps.DisplayOnly;
        public EnableDisable oobEnabled { get; set; } = EnableDisable.Disable;
        public string oobData { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public EnableDisable bondingEnabled { get; set; } = EnableDisable.Enable;
        public byte bondKeyDistr { get; set; } = 0x77;
        /// <summary>
        /// Four bytes: GetByte32(defaultPasscode, 0) is the lowest byte, up to index 3 for the
        /// highest.
        /// </summary>
        public uint defaultPasscode { get; set; } = 0x00000000;
        public byte keySize { get; set; } = 0x10;
        public EnableDisable autoSyncWl { get; set; } = EnableDisable.Disable;
        public BondFailActions bondFailureAction { get; set; } = BondFailActions.TerminateLink;
        /// <summary>
        /// Seven colon-separated groups, one more than the six-group address strings elsewhere in
        /// this namespace.
        /// </summary>
        public string eraseSingleBond { get; set; } = "00:00:00:00:00:00:00";
        public SecureConnections bondSecureCxns { get; set; } = SecureConnections.Allow;
        public byte eccKeyRegenPolicy { get; set; } = 0x00;
        /// <summary>
        /// Built with System.Linq's Enumerable.Repeat: 96 "00" groups joined by ':', a string of 96
        /// × 2 + 95 = 287 characters.
        /// </summary>
        public string eccKey { get; set; } = string.Join(":", Enumerable.Repeat("00", 96));
        public EnableDisable lruBondReplacement { get; set; } = EnableDisable.Disable;
    }

    public class GAPBondMgr_SetParameterBle3
    {
        public string cmdName = "GAPBondMgr_SetParameterBle3";
        public ushort opCodeValue = 0xFE36;
        /// <summary>
        /// Unlike the typed class above, it takes any of the 26 BondParamIds and a single hex
        /// string value. The same opcode 0xFE36 therefore carries either shape, depending on the
        /// class used.
        /// </summary>
        public BondParamIds paramId { get; set; } = BondParamIds.GAPBOND_PAIRING_MODE;
        public byte length { get; set; } = 0x00;
        /// <summary>
        /// "01" is one byte, { 0x01 } after GetHexBytes, while length stays 0x00 unless it is set.
        /// </summary>
        public string value { get; set; } = "01";
    }

    public class GAPBondMgr_GetParameter
    {
        public string cmdName = "GAPBondMgr_GetParameter";
        public ushort opCodeValue = 0xFE37;
        /// <summary>
        /// The get command and its Ble3 twin are identical in shape and opcode (0xFE37), and both
        /// accept the full BondParamIds set. Only the class name and cmdName separate them.
        /// </summary>
        public BondParamIds paramId { get; set; } = BondParamIds.GAPBOND_PAIRING_MODE;
    }

    public class GAPBondMgr_GetParameterBle3
    {
        public string cmdName = "GAPBondMgr_GetParameterBle3";
        public ushort opCodeValue = 0xFE37;
        public BondParamIds paramId { get; set; } = BondParamIds.GAPBOND_PAIRING_MODE;
    }

    public class GAPBondMgr_ServiceChangeInd
    {
        public string cmdName = "GAPBondMgr_ServiceChangeInd";
        public ushort opCodeValue = 0xFE38;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// Defaults to Enable, unlike most flags here, which default to Disable.
        /// </summary>
        public EnableDisable setParam { get; set; } = EnableDisable.Enable;
    }

    public class GAPBondMgr_Pair
    {
        public string cmdName = "GAPBondMgr_Pair";
        public ushort opCodeValue = 0xFE39;
        /// <summary>
        /// Takes just the connection handle.
        /// </summary>
        public ushort connHandle { get; set; } = 0xFFFE;
    }

    public class GAPBondMgr_FindAddr
    {
        public string cmdName = "GAPBondMgr_FindAddr";
        public ushort opCodeValue = 0xFE3A;
        public string address { get; set; } = "00:00:00:00:00:00";
        /// <summary>
        /// The address string comes first and its type second, the reverse of the field order in
        /// GAP_SetPrivacyMode.
        /// </summary>
        public PeerAddrTypes peerAddressType { get; set; } = PeerAddrTypes.PublicOrPublicId;
    }

    public class GAPBondMgr_PasscodeRsp
    {
        public string cmdName = "GAPBondMgr_PasscodeRsp";
        public ushort opCodeValue = 0xFE3B;
        public ushort connHandle { get; set; } = 0xFFFE;
        public SmpStatus status { get; set; } = SmpStatus.Success;
        /// <summary>
        /// A uint, so any 32-bit number fits, with no range check here; GetByte32 index 0 gives its
        /// lowest byte.
        /// </summary>
        public uint passcode { get; set; } = 0x00000000;
    }

    public class GAP_Config_SetParameter
    {
        public string cmdName = "GAP_Config_SetParameter";
        public ushort opCodeValue = 0xFE3C;
        public ConfigParamIds configParamIDs { get; set; } = ConfigParamIds.GAP_CONFIG_PARAM_IRK;
        /// <summary>
        /// The only raw byte array in this namespace. The initializer runs per instance, so each
        /// object gets its own 16 zero bytes. The setter accepts an array of any length, including
        /// null.
        /// </summary>
        public byte[] paramValue { get; set; } = new byte[16];
    }

    public class GAP_SetPrivacyMode
    {
        public string cmdName = "GAP_SetPrivacyMode";
        public ushort opCodeValue = 0xFE3D;
        public PeerAddrTypes peerAddrType { get; set; } = PeerAddrTypes.PublicOrPublicId;
        public string address { get; set; } = "00:00:00:00:00:00";
        /// <summary>
        /// Defaults to DevicePrivacy (0x01), not to the zero member.
        /// </summary>
        public PrivacyModes privacyMode { get; set; } = PrivacyModes.DevicePrivacy;
    }

    /// <summary>
    /// This class and SM_GetEccKeys carry no parameters, only cmdName and opCodeValue.
    /// </summary>
    public class SM_RegisterTask
    {
        public string cmdName = "SM_RegisterTask";
        public ushort opCodeValue = 0xFE76;
    }

    public class SM_GetEccKeys
    {
        public string cmdName = "SM_GetEccKeys";
        public ushort opCodeValue = 0xFE77;
    }

    public class SM_GetDHKey
    {
        public string cmdName = "SM_GetDHKey";
        public ushort opCodeValue = 0xFE78;
        /// <summary>
        /// Three independent hex-string keys. Nothing here checks their lengths against each other.
        /// </summary>
        public string privateKey { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string publicKey1 { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string publicKey2 { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
    }

    public class SM_GetScConfirmOob
    {
        public string cmdName = "SM_GetScConfirmOob";
        public ushort opCodeValue = 0xFE79;
        /// <summary>
        /// Two hex strings whose lengths are not checked here.
        /// </summary>
        public string publicKey { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string oob { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
    }

    public class GAPBondMgr_SCGetLocalOOBParameters
    {
        public string cmdName = "GAPBondMgr_SCGetLocalOOBParameters";
        /// <summary>
        /// A parameterless request; only the opcode and cmdName are sent.
        /// </summary>
        public ushort opCodeValue = 0xFE7A;
    }

    public class GAPBondMgr_SCSetRemoteOOBParameters
    {
        public string cmdName = "GAPBondMgr_SCSetRemoteOOBParameters";
        public ushort opCodeValue = 0xFE7B;
        public string confirm { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        public string random { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
        /// <summary>
        /// Despite the flag-like name, this is a full hex byte string like confirm and random, not
        /// an EnableDisable value.
        /// </summary>
        public string OOBDataFlag { get; set; } = "00:00:00:00:00:00:00:00:00:00:00:00:00:00:00:00";
    }
}
