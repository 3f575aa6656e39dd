/*
 * Computes the standard reflected CRC-32 with a 256-entry table that is built once, when the class
 * is first used. Each input byte then costs one table lookup and one shift.
 */
namespace QuadeRio.WMC
{
    /// <summary>
    /// The CRC-32 of ZIP (reflected polynomial 0xEDB88320, initial and final value 0xFFFFFFFF).
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        public static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            // For an empty array the loop never runs, so the result is 0xFFFFFFFF ^ 0xFFFFFFFF,
            // which is 0.
            return crc ^ 0xFFFFFFFF;
        }
    }
}
