/*
 * Turns hex-record firmware text into contiguous memory blocks that are held as hex strings, two
 * characters per byte. The constructor feeds each line to ProcessLine, which sends it to a handler
 * chosen by record type. Address records set the state that later data records read, and data
 * records either extend the current block, start a new one, or fill a 16-byte row that is already
 * open. Gaps between rows are filled with FF rows. After every line is read, each block loses the
 * padding after its final record, and callers then ask for size, CRC16 and fixed-size parts by
 * block index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTo.Utils
{
    public class IntelHexParser
    {
        /// <summary>
        /// One contiguous block, with Address as its first byte and Data as its hex text.
        /// </summary>
        private class MemoryBinary
        {
            private int address;
            /// <summary>
            /// Real byte count of the last record in Data, so that RemoveEndPadding can tell its
            /// padding from its data.
            /// </summary>
            public int lastAddressSize;
            public string Data;

            public MemoryBinary(int address, int realSize, string data)
            {
                this.address = address;
                this.lastAddressSize = realSize;
                this.Data = data;
            }

            public int Address
            {
                get { return address; }
                set { address = value; }
            }

            public bool CanAppendMemory(MemoryBinary append)
            {
                // Data.Length / 2 is the byte count, so the block must start exactly where this
                // one ends.
                return append.address == (address + (Data.Length / 2));
            }

            public void AppendMemory(MemoryBinary append)
            {
                if (!CanAppendMemory(append))
                {
                    Debug.LogError("Cannot append memory");
                    return;
                }

                // Takes the size of the appended part, since that part is now the tail that
                // RemoveEndPadding trims.
                this.lastAddressSize = append.lastAddressSize;

                Data += append.Data;
            }

            public void RemoveEndPadding()
            {
                // Every row is padded to 16 bytes, so this cuts (16 - real size) bytes from the
                // tail; a last record of 10 bytes loses 6 FF bytes, which is 12 characters.
                this.Data = this.Data.Substring(0, this.Data.Length - ((MAX_DATABYTE_PER_LINE - lastAddressSize) * 2));
            }

            public ushort GetCRC16()
            {
                // Byte-wise CRC-16 with polynomial 0x1021 and start value 0xFFFF. Each step swaps
                // the bytes of sum, mixes in the data byte, then applies the 0x1021 shifts by 4,
                // 12 and 5.
                ushort sum = 0xFFFF;
                byte[] data = (byte[])ConversionUtils.FromByteString(this.Data, ConversionUtils.ConversionType.BYTES);

                for (int i = 0; i < data.Length; i++)
                {
                    sum = (ushort)(((byte)(sum >> 8)) | (sum << 8));
                    sum = (ushort)(sum ^ data[i]);
                    sum = (ushort)(sum ^ (ushort)((byte)(sum & 0xff) >> 4));
                    sum = (ushort)(sum ^ (ushort)((ushort)(sum << 8) << 4));
                    sum = (ushort)(sum ^ (ushort)(((ushort)(sum & 0xff) << 4) << 1));
                }

                return sum;
            }
        }

        const string PADDING = "FF";
        const int MAX_DATABYTE_PER_LINE = 16;

        /// <summary>
        /// last is the block that new rows are appended to. lastAddress is the start of the last
        /// 16-aligned row and is -1 until the first one. startAddress stays -1 unless a type 05
        /// record is read. extendedAddress holds the high 16 bits that are added to every data
        /// offset.
        /// </summary>
        List<MemoryBinary> memorySegments = new List<MemoryBinary>();
        MemoryBinary last = null;
        int startAddress = -1;
        int lastAddress = -1;
        int extendedAddress = 0;

        bool endOfFile = false;

        string emptyHexLineBytes = string.Empty;

        public IntelHexParser(string text)
        {
            for (int i = 0; i < MAX_DATABYTE_PER_LINE; i++)
                this.emptyHexLineBytes += PADDING;

            string[] lineSplitter = text.Split('\n');

            for (int i = 0; i < lineSplitter.Length; i++)
            {
                if (lineSplitter[i].Length <= 0)
                    continue;

                // Drops the carriage return that ends each line of CRLF text.
                ProcessLine(lineSplitter[i].TrimEnd('\r'));
            }

            for (int i = 0; i < this.memorySegments.Count; i++)
                this.memorySegments[i].RemoveEndPadding();

            if (this.startAddress != -1)
                Debug.Log("Start address: 0x" + Convert.ToString(this.startAddress, 16));

            Debug.Log("Number of segments: " + this.memorySegments.Count);

            for (int i = 0; i < this.memorySegments.Count; i++)
            {
                Debug.Log("Segment[" + i + "]:");
                Debug.Log(" Address: 0x" + Convert.ToString(this.memorySegments[i].Address, 16));
                Debug.Log(" Length: " + this.memorySegments[i].Data.Length / 2 + "\n");
            }
        }

        void ProcessLine(string line)
        {
            // Lines after a valid end record are ignored.
            if (this.endOfFile)
                return;

            // Characters 7–8 hold the record type, after the colon, the byte count and the 16-bit
            // offset.
            string recordType = line.Substring(7, 2);

            if ("00".Equals(recordType))
            {
                MemoryBinary mem = ProcessDataRecordLine(line, this.extendedAddress);

                if (mem != null)
                {
                    // Merges the record into the previous block when it starts right after that
                    // block's last byte.
                    if (last != null && (last.Address + (last.Data.Length / 2) == mem.Address))
                    {
                        last.AppendMemory(mem);
                    }
                    else
                    {
                        this.memorySegments.Add(mem);
                        this.last = mem;
                    }
                }
            }
            else if ("01".Equals(recordType))
            {
                // Only the exact end record ends parsing; any other type 01 line is logged and
                // reading goes on.
                if (!":00000001FF".Equals(line))
                {
                    Debug.LogError("Illegal End-Of-Line record received");
                    return;
                }

                this.endOfFile = true;
            }
            else if ("04".Equals(recordType))
            {
                this.extendedAddress = ProcessExtendedLinearAddressRecord(line);
            }
            else if ("05".Equals(recordType))
            {
                this.startAddress = ProcessStartAddressRecord(line);
            }
            else
                Debug.LogError("Unrecognized record type: " + recordType);
        }

        int ProcessExtendedLinearAddressRecord(string line)
        {
            if (!line.StartsWith(":02000004"))
            {
                Debug.LogError("Illegal Extended Linear Address Record line received: " + line);
                return 0;
            }

            int address = Convert.ToInt32(line.Substring(9, 4), 16);

            // The bytes of the record must sum to zero modulo 256: byte count 0x02 plus type 0x04
            // gives 6, then the two address bytes and the checksum byte are added.
            if ((byte)(6 + address + (address >> 8) + (byte)ConversionUtils.FromByteString(line.Substring(13, 2), ConversionUtils.ConversionType.UINT_8)) != 0)
            {
                Debug.LogError("HexFile Extended Linear Address line checksum error");
                return 0;
            }

            // Shifts by 16 bits, so a value of 0x0001 makes later offsets start at 0x10000.
            return address << 16;
        }

        int ProcessStartAddressRecord(string line)
        {
            if (!line.StartsWith(":04000005"))
            {
                Debug.LogError("Illegal Start Address Record line received: " + line);
                return 0;
            }

            int address = Convert.ToInt32(line.Substring(9, 8), 16);

            // 9 is byte count 0x04 plus type 0x05; the four address bytes and the checksum byte
            // then have to bring the sum to 0 modulo 256.
            if ((byte)(9 + address + (address >> 8) + (address >> 16) + (address >> 24) + (byte)ConversionUtils.FromByteString(line.Substring(17, 2), ConversionUtils.ConversionType.UINT_8)) != 0)
            {
                Debug.LogError("HexFile Start Address line checksum error");
                return 0;
            }

            return address;
        }

        MemoryBinary ProcessDataRecordLine(string line, int address)
        {
            // 43 characters is the colon, 2 count, 4 offset, 2 type, 32 data (16 bytes) and 2
            // checksum characters.
            if (line.Length > 43)
            {
                Debug.LogError("Longer than 43 characters line received: " + line);
                return null;
            }

            if (!line.StartsWith(":"))
            {
                Debug.LogError("HexFile line does not start with colon: " + line);
                return null;
            }

            byte byteCount = (byte)ConversionUtils.FromByteString(line.Substring(1, 2), ConversionUtils.ConversionType.UINT_8);

            ushort relativeAddress = Convert.ToUInt16(line.Substring(3, 4), 16);
            string data = line.Substring(9, byteCount * 2);
            int absoluteAddress = relativeAddress + address;

            // Fills any gap with FF rows at each 16-byte step. With lastAddress 0x100 and a record
            // at 0x140, rows are added at 0x110, 0x120 and 0x130.
            if (this.lastAddress != -1)
            {
                int cur = this.lastAddress;

                while (absoluteAddress > (cur + MAX_DATABYTE_PER_LINE))
                {
                    cur += MAX_DATABYTE_PER_LINE;

                    MemoryBinary memBin = new MemoryBinary(cur, MAX_DATABYTE_PER_LINE, emptyHexLineBytes);

                    if (last != null && (last.Address + (last.Data.Length / 2) == cur))
                    {
                        last.AppendMemory(memBin);
                    }
                    else
                    {
                        this.memorySegments.Add(memBin);
                        this.last = memBin;
                    }

                    this.lastAddress = cur;
                }
            }

            byte checkSum = byteCount;
            // extendedAddress is a multiple of 0x10000, so these two bytes equal the record's own
            // offset bytes; type 00 adds nothing to the sum.
            checkSum += (byte)(absoluteAddress);
            checkSum += (byte)(absoluteAddress >> 8);

            int t = 0;

            for (; t < byteCount; t++)
            {
                checkSum += (byte)ConversionUtils.FromByteString(data.Substring(2 * t, 2), ConversionUtils.ConversionType.UINT_8);
            }
            // After the loop, t equals byteCount, so this reads the checksum byte that follows the
            // data.
            checkSum += (byte)ConversionUtils.FromByteString(line.Substring(9 + (2 * t), 2), ConversionUtils.ConversionType.UINT_8);

            if (checkSum != 0)
            {
                Debug.LogError("HexFile Data Record line checksum error: " + (checkSum) + " ::: "+ absoluteAddress + " ::: " + data.Length);
                return null;
            }

            // The bytes from the record's address to the end of its row: 0x208 gives 8, 0x204
            // gives 12, and a 16-aligned address keeps 16.
            int remainingBytes = MAX_DATABYTE_PER_LINE - absoluteAddress % MAX_DATABYTE_PER_LINE;

            // A record at a row start is padded to 16 bytes and becomes a new MemoryBinary.
            if (absoluteAddress % MAX_DATABYTE_PER_LINE == 0)
            {
                for (int i = byteCount; i < remainingBytes; i++)
                    data += PADDING;

                this.lastAddress = absoluteAddress;
            }
            else
            {
                // Expects last to end with the padded row that this record falls in. Its last
                // remainingBytes bytes of padding are replaced by this record's data, and null is
                // returned because no new block is made. For a row at 0x200 holding 8 bytes, a
                // record at 0x208 with 8 bytes takes the place of those 8 FF bytes.
                string lastString = this.last.Data;
                int lastStringLength = lastString.Length;
                
                lastString = lastString.Substring(0, lastStringLength - (remainingBytes * 2));

                // A record that runs past the end of its row goes on into the next row, which is
                // padded and becomes the last row.
                if (byteCount > remainingBytes)
                {
                    remainingBytes += MAX_DATABYTE_PER_LINE;
                    this.lastAddress = absoluteAddress - (absoluteAddress % MAX_DATABYTE_PER_LINE) + MAX_DATABYTE_PER_LINE;
                }

                for (int i = byteCount; i < remainingBytes; i++)
                    data += PADDING;

                this.last.Data = lastString + data;
                this.last.lastAddressSize = MAX_DATABYTE_PER_LINE - remainingBytes + byteCount;

                return null;
            }

            return new MemoryBinary(absoluteAddress, byteCount, data);
        }

        public UInt16 GetCRC16 (int segment)
        {
            return this.memorySegments[segment].GetCRC16();
        }

        public UInt32 GetByteSizeOfSegment (int segment)
        {
            return (UInt32)(this.memorySegments[segment].Data.Length / 2);
        }

        /// <summary>
        /// Rounds up, so 100 bytes split into parts of 32 bytes gives 4 parts.
        /// </summary>
        public int GetMaxPartOfNBytes (int segment, int partLength)
        {
            return Mathf.CeilToInt(this.memorySegments[segment].Data.Length / (partLength * 2f));
        }

        /// <summary>
        /// The last part may be shorter, and an index at or past the end gives an empty string. For
        /// 100 bytes in parts of 32, index 3 returns the final 4 bytes as 8 characters.
        /// </summary>
        public string GetNthDataPartsForByteLength (int segment, int partIndex, int partLength)
        {
            if (this.memorySegments[segment].Data.Length < (partIndex * partLength * 2))
                return string.Empty;

            if (this.memorySegments[segment].Data.Length < ((partIndex * partLength + partLength)*2))
                return this.memorySegments[segment].Data.Substring(partIndex * partLength * 2, this.memorySegments[segment].Data.Length - partIndex * partLength * 2);

            return this.memorySegments[segment].Data.Substring(partIndex * partLength * 2, partLength * 2);
        }

        public string GetData(int segmentNumber)
        {
            return this.memorySegments[segmentNumber].Data;
        }
    }
}
