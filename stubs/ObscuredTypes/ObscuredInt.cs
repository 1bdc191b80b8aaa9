// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredInt: a int kept XORed with a per-instance random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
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

		public bool Equals(ObscuredInt other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredInt other)
				return Equals(other);
			return obj is int plain && Value.Equals(plain);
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
