using System;
using System.Security.Cryptography;

namespace CyneRex.UniPacker
{
    /// <summary>
    /// What RsaSimplePacker.Pack or UnPack gave: the bytes, whether the signature holds, the key
    /// made for the recipient, and the error when it failed.
    /// </summary>
    public class RsaSimplePackerResult
    {
        public byte[] ResultBytes { get; set; }

        public bool IsSigned { get; set; }

        public bool IsCryptoError { get; set; }

        public RSAParameters RsaParameters { get; set; }

        public Exception Exception { get; set; }
    }
}
