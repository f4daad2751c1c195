using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Game.Utils
{
    /// <summary>
    /// Readers for the binary config tables. The format, little-endian and uncompressed:
    /// Int32 4 bytes, Int16 2 bytes, Byte 1 byte, Bool 1 byte (0 or 1), Float32 4-byte IEEE;
    /// String is an Int32 byte length then UTF-8 bytes (length 0 is "", never null);
    /// Int32Array, Float32Array and StringArray are an Int32 count then the elements, and a count
    /// of 0 reads as null. Each table starts with an Int32 record count.
    /// </summary>
    public static class ParseUtil
    {
        public static int ReadInt32(MemoryStream ms)
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Read(ms, 4));
        }

        public static short ReadInt16(MemoryStream ms)
        {
            return BinaryPrimitives.ReadInt16LittleEndian(Read(ms, 2));
        }

        public static byte ReadByte(MemoryStream ms)
        {
            return Read(ms, 1)[0];
        }

        public static bool ReadBool(MemoryStream ms)
        {
            return Read(ms, 1)[0] != 0;
        }

        public static float ReadFloat32(MemoryStream ms)
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Read(ms, 4));
        }

        public static string ReadString(MemoryStream ms)
        {
            int length = ReadInt32(ms);
            return length == 0 ? string.Empty : Encoding.UTF8.GetString(Read(ms, length));
        }

        public static int[] ReadInt32Array(MemoryStream ms)
        {
            return ReadArray(ms, ReadInt32);
        }

        public static float[] ReadFloat32Array(MemoryStream ms)
        {
            return ReadArray(ms, ReadFloat32);
        }

        public static string[] ReadStringArray(MemoryStream ms)
        {
            return ReadArray(ms, ReadString);
        }

        /// <summary>
        /// An Int32 count, then that many elements read by readOne; a count of 0 gives null.
        /// </summary>
        private static T[] ReadArray<T>(MemoryStream ms, Func<MemoryStream, T> readOne)
        {
            int count = ReadInt32(ms);
            if (count == 0) return null;
            T[] arr = new T[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = readOne(ms);
            }
            return arr;
        }

        /// <summary>
        /// The next count bytes; a table that ends early throws instead of reading zeros.
        /// </summary>
        private static byte[] Read(MemoryStream ms, int count)
        {
            byte[] bytes = new byte[count];
            ms.ReadExactly(bytes, 0, count);
            return bytes;
        }
    }
}
