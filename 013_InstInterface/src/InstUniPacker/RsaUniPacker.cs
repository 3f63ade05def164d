/*
 * Builds and opens self-describing hybrid RSA/Rijndael packets that carry a sender's public key, a
 * session key wrapped for several RSA recipients, a signature and the ciphertext. EncryptData
 * writes the header, signs the ciphertext with the instance key and appends it. DecryptData and
 * DecryptData2 walk the same header, find the session key entry for the instance key, verify the
 * signature with the embedded sender key and decrypt. A decrypt remembers the sender's key, and
 * the next encrypt also wraps the session key for that sender, so the two calls share state and
 * their order matters.
 */
namespace InstUniPacker
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Text;

	public class RsaUniPacker
	{
		public const int KEY_SIZE_INT = 2048;

		public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";

		/// <summary>
		/// Instance key pair: its public XML goes into every packet, it wraps session keys, unwraps
		/// them on decrypt and signs ciphertext.
		/// </summary>
		private readonly RSACryptoServiceProvider RSACipherProvider;

		/// <summary>
		/// Sender key read from the last decrypted packet; null until a decrypt runs.
		/// </summary>
		private RSACryptoServiceProvider _lastUsedKey;

		/// <summary>
		/// Extra recipient keys; each one gets its own wrapped marker, IV and key in every packet.
		/// </summary>
		private readonly List<RSACryptoServiceProvider> SignCheckerProviders;

		/// <summary>
		/// Marker of 200 bytes set to 1: a wrapped block that decrypts back to it marks the entry
		/// meant for this key. 200 fits under the 214-byte OAEP-SHA1 limit of a 2048-bit key.
		/// </summary>
		private readonly byte[] ContentForSignBuffer;

		public static int PackerState;

		public static int SequentalErrors;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RSACryptoServiceProvider GenRSAProvider(int keysize)
		{
			return new RSACryptoServiceProvider(keysize);
		}

		/// <summary>
		/// An empty or null key string leaves the freshly generated random key in use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RsaUniPacker(string masterRSAKeys)
		{
			this.ContentForSignBuffer = new byte[200];
			for (int i = 0; i < this.ContentForSignBuffer.Length; i++)
			{
				this.ContentForSignBuffer[i] = 1;
			}
			this.RSACipherProvider = RsaUniPacker.GenRSAProvider(2048);
			bool flag = !string.IsNullOrEmpty(masterRSAKeys);
			if (flag)
			{
				this.RSACipherProvider.FromXmlString(masterRSAKeys);
			}
			this.SignCheckerProviders = new List<RSACryptoServiceProvider>();
		}

		/// <summary>
		/// Each XML string gets its own provider, and a public-only key is enough to encrypt for
		/// that recipient.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RsaUniPacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
		{
			this.ContentForSignBuffer = new byte[200];
			for (int i = 0; i < this.ContentForSignBuffer.Length; i++)
			{
				this.ContentForSignBuffer[i] = 1;
			}
			this.RSACipherProvider = RsaUniPacker.GenRSAProvider(2048);
			bool flag = !string.IsNullOrEmpty(masterRSAKeys);
			if (flag)
			{
				this.RSACipherProvider.FromXmlString(masterRSAKeys);
			}
			this.SignCheckerProviders = new List<RSACryptoServiceProvider>();
			bool flag2 = otherKeyPairs != null;
			if (flag2)
			{
				foreach (string xmlString in otherKeyPairs)
				{
					RSACryptoServiceProvider rSACryptoServiceProvider = RsaUniPacker.GenRSAProvider(2048);
					rSACryptoServiceProvider.FromXmlString(xmlString);
					this.SignCheckerProviders.Add(rSACryptoServiceProvider);
				}
			}
		}

		/// <summary>
		/// Returns the private XML, a blank line, then the public XML of a new throwaway key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenKeysPair()
		{
			RSACryptoServiceProvider RSACipherProvider = RsaUniPacker.GenRSAProvider(2048);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(RSACipherProvider.ToXmlString(true));
			stringBuilder.AppendLine();
			stringBuilder.Append(RSACipherProvider.ToXmlString(false));
			RSACipherProvider.Clear();
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Null until the first decrypt, then the most recent sender's key.
		/// </summary>
		public RSACryptoServiceProvider CipherProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._lastUsedKey;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] EncryptData(string source)
		{
			return this.EncryptInternal(source);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] EncryptData(byte[] source)
		{
			return this.EncryptInternal(source);
		}

		/// <summary>
		/// Layout: 512-byte padded public key, three 256-byte RSA blocks (marker, IV, key), a
		/// 4-byte recipient count, 768 bytes per recipient, a 256-byte signature, then the
		/// ciphertext. With two recipients and no remembered sender the header is 512+768+4+1536 =
		/// 2820 bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] EncryptInternal(object source)
		{
			List<byte> list = new List<byte>();
			// Zero padding to a fixed 512 bytes lets the reader find the next field; the layout
			// needs the XML to fit in 512 bytes.
			List<byte> publicKeyBytes = new List<byte>(Encoding.ASCII.GetBytes(this.RSACipherProvider.ToXmlString(false)));
			while (publicKeyBytes.Count < 512)
			{
				publicKeyBytes.Add(0);
			}
			list.AddRange(publicKeyBytes.ToArray());
			list.AddRange(this.RSACipherProvider.Encrypt(this.ContentForSignBuffer, true));
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.GenerateIV();
			rijndaelManaged.GenerateKey();
			list.AddRange(this.RSACipherProvider.Encrypt(rijndaelManaged.IV, true));
			list.AddRange(this.RSACipherProvider.Encrypt(rijndaelManaged.Key, true));
			// The last sender is added only for this packet and removed afterwards, so the
			// recipient list itself stays unchanged between calls.
			if (this._lastUsedKey != null)
			{
				this.SignCheckerProviders.Insert(0, this._lastUsedKey);
			}
			list.AddRange(BitConverter.GetBytes(this.SignCheckerProviders.Count));
			foreach (RSACryptoServiceProvider provider in this.SignCheckerProviders)
			{
				list.AddRange(provider.Encrypt(this.ContentForSignBuffer, true));
				list.AddRange(provider.Encrypt(rijndaelManaged.IV, true));
				list.AddRange(provider.Encrypt(rijndaelManaged.Key, true));
			}
			if (this._lastUsedKey != null)
			{
				this.SignCheckerProviders.Remove(this._lastUsedKey);
			}
			// Strings are written as text through a StreamWriter, and byte arrays are written raw.
			ICryptoTransform transform = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			bool flag4 = source is string;
			if (flag4)
			{
				StreamWriter streamWriter2 = new StreamWriter(cryptoStream);
				streamWriter2.Write(source);
				streamWriter2.Close();
			}
			else
			{
				BinaryWriter binaryWriter = new BinaryWriter(cryptoStream);
				binaryWriter.Write((byte[])source);
				binaryWriter.Close();
			}
			// Closing the writers flushes the final padded block; MemoryStream.ToArray still works
			// after Close.
			cryptoStream.Close();
			memoryStream.Close();
			rijndaelManaged.Clear();
			byte[] array = memoryStream.ToArray();
			// The signature covers only the ciphertext and comes before it.
			list.AddRange(this.SignData(array));
			list.AddRange(array);
			return list.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RsaUniPackerResult DecryptData(byte[] sourceBytes)
		{
			return this.DecryptInternal(sourceBytes, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RsaUniPackerResult DecryptData2(byte[] sourceBytes)
		{
			return this.DecryptInternal(sourceBytes, true);
		}

		/// <summary>
		/// Returns a result instead of throwing: any failure sets IsErrorDecryption and keeps the
		/// exception. asBinary chooses char packing over text decoding.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private RsaUniPackerResult DecryptInternal(byte[] sourceBytes, bool asBinary = false)
		{
			RsaUniPackerResult result = new RsaUniPackerResult();
			result.IsSigned = false;
			result.DecriptionResult = string.Empty;
			result.IsErrorDecryption = false;
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			List<byte> list = new List<byte>(sourceBytes);
			// A provider is needed to load the sender key into.
			if (this._lastUsedKey == null)
			{
				this._lastUsedKey = RsaUniPacker.GenRSAProvider(2048);
			}
			try
			{
				List<byte> senderKey = new List<byte>(DotNet4Replacement.Linq.Take<byte>(sourceBytes, 512));
				list.RemoveRange(0, 512);
				// Strips the zero padding; the XML itself never ends in a zero byte.
				while (DotNet4Replacement.Linq.Last<byte>(senderKey) == 0)
				{
					senderKey.RemoveAt(senderKey.Count - 1);
				}
				this._lastUsedKey.FromXmlString(Encoding.ASCII.GetString(senderKey.ToArray()));
				senderKey.Clear();
				bool keyFound = false;
				List<byte> block = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
				list.RemoveRange(0, 256);
				// If Decrypt throws, the all-zero default fails the marker test.
				byte[] signCheck = new byte[this.ContentForSignBuffer.Length];
				try
				{
					signCheck = this.RSACipherProvider.Decrypt(block.ToArray(), true);
				}
				catch (Exception)
				{
				}
				block.Clear();
				// The first entry is for the instance key, so its IV and key are unwrapped and
				// every recipient entry is skipped.
				if (this.IsContentForSign(signCheck))
				{
					List<byte> ivBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
					list.RemoveRange(0, 256);
					// The IV is cut to 16 bytes and the key to 32 bytes, the sizes Rijndael
					// generated them at.
					rijndaelManaged.IV = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(this.RSACipherProvider.Decrypt(ivBlock.ToArray(), true), 16));
					ivBlock.Clear();
					List<byte> keyBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
					list.RemoveRange(0, 256);
					rijndaelManaged.Key = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(this.RSACipherProvider.Decrypt(keyBlock.ToArray(), true), 32));
					keyBlock.Clear();
					int otherCount = BitConverter.ToInt32(DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(list, 4)), 0);
					list.RemoveRange(0, 4);
					// Each recipient entry is 3×256 bytes; a count of 2 skips 1536.
					list.RemoveRange(0, otherCount * 3 * 256);
					keyFound = true;
				}
				else
				{
					// Skips the unused IV and key blocks of the first entry.
					list.RemoveRange(0, 512);
					int otherCount = BitConverter.ToInt32(DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(list, 4)), 0);
					list.RemoveRange(0, 4);
					for (int i = 0; i < otherCount; i++)
					{
						// After a match, the remaining entries are skipped whole.
						if (keyFound)
						{
							list.RemoveRange(0, 768);
							continue;
						}
						block = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
						list.RemoveRange(0, 256);
						try
						{
							signCheck = this.RSACipherProvider.Decrypt(block.ToArray(), true);
						}
						catch
						{
						}
						block.Clear();
						if (this.IsContentForSign(signCheck))
						{
							List<byte> ivBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
							list.RemoveRange(0, 256);
							rijndaelManaged.IV = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(this.RSACipherProvider.Decrypt(ivBlock.ToArray(), true), 16));
							ivBlock.Clear();
							List<byte> keyBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
							list.RemoveRange(0, 256);
							rijndaelManaged.Key = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(this.RSACipherProvider.Decrypt(keyBlock.ToArray(), true), 32));
							keyBlock.Clear();
							keyFound = true;
						}
						else
						{
							// A non-matching entry's IV and key blocks are skipped.
							list.RemoveRange(0, 512);
						}
					}
				}
				if (!keyFound)
				{
					throw new Exception("No valid key for decryption");
				}
				List<byte> signature = new List<byte>(DotNet4Replacement.Linq.Take<byte>(list, 256));
				list.RemoveRange(0, 256);
				// A failed signature check only clears IsSigned; decryption still goes ahead.
				result.IsSigned = RsaUniPacker.VerifyData(this._lastUsedKey, list.ToArray(), signature.ToArray());
				ICryptoTransform transform = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
				CryptoStream cryptoStream = new CryptoStream(new MemoryStream(list.ToArray()), transform, CryptoStreamMode.Read);
				if (asBinary)
				{
					BinaryReader binaryReader = new BinaryReader(cryptoStream);
					List<byte> decrypted = new List<byte>();
					int readCount = 32768;
					// Reads 32768-byte chunks until a read returns less, which ends the loop.
					while (readCount == 32768)
					{
						byte[] buffer = new byte[32768];
						readCount = binaryReader.Read(buffer, 0, 32768);
						decrypted.AddRange(DotNet4Replacement.Linq.Take<byte>(buffer, readCount));
					}
					result.DecriptionResult = RsaUniPacker.BytesToString(decrypted.ToArray());
				}
				else
				{
					StreamReader streamReader = new StreamReader(cryptoStream);
					result.DecriptionResult = streamReader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				// Header parsing, key mismatch and cipher errors all end up here.
				result.IsErrorDecryption = true;
				result.DecytionException = ex;
			}
			finally
			{
				rijndaelManaged.Clear();
				list.Clear();
			}
			return result;
		}

		/// <summary>
		/// Packs each pair of bytes into one char in machine byte order; for an odd length the last
		/// char's missing byte stays zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string BytesToString(byte[] a)
		{
			char[] array = new char[(a.Length + 1) / 2];
			Buffer.BlockCopy(a, 0, array, 0, a.Length);
			return new string(array);
		}

		/// <summary>
		/// True when no byte differs from the marker at its index. An array longer than the marker
		/// throws inside the predicate and returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsContentForSign(IEnumerable<byte> a)
		{
			bool result;
			try
			{
				result = !DotNet4Replacement.Linq.Any<byte>(DotNet4Replacement.Linq.Where<byte>(a, new DotNet4Replacement.Func<byte, int, bool>(this.DiffersFromContentForSign)));
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// SHA-1 RSA signature by the instance key; on failure 256 zero bytes keep the packet
		/// layout at its fixed size.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] SignData(byte[] dataToSign)
		{
			byte[] result;
			try
			{
				result = this.RSACipherProvider.SignData(dataToSign, new SHA1CryptoServiceProvider());
			}
			catch
			{
				result = new byte[256];
			}
			return result;
		}

		/// <summary>
		/// Any exception, for example from a malformed key or signature, gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool VerifyData(RSACryptoServiceProvider provider, byte[] dataToVerify, byte[] signature)
		{
			bool result;
			try
			{
				result = provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signature);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sets the shared static counters before first use of the type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static RsaUniPacker()
		{
			PackerState = int.MaxValue;
			SequentalErrors = 0;
		}

		/// <summary>
		/// Index-aware predicate used by IsContentForSign; an index past the marker throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool DiffersFromContentForSign(byte a, int b)
		{
			return this.ContentForSignBuffer[b] != a;
		}
	}
}
