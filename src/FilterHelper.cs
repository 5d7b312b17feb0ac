/*
 * Singleton that masks or detects listed words in text. Init loads a comma-separated word list;
 * until it is called, FilterString returns text unchanged and TryFilter accepts it.
 */
using System;
using System.Text.RegularExpressions;

public sealed class FilterHelper
{
    string[] SentiWords;
    public FilterHelper() { }

    static FilterHelper _instance;

    public static FilterHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FilterHelper();
            }
            return _instance;
        }
    }
    public void Init(string s)
    {
        SentiWords = s.Split(',');
    }
    public string FilterString(string t)
    {
        if (SentiWords == null)
        {
            return t;
        }

        // Each listed word found in the text is masked, with all its occurrences.
        foreach(string w in SentiWords)
        {
            // Empty entries, such as one from a trailing comma, are skipped. Each match is
            // replaced by one '*' per char, so "bad" becomes "***". Matching is case-sensitive.
            if (t.Contains(w) && !w.Equals(string.Empty))
            {
                int length = w.ToCharArray().Length;
                string mask = string.Empty;
                for (int j = 0; j < length; j++)
                {
                    mask = mask + "*";
                }
                t = t.Replace(w, mask);
            }
        }

        return t;
    }
    public bool TryFilter(string t)
    {
        if (SentiWords == null)
        {
            return true;
        }
        foreach (string w in SentiWords)
        {
            if (t.Contains(w) && !w.Equals(string.Empty))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns whether pattern matches anywhere in txt; the match is unanchored unless the pattern
    /// anchors it.
    /// </summary>
    public bool IsValid(string txt, string pattern)
    {
        return Regex.IsMatch(txt, pattern);
    }
}
