// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredULong: a ulong kept XORed with a per-instance random key;
// it converts both ways to the plain type, so every operator works through that.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredULong : IFormattable
	{
		private ulong currentCryptoKey;
		private ulong hiddenValue;

		private ObscuredULong(ulong value)
		{
			currentCryptoKey = (ulong)ObscuredKey.NextLong();
			hiddenValue = value ^ currentCryptoKey;
		}

		private ulong Value
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredULong(ulong value)
		{
			return new ObscuredULong(value);
		}

		public static implicit operator ulong(ObscuredULong value)
		{
			return value.Value;
		}

		public static ObscuredULong operator ++(ObscuredULong value)
		{
			return value.Value + 1;
		}

		public static ObscuredULong operator --(ObscuredULong value)
		{
			return value.Value - 1;
		}

		public string ToString(string format)
		{
			return Value.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return Value.ToString(format, provider);
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
