using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PRITANEX.Shared.Crypto
{
	/// <summary>
	/// Symmetric AES encryption of short texts (message subjects and contents) into a storable string and back.
	/// The key and IV are derived from a fixed pass phrase, so every server decrypts what another stored.
	/// </summary>
	public class SimpleAES
	{
		private static readonly byte[] salt = Encoding.UTF8.GetBytes("PRITANEX.Shared.Crypto.SimpleAES");

		private readonly byte[] key;
		private readonly byte[] vector;

		public SimpleAES()
		{
			using (var derive = new Rfc2898DeriveBytes("PRITANEX.Shared.Crypto", salt, 1000))
			{
				key = derive.GetBytes(32);
				vector = derive.GetBytes(16);
			}
		}

		public string EncryptToString(string text)
		{
			if (text == null) return null;
			using (var aes = Aes.Create())
			using (var encryptor = aes.CreateEncryptor(key, vector))
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public string DecryptString(string encrypted)
		{
			if (encrypted == null) return null;
			using (var aes = Aes.Create())
			using (var decryptor = aes.CreateDecryptor(key, vector))
			{
				byte[] cipher = Convert.FromBase64String(encrypted);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}
	}
}
