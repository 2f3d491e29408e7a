using Microsoft.Win32;
using PasswordFormat;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace JPassword.Core
{
    public static class Export
    {
        /// <summary>
        /// Writes the site's filled fields, one "label: value" line each, custom fields last, to a
        /// text file that the user picks; nothing is written when the user cancels.
        /// </summary>
        public static void SiteToText(Site site)
        {
            SaveFileDialog dialog = new SaveFileDialog { DefaultExt = ".txt", Filter = "Text (*.txt)|*.txt" };
            if (dialog.ShowDialog() != true)
                return;

            List<string> lines = new List<string>();
            AddLine(lines, Label("lang_siteName"), site.Name);
            AddLine(lines, Label("lang_siteAddress"), site.Address);
            AddLine(lines, Label("lang_siteLogin"), site.Login);
            AddLine(lines, Label("lang_sitePassword"), site.Password);
            AddLine(lines, Label("lang_siteMail"), site.Mail);
            if (site.CustomFields != null)
            {
                foreach (var field in site.CustomFields)
                {
                    AddLine(lines, field.Key, field.Value);
                }
            }
            File.WriteAllLines(dialog.FileName, lines);
        }

        static string Label(string key)
        {
            return Application.Current.TryFindResource(key).ToString();
        }

        static void AddLine(List<string> lines, string label, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                lines.Add($"{label}: {value}");
        }
    }
}
