using System;
using System.IO;
using System.Security.Cryptography;

namespace Snippets
{
	/// <summary>
	/// AES-256-CBC with an HMAC-SHA256 over salt, IV and ciphertext; both keys come from the password
	/// through PBKDF2 with a random salt per message. Layout: salt(16) iv(16) ciphertext hmac(32).
	/// </summary>
	public class Encryption
	{
		const int SaltSize = 16, IvSize = 16, MacSize = 32, Iterations = 10000;

		public string encryptToBase64(byte[] data, string password)
		{
			return Convert.ToBase64String(encrypt(data, password));
		}

		/// <summary>
		/// ok is false (and the result empty) for bad base64, a wrong password or damaged data.
		/// </summary>
		public byte[] decryptToArray(string base64, string password, out bool ok)
		{
			byte[] data;
			try
			{
				data = Convert.FromBase64String(base64);
			}
			catch (FormatException)
			{
				ok = false;
				return new byte[0];
			}
			byte[] r = decrypt(data, password);
			ok = r != null;
			return r ?? new byte[0];
		}

		public static byte[] encrypt(byte[] data, string password)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
			byte[] keys = deriveKeys(password, salt);
			byte[] cipher;
			using (Aes aes = Aes.Create())
			{
				aes.Key = keys[..32];
				cipher = aes.EncryptCbc(data, iv);
			}
			byte[] body = new byte[SaltSize + IvSize + cipher.Length];
			salt.CopyTo(body, 0);
			iv.CopyTo(body, SaltSize);
			cipher.CopyTo(body, SaltSize + IvSize);
			byte[] mac = HMACSHA256.HashData(keys[32..], body);
			byte[] result = new byte[body.Length + MacSize];
			body.CopyTo(result, 0);
			mac.CopyTo(result, body.Length);
			return result;
		}

		/// <summary>
		/// Null when the data is too short or does not authenticate with this password.
		/// </summary>
		public static byte[] decrypt(byte[] data, string password)
		{
			if (data.Length < SaltSize + IvSize + 16 + MacSize)
				return null;
			byte[] body = data[..^MacSize];
			byte[] keys = deriveKeys(password, body[..SaltSize]);
			if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(keys[32..], body), data[^MacSize..]))
				return null;
			using (Aes aes = Aes.Create())
			{
				aes.Key = keys[..32];
				return aes.DecryptCbc(body[(SaltSize + IvSize)..], body[SaltSize..(SaltSize + IvSize)]);
			}
		}

		static byte[] deriveKeys(string password, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 64);
		}
	}

	public static class MemoryStreamEncryption
	{
		/// <summary>
		/// Encrypts the whole content of ms, whatever its position; the result is at position 0.
		/// </summary>
		public static MemoryStream getEncryptedMemoryStream(MemoryStream ms, string key)
		{
			return new MemoryStream(Encryption.encrypt(ms.ToArray(), key));
		}

		/// <summary>
		/// Null when the key is wrong or the data is damaged.
		/// </summary>
		public static MemoryStream getDecryptedMemoryStream(MemoryStream ms, string key)
		{
			byte[] data = Encryption.decrypt(ms.ToArray(), key);
			return data == null ? null : new MemoryStream(data);
		}
	}
}
