/*
 * Encrypts and decrypts UTF-8 text with Rijndael, using a key and IV given as strings. It also
 * turns ciphertext into a string of decimal digits and back. The constructor builds one encryptor
 * and one decryptor that all later calls share. EncryptToString runs Encrypt then ByteArrToString,
 * and DecryptString runs StrToByteArray then Decrypt. Dispose releases both transforms and sets
 * them to null.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Melmera.Encryption
{
	public class SimpleAES :IDisposable
	{
		byte[] m_key;
		byte[] m_iv;
		ICryptoTransform EncryptorTransform;
		ICryptoTransform DecryptorTransform;
		UTF8Encoding textEncoder;

		public byte[] key{ get { return m_key; } }
		public string keyString{ get { return textEncoder.GetString(m_key); } }
		public byte[] iv{ get { return m_iv; } }
		public string ivString{ get { return textEncoder.GetString(m_iv); } }

		public SimpleAES(string key, string iv)
		{
			RijndaelManaged rm = new RijndaelManaged();
			textEncoder = new UTF8Encoding();
			// The UTF-8 byte count of the key must be a valid Rijndael key size (16, 24 or 32
			// bytes) and the IV must be 16 bytes for the default block size, or CreateEncryptor
			// throws. Characters that take more than one byte in UTF-8 count more than once.
			m_key = textEncoder.GetBytes(key);
			m_iv = textEncoder.GetBytes(iv);

			EncryptorTransform = rm.CreateEncryptor(m_key, m_iv);

			DecryptorTransform = rm.CreateDecryptor(m_key, m_iv);
		}

		~SimpleAES()
		{
			Dispose(false);
		}

		#region Static Methods

		/// <summary>
		/// Generates an encryption key.
		/// </summary>
		/// <returns>The encryption key.</returns>
		public static byte[] GenerateEncryptionKey()
		{
			RijndaelManaged rm = new RijndaelManaged();
			// A fresh random key at the default 256-bit size, so the array has 32 bytes.
			rm.GenerateKey();
			return rm.Key;
		}        

		/// <summary>
		/// Generates a unique encryption vector
		/// </summary>
		/// <returns>The encryption vector.</returns>
		public static byte[] GenerateEncryptionVector()
		{
			RijndaelManaged rm = new RijndaelManaged();
			rm.GenerateIV();
			return rm.IV;
		}

		#endregion

		#region Encryption
		public string EncryptToString (string TextValue)
		{
			return ByteArrToString(Encrypt(TextValue));
		}

		public byte[] Encrypt(string TextValue)
		{
			byte[] bytes = textEncoder.GetBytes(TextValue);

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, EncryptorTransform, CryptoStreamMode.Write);
			cs.Write(bytes, 0, bytes.Length);
			// This writes the padded final block. Without it, the last partial block never reaches
			// the stream. With PKCS7 padding the output is a whole number of 16-byte blocks, so 5
			// bytes of text give 16 bytes.
			cs.FlushFinalBlock();

			// Rewinds the stream so the whole ciphertext is read from the start.
			ms.Position = 0;
			byte[] encrypted = new byte[ms.Length];
			ms.Read(encrypted, 0, encrypted.Length);

			cs.Close();
			ms.Close();

			return encrypted;
		}
		#endregion

		#region Decryption

		public string DecryptString(string EncryptedString)
		{
			return Decrypt(StrToByteArray(EncryptedString));
		}

		public string Decrypt(byte[] EncryptedValue)
		{			
			#region Write the decrypted value to the output stream.
			MemoryStream decryptedStream = new MemoryStream();
			CryptoStream decryptStream = new CryptoStream(decryptedStream, DecryptorTransform, CryptoStreamMode.Write);
			try
			{
				decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
				// Ciphertext with the wrong length or bad padding makes this throw
				// CryptographicException.
				decryptStream.FlushFinalBlock();
			}
			catch (CryptographicException)
			{
				// a refused value leaves the decryptor mid-stream: the next value starts afresh
				DecryptorTransform.Dispose();
				DecryptorTransform = new RijndaelManaged().CreateDecryptor(m_key, m_iv);
				throw;
			}

			decryptedStream.Position = 0;
			Byte[] decryptedBytes = new Byte[decryptedStream.Length];
			decryptedStream.Read(decryptedBytes, 0, decryptedBytes.Length);
			decryptedStream.Close();

			return textEncoder.GetString(decryptedBytes);
			#endregion

		}

		#endregion

		#region Destructor
		/// <summary>
		/// Get all the mess out of memory.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool safeForManagedObjects)
		{
			if (safeForManagedObjects)
			{
				if(EncryptorTransform != null)
				{
					EncryptorTransform.Dispose();
					EncryptorTransform = null;
				}

				if(DecryptorTransform != null)
				{
					DecryptorTransform.Dispose();
					DecryptorTransform = null;
				}
			}
		}
		#endregion
		
		#region String to ByteArray Utility Functions

		/// <summary>
		/// Converts a string to a byte array
		/// </summary>
		public byte[] StrToByteArray(string str)
		{
			// Input must be three-digit groups from 000 to 255; byte.Parse throws on a value above
			// 255.
			if (str.Length == 0)
				throw new Exception("Invalid string value in StrToByteArray");

			byte val;
			// For example, "007042200" has length 9, so it gives 3 bytes: 7, 42 and 200.
			byte[] byteArr = new byte[str.Length / 3];
			int i;
			int j = 0;
			for (i = 0; i < str.Length; i += 3)
			{
				val = byte.Parse(str.Substring(i, 3));
				byteArr[j++] = val;
			}

			return byteArr;
		}

		/// <summary>
		/// Converts a byte array to a string
		/// </summary>
		public string ByteArrToString(byte[] byteArr)
		{
			byte val;
			string tempStr = "";
			// GetUpperBound(0) is the last index, so every byte is visited; an empty array gives
			// "".
			for (int i = 0; i <= byteArr.GetUpperBound(0); i++)
			{
				val = byteArr[i];
				// Each byte is padded to exactly three digits so StrToByteArray can split at fixed
				// widths: 7 becomes "007" and 42 becomes "042".
				if (val < 10)
					tempStr += "00" + val.ToString();
				else if (val < 100)
					tempStr += "0" + val.ToString();
				else
					tempStr += val.ToString();
			}

			return tempStr;
		}
		#endregion
	}
}
