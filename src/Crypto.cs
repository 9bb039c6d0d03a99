using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EldeTec
{
	/// <summary>
	/// Password-based encryption of short texts (the licence key and the sync and proxy passwords
	/// kept in Settings.xml): AES keyed from the password, Base64 text out. The same text and
	/// password always give the same result.
	/// </summary>
	public static class Crypto
	{
		static readonly byte[] salt = Encoding.ASCII.GetBytes("EldeTec.Crypto");

		public static string Encrypt(string plain, string password)
		{
			if (string.IsNullOrEmpty(plain))
				return "";
			using (Aes aes = CreateAes(password))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] data = Encoding.UTF8.GetBytes(plain);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		/// <summary>
		/// Throws when the text was not made by Encrypt with this password.
		/// </summary>
		public static string Decrypt(string cipher, string password)
		{
			if (string.IsNullOrEmpty(cipher))
				return "";
			using (Aes aes = CreateAes(password))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] data = Convert.FromBase64String(cipher);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		static Aes CreateAes(string password)
		{
			Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(password ?? "", salt, 1000);
			Aes aes = Aes.Create();
			aes.Key = derived.GetBytes(32);
			aes.IV = derived.GetBytes(16);
			return aes;
		}
	}
}
