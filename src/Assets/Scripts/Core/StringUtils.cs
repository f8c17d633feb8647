/*
 * Formatting helpers for prices, percentages and sprite tags, plus nullable int parsing and a
 * character XOR transform.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

public static class StringUtils
{
    public static string GetCurrencyString(float usdAmount)
    {
        return string.Format("${0}", usdAmount.ToString("0.00", CultureInfo.InvariantCulture));
    }

    public static string GetCurrencyString(float usdAmount, float discount)
    {
        // Floors the discounted price to whole cents: 9.99 at a 0.5 discount gives 499.5 cents,
        // floored to 4.99. The tiny offset keeps float error just under a whole cent from dropping
        // it.
        return GetCurrencyString(Mathf.Floor(0.00001f + ((usdAmount - (discount * usdAmount)) * 100.0f)) / 100.0f);
    }

    public static string ToPercent(float percent)
    {
        float epsilon = 0.00001f;
        // 0.256 gives "25%"; the epsilon guards against products that land just under a whole
        // number.
        return string.Format("{0}%", ((int)Mathf.Floor(epsilon + percent * 100)).ToString(CultureInfo.InvariantCulture));
    }

    public static string GetPlayerSpriteTag(int position)
    {
        // Sprite indexes are one-based: position 0 gives index=1.
        return string.Format("<sprite=\"PlayerNumbers\" index={0}>", position + 1);
    }

    public static string GetPlayerSpriteTagIfEnabled(int position)
    {
        if(GlobalServiceLocator.UserService.Settings.ExtendedPlayerNumbersEnabled)
        {
            return string.Format("<sprite=\"PlayerNumbers\" index={0}>", position + 1);
        }
        else
        {
            return string.Empty;
        }
    }

    public static int? TryParseNullable(string val)
    {
        int result;
        return int.TryParse(val, out result) ? result : (int?)null;
    }

    /// <summary>
    /// XORs each character with the key cast to char (its low 16 bits); running it again with the
    /// same key restores the input.
    /// </summary>
    public static string SimpleEncryptDecrypt(string szText, int szEncryptionKey)
    {
        StringBuilder szInputStringBuild = new StringBuilder(szText);
        StringBuilder szOutStringBuild = new StringBuilder(szText.Length);
        char Textch;
        for (int iCount = 0; iCount < szText.Length; iCount++)
        {
            Textch = szInputStringBuild[iCount];
            Textch = (char)(Textch ^ (char)szEncryptionKey);
            szOutStringBuild.Append(Textch);
        }
        return szOutStringBuild.ToString();
    }
}
