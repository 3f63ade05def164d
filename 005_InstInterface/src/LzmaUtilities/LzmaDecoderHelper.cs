/*
 * Decompresses an LZMA stream held in a byte array and returns the decoded bytes. The input is
 * read as a 5-byte properties header, then an 8-byte little-endian uncompressed size, then the
 * compressed data, which goes to the decoder in a single call.
 */
using System;
using System.IO;
using InstHost.SevenZip;

namespace LzmaUtilities {
    class LzmaDecoderHelper	{
        public static byte[] Decompress(byte[] data) {
            MemoryStream input = new MemoryStream(data);
            try {
                MemoryStream output = new MemoryStream();
                try {
                    InstHost.SevenZip.Compression.LZMA.Decoder decoder = new InstHost.SevenZip.Compression.LZMA.Decoder();
                    byte[] properties = new byte[5];
                    // With fewer than 5 bytes of input there is no usable header, so it throws
                    // before decoding.
                    if (input.Read(properties, 0, 5) != 5) {
                        throw new Exception((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(17666));
                    }

                    decoder.SetDecoderProperties(properties);
                    long outSize = 0;
                    int i = 0;
                    while (i < 8) {
                        int value = input.ReadByte();
                        if (value < 0) {
                            throw new Exception((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(17718));
                        }

                        // Bytes are assembled little-endian, with byte i placed at bit 8*i, so the
                        // bytes 10 00 00 00 00 00 00 00 give a size of 16.
                        outSize |= ((long)((Byte)(value))) << (8 * i);
                        i++;
                    }

                    // Everything after the 13-byte header is passed on as compressed input.
                    long inSize = input.Length - input.Position;
                    decoder.Code(input, output, inSize, outSize, null);
                    return output.ToArray();
                }
                finally {
                    if (output != null) {
                        output.Dispose();
                    }
                }
            }
            finally {
                if (input != null) {
                    input.Dispose();
                }
            }
        }
    }
}
