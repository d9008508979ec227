using System;

namespace com.google.zxing.common
{
	/// <summary> This provides an easy abstraction to read bits at a time from a sequence of bytes, where the
	/// number of bits read is not often a multiple of 8.
	///
	/// </summary>
	public sealed class BitSource
	{
        /// <summary>
        /// The read position is byteOffset whole bytes plus bitOffset (0 to 7) bits into the next
        /// byte.
        /// </summary>
        private sbyte[] bytes;
        private int byteOffset;
        private int bitOffset;
		
		/// <param name="bytes">bytes from which this will read bits. Bits will be read from the first byte first.
		/// Bits are read within a byte from most-significant to least-significant bit.
		/// </param>
		public BitSource(sbyte[] bytes)
		{
			this.bytes = bytes;
		}
		
		/// <param name="numBits">number of bits to read
		/// </param>
		/// <returns> int representing the bits read. The bits will appear as the least-significant
		/// bits of the int
		/// </returns>
        /// <exception cref="ArgumentException">if numBits isn't in [1,32] or more than is available</exception>
        /// 
		public int readBits(int numBits)
		{
			// 32 is the most bits an int result can hold, and no more than remain can be read.
			if (numBits < 1 || numBits > 32 || numBits > available())
			{
				throw new System.ArgumentException();
			}
			
			int result = 0;
			
			// First, read remainder from current byte
			if (bitOffset > 0)
			{
				int bitsLeft = 8 - bitOffset;
				int toRead = numBits < bitsLeft?numBits:bitsLeft;
				int bitsToNotRead = bitsLeft - toRead;
				// Example: with bitOffset 3 and numBits 2, bitsLeft is 5, toRead is 2,
				// bitsToNotRead is 3 and mask is 0x18, so bits 4 and 3 are taken.
				int mask = (0xFF >> (8 - toRead)) << bitsToNotRead;
				result = (bytes[byteOffset] & mask) >> bitsToNotRead;
				numBits -= toRead;
				bitOffset += toRead;
				if (bitOffset == 8)
				{
					bitOffset = 0;
					byteOffset++;
				}
			}
			
			// Next read whole bytes
			if (numBits > 0)
			{
                while (numBits >= 8)
				{
					// Masking with 0xFF drops sign extension, so a negative sbyte does not fill
					// the upper bits with ones.
					result = (result << 8) | (bytes[byteOffset] & 0xFF);
					byteOffset++;
					numBits -= 8;
				}
				
				// Finally read a partial byte
				if (numBits > 0)
				{
					// byteOffset stays on this partly read byte; bitOffset was 0 here and becomes
					// numBits.
					int bitsToNotRead = 8 - numBits;
					int mask = (0xFF >> bitsToNotRead) << bitsToNotRead;
					result = (result << numBits) | ((bytes[byteOffset] & mask) >> bitsToNotRead);
					bitOffset += numBits;
				}
			}
			
			return result;
		}
		
		/// <returns> number of bits that can be read successfully
		/// </returns>
		public int available()
		{
			// Example: 3 bytes with byteOffset 1 and bitOffset 5 give 8 * 2 - 5 = 11.
			return 8 * (bytes.Length - byteOffset) - bitOffset;
		}
	}
}
