/*
 * Static helpers that validate hex or binary text and convert between bytes, BitArray values and
 * 32-bit integers. BytesToBits turns each byte into its own 8-bit BitArray, and ToByte and ToBytes
 * pack bits back into bytes. ToInt32 and ToUInt32 build on ToBytes, so they use the same bit
 * weighting, where BitArray index 0 is the least significant bit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace MMBinaryViewer
{
    public static class BitFunc
    {
        public static bool OnlyHexInString(string test)
        {
            // The whole string must be one or more hex digits; an empty string fails because of
            // the plus.
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }
        public static bool OnlyBinaryInString(string test)
        {
            return Regex.IsMatch(test, @"\A[0-1]+\Z");
        }
        public static BitArray ReverseBits(BitArray bitArray)
        {
            // Builds a new array, so the caller's BitArray is left unchanged.
            var reversed = bitArray.Cast<bool>().ToArray();
            Array.Reverse(reversed);
            return new BitArray(reversed);
        }
        public static List<BitArray> BytesToBits(byte[] bytes)
        {
            // Output length comes from MMBV's round trip of the input length, not from
            // bytes.Length directly, so the list may be padded or cut short.
            int byteCount = MMBV.ByteCountToByte(MMBV.ByteToByteCount((byte)bytes.Length));
            List<BitArray> nData = new List<BitArray>();
            for (int i = 0; i < byteCount; i++)
            {
                if (i < bytes.Length)
                {
                    nData.Add(new BitArray(new byte[1] { bytes[i] }));
                }
                else
                {
                    // Slots past the input are filled with an 8-bit array that is all false, which
                    // reads as a zero byte.
                    nData.Add(new BitArray(8));
                }
            }
            return nData;
        }
        public static byte ToByte(BitArray bits)
        {
            int bitIndex = 0;
            byte value = 0;
            foreach (bool bit in bits)
            {
                // Only the first eight bits count, with bit i weighted 2^i, and the rest are
                // ignored; for example, bits true,false,true give 5.
                if (bitIndex <= 7)
                {
                    value += (byte)((bit ? 1 : 0) << bitIndex);
                    ++bitIndex;
                }
            }
            return value;
        }
        public static byte[] ToBytes(BitArray bits)
        {
            int bitIndex = 0;
            byte value = 0;
            List<byte> bytes = new List<byte>();
            foreach (bool bit in bits)
            {
                value += (byte)((bit ? 1 : 0) << bitIndex);
                ++bitIndex;
                // A byte is emitted only after each full group of eight bits. Leftover bits are
                // dropped, so 10 bits yield one byte.
                if (bitIndex % 8 == 0)
                {
                    bytes.Add(value);
                    value = 0;
                    bitIndex = 0;
                }
            }
            return bytes.ToArray();
        }
        public static int ToInt32(BitArray bits)
        {
            // Bytes not filled from the bits stay 0xFF. For example, bits giving {01,02} become
            // {01,02,FF,FF}, are reversed on a little-endian host, and read as 0x0102FFFF.
            byte[] bytesIn = new byte[] { 0xff, 0xff, 0xff, 0xff };
            var bytesOut = ToBytes(bits);
            Array.Copy(bytesOut, 0, bytesIn, 0, bytesOut.Length >= 4 ? 4 : bytesOut.Length);
            // The reversal makes the first packed byte the most significant one.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytesIn);
            }
            return BitConverter.ToInt32(bytesIn, 0);
        }
        public static uint ToUInt32(BitArray bits)
        {
            // Here the padding is zero, so the same {01,02} reads as 0x01020000.
            byte[] bytes = new byte[4] { 0, 0, 0, 0 };
            var bytesOut = ToBytes(bits);
            Array.Copy(bytesOut, 0, bytes, 0, bytesOut.Length >= 4 ? 4 : bytesOut.Length);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
