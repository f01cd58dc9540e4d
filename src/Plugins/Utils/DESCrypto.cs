/*
 * Encrypts and decrypts byte arrays with DES, using one 8-byte value as both key and IV. It builds
 * 8-byte keys from the native deskey library, one byte per index. Encrypt and Decrypt each push
 * the whole input through a CryptoStream into a memory buffer and return the buffer's bytes.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Collections.Generic;
namespace Plugins.Utils
{
	public static class DESCrypto
	{
		[DllImport ("deskey", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetIndexKey(int i);

		[DllImport ("deskey", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetResKey(int i);

		public static byte[] GetResNumber()
		{
			List<byte> buffer = new List<byte>();
			for (int i = 0; i < 8; ++i)
				buffer.Add((byte)GetResKey(i));
			return buffer.ToArray();
		}
		
		public static byte[] GetIndexNumber()
		{
			List<byte> buffer = new List<byte>();
			for (int i = 0; i < 8; ++i)
				buffer.Add((byte)GetIndexKey(i));
			return buffer.ToArray();
		}
		
		public static byte[] Encrypt(byte[] ToEncrypt, byte[] Key)
		{
			// DES needs an 8-byte key and an 8-byte IV, and key lengths other than 8 bytes make
			// the setters throw.
			using (DESCryptoServiceProvider DESalg = new DESCryptoServiceProvider()
			{
				Key = Key,
				IV = Key
			})
			using (MemoryStream ms = new MemoryStream())
			using (CryptoStream cs = new CryptoStream(ms, DESalg.CreateEncryptor(),
				CryptoStreamMode.Write))
			{
				cs.Write(ToEncrypt, 0, ToEncrypt.Length);
				// FlushFinalBlock pads and writes the last block; without it the output would be
				// missing its final block.
				cs.FlushFinalBlock();

				return ms.ToArray();
			}
		}

		public static byte[] Decrypt(byte[] ToDecrypt, byte[] Key)
		{
			using (DESCryptoServiceProvider DESalg = new DESCryptoServiceProvider()
			{
				Key = Key,
				IV = Key
			})
			using (MemoryStream ms = new MemoryStream())
			using (CryptoStream cs = new CryptoStream(ms, DESalg.CreateDecryptor(),
				CryptoStreamMode.Write))
			{
				cs.Write(ToDecrypt, 0, ToDecrypt.Length);
				// Here FlushFinalBlock checks and strips the padding, so a wrong key or damaged
				// input usually throws instead of returning data.
				cs.FlushFinalBlock();

				return ms.ToArray();
			}
		}

		public static string GenerateKey()
		{
			// Create a DES object to generate a random key
			DES DESalg = DES.Create();
			// Get the key.
			return Encoding.ASCII.GetString(DESalg.Key);
		}
	}
}
