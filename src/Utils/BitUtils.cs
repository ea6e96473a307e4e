/*
 * Treats an int as four bytes, with index 0 as the lowest eight bits. PackBytesToInt(1, 2, 3, 4)
 * gives 0x01020304; GetByte of that at index 1 gives 3; SetByte at index 1 with value 9 gives
 * 0x01020904.
 */
namespace Assets.Scripts.Utils
{
    public class BitUtils
    {
        private const int byteMask = 0xFF;
        
        public static int PackBytesToInt(byte byte3, byte byte2, byte byte1, byte byte0 = 0)
        {
            return (byte3 << 3 * 8) | (byte2 << 2 * 8) | (byte1 << 1 * 8) | byte0 << 0 * 8;
        }
        
        public static byte GetByte(int source, int byteIndex)
        {
            // The 0xFF mask drops the sign bits that the arithmetic shift copies in when byte 3 is
            // 0x80 or more.
            return (byte)((source >> (8 * byteIndex)) & byteMask);
        }

        public static int SetByte(int source, int byteIndex, byte value)
        {
            var offset = byteIndex * 8;
            var mask = ~(byteMask << offset);
            
            return (source & mask) | (value << offset);
        }
    }
}
