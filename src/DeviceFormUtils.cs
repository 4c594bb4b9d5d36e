using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BTool
{
    /// <summary>
    /// Builds message headers and turns the text fields of the commands into bytes. Byte strings
    /// are typed in the order they go out ("01:02" sends 01 then 02); a Bluetooth device address
    /// is typed most significant byte first and goes out least significant byte first.
    /// </summary>
    public class DeviceFormUtils
    {
        private const string moduleName = "DeviceFormUtils";

        /// <summary>Radix that takes each character of the text as one byte.</summary>
        public const byte CharRadix = 255;

        private static readonly char[] separators = { ':', ' ', ';', ',', '-' };

        /// <summary>
        /// Puts packet type, opcode (low byte first) and parameter length in front of the
        /// parameters at index; index ends after the header. False when the parameters do not fit
        /// in the one-byte length.
        /// </summary>
        public bool LoadMsgHeader(ref List<byte> data, ref int index, byte packetType, ushort opCode)
        {
            if (data == null || data.Count > byte.MaxValue)
            {
                return false;
            }
            byte[] header = { packetType, (byte)(opCode & 0xFF), (byte)(opCode >> 8), (byte)data.Count };
            data.InsertRange(index, header);
            index += header.Length;
            return true;
        }

        /// <summary>
        /// "0x01:2" or "01 02" gives 01 02 for radix 16 (10 for decimal tokens); radix 255 gives
        /// the characters' codes. Null when a token is not a number of the radix or not a byte.
        /// </summary>
        public byte[] String2Bytes_LSBMSB(string str, byte radix)
        {
            if (str == null)
            {
                return null;
            }
            if (radix == CharRadix)
            {
                return Encoding.ASCII.GetBytes(str);
            }
            List<byte> bytes = new List<byte>();
            foreach (string token in str.Split(separators, StringSplitOptions.RemoveEmptyEntries))
            {
                uint value;
                if (!ParseToken(token, radix, out value) || value > byte.MaxValue)
                {
                    return null;
                }
                bytes.Add((byte)value);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// "11:22:33:44:55:66" gives 66 55 44 33 22 11. Null for text that is not a byte string.
        /// </summary>
        public byte[] String2BDA_LSBMSB(string str)
        {
            byte[] bytes = String2Bytes_LSBMSB(str, 16);
            if (bytes != null)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// "0x0001;0x0002" gives { 1, 2 }. Null when a token is not a 16-bit number of the radix.
        /// </summary>
        public ushort[] String2UInt16_LSBMSB(string str, byte radix)
        {
            if (str == null)
            {
                return null;
            }
            List<ushort> values = new List<ushort>();
            foreach (string token in str.Split(separators, StringSplitOptions.RemoveEmptyEntries))
            {
                uint value;
                if (!ParseToken(token, radix, out value) || value > ushort.MaxValue)
                {
                    return null;
                }
                values.Add((ushort)value);
            }
            return values.ToArray();
        }

        /// <summary>
        /// The inverse of String2Bytes_LSBMSB for radix 16: { 1, 0xAB } gives "01:AB".
        /// </summary>
        public string BuildDataStr(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            return string.Join(":", data.Select(b => b.ToString("X2")));
        }

        private bool ParseToken(string token, byte radix, out uint value)
        {
            if (radix == 16)
            {
                if (token.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    token = token.Substring(2);
                }
                return uint.TryParse(token, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            }
            return uint.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }
    }
}
