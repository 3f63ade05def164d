/*
 * A range encoder that writes coded symbols, probability-weighted bits and raw bits as bytes to a
 * base stream. Low holds the lower end of the interval with room for a carry in bit 32, and Range
 * holds its width. Whenever Range falls below 2^24, it is shifted up a byte and ShiftLow emits the
 * top byte of Low. Callers set the stream, call Init, encode, and then call FlushEncoder before
 * flushing or closing the stream.
 */
using System;
using System.IO;

namespace RangeCoding
{
    class RangeEncoder
    {
        private System.IO.Stream stream;
        public ulong Low;
        public UInt32 Range;
        /// <summary>
        /// Counts the pending byte in cache plus any 0xFF bytes held back in case a later carry
        /// ripples through them.
        /// </summary>
        private UInt32 cacheSize;
        private Byte cache;
        private Int64 startPosition;

        public void SetBaseStream(System.IO.Stream baseStream) 
        {
            stream = baseStream;
        }

        public void ReleaseStream() { stream = null; }
        
        public void Init()
        {
            Low = 0;
            Range = 0xFFFFFFFF;
            cacheSize = 1;
            cache = 0;

            startPosition = stream.Position;
        }

        public void FlushEncoder()
        {
            // Five shifts push out the cached byte and all four bytes of Low.
            for (int i = 0; i < 5; i++)
            {
                ShiftLow();
            }
        }
        
        public void FlushStream() { stream.Flush(); }
        public void CloseStream() { stream.Close(); }

        public void EncodeSymbol(UInt32 start, UInt32 size, UInt32 total)
        {
            // Range is divided by total before Low is advanced by start units, so total must be
            // nonzero.
            Low += (ulong)start * (Range = Range / total);
            Range *= size;
            while (Range < (1 << 24))
            {
                Range <<= 8;
                ShiftLow();
            }
        }

        public void ShiftLow()
        {
            // A top byte below 0xFF, or a carry in bit 32, settles the pending bytes: the carry is
            // added to cache, and each held 0xFF wraps to 0x00 when a carry is present.
            if ((UInt32)Low < (UInt32)0xFF000000 || (int)(Low >> 32) == 1)
            {
                Byte temp = cache;
                do
                {
                    stream.WriteByte((Byte)(temp + (Byte)(Low >> 32)));
                    temp = 0xFF;
                }
                while (--cacheSize != 0);
                cache = (Byte)(((UInt32)Low) >> 24);
            }
            cacheSize++;
            Low = (((UInt32)Low) << 8);
        }

        public void EncodeDirectBits(UInt32 value, int numTotalBits)
        {
            int i;
            for (i = numTotalBits - 1; i >= 0; i--)
            {
                Range >>= 1;
                if (((value >> i) & 1) == 1)
                    Low += Range;
                if (Range < (1 << 24))
                {
                    Range <<= 8;
                    ShiftLow();
                }
            }
        }

        public void EncodeBit(uint size0, int numBits, uint symbol)
        {
            // size0 is the probability of a 0 scaled to 2^numBits. For example, with Range 2^32-1,
            // numBits 11 and size0 1024, newBound is 2147482624, about half the range.
            UInt32 newBound = (Range >> numBits) * size0;
            if (symbol != 0)
            {
                Low += newBound;
                Range -= newBound;
            }
            else
                Range = newBound;
            while (Range < (1 << 24))
            {
                Range <<= 8;
                ShiftLow();
            }
        }

        public Int64 GetProcessedSize()
        {
            // Counts the bytes written since Init plus the bytes still pending: those held in the
            // cache and four more still inside Low.
            return ((Int64)cacheSize + stream.Position - startPosition + 4);
        }
    };
}
