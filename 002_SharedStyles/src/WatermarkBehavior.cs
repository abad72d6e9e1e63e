/*
 * Shows placeholder text over empty input controls and grids through attached properties. Setting
 * IsWatermarkEnabled to true creates one WatermarkBehavior per element and stores it in the
 * WatermarkBehavior attached property. Attach hooks Loaded and, for RadGridView, filter changes;
 * Init then builds two adorners and watches focus, text, selection, visibility and item
 * properties. Each change funnels into UpdateAdorner, which decides per control type whether a
 * watermark shows. TryAddAdorner keeps at most one WatermarkAdorner on the element, and setting
 * the flag back to false runs Detach, which undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace SharedStyles
{
    public sealed class WatermarkBehavior
    {
        /// <summary>
        /// adorner shows WatermarkString; emptyAdorner shows EmptyGridWatermarkString and is used
        /// only for a RadGridView. Both are rebuilt by Init on each load.
        /// </summary>
        WatermarkAdorner adorner;
        WatermarkAdorner emptyAdorner;
        /// <summary>
        /// Kept so Detach can remove the exact delegate that Attach added.
        /// </summary>
        PropertyChangedEventHandler filterHandler;
        /// <summary>
        /// Non-null only after Init has subscribed. Init uses it as a run-once guard, and Detach
        /// takes it as the sign that watchedProperties is filled.
        /// </summary>
        EventHandler valueChangedHandler;
        /// <summary>
        /// Descriptors subscribed in Init, kept for Detach; entries are null where FromProperty
        /// returned none.
        /// </summary>
        DependencyPropertyDescriptor[] watchedProperties;

        /// <summary>
        /// Text for the grid-empty adorner; its callback pushes a changed value into an adorner
        /// that already exists.
        /// </summary>
        public static readonly DependencyProperty EmptyGridWatermarkStringProperty =
       DependencyProperty.RegisterAttached("EmptyGridWatermarkString", typeof(string), typeof(WatermarkBehavior),
          new PropertyMetadata(null, new PropertyChangedCallback(OnEmptyStringChanged)));

        public static void SetWatermarkString(UIElement element, string value)
        {
            element.SetValue(WatermarkStringProperty, value);
        }

        public static string GetWatermarkString(UIElement element)
        {
            return (string)element.GetValue(WatermarkStringProperty);
        }

        public static void SetIsWatermarkEnabled(UIElement element, bool value)
        {
            element.SetValue(IsWatermarkEnabledProperty, value);
        }

        public static bool GetIsWatermarkEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsWatermarkEnabledProperty);
        }

        public static void SetWatermarkStyle(UIElement element, Style value)
        {
            element.SetValue(WatermarkStyleProperty, value);
        }

        public static Style GetWatermarkStyle(UIElement element)
        {
            return (Style)element.GetValue(WatermarkStyleProperty);
        }

        public static void SetWatermarkBehavior(UIElement element, WatermarkBehavior value)
        {
            element.SetValue(WatermarkBehaviorProperty, value);
        }

        public static WatermarkBehavior GetWatermarkBehavior(UIElement element)
        {
            return (WatermarkBehavior)element.GetValue(WatermarkBehaviorProperty);
        }

        public static void SetEmptyGridWatermarkString(UIElement element, string value)
        {
            element.SetValue(EmptyGridWatermarkStringProperty, value);
        }

        public static string GetEmptyGridWatermarkString(UIElement element)
        {
            return (string)element.GetValue(EmptyGridWatermarkStringProperty);
        }

        /// <summary>
        /// Before Init has run, emptyAdorner is null and nothing happens here; Init reads the
        /// current value when it builds the adorner.
        /// </summary>
        private static void OnEmptyStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WatermarkBehavior behavior = GetWatermarkBehavior(d as FrameworkElement);
            if (behavior != null && behavior.emptyAdorner != null)
                behavior.emptyAdorner.WatermarkString = (string)e.NewValue;
        }

        /// <summary>
        /// Holds the per-element behavior instance, so a later change of IsWatermarkEnabled can
        /// find it and detach it.
        /// </summary>
        public static readonly DependencyProperty WatermarkBehaviorProperty =
            DependencyProperty.RegisterAttached("WatermarkBehavior", typeof(WatermarkBehavior), typeof(WatermarkBehavior));

        /// <summary>
        /// Defaults to an empty string, so an element without a WatermarkString gets an adorner
        /// with empty text.
        /// </summary>
        public static readonly DependencyProperty WatermarkStringProperty =
            DependencyProperty.RegisterAttached("WatermarkString", typeof(string), typeof(WatermarkBehavior), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to false; the change callback is what creates and removes behaviors.
        /// </summary>
        public static readonly DependencyProperty IsWatermarkEnabledProperty =
            DependencyProperty.RegisterAttached("IsWatermarkEnabled", typeof(bool), typeof(WatermarkBehavior), new PropertyMetadata(false, IsWatermarkEnabledChanged));

        public static readonly DependencyProperty WatermarkStyleProperty =
            DependencyProperty.RegisterAttached("WatermarkStyle", typeof(Style), typeof(WatermarkBehavior));

        /// <summary>
        /// Old and new values are handled in order. A true-to-false change detaches and clears the
        /// old behavior, and a false-to-true change builds a fresh one. WPF skips the callback when
        /// the same value is set again, so repeated enabling does not stack behaviors.
        /// </summary>
        private static void IsWatermarkEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null && (bool)e.OldValue)
            {
                FrameworkElement element = d as FrameworkElement;
                GetWatermarkBehavior(element).Detach(element);
                SetWatermarkBehavior(element, null);
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                FrameworkElement element = d as FrameworkElement;
                WatermarkBehavior watermarkBehavior = new WatermarkBehavior();
                watermarkBehavior.Attach(element);
                SetWatermarkBehavior(element, watermarkBehavior);
            }
        }

        /// <summary>
        /// Undoes Attach and Init: Loaded, the grid filter handler, then every watched property,
        /// and finally removes any watermark adorner still on the element.
        /// </summary>
        private void Detach(FrameworkElement element)
        {
            element.Loaded -= Element_Loaded;
            if (element is RadGridView && filterHandler != null)
            {
                (element as RadGridView).FilterDescriptors.PropertyChanged -= filterHandler;
                filterHandler = null;
            }
            if (valueChangedHandler != null)
            {
                // The ?. skips descriptors that FromProperty returned as null.
                foreach (DependencyPropertyDescriptor watched in watchedProperties)
                    watched?.RemoveValueChanged(element, valueChangedHandler);
                valueChangedHandler = null;
            }
            this.TryRemoveAdorner(element);
        }

        /// <summary>
        /// Subscribing to Loaded makes Init run again each time the element is loaded.
        /// </summary>
        private void Attach(FrameworkElement element)
        {
            element.Loaded += Element_Loaded;
            if (element is RadGridView)
            {
                // The lambda captures the grid, so FilterDescriptors_PropertyChanged receives the
                // element as its sender rather than the event's own sender.
                filterHandler = (s, e) => FilterDescriptors_PropertyChanged(element, e);
                (element as RadGridView).FilterDescriptors.PropertyChanged += filterHandler;
            }
            // Enabled after the element has loaded: its Loaded has passed, so Init runs now.
            if (element.IsLoaded)
                this.Init(element);
        }

        private void FilterDescriptors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // The sender here is the element passed in by filterHandler.
            this.UpdateAdorner(fe);
        }

        private void Element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            this.Init(fe);
        }

        /// <summary>
        /// Runs on every Loaded. The watermark text and style are read here, at load time. The
        /// watched properties are subscribed on the first run only, and Detach removes them.
        /// </summary>
        private void Init(FrameworkElement element)
        {
            this.adorner = new WatermarkAdorner(element,
                                                GetWatermarkString(element),
                                                GetWatermarkStyle(element));
            this.emptyAdorner = new WatermarkAdorner(element,
                                                     GetEmptyGridWatermarkString(element),
                                                     GetWatermarkStyle(element));

            // The update runs before the guard, so each load refreshes the watermark even when the
            // subscriptions already exist.
            this.UpdateAdorner(element);
            if (this.valueChangedHandler != null)
                return;
            // The handler captures element, so a change to any watched property re-evaluates only
            // this element.
            this.valueChangedHandler = (s, e) => this.UpdateAdorner(element);

            // The same handler is added for every property below, so any of them changing re-runs
            // UpdateAdorner.
            DependencyPropertyDescriptor dpdFocus = DependencyPropertyDescriptor.FromProperty(
                UIElement.IsFocusedProperty, typeof(UIElement));
            if (dpdFocus != null)
            {
                dpdFocus.AddValueChanged(element, this.valueChangedHandler);
            }

            DependencyPropertyDescriptor dpdText = DependencyPropertyDescriptor.FromProperty(TextBox.TextProperty,
                                                                                             typeof(TextBox));
            if (dpdText != null)
            {
                dpdText.AddValueChanged(element, this.valueChangedHandler);
            }

            DependencyPropertyDescriptor dpdTextComboBox = DependencyPropertyDescriptor.FromProperty(RadComboBox.TextProperty, typeof(RadComboBox));
            if (dpdTextComboBox != null)
                dpdTextComboBox.AddValueChanged(element, this.valueChangedHandler);

            DependencyPropertyDescriptor dpdKeyBoardFocusCombo = DependencyPropertyDescriptor.FromProperty(RadComboBox.IsKeyboardFocusWithinProperty, typeof(RadComboBox));
            if (dpdKeyBoardFocusCombo != null)
                dpdKeyBoardFocusCombo.AddValueChanged(element, this.valueChangedHandler);

            DependencyPropertyDescriptor dpdSelected = DependencyPropertyDescriptor.FromProperty(RadComboBox.SelectedIndexProperty, typeof(RadComboBox));
            if (dpdSelected != null)
                dpdSelected.AddValueChanged(element, this.valueChangedHandler);

            DependencyPropertyDescriptor dpdVisible =
                            DependencyPropertyDescriptor.FromProperty(UIElement.IsVisibleProperty, typeof(UIElement));
            if (dpdVisible != null)
            {
                dpdVisible.AddValueChanged(element, this.valueChangedHandler);
            }

            DependencyPropertyDescriptor dpdHasItems = DependencyPropertyDescriptor.FromProperty(RadGridView.HasItemsProperty, typeof(RadGridView));
            if (dpdHasItems != null)
                dpdHasItems.AddValueChanged(element, this.valueChangedHandler);

            // Stored after subscribing, so Detach removes the handler from the same descriptors.
            this.watchedProperties = new[] { dpdFocus, dpdText, dpdTextComboBox, dpdKeyBoardFocusCombo, dpdSelected, dpdVisible, dpdHasItems };
        }

        /// <summary>
        /// Does nothing until the element is loaded; Init calls it again once loading has happened.
        /// </summary>
        private void UpdateAdorner(FrameworkElement element)
        {

            if (!element.IsLoaded) return;

            if (element is RadComboBox)
            {
                RadComboBox cbElement = element as RadComboBox;
                // The watermark shows only when the box is visible and unfocused, with empty text,
                // no keyboard focus within and no selected item.
                if (!cbElement.IsFocused && element.IsVisible && String.IsNullOrEmpty(cbElement.Text) && !cbElement.IsKeyboardFocusWithin && cbElement.SelectedIndex == -1)
                    this.TryAddAdorner(element, this.adorner);
                else
                    this.TryRemoveAdorner(element);
            }

            if (element is TextBox)
            {
                TextBox textBox = element as TextBox;
                
                if (!element.IsFocused && element.IsVisible && String.IsNullOrEmpty(textBox.Text))
                    this.TryAddAdorner(element, this.adorner);
                else
                    this.TryRemoveAdorner(element);
            }

            if (element is RadGridView)
            {
                RadGridView radGrid = element as RadGridView;

                // The grid case clears first, then may add. Because TryAddAdorner refuses a second
                // WatermarkAdorner, the order decides which one wins. With a filter set, HasItems
                // false and TotalItemCount 0, the filter watermark is added and the empty-grid one
                // is skipped. With no filters and TotalItemCount 0, only the empty-grid watermark
                // shows.
                this.TryRemoveAdorner(element);

                if (!radGrid.HasItems && radGrid.FilterDescriptors.Count > 0)
                    this.TryAddAdorner(element, this.adorner);

                if (radGrid.Items.TotalItemCount == 0)
                    this.TryAddAdorner(element, this.emptyAdorner);
            }
        }

        /// <summary>
        /// Adds the given adorner only when the element has an adorner layer and carries no
        /// WatermarkAdorner yet; a null layer means nothing is shown.
        /// </summary>
        private void TryAddAdorner(FrameworkElement element, WatermarkAdorner adorner)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(element);
                if (adorners != null)
                {
                    for (int i = adorners.Length - 1; i >= 0; i--)
                    {
                        if (adorners[i] is WatermarkAdorner)
                            return;
                    }
                }
                // Any exception from Add is caught, and the watermark is then simply absent.
                try
                {
                    layer.Add(adorner);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes every WatermarkAdorner on the element, whichever of the two it is, and leaves
        /// other adorners in place. With no layer or no adorners there is nothing to do.
        /// </summary>
        private void TryRemoveAdorner(FrameworkElement element)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(element);

                if (adorners == null)
                    return;

                for (int i = adorners.Length - 1; i >= 0; i--)
                {
                    if (adorners[i] is WatermarkAdorner)
                        layer.Remove(adorners[i]);
                }
            }
        }
    }
}
