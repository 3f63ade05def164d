/*
 * Packs data so that several RSA key holders can open it: a fresh Rijndael key and IV encrypt the
 * payload, and copies of them are RSA-OAEP-encrypted under the master key and under each extra
 * key. Each copy sits beside an encrypted filler block that lets a reader tell which entry its key
 * opens. The packed layout is a public-key XML header zero-padded to 512 bytes, then the master
 * filler, IV and key blocks of 256 bytes each, a 4-byte entry count, 768 bytes per entry, a
 * 256-byte SHA1 signature and the ciphertext. Decryption walks that layout with the local master
 * private key, checks the signature against the header's public key and returns a result object
 * instead of throwing. The header key loaded by a decryption is kept and added as the first extra
 * recipient on later encryptions.
 */
#pragma warning disable 1587

using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;


using DotNet4Replacement;

namespace InstUniPacker
{
    /// <summary>
    /// RSA + Rijndael hybrid packer.
    /// </summary>
    public class RsaUniPacker
    {
        /// <summary>
        /// This is 'true' RSA key size.
        /// In the bytes is kKeySize/8.
        /// </summary>
        public const int KEY_SIZE_INT = 2048;
        /// <summary>
        /// Own key pair: on packing it encrypts the master filler, IV and key blocks and signs the
        /// ciphertext, and its public XML becomes the header; on unpacking its private key opens
        /// key entries.
        /// </summary>
        private readonly RSACryptoServiceProvider masterKeysRsaService;
        /// <summary>
        /// Null until the first DecryptData call, which creates it and loads the sender's public
        /// key from the packet header; encryptions made before any decryption add no extra
        /// recipient.
        /// </summary>
        private RSACryptoServiceProvider _cipherKeyProvider;
        /// <summary>
        /// Extra recipients from the constructor; each gets its own filler, IV and key entry in
        /// every packet.
        /// </summary>
        private readonly List<RSACryptoServiceProvider> keys;

        public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";

        public RSACryptoServiceProvider CipherProvider
        {
            get { return _cipherKeyProvider; }
        }

        /// <summary>
        /// Filler bytes (200 bytes) used to check that a key fits.
        /// </summary>
        private readonly byte[] fillerRst;
       /// <param name="masterRSAKeys">XMLFormat string of MASTER rsa key</param>
       /// <param name="otherKeyPairs">XmlFormat strings of keyParis</param>
        public RsaUniPacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
        {
            // Every filler byte is 1; a decrypted filler block must equal this exactly for its key
            // entry to be accepted.
            fillerRst = new byte[200];

            for (int i = 0; i < fillerRst.Length; i++) fillerRst[i] = 1;

            // A random 2048-bit key is generated first; with null or empty XML it stays as the
            // master key.
            masterKeysRsaService = GenRSAProvider(KEY_SIZE_INT);
            if (!string.IsNullOrEmpty(masterRSAKeys))
                masterKeysRsaService.FromXmlString(masterRSAKeys);

            keys = new List<RSACryptoServiceProvider>();

            if (otherKeyPairs != null)
                foreach (string st in otherKeyPairs)
                {
                    // Public-only XML is enough here, since these keys are only used to encrypt
                    // entries.
                    RSACryptoServiceProvider p = GenRSAProvider(KEY_SIZE_INT);
                    p.FromXmlString(st);
                    keys.Add(p);
                }

        }

        /// <summary>
        /// Returns the private XML, a blank line, then the public XML of a newly generated pair;
        /// the provider is cleared afterwards.
        /// </summary>
        public string GenKeysPair()
        {
            var p = GenRSAProvider(KEY_SIZE_INT);

            var builder = new StringBuilder();

            builder.AppendLine(p.ToXmlString(true));
            builder.AppendLine();
            builder.Append(p.ToXmlString(false));
            p.Clear();

            return builder.ToString();
        }

        public static int PackerState;

        #region Encrypt

        public static int SequentalErrors = 0;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RsaUniPacker()
        {
            PackerState = int.MaxValue;

            SequentalErrors = 0;
        }

        public static RSACryptoServiceProvider GenRSAProvider(int keysize)
        {
           
            return new RSACryptoServiceProvider(keysize);
             

        }

            /// <summary>
            /// This function of encrypt the byte[] or string.
            /// System object is automaticaly casted.
            /// </summary>

        public byte[] EncryptData(string source)
        {
            
            return encryptData(source);
        }
        public byte[] EncryptData(byte[] source)
        {
            return encryptData(source);
        }
        [System.Runtime .CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining) ]
        private byte[] encryptData(object source)
        {
            List<byte> res = new List<byte>();

            // The reader strips trailing zeros, so the padding must be zeros and the XML must not
            // end in a zero byte.
            var keysInfo = new List<byte>(Encoding.ASCII.GetBytes(masterKeysRsaService.ToXmlString(false)));

            while (keysInfo.Count < 512)
            {
                keysInfo.Add(0);
            }

            res.AddRange(keysInfo.ToArray());
            // OAEP under a 2048-bit key turns the 200-byte filler into a 256-byte block; the IV
            // and key blocks below are 256 bytes each as well.
            res.AddRange(masterKeysRsaService.Encrypt(fillerRst, true));

            //encrypt symmetryc key
            RijndaelManaged rm = new RijndaelManaged();
            rm.GenerateIV();
            rm.GenerateKey();

            res.AddRange(masterKeysRsaService.Encrypt( rm.IV, true));
            res.AddRange(masterKeysRsaService.Encrypt(rm.Key, true));

            // The last decryption's sender is prepended only for this call and removed again
            // below, so the keys list is left unchanged.
            if (_cipherKeyProvider != null)
                keys.Insert(0, _cipherKeyProvider);

            // Example: two constructor keys plus a sender give a count of 3 and 3 × 768 = 2304
            // entry bytes.
            res.AddRange(BitConverter.GetBytes(keys.Count));

            foreach (RSACryptoServiceProvider p in keys)
            {
                res.AddRange(p.Encrypt(fillerRst, true));
                res.AddRange(p.Encrypt(rm.IV, true));
                res.AddRange(p.Encrypt(rm.Key, true));
            }

            if (_cipherKeyProvider != null)
                keys.Remove(_cipherKeyProvider);

            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms,
                                                 rm.CreateEncryptor(rm.Key, rm.IV),
                                                 CryptoStreamMode.Write
                                                ))
                {
                    // Strings go through StreamWriter with its default UTF-8 encoding, byte arrays
                    // are written raw; closing the writer closes the CryptoStream, which flushes
                    // the final padded block.
                    if (source is string)
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(source);

                            sw.Close();
                        }

                    else
                    {
                        BinaryWriter m_streamWriter = new BinaryWriter(cs);
                        m_streamWriter.Write((byte[]) source);

                        m_streamWriter.Close();
                    }

                    cs.Close();
                }

                ms.Close();

                rm.Clear();

                // ToArray still works on a closed MemoryStream; the signature covers the
                // ciphertext and is placed right before it.
                var encrypted = ms.ToArray();
                res.AddRange(SignData(encrypted));
                res.AddRange(encrypted);
            }

            return res.ToArray();

        }

            #endregion

        #region Decrypr


            /// <summary>
            /// Copies raw bytes into UTF-16 chars, two bytes per char; for 3 bytes the array holds
            /// 2 chars and the last char's high byte stays zero.
            /// </summary>
            private static  string BytesToString(byte[] bytes)
            {
                var chars = new char[(bytes.Length+1)/2];

                Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
                return new string(chars);
            }

            public RsaUniPackerResult DecryptData(byte[] sourceBytes)
        {
            return DecryptData(sourceBytes, false);
        }
        /// <summary>
        /// Returns the decrypted bytes packed into a string by BytesToString rather than decoded as
        /// text.
        /// </summary>
        public RsaUniPackerResult DecryptData2(byte[] sourceBytes)
        {
            return DecryptData(sourceBytes, true);
        }

        /// <summary>
        /// Decrypts a packed message: reads the public key stored in the header,
        /// finds a key entry whose filler matches, restores the Rijndael key and IV,
        /// verifies the signature and decrypts the data.
        /// parameters:
        /// sourceBytes - source array
        /// isBinaryData - the decrypted bytes are returned as a char string
        /// </summary>
        /// 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private RsaUniPackerResult DecryptData(byte[] sourceBytes, bool isBinaryData=false)
        {

             RijndaelManaged rm=new RijndaelManaged();


 
                // Reused across calls; its key is replaced by each packet's header key.
                if (_cipherKeyProvider == null)
                    _cipherKeyProvider = GenRSAProvider(KEY_SIZE_INT);
            
            var buffer = new List<byte>(sourceBytes);
            

            var result = new RsaUniPackerResult() { IsSigned = false,DecriptionResult = string.Empty};

            result.IsErrorDecryption = false;



            try
            { 
                var buf = new List<byte>(sourceBytes.Take(512));
                buffer.RemoveRange(0, 512);

                // An all-zero header empties the list, so Last throws and the outer catch reports
                // an error.
                while (buf.Last() == 0)
                    buf.RemoveAt(buf.Count-1);
                _cipherKeyProvider.FromXmlString(Encoding.ASCII.GetString(buf.ToArray()));


                buf.Clear();

                bool isDecrypted = false;

                var buf2 = new List<byte>(buffer.Take(KEY_SIZE_INT/8));
                buffer.RemoveRange(0, KEY_SIZE_INT / 8);

                // If decryption fails, this zero-filled array is compared instead and never
                // matches.
                var fillerTestBytes = new Byte[fillerRst.Length];
                try
                {
                    fillerTestBytes = masterKeysRsaService.Decrypt(buf2.ToArray(), true);
                }

                catch (Exception) { }
                buf2.Clear();

                if (IsFillerMatch(fillerTestBytes))
                {
                    var buf3 = new List<byte>(buffer.Take(KEY_SIZE_INT / 8));
                    buffer.RemoveRange(0, KEY_SIZE_INT / 8);


                    // Take caps the IV at 16 bytes and the key at 32.
                    rm.IV = masterKeysRsaService.Decrypt(buf3.ToArray(), true).Take(16).ToArray();

                    buf3.Clear();


                    var buf4 = new List<byte>(buffer.Take(KEY_SIZE_INT / 8));
                    
                    
                    buffer.RemoveRange(0, KEY_SIZE_INT / 8);


                    rm.Key = masterKeysRsaService.
                        Decrypt(buf4.ToArray(), true).Take(32).
                        ToArray();
                    buf4.Clear();

                    var buf5 = new List<byte>(buffer.Take(4));
                    buffer.RemoveRange(0, 4);

                    int cntattempts = BitConverter.ToInt32(buf5.ToArray(), 0);
                    // The master slot matched, so every entry is skipped: with a count of 2 that
                    // is 2 × 768 = 1536 bytes.
                    buffer.RemoveRange(0, cntattempts*(KEY_SIZE_INT/8)*3);

                    isDecrypted = true;
                }
                else
                {
                    //try others
                    buffer.RemoveRange(0, 512);

                    var buf5 = new List<byte>(buffer.Take(4));
                    buffer.RemoveRange(0, 4);
                    var numofentr = BitConverter.ToInt32(buf5.ToArray(), 0);
                    // Each entry is filler, IV and key, 256 bytes apiece; after a match the rest
                    // are skipped whole, and a non-matching entry skips its IV and key.
                    for (int y = 0; y < numofentr; y++)
                    {
                        if (isDecrypted)
                            buffer.RemoveRange(0, KEY_SIZE_INT/8*3);

                        else
                        {
                            // try others
                            var buf10 = new List<byte>(buffer.Take(KEY_SIZE_INT/8));
                            buffer.RemoveRange(0, KEY_SIZE_INT/8);

                            try
                            {
                                fillerTestBytes = masterKeysRsaService.Decrypt(buf10.ToArray(), true);
                            }

                            catch
                            {
                            }

                            buf10.Clear();

                            if (IsFillerMatch(fillerTestBytes))
                            {
                                var buf11 = new List<byte>(buffer.Take(KEY_SIZE_INT/8));
                                buffer.RemoveRange(0, KEY_SIZE_INT/8);

                                rm.IV = masterKeysRsaService.Decrypt(buf11.ToArray(), true).Take(16).ToArray();
                                buf11.Clear();


                                var buf12 = new List<byte>(buffer.Take(KEY_SIZE_INT/8));
                                buffer.RemoveRange(0, KEY_SIZE_INT/8);

                                rm.Key = masterKeysRsaService.Decrypt(buf12.ToArray(), true).Take(32).ToArray();
                                buf12.Clear();

                                isDecrypted = true;
                            }
                            else
                                buffer.RemoveRange(0, KEY_SIZE_INT/8*2);


                        }
                    }
                }


                // The exception is caught below and recorded in the result.
                if (!isDecrypted)
                    throw new Exception(Dynamic.ITA6ZVEH4W(40740));


                var buf13 = new List<byte>(buffer.Take(KEY_SIZE_INT / 8));
                buffer.RemoveRange(0, KEY_SIZE_INT / 8);
                 

                // What remains after the signature is the ciphertext; a failed check only sets
                // IsSigned false, and decryption still proceeds.
                result.IsSigned = VerifyData(_cipherKeyProvider, buffer.ToArray(), buf13.ToArray());


                ICryptoTransform decryptor = rm.CreateDecryptor(rm.Key, rm.IV);



                CryptoStream s =
                    new CryptoStream(new MemoryStream(buffer.ToArray()),decryptor,CryptoStreamMode.Read);
                if (isBinaryData)
                {

                    var br = new BinaryReader(s);
                    var ell = new List<byte>();
                    // The loop ends once a read returns fewer than 32768 bytes.
                    int count = 32768;
                    while (count == 32768)
                    {


                        var bf = new Byte[32768];

                        count = br.Read(bf, 0, 32768);

                        ell.AddRange(bf.Take(count));
                    }

                    result.DecriptionResult = BytesToString(ell.ToArray());
                }
                else
                {
                    var sr = new StreamReader(s);
                    result.DecriptionResult = sr.ReadToEnd();
                }
                
                  


            }
            catch (Exception er)
            {
                // Any failure, including input too short for RemoveRange or a padding error, is
                // recorded here instead of being thrown.
                result.IsErrorDecryption = true;

                result.DecytionException = er;
            }
            finally
            {



                // Runs on every path, so the restored symmetric key is cleared even after an
                // error.
                rm.Clear();
                buffer.Clear();

 
 
              
            }

              

            return result;

        }

        #endregion



        #region Helpers


        /// <summary>
        /// True only when each byte equals the filler byte at the same index; a sequence longer
        /// than the filler throws inside the index lookup and yields false, and an empty sequence
        /// counts as a match.
        /// </summary>
        private bool IsFillerMatch(IEnumerable<byte> c)
        {
            try
            {
                return !c.Where(DiffersFromFiller).Any();
            }
            catch
            {
                return false;
            }
        }

        bool DiffersFromFiller(byte b, int index)
        {
            return fillerRst[index] != b;
        }

        #endregion



        /// <summary>
        /// On failure it returns 256 zero bytes, so the signature slot keeps its size and
        /// verification later reports false.
        /// </summary>
        public byte[] SignData(byte[] dataToSign)
        {
            try
            {
                return masterKeysRsaService.SignData(dataToSign, new SHA1CryptoServiceProvider());
            }
            catch {return new byte[256]; }
        }

        /// <summary>
        /// Any exception from the provider is reported as a failed verification.
        /// </summary>
        public static bool VerifyData(RSACryptoServiceProvider provider, byte[] dataToVerify, byte[] signature)
        {
            try
            {
                return provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signature);
            }
            catch { return false; }
        }
    }
}
