/*
 * A WPF button that can open a popup defined in its template: if IsContextBtn is true when the
 * template is applied, it looks up PART_Border and PART_Popup, opens the popup on click, and
 * closes it when the mouse leaves or the button stops being visible. The popup and border fields
 * are set only in OnApplyTemplate, so if they are not found the button clicks like a plain Button.
 */
using System;
using System.Windows.Input;

namespace SharedStyles {
    [System.Windows.TemplatePart(Name = "PART_Popup", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    [System.Windows.TemplatePart(Name = "PART_Border", Type = typeof(System.Windows.Controls.Border))]
    public class MetroBtn : System.Windows.Controls.Button {
        private System.Windows.Controls.Primitives.Popup popup;
        private System.Windows.Controls.Border border;
        public MetroBtn() {
            IsVisibleChanged += MetroBtn_IsVisibleChanged;
        }

        private void MetroBtn_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            // IsVisible also turns false when a parent panel or tab is hidden, so the popup closes
            // then too.
            if (!IsVisible) {
                // popup stays null for buttons that are not context buttons, and the popup is
                // closed only if it is actually open.
                if (popup != null && popup.IsOpen) {
                    popup.IsOpen = false;
                }
            }
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // IsContextBtn is read only here, so changing it later has no effect until the
            // template is applied again.
            if (IsContextBtn) {
                border = GetTemplateChild("PART_Border") as System.Windows.Controls.Border;
                popup = GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup;
            }
        }

        protected override void OnClick() {
            base.OnClick();
            if (popup != null) {
                popup.IsOpen = true;
                // Shifts the popup by half the width difference. A 100-wide button with a 60-wide
                // border gives 20; a border wider than the button gives a negative offset.
                popup.HorizontalOffset = (ActualWidth - border.ActualWidth) / 2d;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
            if (popup != null) {
                // The popup closes on every mouse leave, whether or not it was opened by a click.
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// The default is false, so a button opens no popup unless this is set in markup or code.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsContextBtnProperty =
            System.Windows.DependencyProperty.Register("IsContextBtn", typeof(bool), typeof(MetroBtn),
                new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// ContextContentProperty is registered at the end of the class. Static fields are
        /// initialized before any instance exists, so that order is harmless.
        /// </summary>
        public object ContextContent {
            get => GetValue(ContextContentProperty);
            set => SetValue(ContextContentProperty, value);
        }

        public bool IsContextBtn {
            get => (bool)GetValue(IsContextBtnProperty);
            set => SetValue(IsContextBtnProperty, value);
        }

        public static readonly System.Windows.DependencyProperty StringIconProperty =
            System.Windows.DependencyProperty.Register("StringIcon", typeof(string), typeof(MetroBtn),
                new System.Windows.PropertyMetadata(null));

        public string StringIcon {
            get => (string)GetValue(StringIconProperty);
            set => SetValue(StringIconProperty, value);
        }

        /// <summary>
        /// None of this class's methods read Pulsing, IsMirror or StringIcon. Any effect they have
        /// comes from the template bindings.
        /// </summary>
        public static readonly System.Windows.DependencyProperty PulsingProperty =
            System.Windows.DependencyProperty.Register("Pulsing", typeof(bool), typeof(MetroBtn),
                new System.Windows.PropertyMetadata(false));

        public bool Pulsing {
            get => (bool)GetValue(PulsingProperty);
            set => SetValue(PulsingProperty, value);
        }

        public static readonly System.Windows.DependencyProperty IsMirrorProperty =
            System.Windows.DependencyProperty.Register("IsMirror", typeof(bool), typeof(MetroBtn),
                new System.Windows.PropertyMetadata(false));

        public bool IsMirror {
            get => (bool)GetValue(IsMirrorProperty);
            set => SetValue(IsMirrorProperty, value);
        }

        public static readonly System.Windows.DependencyProperty ContextContentProperty =
            System.Windows.DependencyProperty.Register("ContextContent", typeof(object), typeof(MetroBtn),
                new System.Windows.PropertyMetadata(null));
    }
}
