// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredInt: an int kept XORed with a per-instance random key;
// it converts both ways to the plain type, so every operator works through that.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : IFormattable
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			currentCryptoKey = ObscuredKey.NextInt();
			hiddenValue = value ^ currentCryptoKey;
		}

		private int Value
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.Value;
		}

		public static ObscuredInt operator ++(ObscuredInt value)
		{
			return value.Value + 1;
		}

		public static ObscuredInt operator --(ObscuredInt value)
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
