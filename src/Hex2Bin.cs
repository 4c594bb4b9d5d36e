using System;
using System.IO;
using System.Text;
using GaldaRo;

namespace BTool
{
  /// <summary>
  /// Converts Intel HEX text records into a flat binary image, padding address gaps with 0xFF.
  /// </summary>
  public class Hex2Bin
  {
    private const string moduleName = "Hex2Bin";

    // LOKi and THOR memory address reserved (not downloadable by OAD)
    private const uint LOKI_THOR_CCFG_SECTION_ADDRESS = 0x4E020000;

    // message box container
    private GaldaRo.MsgBox msgBox = new GaldaRo.MsgBox();
    

    public Hex2Bin() { }

    // merge data into image memory stream
    public bool ToStream(string hexFilename, FileStream fsHexFile, ref Stream sBinImage)
    {
      bool success = false;

      // track the record being worked on
      int recordNum = 1;

      try
      {
        using (BinaryReader brHexFile = new BinaryReader(fsHexFile, Encoding.ASCII))
        {
          success = true;

          // read first record
          Record record = null;
          Record lastRecord = null;
          // the upper address that the record addresses are added to
          uint upperAddr = 0;
          bool eofDetected = false;

          // Ends on an EndOfFile record or the first failure; a file with no EOF record ends with
          // a read error.
          while (success && !eofDetected)
          {
            // read next record
            success = ReadRecord(brHexFile, ref record, recordNum);
            if (record != null)
            {
              switch (record.recordType)
              {
                case RecordType.StartSegmentAddr:
                case RecordType.StartLinearAddr:
                  // ignore
                  break;

                case RecordType.Data:
                  // check for a gap first, but only need to process
                  // the gap with the case we have a valid last record
                  if (lastRecord != null)
                  {
                    if (lastRecord.recordType == RecordType.Data)
                    {
                      // last record was data, so update last record
                      ushort lastByteAddr = (ushort)(lastRecord.address + lastRecord.count);

                      // pad any gap up to the new data
                      PadBytes(lastByteAddr, record.address, ref sBinImage);
                    }      
                    else if (recordNum > 2 && (lastRecord.recordType == RecordType.ExtendedLinearAddr || lastRecord.recordType == RecordType.ExtendedSegmentAddr))
                    {
                      // the upper-address record before this one padded up to its base, so pad up to
                      // this record's offset from it
                      PadBytes(0, record.address, ref sBinImage);
                    }
                  }

                  // write the data to the stream
                  sBinImage.Write(record.data, 0, record.data.Length);
                  break;

                case RecordType.EndOfFile:
                  // that's all folks
                  eofDetected = true;
                  break;

                case RecordType.ExtendedSegmentAddr:
                  // For data bytes 0x12, 0x34 this gives 0x12000 + 0x340 = 0x12340.
                  uint newSegmentAddr = ((uint)record.data[0] << 12) + ((uint)record.data[1] << 4);
                  // Gaps before the first upper-address record are never padded.
                  if (lastRecord != null)
                  {
                    // process data previous to setting the next location to store
                    // 0, 1 here is 0xAABB which represents address is 0xAABB0
                    uint lastByteAddr = upperAddr + lastRecord.address + (uint)lastRecord.count;

                    // data should be ordered pad, error if it isn't
                    PadBytes(lastByteAddr, newSegmentAddr, ref sBinImage);
                  }
                  upperAddr = newSegmentAddr;
                  break;

                case RecordType.ExtendedLinearAddr:
                  // For data bytes 0x00, 0x01 this gives 0x00010000.
                  uint newStartAddr = ((uint)record.data[0] << 24) + ((uint)record.data[1] << 16);
                  if (lastRecord != null)
                  {
                    // process data previous to setting the next location to store
                    // 0, 1 here is 0xAABB which represents address is 0xAABB0000
                    uint lastByteAddr = upperAddr + lastRecord.address + (uint)lastRecord.count;

                    // This aborts the whole conversion; the catch below reports it and returns
                    // false.
                    if (newStartAddr == LOKI_THOR_CCFG_SECTION_ADDRESS)
                    {
                      // this is CCFG area on LOKi and THOR: conversion is aborted
                      throw new Exception("Unexpected record field, cannot load HEX file.");
                    }

                    // data should be ordered pad, error if it isn't
                    PadBytes(lastByteAddr, newStartAddr, ref sBinImage);
                  }
                  upperAddr = newStartAddr;
                  break;

                // something isn't right, record type is unknown
                default:
                  string msg = "Error Converting Hex2Bin" + Environment.NewLine + "Unknown Record Type = " + record.recordType.ToString() + Environment.NewLine +
                          "Record Number = " + recordNum.ToString() + Environment.NewLine + "Filename = " + hexFilename + Environment.NewLine;
                  msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);

                  // we're done
                  success = false;
                  break;
              }
            }
            else
            {
              // something isn't right, data record must be processed
              string msg = "Unexpected NULL Record" + Environment.NewLine +
                      "Record Number = " + recordNum.ToString() + Environment.NewLine + "Filename = " + hexFilename + Environment.NewLine;
              msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);

              // we're done
              success = false;
              break;
            }

            // save last record and update
            lastRecord = record;
            recordNum++;
          }
        }
      }
      catch (Exception ex)
      {
        string msg = "Error Converting Hex2Bin" + Environment.NewLine + ex.Message + Environment.NewLine + 
                "Record Number = " + recordNum.ToString() + Environment.NewLine + "Filename = " + hexFilename + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
        success = false;
      }

      return (success);
    }

    private void PadBytes(uint lastByteAddr, uint newStartAddr, ref Stream sBinImage)
    {
      if (newStartAddr > lastByteAddr)
      {
        // For example, last end 0x100 and new start 0x110 gives 16 bytes of 0xFF.
        uint bytesToPad = newStartAddr - lastByteAddr;
        for (uint i = 0; i < bytesToPad; ++i)
        {
	        sBinImage.WriteByte(0xff); // erased flash is 0xff
        }
      }
    }

    /// <summary>
    /// Returns false on a checksum mismatch, which is also shown to the user.
    /// </summary>
    private bool ReadRecord(BinaryReader brHexFile, ref Record record, int recordNum)
    {
      bool success = false;

      try
      {
        record = new Record();

        // read in the start code
        record.startCode = brHexFile.ReadByte();

        // base 16 number total bytes in record data field
        record.count = Convert.ToByte(Encoding.ASCII.GetString(brHexFile.ReadBytes(RecordCountFieldLength)), 16);

        // base 16 memory address
        record.address = Convert.ToUInt16(Encoding.ASCII.GetString(brHexFile.ReadBytes(RecordAddressFieldLength)), 16);

        // base 16 record type
        record.recordType = (RecordType)Convert.ToByte(Encoding.ASCII.GetString(brHexFile.ReadBytes(RecordTypeFieldLength)), 16);

        // byte array to contain "wire" aspect of the record
        record.data = new byte[record.count];

        // read the data, one byte (2 ASCII chars) at a time from the record
        for (int i = 0; i < record.count; ++i)
        {
          record.data[i] = Convert.ToByte(Encoding.ASCII.GetString(brHexFile.ReadBytes(RecordDataFieldWireLength)), 16);          
        }

        // read the checksum
        record.checksum = Convert.ToByte(Encoding.ASCII.GetString(brHexFile.ReadBytes(RecordChecksumFieldLength)), 16);

        // check the checksum
        byte checksum = (byte)(record.count + (byte)record.address + (byte)(record.address >> 8) + (byte)record.recordType);
        for (int i = 0; i < record.count; ++i)
        {
          checksum += record.data[i];
        }
        checksum = (byte)(~checksum + 1);

        if (record.checksum != checksum)
        {
          string msg = "Checksum Error Reading Hex2Bin Record" + Environment.NewLine + "Read Checksum = 0x" + record.checksum.ToString("X2") + Environment.NewLine +
                  "Expected Checksum = 0x" + checksum.ToString("X2") + Environment.NewLine + "Record Number = " + recordNum.ToString() + Environment.NewLine;
          msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
        }

        // read the record termination, CR and NL or a lone NL
        brHexFile.ReadBytes(brHexFile.PeekChar() == '\r' ? RecordEndFieldLength : 1);

        success = (record.checksum == checksum);
      }
      catch (Exception ex)
      {
        string msg = "Error Reading Hex2Bin Record" + Environment.NewLine + ex.Message + Environment.NewLine + "Record Number = " + recordNum.ToString() + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
      }

      return (success);
    }


    private class Record
    {
      public byte startCode;  // should be ':'
      public byte count;
      public UInt16 address;
      public RecordType recordType;
      public byte[] data = new byte[0];
      public byte checksum;
    }


    private enum RecordType
    {
      Data = 0,
      EndOfFile = 1,
      ExtendedSegmentAddr = 2,
      StartSegmentAddr = 3,    // ignore
      ExtendedLinearAddr = 4,
      StartLinearAddr = 5      // ignore
    }

    // load records
    private const int RecordCountFieldLength = 2;      // count is in ascii AA where each A is 4-bit
    private const int RecordAddressFieldLength = 4;
    private const int RecordTypeFieldLength = 2;       // 00 thru 05
    private const int RecordDataFieldWireLength = 2;   // one data byte as 2 ASCII chars
    private const int RecordChecksumFieldLength = 2;
    private const int RecordEndFieldLength = 2;        // CR and NL, or NL alone
  }
}
