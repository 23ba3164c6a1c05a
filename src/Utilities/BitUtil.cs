using UnityEngine;
using System;

/// <summary>
/// Packs several small fields into one int, each addressed by a start bit and a length. Mask
/// positions wrap modulo 32.
/// </summary>
public static class BitUtil
{
    // Write 32-bits or less value to a referenced integer container holding multiple values
    // in each of its bits.
    public static void SetBits( int startBit, int length, int bits, ref int container )
    {
        int mask = CreateInverseMask( startBit, length );

        container = container & mask;
        // bits is shifted in unmasked, so it must fit in length bits; any higher bits land in the
        // neighbouring fields.
        container = container | (bits << (startBit % 32));
    }

    public static void SetBits( int startBit, bool val, ref int container )
    {
        int mask = CreateInverseMask( startBit, 1 );

        container = container & mask;
        if( val )
            container = container | (1 << (startBit % 32));
    }

    // Reads an integer as a sequence of bits and returns an integer value that represents the sequence
    public static int ReadBitsAsInt( int startBit, int bitCount, int container )
    {
        // First apply a bit mask
        int mask = CreateMask(startBit, bitCount );
        int bits = container & mask;

         

        // If the bits are negative, we need so separate the integer off the head as positive bits
        // then the start bits can be accounted for
        if(container < 0)
        {
            uint temp = (uint)bits; // strip off head
            // The unsigned shift keeps a field that reaches bit 31 positive. For example, start 28
            // and count 4 on 0xF0000000 gives 15; a signed shift would give -1.
            return (int)(temp >> startBit);
        }

        // Apply a shift
        return bits >> startBit;
    }

    public static bool ReadBitsAsBool( int startBit, int container )
    {
        // First apply a bit mask
        int mask = 1 << startBit;
        int bits = container & mask;

        // Check if bits are set from 0
        return bits >> startBit == 0 ? false : true;
    }

    public static T ReadBitsAsEnum<T>( int startBit, int bitCount, int container ) where T : struct, IConvertible
    {
        // First apply a bit mask
        int mask = CreateMask(startBit, bitCount );
        int bits = container & mask;

        // Apply a shift
        int val = (int)((uint)bits >> startBit);
        // The value is converted to T without checking that T defines it.
        return (T)System.Enum.ToObject(typeof(T), val);
    }


    // Create a bit mask for a range of bits
    public static int CreateMask(int startBit, int length)
    {
        int mask = 0;
        // i % 32 wraps a position past 31 back to bit 0.
        for( int i = startBit; i < length + startBit; i++ )
            mask |= (1 << (i % 32));
        return mask;
    }

    public static int CreateInverseMask(int startBit, int length)
    {
        int mask = 0;
        for( int i = startBit; i < length + startBit; i++ )
        mask |= (1 << (i % 32));
        return ~mask;
    }

    public static void PrintBits( int container )
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
        for( int i = 31; i >= 0; i-- )
        {
            int bit = container >> i;
            bit &= 1;
            sb.Append(bit.ToString());
        }
        Logger.Log( sb.ToString(), 2, LogTag.Data );
    }
}
