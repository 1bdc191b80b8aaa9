// Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredBool: a bool kept as an int XORed with a per-instance random key;
// it converts both ways to the plain type, so every operator works through that.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool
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

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
