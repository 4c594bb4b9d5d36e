/*
 * Converts raw Image Control status, command and response bytes into display names, and expands a
 * 16-bit UUID into a 128-bit UUID under a fixed base. The three name methods share one pattern:
 * cast the byte to its enum, keep the member name if defined, otherwise hand the numeric text to
 * the shared DisplayCmn helper for an unknown-value string. The two UUID builders return the same
 * UUID, the second with the byte order fully reversed.
 */
using System;

namespace BTool
{
    /// <summary>
    /// Over The Air Download (OAD) utilities.
    /// </summary>
    public class OadAttrInfoUtils
    {
        /// <summary>
        /// Module name for debugging.
        /// </summary>
        private const string moduleName = "OadAttrInfoUtils";

        /// <summary>
        /// Display utilities.
        /// </summary>
        private DisplayCmn displayCmn = new DisplayCmn();

        /// <summary>
        /// Constructor.
        /// </summary>
        public OadAttrInfoUtils()
        {
        }

        public string GetImageControlStatusStr(byte imageControlStatus)
        {
            // The cast succeeds for any byte, so an undefined value such as 200 still yields a
            // value whose ToString is just "200".
            ImageControl.Status imgStatus = (ImageControl.Status)imageControlStatus;
            string imgStatusStr = imgStatus.ToString();
            Type type = typeof(ImageControl.Status);
            // Only undefined values are rewritten, so defined ones keep their plain member name.
            if (!Enum.IsDefined(type, imgStatus))
            {
                imgStatusStr = displayCmn.GetUnknownResultStr(type, imgStatus.ToString());
            }

            return imgStatusStr;
        }

        /// <summary>
        /// Same pattern as the status lookup, applied to command bytes.
        /// </summary>
        public string GetImageControlCmdStr(byte imageControlCmd)
        {
            ImageControl.Msg.Cmd imgCmd = (ImageControl.Msg.Cmd)imageControlCmd;
            string imgCmdStr = imgCmd.ToString();
            Type type = typeof(ImageControl.Msg.Cmd);
            if (!Enum.IsDefined(type, imgCmd))
            {
                imgCmdStr = displayCmn.GetUnknownResultStr(type, imgCmd.ToString());
            }

            return imgCmdStr;
        }

        /// <summary>
        /// Same pattern, applied to response bytes.
        /// </summary>
        public string GetImageControlRspStr(byte imageControlRsp)
        {
            ImageControl.Msg.Rsp imgRsp = (ImageControl.Msg.Rsp)imageControlRsp;
            string imgRspStr = imgRsp.ToString();
            Type type = typeof(ImageControl.Msg.Rsp);
            if (!Enum.IsDefined(type, imgRsp))
            {
                imgRspStr = displayCmn.GetUnknownResultStr(type, imgRsp.ToString());
            }

            return imgRspStr;
        }
        /// <summary>
        /// For example, 0xFFC1 gives F0 00 FF C1 04 51 40 00 B0 00 followed by six zeros.
        /// </summary>
        public byte[] TiBaseUuid128Fwd(ushort uuid16)
        {
            // 128-bit: F000{UUID16}-0451-4000-B000-000000000000 in Big-Endian
            return new byte[]
                {
                    0xF0, 0x00, (byte)(uuid16 >> 8), (byte)(uuid16 & 0xFF),
                    0x04, 0x51, 0x40, 0x00,
                    0xB0, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00
                };
        }

        /// <summary>
        /// For example, 0xFFC1 ends with C1 FF 00 F0, exactly the forward array reversed.
        /// </summary>
        public byte[] TiBaseUuid128Rev(ushort uuid16)
        {
            // 128-bit: F000{UUID16}-0451-4000-B000-000000000000 in Little-Endian
            return new byte[]
                {
                            0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0xB0,
                            0x00, 0x40, 0x51, 0x04,
                            (byte)(uuid16 & 0xFF), (byte)(uuid16 >> 8), 0x00, 0xF0
                };
        }
    }
}
