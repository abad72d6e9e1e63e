/*
 * Tab control that selects the first tab once items arrive while nothing is selected, and blocks
 * Backspace. It reports every selection change through one static event shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharedStyles
{
    public class TabControl2N : System.Windows.Controls.TabControl
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            
            // Waits until containers are generated, and acts only when nothing is selected, so an
            // existing selection is never overridden.
            if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated && SelectedIndex == -1)
                SelectedIndex = 0;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            OnSelectedItemChangedStatic(this, e.AddedItems);
        }
        
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base handling runs first; marking Back as handled afterwards stops it from
            // travelling further.
            base.OnKeyDown(e);
            // disable BlackSpace key because it can results in navigating to previous page
            if (e.Key == Key.Back)
                e.Handled = true;
        }
        
        /// <summary>
        /// Static, so subscribers hear changes from every TabControl2N and tell them apart by the
        /// sender argument, which comes with the added items.
        /// </summary>
        public static event Action<TabControl2N, IList> SelectedItemChangedStatic;
        
        private static void OnSelectedItemChangedStatic(TabControl2N sender, IList addedItems)
        {
            if (SelectedItemChangedStatic !=null)
                SelectedItemChangedStatic(sender, addedItems);
        }
    }
}
