using JPassword.Properties;
using System;
using System.Globalization;
using System.Windows;

namespace JPassword.Core
{
    /// <summary>
    /// The program's languages: one dictionary of "lang_" strings per culture, in Languages,
    /// merged into the application's resources, so TryFindResource and DynamicResource captions
    /// follow a switch.
    /// </summary>
    public class Language
    {
        ResourceDictionary dictionary;

        /// <summary>
        /// Raised with 0 after a switch.
        /// </summary>
        public event Action<int> LanguageChanged;

        public CultureInfo[] Lib { get; private set; }
        public CultureInfo Current { get; private set; }

        /// <summary>
        /// Puts the saved language's strings in place at once: the code reads them right after.
        /// </summary>
        public Language(params CultureInfo[] lib)
        {
            Lib = lib;
            Apply(Settings.Default.Language);
        }

        public void Set(CultureInfo culture)
        {
            Apply(culture);
            if (LanguageChanged != null)
                LanguageChanged(0);
        }

        void Apply(CultureInfo culture)
        {
            ResourceDictionary next = new ResourceDictionary { Source = new Uri($"/JPassword;component/Languages/lang.{culture.Name}.xaml", UriKind.Relative) };
            var merged = Application.Current.Resources.MergedDictionaries;
            if (dictionary != null)
                merged.Remove(dictionary);
            merged.Add(next);
            dictionary = next;
            Current = culture;
        }
    }

    /// <summary>
    /// An entry of the language list, shown by the language's own name.
    /// </summary>
    public class LanguageListItem
    {
        public CultureInfo culture;

        public LanguageListItem(CultureInfo culture)
        {
            this.culture = culture;
        }

        public override string ToString()
        {
            return culture.NativeName;
        }
    }
}
