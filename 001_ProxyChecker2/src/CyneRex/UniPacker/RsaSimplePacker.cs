/*
 * Seals a block of at most 245 bytes for one recipient and opens such blocks again, using the
 * instance's own 2048-bit RSA key pair. Pack encrypts with the recipient's public key, signs the
 * ciphertext with the own key and appends the own public modulus and exponent. UnPack splits that
 * layout, verifies the signature with the sender key or the embedded one, and only then decrypts
 * with the own private key. Errors raised during the cryptographic steps are logged and stored in
 * the result instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using NLog;

// ReSharper disable once CheckNamespace
namespace CyneRex.UniPacker
{
	/// <summary>
	/// RsaSimplePacker
	/// </summary>
	public class RsaSimplePacker
	{
		#region Private Fields

		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// With a 2048-bit key, ciphertexts, signatures and the modulus are each 256 bytes; this
		/// key signs in Pack and decrypts in UnPack, so it must hold a private part.
		/// </summary>
		private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
	
		#endregion

		#region Construct

		public RsaSimplePacker()
		{

		}

		public RsaSimplePacker(string masterKey)
		{
			// Replaces the generated key pair, so the XML must include the private part for UnPack
			// to decrypt.
			rsa.FromXmlString(masterKey);
		}

		#endregion

		#region Public Methods

		public string ExportCurrentKey(bool exportPrivate)
		{
			return rsa.ToXmlString(exportPrivate);
		}

		public RsaSimplePackerResult Pack(byte[] dataBytes, string recipientKey, RSAParameters parameters)
		{
			if (dataBytes == null)
				throw new ArgumentNullException(nameof(dataBytes));

			if (recipientKey == null)
				throw new ArgumentNullException(nameof(recipientKey));

			// Encrypt with false uses PKCS#1 v1.5 padding, which costs 11 bytes, so a 256-byte
			// block carries at most 256 - 11 = 245.
			if (dataBytes.Length > 245)
				throw new CryptographicException("Data block is too big");

			var result = new RsaSimplePackerResult
			{
				IsSigned = false,
				IsCryptoError = true,
				ResultBytes = new byte[0]
			};

			try
			{
				// The capacity fits 256 cipher, 256 signature and 256 modulus bytes plus the
				// 3-byte exponent 65537.
				using (var ms = new MemoryStream(771))
				using (var rcs = new RSACryptoServiceProvider())
				{
					// An empty key string selects the passed parameters, since null was already
					// rejected above.
					if (string.IsNullOrEmpty(recipientKey))
						rcs.ImportParameters(parameters);
					else
						rcs.FromXmlString(recipientKey);

					var encryptedBytes = rcs.Encrypt(dataBytes, false);
					ms.Write(encryptedBytes, 0, encryptedBytes.Length);

					byte[] signedBytes;
					using (var sha1 = new SHA1CryptoServiceProvider())
						signedBytes = rsa.SignData(encryptedBytes, sha1);
					ms.Write(signedBytes, 0, signedBytes.Length);
					result.IsSigned = true;

					var myParameters = rsa.ExportParameters(false);
					ms.Write(myParameters.Modulus, 0, myParameters.Modulus.Length);
					ms.Write(myParameters.Exponent, 0, myParameters.Exponent.Length);
					result.RsaParameters = myParameters;

					result.ResultBytes = ms.ToArray();

					result.IsCryptoError = false;
				}
			}
			catch (Exception ex)
			{
				Log.Trace(ex, "Pack");
				result.Exception = ex;
			}

			return result;
		}

		public RsaSimplePackerResult UnPack(byte[] dataBytes, string senderKey = null)
		{
			if (dataBytes == null)
				throw new ArgumentNullException(nameof(dataBytes));

			// Allows the 768 fixed bytes plus at most 10 exponent bytes.
			if (dataBytes.Length > 778)
				throw new CryptographicException("Data block is too big");

			var result = new RsaSimplePackerResult
			{
				IsSigned = false,
				IsCryptoError = true,
				ResultBytes = new byte[0]
			};

			try
			{
				using (var rcs = new RSACryptoServiceProvider())
				{
					var encryptedBytes = new byte[256];
					Buffer.BlockCopy(dataBytes, 0, encryptedBytes, 0, 256);

					var signedBytes = new byte[256];
					Buffer.BlockCopy(dataBytes, 256, signedBytes, 0, 256);

					var modulus = new byte[256];
					if(dataBytes.Length > 512)
						Buffer.BlockCopy(dataBytes, 512, modulus, 0, 256);

					// Everything after the three 256-byte fields is the exponent, so 771 bytes
					// leave 3.
					var remainLength = dataBytes.Length - 768;
					if (remainLength < 0) remainLength = 0;
					var exponent = new byte[remainLength];
					if (dataBytes.Length > 512)
						Buffer.BlockCopy(dataBytes, 768, exponent, 0, exponent.Length);

					if (senderKey != null)
					{
						rcs.FromXmlString(senderKey);
					}
					else
					{
						rcs.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
					}

					using (var sha1 = new SHA1CryptoServiceProvider())
						result.IsSigned = rcs.VerifyData(encryptedBytes, sha1, signedBytes);

					// Decryption runs only once the signature over the ciphertext verifies;
					// otherwise ResultBytes stays empty and IsCryptoError stays true.
					if (result.IsSigned)
					{
						result.ResultBytes = rsa.Decrypt(encryptedBytes, false);
						
						result.IsCryptoError = false;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Trace(ex, "UnPack");
				result.Exception = ex;
			}
			
			return result;
		}
		#endregion
	}
}
