using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Library.Controls
{
    /// <summary>
    /// Shows its Text as its content.
    /// </summary>
    public class DynamicTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string)
            , typeof(DynamicTextBlock), new PropertyMetadata(null, OnTextChanged));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DynamicTextBlock)d).Content = e.NewValue;
        }
    }
}
