using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace GaldaRo
{
    public class DataUtils
    {
        private const string moduleName = "DataUtils";

        /// <summary>
        /// The object and everything it references must be [Serializable].
        /// </summary>
        public static T DeepCopy<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Parses separated hex bytes, e.g. "A1 B2 " (null separators split on white space).
        /// Returns null when any item is not a one-byte hex number.
        /// </summary>
        public byte[] GetHexBytes(string hexStr, char[] separators)
        {
            string[] items = hexStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            byte[] data = new byte[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                if (!byte.TryParse(items[i], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data[i]))
                {
                    return null;
                }
            }
            return data;
        }

        /// <summary>
        /// Converts an unseparated hex string, e.g. "0102", into bytes. Returns null when the
        /// length is odd or a pair is not hex.
        /// </summary>
        public byte[] GetBytesFromString(string hexStr)
        {
            if ((hexStr.Length % 2) != 0)
            {
                return null;
            }
            byte[] data = new byte[hexStr.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                if (!byte.TryParse(hexStr.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data[i]))
                {
                    return null;
                }
            }
            return data;
        }

        /// <summary>
        /// Upper-case hex with no separator, e.g. { 0x01, 0xAB } gives "01AB".
        /// </summary>
        public string GetStringFromBytes(byte[] data)
        {
            return GetStringFromBytes(data, string.Empty, false);
        }

        /// <summary>
        /// Upper-case hex with the delimiter between bytes, e.g. "01:AB" for ":"; reverse lists the
        /// bytes last to first.
        /// </summary>
        public string GetStringFromBytes(byte[] data, string delimiter, bool reverse)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(delimiter);
                }
                sb.Append(data[reverse ? (data.Length - 1 - i) : i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Byte number byteIndex of the value, 0 being the least significant.
        /// </summary>
        public byte GetByte32(uint value, byte byteIndex)
        {
            return (byte)(value >> (8 * byteIndex));
        }

        /// <summary>
        /// The byte shifted into byte position byteIndex of a 16-bit value, 0 being the low byte.
        /// </summary>
        public ushort SetByte16(byte value, int byteIndex)
        {
            return (ushort)(value << (8 * byteIndex));
        }

        /// <summary>
        /// Appends the bytes to data and advances index by their count; a null source sets dataErr.
        /// </summary>
        public void LoadDataBytes(ref List<byte> data, ref int index, byte[] srcData, ref bool dataErr)
        {
            if (srcData == null)
            {
                dataErr = true;
                return;
            }
            data.AddRange(srcData);
            index += srcData.Length;
        }
    }
}
