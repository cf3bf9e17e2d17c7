/*
 * A multi-select drop-down filter built on Selector. Opening the popup copies the bound
 * SelectedItems list into a per-item checked map held by the nested SelectedItemsContainer. The
 * user then toggles items or a select-all checkbox inside the popup. Confirming writes the checked
 * items, or their SelectedValuePath values, back into SelectedItems and runs ApplyCommand. Each
 * container change recomputes the select-all checkbox and the confirmation button, each change to
 * SelectedItems rebuilds the Title text, and changes to the ItemsSource collection drop selections
 * that no longer match an item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.Calendar;
using Components.Framework.Wpf.Extensions;
using Components.Framework.Wpf.Infrastructure;

namespace Components.Framework.Wpf.Controls
{
	[TemplatePart(Name = PartPopup, Type = typeof(Popup))]
	public sealed class FilterComboBox : Selector
	{
		/// <summary>
		/// Holds a checked flag per item plus a running count of checked entries. Bindings read it
		/// through the indexer, and its change notification names that indexer.
		/// </summary>
		public sealed class SelectedItemsContainer : INotifyPropertyChanged
		{
			/// <summary>
			/// Keys are the items themselves, not their SelectedValuePath values; only keys loaded
			/// by ReplaceWith can be toggled.
			/// </summary>
			private Dictionary<object, bool> map = new Dictionary<object, bool>();

			/// <summary>
			/// Marks a bulk update in progress; UnlockStateNotifications raises its single
			/// notification only when this was set.
			/// </summary>
			private bool stateNotificationsLocked;

			public event PropertyChangedEventHandler PropertyChanged;


			/// <summary>
			/// Kept in step with map incrementally by the indexer setter and recomputed in
			/// ReplaceWith, so it equals the number of true values without a scan.
			/// </summary>
			public int CountChecked { get; private set; }

			public int CountAvailable => map.Count;

			public IEnumerable<object> SelectedItems => from x in map
			where x.Value
			select x.Key;

			/// <summary>
			/// The indexer's CLR name becomes ItemSelectionState, which is the name
			/// NotifyStateChanged reports.
			/// </summary>
			[IndexerName("ItemSelectionState")]
			public bool this[object key]
			{
				get
				{
					// Unknown keys read as unchecked instead of throwing.
					if (map.ContainsKey(key))
					{
						return map[key];
					}

					return false;
				}

				set
				{
					// Writes to keys not in map are silently ignored.
					if (!map.ContainsKey(key))
					{
						return;
					}

					// Only a real change adjusts the count and notifies; setting true on a key
					// that is already true leaves CountChecked as it was.
					if (map[key] != value)
					{
						if (value)
						{
							CountChecked++;
						}
						else
						{
							CountChecked--;
						}

						map[key] = value;
						NotifyStateChanged();
					}
				}
			}

			/// <summary>
			/// Applies one state to every known item. The keys are copied with ToList so the loop
			/// reads a snapshot while the indexer writes into map.
			/// </summary>
			public void SetStateInAll(bool isChecked)
			{
				LockStateNotifications();
				foreach (object key in map.Keys.ToList())
				{
					this[key] = isChecked;
				}

				// Raises one more notification after the per-item ones from the loop.
				UnlockStateNotifications();
			}

			/// <summary>
			/// Replaces the whole map with a copy of source and recounts; for example {a:true,
			/// b:false, c:true} gives CountAvailable 3 and CountChecked 2.
			/// </summary>
			public void ReplaceWith(IDictionary<object, bool> source)
			{
				LockStateNotifications();
				map = new Dictionary<object, bool>(source);
				CountChecked = map.Count((KeyValuePair<object, bool> x) => x.Value);
				UnlockStateNotifications();
			}

			private void LockStateNotifications()
			{
				stateNotificationsLocked = true;
			}

			/// <summary>
			/// Raises a notification only if a lock is pending, then clears the flag; without a
			/// prior lock it does nothing.
			/// </summary>
			private void UnlockStateNotifications()
			{
				if (stateNotificationsLocked)
				{
					NotifyStateChanged();
					stateNotificationsLocked = false;
				}
			}

			private void NotifyStateChanged()
			{
				// The empty brackets tell WPF that every indexed value may have changed, so all
				// item bindings refresh at once.
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemSelectionState[]"));
			}
		}

		public static readonly DependencyProperty SelectedItemsProperty;

		public static readonly DependencyProperty IsDropDownOpenProperty;

		public static readonly DependencyProperty EmptyRepresentsAllProperty;

		public static readonly DependencyProperty TitleProperty;

		public static readonly DependencyProperty ApplyCommandProperty;

		public static readonly DependencyProperty MinPopupWidthProperty;

		public static readonly DependencyProperty ItemsContainerProperty;

		/// <summary>
		/// Matched in OnApplyTemplate through GetTemplateChild; the other parts are found by name
		/// through Template.FindName.
		/// </summary>
		private const string PartPopup = "PART_Popup";

		/// <summary>
		/// Set while SetSelecedItems rewrites SelectedItems, so the collection-changed events from
		/// Clear and Add don't rebuild Title for each item; Title is rebuilt once in its finally
		/// block.
		/// </summary>
		private bool isAddingItemsToSelectedItems;

		private Popup popup;

		private CheckBox selectAllCheckBox;

		private Button confirmationButton;

		private Button cancellationButton;

		private Thumb resizeThumb;

		private ListBox listBox;

		/// <summary>
		/// Visual root of the popup content, captured on each open; UpdatePopupSize uses its actual
		/// size as the upper bound for the popup.
		/// </summary>
		private FrameworkElement popupRoot;

		public IList SelectedItems
		{
			get
			{
				return (IList)GetValue(SelectedItemsProperty);
			}

			set
			{
				SetValue(SelectedItemsProperty, value);
			}
		}

		public ICommand ApplyCommand
		{
			get
			{
				return (ICommand)GetValue(ApplyCommandProperty);
			}

			set
			{
				SetValue(ApplyCommandProperty, value);
			}
		}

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

		public bool EmptyRepresentsAll
		{
			get
			{
				return (bool)GetValue(EmptyRepresentsAllProperty);
			}

			set
			{
				SetValue(EmptyRepresentsAllProperty, value);
			}
		}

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

		public double MinPopupWidth
		{
			get
			{
				return (double)GetValue(MinPopupWidthProperty);
			}

			set
			{
				SetValue(MinPopupWidthProperty, value);
			}
		}

		public SelectedItemsContainer ItemsContainer
		{
			get { return (SelectedItemsContainer)GetValue(ItemsContainerProperty); }
			set { SetValue(ItemsContainerProperty, value); }
		}

		static FilterComboBox()
		{
			// The SelectedItems callback moves collection-changed subscriptions to the new list,
			// and the IsDropDownOpen callback sizes the popup on open and returns focus on close.
			SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(FilterComboBox),
				new PropertyMetadata(null, SelectedItemsPropertyChanged));
			IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(FilterComboBox),
				new PropertyMetadata(false, IsDropDownOpenPropertyChangedCallback));
			EmptyRepresentsAllProperty = DependencyProperty.Register("EmptyRepresentsAll", typeof(bool), typeof(FilterComboBox),
				new PropertyMetadata(false));
			TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(FilterComboBox), new PropertyMetadata(null));
			ApplyCommandProperty = DependencyProperty.Register("ApplyCommand", typeof(ICommand), typeof(FilterComboBox));
			MinPopupWidthProperty = DependencyProperty.Register("MinPopupWidth", typeof(double), typeof(FilterComboBox));
			ItemsContainerProperty = DependencyProperty.Register("ItemsContainer", typeof(SelectedItemsContainer), typeof(FilterComboBox));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterComboBox),
				new FrameworkPropertyMetadata(typeof(FilterComboBox)));
			// Tab cycles within the control's own elements, while Ctrl+Tab and arrow keys get no
			// keyboard navigation here.
			KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(FilterComboBox),
				new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
			KeyboardNavigation.ControlTabNavigationProperty.OverrideMetadata(typeof(FilterComboBox),
				new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(FilterComboBox),
				new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
		}

		public FilterComboBox()
		{
			// Created per instance; its change events drive SetSelectAllCheckboxState.
			ItemsContainer = new SelectedItemsContainer();
			ItemsContainer.PropertyChanged += ItemsContainerPropertyChanged;
		}

		/// <summary>
		/// Handlers are detached from the previous template's parts before the new parts are looked
		/// up, so reapplying a template neither leaves old elements wired nor attaches twice.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (popup != null)
			{
				popup.Opened -= PopupOpened;
			}

			if (selectAllCheckBox != null)
			{
				selectAllCheckBox.Click -= SelectAllCheckBoxClicked;
			}

			if (confirmationButton != null)
			{
				confirmationButton.Click -= Confirmation;
			}

			if (cancellationButton != null)
			{
				cancellationButton.Click -= Cancellation;
			}

			if (resizeThumb != null)
			{
				resizeThumb.DragDelta -= ThumbDragDelta;
			}

			popup = GetTemplateChild(PartPopup) as Popup;
			if (popup != null)
			{
				popup.Opened += PopupOpened;
			}

			selectAllCheckBox = Template.FindName("SelectAllCheckbox", this) as CheckBox;
			if (selectAllCheckBox != null)
			{
				selectAllCheckBox.Click += SelectAllCheckBoxClicked;
			}

			confirmationButton = Template.FindName("ConfirmationButton", this) as Button;
			if (confirmationButton != null)
			{
				confirmationButton.Click += Confirmation;
			}

			cancellationButton = Template.FindName("CancellationButton", this) as Button;
			if (cancellationButton != null)
			{
				cancellationButton.Click += Cancellation;
			}

			resizeThumb = Template.FindName("ResizeThumb", this) as Thumb;
			if (resizeThumb != null)
			{
				resizeThumb.DragDelta += ThumbDragDelta;
			}

			// Used for Space toggling and for locating item containers; no handlers are attached
			// to it.
			listBox = Template.FindName("Items", this) as ListBox;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// All preview key handling is routed to KeyDownHandler without calling the base
			// method.
			KeyDownHandler(e);
		}

		/// <summary>
		/// Keeps a subscription only on the current ItemsSource collection, so that changes to it
		/// prune SelectedItems.
		/// </summary>
		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			if (oldValue is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= OnItemsCollectionChanged;
			}

			base.OnItemsSourceChanged(oldValue, newValue);
			if (newValue is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += OnItemsCollectionChanged;
			}
		}

		/// <summary>
		/// Only lists that raise change notifications are subscribed, but Title is rebuilt for any
		/// new value, including a plain IList or null.
		/// </summary>
		private static void SelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is FilterComboBox target)
			{
				if (e.OldValue is INotifyCollectionChanged oldHost)
				{
					oldHost.CollectionChanged -= target.SelectedItemsCollectionChanged;
				}

				if (e.NewValue is INotifyCollectionChanged newHost)
				{
					newHost.CollectionChanged += target.SelectedItemsCollectionChanged;
				}

				target.RebuildTitle();
			}
		}

		private static void IsDropDownOpenPropertyChangedCallback(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			if (!(dependencyObject is FilterComboBox dropdown))
			{
				return;
			}

			// On opening, a popup whose width is still NaN takes the control's current width and a
			// height of 150; after that it keeps whatever size it has.
			if ((bool)dependencyPropertyChangedEventArgs.NewValue)
			{
				if (double.IsNaN(dropdown.popup.Width))
				{
					dropdown.popup.Width = dropdown.ActualWidth;
					dropdown.popup.Height = 150.0;
				}
			}
			else if (dropdown.IsKeyboardFocusWithin)
			{
				dropdown.Focus();
			}
		}

		private void Cancellation(object sender, RoutedEventArgs e)
		{
			if (IsDropDownOpen)
			{
				IsDropDownOpen = false;
			}
		}

		private void Confirmation(object sender, RoutedEventArgs e)
		{
			UseSelection();
		}

		/// <summary>
		/// Writes back only while the confirmation button is enabled, that is, when something is
		/// checked; ApplyCommand runs either way, with a null parameter.
		/// </summary>
		private void UseSelection()
		{
			if (confirmationButton.IsEnabled)
			{
				SetSelecedItems();
			}

			ApplyCommand?.Execute(null);
		}

		/// <summary>
		/// Branch order matters: the first branch takes Enter only when the drop-down is closed, so
		/// the last branch sees Enter only when it is open and confirms.
		/// </summary>
		private void KeyDownHandler(KeyEventArgs e)
		{
			if ((e.Key == Key.Down || e.Key == Key.Return) && !IsDropDownOpen)
			{
				e.Handled = true;
				IsDropDownOpen = true;
			}
			else if (e.Key == Key.Escape)
			{
				if (IsDropDownOpen)
				{
					IsDropDownOpen = false;
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Space)
			{
				// Marked handled only when an item actually toggled, so otherwise Space reaches
				// the focused element.
				if (listBox.IsKeyboardFocusWithin && SelectSelectedItem())
				{
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Return && IsDropDownOpen)
			{
				UseSelection();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Toggles the first realized list box item that is selected (highlighted), keyed by its
		/// container's DataContext. It returns false when none qualifies.
		/// </summary>
		private bool SelectSelectedItem()
		{
			foreach (ListBoxItem item in GetListBoxItems())
			{
				if (item.IsSelected)
				{
					ItemsContainer[item.DataContext] = !ItemsContainer[item.DataContext];
					return true;
				}
			}

			return false;
		}

		private void PopupOpened(object sender, EventArgs e)
		{
			// On every open the map is rebuilt from SelectedItems, so toggles left unconfirmed
			// from an earlier opening are discarded.
			popupRoot = VisualTreeHelperExtensions.GetRoot(popup.Child) as FrameworkElement;
			UpdatePopupSize();
			SetSelectionFromSelectedItems();
			if (listBox != null && ItemsSource != null)
			{
				selectAllCheckBox.CaptureMouse();
				selectAllCheckBox.Focus();
			}
		}

		private void SelectAllCheckBoxClicked(object sender, RoutedEventArgs e)
		{
			SetSelectionFromSelectAllCheckBox();
		}

		/// <summary>
		/// SelectedItems is cleared, then refilled only when select-all is not fully checked. With
		/// everything checked the list stays empty, which RebuildTitle and
		/// SetSelectionFromSelectedItems both read as all. Without SelectedValuePath the items
		/// themselves are added; with it, each item's property value is added, skipping nulls. The
		/// finally block runs even after the early return, closing the drop-down and rebuilding
		/// Title once.
		/// </summary>
		private void SetSelecedItems()
		{
			if (SelectedItems == null)
			{
				return;
			}

			List<object> selectedItems = ItemsContainer.SelectedItems.ToList();
			isAddingItemsToSelectedItems = true;
			try
			{
				SelectedItems.Clear();
				if (!selectAllCheckBox.IsChecked.GetValueOrDefault())
				{
					if (string.IsNullOrEmpty(SelectedValuePath))
					{
						selectedItems.ForEach(delegate(object x)
						{
							SelectedItems.Add(x);
						});
						return;
					}

					selectedItems.ForEach(delegate(object selectedItem)
					{
						object itemValue = GetItemValue(selectedItem);
						if (itemValue != null)
						{
							SelectedItems.Add(itemValue);
						}
					});
				}
			}
			finally
			{
				isAddingItemsToSelectedItems = false;
				IsDropDownOpen = false;
				RebuildTitle();
			}
		}

		/// <summary>
		/// An indeterminate (null) state is ignored. A definite state goes to every item, and
		/// confirmation stays enabled only if something is now checked; unchecking all gives
		/// CountChecked 0 and disables it.
		/// </summary>
		private void SetSelectionFromSelectAllCheckBox()
		{
			bool? isChecked = selectAllCheckBox.IsChecked;
			if (isChecked.HasValue)
			{
				ItemsContainer.SetStateInAll(isChecked.Value);
				confirmationButton.IsEnabled = ItemsContainer.CountChecked > 0;
			}
		}

		/// <summary>
		/// Items implementing IItemSeparator are kept out of selection maps, counts and value
		/// lookups.
		/// </summary>
		private IEnumerable<object> GetItemsExcludingGroups()
		{
			return from x in Items.OfType<object>()
			where !(x is IItemSeparator)
			select x;
		}

		/// <summary>
		/// A null or empty SelectedItems means everything is selected, so every non-separator item
		/// is checked. Otherwise an item is checked when SelectedItems contains it, or contains its
		/// SelectedValuePath value.
		/// </summary>
		private void SetSelectionFromSelectedItems()
		{
			if (SelectedItems == null || SelectedItems.Count == 0)
			{
				Dictionary<object, bool> dictionary = GetItemsExcludingGroups().ToDictionary((object key) => key, (object value) => true);
				ItemsContainer.ReplaceWith(dictionary);
				if (selectAllCheckBox != null)
				{
					selectAllCheckBox.IsChecked = true;
				}
			}
			else if (string.IsNullOrEmpty(SelectedValuePath))
			{
				Dictionary<object, bool> repeated0 = GetItemsExcludingGroups().ToDictionary((object o) => o, (object value) => SelectedItems.Contains(value));
				ItemsContainer.ReplaceWith(repeated0);
			}
			else
			{
				Dictionary<object, bool> repeated1 = GetItemsExcludingGroups().ToDictionary((object o) => o, (object value) => SelectedItems.Contains(GetItemValue(value)));
				ItemsContainer.ReplaceWith(repeated1);
			}

			SetSelectAllCheckboxState();
		}

		private IEnumerable<ListBoxItem> GetListBoxItems()
		{
			if (listBox == null)
			{
				yield break;
			}

			foreach (object item in listBox.Items)
			{
				if (listBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem listBoxItem)
				{
					yield return listBoxItem;
				}
			}
		}

		/// <summary>
		/// Maps the counts onto a three-state checkbox: all checked gives true, some gives null,
		/// none gives false. For example, 5 available with 2 checked gives null. With 0 available
		/// the first branch gives true.
		/// </summary>
		private void SetSelectAllCheckboxState()
		{
			if (selectAllCheckBox == null)
			{
				return;
			}

			if (ItemsContainer.CountAvailable == ItemsContainer.CountChecked)
			{
				selectAllCheckBox.IsChecked = true;
			}
			else if (ItemsContainer.CountChecked > 0)
			{
				selectAllCheckBox.IsChecked = null;
			}
			else
			{
				selectAllCheckBox.IsChecked = false;
			}

			// Confirmation is enabled unless nothing is checked.
			confirmationButton.IsEnabled = selectAllCheckBox.IsChecked != false;
		}

		/// <summary>
		/// Skipped during the bulk rewrite. Title is CalendarRes.All when nothing is selected or
		/// the selection count equals Items.Count, which includes separators; otherwise the count
		/// fills the format string, so 3 selections give SelectedItems formatted with 3.
		/// </summary>
		private void RebuildTitle()
		{
			if (isAddingItemsToSelectedItems)
			{
				return;
			}

			if (SelectedItems == null || SelectedItems.Count == 0 || (Items != null && Items.Count == SelectedItems.Count))
			{
				Title = CalendarRes.All;
			}
			else
			{
				Title = string.Format(CalendarRes.SelectedItems, SelectedItems.Count);
			}
		}

		private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RebuildTitle();
		}

		/// <summary>
		/// Resizes only while the popup is open and ignores a drag that would make either dimension
		/// negative. UpdateLayout runs first so the clamp reads fresh actual sizes.
		/// </summary>
		private void ThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (IsDropDownOpen)
			{
				double height = popup.Height + e.VerticalChange;
				double width = popup.Width + e.HorizontalChange;
				if (width >= 0.0 && height >= 0.0)
				{
					popup.Width = width;
					popup.Height = height;
					popup.UpdateLayout();
					UpdatePopupSize();
				}
			}
		}

		/// <summary>
		/// Shrinks the popup to the content's actual size and never enlarges it.
		/// </summary>
		private void UpdatePopupSize()
		{
			if (!(popupRoot == null) && !(popup == null))
			{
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
		/// Reads a property named by SelectedValuePath, by reflection, from the item's runtime
		/// type; a null model gives null.
		/// </summary>
		private object GetItemValue(object model)
		{
			return model?.GetType().GetProperty(SelectedValuePath).GetValue(model, null);
		}

		/// <summary>
		/// Leaves an empty selection alone, since empty means all. Otherwise each selection is
		/// matched against Items directly or, with SelectedValuePath, against the current items'
		/// values. It iterates a copy because it removes from SelectedItems.
		/// </summary>
		private void RemoveUnusedSelections()
		{
			if (SelectedItems != null && SelectedItems.Count != 0 && Items != null)
			{
				List<object> selections = SelectedItems.Cast<object>().ToList();
				if (string.IsNullOrEmpty(SelectedValuePath))
				{
					selections.ForEach(delegate(object item)
					{
						if (!Items.Contains(item))
						{
							SelectedItems.Remove(item);
						}
					});
					return;
				}

				List<object> existingItemsValues = GetItemsExcludingGroups().Select(GetItemValue).ToList();
				selections.ForEach(delegate(object selectedItem)
				{
					if (!existingItemsValues.Contains(selectedItem))
					{
						SelectedItems.Remove(selectedItem);
					}
				});
			}
		}

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RemoveUnusedSelections();
		}

		/// <summary>
		/// Any state change in the container recomputes the select-all checkbox and the
		/// confirmation button.
		/// </summary>
		private void ItemsContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetSelectAllCheckboxState();
		}
	}
}
