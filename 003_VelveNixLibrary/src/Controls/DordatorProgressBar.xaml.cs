/*
 * Wraps a progress bar and a caption text block in a user control driven by three dependency
 * properties. Text fills the caption, IsShowText sets the caption's visibility, and IsOnProgress
 * starts or stops the bar's indeterminate animation and shows or collapses the caption with it.
 * Each static callback casts the sender and forwards to a protected virtual handler, so a subclass
 * can override the reaction.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace VelveNix.Library.Controls
{
    public partial class DordatorProgressBar : UserControl
    {
        #region 依赖属性
        // 标题
        /// <summary>
        /// 加载时显示的提示文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string)
            , typeof(DordatorProgressBar), new PropertyMetadata(null, OnTextChanged));
        /// <summary>
        /// Text defaults to null, and callbacks run only on a change, so the caption is untouched
        /// until Text first gets a different value.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only on DordatorProgressBar
            // properties.
            var control = (DordatorProgressBar)d;
            control.OnTextChanged(e);
        }

        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            // Convert.ToString turns a null value into an empty string.
            txtProgressBarText.Text = Convert.ToString(e.NewValue);
            // Asks for a new layout pass, because a caption of another length can change the
            // control's desired size.
            this.InvalidateMeasure();
        }

        // 是否显示文本属性
        /// <summary>
        /// 是否显示文本属性
        /// </summary>
        public static readonly DependencyProperty IsShowTextProperty =
            DependencyProperty.Register("IsShowText", typeof(Visibility)
            , typeof(DordatorProgressBar), new PropertyMetadata(Visibility.Visible, OnIsShowTextChanged));
        public Visibility IsShowText
        {
            get { return (Visibility)GetValue(IsShowTextProperty); }
            set { this.SetValue(IsShowTextProperty, value); }
        }
        private static void OnIsShowTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DordatorProgressBar)d;
            control.OnIsShowTextChanged(e);
        }

        protected virtual void OnIsShowTextChanged(DependencyPropertyChangedEventArgs e)
        {
            // Copies the visibility straight to the caption without checking IsOnProgress, so
            // setting Visible while idle shows the caption.
            this.txtProgressBarText.Visibility = IsShowText;
        }

        // 是否运行加载属性
        /// <summary>
        /// 是否运行加载属性
        /// </summary>
        public static readonly DependencyProperty IsOnProgressProperty =
            DependencyProperty.Register("IsOnProgress", typeof(bool)
            , typeof(DordatorProgressBar), new PropertyMetadata(false, OnIsOnProgressChanged));
        public bool IsOnProgress
        {
            get { return (bool)GetValue(IsOnProgressProperty); }
            set { this.SetValue(IsOnProgressProperty, value); }
        }
        private static void OnIsOnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DordatorProgressBar)d;
            control.OnIsOnProgressChanged(e);
        }

        protected virtual void OnIsOnProgressChanged(DependencyPropertyChangedEventArgs e)
        {
            // True runs the bar's continuous animation, and false stops it.
            this.moreProgressBar.IsIndeterminate = IsOnProgress;

            //在激活加载时显示提示文本
            if (IsOnProgress == true)
            {
                this.txtProgressBarText.Visibility = this.IsShowText;
            }
            else
            {
                this.txtProgressBarText.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        public DordatorProgressBar()
        {
            // Loads the XAML and sets the txtProgressBarText and moreProgressBar fields that the
            // change handlers use.
            InitializeComponent();
        }
    }
}
