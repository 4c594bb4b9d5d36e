namespace BTool
{
    /// <summary>
    /// Attribute information for the Over The Air Download (OAD) service.
    /// </summary>
    public class OadAttrInfo
    {
        /// <summary>
        /// UUID for the Characteristic Declaration descriptor.
        /// </summary>
        public const string CharDeclareUuid = "2803";

        /// <summary>
        /// UUID for the Client Characteristic Configuration descriptor.
        /// </summary>
        public const string CharCfgUuid = "2902";

        /// <summary>
        /// UUID for the Characteristic User Description descriptor.
        /// </summary>
        public const string UserDescUuid = "2901";

        public ImageIdentify imageIdentify;
        public ImageBlock imageBlock;
        public ImageControl imageControl;
        /// <summary>
        /// Each field is built by the public constructor from the same device form, so all four
        /// share it; the parameterless constructor leaves them null.
        /// </summary>
        public StartReset startReset;

        /// <summary>
        /// Private so outside code cannot create an instance whose characteristic fields are all
        /// null.
        /// </summary>
        private OadAttrInfo()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="deviceForm">Device form.</param>
        public OadAttrInfo(Forms.DeviceForm deviceForm)
        {
            // The four objects are independent, so construction order has no effect beyond each
            // taking the same form.
            imageIdentify = new ImageIdentify(deviceForm);
            imageBlock = new ImageBlock(deviceForm);
            imageControl = new ImageControl(deviceForm);
            startReset = new StartReset(deviceForm);
        }

        /// <summary>
        /// Security type.
        /// </summary>
        public enum SecurityType
        {
            /// <summary>
            /// No security; zero is also the value of a default-initialized field of this type.
            /// </summary>
            NotSecure = 0,

            /// <summary>
            /// Secure mode 1.
            /// </summary>
            Secure1 = 1
        }

        /// <summary>
        /// Service description UUIDs.
        /// </summary>
        public enum ServiceDescUuid
        {
            /// <summary>
            /// Image service UUID for vendor BASE 128-bit UUID +0xFFC0.
            /// </summary>
            Image_Service_UUID = 0xFFC0,

            /// <summary>
            /// Image Identify characteristic UUID for vendor BASE 128-bit UUID +0xFFC1.
            /// </summary>
            Image_Identify_UUID = 0xFFC1,

            /// <summary>
            /// Image Block characteristic UUID for vendor BASE 128-bit UUID +0xFFC2.
            /// </summary>
            Image_Block_UUID = 0xFFC2,

            /// <summary>
            /// Image Control characteristic UUID for vendor BASE 128-bit UUID +0xFFC5.
            /// </summary>
            Image_Control_UUID = 0xFFC5,

            /// <summary>
            /// Start/Reset service UUID for vendor BASE 128-bit UUID +0xFFD0.
            /// </summary>
            Reset_Service_UUID = 0xFFD0,

            /// <summary>
            /// Start/Reset characteristic UUID for vendor BASE 128-bit UUID +0xFFD1.
            /// </summary>
            Reset_Char_UUID = 0xFFD1
        };

        /// <summary>
        /// Characteristic descriptor information.
        /// </summary>
        public class CharInfo
        {
            /// <summary>
            /// Attribute handle.
            /// </summary>
            public ushort handle;

            /// <summary>
            /// UUID.
            /// </summary>
            public string uuid = string.Empty;
        }

        /// <summary>
        /// Client characteristic configuration descriptor information.
        /// </summary>
        public class CharCfgInfo
        {
            /// <summary>
            /// Attribute handle.
            /// </summary>
            public ushort handle;

            /// <summary>
            /// Characteristic value handle position.
            /// </summary>
            public ushort cfgHandle;

            /// <summary>
            /// UUID.
            /// </summary>
            public string uuid = string.Empty;
        }
    }
}
