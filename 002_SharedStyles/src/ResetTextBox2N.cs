/*
 * Text box with a reset button, PART_ResetButton, taken from its template. The button clears the
 * text and is shown only while there is text. OnApplyTemplate finds the button and sets its
 * visibility at once. It then wires the button's Click and the box's own TextChanged, so every
 * later text change rechecks the button's visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharedStyles
{
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
    public class ResetTextBox2N : TextBox
    {
        Button resetButton;
        public static readonly DependencyProperty ResetCommandProperty =
            DependencyProperty.Register("ResetCommand", typeof(ICommand), typeof(ResetTextBox2N), new PropertyMetadata(null, OnResetCommandChanged));

        public ICommand ResetCommand
        {
            get { return (ICommand)GetValue(ResetCommandProperty); }
            set { SetValue(ResetCommandProperty, value); }
        }

        static void OnResetCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            resetButton = GetTemplateChild("PART_ResetButton") as Button;
            CheckVisibility();
            resetButton.Click += resetButton_Click;
            this.TextChanged += textBox_TextChanged;
        }

        void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Text to null raises TextChanged, which collapses the button through
            // CheckVisibility.
            this.Text = null;
        }

        private void CheckVisibility()
        {
            // Null and empty text both collapse the button; any other text shows it.
            resetButton.Visibility = String.IsNullOrEmpty(this.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckVisibility();
        }

    }
}
