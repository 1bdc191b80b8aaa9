// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredBool: a bool kept as an int XORed with a per-instance random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredBool(bool value)
		{
			currentCryptoKey = ObscuredKey.NextInt();
			hiddenValue = (value ? 1 : 0) ^ currentCryptoKey;
		}

		private bool Value
		{
			get { return (hiddenValue ^ currentCryptoKey) != 0; }
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.Value;
		}

		public bool Equals(ObscuredBool other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredBool other)
				return Equals(other);
			return obj is bool plain && Value == plain;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
