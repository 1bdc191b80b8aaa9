/*
 * Turns numbers and durations into short display strings for the game's counters. FormatValue
 * reads the notation setting on its first call, shows values under 1000 with up to two decimals,
 * and larger ones as three significant digits with a letter suffix, a superscript power of a
 * thousand, or scientific notation. Every path cuts digits through Truncate instead of rounding.
 */
using System;
using System.Globalization;

public static class ClickerUtils
{
    static readonly string[] SUFFIXES = new string[] { "", "K", "M", "B", "T", "Q" };
    static readonly string SUPERSCRIPTS = "⁰¹²³⁴⁵⁶⁷⁸⁹";

    // NumberNotation is read once per run (the settings screen: "updated if you restart the game").
    static int notation = -1;

    public static string FormatValue(double value)
    {
        if (notation < 0)
        {
            notation = Settings.GetToggleMultiValue(Settings.Setting_Toggle.NumberNotation);
        }

        if (value < 0)
        {
            return "-" + FormatValue(-value);
        }

        if (value < 1000)
        {
            return Truncate(value, value < 10 ? 2 : value < 100 ? 1 : 0, false);
        }

        // Log10 can land just under a whole number, so the checks below pull the mantissa back
        // into [1, 10) and fix the exponent, which also picks the group.
        int exponent = (int)Math.Floor(Math.Log10(value));
        double mantissa = value / Math.Pow(10, exponent);
        if (mantissa >= 10)
        {
            mantissa /= 10;
            exponent++;
        }
        else if (mantissa < 1)
        {
            mantissa *= 10;
            exponent--;
        }

        if (notation == 2)
        {
            return Truncate(mantissa, 2, true) + "e" + Superscript(exponent);
        }

        // Example: 12345 has exponent 4 and group 1, so 12.345 is cut to 2 - 1 = 1 decimal, giving
        // "12.3K", or "12.3e³" with notation 1; 1234567 gives "1.23M".
        int group = exponent / 3;
        string number = Truncate(value / Math.Pow(10, group * 3), 2 - exponent % 3, true);
        return number + (notation == 1 ? "e" + Superscript(group * 3) : Suffix(group));
    }

    public static string FormatULong(ulong value)
    {
        return FormatValue(value);
    }

    public static string FormatSeconds(int seconds)
    {
        if (seconds < 60)
        {
            return seconds + "s";
        }
        if (seconds < 3600)
        {
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }
        return string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    public static string FormatSeconds(float seconds)
    {
        // Negative input shows as 0s and fractions round up, so 2.1 gives "3s".
        return FormatSeconds((int)Math.Ceiling(Math.Max(0f, seconds)));
    }

    // Cuts (never rounds up, so 999.99 stays below 1000) to the given decimals.
    static string Truncate(double value, int decimals, bool keepZeros)
    {
        double scale = Math.Pow(10, decimals);
        // The 1e-6 nudge keeps products such as 0.29 * 100 = 28.999... from flooring to 28.
        double cut = Math.Floor(value * scale + 1e-6) / scale;
        string format = decimals == 0 ? "0" : "0." + new string(keepZeros ? '0' : '#', decimals);
        return cut.ToString(format, CultureInfo.InvariantCulture);
    }

    static string Superscript(int exponent)
    {
        char[] digits = exponent.ToString(CultureInfo.InvariantCulture).ToCharArray();
        for (int i = 0; i < digits.Length; i++)
        {
            digits[i] = SUPERSCRIPTS[digits[i] - '0'];
        }
        return new string(digits);
    }

    // K, M, B, T, Q, then a (e18), b (e21), c (e24) ... z, then aa, ab ...
    static string Suffix(int group)
    {
        if (group < SUFFIXES.Length)
        {
            return SUFFIXES[group];
        }
        // Group 6 (e18) is "a"; group 32 is the first with two letters, "aa".
        int letter = group - SUFFIXES.Length;
        if (letter < 26)
        {
            return ((char)('a' + letter)).ToString();
        }
        letter -= 26;
        return new string(new char[] { (char)('a' + letter / 26), (char)('a' + letter % 26) });
    }
}
