namespace BTool
{
    public class ConfigData
    {
        private const string moduleName = "ConfigData";

        /// <summary>
        /// Runtime value, overwritten from the XML file. The constants below hold its limits.
        /// </summary>
        public static byte maxScanResponses = DefaultMaxScanResponses;

        // The following constants are derived from the CC2540, ota_common.h
        public const byte MinScanResponses = 0;                         // DEFAULT_MIN_OAD_SCANRES (0)
        public const byte MaxScanResponses = 255;                       // OAD_MAX_SCANRES (255)
        public const byte DefaultMaxScanResponses = 20;                 // DEFAULT_OAD_SCANRES (20)

        // Same MIN and DEFAULT for ota_max_pdu_size.
        public const byte MinOtaMaxPduSize = 27;                      // OAD_PDU_MIN_SIZE (27)
        public const byte MaxOtaMaxPduSize = 255;                     // OAD_PDU_MAX_SIZE (255)
        /// <summary>
        /// 251 is 4 less than MaxOtaMaxPduSize.
        /// </summary>
        public const byte DefaultOtaMaxPduSize = 251;                 // DEFAULT_OTA_MAX_PDU_SIZE (251) for BLE 4.2.
                                                                        // 251 = MaxOtaMaxPduSize (255) - 4.
        public static byte otaMaxPduSize = DefaultOtaMaxPduSize;
    }
}
