using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Components.Framework.Wpf.Controls
{
    internal sealed class CalendarGrid : ListBox
    {
        private object mouseDragStartObject;
        private object mouseDragEndObject;
        private bool modifyingSelection;

        public CalendarGrid()
            : base()
        {
            SelectionChanged += new SelectionChangedEventHandler(ListBoxSelectionChanged);
            SelectionMode = SelectionMode.Extended;
        }

        #region SelectedDaysProperty
        public static readonly DependencyProperty SelectedDaysProperty =
            DependencyProperty.Register("SelectedDays", typeof(IList), typeof(CalendarGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(SelectedDaysPropertyChanged)));

        public IList SelectedDays
        {
            get { return (IList)GetValue(SelectedDaysProperty); }
            set { SetValue(SelectedDaysProperty, value); }
        }
        #endregion

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new CalendarGridItem();
        }

        #region Mouse events
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (mouseDragStartObject != null)
            {
                object hitCell = GetDataFromListBox(this, e.GetPosition(this));
                // Reselects only when the hovered cell changes, not on every mouse move.
                if (!object.Equals(mouseDragEndObject, hitCell))
                {
                    mouseDragEndObject = hitCell;
                    SetMouseSelection();
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                object hitCell = GetDataFromListBox(this, e.GetPosition(this));

                // A click that lands on no cell clears the selection and starts no drag.
                if (hitCell == null)
                {
                    SelectedItems.Clear();
                    return;
                }

                mouseDragStartObject = hitCell;
                // The official WPF ListBox control has a defect where the shift key
                // isn't respected. We fix that here.
                if (Keyboard.IsKeyDown(Key.LeftShift) && SelectedItems.Count > 0)
                {
                    // Since you got here this means the control thinks
                    // there is no multi-selection in place. We must find it
                    // ourselves. We'll take the first selected thing in the
                    // selected items list as the head of a range selection, and
                    // the newly selected thing as the tail end. Everything
                    // between the search for the solid selection will be highlighted.
                    mouseDragStartObject = GetSelectionHead(SelectedItems, this.ItemsSource);
                    // With Shift held, the earliest selected item in source order becomes the
                    // anchor, and the clicked cell becomes the other end.
                    mouseDragEndObject = hitCell;
                }
                SetMouseSelection();
            }
        }

        /// <summary>
        /// Leaving the control ends the drag, so moving back in with the button still down does not
        /// extend the selection.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            if (mouseDragStartObject != null)
            {
                ResetMouseDragSelection();
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (mouseDragStartObject != null)
            {
                ResetMouseDragSelection();
            }
        }

        private static object GetDataFromListBox(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                // Walks up the visual tree from the hit element until an ancestor is an item
                // container. ItemFromContainer returns UnsetValue for anything that is not a
                // container.
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        // If the walk goes past the visual root without passing through the
                        // ListBox, GetParent returns null.
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    // We've reached the root without finding the listboxitem
                    if (object.Equals(element, source))
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }
            return null;
        }
        #endregion

        #region SelectedDaysPropertyChanged
        private static void SelectedDaysPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            CalendarGrid o = dependencyObject as CalendarGrid;
            if (o != null)
            {
                o.SetSelection(e.NewValue as ICollection);
            }
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Only the two drag ends are put into SelectedItems. SetSelectedDays then fills in the
        /// cells between them through MakeSolidSelection. The flag keeps the intermediate Clear and
        /// Add from triggering that work early.
        /// </summary>
        private void SetMouseSelection()
        {
            modifyingSelection = true;
            SelectedItems.Clear();
            SelectedItems.Add(mouseDragStartObject);
            // This is a reference comparison. When the pointer is over no cell, the end is null
            // and only the start cell stays selected.
            if (mouseDragEndObject != null  && mouseDragEndObject != mouseDragStartObject)
            {
                SelectedItems.Add(mouseDragEndObject);
            }
            modifyingSelection = false;
            SetSelectedDays();
        }

        private void ResetMouseDragSelection()
        {
            mouseDragStartObject = null;
            mouseDragEndObject = null;
        }

        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (modifyingSelection) { return; }
            // Marked as handled so the raw, possibly gapped, ListBox selection event does not
            // bubble further. SelectedDays carries the result instead.
            e.Handled = true;
            SetSelectedDays();
        }

        private void SetSelectedDays()
        {
            if (SelectedItems.Count > 1 && !SelectionIsSolid(SelectedItems, ItemsSource))
            {
                MakeSolidSelection(SelectedItems, ItemsSource);
            }
            // A new ArrayList is assigned each time so the two-way binding sees a changed value.
            // The SelectedDaysPropertyChanged callback then reaches SetSelection, which only
            // changes SelectedItems when the contents differ.
            SelectedDays = new System.Collections.ArrayList(SelectedItems);
        }

        private bool SelectionIsSolid(IList selectedItems, IEnumerable source)
        {
            // This is a kludge that compensates for the WPF ListBox not allowing
            // other ListBoxItems to be selected in between the two ends of a
            // non-contiguous mouse drag selection. Any time you select more than
            // one element in this control, it tests to see if the selection is
            // "solid", meaning it's just a block of elements with no breaks. If it
            // isn't, it modifies the selection to cover the entire highlighted
            // "block."
            bool headFound = false;
            int i = 0;
            foreach (object currentItem in source)
            {
                // Items are compared by reference, so value-equal but distinct objects (for
                // example boxed DateTime values) never match. Matching starts at selectedItems[0],
                // so this only returns true when SelectedItems holds the range in source order
                // with no gaps.
                if (currentItem == selectedItems[0])
                {
                    headFound = true;
                }
                if (headFound)
                {
                    // Any break or reordering after the head makes the selection non-solid,
                    // including a drag that runs backwards, where the end cell sits first in
                    // SelectedItems.
                    if (currentItem != selectedItems[i])
                    {
                        return false;
                    }
                    i += 1;
                    if (selectedItems.Count == i)
                    {
                        return true;
                    }
                }
            }
            // Also reached when the head is never found in source, or when source runs out before
            // every selected item was matched.
            return false;
        }

        private object GetSelectionHead(IList selectedItems, IEnumerable source)
        {
            foreach (object o in source)
            {
                if (selectedItems.Contains(o))
                {
                    return o;
                }
            }
            return null;
        }

        private object GetSelectionTail(IList selectedItems, IEnumerable source)
        {
            object tail = null;
            foreach (object o in source)
            {
                if (selectedItems.Contains(o))
                {
                    tail = o;
                }
            }
            return tail;
        }

        /// <summary>
        /// Replaces the selection with every source item from the first selected item to the last,
        /// in source order. If head or tail is null, or is never matched,
        /// SelectedItems is left unchanged.
        /// </summary>
        private void MakeSolidSelection(IList selectedItems, IEnumerable source)
        {
            object head = GetSelectionHead(selectedItems, source);
            object tail = GetSelectionTail(selectedItems, source);
            List<object> selection = new List<object>();
            bool headFound = false;
            foreach (object o in source)
            {
                if (!headFound && object.Equals(o, head))
                {
                    headFound = true;
                }
                if (headFound)
                {
                    selection.Add(o);
                    if (object.Equals(o, tail))
                    {
                        // Set while the selection is rebuilt, so the SelectionChanged events
                        // raised by Clear and Add don't re-enter SetSelectedDays.
                        modifyingSelection = true;
                        SelectedItems.Clear();
                        for (int i = 0; i < selection.Count; i++)
                        {
                            SelectedItems.Add(selection[i]);
                        }
                        modifyingSelection = false;
                        return;
                    }
                }
            }
        }

        private void SetSelection(ICollection newValue)
        {
            // Stops a SelectedDays change that this control caused from being pushed back into
            // SelectedItems.
            if (modifyingSelection) { return; }
            if (newValue == null)
            {
                // A null list clears the selection. The ListBoxSelectionChanged handler then runs
                // and assigns a fresh, empty SelectedDays.
                if (SelectedItems.Count > 0) { SelectedItems.Clear(); }
                return;
            }
            try
            {
                modifyingSelection = true;
                // Skipping identical contents avoids a Clear and re-Add cycle that would raise
                // extra SelectionChanged events. Order is ignored, and duplicates are only caught
                // through the count check.
                if (NewSelectionDiffers(newValue))
                {
                    SelectedItems.Clear();
                    foreach (object dateTime in newValue)
                    {
                        SelectedItems.Add(dateTime);
                    }
                }
            }
            finally
            {
                modifyingSelection = false;
            }
        }

        private bool NewSelectionDiffers(ICollection newSelection)
        {
            if (newSelection.Count != SelectedItems.Count)
            {
                return true;
            }
            foreach (object o in newSelection)
            {
                if (!SelectedItems.Contains(o))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region CalendarGridItem
        /// <summary>
        /// Explicitly defining a CalendarGridItem lets us kill some default styles and
        /// define our own simple behavior.
        /// </summary>
        private sealed class CalendarGridItem : ListBoxItem
        {
            public CalendarGridItem()
                : base()
            {
                Padding = new Thickness(0);
            }

            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                // Base handling is replaced. The item only takes focus, and selection is driven
                // entirely by CalendarGrid's preview mouse handlers.
                Focus();
            }

            /// <summary>
            /// This stays empty so the base ListBoxItem mouse-up handling does not run.
            /// </summary>
            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
            }
        }
        #endregion
    }
}
