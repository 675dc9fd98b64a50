/*
 * Uses the UI culture's locale ID as the location. It substitutes Chinese (Singapore) for Chinese
 * (PRC) when the user's first listed profile language is a Singapore Chinese variant.
 */
using System.Text.RegularExpressions;
using System.Threading;
using LannoNex.BrandSelector.Domain.Abstract;
using Microsoft.Win32;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class LanguageProvider : ICurrentLocationProvider
    {
        public int GetLocation()
        {
            int lcid = Thread.CurrentThread.CurrentUICulture.LCID;

            // Chinese (PRC) UI on a Singapore user profile reports Chinese (Singapore).
            if (lcid == 2052 && IsCurrentLanguageSingapore())
            {
                lcid = 4100;
            }

            return lcid;
        }

        private bool IsCurrentLanguageSingapore()
        {
            string languageName = GetCurrentLanguageName();

            // The pattern is unanchored, so zh-Hans-SG matches as well as zh-SG.
            return !string.IsNullOrEmpty(languageName)
                ? Regex.IsMatch(languageName, "zh-.*SG")
                : false;
        }

        private string GetCurrentLanguageName()
        {
            string languageName = string.Empty;
            // Any registry error, a missing or non-array value, or an empty array yields an empty
            // name, which leaves the LCID unchanged.
            try
            {
                var strings = Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\International\User Profile", @"Languages", null) as string[];
                if (strings != null)
                {
                    languageName = strings[0];
                }
            }
            catch
            { }

            return languageName;
        }
    }
}
