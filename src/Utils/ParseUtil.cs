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
            int count = ReadInt32(ms);
            if (count == 0) return null;
            int[] arr = new int[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = ReadInt32(ms);
            }
            return arr;
        }

        public static float[] ReadFloat32Array(MemoryStream ms)
        {
            int count = ReadInt32(ms);
            if (count == 0) return null;
            float[] arr = new float[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = ReadFloat32(ms);
            }
            return arr;
        }

        public static string[] ReadStringArray(MemoryStream ms)
        {
            int count = ReadInt32(ms);
            if (count == 0) return null;
            string[] arr = new string[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = ReadString(ms);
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
