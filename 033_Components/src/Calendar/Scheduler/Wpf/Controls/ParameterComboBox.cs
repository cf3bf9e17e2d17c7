/*
 * A dropdown Selector whose items are Parameter objects that hold their own IsSelected and
 * IsAvailable flags. It listens to the source collection and to each item's PropertyChanged. From
 * them it recomputes the title, the tri-state select-all checkbox, HasValidParameters and
 * IsEnabled, and it enforces single selection. IsLocked pauses these reactions during bulk
 * changes, and setting it back to false rebuilds everything once. OnApplyTemplate must run before
 * the popup, list, resize thumb and checkbox take part. The popup is sized on first open, can then
 * be resized with the thumb, and is clamped to its content root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Framework.Extensions;
using Components.Framework.Wpf.Extensions;

namespace Components.Calendar.Scheduler.Wpf.Controls
{
    /// <summary>
    /// Derived <see cref="ParameterSelector"/> style <see cref="Selector"/>.
    /// </summary>
    [TemplatePart(Name = PartPopup, Type = typeof(Popup))]
    public sealed class ParameterComboBox : Selector
    {
        #region [ Fields ]

        // ReSharper disable ArrangeThisQualifier
        public static readonly DependencyProperty IsSingleSelectProperty =
            DependencyProperty.Register("IsSingleSelect", typeof(bool), typeof(ParameterComboBox), new PropertyMetadata(false));

        /// <summary>
        /// Opening sizes a popup that has never been sized; closing pulls keyboard focus back to
        /// the control.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ParameterComboBox), new PropertyMetadata(false, IsDropDownOpenPropertyChangedCallback));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(ParameterComboBox), new PropertyMetadata(null));

        /// <summary>
        /// Values below 2 switch on IsSingleSelect, and a positive value appears in the
        /// multi-selection title as the maximum. The callback only fires on a change, so the
        /// default of 0 leaves IsSingleSelect at its own default.
        /// </summary>
        public static readonly DependencyProperty MaxSelectionProperty =
            DependencyProperty.Register("MaxSelection", typeof(int), typeof(ParameterComboBox), new PropertyMetadata(0, MaxSelectionPropertyChangedCallback));

        /// <summary>
        /// Written by RebuildTitle: true when at least one item is available.
        /// </summary>
        public static readonly DependencyProperty HasValidParametersProperty =
            DependencyProperty.Register("HasValidParameters", typeof(bool), typeof(ParameterComboBox), new PropertyMetadata(false));

        /// <summary>
        /// Binds two-way by default. While true, title rebuilding, availability, regrouping and the
        /// per-item change handler all return early. Changing it to false triggers a full
        /// RebuildDisplay.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ParameterComboBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsLockedPropertyChangedCallback));

        // ReSharper restore ArrangeThisQualifier

        private const string PartPopup = "PART_Popup";

        /// <summary>
        /// Template popup; its Opened event drives sizing and initial focus.
        /// </summary>
        private Popup popup;

        /// <summary>
        /// Its drag deltas resize the popup.
        /// </summary>
        private Thumb resizeThumb;

        /// <summary>
        /// Template list of items. Its ItemContainerGenerator supplies the containers for keyboard
        /// toggling and focus, and its ListCollectionView is refreshed for regrouping.
        /// </summary>
        private ListBox listBox;

        /// <summary>
        /// The exact items that currently carry the PropertyChanged handler. Detaching uses this
        /// list, not the current source, so items that have been replaced or removed are still
        /// unhooked.
        /// </summary>
        private IList<Parameter> cachedParameters;

        /// <summary>
        /// Shows checked, unchecked or indeterminate to match the available items' selection, and
        /// its clicks apply that state to every item.
        /// </summary>
        private CheckBox selectAllCheckBox;

        /// <summary>
        /// Root element of the popup content; UpdatePopupSize keeps the popup no larger than it.
        /// </summary>
        private FrameworkElement popupRoot;

        #endregion

        #region [ CTor ]

        static ParameterComboBox()
        {
            // Points the default style key at this type so the theme style for ParameterComboBox
            // is applied instead of the base Selector style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParameterComboBox), new FrameworkPropertyMetadata(typeof(ParameterComboBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterComboBox"/> class.
        /// </summary>
        public ParameterComboBox()
        {
            // ItemsSource is still null here, so the control starts disabled until a source with
            // items arrives.
            SetAvailability();
        }

        #endregion

        #region [ Properties ]

        // ReSharper disable ArrangeThisQualifier

        /// <summary>
        /// Gets or sets a value indicating whether a user can select only one item.
        /// </summary>
        public bool IsSingleSelect
        {
            get
            {
                return (bool)GetValue(IsSingleSelectProperty);
            }

            set
            {
                SetValue(IsSingleSelectProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the title for the dropdown.
        /// </summary>
        public object Title
        {
            get
            {
                return GetValue(TitleProperty);
            }

            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if the dropdown is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)GetValue(IsDropDownOpenProperty);
            }

            set
            {
                SetValue(IsDropDownOpenProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the max number of selected items.
        /// </summary>
        public int MaxSelection
        {
            get
            {
                return (int)GetValue(MaxSelectionProperty);
            }

            set
            {
                SetValue(MaxSelectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether there are valid parameters.
        /// </summary>
        public bool HasValidParameters
        {
            get
            {
                return (bool)GetValue(HasValidParametersProperty);
            }

            set
            {
                SetValue(HasValidParametersProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the selector is updating.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return (bool)GetValue(IsLockedProperty);
            }

            set
            {
                SetValue(IsLockedProperty, value);
            }
        }

        // ReSharper restore ArrangeThisQualifier

        #endregion

        #region [ Methods ]

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Handlers are removed from the previous template's parts before new parts are looked
            // up. This stops a re-applied template from leaving handlers on discarded elements or
            // subscribing twice.
            if (popup != null)
            {
                popup.Opened -= PopupOpened;
            }

            if (resizeThumb != null)
            {
                resizeThumb.DragDelta -= ThumbDragDelta;
            }

            if (selectAllCheckBox != null)
            {
                selectAllCheckBox.Click -= SelectAllCheckBoxClicked;
            }

            base.OnApplyTemplate();

            // Every part may be missing from a custom template, so each lookup result is checked
            // before use.
            selectAllCheckBox = Template.FindName("SelectAllCheckbox", this) as CheckBox;
            if (selectAllCheckBox != null)
            {
                selectAllCheckBox.Click += SelectAllCheckBoxClicked;
            }

            popup = GetTemplateChild(PartPopup) as Popup;
            if (popup != null)
            {
                popup.Opened += PopupOpened;
            }

            resizeThumb = Template.FindName("ResizeThumb", this) as Thumb;
            if (resizeThumb != null)
            {
                resizeThumb.DragDelta += ThumbDragDelta;
            }

            listBox = Template.FindName("Items", this) as ListBox;
        }

        /// <summary>
        /// Handle keyboard input.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            KeyDownHandler(e);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever the effective value of <see cref="P:System.Windows.Controls.Primitives.Selector.ItemsSource" /> property changes.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The title and enabled state are recomputed at once, because the new source may
            // already hold selected or available items.
            base.OnItemsSourceChanged(oldValue, newValue);

            RebuildTitle();

            SetAvailability();

            // Moves the collection-changed subscription from the old source to the new one, so
            // only the current source raises ParametersCollectionChanged.
            if (oldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldValue).CollectionChanged -= ParametersCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newValue).CollectionChanged += ParametersCollectionChanged;
            }

            // Detach must run first, because it unhooks the snapshot of the old items before
            // AttachNotificationHandlers replaces that snapshot with the new source's items.
            DetatchNotificationHandlers();
            AttachNotificationHandlers();
        }

        /// <summary>
        /// Spepcifies if the dropdown is open.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void IsDropDownOpenPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var parameterComboBox = dependencyObject as ParameterComboBox;

            if (parameterComboBox == null)
            {
                return;
            }

            var isDropDownOpen = (bool)dependencyPropertyChangedEventArgs.NewValue;

            if (isDropDownOpen)
            {
                // A NaN Width means the popup has never been sized. The first open gives it the
                // control's current width and a height of 250. Later opens keep whatever size the
                // thumb drag left.
                if (double.IsNaN(parameterComboBox.popup.Width))
                {
                    parameterComboBox.popup.Width = parameterComboBox.ActualWidth;
                    parameterComboBox.popup.Height = 250;
                }
            }
            else
            {
                // On close, focus that was inside the control (for example in the list) is moved
                // back to the combo box itself.
                if (parameterComboBox.IsKeyboardFocusWithin)
                {
                    parameterComboBox.Focus();
                }
            }
        }

        /// <summary>
        /// Handles changes to the <see cref="MaxSelectionProperty"/>
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void MaxSelectionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {

            var parameterComboBox = dependencyObject as ParameterComboBox;

            if (parameterComboBox == null)
            {
                return;
            }

            var newSelectionCount = (int)dependencyPropertyChangedEventArgs.NewValue; ;
            // For example, MaxSelection 1 gives single selection and 3 gives multi-selection. The
            // title is rebuilt because the count format depends on MaxSelection.
            parameterComboBox.IsSingleSelect = newSelectionCount < 2;

            parameterComboBox.RebuildTitle();
        }

        /// <summary>
        /// Handles changes to the <see cref="IsLockedProperty"/>.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void IsLockedPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var parameterComboBox = dependencyObject as ParameterComboBox;

            if (parameterComboBox == null)
            {
                return;
            }

            var isLocked = (bool)dependencyPropertyChangedEventArgs.NewValue;

            // Only unlocking triggers work, catching up on every change the locked handlers
            // skipped.
            if (!isLocked)
            {
                parameterComboBox.RebuildDisplay();
            }
        }

        /// <summary>
        /// Rebuilds the states of the items.
        /// </summary>
        private void RebuildDisplay()
        {
            // Enabled state first, then title and checkbox, then regrouping of the list view.
            SetAvailability();

            RebuildTitle();

            RegroupItems();
        }

        /// <summary>
        /// Handles checkbox state change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Locking stops each item's IsSelected change from rebuilding the title
                // separately. The finally block unlocks on every exit path, including the early
                // returns, and its callback rebuilds the display once.
                IsLocked = true;

                // Dispatcher processing is suspended while the items are changed in bulk.
                using (Dispatcher.DisableProcessing())
                {
                    // If the click only had to clear selections on unavailable items, that cleanup
                    // is its whole effect, and the checkbox state is not applied.
                    if (RemovedAnyInvalidSelections())
                    {
                        return;
                    }

                    // A click that leaves the checkbox indeterminate changes nothing.
                    if (!selectAllCheckBox.IsChecked.HasValue)
                    {
                        return;
                    }

                    var currentState = selectAllCheckBox.IsChecked.GetValueOrDefault();

                    // Available items take the checkbox state; unavailable items are always
                    // deselected, so select-all never picks them.
                    foreach (var parameter in ItemsSource.OfTypeOrEmptyWhenNull<Parameter>())
                    {
                        if (parameter.IsAvailable)
                        {
                            parameter.IsSelected = currentState;
                        }
                        else
                        {
                            parameter.IsSelected = false;
                        }
                    }
                }
            }
            finally
            {
                IsLocked = false;
            }
        }

        /// <summary>
        /// Removed any unavailable but selected items.
        /// </summary>
        /// <returns></returns>
        private bool RemovedAnyInvalidSelections()
        {
            // Clears IsSelected on every selected but unavailable item and reports whether any
            // were cleared.
            var removedAnyInvalidItems = false;

            foreach (var parameter in ItemsSource.OfTypeOrEmptyWhenNull<Parameter>())
            {
                if (parameter.IsSelected && !parameter.IsAvailable)
                {
                    parameter.IsSelected = false;
                    removedAnyInvalidItems = true;
                }
            }

            return removedAnyInvalidItems;
        }

        /// <summary>
        /// Detatches event handlers to last known collection.
        /// </summary>
        private void DetatchNotificationHandlers()
        {
            if (cachedParameters == null)
            {
                return;
            }

            foreach (var parameter in cachedParameters)
            {
                parameter.PropertyChanged -= ParameterPropertyChanged;
            }
        }

        /// <summary>
        /// Attaches handlers for <see cref="INotifyPropertyChanged.PropertyChanged"/>.
        /// </summary>
        private void AttachNotificationHandlers()
        {
            // This snapshot is the set that gets detached later; it is retaken whenever the
            // source is replaced or its contents change.
            cachedParameters = ItemsSource.OfTypeOrEmptyWhenNull<Parameter>().ToList();
            foreach (var parameter in cachedParameters)
            {
                parameter.PropertyChanged += ParameterPropertyChanged;
            }
        }

        /// <summary>
        /// Handles updates to the parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made while locked are left to the rebuild that runs on unlock.
            if (IsLocked)
            {
                return;
            }

            // Both checks below can match the same change; after them the title is rebuilt for any
            // property change.
            var parameter = sender as Parameter;

            if (parameter == null)
            {
                return;
            }

            // A change in availability can move the item into a different group, so the view is
            // refreshed.
            if (e.PropertyName == parameter.PropertyName(p => p.IsAvailable))
            {
                RegroupItems();
            }

            if (e.PropertyName == parameter.PropertyName(p => p.IsSelected))
            {
                // Clearing the other items re-enters this handler, but with IsSelected false, so
                // the single-select branch does not run again. The dropdown then closes after the
                // pick.
                if (IsSingleSelect && parameter.IsSelected)
                {
                    // Deselect all other selected items.
                    var itemsNoLongerSelected = ItemsSource
                        .OfTypeOrEmptyWhenNull<Parameter>()
                        .Where(x => x != parameter)
                        .Where(x => x.IsSelected)
                        .ToList();

                    if (itemsNoLongerSelected.Count > 0)
                    {
                        itemsNoLongerSelected.ForEach(x =>
                            {
                                x.IsSelected = false;
                            });
                    }

                    if (IsDropDownOpen)
                    {
                        IsDropDownOpen = false;
                    }
                }

                // When an unavailable item is deselected while the list is open, focus moves to
                // the first selected or enabled item.
                if (!parameter.IsAvailable && IsDropDownOpen && !parameter.IsSelected)
                {
                    FocusFirstItem();
                }
            }

            RebuildTitle();
        }

        /// <summary>
        /// Forces groups to regroup.
        /// </summary>
        private void RegroupItems()
        {
            if (IsLocked || IsDropDownOpen)
            {
                // do not regroup while locked or open as causes re-layout and pop on selections
                return;
            }

            // Refresh re-applies the view's grouping, sorting and filtering. The list's source is
            // used only when it is a ListCollectionView.
            var listCollectionView = listBox != null ? listBox.ItemsSource as ListCollectionView : null;

            if (listCollectionView != null)
            {
                listCollectionView.Refresh();
            }
        }

        /// <summary>
        /// Handles <see cref="INotifyCollectionChanged.CollectionChanged"/> for the item source collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Retaking the snapshot hooks added items and unhooks removed ones, because the detach
            // walks the old snapshot.
            DetatchNotificationHandlers();
            AttachNotificationHandlers();
            RebuildTitle();
            SetAvailability();
        }

        /// <summary>
        /// Rebuilds the title display.
        /// </summary>
        private void RebuildTitle()
        {
            if (IsLocked)
            {
                return;
            }

            // Counts over all items: selectableCount is every item, selectedCount is the selected
            // ones, matchingSelectableCount is the selected and available ones, and validCount is
            // the available ones.
            var selectedCount = 0;

            var selectableCount = 0;

            var matchingSelectableCount = 0;

            var validCount = 0;

            Parameter singleSelectedParameter = null;

            foreach (var parameter in ItemsSource.OfTypeOrEmptyWhenNull<Parameter>())
            {
                selectableCount++;

                if (parameter.IsSelected)
                {
                    // When selectedCount ends at 1, this holds that single selected item. Its name
                    // is shown even if the item is unavailable.
                    singleSelectedParameter = parameter;

                    selectedCount++;

                    if (parameter.IsAvailable)
                    {
                        matchingSelectableCount++;
                    }
                }

                if (parameter.IsAvailable)
                {
                    validCount++;
                }
            }

            HasValidParameters = validCount > 0;

            if (selectedCount == 1)
            {
                Title = singleSelectedParameter.Name;
            }
            else if (selectedCount > 1)
            {
                // Example: 2 selected with MaxSelection 4 formats the first resource with 2 and 4;
                // with MaxSelection 0 only the count 2 is formatted.
                if (MaxSelection > 0)
                {
                    Title = string.Format(CalendarRes.NFromKSelectedItems, selectedCount, MaxSelection);
                }
                else
                {
                    Title = string.Format(CalendarRes.SelectedItems, selectedCount);
                }
            }
            else
            {
                // Items that exist but are all unavailable get the no-parameters text; an empty
                // source gets an empty title.
                if (!HasValidParameters && selectableCount > 0)
                {
                    Title = CalendarRes.NoParametersAvailable;
                }
                else
                {
                    Title = string.Empty;
                }
            }

            if (selectAllCheckBox != null)
            {
                // Example: 3 available items, 2 of them selected, gives indeterminate. With no
                // available items both counts are 0, and the first test makes the checkbox
                // checked.
                if (validCount == matchingSelectableCount)
                {
                    selectAllCheckBox.IsChecked = true;
                }
                else if (matchingSelectableCount == 0)
                {
                    selectAllCheckBox.IsChecked = false;
                }
                else
                {
                    selectAllCheckBox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Sets the Availability property based on collection.
        /// </summary>
        private void SetAvailability()
        {
            // Skipped while locked or open, so the control is not disabled in the middle of an
            // interaction; the next unlock re-runs it.
            if (IsLocked || IsDropDownOpen)
            {
                return;
            }

            if (ItemsSource == null)
            {
                IsEnabled = false;
                return;
            }

            // A source that does not implement IEnumerable<Parameter> disables the control, even
            // if it holds items.
            var sourceEnumerable = ItemsSource as IEnumerable<Parameter>;

            if (sourceEnumerable == null)
            {
                IsEnabled = false;
                return;
            }

            // Enabled when the source has at least one item, available or not.
            IsEnabled = sourceEnumerable
                .Any();
        }

        /// <summary>
        /// Handles keyboard input.
        /// </summary>
        /// <param name="e"></param>
        private void KeyDownHandler(KeyEventArgs e)
        {
            // Down, Up and Return only open a closed dropdown, and the key is consumed.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Up)
            {
                if (!IsDropDownOpen)
                {
                    e.Handled = true;
                    IsDropDownOpen = true;
                    return;
                }
            }

            // While closed, every other key passes through unhandled.
            if (!IsDropDownOpen)
            {
                return;
            }

            if (e.Key == Key.Space)
            {
                // Space toggles the highlighted item only when focus is in the list; otherwise the
                // key is not handled here.
                if (listBox.IsKeyboardFocusWithin)
                {
                    SelectSelectedItem();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                IsDropDownOpen = false;
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Return)
            {
                // In single-select mode, Return toggles the highlighted item, which through
                // ParameterPropertyChanged clears the others, and then closes. In multi-select
                // mode it only closes.
                if (IsSingleSelect)
                {
                    SelectSelectedItem();
                }

                IsDropDownOpen = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects or deselects the keyboard selected item.
        /// </summary>
        private void SelectSelectedItem()
        {
            // ListBoxItem.IsSelected is the list's keyboard highlight, separate from
            // Parameter.IsSelected; the parameter behind each highlighted container is toggled.
            foreach (var listBoxItem in GetListBoxItems())
            {
                if (listBoxItem.IsSelected)
                {
                    var parameter = listBoxItem.DataContext as Parameter;

                    if (parameter != null)
                    {
                        parameter.IsSelected = !parameter.IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Gets child <see cref="ListBoxItem" /> collection.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ListBoxItem> GetListBoxItems()
        {
            if (listBox == null)
            {
                yield break;
            }

            foreach (var item in listBox.Items)
            {
                // ContainerFromItem returns null for items that have no generated container, and
                // those items are skipped.
                var listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;

                if (listBoxItem != null)
                {
                    yield return listBoxItem;
                }
            }
        }

        /// <summary>
        /// Handler for <see cref="Popup.Opened"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopupOpened(object sender, EventArgs e)
        {
            // The root is captured on each open so later clamping measures the current content.
            popupRoot = popup.Child.GetRoot() as FrameworkElement;

            UpdatePopupSize();

            RebuildTitle();

            if (listBox != null)
            {
                // Capturing the mouse and focusing the list put input in the popup at once, and
                // highlighting the first item lets arrow keys and Space work right away.
                listBox.CaptureMouse();
                listBox.Focus();
                FocusFirstItem();
            }
        }

        /// <summary>
        /// Handles resizing the dropdown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (IsDropDownOpen)
            {
                // Example: width 200 dragged by -30 becomes 170. A drag that would give a negative
                // width or height is ignored.
                var newHeight = popup.Height + e.VerticalChange;
                var newWidth = popup.Width + e.HorizontalChange;

                if (newWidth >= 0 && newHeight >= 0)
                {
                    popup.Width = newWidth;
                    popup.Height = newHeight;
                    // The layout pass updates popupRoot's actual size before UpdatePopupSize
                    // clamps against it.
                    popup.UpdateLayout();
                    UpdatePopupSize();
                }
            }
        }

        /// <summary>
        /// Update popup height and width.
        /// </summary>
        private void UpdatePopupSize()
        {
            if (popupRoot != null && popup != null)
            {
                // Only shrinks: a popup larger than its content root is cut to the root's actual
                // size, and a smaller one is left as it is.
                if (popup.Height > popupRoot.ActualHeight)
                {
                    popup.Height = popupRoot.ActualHeight;
                }

                if (popup.Width > popupRoot.ActualWidth)
                {
                    popup.Width = popupRoot.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Focus the first available <see cref="ListBoxItem"/>.
        /// <para>
        /// If none selected, focus first item.
        /// </para>
        /// </summary>
        private void FocusFirstItem()
        {
            // Prefers the first enabled container whose parameter is selected, so reopening lands
            // on the current choice.
            var firstSelectedItem = GetListBoxItems().Where(x => x.IsEnabled).FirstOrDefault(x => x.DataContext is Parameter && ((Parameter)x.DataContext).IsSelected);

            if (firstSelectedItem != null)
            {
                firstSelectedItem.IsSelected = true;
                firstSelectedItem.Focus();
                return;
            }

            // With no selected item, the first enabled container is highlighted instead.
            var firstListBoxItem = GetListBoxItems().FirstOrDefault(x => x.IsEnabled);

            if (firstListBoxItem != null)
            {
                firstListBoxItem.IsSelected = true;
                firstListBoxItem.Focus();
                return;
            }

            // With no enabled containers, the highlight is cleared and the list itself takes
            // focus.
            listBox.SelectedItem = null;
            listBox.Focus();
        }

        #endregion
    }
}
