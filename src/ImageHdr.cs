/*
 * Defines the data shapes of two firmware image formats: the BIM header with its nested info,
 * version, segment and signature classes, and the MCUBoot header. The classes hold only fields,
 * defaults, constants and enums, except for the MCUBoot Version property, which packs and unpacks
 * ih_ver. They are marked Serializable so the runtime serializer can copy them.
 */
using System;
using System.Collections.Generic;

namespace BTool
{
    /// <summary>
    /// Field layout of the BIM image header. Binary reading and writing are done by
    /// ImageHdrUtils, not by this class.
    /// </summary>
    [Serializable()]
    public class ImageHdr
    {
        /// <summary>
        /// Sizes in bytes for the fixed-length arrays below; imageId, signerInfo and signature are
        /// allocated with them.
        /// </summary>
        public const uint ImageIdLength = 8;
        public const uint CrcLength = 4;
        public const uint SignerInfoLength = 8;
        public const uint SignatureLength = 64;

        // Image Header
        public uint crc;
        public byte bimVersion;
        public byte metadataVersion;
        public uint imageValidation;
        public uint length;
        /// <summary>
        /// Defaults to all bits set (0xFFFFFFFF) until an actual entry address is stored.
        /// </summary>
        public uint entryAddr = uint.MaxValue;
        public uint endAddr;
        public ushort headerLen;
        public ushort rfu;

        public byte[] imageId = new byte[ImageIdLength];
        public VersionInfo versionInfo = new VersionInfo();

        /// <summary>
        /// Left null until a segment list is assigned, so code that walks it must check first.
        /// </summary>
        public List<Segment> segmentsList;

        public ImageInfo imageInfo = new ImageInfo();
        public ushort wirelessTech = (ushort)WirelessTech.BLE;

        public enum ImageValidation
        {
            Run_Target_Application = 0,
            Run_User_Application = 1
        }

        [Serializable()]
        public class ImageInfo
        {
            // Copy Status : 1 byte
            public byte copyStatus = (byte)CopyStatus.No_Action_Needed;

            // Crc Status : 1 byte
            public byte crcStatus = (byte)CrcStatus.Not_Calculated_Yet;
            /// <summary>
            /// Two bits wide, enough to hold every CrcStatus value (3, 2 and 0).
            /// </summary>
            public const byte CrcStatusMask = 0x3;

            // Image Type : 1 byte
            public byte imageType = (byte)ImageType.Application_And_Stack_Combined;

            // Image Number : 1 byte
            public byte imageNumber = 0xff;


            public enum CopyStatus
            {
                No_Action_Needed = 0xff,
                Copy_To_On_Chip_Flash = 0xfe,
                Image_Copied = 0xfc
            }

            public enum CrcStatus
            {
                Not_Calculated_Yet = 3,
                CRC_Valid = 2,
                CRC_Invalid = 0
            };

            public enum ImageType
            {
                Persistent_Application = 0,
                Application_Only_Image = 1,
                Stack = 2,
                Application_And_Stack_Combined = 3,
                Network_Processor = 4,
                BLE_Factory_Image = 5,
                BIM = 6,
                Application_with_Stack_as_Library = 7
            };          
        }

        public enum WirelessTech
        {
            BLE = 0x0001,
            TIMAC_Sub_1G_15_4 = 0x0002,
            TIMAC_2_4G = 0x0004,
            Zigbee = 0x0008,
            RF4CE = 0x0010,
            Thread = 0x0020,
            EasyLink = 0x0080,
            Reserved = 0xff80
        }

        public enum SegmentType
        {
            EndOfSegment = 0xff,
            BoundaryInfo = 0x00,
            ContiguousImage = 0x01,
            NonContiguousImage = 0x02,
            SecurityImage = 0x03,
            RFU = 0x7e
        }

        [Serializable()]
        public class VersionInfo
        {
            public byte stackMinor;
            public byte stackMajor;
            public byte appMinor;
            public byte appMajor;

            /// <summary>
            /// Split a byte into two four-bit digits, e.g. 0x25 gives (0x25 &amp; 0xf0) &gt;&gt; 4
            /// = 2 and 0x25 &amp; 0x0f = 5.
            /// </summary>
            public const byte LowerDigitMask = 0x0f;
            public const byte UpperDigitMask = 0xf0;
            public const byte UpperDigitShift = 4;
        }

        [Serializable()]
        public class Segment
        {
            public SegmentInfo segmentInfo = new SegmentInfo();
            /// <summary>
            /// Typed as object, so any reader has to cast it to the class it expects for the
            /// segment.
            /// </summary>
            public object segmentData;
        }
        [Serializable()]
        public class SegmentInfo
        {
            /// <summary>
            /// Starts as EndOfSegment (0xff) until a real type is set.
            /// </summary>
            public byte segmentType = (byte)SegmentType.EndOfSegment;
            public uint payloadLength;
            public ushort wirelessTech = (ushort)WirelessTech.BLE;

            public byte rfu = 0xff;
        }

        [Serializable()]
        public class BoundaryInfo
        {
            public uint stackEntryAddr = uint.MaxValue;
            public uint icallStack0Addr = uint.MaxValue;
            public uint ramStartAddr = uint.MaxValue;
            public uint ramEndAddr = uint.MaxValue;
        }

        [Serializable()]
        public class ContiguousImage
        {
            public uint startAddr = uint.MaxValue;
            public byte[] image = new byte[0];
        }

        [Serializable()]
        public class NonContiguousImage
        {
            public uint crc;
            public uint startAddr = uint.MaxValue;
            public byte[] image = new byte[0];
        }

        [Serializable()]
        public class SecurityInfo
        {
            public Signature signature = new Signature();
        }

        [Serializable()]
        public class Signature
        {
            public byte version;
            public uint timeStampCounter;

            public SignatureInfo signatureInfo = new SignatureInfo();
        }

        [Serializable()]
        public class SignatureInfo
        {
            public byte[] signerInfo = new byte[SignerInfoLength];
            public byte[] signature = new byte[SignatureLength];
        }
    }

    [Serializable()]
    public class ImageHdrMCUBoot
    {
        /* Image header, tells that is MCUBoot image*/
        public uint ih_magic;
        /* Image load address*/
        public uint ih_load_addr;
        /* Image header size*/
        public ushort ih_hdr_size;
        /* Size of a TLV area protected by a signature*/
        public ushort ih_protect_tlv_size;
        /* Size of image body*/
        public uint ih_img_size;
        /* Image flags*/
        public uint ih_flags;
        /* Version of the image. Consists of Major, Minor, Stack revision and BuildID*/
        public ulong ih_ver;
        public uint pad1;
        public uint totalSize;
        /// <summary>
        /// Byte array with no default, so it stays null until assigned.
        /// </summary>
        public byte[] payload;

        /// <summary>
        /// Decode MCU boot version.
        /// </summary>
        /// <value>The version.</value>
        public Tuple<byte, byte, UInt16, UInt32> Version
        {
            get
            {
                // All values little endian
                var ih_ver_major = (byte)(ih_ver & 0xff);
                var ih_ver_minor = (byte)((ih_ver & 0xff00) >> 8);
                var ih_ver_stackrev = (UInt16)((ih_ver & 0xffff0000) >> 16);
                var ih_ver_buildid = (UInt32)((ih_ver & 0xffffffff00000000) >> 32);

                return Tuple.Create(ih_ver_major, ih_ver_minor, ih_ver_stackrev, ih_ver_buildid);
            }
            // This is the inverse of the getter; each item fits its bit range, so the same tuple
            // comes back on the next get, e.g. (1, 2, 3, 5) stores 0x0000000500030201.
            set
            {
                // All values little endian
                ih_ver = value.Item1 | ((ulong)value.Item2 << 8) |
                     ((ulong)value.Item3 << 16) | ((ulong)value.Item4 << 32);
            }
        }
    }
}
