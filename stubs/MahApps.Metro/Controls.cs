// Stand-in for MahApps.Metro's controls (MetroWindow, Flyout, NumericUpDown): plain WPF controls
// with only the members that the program calls. Not the real library.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain Window whose colours come from the application's resources that ThemeManager sets:
    /// WindowBackgroundBrush, WindowTextBrush and AccentBrush. The light theme is applied when no
    /// theme is applied yet.
    /// </summary>
    public class MetroWindow : Window
    {
        public MetroWindow()
        {
            Application app = Application.Current;
            if (app != null && !app.Resources.Contains("WindowBackgroundBrush"))
            {
                ThemeManager.ChangeAppStyle(app, ThemeManager.GetAccent("SteelBlue"), ThemeManager.GetAppTheme("BaseLight"));
            }
            SetResourceReference(BackgroundProperty, "WindowBackgroundBrush");
            SetResourceReference(ForegroundProperty, "WindowTextBrush");
        }
    }

    /// <summary>
    /// A panel with a header that is shown only while IsOpen is true; the arrow in its header
    /// closes it.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        static readonly ControlTemplate FlyoutTemplate = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate TargetType='HeaderedContentControl' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
            "<Border Background='{TemplateBinding Background}'><DockPanel>" +
            "<DockPanel DockPanel.Dock='Top' Background='{DynamicResource AccentBrush}'>" +
            "<ToggleButton Content='&#x2190;' Padding='8,2' Margin='5' IsChecked='{Binding IsOpen, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<ContentPresenter ContentSource='Header' VerticalAlignment='Center' TextElement.FontSize='18' TextElement.Foreground='White'/>" +
            "</DockPanel><ContentPresenter Margin='5'/></DockPanel></Border></ControlTemplate>");

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Flyout()
        {
            Template = FlyoutTemplate;
            Visibility = Visibility.Collapsed;
            SetResourceReference(BackgroundProperty, "WindowBackgroundBrush");
        }
    }

    /// <summary>
    /// A text box that holds a number: typing a number sets Value (never below Minimum), setting
    /// Value shows it, and every change of Value raises ValueChanged.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(NumericUpDown));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown box = (NumericUpDown)d;
            double? value = (double?)e.NewValue;
            string text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : "";
            if (box.Text != text)
            {
                box.Text = text;
            }
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, value, ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double number;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                Value = Math.Max(number, Minimum);
            }
        }
    }
}
