using System;
using System.IO;

/// <summary>
/// Decompresses dictionary data stored as Huffman coded blocks.
/// </summary>
internal sealed class Inflater
{
    /// <summary>
    /// Decompresses the whole input stream into the output stream.
    /// </summary>
    public static void Inflate(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        InflateStream stream = new InflateStream(input);
        int read;
        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    public sealed class InflateStream
    {
        /// <summary>
        /// Block type values compared against the 4-bit type field read in ReadBlockHeader.
        /// </summary>
        private const int StoredBlock = 13;

        private const int FixedBlock = 9;

        private const int DynamicBlock = 1;

        /// <summary>
        /// The bit reader over the compressed input.
        /// </summary>
        private BitReader reader;

        /// <summary>
        /// The Huffman trees of the current block.
        /// </summary>
        private HuffmanTrees trees;

        /// <summary>
        /// Indicates that the current block is the last one.
        /// </summary>
        private bool finalBlock;

        /// <summary>
        /// Bytes left in the current stored block.
        /// </summary>
        private int storedRemaining;

        /// <summary>
        /// Bit offset where the current block header began, taken from the reader's position.
        /// </summary>
        private long blockStart;

        /// <summary>
        /// Bit offset reached after the last header or data read.
        /// </summary>
        private long bitPosition;

        /// <summary>
        /// Indicates if the decompressor has reached the end of compressed data.
        /// </summary>
        private bool finished;

        /// <summary>
        /// Bytes of the current match not yet copied out.
        /// </summary>
        private int matchLength;

        /// <summary>
        /// Indicates that the end of the current Huffman block was read.
        /// </summary>
        private bool blockEnded;

        /// <summary>
        /// Output window used to store decompressed data
        /// where back references can be read from.
        /// </summary>
        private OutputWindow window = new OutputWindow(32769);

        /// <summary>
        /// A negative value means no block is open and Read must fetch the next header before
        /// decoding.
        /// </summary>
        private int blockType = -1;

        /// <summary>
        /// Distance of the pending match, kept across Read calls so CopyMatch can resume it.
        /// </summary>
        private int matchDistance = -1;

        /// <summary>
        /// The stream is read lazily; nothing is consumed until the first Read.
        /// </summary>
        public InflateStream(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Reads decompressed data into the provided buffer byte array
        /// </summary>
        /// <param name = "buffer">
        /// The array to read and decompress data into
        /// </param>
        /// <param name = "offset">
        /// The offset indicating where the data should be placed
        /// </param>
        /// <param name = "count">
        /// The number of bytes to decompress
        /// </param>
        /// <returns>The number of bytes read.  Zero signals the end of stream</returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            // Once finished is set, every later call returns 0 without touching the input.
            if (count == 0 || finished)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                // Loops because each header call may open a block; it stops only when a block is
                // open or the last block was passed.
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }

                if (finished)
                {
                    break;
                }

                // Fills the rest of the caller's buffer, starting after the bytes already produced
                // in this call.
                int read = ReadBlockData(buffer, offset + total, count - total);
                // A block that yields nothing is treated as used up, so the next pass reads a new
                // header.
                if (read <= 0)
                {
                    blockType = -1;
                }
                else
                {
                    total += read;
                }
            }

            return total;
        }

        /// <summary>
        /// Reads the header of the next block.
        /// </summary>
        /// <returns>false if the last block was already read.</returns>
        private bool ReadBlockHeader()
        {
            if (finalBlock)
            {
                return false;
            }

            // Both positions are counted in bits, not bytes.
            blockStart = reader.position;
            finalBlock = reader.ReadBits(1) > 0;
            // Any type other than the three known values leaves trees unchanged and is still
            // accepted as open.
            blockType = reader.ReadBits(4);
            if (blockType == StoredBlock)
            {
                // Stored data starts on a byte boundary, so the unused bits of the current byte
                // are dropped first.
                reader.AlignToByte();
                // The 16-bit field is XORed with a fixed mask to get the byte count.
                storedRemaining = reader.ReadBits(16) ^ 65165;
                trees = null;
                // Set so the Huffman branch in ReadBlockData is skipped for a stored block.
                blockEnded = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                trees = DeflateTables.FixedTrees;
                blockEnded = false;
            }
            else if (blockType == DynamicBlock)
            {
                HuffmanEntry[] literalCodes;
                HuffmanEntry[] distanceCodes;
                ReadDynamicCodes(reader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                trees = DeflateTables.BuildTrees(literalCodes, distanceCodes);
                blockEnded = false;
            }

            bitPosition = reader.position;
            return true;
        }

        /// <summary>
        /// Decompresses data of the current block.
        /// </summary>
        /// <returns>The number of bytes written to the buffer.</returns>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                // When the count reaches 0, this returns 0 and Read closes the block.
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    // Only the bytes the stream gave count; input that ends inside the block is an
                    // error, not a shorter result.
                    length = reader.ReadBytes(buffer, offset, length);
                    if (length == 0)
                    {
                        throw new EndOfStreamException("The input ends inside a stored block.");
                    }
                    // Stored bytes also go into the window so later matches can refer back to
                    // them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!blockEnded)
            {
                // A match cut short by a full buffer on the previous call is finished before new
                // symbols are decoded.
                if (matchLength > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, trees.literalTree);
                    // Symbol 256 ends the block; the next call then returns 0 and Read moves to
                    // the next header.
                    blockEnded = symbol == 256;
                    if (blockEnded)
                    {
                        break;
                    }

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        int length = DecodeLength(reader, symbol);
                        matchDistance = DecodeDistance(reader, trees.distanceTree);
                        // The distance must point inside both the window and the data produced so
                        // far; otherwise the copy would read bytes never written.
                        if (matchDistance <= 0 || matchDistance > window.size || matchDistance > window.totalWritten)
                        {
                            throw new InvalidDataException("Invalid match distance in compressed data.");
                        }

                        // Stored before the copy so whatever does not fit stays pending for the
                        // next call.
                        matchLength = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                    else
                    {
                        throw new InvalidDataException("Invalid literal/length symbol in compressed data.");
                    }
                }
            }

            bitPosition = reader.position;
            return offset - start;
        }

        /// <summary>
        /// Copies as much of the pending match as fits into the buffer.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            // Takes at most what fits now; the rest stays in matchLength.
            int length = Math.Min(matchLength, count);
            // At most distance bytes are taken, because a longer match overlaps its own output and
            // repeats those bytes. For example, distance 2 over "ab" with length 5 gives "ababa".
            byte[] chunk = window.CopyHistory(matchDistance, Math.Min(length, matchDistance));
            count = count - length;
            matchLength = matchLength - length;
            // Writes the chunk whole as many times as it fits, then writes the remainder below.
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset = offset + chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset = offset + length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Skips the given number of decompressed bytes.
        /// </summary>
        /// <returns>true if all bytes were skipped.</returns>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            // Stops early if the stream ends, so the result is false when fewer bytes were left.
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }

            return count <= 0;
        }

        /// <summary>
        /// Reads and discards the rest of the stream.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Gets the next symbol from the input, Huffman encoded.
        /// </summary>
        private static int DecodeSymbol(BitReader input, HuffmanNode node)
        {
            // Walks one bit per level; a missing child means a code that is not in the tree.
            while (node != null && !node.isLeaf)
            {
                int bit = input.ReadBits(1);
                node = bit > 0 ? node.one : node.zero;
            }

            if (node == null)
            {
                throw new InvalidDataException("Invalid Huffman code in compressed data.");
            }

            return node.symbol;
        }

        private static int DecodeLength(BitReader input, int symbol)
        {
            int baseLength;
            int extraBits;
            DeflateTables.GetLengthInfo(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + input.ReadBits(extraBits);
            }

            return baseLength;
        }

        private static int DecodeDistance(BitReader input, HuffmanNode tree)
        {
            int code = DecodeSymbol(input, tree);
            // An unknown distance code falls outside the table arrays and throws
            // IndexOutOfRangeException.
            int distance = DeflateTables.DistanceBase[code];
            int extraBits = DeflateTables.DistanceExtraBits[code];
            if (extraBits <= 0)
            {
                return distance;
            }

            return distance + input.ReadBits(extraBits);
        }

        /// <summary>
        /// Decodes a set of dynamic huffman codes
        /// </summary>
        private void ReadDynamicCodes(BitReader input, out HuffmanEntry[] literalCodes, out HuffmanEntry[] distanceCodes)
        {
            // Counts come from the block header: 257 to 288 literal/length codes, 1 to 32 distance
            // codes and 4 to 19 code-length codes.
            int literalCount = input.ReadBits(5) + 257;
            int distanceCount = input.ReadBits(5) + 1;
            int codeLengthCount = input.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            // Code-length lengths come in the fixed table order; slots not read stay 0.
            for (int index = 0; index < codeLengthCount; index++)
            {
                codeLengthLengths[order[index]] = input.ReadBits(3);
            }

            HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodeNodes(codeLengthLengths));
            // Literal and distance lengths form one run-length coded sequence, split afterwards at
            // literalCount.
            int[] lengths = ReadCodeLengths(input, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanEntry[literalCount];
            for (int index = 0; index < literalCount; index++)
            {
                literalCodes[index].Length = lengths[index];
            }

            DeflateTables.AssignCanonicalCodes(literalCodes);

            distanceCodes = new HuffmanEntry[distanceCount];
            for (int index = 0; index < distanceCount; index++)
            {
                distanceCodes[index].Length = lengths[index + literalCount];
            }

            DeflateTables.AssignCanonicalCodes(distanceCodes);
        }

        /// <summary>
        /// Reads run-length encoded code lengths.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader input, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;
            // Each branch leaves index on the last slot it filled, so the shared index++ moves to
            // the next one.
            while (index < count)
            {
                int code = DecodeSymbol(input, tree);
                if (code < 16)
                {
                    lengths[index] = code;
                }
                else if (code == 16)
                {
                    // Repeat previous length 3-6 times
                    int repeat = input.ReadBits(2) + 3;
                    // A repeat needs a previous length, and no run may go past count.
                    if (index == 0 || index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    for (int step = 0; step < repeat; step++)
                    {
                        lengths[index + step] = lengths[index - 1];
                    }

                    index += repeat - 1;
                }
                else if (code == 17)
                {
                    // Codes 17 and 18 only skip slots, which keep their initial 0.
                    int repeat = input.ReadBits(3) + 3;
                    if (index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    index += repeat - 1;
                }
                else if (code == 18)
                {
                    int repeat = input.ReadBits(7) + 11;
                    if (index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    index += repeat - 1;
                }

                index++;
            }

            return lengths;
        }
    }

    /// <summary>
    /// Reads bits from a stream, least significant bit first.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;

        private int bitsUsed;

        private int bitsLoaded;

        private Stream stream;

        /// <summary>
        /// Bits consumed so far, including bits dropped by alignment and whole bytes read directly.
        /// </summary>
        internal long position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Read the next n bits where n=count
        /// </summary>
        internal int ReadBits(int count)
        {
            // Counts up to 16 fit: at most 7 unused bits remain after the shift below, and 7 + 16
            // needs 3 bytes within the 32-bit buffer.
            position += count;
            int missing = count - (bitsLoaded - bitsUsed);
            while (missing > 0)
            {
                // At end of stream ReadByte returns -1, and the checked cast then throws
                // OverflowException.
                bitBuffer = bitBuffer | checked((uint)stream.ReadByte()) << bitsLoaded;
                bitsLoaded += 8;
                missing -= 8;
            }

            int value = (int)(bitBuffer >> bitsUsed) & ((1 << count) - 1);
            bitsUsed += count;
            if (bitsLoaded == bitsUsed)
            {
                bitsLoaded = bitsUsed = 0;
                bitBuffer = 0u;
                return value;
            }

            // Drops used bytes so new bytes can be shifted in without overflowing the buffer.
            if (bitsUsed >= 8)
            {
                bitBuffer >>= bitsUsed;
                bitsLoaded -= bitsUsed;
                bitsUsed = 0;
            }

            return value;
        }

        /// <summary>
        /// Drops the bits left in the current byte.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitsLoaded != bitsUsed)
            {
                position += bitsLoaded - bitsUsed;
            }

            bitsLoaded = bitsUsed = 0;
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses the bit buffer, so it must only follow
        /// AlignToByte. It may read fewer bytes than asked; position adds 8 bits per byte
        /// actually read.
        /// </summary>
        /// <returns>The number of bytes read.</returns>
        internal int ReadBytes(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            position += read << 3;
            return read;
        }
    }

    /// <summary>
    /// Ring buffer holding the most recently decompressed bytes.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] history;

        /// <summary>
        /// Next slot to write; wraps to 0 at size.
        /// </summary>
        private int writePosition;

        internal int size;

        /// <summary>
        /// Counts every byte ever written, so it can exceed size; used to reject distances before
        /// the first bytes.
        /// </summary>
        internal long totalWritten;

        internal OutputWindow(int size)
        {
            this.size = size;
            history = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            history[writePosition++] = value;
            if (writePosition >= size)
            {
                writePosition = 0;
            }

            totalWritten++;
        }

        internal void Write(byte[] buffer, int offset, int count)
        {
            totalWritten += count;
            // A write as large as the window keeps only its last size bytes, placed from slot 0.
            if (count >= size)
            {
                Array.Copy(buffer, offset + count - size, history, 0, size);
                writePosition = 0;
                return;
            }

            if (writePosition + count > size)
            {
                int firstPart = size - writePosition;
                int secondPart = writePosition + count - size;
                Array.Copy(buffer, offset, history, writePosition, firstPart);
                Array.Copy(buffer, offset + firstPart, history, 0, secondPart);
                writePosition = secondPart;
                return;
            }

            Array.Copy(buffer, offset, history, writePosition, count);
            writePosition += count;
            if (writePosition == size)
            {
                writePosition = 0;
            }
        }

        /// <summary>
        /// Copies bytes that start the given distance back from the current position.
        /// </summary>
        internal byte[] CopyHistory(int distance, int length)
        {
            byte[] result = new byte[length];
            // The start lies before slot 0, so it is read from the tail, continuing at the head if
            // needed.
            if (writePosition < distance)
            {
                // For example, size 10, writePosition 2 and distance 5 give wrapped 3: the start
                // is slot 7, and reading continues at slot 0.
                int wrapped = distance - writePosition;
                if (wrapped < length)
                {
                    Array.Copy(history, size - wrapped, result, 0, wrapped);
                    Array.Copy(history, 0, result, wrapped, length - wrapped);
                }
                else
                {
                    Array.Copy(history, size - wrapped, result, 0, length);
                }

                return result;
            }

            Array.Copy(history, writePosition - distance, result, 0, length);
            return result;
        }
    }
}
