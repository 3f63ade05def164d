/*
 * Packs a string into one signed byte array using hybrid encryption: a fresh Rijndael key and IV
 * encrypt the payload, and each RSA recipient key receives its own OAEP-encrypted copy of a fixed
 * marker, the IV and the key. The constructors load the master and extra recipient keys, and
 * InitSignerProviderKeys must run before packing for SignData to produce real signatures. PackData
 * writes a header of the master public key, the per-recipient key blocks, an outer signature over
 * the ciphertext, and then the ciphertext itself. The helpers compress, decompress, sign, verify
 * and check the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace CyneRex.UniPacker
{
    public class RsaTemplatePacker
    {
        /// <summary>
        /// Marker of 200 bytes, each set to 1 by the constructors; it is encrypted into every key
        /// block and compared by IsPrefixValid.
        /// </summary>
        readonly byte[] _preFix;
        public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";
        /// <summary>
        /// Holds a freshly generated 2048-bit key unless the constructor is given key XML, which
        /// replaces it.
        /// </summary>
        readonly RSACryptoServiceProvider _masterProvider;
        RSACryptoServiceProvider _verifyProvider;
        RSACryptoServiceProvider _cipherProvider;
        /// <summary>
        /// Extra recipients, each of which gets its own copy of the marker, IV and key in PackData.
        /// </summary>
        readonly List<RSACryptoServiceProvider> _otherRsa;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        RSACryptoServiceProvider CreateProvider(int a)
        {
            return new RSACryptoServiceProvider(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RsaTemplatePacker(string masterRSAKeys)
        {
            _preFix = new byte[200];
            for (int i = 0; i < _preFix.Length; i++)
            {
                _preFix[i] = 1;
            }
            _masterProvider = CreateProvider(2048);
            if (!string.IsNullOrEmpty(masterRSAKeys))
                _masterProvider.FromXmlString(masterRSAKeys);
            _otherRsa = new List<RSACryptoServiceProvider>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RsaTemplatePacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
        {
            _preFix = new byte[200];
            for (int i = 0; i < _preFix.Length; i++)
            {
                _preFix[i] = 1;
            }
            _masterProvider = CreateProvider(2048);
            if (!string.IsNullOrEmpty(masterRSAKeys))
                _masterProvider.FromXmlString(masterRSAKeys);
            _otherRsa = new List<RSACryptoServiceProvider>();
            if (otherKeyPairs != null)
            {
                foreach (string key in otherKeyPairs)
                {
                    RSACryptoServiceProvider p = CreateProvider(2048);
                    p.FromXmlString(key);
                    _otherRsa.Add(p);
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitSignerProviderKeys(string keys)
        {
            _verifyProvider = CreateProvider(2048);
            _verifyProvider.FromXmlString(keys);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenKeysPair()
        {
            RSACryptoServiceProvider p2 = CreateProvider(2048);
            var stB = new StringBuilder();
            stB.AppendLine(p2.ToXmlString(true));
            stB.AppendLine();
            stB.Append(p2.ToXmlString(false));
            p2.Clear();
            return stB.ToString();
        }
        public RSACryptoServiceProvider CipherProvider
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _cipherProvider; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] EncryptData(string source)
        {
            return PackData(source, false);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] EncryptData2(string source)
        {
            return PackData(source, true);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        byte[] PackData(string a, bool b)
        {
            List<byte> mergedSigned = new List<byte>();
            List<byte> sender = new List<byte>(Encoding.ASCII.GetBytes(_masterProvider.ToXmlString(false)));
            // Pads the public key XML with zeros to at least 512 bytes; longer XML is kept whole
            // and widens the header.
            while (sender.Count < 512)
            {
                sender.Add(0);
            }
            // In binary mode the header loses its first byte, so a padded header is 511 bytes
            // instead of 512.
            if (b) sender.RemoveAt(0);
            mergedSigned.AddRange(sender.ToArray());
            mergedSigned.AddRange(_masterProvider.Encrypt(_preFix, true));

            RijndaelManaged symmetrical = new RijndaelManaged();
            symmetrical.GenerateIV();
            symmetrical.GenerateKey();
            mergedSigned.AddRange(_masterProvider.Encrypt(symmetrical.IV, true));
            mergedSigned.AddRange(_masterProvider.Encrypt(symmetrical.Key, true));

            // The cipher provider is added at the front only for this call and removed afterwards,
            // so _otherRsa keeps its constructor contents between calls.
            if (_cipherProvider != null) _otherRsa.Insert(0, _cipherProvider);
            // The recipient count is a 4-byte int in machine byte order, written before the
            // recipient blocks.
            mergedSigned.AddRange(BitConverter.GetBytes(_otherRsa.Count));

            foreach (RSACryptoServiceProvider otherRsa in _otherRsa)
            {
                mergedSigned.AddRange(otherRsa.Encrypt(_preFix, true));
                mergedSigned.AddRange(otherRsa.Encrypt(symmetrical.IV, true));
                mergedSigned.AddRange(otherRsa.Encrypt(symmetrical.Key, true));
            }
            if (_cipherProvider != null) _otherRsa.Remove(_cipherProvider);

            ICryptoTransform enc = symmetrical.CreateEncryptor(symmetrical.Key, symmetrical.IV);
            byte[] content;
            using (MemoryStream mStream2 = new MemoryStream())
            {
                using (CryptoStream cStream2 = new CryptoStream(mStream2, enc, CryptoStreamMode.Write))
                {
                    if (b)
                    {
                        byte[] byteary = Encoding.UTF8.GetBytes(a);
                        byteary = GZip(byteary);
                        byte[] signature = SignData(byteary);
                        // Writes an int signature length, the signature, an int payload length and
                        // the gzipped payload, in that order.
                        using (BinaryWriter writer = new BinaryWriter(cStream2))
                        {
                            writer.Write(signature.Length);
                            writer.Write(signature);
                            writer.Write(byteary.Length);
                            writer.Write(byteary);
                        }
                    }
                    else
                    {
                        // The signature covers the UTF-8 bytes of the uncompressed text.
                        string content2 = Convert.ToBase64String(SignData(Encoding.UTF8.GetBytes(a)));
                        using (StreamWriter writer = new StreamWriter(cStream2))
                        {
                            writer.WriteLine(content2);
                            writer.Write(a);
                        }
                    }
                }
                // The array is read only after the CryptoStream is disposed, because its final
                // padded block is flushed then.
                content = mStream2.ToArray();
                // The outer signature covers the encrypted bytes, and it comes before them in the
                // output.
                mergedSigned.AddRange(SignData(content));
                mergedSigned.AddRange(content);
            }
            symmetrical.Clear();
            return mergedSigned.ToArray();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static byte[] GZip(object a)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    gzip.Write((byte[])a, 0, ((byte[])a).Length);
                    gzip.Flush();
                }
                return output.ToArray();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string Decompress(object a)
        {
            using (var input = new MemoryStream((byte[])a))
            {
                using (var gzip = new GZipStream(input, CompressionMode.Decompress))
                {
                    var buffer = new byte[4096];
                    using (var output = new MemoryStream())
                    {
                        var red = 0;
                        while ((red = gzip.Read(buffer, 0, 4096)) > 0)
                        {
                            output.Write(buffer, 0, red);
                        }
                        return Encoding.UTF8.GetString(output.ToArray());
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool IsPrefixValid(IEnumerable<byte> a)
        {
            try
            {
                return !a.Where(DiffersFromPrefix).Any();
            }
            catch
            {
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        byte[] SignData(byte[] a)
        {
            try
            {
                return _verifyProvider.SignData(a, new SHA1CryptoServiceProvider());
            }
            catch
            {
                return new byte[256];
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool VerifySignature(object a, object b, object c)
        {
            try
            {
                return ((RSACryptoServiceProvider)a).VerifyData((byte[])b, new SHA1CryptoServiceProvider(), (byte[])c);
            }
            catch
            {
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool DiffersFromPrefix(byte value, int i)
        {
            return _preFix[i] != value;
        }

    }

}
