// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredDouble: a double kept XORed with a per-instance random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredDouble : IEquatable<ObscuredDouble>, IFormattable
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

		public bool Equals(ObscuredDouble other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredDouble other)
				return Equals(other);
			return obj is double plain && Value.Equals(plain);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		public string ToString(string format)
		{
			return Value.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return Value.ToString(format, provider);
		}
	}
}
