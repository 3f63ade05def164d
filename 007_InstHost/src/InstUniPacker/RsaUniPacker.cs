using System;
using System.Management;
using System.Web;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using DotNet4Replacement;
using InstClasses;
using ThirdPartyTools;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;

#pragma warning disable 169
// ReSharper disable InconsistentNaming

namespace InstUniPacker
{
    /// <summary>
    /// Класс для кодирования/раскодирования данных по принципу RSA + AES комбо
    /// </summary>
    public class RsaUniPacker
    {
        public const int KEY_SIZE_INT = 2048;

        public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";

        readonly RSACryptoServiceProvider _rsaProvider;

        RSACryptoServiceProvider _cipherProvider;

        readonly List<RSACryptoServiceProvider> _rsaAllProviders;

        readonly byte[] _glAllKey;

        public static int PackerState = int.MaxValue;

        public static int SequentalErrors;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RSACryptoServiceProvider GenRSAProvider(int keysize)
        {

            var csp = new RSACryptoServiceProvider(keysize);
            return csp;
        }

       [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPacker(string masterRSAKeys)
        {

            _rsaProvider = (RSACryptoServiceProvider)GenRSAProvider(KEY_SIZE_INT);
          
            if (!string.IsNullOrEmpty(masterRSAKeys))
                _rsaProvider.FromXmlString(masterRSAKeys);

            _rsaAllProviders = new List<RSACryptoServiceProvider>();
            _glAllKey = new byte[200];
            for (int i = 0; i < _glAllKey.Length; i++)
                _glAllKey[i] = 1;
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="masterRSAKeys">Ключ с которого шьется софт</param>
        /// <param name="otherKeyPairs">Публичные ключи которые меняют выходную битовую картину</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
        {

            _glAllKey = new byte[200];
            for (int i = 0; i < _glAllKey.Length; i++)
                _glAllKey[i] = 1;

            _rsaProvider = GenRSAProvider(KEY_SIZE_INT);

            if (!string.IsNullOrEmpty(masterRSAKeys))
                _rsaProvider.FromXmlString(masterRSAKeys);
            _rsaAllProviders = new List<RSACryptoServiceProvider>();
            if (otherKeyPairs != null)
                foreach (string keyPair in otherKeyPairs)
                {
                    var provider = GenRSAProvider(KEY_SIZE_INT);
                    provider.FromXmlString(keyPair);
                    _rsaAllProviders.Add(provider);
                }
        }
        /// <summary>
        /// Генерит синхронную пару RSA-ключей
        /// </summary>
        /// <returns>XML содержащий ключи</returns>
        /// 
       [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenKeysPair()
        {
            var rsaKeyProvider =
                (RSACryptoServiceProvider)GenRSAProvider(KEY_SIZE_INT);
            var sb = new StringBuilder();
            sb.AppendLine(rsaKeyProvider.ToXmlString(true));
            sb.AppendLine();
            sb.Append(rsaKeyProvider.ToXmlString(false));
            rsaKeyProvider.Clear();
            return sb.ToString();
        }
        /// <summary>
        /// Провадйер шифровальщика, используется при расшифровке для идентификации инстилла
        /// </summary>
        public RSACryptoServiceProvider CipherProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _cipherProvider; }
        }
        /// <summary>
        ///  Кодирует строку
        /// </summary>
        /// <param name="source">Исходная строка</param>
        /// <returns>Закодированное хавно</returns>
        /// 
       [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptData(string source)
        {
            return EncryptObject(source);
        }

        /// <summary>
        ///  Кодирует массив байт
        /// </summary>
        /// <param name="source">Исходные данные</param>
        /// <returns>Закодированные данные</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptData(byte[] source)
        {
            return EncryptObject(source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] EncryptObject(object source)
        {
            var resultSet = new List<byte>();

            var publicKeyBytes = new List<byte>(Encoding.ASCII.GetBytes(_rsaProvider.ToXmlString(false)));
            while (publicKeyBytes.Count < 512)
                publicKeyBytes.Add(0);
            resultSet.AddRange(publicKeyBytes.ToArray());

            resultSet.AddRange(_rsaProvider.Encrypt(_glAllKey, true));

            var cryptidProvider = new RijndaelManaged();
            cryptidProvider.GenerateIV();
            cryptidProvider.GenerateKey();
            resultSet.AddRange(_rsaProvider.Encrypt(cryptidProvider.IV, true));
            resultSet.AddRange(_rsaProvider.Encrypt(cryptidProvider.Key, true));

            if (_cipherProvider != null)
                _rsaAllProviders.Insert(0, _cipherProvider);

            resultSet.AddRange(BitConverter.GetBytes(_rsaAllProviders.Count));
            foreach (RSACryptoServiceProvider provider in _rsaAllProviders)
            {
                resultSet.AddRange(provider.Encrypt(_glAllKey, true));
                resultSet.AddRange(provider.Encrypt(cryptidProvider.IV, true));
                resultSet.AddRange(provider.Encrypt(cryptidProvider.Key, true));
            }

            if (_cipherProvider != null)
                _rsaAllProviders.Remove(_cipherProvider);

            var cryptor = cryptidProvider.CreateEncryptor(cryptidProvider.Key, cryptidProvider.IV);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, cryptor, CryptoStreamMode.Write);
            if (source is string)
            {
                StreamWriter writer = new StreamWriter(cs);
                writer.Write(source);
                writer.Close();
            }
            else
            {
                BinaryWriter writer = new BinaryWriter(cs);
                writer.Write((byte[])source);
                writer.Close();
            }
            cs.Close();
            ms.Close();
            cryptidProvider.Clear();
            var array = ms.ToArray();

            resultSet.AddRange(SignData(array));

            resultSet.AddRange(array);
            return resultSet.ToArray();
        }

        /// <summary>
        /// Декодирует строку
        /// </summary>
        /// <param name="sourceBytes">Закодированные данные</param>
        /// <returns>Раскодированные данные</returns>
        /// 
       [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPackerResult DecryptData(byte[] sourceBytes)
        {
            return DecryptReadBinary(sourceBytes, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RsaUniPackerResult DecryptData2(byte[] sourceBytes)
        {
            return DecryptReadBinary(sourceBytes, true);
        }

       [MethodImpl(MethodImplOptions.NoInlining)]
        private RsaUniPackerResult DecryptReadBinary(byte[] sourceBytes, bool binaryResult = false)
        {
            var result = new RsaUniPackerResult();
            result.IsSigned = false;
            result.DecriptionResult = string.Empty;
            result.IsErrorDecryption = false;

            var cryptidProvider = new RijndaelManaged();

            List<byte> bytelist = new List<byte>(sourceBytes);

            if (_cipherProvider == null)
                _cipherProvider = (RSACryptoServiceProvider)GenRSAProvider(KEY_SIZE_INT);

            try
            {
                var signedKey = new List<byte>(bytelist.Take(512));
                bytelist.RemoveRange(0, 512);

                while (signedKey.Last() == 0)
                    signedKey.RemoveAt(signedKey.Count - 1);

                _cipherProvider.FromXmlString(Encoding.ASCII.GetString(signedKey.ToArray()));
                signedKey.Clear();

                bool rsaActioned = false;

                
                var enckeya = new List<byte>(bytelist.Take(256));
                bytelist.RemoveRange(0, 256);
                byte[] decryktedkey = new byte[_glAllKey.Length];
                try
                {
                    decryktedkey = (byte[])_rsaProvider.Decrypt(enckeya.ToArray(), true);
                }
                catch (Exception) { };
                enckeya.Clear();
                if (CheckDataCompatibilities(decryktedkey))
                {
                    var enckey = new List<byte>(bytelist.Take(256));
                    bytelist.RemoveRange(0, 256);
                    cryptidProvider.IV = _rsaProvider.Decrypt(enckey.ToArray(), true).Take(16).ToArray();
                    enckey.Clear();
                    var signKey = new List<byte>(bytelist.Take(256));
                    bytelist.RemoveRange(0, 256);
                    cryptidProvider.Key = _rsaProvider.Decrypt(signKey.ToArray(), true).Take(32).ToArray();
                    signKey.Clear();
                    int resultlength = BitConverter.ToInt32(bytelist.Take(4).ToArray(), 0);
                    bytelist.RemoveRange(0, 4);
                    bytelist.RemoveRange(0, resultlength * 3 * 256);
                    rsaActioned = true;
                }
                else
                {
                    bytelist.RemoveRange(0, 512);
                    var signByteLength = BitConverter.ToInt32(bytelist.Take(4).ToArray(), 0);
                    bytelist.RemoveRange(0, 4);

                    for (int foreachsignedKeysCounter = 0;
                         foreachsignedKeysCounter < signByteLength;
                         foreachsignedKeysCounter++)
                    {
                        if (rsaActioned)
                        {
                            bytelist.RemoveRange(0, 768);
                            continue;
                        }
                        enckeya = new List<byte>(bytelist.Take(256));
                        bytelist.RemoveRange(0, 256);
                        try
                        {
                            decryktedkey = (byte[])_rsaProvider.Decrypt(enckeya.ToArray(), true);
                        }
                        catch { }
                        enckeya.Clear();
                        if (CheckDataCompatibilities(decryktedkey))
                        {
                            var enckey = new List<byte>(bytelist.Take(256));
                            bytelist.RemoveRange(0, 256);
                            cryptidProvider.IV = _rsaProvider.Decrypt(enckey.ToArray(), true).Take(16).ToArray();
                            enckey.Clear();
                            var signKey = new List<byte>(bytelist.Take(256));
                            bytelist.RemoveRange(0, 256);
                            cryptidProvider.Key = _rsaProvider.Decrypt(signKey.ToArray(), true).Take(32).ToArray();
                            signKey.Clear();
                            rsaActioned = true;
                            continue;
                        }
                        bytelist.RemoveRange(0, 512);
                    }
                }
                if (!rsaActioned)
                    throw new Exception(Strings.WrongActivation);

                var providerNum = new List<byte>(bytelist.Take(256));
                bytelist.RemoveRange(0, 256);

                result.IsSigned = VerifyData(_cipherProvider, bytelist.ToArray(), providerNum.ToArray());

                var decryptor = cryptidProvider.CreateDecryptor(cryptidProvider.Key, cryptidProvider.IV);
                var csi = new CryptoStream(new MemoryStream(bytelist.ToArray()), decryptor, CryptoStreamMode.Read);
                if (binaryResult)
                {
                    var breader = new BinaryReader(csi);
                    var cp = new List<byte>();
                    int readCount = 32768;
                    while (readCount == 32768)
                    {
                        var cm = new byte[32768];
                        readCount = breader.Read(cm, 0, 32768);
                        cp.AddRange(cm.Take(readCount));
                    }

                    result.DecriptionResult = HexDecode(cp.ToArray());
                }
                else
                {
                    var reader = new StreamReader(csi);
                    result.DecriptionResult = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                result.IsErrorDecryption = true;
                result.DecytionException = ex;
            }
            finally
            {
                cryptidProvider.Clear();
                bytelist.Clear();
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string HexDecode(byte[] t)
        {
            var dec = new char[(t.Length + 1) / 2];
            Buffer.BlockCopy(t, 0, dec, 0, t.Length);
            return new string(dec);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckDataCompatibilities(IEnumerable<byte> a)
        {
            try
            {
                return !a.Where((b, i) => _glAllKey[i] != b).Any();
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Подписывает данные подписью256
        /// </summary>
        /// <param name="dataToSign">Данные для подписи</param>
        /// <returns>Вектор подписи</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SignData(byte[] dataToSign)
        {
            try
            {
                return _rsaProvider.SignData(dataToSign, new SHA1CryptoServiceProvider());
            }
            catch
            {
                return new byte[256];
            }
        }
        /// <summary>
        /// Верифицирует подпись256
        /// </summary>
        /// <param name="provider">Провадйер для проверки подписи</param>
        /// <param name="dataToVerify"></param>
        /// <param name="signature"></param>
        /// <returns>True если данные подлинны, False если данные фальшивы или подделаны</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool VerifyData(RSACryptoServiceProvider provider, byte[] dataToVerify, byte[] signature)
        {
            try
            {
                return provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signature);
            }
            catch
            {
                return false;
            }
        }
    }
}

#pragma warning restore 169
// ReSharper restore InconsistentNaming
