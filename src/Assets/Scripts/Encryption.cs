/*
 * Turns save text into a code that can be pasted and back. Each UTF-8 byte is XORed with a
 * repeating key and its position, a 32-bit FNV-1a hash of the plain bytes is appended, and the
 * whole is Base64-encoded.
 */
using System;
using System.Text;

public static class Encryption
{
	static readonly byte[] key = Encoding.UTF8.GetBytes("TimeClickers.SaveFile");

	// Scrambles the text and appends a checksum, as Base64 so the code survives the clipboard.
	public static string EncryptString(string str)
	{
		byte[] plain = Encoding.UTF8.GetBytes(str);
		byte[] data = new byte[plain.Length + 4];
		for (int i = 0; i < plain.Length; i++)
			data[i] = Mix(plain[i], i);
		BitConverter.GetBytes(Checksum(plain)).CopyTo(data, plain.Length);
		return Convert.ToBase64String(data);
	}

	// Throws on text that EncryptString did not make.
	public static string DecryptString(string str)
	{
		byte[] data = Convert.FromBase64String(str);
		if (data.Length < 4)
			throw new FormatException("Not a save code");

		byte[] plain = new byte[data.Length - 4];
		for (int i = 0; i < plain.Length; i++)
			plain[i] = Mix(data[i], i);
		// Cut, altered or foreign text fails this hash match.
		if (BitConverter.ToUInt32(data, plain.Length) != Checksum(plain))
			throw new FormatException("Not a save code");

		return Encoding.UTF8.GetString(plain);
	}

	static byte Mix(byte b, int i)
	{
		// Plain XOR, so the same call undoes itself in DecryptString; i * 31 keeps only its low
		// byte.
		return (byte)(b ^ key[i % key.Length] ^ (i * 31));
	}

	static uint Checksum(byte[] bytes)
	{
		uint hash = 2166136261;
		foreach (byte b in bytes)
			hash = (hash ^ b) * 16777619;
		return hash;
	}
}
