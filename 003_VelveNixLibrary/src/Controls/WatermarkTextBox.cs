using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Library.Controls
{
    /// <summary>
    /// A TextBox that shows WatermarkText while its text is empty. The template in
    /// Themes/generic.xaml draws the watermark; the "WatermarkStates" group shows or hides it.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string)
            , typeof(WatermarkTextBox), new PropertyMetadata(string.Empty, OnWatermarkTextChanged));
        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { this.SetValue(WatermarkTextProperty, value); }
        }
        private static void OnWatermarkTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WatermarkTextBox)d).UpdateWatermark();
        }

        public WatermarkTextBox()
        {
            DefaultStyleKey = typeof(WatermarkTextBox);
            TextChanged += (sender, e) => UpdateWatermark();
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            VisualStateManager.GoToState(this, string.IsNullOrEmpty(Text) ? "WatermarkShown" : "WatermarkHidden", false);
        }
    }
}
