/*
 * Computes a CRC-32 checksum over a file's bytes with a 256-entry lookup table that is built once,
 * when the class is first used.
 */
using System.IO;

namespace CyroTra
{
    /// <summary>
    /// CRC-32（IEEE 802.3，多项式0xEDB88320）
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    // Reflected form: each of the 8 rounds shifts right and folds in the
                    // polynomial when the bit shifted out was 1.
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        /// <summary>
        /// 文件的CRC32，8位大写十六进制
        /// </summary>
        public static string ComputeChecksum(string filePath)
        {
            uint crc = 0xFFFFFFFF;
            using (var stream = File.OpenRead(filePath))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        crc = Table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                    }
                }
            }
            // The register starts at all ones and is inverted here; for an empty file it stays
            // FFFFFFFF, so the result is 00000000.
            return (~crc).ToString("X8");
        }
    }
}
