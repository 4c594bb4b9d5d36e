/*
 * Loads firmware image files into BIM or MCUBoot image objects and writes them back out. Read and
 * AutoDetect both go through EnsureBin, which opens the file and, for names containing ".hex",
 * converts it to binary in memory. They then go through ToImage, which rewinds the stream and lets
 * imageHdrUtils parse it into the class that matches the image type. Errors are shown in a dialog
 * and reported as false, or as null from AutoDetect.
 */
using System;
using System.IO;
using GaldaRo;
using BTool.Forms;

namespace BTool
{
    public class ImageFile
    {
        const string moduleName = "ImageFile";
        /// <summary>
        /// AutoDetect compares the file's first four bytes, read as a uint, with this value to
        /// choose the MCUBoot path.
        /// </summary>
        internal const uint McuBootImageMagic = 0x96F3B83D;
        
        ImageHdrUtils imageHdrUtils;

        MsgBox msgBox = new MsgBox();

        #region General Image File Functions
        /// <summary>
        /// Private, so every instance is built with a DeviceForm for imageHdrUtils.
        /// </summary>
        private ImageFile()
        {
        }

        public ImageFile(DeviceForm deviceForm)
        {
            imageHdrUtils = new ImageHdrUtils(deviceForm);
        }

        /// <summary>
        /// Gets the image contents from the image file.
        /// </summary>
        public bool Read(string imageFilename, 
                         ref IImage image)
        {
            bool ret = true;

            try
            {
                // ToImage wraps this stream in a BinaryReader and disposes it, which also closes
                // the stream.
                Stream sImage = EnsureBin(imageFilename);
                ret = ToImage(imageFilename, sImage, ref image);
            }
            catch (Exception ex)
            {
                string errorString = "Error Reading Image File" + Environment.NewLine +
                                     "Filename = " + imageFilename + Environment.NewLine +
                                     ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errorString, moduleName);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Get the image contents from the stream.
        /// </summary>
        public bool ToImage(string imageFilename, Stream sImage, ref IImage image)
        {
            bool ret = true;

            try
            {
                // Reset read pointer to beginning of file
                sImage.Position = 0;

                // Disposing this reader closes sImage as well, so the stream cannot be reused
                // after ToImage returns.
                using (BinaryReader brImage = new BinaryReader(sImage))
                {
                    // The incoming image is used only for its Type; it is replaced by a new
                    // instance of the matching class. A null image throws here and ends in the
                    // catch below, giving false.
                    if (image.Type == ImageType.BIM)
                    {
                        Image imgBim = new Image();
                        ret = imageHdrUtils.Read(brImage, ref imgBim, imageFilename);
                        image = imgBim;
                    }
                    else if (image.Type == ImageType.MCUBOOT)
                    {
                        ImageMCUBoot imgMcuBoot = new ImageMCUBoot();
                        ret = imageHdrUtils.Read(brImage, ref imgMcuBoot, imageFilename);
                        image = imgMcuBoot;
                    }
                    else
                    {
                        throw new Exception("Invalid image type");
                    }
                }
            }
            catch (Exception ex)
            {
                string errorString = "Error Reading Stream From Image File" + Environment.NewLine +
                                     "Filename = " + imageFilename + Environment.NewLine +
                                     ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errorString, moduleName);
                ret = false;
            }

            return ret;
        }


        /// <summary>
        /// Write the image as a binary image file.
        /// </summary>
        public bool Write(string imageFilename,
                          IImage image)
        {
            bool ret = true;

            try
            {
                // File.Create truncates an existing file, so a failed write leaves a short or
                // empty file behind.
                using (FileStream fsImage = File.Create(imageFilename))
                {
                    using (BinaryWriter bwImage = new BinaryWriter(fsImage))
                    {
                        // The cast must match Type; an object whose Type disagrees with its class
                        // throws InvalidCastException, which the catch turns into false.
                        if (image.Type == ImageType.BIM)
                        {
                            ret = imageHdrUtils.Write(bwImage, (Image)image, imageFilename, false);
                        }
                        else if (image.Type == ImageType.MCUBOOT)
                        {
                            ret = imageHdrUtils.Write(bwImage, (ImageMCUBoot)image, imageFilename, false);
                        }
                        else
                        {
                            throw new Exception("Invalid image type");
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                string errorString = "Error Writing Image File" + Environment.NewLine +
                                     "Filename = " + imageFilename + Environment.NewLine +
                                     ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errorString, moduleName);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// The match is a plain substring test, so any name containing ".hex" anywhere takes the
        /// conversion path.
        /// </summary>
        private Stream EnsureBin(string imageFilename)
        {
            Stream sImage;

            FileStream fs = File.OpenRead(imageFilename);

            if (imageFilename.Contains(".hex"))
            {
                Hex2Bin hex2Bin = new Hex2Bin();
                
                sImage = new MemoryStream();
                // a failed conversion leaves no image to read
                if (!hex2Bin.ToStream(imageFilename, fs, ref sImage)) { sImage.SetLength(0); }
            }

            else
            {
                // Binary files are parsed straight from the file stream with no copy.
                sImage = fs;
            }

            return sImage;
        }

        /// <summary>
        /// Picks the image class by the first four bytes and parses the file. Returns null if
        /// parsing fails. A file shorter than four bytes leaves zeros in readMagic, so it falls
        /// through to the BIM path.
        /// </summary>
        public IImage AutoDetect(string imageFilename)
        {
            bool ret = false;

            IImage image = null;

            using (Stream sImage = EnsureBin(imageFilename))
            {
                // Reset read pointer to beginning of file
                sImage.Position = 0;

                byte[] readMagic = new byte[sizeof(uint)];

                // Get the magic value
                BinaryReader br = new BinaryReader(sImage);
                // This read moves the position past the magic bytes; ToImage rewinds to zero, so
                // the header parser sees them again.
                br.Read(readMagic, 0, readMagic.Length);
                // BitConverter uses the machine's byte order, which on a little-endian host
                // matches the file's first four bytes taken little-endian.
                if (BitConverter.ToUInt32(readMagic, 0) == McuBootImageMagic)
                {
                    image = new ImageMCUBoot();
                    ret = ToImage(imageFilename, sImage, ref image);
                }
                else
                {
                    image = new Image();
                    ret = ToImage(imageFilename, sImage, ref image);
                }
            }

            // A failed parse discards the partly filled image and reports null.
            if (!ret)
            {
                return null;
            }

            return image;
        }
        #endregion
    }
}
