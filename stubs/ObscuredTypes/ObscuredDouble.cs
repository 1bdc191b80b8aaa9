// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredDouble: a double kept as its bits XORed with a per-instance random key;
// it converts both ways to the plain type, so every operator works through that.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredDouble : IFormattable
	{
		private long currentCryptoKey;
		private long hiddenValue;

		private ObscuredDouble(double value)
		{
			currentCryptoKey = ObscuredKey.NextLong();
			hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ currentCryptoKey;
		}

		private double Value
		{
			get { return BitConverter.Int64BitsToDouble(hiddenValue ^ currentCryptoKey); }
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.Value;
		}

		public static ObscuredDouble operator ++(ObscuredDouble value)
		{
			return value.Value + 1;
		}

		public static ObscuredDouble operator --(ObscuredDouble value)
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
