using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using MsgBox = GaldaRo.MsgBox;

namespace BTool
{
    /// <summary>
    /// Parses and writes segmented OAD images and MCUBoot images, and converts header fields to
    /// display text. Errors are shown to the user and logged on the device form rather than thrown.
    /// </summary>
    public class ImageHdrUtils
    {
        // module name used in message box
        private const string moduleName = "ImageHdrUtils";

        public uint imageHdrLength;
        private uint segmentInfoLength;
        private uint boundaryInfoLength;
        private uint contiguousImageLength;
        private uint nonContiguousImageLength;
        private uint securityInfoLength;

        private Forms.DeviceForm devForm;

        private GaldaRo.DisplayUtils displayUtils = new GaldaRo.DisplayUtils();
        private DisplayCmn displayCmn = new DisplayCmn();

        // create MsgBox object
        private MsgBox msgBox = new MsgBox();


        /// <summary>
        /// Private, so every instance gets a DeviceForm for messages and has its lengths computed.
        /// </summary>
        private ImageHdrUtils()
        {
        }

        public ImageHdrUtils(Forms.DeviceForm deviceForm)
        {
            devForm = deviceForm;
            // save length of header sections
            imageHdrLength = ImageHdrLength();
            segmentInfoLength = SegmentInfoLength();
            // Each segment length includes the segment info that precedes it. This matches how
            // Read subtracts a whole segment at a time.
            boundaryInfoLength = BoundaryInfoLength() + segmentInfoLength;
            contiguousImageLength = ContiguousImageLength() + segmentInfoLength;
            nonContiguousImageLength = NonContiguousImageLength() + segmentInfoLength;
            // Measured with isHeader true and update false, so no signing happens during
            // construction. That write still needs non-null signerInfo and signature arrays in a
            // new SecurityInfo, or BinaryWriter throws.
            securityInfoLength = SecurityInfoLength() + segmentInfoLength;
        }


        // convert wireless technology value to a string
        public string GetWirelessTechStr(ushort wirelessTech)
        {
            string strWirelessTech = string.Empty;
            Type enumType = typeof(ImageHdr.WirelessTech);

            // Zero has its own "not set" text. The loop below skips zero-valued members, so it
            // would produce an empty string for zero.
            if (wirelessTech == 0)
            {
                // None wireless technology, display as not set
                strWirelessTech = displayCmn.GetBitMaskNotSetStr(enumType);
            }
            else
            {
                // convert flag based enum to a string
                Array values = Enum.GetValues(enumType);
                System.Text.StringBuilder strBld = new System.Text.StringBuilder(strWirelessTech);
                foreach (var value in values)
                {
                    ushort enumValue = (ushort)(ImageHdr.WirelessTech)value;
                    if (enumValue != 0)
                    {
                        // A multi-bit member is listed only when all its bits are set. Bits that
                        // belong to no member are ignored silently.
                        if ((wirelessTech & enumValue) == enumValue)
                        {
                            if (strBld.Length > 0)
                            {
                                // add space between entries
                                strBld.Append(" ");
                            }
                            strBld.Append(((ImageHdr.WirelessTech)enumValue).ToString());
                        }
                    }
                } // END - foreach (var value in values)
                strWirelessTech = strBld.ToString();

                // see if wireless technology is not recognized
                if (string.IsNullOrEmpty(strWirelessTech))
                {
                    strWirelessTech = displayCmn.GetUnknownResultStr(enumType);
                }
            } // END - else

            return strWirelessTech;
        } // END - public string GetWirelessTechStr(ushort wirelessTech)


        // convert copy status value to a string
        public string GetCopyStatusStr(byte copyStatus)
        {
            ImageHdr.ImageInfo.CopyStatus enumValue = (ImageHdr.ImageInfo.CopyStatus)copyStatus;
            string copyStatusStr = displayUtils.ConvertEnumToText(enumValue.ToString(), true);

            // see if copy status value can not be converted from enum
            Type enumType = typeof(ImageHdr.ImageInfo.CopyStatus);
            // Casting any byte to the enum never fails. IsDefined is what catches values with no
            // name.
            if (!Enum.IsDefined(enumType, enumValue))
            {
                // not recognized string
                copyStatusStr = displayCmn.GetUnknownResultStr(enumType, enumValue.ToString());
            } // END - if

            return copyStatusStr;
        } // END - public string GetCopyStatusStr(byte copyStatus)


        // convert CRC status value to a string
        public string GetCrcStatusStr(byte crcStatus)
        {
            ImageHdr.ImageInfo.CrcStatus enumValue = (ImageHdr.ImageInfo.CrcStatus)crcStatus;
            string crcStatusStr = displayUtils.ConvertEnumToText(enumValue.ToString(), true);

            // see if CRC status value can not be converted from enum
            Type enumType = typeof(ImageHdr.ImageInfo.CrcStatus);
            if (!Enum.IsDefined(enumType, enumValue))
            {
                // not recognized string
                crcStatusStr = displayCmn.GetUnknownResultStr(enumType, enumValue.ToString());
            } // END - if

            return crcStatusStr;
        } // END - public string GetCrcStatusStr(byte crcStatus)


        // convert image type value to a string
        public string GetImageTypeStr(byte imageType)
        {
            string imageTypeStr = "";
            switch (imageType)
            {
                case (byte)ImageHdr.ImageInfo.ImageType.Persistent_Application:
                    imageTypeStr = "Persistent App Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.Application_Only_Image:
                    imageTypeStr = "User App Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.Stack:
                    imageTypeStr = "Protocol Stack Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.Application_And_Stack_Combined:
                    imageTypeStr = "Merged App + Protocol Stack Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.Network_Processor:
                    imageTypeStr = "Network Processor Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.BLE_Factory_Image:
                    imageTypeStr = "Factory Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.BIM:
                    imageTypeStr = "BIM Image";
                    break;
                case (byte)ImageHdr.ImageInfo.ImageType.Application_with_Stack_as_Library:
                    imageTypeStr = "App + Protocol Stack as Library Image";
                    break;
                default:
                    // Values not named above fall into fixed ranges: 16 to 31 are user data, and
                    // 32 to 63 are host processor images. Everything else is Reserved, including
                    // unnamed values below 16.
                    if ((imageType >= 16) && (imageType <= 31))
                    {
                        imageTypeStr = "User Data";
                    }
                    else if ((imageType >= 32) && (imageType <= 63))
                    {
                        imageTypeStr = "Host Processor Image";
                    }
                    else
                    {
                        imageTypeStr = "Reserved";
                    }
                    break;
            } // END - switch

            return imageTypeStr;
        } // END - public string GetImageTypeStr(byte imageType)

        // convert image validation value to a string
        public string GetImageValidationStr(uint imageValidation)
        {
            string imageValidationStr = string.Empty;
            Type enumType = typeof(ImageHdr.ImageValidation);

            // convert flag based enum to a string
            Array values = Enum.GetValues(enumType);
            System.Text.StringBuilder strBld = new System.Text.StringBuilder(imageValidationStr);
            foreach (var value in values)
            {
                uint enumValue = (uint)(ImageHdr.ImageValidation)value;
                if (enumValue != 0)
                {
                    // Same flag matching as GetWirelessTechStr, but zero is not handled separately
                    // here. A zero value ends up as the unknown-result text.
                    if ((imageValidation & enumValue) == enumValue)
                    {
                        if (strBld.Length > 0)
                        {
                            // add space between entries
                            strBld.Append(" ");
                        }
                        strBld.Append(((ImageHdr.ImageValidation)enumValue).ToString());
                    }
                }
            } // END - foreach (var value in values)
            imageValidationStr = strBld.ToString();

            // see if image validation is not recognized
            if (string.IsNullOrEmpty(imageValidationStr))
            {
                imageValidationStr = displayCmn.GetUnknownResultStr(enumType);
            }

            return imageValidationStr;
        } // END - public string GetImageValidationStr(uint imageValidation)


        // convert segment type value to a string
        public string GetSegmentTypeStr(byte segmentType)
        {
            ImageHdr.SegmentType enumValue = (ImageHdr.SegmentType)segmentType;
            string segmentTypeStr = displayUtils.ConvertEnumToText(enumValue.ToString(), true);

            // see if segment type value can not be converted from enum
            Type enumType = typeof(ImageHdr.SegmentType);
            if (!Enum.IsDefined(enumType, enumValue))
            {
                // not recognized string
                segmentTypeStr = displayCmn.GetUnknownResultStr(enumType, enumValue.ToString());
            } // END - if

            return segmentTypeStr;
        } // END - public string GetSegmentTypeStr(byte segmentType)


        // read file into Image structure
        public bool Read(BinaryReader brImage, ref Image image, string imageFilename)
        {
            bool retVal = true;

            string sectionName = string.Empty;
            try
            {
                // read image header
                sectionName = "Image Header";
                Read(brImage, ref image.imageHdr);

                // see if segments exist
                int segmentsLength = (int)(image.imageHdr.length - imageHdrLength);
                if (segmentsLength > 0)
                {
                    // set list for saving segments
                    image.imageHdr.segmentsList = new List<ImageHdr.Segment>();

                    // Each pass consumes one segment and subtracts its size, worked out locally.
                    // The loop ends once the running total reaches zero or below, even part way
                    // through a segment. The payloadLength field is not used here for the
                    // non-image segments.
                    while (segmentsLength > 0)
                    {
                        // segments still exist, read them
                        uint segmentLength = 0;
                        ImageHdr.Segment segment = new ImageHdr.Segment();
                        // segment info starts every segment
                        Read(brImage, ref segment.segmentInfo);
                        switch (segment.segmentInfo.segmentType)
                        {
                            case (byte)ImageHdr.SegmentType.BoundaryInfo:
                                // read boundary info
                                sectionName = "Segment - Boundary Info";
                                ImageHdr.BoundaryInfo boundaryInfo = new ImageHdr.BoundaryInfo();
                                Read(brImage, ref boundaryInfo);
                                segment.segmentData = boundaryInfo;
                                segmentLength = boundaryInfoLength;
                                break;
                            case (byte)ImageHdr.SegmentType.ContiguousImage:
                                // read contiguous image
                                sectionName = "Segment - Contiguous Image";
                                ImageHdr.ContiguousImage contiguousImage = new ImageHdr.ContiguousImage();
                                Read(brImage, segment, ref contiguousImage);
                                segment.segmentData = contiguousImage;
                                // Size equals segment info plus startAddr plus the number of image
                                // bytes actually read. If the file was short, fewer bytes than
                                // payloadLength were consumed, and the totals stop matching the
                                // header's length field.
                                segmentLength = contiguousImageLength + (uint)contiguousImage.image.Length;
                                break;
                            case (byte)ImageHdr.SegmentType.NonContiguousImage:
                                // read non contiguous image
                                sectionName = "Segment - Non Contiguous Image";
                                ImageHdr.NonContiguousImage nonContiguousImage = new ImageHdr.NonContiguousImage();
                                Read(brImage, segment, ref nonContiguousImage);
                                segment.segmentData = nonContiguousImage;
                                // Same as the contiguous case, with the trailing CRC counted in
                                // nonContiguousImageLength.
                                segmentLength = nonContiguousImageLength + (uint)nonContiguousImage.image.Length;
                                break;
                            case (byte)ImageHdr.SegmentType.SecurityImage:
                                // read security info
                                sectionName = "Segment - Security";
                                ImageHdr.SecurityInfo securityInfo = new ImageHdr.SecurityInfo();
                                Read(brImage, ref securityInfo);
                                segment.segmentData = securityInfo;
                                segmentLength = securityInfoLength;
                                break;
                            case (byte)ImageHdr.SegmentType.EndOfSegment:
                                sectionName = "Segment - End Of Segment";
                                // End Of Segment carries no data, so only its segment info is
                                // counted. Later segments are still read if length says more bytes
                                // remain.
                                segmentLength = segmentInfoLength;
                                break;
                            default:
                                // An unknown type makes the rest of the stream impossible to
                                // follow, so the read stops. Segments already parsed stay in the
                                // list.
                                sectionName = "Segment - Unknown Segment Id 0x" + segment.segmentInfo.segmentType.ToString("X2") + Environment.NewLine;
                                string errStr = "Error Reading Image" + Environment.NewLine;
                                if (!(string.IsNullOrEmpty(imageFilename)))
                                {
                                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                                }
                                errStr += "Position = 0x" + brImage.BaseStream.Position.ToString("X") + Environment.NewLine
                                    + sectionName;
                                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, MsgBox.MsgTypes.Error, errStr, moduleName);
                                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                                retVal = false;
                                break;
                        } // END - switch (segment.segmentInfo.segmentType)

                        // Leaves before Add, so a failed segment is never stored.
                        if (!retVal)
                        {
                            break;
                        }
                        // save segment in image list
                        image.imageHdr.segmentsList.Add(segment);

                        // jump to next segment
                        segmentsLength -= (int)segmentLength;
                    } // END - while (segmentsLength > 0)
                }
            }
            catch (Exception ex)
            {
                string errStr = "Error Reading Image" + Environment.NewLine;
                if (!(string.IsNullOrEmpty(imageFilename)))
                {
                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                }
                errStr += "Position = 0x" + brImage.BaseStream.Position.ToString("X") + Environment.NewLine
                    + sectionName;
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errStr, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                retVal = false;
            }

            // return read status
            return retVal;

        } // END - public bool Read(BinaryReader brImage, ref Image image)



        // read MCUBoot file into Image structure
        public bool Read(BinaryReader brImage, ref ImageMCUBoot image, string imageFilename)
        {
            bool retVal = true;

            string sectionName = string.Empty;
            try
            {
                // read image header
                sectionName = "Image Header";
                // MCUBoot images are read as one header plus the raw payload, with no segment
                // parsing.
                Read(brImage, ref image.imageHdr);
            }
            catch (Exception ex)
            {
                string errStr = "Error Reading Image" + Environment.NewLine;
                if (!(string.IsNullOrEmpty(imageFilename)))
                {
                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                }
                errStr += "Position = 0x" + brImage.BaseStream.Position.ToString("X") + Environment.NewLine
                    + sectionName;
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errStr, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                retVal = false;
            }

            // return read status
            return retVal;

        } // END - public bool Read(BinaryReader brImage, ref ImageMCUBoot image, string imageFilename)


        // read image header from a file
        public void Read(BinaryReader brImage, ref ImageHdr imageHdr)
        {
            // Field order and widths must match Write exactly, since the lengths are derived from
            // Write. BinaryReader reads little-endian.
            imageHdr.imageId = brImage.ReadBytes((int)ImageHdr.ImageIdLength);
            imageHdr.crc = brImage.ReadUInt32();
            imageHdr.bimVersion = brImage.ReadByte();
            imageHdr.metadataVersion = brImage.ReadByte();
            imageHdr.wirelessTech = brImage.ReadUInt16();
            Read(brImage, ref imageHdr.imageInfo);
            imageHdr.imageValidation = brImage.ReadUInt32();
            imageHdr.length = brImage.ReadUInt32();
            imageHdr.entryAddr = brImage.ReadUInt32();
            Read(brImage, ref imageHdr.versionInfo);
            imageHdr.endAddr = brImage.ReadUInt32();
            imageHdr.headerLen = brImage.ReadUInt16();
            imageHdr.rfu = brImage.ReadUInt16();
        }


        // read MCUBoot image header from a file
        public void Read(BinaryReader brImage, ref ImageHdrMCUBoot imageHdr)
        {
            // Upper bound on the whole file length, 0x200000 bytes (2 MiB). It also keeps the int
            // cast in ReadBytes below from going negative.
            const uint maxImageSize = 0x200000;

            imageHdr.ih_magic = brImage.ReadUInt32();
            if (imageHdr.ih_magic != ImageFile.McuBootImageMagic)
            {
                throw new Exception("magic number is wrong");
            }

            imageHdr.ih_load_addr = brImage.ReadUInt32();
            imageHdr.ih_hdr_size = brImage.ReadUInt16();
            imageHdr.ih_protect_tlv_size = brImage.ReadUInt16();
            imageHdr.ih_img_size = brImage.ReadUInt32();
            imageHdr.ih_flags = brImage.ReadUInt32();
            imageHdr.ih_ver = brImage.ReadUInt64();
            imageHdr.pad1 = brImage.ReadUInt32();

            // Jumps past the header and image body to the TLV area. This assumes ih_hdr_size
            // counts from the start of the file, since the seek is from SeekOrigin.Begin. Example:
            // with ih_hdr_size 0x20 and ih_img_size 0x1000, the TLV magic is read at offset
            // 0x1020.
            brImage.BaseStream.Seek(imageHdr.ih_img_size + imageHdr.ih_hdr_size, SeekOrigin.Begin);

            ushort tlvMagic = brImage.ReadUInt16();
            // Two TLV magic values are accepted. Any other value aborts the read, and the catch in
            // the calling Read reports it.
            if (tlvMagic != 0x6907 && tlvMagic != 0x6908)
            {
                throw new Exception(string.Format("TLV magic number is wrong (0x{0:x})", tlvMagic));
            }

            ushort blobsSpace = brImage.ReadUInt16();

            // This is the smallest file length the header claims. It is the header plus the body
            // plus the TLV area length read just above. All three are unsigned, so a corrupt
            // header can wrap the sum around to a small value.
            UInt32 expectedImageSize = imageHdr.ih_img_size + imageHdr.ih_hdr_size + blobsSpace;

            // The size check is against the whole stream length, not the remaining bytes. Files
            // with trailing data pass the check as long as they stay under maxImageSize.
            imageHdr.totalSize = (uint)brImage.BaseStream.Length;
            if (imageHdr.totalSize < expectedImageSize)
            {
                throw new Exception(string.Format("Image payload is smaller then predicted minimum. {0} vs {1}",
                    imageHdr.totalSize, expectedImageSize));
            }
            else if (imageHdr.totalSize > maxImageSize)
            {
                throw new Exception(string.Format("Image payload is larger then allowed maximum. {0} vs {1}",
                    imageHdr.totalSize, maxImageSize));
            }

            // Rewinds to the start so the payload holds the entire file, header included. Write
            // for ImageHdrMCUBoot depends on this: it skips the first header-sized bytes of
            // payload.
            brImage.BaseStream.Seek(0, SeekOrigin.Begin);
            //We have to read whole payload due to the fact, that signature is performed on whole payload basis
            imageHdr.payload = brImage.ReadBytes((int)imageHdr.totalSize);
        }


        // read image info from a file
        public void Read(BinaryReader brImage, ref ImageHdr.ImageInfo imageInfo)
        {
            imageInfo.copyStatus = brImage.ReadByte();
            imageInfo.crcStatus = brImage.ReadByte();
            imageInfo.imageType = brImage.ReadByte();
            imageInfo.imageNumber = brImage.ReadByte();
        }


        // read version info from a file
        public void Read(BinaryReader brImage, ref ImageHdr.VersionInfo versionInfo)
        {
            versionInfo.stackMinor = brImage.ReadByte();
            versionInfo.stackMajor = brImage.ReadByte();
            versionInfo.appMinor = brImage.ReadByte();
            versionInfo.appMajor = brImage.ReadByte();
        }


        // read segment info from a file
        public void Read(BinaryReader brImage, ref ImageHdr.SegmentInfo segmentInfo)
        {
            segmentInfo.segmentType = brImage.ReadByte();
            segmentInfo.wirelessTech = brImage.ReadUInt16();
            segmentInfo.rfu = brImage.ReadByte();
            segmentInfo.payloadLength = brImage.ReadUInt32();
        }


        // read boundary info from a file
        public void Read(BinaryReader brImage, ref ImageHdr.BoundaryInfo boundaryInfo)
        {
            boundaryInfo.stackEntryAddr = brImage.ReadUInt32();
            boundaryInfo.icallStack0Addr = brImage.ReadUInt32();
            boundaryInfo.ramStartAddr = brImage.ReadUInt32();
            boundaryInfo.ramEndAddr = brImage.ReadUInt32();
        }


        // read contiguous image from a file
        public void Read(BinaryReader brImage, ImageHdr.Segment segment, ref ImageHdr.ContiguousImage contiguousImage)
        {
            contiguousImage.startAddr = brImage.ReadUInt32();
            // calculate length of image
            int imageLength = (int)(segment.segmentInfo.payloadLength - contiguousImageLength);
            // Only warns. ReadBytes then returns whatever bytes remain, so a short image is stored
            // shorter than declared.
            CheckImageLength(brImage, imageLength, "Contiguous");
            // read contiguous image
            contiguousImage.image = brImage.ReadBytes(imageLength);
        }


        // read non contiguous image from a file
        public void Read(BinaryReader brImage, ImageHdr.Segment segment, ref ImageHdr.NonContiguousImage nonContiguousImage)
        {
            nonContiguousImage.startAddr = brImage.ReadUInt32();
            // calculate length of image
            int imageLength = (int)(segment.segmentInfo.payloadLength - nonContiguousImageLength);
            CheckImageLength(brImage, imageLength, "NonContiguous");
            // read non contiguous image
            nonContiguousImage.image = brImage.ReadBytes(imageLength);
            // If the image was short, the stream is at its end here and ReadUInt32 throws
            // EndOfStreamException. The outer Read catches it.
            nonContiguousImage.crc = brImage.ReadUInt32();
        }


        // read security info from a file
        public void Read(BinaryReader brImage, ref ImageHdr.SecurityInfo securityInfo)
        {
            securityInfo.signature.version = brImage.ReadByte();
            securityInfo.signature.timeStampCounter = brImage.ReadUInt32();
            securityInfo.signature.signatureInfo.signerInfo = brImage.ReadBytes((int)ImageHdr.SignerInfoLength);
            securityInfo.signature.signatureInfo.signature = brImage.ReadBytes((int)ImageHdr.SignatureLength);
        }


        // see if remaining bytes in reader is at least the number of bytes to be read
        public void CheckImageLength(BinaryReader brImage, int bytes2Read, string imageName)
        {
            // determine number of bytes left in reader
            int readerRemaining = (int)(brImage.BaseStream.Length - brImage.BaseStream.Position);

            // see if reader has enough bytes to read
            if (bytes2Read > readerRemaining)
            {
                // build message and display
                string errStr = imageName + " Image Does Not Have Enough Bytes Available" + Environment.NewLine
                    + "Expected Length = 0x" + bytes2Read.ToString("X8") + Environment.NewLine
                    + "Remaining Bytes = 0x" + readerRemaining.ToString("X8") + Environment.NewLine
                    + "Image Stored Using Remaining Bytes" + Environment.NewLine;
                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, MsgBox.MsgTypes.Warning, errStr, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
            }
        } // END - public void CheckImageLength(BinaryReader brImage, int bytes2Read, string imageName)


        // write Image structure into file
        public bool Write(BinaryWriter bwImage, Image image, string imageFilename, bool excludeFieldsForResign = false)
        {
            bool retVal = true;

            string sectionName = string.Empty;
            try
            {
                // write image header
                sectionName = "Image Header";
                Write(bwImage, image.imageHdr, excludeFieldsForResign);

                // see if image has segments
                if (image.imageHdr.segmentsList != null && image.imageHdr.segmentsList.Count > 0)
                {
                    foreach (ImageHdr.Segment segment in image.imageHdr.segmentsList)
                    {
                        // write segment info
                        Write(bwImage, segment.segmentInfo);
                        // write data
                        switch (segment.segmentInfo.segmentType)
                        {
                            case (byte)ImageHdr.SegmentType.BoundaryInfo:
                                // write boundary info
                                sectionName = "Segment - Boundary Info";
                                ImageHdr.BoundaryInfo boundaryInfo = (ImageHdr.BoundaryInfo)segment.segmentData;
                                Write(bwImage, boundaryInfo);
                                break;
                            case (byte)ImageHdr.SegmentType.ContiguousImage:
                                // write contiguous image
                                sectionName = "Segment - Contiguous Image";
                                ImageHdr.ContiguousImage contiguousImage = (ImageHdr.ContiguousImage)segment.segmentData;
                                Write(bwImage, contiguousImage);
                                break;
                            case (byte)ImageHdr.SegmentType.NonContiguousImage:
                                // write non contiguous image
                                sectionName = "Segment - Non Contiguous Image";
                                ImageHdr.NonContiguousImage nonContiguousImage = (ImageHdr.NonContiguousImage)segment.segmentData;
                                Write(bwImage, nonContiguousImage);
                                break;
                            case (byte)ImageHdr.SegmentType.SecurityImage:
                                // write security image
                                sectionName = "Segment - Security";
                                ImageHdr.SecurityInfo securityInfo = (ImageHdr.SecurityInfo)segment.segmentData;
                                // isHeader true and update false: the stored signer info and
                                // signature are written as they are, with no re-signing.
                                Write(bwImage, securityInfo, null, true, false, excludeFieldsForResign);
                                break;
                            case (byte)ImageHdr.SegmentType.EndOfSegment:
                                sectionName = "Segment - End Of Segment";
                                break;
                            default:
                                // Stops writing when it reaches an unknown segment. The output
                                // file is left partly written, with the header and earlier
                                // segments only.
                                sectionName = "Segment - Unknown Segment Id 0x" + segment.segmentInfo.segmentType.ToString("X2");
                                string errStr = "Error Reading Image File" + Environment.NewLine;
                                if (!(string.IsNullOrEmpty(imageFilename)))
                                {
                                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                                }
                                errStr += "Position = 0x" + bwImage.BaseStream.Position.ToString("X") + Environment.NewLine
                                    + sectionName;
                                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, MsgBox.MsgTypes.Error, errStr, moduleName);
                                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                                retVal = false;
                                break;
                        } // END - switch (segment.segmentType)

                        if (!retVal)
                        {
                            break;
                        }
                    } // END - foreach (ImageHdr.Segment segment in image.imageHdr.segmentsList)
                } // END if (image.imageHdr.segmentsList != null && image.imageHdr.segmentsList.Count > 0)
            }
            catch (Exception ex)
            {
                string errStr = "Error Writing Image" + Environment.NewLine;
                if (!(string.IsNullOrEmpty(imageFilename)))
                {
                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                }
                errStr += "Position = 0x" + bwImage.BaseStream.Position.ToString("X") + Environment.NewLine
                    + sectionName;
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errStr, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                retVal = false;
            }

            return retVal;

        } // END - public bool Write(BinaryWriter bwImage, Image image)

        // write Image structure into file
        public bool Write(BinaryWriter bwImage, ImageMCUBoot image, string imageFilename, bool excludeFieldsForResign = false)
        {
            bool retVal = true;

            string sectionName = string.Empty;
            try
            {
                // write image header
                sectionName = "Image Header";
                Write(bwImage, image.imageHdr, excludeFieldsForResign);
            }
            catch (Exception ex)
            {
                string errStr = "Error Writing Image" + Environment.NewLine;
                if (!(string.IsNullOrEmpty(imageFilename)))
                {
                    errStr += "Filename = " + imageFilename + Environment.NewLine;
                }
                errStr += "Position = 0x" + bwImage.BaseStream.Position.ToString("X") + Environment.NewLine
                    + sectionName;
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errStr, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                retVal = false;
            }

            return retVal;

        } // END - public bool Write(BinaryWriter bwImage, ImageMCUBoot image)


        // write image header file
        public void Write(BinaryWriter bwImage, ImageHdr imageHdr, bool excludeFieldsForResign = false)
        {
            // For resigning, imageId and crc are left out, and copyStatus and crcStatus are
            // skipped inside the ImageInfo write. This gives a byte sequence without those fields.
            if (!excludeFieldsForResign)
            {
                bwImage.Write(imageHdr.imageId);
                bwImage.Write(imageHdr.crc);
            }
            bwImage.Write(imageHdr.bimVersion);
            bwImage.Write(imageHdr.metadataVersion);
            bwImage.Write(imageHdr.wirelessTech);
            Write(bwImage, imageHdr.imageInfo, excludeFieldsForResign);
            bwImage.Write(imageHdr.imageValidation);
            bwImage.Write(imageHdr.length);
            bwImage.Write(imageHdr.entryAddr);
            Write(bwImage, imageHdr.versionInfo);
            bwImage.Write(imageHdr.endAddr);
            bwImage.Write(imageHdr.headerLen);
            bwImage.Write(imageHdr.rfu);
        }


        // write MCUBoot image header file
        public void Write(BinaryWriter bwImage, ImageHdrMCUBoot imageHdr, bool excludeFieldsForResign = false)
        {
            long offset = bwImage.BaseStream.Position;

            bwImage.Write(imageHdr.ih_magic);
            bwImage.Write(imageHdr.ih_load_addr);
            bwImage.Write(imageHdr.ih_hdr_size);
            bwImage.Write(imageHdr.ih_protect_tlv_size);
            bwImage.Write(imageHdr.ih_img_size);
            bwImage.Write(imageHdr.ih_flags);
            bwImage.Write(imageHdr.ih_ver);
            bwImage.Write(imageHdr.pad1);

            // offset becomes the number of header bytes just written: 4+4+2+2+4+4+8+4 = 32. The
            // payload starts with those same 32 bytes because Read reloads it from offset 0. So
            // only the rest of the payload is copied, which keeps the header from being written
            // twice.
            offset = bwImage.BaseStream.Position - offset;

            // If the payload is shorter than the header, the count goes negative and BinaryWriter
            // throws. The caller's catch reports that error.
            bwImage.Write(imageHdr.payload, (int)offset, imageHdr.payload.Length - (int)offset);
        }


        // write image info to a file
        public void Write(BinaryWriter bwImage, ImageHdr.ImageInfo imageInfo, bool excludeFieldsForResign = false)
        {
            if (!excludeFieldsForResign)
            {
                bwImage.Write(imageInfo.copyStatus);
                bwImage.Write(imageInfo.crcStatus);
            }
            bwImage.Write(imageInfo.imageType);
            bwImage.Write(imageInfo.imageNumber);
        }


        // write version info to a file
        public void Write(BinaryWriter bwImage, ImageHdr.VersionInfo versionInfo)
        {
            bwImage.Write(versionInfo.stackMinor);
            bwImage.Write(versionInfo.stackMajor);
            bwImage.Write(versionInfo.appMinor);
            bwImage.Write(versionInfo.appMajor);
        }


        // write segment info to a file
        public void Write(BinaryWriter bwImage, ImageHdr.SegmentInfo segmentInfo)
        {
            bwImage.Write(segmentInfo.segmentType);
            bwImage.Write(segmentInfo.wirelessTech);
            bwImage.Write(segmentInfo.rfu);
            bwImage.Write(segmentInfo.payloadLength);
        }


        // write boundary info to a file
        public void Write(BinaryWriter bwImage, ImageHdr.BoundaryInfo boundaryInfo)
        {
            bwImage.Write(boundaryInfo.stackEntryAddr);
            bwImage.Write(boundaryInfo.icallStack0Addr);
            bwImage.Write(boundaryInfo.ramStartAddr);
            bwImage.Write(boundaryInfo.ramEndAddr);
        }


        // write contiguous image to a file
        public void Write(BinaryWriter bwImage, ImageHdr.ContiguousImage contiguousImage)
        {
            bwImage.Write(contiguousImage.startAddr);
            bwImage.Write(contiguousImage.image);
        }


        // write non contiguous image to a file
        public void Write(BinaryWriter bwImage, ImageHdr.NonContiguousImage nonContiguousImage)
        {
            bwImage.Write(nonContiguousImage.startAddr);
            bwImage.Write(nonContiguousImage.image);
            bwImage.Write(nonContiguousImage.crc);
        }


        // write security info to a file
        public void Write(BinaryWriter bwImage, ImageHdr.SecurityInfo securityInfo, MemoryStream ms = null, bool isHeader = false, bool update = false, bool excludeFieldsForResign = false)
        {
            if (ms == null)
            {
                ms = new MemoryStream();
            }
            BinaryWriter bwsec = new BinaryWriter(ms);
            byte[] signerInfoVal = securityInfo.signature.signatureInfo.signerInfo;
            byte[] signatureVal = securityInfo.signature.signatureInfo.signature;
            //Write the signer info and signature only when the id does write any header(pservice uses these values)
            //or if update flag is true,
            if (!isHeader || update)
            {
                bwsec.Write(securityInfo.signature.version);
                bwsec.Write(securityInfo.signature.timeStampCounter);
                bwsec.Flush();
                // Reads key files by relative name, so they resolve against the process working
                // directory.
                signerInfoVal = BTool.Oad.SecSigner.GetSignerInfo("public.pem");
                signatureVal = BTool.Oad.SecSigner.GetECDsaSha64Signature(ms.ToArray(), "private.pem");
                // Without update, the fresh signer info and signature are written to the file but
                // not stored back in securityInfo.
                if (update)
                {
                    securityInfo.signature.signatureInfo.signerInfo = signerInfoVal;
                    securityInfo.signature.signatureInfo.signature = signatureVal;
                }
            }
            // version and timeStampCounter always come from securityInfo. Only signer info and
            // signature may be freshly computed.
            bwImage.Write(securityInfo.signature.version);
            bwImage.Write(securityInfo.signature.timeStampCounter);
            bwImage.Write(signerInfoVal);
            // When resigning, the 64-byte signature is left out. That makes the output the byte
            // sequence to be signed.
            if (!excludeFieldsForResign)
            {
                bwImage.Write(signatureVal);
            }
        } // END - public void Write(BinaryWriter bwImage, ImageHdr.SecurityInfo securityInfo)


        // determine length of image header
        private uint ImageHdrLength()
        {
            uint imageHdrSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local image header
                ImageHdr imageHdr = new ImageHdr();

                // write empty structure to the memory stream
                Write(bw, imageHdr);

                // save size of header
                imageHdrSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return imageHdrSize;
        } // END - public uint ImageHdrLength()


        // determine length of segment info
        private uint SegmentInfoLength()
        {
            uint segmentInfoSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local segment info
                ImageHdr.SegmentInfo segmentInfo = new ImageHdr.SegmentInfo();

                // write empty structure to the memory stream
                Write(bw, segmentInfo);

                // save size of header
                segmentInfoSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return segmentInfoSize;
        } // END - public uint SegmentInfoLength()


        // determine length of boundary info
        private uint BoundaryInfoLength()
        {
            uint boundaryInfoSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local boundary info
                ImageHdr.BoundaryInfo boundaryInfo = new ImageHdr.BoundaryInfo();

                // write empty structure to the memory stream
                Write(bw, boundaryInfo);

                // save size of header
                boundaryInfoSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return boundaryInfoSize;
        } // END - public uint BoundaryInfoLength()


        // determine length of contiguous Image
        private uint ContiguousImageLength()
        {
            uint contiguousImageSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local contiguous image
                ImageHdr.ContiguousImage contiguousImage = new ImageHdr.ContiguousImage();

                // write empty structure to the memory stream
                Write(bw, contiguousImage);

                // save size of header
                contiguousImageSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return contiguousImageSize;
        } // END - public uint ContiguousImageLength()


        // determine length of non contiguous image
        private uint NonContiguousImageLength()
        {
            uint nonContiguousImageSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local non contiguous image
                ImageHdr.NonContiguousImage nonContiguousImage = new ImageHdr.NonContiguousImage();

                // write empty structure to the memory stream
                Write(bw, nonContiguousImage);

                // save size of header
                nonContiguousImageSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return nonContiguousImageSize;
        } // END - public uint NonContiguousImageLength()


        // determine length of segment security info
        private uint SecurityInfoLength()
        {
            uint securityInfoSize = 0;
            // create local mem stream and writer
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // create local security info
                ImageHdr.SecurityInfo securityInfo = new ImageHdr.SecurityInfo();

                // write empty structure to the memory stream
                Write(bw, securityInfo, null, true);

                // save size of header
                securityInfoSize = (uint)bw.BaseStream.Length;
            } // END - using MemoryStream / BinaryWriter

            return securityInfoSize;
        } // END - public uint SecurityInfoLength()

        public void DisplayStackVersionDec(Label label, Image image)
        {
            label.Text = GetMajorMinorStr(image.imageHdr.versionInfo.stackMajor, image.imageHdr.versionInfo.stackMinor);
        }

        public void DisplayApplicationVersionDec(Label label, Image image)
        {
            label.Text = GetMajorMinorStr(image.imageHdr.versionInfo.appMajor, image.imageHdr.versionInfo.appMinor);
        }

        private string GetMajorMinorStr(byte major, byte minor)
        {
            // Each nibble is printed as one decimal digit, so 0x12 major and 0x34 minor show as
            // "12.34". A nibble above 9 prints two digits, for example 0x1A gives "110".
            return ((major & ImageHdr.VersionInfo.UpperDigitMask) >> ImageHdr.VersionInfo.UpperDigitShift).ToString() + (major & ImageHdr.VersionInfo.LowerDigitMask).ToString() + "."
                + ((minor & ImageHdr.VersionInfo.UpperDigitMask) >> ImageHdr.VersionInfo.UpperDigitShift).ToString() + (minor & ImageHdr.VersionInfo.LowerDigitMask).ToString();
        }

        public void DisplayWirelessTech(TextBox textBox, Label label, ushort wirelessTech)
        {
            textBox.Text = wirelessTech.ToString("X4");
            if (wirelessTech == 0)
            {
                // None wireless technology
                label.Text = "No Wireless Technology";
                return;
            }
            ushort enumValue = 0;
            Array values = Enum.GetValues(typeof(ImageHdr.WirelessTech));
            label.Text = string.Empty;
            foreach (var value in values)
            {
                enumValue = (ushort)(ImageHdr.WirelessTech)value;
                // A flag is listed when its bits are clear in wirelessTech, so this label shows
                // cleared bits, not set ones. A zero enum member always matches.
                if ((~wirelessTech & enumValue) == enumValue)
                {
                    label.Text += "[" + displayUtils.ConvertEnumToText(((ImageHdr.WirelessTech)enumValue).ToString(), true) + "] ";
                }
            }
        }


        public bool FindSecurityInfo(Image image, ref ImageHdr.SecurityInfo securityInfo)
        {
            bool retVal = true;
            // Set to null first, so it stays null when no security segment exists. The return
            // value can still be true in that case, so callers must check for null.
            securityInfo = null;

            string sectionName = string.Empty;
            try
            {
                sectionName = "Find Security Info";

                // make sure segments exist in image
                if (image.imageHdr.segmentsList != null && image.imageHdr.segmentsList.Count > 0)
                {
                    bool found = false;
                    foreach (ImageHdr.Segment segment in image.imageHdr.segmentsList)
                    {
                        switch (segment.segmentInfo.segmentType)
                        {
                            case (byte)ImageHdr.SegmentType.SecurityImage:
                                // security info found
                                sectionName = "Segment - Security";
                                securityInfo = (ImageHdr.SecurityInfo)segment.segmentData;
                                found = true;
                                break;
                            case (byte)ImageHdr.SegmentType.BoundaryInfo:
                                // not used in this function
                                break;
                            case (byte)ImageHdr.SegmentType.ContiguousImage:
                                // not used in this function
                                break;
                            case (byte)ImageHdr.SegmentType.NonContiguousImage:
                                // not used in this function
                                break;
                            case (byte)ImageHdr.SegmentType.EndOfSegment:
                                // not used in this function
                                break;
                            default:
                                sectionName = "Segment - Unknown Segment Id 0x" + segment.segmentInfo.segmentType.ToString("X2");
                                string errStr = "Error Reading Image Segments" + Environment.NewLine + sectionName;
                                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, MsgBox.MsgTypes.Error, errStr, moduleName);
                                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                                retVal = false;
                                break;
                        } // END - switch (segment.segmentInfo.segmentType)
                        // Stops at the first security segment. Any later one is ignored.
                        if (!retVal || found)
                        {
                            // either an error occurred or security info was found; exit
                            break;
                        }
                    } // END - foreach (ImageHdr.Segment segment in image.imageHdr.segmentsList)
                } // END - if (image.imageHdr.segmentsList != null && image.imageHdr.segmentsList.Count > 0)
            }
            catch (Exception ex)
            {
                string errStr = "Error Searching For Security Info" + Environment.NewLine + sectionName;
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errStr, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errStr);
                retVal = false;
            }

            return retVal;

        } // END - public bool FindSecurityInfo(Image image, ref ImageHdr.SecurityInfo securityInfo)

   } // END - public class ImageHdrUtils
} // END - namespace
