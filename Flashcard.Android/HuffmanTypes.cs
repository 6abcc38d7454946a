using System;

/// <summary>
/// This class represents a growable list of integers.
/// </summary>
internal class IntList
{
    /// <summary>
    /// Only the first count slots hold values.
    /// </summary>
    private int[] items;

    private int count = 0;

    public int Count => count;

    /// <summary>
    /// Gets an integer at a position in the array.
    /// </summary>
    /// <value>  The integer at the position.
    /// </value>
    public int this[int index] => items[index];

    /// <summary>
    /// Creates an empty list.
    /// </summary>
    public IntList()
    {
        // Starts at 16 slots; the first Add past the capacity doubles it.
        items = new int[16];
    }

    /// <summary>
    /// Adds an integer to the array.
    /// </summary>
    /// <param name="value">
    /// The integer to add.
    /// </param>
    /// <returns>The index of the added integer.</returns>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Doubling keeps growth cost linear: 16, 32, 64 and so on.
            int[] newArray = new int[count << 1];
            Array.Copy(items, 0, newArray, 0, count);
            items = newArray;
        }
        items[count] = value;
        // Returns the index before the increment, the slot just written.
        return count++;
    }

    /// <summary>
    /// Converts the list to an array of integers.
    /// </summary>
    /// <returns>
    /// An int array containing the integers.
    /// </returns>
    public int[] ToArray()
    {
        int[] retVal = new int[count];
        Array.Copy(items, 0, retVal, 0, count);
        return retVal;
    }
}

/// <summary>
/// This class represents a node in a Huffman Tree.
/// </summary>
internal sealed class HuffmanNode
{
    /// <summary>
    /// Only leaf nodes carry a meaningful symbol; inner nodes use zero and one.
    /// </summary>
    internal bool isLeaf;

    internal ushort symbol = 0;

    internal HuffmanNode zero = null;

    internal HuffmanNode one = null;

    public HuffmanNode()
    {

    }
}

/// <summary>
/// This class holds the literal/length and distance trees of a block.
/// </summary>
internal sealed class HuffmanTrees
{
    internal HuffmanNode literalTree = null;
    internal HuffmanNode distanceTree = null;
    public HuffmanTrees()
    {
    }
}

/// <summary>
/// A Huffman code and its length in bits.
/// </summary>
internal struct HuffmanEntry
{
    public int Code;
    public int Length;
}
