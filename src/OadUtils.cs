using System;
using System.IO;
using BTool.Forms;
using HCICmds.GAP;

namespace BTool
{
    /// <summary>
    /// Helpers of the over the air download: image CRC, status text, the vendor's 128-bit UUIDs and
    /// the connection update.
    /// </summary>
    public class OadUtils
    {
        private const string moduleName = "OadUtils";

        private DeviceForm devForm;
        private DisplayCmn displayCmn = new DisplayCmn();
        private OadAttrInfoUtils oadAttrInfoUtils = new OadAttrInfoUtils();

        /// <summary>
        /// Connection parameters in the units of the connection update command.
        /// </summary>
        public class ConnectParameters
        {
            public uint minConnInt;
            public uint maxConnInt;
            public uint peripheralLatency;
            public uint supervisionTimeout;
        }

        /// <summary>
        /// The values GetGeneralStatusStr names, e.g. Convert.ToByte(bool).
        /// </summary>
        public enum GeneralStatus
        {
            Failure = 0,
            Success = 1
        }

        private OadUtils()
        {
        }

        public OadUtils(DeviceForm deviceForm)
        {
            devForm = deviceForm;
        }

        /// <summary>
        /// CRC-32 (polynomial 0x04C11DB7, reflected, as zip) of the image as written to a file,
        /// from the byte after the header's crc field to the end.
        /// </summary>
        public uint GetCRC32(Image image)
        {
            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                new ImageHdrUtils(devForm).Write(bw, image, string.Empty);
                bw.Flush();
                data = ms.ToArray();
            }

            uint crc = 0xFFFFFFFF;
            for (int i = (int)(ImageHdr.ImageIdLength + ImageHdr.CrcLength); i < data.Length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = ((crc & 1) != 0) ? ((crc >> 1) ^ 0xEDB88320) : (crc >> 1);
                }
            }
            return ~crc;
        }

        public string GetGeneralStatusStr(byte status)
        {
            GeneralStatus generalStatus = (GeneralStatus)status;
            if (!Enum.IsDefined(typeof(GeneralStatus), generalStatus))
            {
                return displayCmn.GetUnknownResultStr(typeof(GeneralStatus), status.ToString());
            }
            return generalStatus.ToString();
        }

        /// <summary>
        /// F000xxxx-0451-4000-B000-000000000000, most significant byte first.
        /// </summary>
        public byte[] TiBaseUuid128Fwd(ushort uuid16)
        {
            return oadAttrInfoUtils.TiBaseUuid128Fwd(uuid16);
        }

        /// <summary>
        /// The same UUID least significant byte first, as it goes over the air.
        /// </summary>
        public byte[] TiBaseUuid128Rev(ushort uuid16)
        {
            return oadAttrInfoUtils.TiBaseUuid128Rev(uuid16);
        }

        /// <summary>
        /// Asks for new connection parameters on the link; false when the command was not sent.
        /// </summary>
        public bool SetConnectionParameters(ushort connHandle, ConnectParameters connectParameters)
        {
            GAP_UpdateLinkParamReq updateLinkParamReq = new GAP_UpdateLinkParamReq();
            updateLinkParamReq.connHandle = connHandle;
            updateLinkParamReq.intervalMin = (ushort)connectParameters.minConnInt;
            updateLinkParamReq.intervalMax = (ushort)connectParameters.maxConnInt;
            updateLinkParamReq.connLatency = (ushort)connectParameters.peripheralLatency;
            updateLinkParamReq.connTimeout = (ushort)connectParameters.supervisionTimeout;
            return devForm.sendCmds.Send(updateLinkParamReq);
        }
    }
}
