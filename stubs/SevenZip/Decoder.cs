// Stands in for the LZMA decoder of the 7-Zip SDK, which the installer program compiled in under
// InstHost.SevenZip: the members LzmaUtilities.LzmaDecoderHelper calls, the decoding done by
// SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace InstHost.SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace InstHost.SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        /// <summary>Decodes inSize bytes of the input into outSize bytes of the output.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(properties, inStream, inSize, outSize))
                lzma.CopyTo(outStream);
        }
    }
}
