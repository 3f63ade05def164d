/*
 * Packs data into a hybrid envelope. A fresh Rijndael key and IV encrypt the payload, and the IV
 * and key are each wrapped with RSA-OAEP for the main key pair and for every extra public key, so
 * any of those key holders can open it. The envelope starts with the sender's public key XML and
 * ends with an RSA SHA-1 signature followed by the ciphertext. Decryption reads that layout back
 * and finds the entry the main private key opens by checking a fixed 200-byte marker. It then
 * verifies the signature with the embedded sender key and returns text or raw bytes in a result
 * object. A decrypt stores the sender's key in _cipherProvider, and later encryptions add that key
 * as one more recipient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using NLog;
using InstUniPacker;
using System.Runtime.CompilerServices;

namespace CyneRex.UniPacker
{

    public class RsaUniPacker
    {
        /// <summary>
        /// Every RSA block the encoder writes is 256 bytes because the providers are built with
        /// this 2048-bit size, and the decoder's fixed 256-byte offsets assume keys of this size.
        /// </summary>
        public const int KEY_SIZE_INT = 2048;
        public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RSACryptoServiceProvider GenRSAProvider(int keysize)
        {
            return new RSACryptoServiceProvider(keysize);
        }

        private readonly RSACryptoServiceProvider mainProvider;  // privat and public
        private RSACryptoServiceProvider _cipherProvider;
        private readonly List<RSACryptoServiceProvider> _addPublicProviders;	// list of public keys
        /// <summary>
        /// Fixed 200-byte plaintext of ones, encrypted once per recipient so a decoder can tell
        /// which entry its private key opens. 200 bytes fits under the 214-byte OAEP SHA-1 limit of
        /// a 2048-bit key (256 - 2*20 - 2).
        /// </summary>
        private readonly Byte[] OnlyPublicBit;

        public static Int32 PackerState = int.MaxValue;
        public static Int32 SequentalErrors = 0;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPacker(string masterRSAKeys)
        {
            // With a null or empty key string the instance keeps this freshly generated pair,
            // whose private half is not exported by any code here.
            mainProvider = GenRSAProvider(KEY_SIZE_INT);

            if (!String.IsNullOrEmpty(masterRSAKeys))
                mainProvider.FromXmlString(masterRSAKeys);
            _addPublicProviders = new List<RSACryptoServiceProvider>();

            OnlyPublicBit = new byte[200];
            for (int i = 0; i < OnlyPublicBit.Length; i++)
            {
                OnlyPublicBit[i] = 1;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
        {
            OnlyPublicBit = new byte[200];
            for (int i = 0; i < OnlyPublicBit.Length; i++)
            {
                OnlyPublicBit[i] = 1;
            }
            mainProvider = GenRSAProvider(KEY_SIZE_INT);
            if (!String.IsNullOrEmpty(masterRSAKeys))
                mainProvider.FromXmlString(masterRSAKeys);
            _addPublicProviders = new List<RSACryptoServiceProvider>();
            if (otherKeyPairs != null)
            {
                foreach (var item in otherKeyPairs)
                {
                    // Each extra key gets its own provider. Public-only XML is enough, because
                    // these providers are only used to encrypt.
                    var tmpProvider = GenRSAProvider(KEY_SIZE_INT); 
                    tmpProvider.FromXmlString(item);
                    _addPublicProviders.Add(tmpProvider);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenKeysPair()
        {
            // Builds a new pair unrelated to the instance's keys and returns its private XML, a
            // blank line, then its public XML. Clear releases the provider afterwards.
            var RSAKeyPair = GenRSAProvider(KEY_SIZE_INT);

            var sb = new StringBuilder();
            sb.AppendLine(RSAKeyPair.ToXmlString(true));
            sb.AppendLine();
            sb.Append(RSAKeyPair.ToXmlString(false));
            RSAKeyPair.Clear();
            return sb.ToString();
        }

        /// <summary>
        /// Sender key loaded from the last decrypted packet, or null before any decrypt.
        /// </summary>
        public RSACryptoServiceProvider CipherProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _cipherProvider; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptData(string source)
        {
            return _encryptDataInternal(source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptData(byte[] source)
        {
            return _encryptDataInternal(source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] _encryptDataInternal(Object source)
        {
            var buildedData = new List<byte>();
            List<byte> encryptedKey;
            RijndaelManaged symmAlgo = null;
            ICryptoTransform encryptor;
            var encryptedSource = new byte[] { };

            CryptoStream cs;

            //Get sequence for RSA
            encryptedKey = new List<byte>(
                Encoding.ASCII.GetBytes(
                    mainProvider.ToXmlString(false)
                )
            );
            // Zero-pads the public key XML to a 512-byte header. The decoder strips trailing
            // zeros, which works because the XML ends with '>'. Longer XML is not cut, so it would
            // shift every later offset.
            while (encryptedKey.Count < 512)
            {
                encryptedKey.Add((Byte)0);
            }
            buildedData.AddRange(encryptedKey.ToArray());
            // Main-key entry: marker, then IV, then key, each a 256-byte OAEP block.
            buildedData.AddRange(mainProvider.Encrypt(OnlyPublicBit, true));

            symmAlgo = new RijndaelManaged();
            // RijndaelManaged defaults to a 128-bit block and a 256-bit key, giving the 16-byte IV
            // and 32-byte key the decoder takes back.
            symmAlgo.GenerateIV();
            symmAlgo.GenerateKey();
            buildedData.AddRange(mainProvider.Encrypt(symmAlgo.IV, true));
            buildedData.AddRange(mainProvider.Encrypt(symmAlgo.Key, true));

            if (_cipherProvider != null)
            {
                // The last decrypted sender is put first for this call only, so the count and
                // entries include it. Removing it afterwards leaves the list as the constructor
                // built it.
                _addPublicProviders.Insert(0, _cipherProvider);
            }
            // 4-byte count in platform byte order, followed by 768 bytes per recipient.
            buildedData.AddRange(BitConverter.GetBytes(_addPublicProviders.Count));
            foreach (var item in _addPublicProviders)
            {
                buildedData.AddRange(item.Encrypt(OnlyPublicBit, true));
                buildedData.AddRange(item.Encrypt(symmAlgo.IV, true));
                buildedData.AddRange(item.Encrypt(symmAlgo.Key, true));
            }
            if (_cipherProvider != null)
            {
                _addPublicProviders.Remove(_cipherProvider);
            }

            encryptor = symmAlgo.CreateEncryptor(symmAlgo.Key, symmAlgo.IV);

            using (var ms = new MemoryStream())
            {
                using (cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    if (source is string)
                    {
                        //Write all data to the crypto stream and flush it.
                        var SW = new StreamWriter(cs);
                        // StreamWriter encodes with UTF-8. Closing it closes the crypto stream,
                        // which writes the final padded block before ms is read.
                        SW.Write(source);
                        SW.Close();
                    }
                    else
                    {
                        var bw = new BinaryWriter(cs);
                        // Writes the raw bytes with no length prefix, so DecryptData2 gets exactly
                        // these bytes back.
                        bw.Write((byte[])source);
                        bw.Close();
                    }
                }
                cs.Close();
                ms.Close();

                symmAlgo.Clear();
                encryptedSource = ms.ToArray();
            }

            // Signature covers only the ciphertext. SignData returns 256 zero bytes on failure, so
            // the layout stays fixed.
            buildedData.AddRange(SignData(encryptedSource));
            buildedData.AddRange(encryptedSource);

            return buildedData.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPackerResult DecryptData(Byte[] sourceBytes)
        {
            return _decryptDataInternal(sourceBytes, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPackerResult DecryptData2(Byte[] sourceBytes)
        {
            return _decryptDataInternal(sourceBytes, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RsaUniPackerResult _decryptDataInternal(Byte[] _source, Boolean is2 = false)
        {
            // Exceptions below are not rethrown. They set IsErrorDecryption and
            // DecryptionException, and fields not reached keep these defaults.
            var returnValue = new RsaUniPackerResult();
            returnValue.IsSigned = false;
            returnValue.DecriptionResult = String.Empty;
            returnValue.IsErrorDecryption = false;

            var source = new List<Byte>(_source);

            var symmAlgo = new RijndaelManaged();
            ICryptoTransform decryptor;
            // Created on first use so the sender key has a provider to load into. It persists,
            // which affects later EncryptData calls.
            if (_cipherProvider == null)
                _cipherProvider = GenRSAProvider(KEY_SIZE_INT);

            try
            {
                //Get sender public key
                var rsaEncryptedHash = new List<Byte>(source.Take(512));
                source.RemoveRange(0, 512);

                // Strips the zero padding. An all-zero header empties the list, Last() throws, and
                // the call ends in the error result.
                while (rsaEncryptedHash.Last() == 0)
                {
                    rsaEncryptedHash.RemoveAt(rsaEncryptedHash.Count - 1);
                }

                _cipherProvider.FromXmlString(Encoding.ASCII.GetString(rsaEncryptedHash.ToArray()));
                rsaEncryptedHash.Clear();


                Boolean validataFlag = false;

                var rsaIVv1 = new List<Byte>(source.Take(256));
                source.RemoveRange(0, 256);
                // Starts as 200 zeros, which never match the marker, so a failed Decrypt swallowed
                // by the catch counts as no match.
                Byte[] decryptHashData = new byte[OnlyPublicBit.Length];
                try
                {
                    decryptHashData = (Byte[])mainProvider.Decrypt(rsaIVv1.ToArray(), true);

                }
                catch { }
                rsaIVv1.Clear();
                // Fast path: the main-key entry opened with this instance's private key, so all
                // recipient entries are skipped at once as count times 768 bytes.
                if (IsOnly1UnitaryBit(decryptHashData))
                {
                    //Get Key and IV for Rijndael symmetric encryption sequence
                    var r2 = new List<Byte>(source.Take(256));
                    source.RemoveRange(0, 256);
                    symmAlgo.IV = mainProvider.Decrypt(r2.ToArray(), true).Take(16).ToArray();
                    r2.Clear();
                    var r3 = new List<Byte>(source.Take(256));
                    source.RemoveRange(0, 256);

                    symmAlgo.Key = mainProvider.Decrypt(r3.ToArray(), true).Take(32).ToArray();
                    r3.Clear();

                    var count = BitConverter.ToInt32(source.Take(4).ToArray(), 0);
                    source.RemoveRange(0, 4);
                    source.RemoveRange(0, count * 3 * 256);
                    validataFlag = true;
                }
                else
                {
                    // Otherwise the main entry's IV and key blocks are skipped and each recipient
                    // entry is tried in order. The first whose marker matches supplies the IV and
                    // key, and later entries are skipped whole.
                    source.RemoveRange(0, 512);
                    var count = BitConverter.ToInt32(source.Take(4).ToArray(), 0);
                    source.RemoveRange(0, 4);
                    for (int i = 0; i < count; i++)
                    {

                        if (validataFlag)
                        {
                            source.RemoveRange(0, 768);
                        }
                        else
                        {
                            var r1 = new List<Byte>(source.Take(256));
                            source.RemoveRange(0, 256);
                            try
                            {
                                // A throwing Decrypt leaves decryptHashData from the previous
                                // attempt. That value already failed the marker test, so it fails
                                // again.
                                decryptHashData = (Byte[])mainProvider.Decrypt(r1.ToArray(), true);

                            }
                            catch { }
                            r1.Clear();
                            if (IsOnly1UnitaryBit(decryptHashData))
                            {
                                //Get Key and IV for Rijndael symmetric encryption sequence
                                var r2 = new List<Byte>(source.Take(256));
                                source.RemoveRange(0, 256);
                                symmAlgo.IV = mainProvider.Decrypt(r2.ToArray(), true).Take(16).ToArray();
                                r2.Clear();
                                var r3 = new List<Byte>(source.Take(256));
                                source.RemoveRange(0, 256);

                                symmAlgo.Key = mainProvider.Decrypt(r3.ToArray(), true).Take(32).ToArray();
                                r3.Clear();
                                validataFlag = true;
                            }
                            else
                            {
                                source.RemoveRange(0, 512);
                            }
                        }
                    }
                }

                // No entry opened with the main private key.
                if (!validataFlag)
                    throw new Exception(Resource_ru_RU.S_146040);

                var r4 = new List<Byte>(source.Take(256));
                source.RemoveRange(0, 256);
                // The bytes left after the signature are the ciphertext. The signature result is
                // only reported, and decryption continues when it is false.
                returnValue.IsSigned = VerifyData(_cipherProvider, source.ToArray(), r4.ToArray());


                decryptor = symmAlgo.CreateDecryptor(symmAlgo.Key, symmAlgo.IV);

                var cs = new CryptoStream(new MemoryStream(source.ToArray()), decryptor, CryptoStreamMode.Read);

                // DecryptData2 reads raw bytes in 32768-byte chunks until Read returns 0, then
                // packs them into a string. The other path decodes text with StreamReader.
                if (is2)
                {
                    var BW = new BinaryReader(cs);
                    List<Byte> data = new List<byte>();
                    int readed = 32768;
                    while (readed > 0)
                    {
                        Byte[] tempo = new byte[32768];
                        readed = BW.Read(tempo, 0, 32768);
                        data.AddRange(tempo.Take(readed));
                    }
                    returnValue.DecriptionResult = ByteArrayToHexString(data.ToArray());
                }
                else
                {
                    var sr = new StreamReader(cs);
                    returnValue.DecriptionResult = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                returnValue.IsErrorDecryption = true;
                returnValue.DecryptionException = ex;
            }
            finally
            {
                // Clears the symmetric key material on both success and error.
                symmAlgo.Clear();
                source.Clear();

            }
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String ByteArrayToHexString(Byte[] Bytes)
        {
            // Copies the bytes into chars two per char, so 5 bytes give 3 chars with a zero high
            // byte in the last. On little-endian hosts, byte 0 becomes the low half of char 0.
            var Hex = new Char[(Bytes.Length + 1) / 2];

            Buffer.BlockCopy(Bytes, 0, Hex, 0, Bytes.Length);

            return new string(Hex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsOnly1UnitaryBit(IEnumerable<byte> hashIv)
        {
            try
            {
                // Compares each byte with the marker byte at the same index. Input longer than the
                // marker throws an index error inside Where, and the catch turns that into false.
                return !hashIv.Where(TestIfIsNot1UnitaryBit).Any();
            }
            catch { return false; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean TestIfIsNot1UnitaryBit(Byte val, Int32 index)
        {
            return OnlyPublicBit[index] != val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SignData(byte[] dataToSign)
        {
            try
            {
                // SHA-1 hash signed with the main private key. A 2048-bit key yields the 256-byte
                // signature the decoder reads.
                return (Byte[])mainProvider.SignData(dataToSign, new SHA1CryptoServiceProvider());
            }
            catch { return new byte[256]; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool VerifyData(RSACryptoServiceProvider provider, byte[] dataToVerify, byte[] signature)
        {
            try
            {
                // Any exception, such as a malformed signature, becomes false.
                return provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signature);
            }
            catch { return false; }
        }
    }
}
