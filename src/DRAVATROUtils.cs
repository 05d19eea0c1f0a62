using System.Text;
using UnityEngine;

public class DRAVATROUtils : DRAVATROSingletone<DRAVATROUtils>
{
    public DRAVATROUtils()
    {
    }

    public void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Keeps only the digits of the text, so "50 000 CASH" gives "50000".
    /// </summary>
    public string GetNumerics(string text)
    {
        StringBuilder digits = new StringBuilder();
        foreach (char c in text)
        {
            if (char.IsDigit(c))
            {
                digits.Append(c);
            }
        }
        return digits.ToString();
    }
}
