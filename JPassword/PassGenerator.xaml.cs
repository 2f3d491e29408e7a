/*
 * Builds random passwords from the character classes whose checkboxes are ticked, drawing every
 * choice from one shared cryptographic generator through unbiased index sampling. The constructor
 * generates once, and the generate button and the length control generate again. The copy button
 * puts the last result on the clipboard and closes the window.
 */
using System;
using MahApps.Metro.Controls;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace JPassword
{
    public partial class PassGenerator : MetroWindow
    {
        private static readonly RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
        private string Password = "";
        public PassGenerator()
        {
            InitializeComponent();
            Generate();
        }

        /// <summary>
        /// Returns a uniform index in [0, maxValue) by rejection. limit is the largest multiple of
        /// maxValue that fits in a uint: for 10, uint.MaxValue % 10 = 5, so limit = 4294967290, and
        /// the six draws from there up are drawn again, leaving each digit equally likely.
        /// </summary>
        private static int NextIndex(int maxValue)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - uint.MaxValue % (uint)maxValue;
            uint value;
            do
            {
                random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)maxValue);
        }

        private void Generate()
        {
            // With no class ticked, no pass could add a character and the loop below would never
            // end.
            if (!(cbPassg123.IsChecked == true || cbPassgSymbol.IsChecked == true || cbPassgAAA.IsChecked == true || cbPassgbbb.IsChecked == true))
            {
                return;
            }
            string passw = "";
            string num = "0123456789";
            string symbol = "!@#$%^&*()_+{}[]|*~<>";
            string letter = "abcdefghijklmnopqrstuvwxyz";
            while (passw.Length < JPassword.Properties.Settings.Default.PassgLenght)
            {
                // Each pass picks one of four classes evenly. An unticked class adds nothing and
                // the loop simply tries again, so the ticked classes share the length about
                // equally.
                int n = NextIndex(4);
                switch (n)
                {
                    case 0:
                        if (cbPassg123.IsChecked.Value) passw += num[NextIndex(num.Length)];
                        break;
                    case 1:
                        if (cbPassgSymbol.IsChecked.Value) passw += symbol[NextIndex(symbol.Length)];
                        break;
                    case 2:
                        if (cbPassgAAA.IsChecked.Value) passw += char.ToUpper(letter[NextIndex(letter.Length)]);
                        break;
                    case 3:
                        if (cbPassgbbb.IsChecked.Value) passw += letter[NextIndex(letter.Length)];
                        break;
                }
            }
            Password = passw;
            tbPassword.Text = passw;
        }

        private void btnGenClick(object sender, RoutedEventArgs e)
        {
            Generate();
        }

        private void nmUPDValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            try
            {
                Generate();
            }
            catch { }
        }

        private void btnCopyClick(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(Password);
            Close();
        }
    }
}
