// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredUInt: a uint kept XORed with a per-instance random key;
// it converts both ways to the plain type, so every operator works through that.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredUInt : IFormattable
	{
		private uint currentCryptoKey;
		private uint hiddenValue;

		private ObscuredUInt(uint value)
		{
			currentCryptoKey = (uint)ObscuredKey.NextInt();
			hiddenValue = value ^ currentCryptoKey;
		}

		private uint Value
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredUInt(uint value)
		{
			return new ObscuredUInt(value);
		}

		public static implicit operator uint(ObscuredUInt value)
		{
			return value.Value;
		}

		public static ObscuredUInt operator ++(ObscuredUInt value)
		{
			return value.Value + 1;
		}

		public static ObscuredUInt operator --(ObscuredUInt value)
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
