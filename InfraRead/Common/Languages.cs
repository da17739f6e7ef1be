using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// The language of the strings: one ResourceDictionary per language in Lang (en-US only).
    /// </summary>
    public static class Languages
    {
        public static readonly string[] Names = { "en-US" };
        public static string Type = "en-US";
        public static event Action UpdateLangEvent;

        /// <summary>
        /// Swaps the string dictionary of the application for language "lang" (en-US when there is
        /// no such dictionary) and tells the pages.
        /// </summary>
        public static void UpdateCulture(string lang)
        {
            // Unknown names fall back to Names[0], so the Uri below always names a dictionary
            // listed in Names.
            if (!Names.Contains(lang))
            {
                lang = Names[0];
            }
            Type = lang;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri(string.Format("pack://application:,,,/Lang/{0}.xaml", lang));
            var merged = Application.Current.Resources.MergedDictionaries;
            // The language dictionary is found by its /Lang/ source. Replacing it in place keeps
            // the order of the merged dictionaries, so those merged after it still override it.
            var old = merged.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("/Lang/"));
            if (old != null)
            {
                merged[merged.IndexOf(old)] = dict;
            }
            else
            {
                merged.Add(dict);
            }
            // Raised after the swap, so handlers already read the new strings.
            UpdateLangEvent?.Invoke();
        }
    }
}
