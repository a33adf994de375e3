/*
 * Formats integers with the invariant culture, so grouping and decimal marks do not follow the
 * device language, and parses hex colour strings into Unity Colors.
 */
using System.Globalization;
using UnityEngine;

/**
 * 숫자 표기, 색 변환
 */
public class Number
{
	public Number() {}

	// 1234567 -> "1,234,567"
	public static string commaInt(int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// 5 -> "05"
	public static string TwoDigitInt(int value)
	{
		return value.ToString("00", CultureInfo.InvariantCulture);
	}

	// 백만 이상은 M 단위로 줄인다. 1500000 -> "1.5M", 12000 -> "12,000"
	public static string viewMillion(int value)
	{
		if (value >= 1000000 || value <= -1000000) {
			// Example: 1500000 / 1000000f = 1.5 gives "1.5M". 2000000 gives "2M", since "0.#"
			// drops a zero decimal. -1500000 gives "-1.5M".
			float m = value / 1000000f;
			return m.ToString("0.#", CultureInfo.InvariantCulture) + "M";
		}

		return commaInt(value);
	}

	// "#RRGGBB", "#RRGGBBAA", "RRGGBBAA" -> Color
	public static Color hexToColor(string hex)
	{
		if (hex == null) {
			return new Color(1f, 1f, 1f, 1f);
		}

		hex = hex.Trim();
		if (hex.StartsWith("#")) {
			hex = hex.Substring(1);
		}

		// Any other length, including three-digit shorthand, returns opaque white. Non-hex
		// characters in a six- or eight-character string make byte.Parse throw.
		if (hex.Length != 6 && hex.Length != 8) {
			return new Color(1f, 1f, 1f, 1f);
		}

		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = 255;
		if (hex.Length == 8) {
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}

		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}
}
