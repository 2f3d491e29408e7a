// Stand-in for MahApps.Metro's dialogs: message dialogs are plain message boxes, and a custom
// dialog is shown inside its window, over the window's root panel, until it is hidden. Only the
// members that the program calls. Not the real library.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MahApps.Metro.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }
        public string NegativeButtonText { get; set; }
    }

    public class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(BaseMetroDialog));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    public static class DialogManager
    {
        /// <summary>
        /// A message box over the window: OK for Affirmative, Yes and No for AffirmativeAndNegative.
        /// The settings' button texts are not shown by a plain message box.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            MessageBoxButton buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxResult answer = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(answer == MessageBoxResult.No ? MessageDialogResult.Negative : MessageDialogResult.Affirmative);
        }

        /// <summary>
        /// Shows the dialog with its title over the window's content, which must be a Panel; a
        /// shaded layer keeps the rest of the window from being used meanwhile.
        /// </summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            if (dialog.Parent == null)
            {
                TextBlock title = new TextBlock { FontSize = 20, Margin = new Thickness(0, 0, 0, 10) };
                title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = dialog });
                StackPanel panel = new StackPanel { Margin = new Thickness(20) };
                panel.Children.Add(title);
                panel.Children.Add(dialog);
                Border box = new Border { Child = panel, VerticalAlignment = VerticalAlignment.Center };
                box.SetResourceReference(Border.BackgroundProperty, "WindowBackgroundBrush");
                Grid layer = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
                layer.Children.Add(box);
                Grid.SetRowSpan(layer, 100);
                Grid.SetColumnSpan(layer, 100);
                Panel.SetZIndex(layer, int.MaxValue);
                ((Panel)window.Content).Children.Add(layer);
            }
            return Task.FromResult(true);
        }

        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            StackPanel panel = dialog.Parent as StackPanel;
            if (panel != null)
            {
                panel.Children.Remove(dialog);
                ((Panel)window.Content).Children.Remove((UIElement)((FrameworkElement)panel.Parent).Parent);
            }
            return Task.FromResult(true);
        }
    }
}
