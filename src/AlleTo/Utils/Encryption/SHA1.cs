/*
 * Hashes bytes into a 20-byte digest and can render it as 40 hex characters. Update packs input
 * into a 16-word block and calls Transform at every 64th byte, which mixes the block into the
 * five-word state over 80 steps. Finish pads the input with its bit length and copies the state
 * into digestBits. Use DoHash for a string, or Update calls followed by Digest, or Finish followed
 * by Digout or Extract. All steps share the instance fields, so one instance hashes one input at a
 * time.
 */
namespace AlleTo.Utils.Encryption
{
    public class SHA1
    {

        #region PUBLIC_METHODS
        /// <summary>
        /// With nsa false, Blk skips its one-bit rotation, so digests differ from those of the
        /// parameterless constructor.
        /// </summary>
        public SHA1(bool nsa)
        {
            count = 0L;
            NSA = nsa;
            Init();
        }

        public SHA1()
        {
            count = 0L;
            NSA = true;
            Init();
        }

        /// <summary>
        /// Restarts from Init, which drops any earlier Update calls. Each char is cast to a byte,
        /// so only its low 8 bits are hashed.
        /// </summary>
        public string DoHash(string s)
        {
            Init();
            for (int i = 0; i < s.Length; i++)
            {
                Update((byte) s[i]);
            }
            Finish();
            return Digout();
        }

        /// <summary>
        /// Packs digestBits into five big-endian ints at digest[offset] through digest[offset+4].
        /// It sees the last Finish; after Digest, Init has already zeroed digestBits, so this
        /// yields zeros.
        /// </summary>
        public void Extract(int[] digest, int offset)
        {
            for (int i = 0; i < 5; i++)
            {
                digest[i + offset] = (digestBits[(4 * i)] << 24 & -16777216) | (digestBits[(4 * i) + 1] << 16 & 0xff0000) | (digestBits[(4 * i) + 2] << 8 & 0xff00) | digestBits[(4 * i) + 3] & 0xff;
            }
        }

        /// <summary>
        /// Zeroes only count and state; block, blockIndex and digestBits are kept.
        /// </summary>
        public void Frob()
        {
            count = 0L;
            state[0] = state[1] = state[2] = state[3] = state[4] = 0;
        }
        #endregion
        #region CLASS_METHODS

        /// <summary>
        /// bits must be 1 to 31 for the two shifts to form a rotation.
        /// </summary>
        private uint Rol(uint value, int bits)
        {
            return value << bits | value >> (32 - bits);
        }

        #endregion
        #region PROTECTED_METHODS

        /// <summary>
        /// Reverses the byte order of block[i] in place: 0x11223344 becomes 0x44332211.
        /// </summary>
        private uint Blk0(uint i)
        {
            block[i] = Rol(block[i], 24) & 4278255360u | Rol(block[i], 8) & 16711935u;
            return block[i];
        }

        /// <summary>
        /// Overwrites ring slot i&amp;15 with the XOR of the words 3, 8, 14 and 16 steps back; for
        /// i=20 these are slots 1, 12, 6 and 4. Calls must therefore come in rising i order, as
        /// Transform makes them.
        /// </summary>
        private uint Blk(uint i)
        {
            block[i & 15] = block[i + 13 & 15] ^ block[i + 8 & 15] ^ block[i + 2 & 15] ^ block[i & 15];
            if (NSA)
            {
                block[i & 15] = Rol(block[i & 15], 1);
            }
            return block[i & 15];
        }

        /// <summary>
        /// Adds to data[z] a choose of w over x and y, the schedule word, a constant and data[v]
        /// rotated by 5, then rotates data[w] by 30. R2 and R4 use XOR in place of the choose, and
        /// R3 uses majority.
        /// </summary>
        private void R0(uint[] data, uint v, uint w, uint x, uint y, uint z, uint i)
        {
            data[z] = data[z] + ((data[w] & (data[x] ^ data[y]) ^ data[y]) + Blk0(i) + 1518500249u + Rol(data[v], 5));
            data[w] = Rol(data[w], 30);
        }

        private void R1(uint[] data, uint v, uint w, uint x, uint y, uint z, uint i)
        {
            data[z] += (data[w] & (data[x] ^ data[y]) ^ data[y]) + Blk(i) + 1518500249u + Rol(data[v], 5);
            data[w] = Rol(data[w], 30);
        }

        private void R2(uint[] data, uint v, uint w, uint x, uint y, uint z, uint i)
        {
            data[z] += (data[w] ^ data[x] ^ data[y]) + Blk(i) + 1859775393u + Rol(data[v], 5);
            data[w] = Rol(data[w], 30);
        }

        private void R3(uint[] data, uint v, uint w, uint x, uint y, uint z, uint i)
        {
            data[z] += ((data[w] | data[x]) & data[y] | data[w] & data[x]) + Blk(i) + 2400959708u + Rol(data[v], 5);
            data[w] = Rol(data[w], 30);
        }

        private void R4(uint[] data, uint v, uint w, uint x, uint y, uint z, uint i)
        {
            data[z] += (data[w] ^ data[x] ^ data[y]) + Blk(i) + 3395469782u + Rol(data[v], 5);
            data[w] = Rol(data[w], 30);
        }

        /// <summary>
        /// Works on the copy dd and then adds it back into state modulo 2^32. Each call shifts the
        /// index roles by one, so the pattern repeats every five steps without moving any values.
        /// </summary>
        private void Transform()
        {
            dd[0] = state[0];
            dd[1] = state[1];
            dd[2] = state[2];
            dd[3] = state[3];
            dd[4] = state[4];
            R0(dd, 0u, 1u, 2u, 3u, 4u, 0u);
            R0(dd, 4u, 0u, 1u, 2u, 3u, 1u);
            R0(dd, 3u, 4u, 0u, 1u, 2u, 2u);
            R0(dd, 2u, 3u, 4u, 0u, 1u, 3u);
            R0(dd, 1u, 2u, 3u, 4u, 0u, 4u);
            R0(dd, 0u, 1u, 2u, 3u, 4u, 5u);
            R0(dd, 4u, 0u, 1u, 2u, 3u, 6u);
            R0(dd, 3u, 4u, 0u, 1u, 2u, 7u);
            R0(dd, 2u, 3u, 4u, 0u, 1u, 8u);
            R0(dd, 1u, 2u, 3u, 4u, 0u, 9u);
            R0(dd, 0u, 1u, 2u, 3u, 4u, 10u);
            R0(dd, 4u, 0u, 1u, 2u, 3u, 11u);
            R0(dd, 3u, 4u, 0u, 1u, 2u, 12u);
            R0(dd, 2u, 3u, 4u, 0u, 1u, 13u);
            R0(dd, 1u, 2u, 3u, 4u, 0u, 14u);
            R0(dd, 0u, 1u, 2u, 3u, 4u, 15u);
            R1(dd, 4u, 0u, 1u, 2u, 3u, 16u);
            R1(dd, 3u, 4u, 0u, 1u, 2u, 17u);
            R1(dd, 2u, 3u, 4u, 0u, 1u, 18u);
            R1(dd, 1u, 2u, 3u, 4u, 0u, 19u);
            R2(dd, 0u, 1u, 2u, 3u, 4u, 20u);
            R2(dd, 4u, 0u, 1u, 2u, 3u, 21u);
            R2(dd, 3u, 4u, 0u, 1u, 2u, 22u);
            R2(dd, 2u, 3u, 4u, 0u, 1u, 23u);
            R2(dd, 1u, 2u, 3u, 4u, 0u, 24u);
            R2(dd, 0u, 1u, 2u, 3u, 4u, 25u);
            R2(dd, 4u, 0u, 1u, 2u, 3u, 26u);
            R2(dd, 3u, 4u, 0u, 1u, 2u, 27u);
            R2(dd, 2u, 3u, 4u, 0u, 1u, 28u);
            R2(dd, 1u, 2u, 3u, 4u, 0u, 29u);
            R2(dd, 0u, 1u, 2u, 3u, 4u, 30u);
            R2(dd, 4u, 0u, 1u, 2u, 3u, 31u);
            R2(dd, 3u, 4u, 0u, 1u, 2u, 32u);
            R2(dd, 2u, 3u, 4u, 0u, 1u, 33u);
            R2(dd, 1u, 2u, 3u, 4u, 0u, 34u);
            R2(dd, 0u, 1u, 2u, 3u, 4u, 35u);
            R2(dd, 4u, 0u, 1u, 2u, 3u, 36u);
            R2(dd, 3u, 4u, 0u, 1u, 2u, 37u);
            R2(dd, 2u, 3u, 4u, 0u, 1u, 38u);
            R2(dd, 1u, 2u, 3u, 4u, 0u, 39u);
            R3(dd, 0u, 1u, 2u, 3u, 4u, 40u);
            R3(dd, 4u, 0u, 1u, 2u, 3u, 41u);
            R3(dd, 3u, 4u, 0u, 1u, 2u, 42u);
            R3(dd, 2u, 3u, 4u, 0u, 1u, 43u);
            R3(dd, 1u, 2u, 3u, 4u, 0u, 44u);
            R3(dd, 0u, 1u, 2u, 3u, 4u, 45u);
            R3(dd, 4u, 0u, 1u, 2u, 3u, 46u);
            R3(dd, 3u, 4u, 0u, 1u, 2u, 47u);
            R3(dd, 2u, 3u, 4u, 0u, 1u, 48u);
            R3(dd, 1u, 2u, 3u, 4u, 0u, 49u);
            R3(dd, 0u, 1u, 2u, 3u, 4u, 50u);
            R3(dd, 4u, 0u, 1u, 2u, 3u, 51u);
            R3(dd, 3u, 4u, 0u, 1u, 2u, 52u);
            R3(dd, 2u, 3u, 4u, 0u, 1u, 53u);
            R3(dd, 1u, 2u, 3u, 4u, 0u, 54u);
            R3(dd, 0u, 1u, 2u, 3u, 4u, 55u);
            R3(dd, 4u, 0u, 1u, 2u, 3u, 56u);
            R3(dd, 3u, 4u, 0u, 1u, 2u, 57u);
            R3(dd, 2u, 3u, 4u, 0u, 1u, 58u);
            R3(dd, 1u, 2u, 3u, 4u, 0u, 59u);
            R4(dd, 0u, 1u, 2u, 3u, 4u, 60u);
            R4(dd, 4u, 0u, 1u, 2u, 3u, 61u);
            R4(dd, 3u, 4u, 0u, 1u, 2u, 62u);
            R4(dd, 2u, 3u, 4u, 0u, 1u, 63u);
            R4(dd, 1u, 2u, 3u, 4u, 0u, 64u);
            R4(dd, 0u, 1u, 2u, 3u, 4u, 65u);
            R4(dd, 4u, 0u, 1u, 2u, 3u, 66u);
            R4(dd, 3u, 4u, 0u, 1u, 2u, 67u);
            R4(dd, 2u, 3u, 4u, 0u, 1u, 68u);
            R4(dd, 1u, 2u, 3u, 4u, 0u, 69u);
            R4(dd, 0u, 1u, 2u, 3u, 4u, 70u);
            R4(dd, 4u, 0u, 1u, 2u, 3u, 71u);
            R4(dd, 3u, 4u, 0u, 1u, 2u, 72u);
            R4(dd, 2u, 3u, 4u, 0u, 1u, 73u);
            R4(dd, 1u, 2u, 3u, 4u, 0u, 74u);
            R4(dd, 0u, 1u, 2u, 3u, 4u, 75u);
            R4(dd, 4u, 0u, 1u, 2u, 3u, 76u);
            R4(dd, 3u, 4u, 0u, 1u, 2u, 77u);
            R4(dd, 2u, 3u, 4u, 0u, 1u, 78u);
            R4(dd, 1u, 2u, 3u, 4u, 0u, 79u);
            state[0] += dd[0];
            state[1] += dd[1];
            state[2] += dd[2];
            state[3] += dd[3];
            state[4] += dd[4];
        }

        #endregion
        #region INTERNAL_PRIVATE_METHODS

        /// <summary>
        /// Stale block words need no clearing, because Update masks each byte slot before writing
        /// it.
        /// </summary>
        protected void Init()
        {
            state[0] = 1732584193u;
            state[1] = 4023233417u;
            state[2] = 2562383102u;
            state[3] = 271733878u;
            state[4] = 3285377520u;
            count = 0L;
            digestBits = new byte[20];
            blockIndex = 0;
        }

        /// <summary>
        /// Places b lowest byte first: blockIndex 5 goes to block[1] bits 8 to 15. The old byte is
        /// masked out because block is reused from one block to the next; count gains 8 bits per
        /// byte.
        /// </summary>
        public void Update(byte b)
        {
            int o = (8 * (blockIndex & 3));

            count += 8;

            block[blockIndex >> 2] &= ~(((uint) 0xff) << o);
            block[blockIndex >> 2] |= (uint) ((b & 255) << o);
            blockIndex++;

            if (blockIndex == 64)
            {
                Transform();
                blockIndex = 0;
            }
        }

        public void Update(byte[] data, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                Update(data[offset + i]);
            }
        }

        /// <summary>
        /// Init runs after the copy, so the instance is ready for new input.
        /// </summary>
        public byte[] Digest()
        {
            Finish();
            byte[] digest = new byte[20];
            for (int i = 0; i < digestBits.Length; i++)
            {
                digest[i] = digestBits[i];
            }
            Init();
            return digest;
        }

        /// <summary>
        /// A nibble above 9 becomes 'A' plus its excess over 10, and any other nibble becomes a
        /// digit, so byte 0x3C gives 3C.
        /// </summary>
        public string Digout()
        {
            string text = string.Empty;
            for (int i = 0; i < 20; i++)
            {
                char high = (char) (digestBits[i] >> 4 & 15);
                char low = (char) (digestBits[i] & 15);
                high = (high > 9) ? (char) ('A' + (high - 10)) : (char) ('0' + high);
                low = (low > 9) ? (char) ('A' + (low - 10)) : (char) ('0' + low);
                text += high;
                text += low;
            }
            return text;
        }

        /// <summary>
        /// The length is saved before padding, since each Update below adds to count. After the
        /// 0x80 marker, zeros run to index 56, wrapping through Transform if the marker landed past
        /// index 55; the 8-byte length then fills the block. For a 3-byte message, count is 24, the
        /// marker sits at 3 and the length at 56 to 63. Calling Finish twice pads again.
        /// </summary>
        public void Finish()
        {
            byte[] lengthBytes = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                lengthBytes[i] = (byte) (count >> (7 - i) * 8 & 255L);
            }
            Update(128);
            while (blockIndex != 56)
            {
                Update(0);
            }
            for (int i = 0; i < 8; i++)
            {
                Update(lengthBytes[i]);
            }
            for (int i = 0; i < 20; i++)
            {
                digestBits[i] = (byte) (state[i >> 2] >> (3 - (i & 3)) * 8 & 255);
            }
        }

        #endregion
        /// <summary>
        /// Message length in bits.
        /// </summary>
        private long count;
        private uint[] state = new uint[5];
        private byte[] digestBits;
        private uint[] block = new uint[16];
        /// <summary>
        /// Next byte position in block, from 0 to 63.
        /// </summary>
        private int blockIndex;
        private bool NSA = true;
        private uint[] dd = new uint[5];
    }
}
