/*
 * Turns raw text values into typed ones without throwing. Unparsable numbers come back as 0 from
 * TryParse, empty text becomes null or an empty array, and only the exact string "0" reads as
 * false.
 */
using System.Globalization;
using UnityEngine;

public static class BattleDataHelper
{
	public static int ToInt32(string value)
	{
		int num = -1;
		int.TryParse(value, out num);
		return num;
	}

	/// <summary>
	/// Null, empty or "false" all give true; only "0" gives false.
	/// </summary>
	public static bool ToBool(string value)
	{
		bool result = true;
		if (value == "0")
		{
			result = false;
		}
		return result;
	}

	public static float ToSingle(string value)
	{
		float result = -1f;
		// The invariant culture means "1.5" is one and a half on every device locale, and
		// AllowThousands lets "1,000.5" parse as 1000.5.
		float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
		return result;
	}

	public static string ToString(string value)
	{
		string result = null;
		if (!string.IsNullOrEmpty(value))
		{
			result = value;
		}
		return result;
	}

    /// <summary>
    /// Splits on commas, so "3,x,5" becomes [3, 0, 5], with the bad entry as 0.
    /// </summary>
    public static int[] ToIntArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[0];
        }
        string[] strArray = value.Split(new char[] { ',' });
        int[] numArray = new int[strArray.Length];
        for (int i = 0; i < strArray.Length; i++)
        {
            int num2 = -1;
            int.TryParse(strArray[i], out num2);
            numArray[i] = num2;
        }
        return numArray;
    }

    public static float[] ToSingleArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new float[0];
        }
        // Splitting happens before parsing, so thousands separators cannot be used here: "1,000"
        // becomes [1, 0].
        string[] strArray = value.Split(new char[] { ',' });
        float[] numArray = new float[strArray.Length];
        for (int i = 0; i < strArray.Length; i++)
        {
            float num2 = -1f;
            float.TryParse(strArray[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out num2);
            numArray[i] = num2;
        }
        return numArray;
    }
}
