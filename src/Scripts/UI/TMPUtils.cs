using System.Text.RegularExpressions;
using TMPro;

public static class TMPUtils
{
    private static readonly Regex Url = new Regex(@"(?<!link="")\bhttps?://[^\s<""]+", RegexOptions.IgnoreCase);

    /// Makes each web address in the text a link that can be clicked.
    public static void LinkifyTMPTextField(TMP_Text field)
    {
        if (field == null || string.IsNullOrEmpty(field.text))
        {
            return;
        }
        field.text = Url.Replace(field.text, (m) => string.Format("<link=\"{0}\"><u>{0}</u></link>", m.Value));
    }
}
