/*
 * Supplies the DEFLATE (RFC 1951) tables and helpers that a compressor needs. The static
 * constructor builds the fixed literal/length and distance codes and their decoding trees once.
 * Other helpers assign canonical codes from code lengths, build binary trees for bit-by-bit
 * decoding, map match lengths and distances to symbols plus extra bits, run-length encode code
 * lengths with symbols 16, 17 and 18, and compute length-limited code lengths by package-merge.
 * The helpers compose: lengths from ComputeCodeLengths can feed CreateCodeNodes, whose entries can
 * feed BuildTree or be sent through RunLengthEncode.
 */
using System;

internal sealed class DeflateTables
{
    /// <summary>
    /// Filled once by the static constructor and indexed by symbol (288 literal/length entries, 32
    /// distance entries); FixedTrees decodes these same codes.
    /// </summary>
    internal static HuffmanEntry[] FixedLiteralCodes;
    internal static HuffmanEntry[] FixedDistanceCodes;
    internal static HuffmanTrees FixedTrees;

    /// <summary>
    /// Order in which the 19 code-length-alphabet lengths are written in a dynamic block header, as
    /// RFC 1951 defines, so that trailing rarely used lengths can be left out.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = new int[19]
    {
        16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
    };

    /// <summary>
    /// Index i holds the smallest match length of length symbol 257+i, and LengthExtraBits[i] bits
    /// follow to add an offset, so symbol 265 with base 11 and one bit covers 11 and 12; the last
    /// entry, 258, has a symbol of its own with no extra bits.
    /// </summary>
    internal static readonly int[] LengthBase = new int[29]
    {
        3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
        35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
    };

    internal static readonly int[] LengthExtraBits = new int[29]
    {
        0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
        3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
    };

    /// <summary>
    /// Index i is distance symbol i; symbol 4, with base 5 and one extra bit, covers 5 and 6, and
    /// the last symbol covers 24577 to 32768 with 13 bits.
    /// </summary>
    internal static readonly int[] DistanceBase = new int[30]
    {
        1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
        257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
    };

    internal static readonly int[] DistanceExtraBits = new int[30]
    {
        0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
        7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
    };

    /// <summary>
    /// Writes the fixed codes directly: literals 0–143 get 8-bit codes from 48, 144–255 get 9-bit
    /// codes from 400, 256–279 get 7-bit codes from 0 and 280–287 get 8-bit codes from 192. These
    /// equal the canonical codes that lengths 7, 8 and 9 produce, so the trees decode them like any
    /// dynamic table.
    /// </summary>
    static DeflateTables()
    {
        int index1 = 0;
        HuffmanEntry[] literalCodes = new HuffmanEntry[288];
        while (index1 <= 143)
        {
            literalCodes[index1].Code = 48 + index1;
            literalCodes[index1].Length = 8;
            ++index1;
        }
        int index2 = 144;
        while (index2 <= 255)
        {
            literalCodes[index2].Code = 400 + index2 - 144;
            literalCodes[index2].Length = 9;
            ++index2;
        }
        int index3 = 256;
        while (index3 <= 279)
        {
            literalCodes[index3].Code = index3 - 256;
            literalCodes[index3].Length = 7;
            ++index3;
        }
        int index4 = 280;
        while (index4 <= 287)
        {
            literalCodes[index4].Code = 192 + index4 - 280;
            literalCodes[index4].Length = 8;
            ++index4;
        }
        HuffmanEntry[] distanceCodes = new HuffmanEntry[32];
        // Each of the 32 distance codes is the 5-bit symbol number itself.
        for (int index5 = 0; index5 <= 31; ++index5)
        {
            distanceCodes[index5].Code = index5;
            distanceCodes[index5].Length = 5;
        }
        DeflateTables.FixedLiteralCodes = literalCodes;
        DeflateTables.FixedDistanceCodes = distanceCodes;
        // Both arrays are stored first because the trees are built from the fields.
        DeflateTables.FixedTrees = BuildTrees(DeflateTables.FixedLiteralCodes, DeflateTables.FixedDistanceCodes);
    }

    /// <summary>
    /// Dot product, for example frequencies times code lengths to give a bit cost; weights must be
    /// at least as long as counts.
    /// </summary>
    internal static int SumProducts(int[] counts, int[] weights)
    {
        int s = 0;
        for (int index = 0; index < counts.Length; ++index)
            s += counts[index] * weights[index];
        return s;
    }

    /// <summary>
    /// Bits needed to code the given symbol frequencies with the fixed codes, counting code bits
    /// only and no extra bits; the arrays may be shorter than 288 and 32 but not longer.
    /// </summary>
    internal static int ComputeFixedBitCost(int[] literalCounts, int[] distanceCounts)
    {
        int s = 0;
        for (int index = 0; index < literalCounts.Length; ++index)
            s += literalCounts[index] * DeflateTables.FixedLiteralCodes[index].Length;
        for (int index = 0; index < distanceCounts.Length; ++index)
            s += distanceCounts[index] * DeflateTables.FixedDistanceCodes[index].Length;
        return s;
    }

    /// <summary>
    /// Turns per-symbol code lengths into canonical codes; a length of 0 marks an absent symbol,
    /// which keeps code 0.
    /// </summary>
    internal static HuffmanEntry[] CreateCodeNodes(int[] lengths)
    {
        HuffmanEntry[] entries = new HuffmanEntry[lengths.Length];
        for (int index = 0; index < lengths.Length; ++index)
            entries[index].Length = lengths[index];
        DeflateTables.AssignCanonicalCodes(entries);
        return entries;
    }

    /// <summary>
    /// Codes of each length are consecutive in symbol order, and the first code of a length is the
    /// first code of the previous length plus that length's count, shifted left once. For lengths
    /// {2,1,3,3} the first codes are 0, 2 and 6, so the symbols get 10, 0, 110 and 111. The array
    /// needs at least one entry because the maximum starts at entries[0].
    /// </summary>
    internal static void AssignCanonicalCodes(HuffmanEntry[] entries)
    {
        int maxLength = entries[0].Length;
        for (int index = 1; index < entries.Length; ++index)
        {
            if (maxLength < entries[index].Length)
                maxLength = entries[index].Length;
        }
        int[] lengthCounts = new int[maxLength + 1];
        for (int symbol = 0; symbol < entries.Length; ++symbol)
            ++lengthCounts[entries[symbol].Length];
        int[] nextCodes = new int[maxLength + 1];
        int code = 0;
        // Zero-length symbols were counted above but must take no code space, so their count is
        // cleared before the first codes are computed.
        lengthCounts[0] = 0;
        for (int length = 1; length <= maxLength; ++length)
        {
            // Addition binds tighter than shift, so this is (code + count) << 1.
            code = code + lengthCounts[length - 1] << 1;
            nextCodes[length] = code;
        }
        for (int symbol = 0; symbol < entries.Length; ++symbol)
        {
            int length = entries[symbol].Length;
            if (length != 0)
                entries[symbol].Code = nextCodes[length]++;
        }
    }

    internal static HuffmanTrees BuildTrees(HuffmanEntry[] literalCodes, HuffmanEntry[] distanceCodes) => new HuffmanTrees()
    {
        literalTree = DeflateTables.BuildTree(literalCodes),
        distanceTree = DeflateTables.BuildTree(distanceCodes)
    };

    /// <summary>
    /// Keeps only symbols with a nonzero length, storing each symbol's index in CodeEntry.Code, and
    /// then builds the tree from the root at depth 0.
    /// </summary>
    internal static HuffmanNode BuildTree(HuffmanEntry[] codes)
    {
        CodeEntry[] entries = new CodeEntry[codes.Length];
        int count = 0;
        for (int index = 0; index < codes.Length; ++index)
        {
            if (codes[index].Length > 0)
            {
                CodeEntry entry = default(CodeEntry);
                entry.Symbol = codes[index];
                entry.Code = (ushort) index;
                entries[count++] = entry;
            }
        }
        return DeflateTables.BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// Reads codes most significant bit first. An entry whose length equals depth and whose code
    /// equals prefix makes this node a leaf. Every other entry goes to the zero or one child
    /// according to its bit at position length-depth-1, counted from the low end. Entries that
    /// reach a node share its prefix, so for a prefix-free code a leaf has no other entries beside
    /// it. Each call allocates two arrays of size count.
    /// </summary>
    private static HuffmanNode BuildNode(CodeEntry[] entries, int count, int prefix, int depth)
    {
        CodeEntry[] zeros = new CodeEntry[count];
        CodeEntry[] ones = new CodeEntry[count];
        HuffmanNode node = new HuffmanNode();
        node.isLeaf = false;
        int zeroCount = 0;
        int oneCount = 0;
        for (int index = 0; index < count; ++index)
        {
            CodeEntry entry = entries[index];
            if (entry.Symbol.Length == depth && entry.Symbol.Code == prefix)
            {
                node.isLeaf = true;
                node.symbol = entry.Code;
            }
            else if ((entry.Symbol.Code >> entry.Symbol.Length - depth - 1 & 1) == 0)
                zeros[zeroCount++] = entry;
            else
                ones[oneCount++] = entry;
        }
        // A leaf gets no children, so any other entries left at this node are dropped.
        if (!node.isLeaf)
        {
            if (zeroCount > 0)
                node.zero = DeflateTables.BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
            if (oneCount > 0)
                node.one = DeflateTables.BuildNode(ones, oneCount, prefix << 1 | 1, depth + 1);
        }
        return node;
    }

    /// <summary>
    /// Maps a length symbol from 257 to 285 to its base length and its number of extra bits.
    /// </summary>
    internal static void GetLengthInfo(int code, out int baseLength, out int extraBits)
    {
        baseLength = DeflateTables.LengthBase[code - 257];
        extraBits = DeflateTables.LengthExtraBits[code - 257];
    }

    internal static void EncodeLength(int length, out int code, out int extraValue, out int extraBits)
    {
        // When no base matches, BinarySearch returns the complement of the first larger base.
        // Subtracting one gives the largest smaller base. For length 12: the first larger base is
        // 13 at index 9, so baseIndex=8, code 265, extra value 1, 1 extra bit. Lengths must lie between
        // 3 and 258.
        int index = Array.BinarySearch<int>(DeflateTables.LengthBase, length);
        if (index < 0)
        {
            int baseIndex = ~index - 1;
            code = baseIndex + 257;
            extraValue = length - DeflateTables.LengthBase[baseIndex];
            extraBits = DeflateTables.LengthExtraBits[baseIndex];
        }
        else
        {
            // An exact base match: length 13 is found at index 9 and becomes code 266 with extra
            // value 0, yet one extra bit is still written.
            code = 257 + index;
            extraValue = 0;
            extraBits = DeflateTables.LengthExtraBits[index];
        }
    }

    /// <summary>
    /// Uses the same search as EncodeLength over the distance bases, but codes start at 0. For
    /// distance 100, the first larger base is 129 at index 14, so baseIndex is 13, giving code 13,
    /// base 97, extra value 3 and 5 extra bits. Distances must lie between 1 and 32768.
    /// </summary>
    internal static void EncodeDistance(int distance, out int code, out int extraValue, out int extraBits)
    {
        int index = Array.BinarySearch<int>(DeflateTables.DistanceBase, distance);
        if (index < 0)
        {
            int baseIndex = ~index - 1;
            code = baseIndex;
            extraValue = distance - DeflateTables.DistanceBase[baseIndex];
            extraBits = DeflateTables.DistanceExtraBits[baseIndex];
        }
        else
        {
            code = index;
            extraValue = 0;
            extraBits = DeflateTables.DistanceExtraBits[index];
        }
    }

    /// <summary>
    /// maxBits caps every length; the code-length alphabet of a dynamic header allows at most 7.
    /// </summary>
    internal static int[] ComputeCodeLengths(int[] frequencies, int maxBits) => HuffmanBuilder.BuildLengthLimited(frequencies, maxBits);

    /// <summary>
    /// 15 is the DEFLATE limit for literal/length and distance code lengths.
    /// </summary>
    internal static int[] ComputeLengthsLimited15(int[] frequencies) => HuffmanBuilder.BuildLengthLimited(frequencies, 15);

    /// <summary>
    /// 16 repeats the previous length 3–6 times, 17 writes 3–10 zeros and 18 writes 11–138 zeros.
    /// </summary>
    internal static int RepeatExtraBits(int code)
    {
        switch (code)
        {
            case 16:
                return 2;
            case 17:
                return 3;
            case 18:
                return 7;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Output interleaves symbols and extra values: each 16, 17 or 18 is followed directly by its
    /// extra value, so a reader needs RepeatExtraBits to tell those apart from lengths. For example
    /// 0,0,0,0,7,7,7,7,7 becomes 17,1,7,16,1.
    /// </summary>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
    {
        IntList output = new IntList();
        int position = 0;
        while (position < count)
        {
            int length = lengths[offset + position];
            if (length == 0)
            {
                int zeroRun = 0;
                // Counts the zero run from the current position, capped at 138, the most one 18
                // can express; a longer run carries on in the next pass.
                do
                {
                    ++zeroRun;
                    if (zeroRun >= 138)
                        break;
                }
                while (position + zeroRun < count && lengths[offset + position + zeroRun] == 0);
                // 17 needs at least 3 zeros, so shorter runs are written as plain 0 symbols.
                if (zeroRun < 3)
                {
                    if (zeroRun >= 1)
                        output.Add(0);
                    if (zeroRun >= 2)
                        output.Add(0);
                }
                else if (zeroRun < 11)
                {
                    output.Add(17);
                    output.Add(zeroRun - 3);
                }
                else
                {
                    output.Add(18);
                    output.Add(zeroRun - 11);
                }
                position += zeroRun;
            }
            else
            {
                // A nonzero length is written once and up to 6 following copies are counted,
                // because 16 only repeats a length already written. With fewer than 3 copies,
                // later passes write them as literals.
                int value = lengths[offset + position++];
                output.Add(value);
                int repeat = 0;
                while (position + repeat < count && (repeat < 6 && lengths[offset + position + repeat] == value))
                    ++repeat;
                if (repeat >= 3)
                {
                    output.Add(16);
                    output.Add(repeat - 3);
                    position += repeat;
                }
            }
        }
        return output.ToArray();
    }

    private sealed class HuffmanBuilder
    {
        /// <summary>
        /// Sorts the frequencies ascending while carrying symbol indices, drops zero-frequency
        /// symbols, computes lengths for the rest and maps them back, so absent symbols get 0. A
        /// lone used symbol gets length 1 because a code needs at least one bit. Array.Sort is not
        /// stable, so equal frequencies may map to symbols in any order.
        /// </summary>
        internal static int[] BuildLengthLimited(int[] frequencies, int maxBits)
        {
            int[] symbols = new int[frequencies.Length];
            for (int index = 0; index < symbols.Length; ++index)
                symbols[index] = index;
            int[] sorted = new int[frequencies.Length];
            Array.Copy(frequencies, sorted, frequencies.Length);
            Array.Sort<int, int>(sorted, symbols);
            int zeroCount;
            for (zeroCount = 0; zeroCount < sorted.Length && sorted[zeroCount] == 0; ++zeroCount)
            {
            }
            int[] nonZero = new int[sorted.Length - zeroCount];
            Array.Copy(sorted, zeroCount, nonZero, 0, nonZero.Length);
            int[] codeLengths;
            switch (nonZero.Length)
            {
                case 0:
                    codeLengths = new int[0];
                    break;
                case 1:
                    codeLengths = new int[1] { 1 };
                    break;
                default:
                    codeLengths = HuffmanBuilder.PackageMerge(nonZero, maxBits);
                    break;
            }
            int[] result = new int[frequencies.Length];
            for (int index = 0; index < codeLengths.Length; ++index)
                result[symbols[index + zeroCount]] = codeLengths[index];
            return result;
        }

        /// <summary>
        /// Weights must be ascending. Each level is the weights merged with pair sums, called
        /// packages, of the level below. Walking down from the top level, 2(n-1) items are
        /// selected; each original weight among them adds one to its length, and the packages
        /// selected set how many pairs the next lower level gives. For {1,2,3} with maxBits 2,
        /// level 1 is [1,2,3,3]; its four items credit each weight once and use one package, so
        /// level 0 takes 1 and 2, giving lengths {2,2,1}.
        /// </summary>
        private static int[] PackageMerge(int[] weights, int maxBits)
        {
            int length = weights.Length;
            int[] packages = new int[weights.Length / 2];
            for (int index = 0; index < packages.Length; ++index)
                packages[index] = weights[index * 2] + weights[index * 2 + 1];
            int[][] levels = new int[maxBits][];
            levels[0] = weights;
            for (int level = 1; level < maxBits; ++level)
            {
                int[] merged = HuffmanBuilder.Merge(packages, weights);
                levels[level] = merged;
                packages = new int[merged.Length / 2];
                for (int index = 0; index < packages.Length; ++index)
                    packages[index] = merged[index * 2] + merged[index * 2 + 1];
            }
            int[] result = new int[length];
            int levelIndex = maxBits - 1;
            int active = length - 1;
            while (levelIndex >= 0)
            {
                int[] items = levels[levelIndex];
                int packagesUsed = 0;
                int weightIndex = 0;
                for (int itemIndex = 0; itemIndex < active * 2; ++itemIndex)
                {
                    // Items are told apart only by value: Merge puts a weight ahead of an equal
                    // package and weights keep their order, so the next unmatched weight is always
                    // reached before an equal package.
                    if (weightIndex < weights.Length && weights[weightIndex] == items[itemIndex])
                    {
                        ++result[weightIndex];
                        ++weightIndex;
                    }
                    else
                        ++packagesUsed;
                }
                active = packagesUsed;
                --levelIndex;
            }
            return result;
        }

        /// <summary>
        /// Merges two ascending arrays; on equal values the element from second goes first.
        /// </summary>
        private static int[] Merge(int[] first, int[] second)
        {
            int[] result = new int[first.Length + second.Length];
            int firstIndex = 0;
            int secondIndex = 0;
            for (int index = 0; index < result.Length; ++index)
            {
                if (firstIndex < first.Length && secondIndex < second.Length)
                {
                    if (first[firstIndex] < second[secondIndex])
                        result[index] = first[firstIndex++];
                    else
                        result[index] = second[secondIndex++];
                }
                else if (firstIndex < first.Length)
                    result[index] = first[firstIndex++];
                else if (secondIndex < second.Length)
                    result[index] = second[secondIndex++];
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs a code, meaning its bits and length, with the symbol index it decodes to, which is
    /// held in Code.
    /// </summary>
    private struct CodeEntry
    {
        internal HuffmanEntry Symbol;
        internal ushort Code;
    }
}
