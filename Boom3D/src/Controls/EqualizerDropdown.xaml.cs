/*
 * A WPF user control that lets the user pick an equalizer preset from a popup list. The same popup
 * can also show an edit list (drag to reorder, hide, delete, rename box) and an export list, and
 * it can import presets from a JSON file. UpdateItems rebuilds every list by giving its grid a
 * fresh DropDownItemsViewModel, then restores the selection by index from
 * Settings.Default.Equalizer.EqualizerSelectedIndex. Edits are written to
 * EqualizerDataAccess.Instance first, then the lists are rebuilt, then ItemsUpdatedCommand and the
 * ItemUpdated or ItemDeleted event report the selected preset. The SelectedIndex property and
 * DefaultBoomPresets.SelectedIndex are kept equal, and the drag manager and drop handler are only
 * wired on Loaded, after the first UpdateItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Boom3D.Data;
using Microsoft.Win32;
using Newtonsoft.Json;
using Foundation.Core;

namespace Boom3D.Controls
{
    /// <summary>
    /// Interaction logic for EqualizerDropdown.xaml
    /// </summary>
    public partial class EqualizerDropDown : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the Loaded handler and kept for the control's lifetime; it moves rows within
        /// EditBoomPresets when they are dragged.
        /// </summary>
        private ListViewDragDropManager<DropDownModel> dragMgr;
        /// <summary>
        /// Backing field for ExportPresetCount. Both the export check boxes and the import loop
        /// change it.
        /// </summary>
        private int _exportPresetCount;

        #region Event and PropertyChanged Def
        /// <summary>
        /// Each of these is raised after the control's own handling of the step. ItemUpdated and
        /// ItemDeleted pass the selected preset as sender, not this control.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        public event RoutedEventHandler CancelButtonClicked;
        public event RoutedEventHandler ConfirmButtonClicked;
        public event KeyEventHandler EditBoxKeyDown;
        /// <summary>
        /// Raised by a mouse press on a preset with real args, and also from BringSelectionInView
        /// with the preset as sender and null args, so handlers must accept null args.
        /// </summary>
        public event MouseButtonEventHandler EqualizerItemClicked;
        public event RoutedEventHandler ItemUpdated;
        public event RoutedEventHandler ItemDeleted;

        /// <summary>
        /// With the default empty name, WPF treats the notification as a change to all properties.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set once in the constructor to DefaultBoomPresets, so callers reach the main preset list
        /// without its XAML name.
        /// </summary>
        public ListBox EQList { get; private set; }

        /// <summary>
        /// Raises PropertyChanged on every set, so anything bound to the count updates after each
        /// check box change or import.
        /// </summary>
        public int ExportPresetCount
        {
            get { return _exportPresetCount; }
            set
            {
                _exportPresetCount = value;
                NotifyPropertyChanged("ExportPresetCount");
            }
        }

        /// <summary>
        /// Filled and emptied by the export check boxes; ExportButton_Click writes every item it
        /// holds at that moment.
        /// </summary>
        public ObservableCollection<DropDownModel> PresetsToExport { get; set; }

        /// <summary>
        /// Starts with an empty handler, so the event is never null when raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (s, e) => { };

        #endregion

        public EqualizerDropDown()
        {
            InitializeComponent();
            PresetsToExport = new ObservableCollection<DropDownModel>();
            // The rename box stays hidden until IsEditable becomes true.
            EditBoxPanel.Visibility = Visibility.Collapsed;
            EQList = DefaultBoomPresets;
            Loaded += EqualizerDropdown_Loaded;
            // Runs before the list has any items, so at this point it can only grey the header
            // when the control starts disabled.
            CheckIsEnabled();
        }

        /// <summary>
        /// Recomputes the header from this control's IsEnabled and the current selection whenever
        /// the enabled state changes.
        /// </summary>
        private void Header_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckIsEnabled();
        }

        public void SetFocusOnTitleBox()
        {
            TitleTextBox.CaretIndex = 0;
            Keyboard.Focus(TitleTextBox);
        }

        /// <summary>
        /// Enabled with a selection: the header takes the control's Foreground, plus the selected
        /// icon unless EQIndex is 0. Disabled: fixed grey text, and the plain Icon when EQIndex is
        /// positive. Enabled with no selection: the header is left unchanged.
        /// </summary>
        private void CheckIsEnabled()
        {
            DropDownModel selectedItem = DefaultBoomPresets.SelectedItem as DropDownModel;

            if (IsEnabled && selectedItem != null)
            {
                if (selectedItem.EQIndex != 0)
                {
                    Header.Icon = selectedItem.SelectedIcon;
                }
                Header.Foreground = Foreground;
            }
            else if (!IsEnabled)
            {
                Header.Foreground = new SolidColorBrush(Color.FromRgb(101, 109, 120));
                if (selectedItem != null && selectedItem.EQIndex > 0)
                {
                    Header.Icon = selectedItem.Icon;
                }
            }
        }

        private void EqualizerDropdown_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no settings or data store to read, so no setup is done.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Moves the popup up by the control's Height relative to where it would otherwise be
            // placed.
            ListPopUp.VerticalOffset = -Height;
            // First fill of the lists. The load flag makes UpdateItems also set the header text
            // and icon.
            UpdateItems(false, true);

            // Drag support applies only to the edit list; the default preset list is also handed
            // to it as listView2.
            dragMgr = new ListViewDragDropManager<DropDownModel>(EditBoomPresets)
            {
                ListView = EditBoomPresets,
                listView2 = DefaultBoomPresets,
                ShowDragAdorner = true,
            };
            // Without a Move effect on enter, the drop cursor would not signal that a move is
            // allowed.
            EditBoomPresets.DragEnter += OnListViewDragEnter;
            // Added after the drag manager's own Drop handler, which moves the item and marks the
            // event handled, so this one sees the new order.
            EditBoomPresets.AddHandler(DropEvent, new DragEventHandler(BoomPresetItem_ItemUpdated), true);
        }

        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Rebuilds the lists and restores the selection by index. Example: a saved index of 3 with
        /// presetsAdded 2 gives 5. If CanEdit is false and the list has only 5 items, index 5
        /// becomes 0. If itemDeleted is true, the index drops by one, and -1 is clamped to 0 below.
        /// Only a call with CalledOnLoad true also refreshes the header.
        /// </summary>
        public void UpdateItems(bool itemDeleted = false, bool CalledOnLoad = false, int presetsAdded = 0)
        {
            int selectedIndex = Settings.Default.Equalizer.EqualizerSelectedIndex + presetsAdded;

            // Each call replaces the view model, so selection is restored by index afterwards
            // rather than by keeping the old item object.
            DefaultPresetsGrid.DataContext = null;
            DefaultPresetsGrid.DataContext = new DropDownItemsViewModel(IsExpired);

            // The edit and export lists are only refilled when editing is allowed. When it is not,
            // the index is checked against the list's length instead.
            if (CanEdit)
            {
                EditPresetsGrid.DataContext = null;
                EditPresetsGrid.DataContext = new DropDownItemsViewModel(IsExpired);
                ExportGrid.DataContext = null;
                ExportGrid.DataContext = new DropDownItemsViewModel(IsExpired);
            }
            else if (selectedIndex >= DefaultBoomPresets.Items.Count)
            {
                selectedIndex = 0;
            }

            // Set when a preset at or before the selected one was deleted, so the same preset
            // stays selected one place earlier.
            if (itemDeleted)
            {
                selectedIndex--;
            }

            DefaultBoomPresets.SelectedIndex = selectedIndex >= 0 ? selectedIndex : 0;

            // Callers other than load leave the header as it is here.
            if (!CalledOnLoad)
            {
                return;
            }

            DropDownModel selectedItem = null;
            // If the list is empty or the item is not a DropDownModel, the lookup or the Text
            // check throws and the empty catch swallows it, leaving the header unchanged.
            try
            {
                selectedItem = DefaultBoomPresets.Items.GetItemAt(DefaultBoomPresets.SelectedIndex) as DropDownModel;
                if (selectedItem.Text != Constants.DefualtPresetTitle)
                {
                    Header.Icon = selectedItem.SelectedIcon;
                    Header.Text = selectedItem.Text;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after both paths. For the default preset the header shows the localized
                // title with no icon.
                if (selectedItem?.Text == Constants.DefualtPresetTitle)
                {
                    Header.Icon = null;
                    Header.Text = Loc.LocStrings.EqualizerDropDown_Title;
                }
            }
        }

        #region Dependency Properties

        /// <summary>
        /// Handed to each view model UpdateItems builds. It has no change callback, so changing it
        /// does not rebuild the lists by itself.
        /// </summary>
        public static readonly DependencyProperty IsExpiredProperty = DependencyProperty.Register("IsExpired", typeof(bool), typeof(EqualizerDropDown), new PropertyMetadata(false));

        /// <summary>
        /// The is popup background property
        /// </summary>
        public static readonly DependencyProperty PopupBackgroundProperty
            = DependencyProperty.Register(
                name: "PopupBackground",
                propertyType: typeof(Brush),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(
                    defaultValue: new SolidColorBrush(Color.FromRgb(42, 45, 51))));

        /// <summary>
        /// The header background property
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty
            = DependencyProperty.Register(
                name: "HeaderBackground",
                propertyType: typeof(Brush),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(
                    defaultValue: new SolidColorBrush(Colors.Black)));

        /// <summary>
        /// The selected item property
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty
            = DependencyProperty.Register(
                name: "SelectedItem",
                propertyType: typeof(object),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        public bool IsExpired
        {
            get { return (bool)GetValue(IsExpiredProperty); }
            set { SetValue(IsExpiredProperty, value); }
        }

        public Brush PopupBackground
        {
            get { return (Brush)GetValue(PopupBackgroundProperty); }
            set { SetValue(PopupBackgroundProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Reads and writes the rename box directly; it is not a dependency property, so it cannot
        /// be a binding target.
        /// </summary>
        public string Text
        {
            get { return TitleTextBox.Text; }
            set { TitleTextBox.Text = value; }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Unchecks edit and export and hides their grids, so the popup always shows the plain
        /// preset list. This runs on both open and close, and the selected row is brought into view
        /// each time.
        /// </summary>
        private void TogglePopup()
        {
            EditListButton.IsChecked = false;
            ExportEQButton.IsChecked = false;
            EditPresetsGrid.Visibility = Visibility.Collapsed;
            ExportGrid.Visibility = Visibility.Collapsed;
            ToggleListVisibility();
            BringSelectionInView(DefaultBoomPresets.SelectedItem, DefaultBoomPresets);
        }

        /// <summary>
        /// A null item does nothing. Otherwise the item is scrolled to, EqualizerItemClicked is
        /// raised with null args, and the item's row gets focus if a row exists for it. Focusing a
        /// row does not change the selection.
        /// </summary>
        private void BringSelectionInView(object item, ListBox focusedListBox)
        {
            if (item == null)
            {
                return;
            }

            focusedListBox.ScrollIntoView(item);
            EqualizerItemClicked?.Invoke(item, null);

            ListBoxItem container = focusedListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            container?.Focus();
        }

        private void ToggleListVisibility()
        {
            ListPopUp.IsOpen = !ListPopUp.IsOpen;
        }

        /// <summary>
        /// Closes the popup and ends edit mode, then copies the index into SelectedIndex.
        /// SelectionChanged is raised before the header is updated; a null selection, such as after
        /// the lists are cleared, stops right after that event.
        /// </summary>
        private void DefaultEQTemplateList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListPopUp.IsOpen = false;
            // Only raises a change when edit mode was on; the callback then hides the rename box.
            IsEditable = false;
            // SelectedIndex mirrors the list, and MainPage binds it to the saved preset index.
            SelectedIndex = DefaultBoomPresets.SelectedIndex;
            SelectionChanged?.Invoke(sender, e);

            DropDownModel selectedItem = (sender as ListBox).SelectedItem as DropDownModel;
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.Text == Constants.DefualtPresetTitle)
            {
                Header.Icon = null;
                Header.Text = Loc.LocStrings.EqualizerDropDown_Title;
            }
            else
            {
                Header.Icon = selectedItem.SelectedIcon;
                Header.Text = selectedItem.Text;
            }

            // Stores the display Text, not Title, as the saved preset name.
            Settings.Default.Equalizer.SelectedEqualizerName = selectedItem.Text;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [stays open].
        /// </summary>
        /// <value>
        /// <c>true</c> if [stays open]; otherwise, <c>false</c>.
        /// </value>
        public bool StaysOpen
        {
            get
            {
                return (bool)GetValue(StaysOpenProperty);
            }
            set
            {
                SetValue(StaysOpenProperty, value);
            }
        }


        /// <summary>
        /// The is open property
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty
            = DependencyProperty.Register(
                name: "IsOpen",
                propertyType: typeof(bool),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(false));

        public static readonly DependencyProperty StaysOpenProperty
            = DependencyProperty.Register(
                name: "StaysOpen",
                propertyType: typeof(bool),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(false));

        /// CanEdit decides whether the edit and export lists are filled when the items are updated.
        public static readonly DependencyProperty CanEditProperty
            = DependencyProperty.Register(
                name: "CanEdit",
                propertyType: typeof(bool),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(defaultValue: true, propertyChangedCallback: OnCanEditChanged));


        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        /// <summary>
        /// Forwards to the instance method on this control.
        /// </summary>
        private static void OnCanEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EqualizerDropDown).OnCanEditChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Any change of CanEdit rebuilds the lists with default arguments. No index is shifted,
        /// and the header is not touched.
        /// </summary>
        private void OnCanEditChanged(bool oldValue, bool newValue)
        {
            UpdateItems();
        }

        /// <summary>
        /// Defaults to 330 when not set.
        /// </summary>
        public static readonly DependencyProperty PopupHeightProperty
            = DependencyProperty.Register(
                    name: "PopupHeight",
                    propertyType: typeof(double),
                    ownerType: typeof(EqualizerDropDown),
                    typeMetadata: new PropertyMetadata(defaultValue: 330.0d));

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        /// <summary>
        /// The selected index property
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty
            = DependencyProperty.Register(
                    name: "SelectedIndex",
                    propertyType: typeof(Int32),
                    ownerType: typeof(EqualizerDropDown),
                    typeMetadata: new PropertyMetadata(0, (d, e) => ((EqualizerDropDown)d).DefaultBoomPresets.SelectedIndex = (int)e.NewValue));

        /// <summary>
        /// Helper property to expose selected index on the control.
        /// </summary>
        public int SelectedIndex
        {
            // Setting this value pushes it into DefaultBoomPresets.SelectedIndex through the
            // change callback. The selection handler writes the list's index back here, so the two
            // stay equal, and setting the same value again fires no callback.
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Changes reach OnIsEditablePropertyChanged, which shows or hides the rename box. The
        /// coerce callback returns the value unchanged.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty
            = DependencyProperty.Register(
                    name: "IsEditable",
                    propertyType: typeof(bool),
                    ownerType: typeof(EqualizerDropDown),
                    typeMetadata: new PropertyMetadata(defaultValue: false, propertyChangedCallback: OnIsEditablePropertyChanged, coerceValueCallback: OnIsEditableCoerce));

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        private static object OnIsEditableCoerce(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        private static void OnIsEditablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EqualizerDropDown).OnIsEditablePropertyChanged();
        }

        /// <summary>
        /// Runs on every change, true or false. EditBoxVisibility shows or hides the box, and then
        /// the selected preset's Text is copied into the box with the caret at the start and focus
        /// given to it.
        /// </summary>
        private void OnIsEditablePropertyChanged()
        {
            DropDownModel item = null;
            if (DefaultBoomPresets.SelectedItem != null || DefaultBoomPresets.SelectedIndex != 0)
            {
                item = DefaultBoomPresets.SelectedItem as DropDownModel;
            }

            EditBoxVisibility(IsEditable);

            if (item != null)
            {
                TitleTextBox.Text = item.Text;
                TitleTextBox.CaretIndex = 0;
                TitleTextBox.Focus();
            }
        }

        /// <summary>
        /// Hiding the box always ends edit mode. Showing it leaves IsEditable as it is, and opens
        /// the popup that holds the box.
        /// </summary>
        public void EditBoxVisibility(bool isTrue)
        {
            if (isTrue)
            {
                EditBoxPanel.Visibility = Visibility.Visible;
                ListPopUp.IsOpen = true;
            }
            else
            {
                EditBoxPanel.Visibility = Visibility.Collapsed;
                // When this runs from the IsEditable change callback the value is already false,
                // so no second callback follows.
                IsEditable = false;
            }
        }

        /// <summary>
        /// Run with the clicked button as parameter, before the ConfirmButtonClicked event is
        /// raised.
        /// </summary>
        public static readonly DependencyProperty ConfirmCommandProperty
            = DependencyProperty.Register(
                name: "ConfirmCommand",
                propertyType: typeof(ICommand),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        public ICommand ConfirmCommand
        {
            get { return (ICommand)GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value); }
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike cancel, confirm leaves the rename box open; closing it is left to whoever
            // handles the command or event.
            this.ConfirmCommand?.Execute(sender);
            ConfirmButtonClicked?.Invoke(sender, e);
        }

        public static readonly DependencyProperty CancelCommandProperty
            = DependencyProperty.Register(
                name: "CancelCommand",
                propertyType: typeof(ICommand),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Both the command and the event run before the box is hidden and edit mode ends.
            this.CancelCommand?.Execute(sender);
            CancelButtonClicked?.Invoke(sender, e);
            EditBoxVisibility(false);
        }

        /// <summary>
        /// The selection index is read before the edit grid is shown or hidden and written back
        /// after, so the preset list keeps the same selection.
        /// </summary>
        private void EditListButton_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = DefaultBoomPresets.SelectedIndex;
            UpdateEditListButton();
            DefaultBoomPresets.SelectedIndex = selectedIndex;
        }

        private void UpdateEditListButton()
        {
            // Reads IsChecked.Value, so the toggle must never be in the null third state.
            if (EditListButton.IsChecked.Value)
            {
                EditPresetsGrid.Visibility = Visibility.Visible;
            }
            else
            {
                EditPresetsGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The preset's row is deleted from the store. The selection is restored one place earlier
        /// when the current preset stands at or after the deleted one; the edit list holds the
        /// presets in the same order as the preset list. If the deleted preset was the selected
        /// one, matched by EQIndex, selection falls back to the first preset.
        /// </summary>
        private void BoomPresetItem_ItemDeleted(object sender, RoutedEventArgs e)
        {
            DropDownModel currentItem = DefaultBoomPresets.SelectedItem as DropDownModel;
            DropDownModel updateItem = (sender as Control).DataContext as DropDownModel;

            // The store row is found by Title.
            EqualizerDataAccess.Instance.DeleteRow(updateItem.Title);
            // The index comes from the edit list before the rebuild. Example: the selected preset
            // is at 4 and the deleted one was at 2, so the flag is true and a saved index of 4
            // becomes 3.
            UpdateItems(DefaultBoomPresets.SelectedIndex >= EditBoomPresets.Items.IndexOf(updateItem));
            UpdateEditListButton();

            // Falls back to the first preset when nothing is selected or the deleted preset had
            // the selected preset's EQIndex.
            if (DefaultBoomPresets.SelectedIndex < 0 || (currentItem.EQIndex == updateItem.EQIndex))
            {
                DefaultBoomPresets.SelectedIndex = 0;
            }

            // The command and the event both receive the selection after any fallback.
            ItemsUpdatedCommand?.Execute(DefaultBoomPresets.SelectedItem);
            ItemDeleted?.Invoke(DefaultBoomPresets.SelectedItem, e);
        }

        public static readonly DependencyProperty ItemsUpdatedCommandProperty
            = DependencyProperty.Register(
                name: "ItemsUpdatedCommand",
                propertyType: typeof(ICommand),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        public ICommand ItemsUpdatedCommand
        {
            get { return (ICommand)GetValue(ItemsUpdatedCommandProperty); }
            set { SetValue(ItemsUpdatedCommandProperty, value); }
        }

        /// <summary>
        /// Runs after a drag in the edit list: the order the presets were dragged into is stored,
        /// the lists are rebuilt from the store, then the still-selected preset is reported. A
        /// selected user preset stays selected at its new place among the user presets, which come
        /// first in the lists.
        /// </summary>
        private void BoomPresetItem_ItemUpdated(object sender, RoutedEventArgs e)
        {
            // Read after the drag manager has moved the row, so this list is the new order the
            // store will save.
            List<DropDownModel> presets = EditBoomPresets.Items.Cast<DropDownModel>().ToList();
            EqualizerDataAccess.Instance.UpdateCustomSortIndex(presets);

            DropDownModel selectedItem = DefaultBoomPresets.SelectedItem as DropDownModel;
            // Moves the saved index to the selected preset's new place among the IsChanged
            // presets. Example: it sat at index 1 and is now third among them (index 3), so the
            // shift is 2 and UpdateItems selects 1 + 2 = 3. An unchanged or missing selection
            // gives 0.
            int shift = selectedItem?.IsChanged == true
                ? presets.Where(p => p.IsChanged).ToList().FindIndex(p => p.Title == selectedItem.Title) - DefaultBoomPresets.SelectedIndex
                : 0;
            // Not a load call, so the header is left as it is.
            UpdateItems(false, false, shift);
            ItemsUpdatedCommand?.Execute(DefaultBoomPresets.SelectedItem);
            ItemUpdated?.Invoke(DefaultBoomPresets.SelectedItem, e);
        }

        public static readonly DependencyProperty EditBoxCommandProperty
            = DependencyProperty.Register(
                name: "EditBoxCommand",
                propertyType: typeof(ICommand),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        /// <summary>
        /// Run on Enter in the rename box, after EditBoxKeyDown is raised. Confirm runs its command
        /// first instead.
        /// </summary>
        public ICommand EditBoxCommand
        {
            get { return (ICommand)GetValue(EditBoxCommandProperty); }
            set { SetValue(EditBoxCommandProperty, value); }
        }

        private void TitleTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys other than Enter pass through with no action.
            if (e.Key == Key.Enter)
            {
                EditBoxKeyDown?.Invoke(sender, e);
                EditBoxCommand?.Execute(sender);
            }
        }

        private void DefaultBoomPresets_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key.A to Key.Z are consecutive enum values, and their names are single capital
            // letters. StartsWith is case-sensitive, so pressing R finds only the first preset
            // whose Text starts with a capital R.
            if (e.Key >= Key.A && e.Key <= Key.Z)
            {
                string searchLetter = e.Key.ToString();
                ObservableCollection<DropDownModel> items = DefaultBoomPresets.ItemsSource as ObservableCollection<DropDownModel>;
                DropDownModel searchedItem = null;

                searchedItem = items.Where(x => x.Text.StartsWith(searchLetter)).FirstOrDefault();

                // Scrolls to and focuses the match without selecting it, and raises
                // EqualizerItemClicked. If nothing matches, nothing happens.
                BringSelectionInView(searchedItem, DefaultBoomPresets);
            }
        }

        public ICommand ItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        public static readonly DependencyProperty ItemCommandProperty
            = DependencyProperty.Register(
                name: "ItemCommand",
                propertyType: typeof(ICommand),
                ownerType: typeof(EqualizerDropDown),
                typeMetadata: new PropertyMetadata(null));

        /// <summary>
        /// Used to connect external ICommand objects to the DropDown Item Click event.
        /// </summary>
        private void EqualizerItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The command gets the clicked element and runs before EqualizerItemClicked.
            ItemCommand?.Execute(sender);
            EqualizerItemClicked?.Invoke(sender, e);
        }


        private void ListPopUp_Opened(object sender, EventArgs e)
        {
            // Gives the list keyboard focus as soon as the popup opens, so letter search works
            // without a click first.
            Keyboard.Focus(this.DefaultBoomPresets);
        }

        private void Header_Click(object sender, RoutedEventArgs e)
        {
            // The same toggle is used for opening and closing, so each click on the header flips
            // the popup.
            TogglePopup();
        }

        /// <summary>
        /// The sender is the edit list's hide box, whose DataContext is the preset. The flag is
        /// stored, then the preset is matched to the list item by Title.
        /// </summary>
        private void BoomPresetItem_IsHiddenUpdated(object sender, RoutedEventArgs e)
        {
            DropDownModel item = (sender as Control).DataContext as DropDownModel;
            EqualizerDataAccess.Instance.UpdateIsHidden(item.Title, item.IsHidden);

            DropDownModel updatedItem = null;

            updatedItem = DefaultBoomPresets.Items.Cast<DropDownModel>().Where(x => (x.Title == item.Title)).FirstOrDefault();
            updatedItem.IsHidden = item.IsHidden;

            // With no selection, the preset just toggled is selected, whether it was hidden or
            // shown.
            if (DefaultBoomPresets.SelectedIndex == -1)
            {
                DefaultBoomPresets.SelectedIndex = DefaultBoomPresets.Items.IndexOf(updatedItem);
            }

            else if ((DefaultBoomPresets.SelectedItem as DropDownModel).Title == updatedItem.Title)
            {
                // This branch runs when the selected preset itself was toggled, whether hidden or
                // shown. The default preset moves the selection one row down; any other preset
                // moves it to the first preset that is not hidden.
                if (updatedItem.Title == Constants.DefualtPresetTitle)
                {
                    DefaultBoomPresets.SelectedIndex += 1;
                }
                else
                {
                    DropDownModel nextItem = DefaultBoomPresets.Items.Cast<DropDownModel>().Where(x => (x.IsHidden == false)).FirstOrDefault();
                    DefaultBoomPresets.SelectedIndex = DefaultBoomPresets.Items.IndexOf(nextItem);
                }

            }

            // The preset raises no change of IsHidden, so the rows are made again to show or
            // collapse it.
            DefaultBoomPresets.Items.Refresh();
        }

        private void ClosePopupBtn_Click(object sender, RoutedEventArgs e)
        {
            // On an open popup this closes it and resets the edit and export views, just as the
            // header does.
            TogglePopup();
        }

        private void ImportEQButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "JSON|*.json";
            openFileDlg.Title = Loc.LocStrings.ImportCustomPresetsText;
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, which
            // the next check catches.
            openFileDlg.ShowDialog();

            if (openFileDlg.FileName != "")
            {
                try
                {
                    JSONPresetModel model = JsonConvert.DeserializeObject<JSONPresetModel>(System.IO.File.ReadAllText(openFileDlg.FileName));
                    // The highest EQIndex in the list; the imported presets are numbered after it.
                    // If the list is empty, First throws and the failure dialog is shown.
                    int eqIndex = ((DefaultBoomPresets.Items.Cast<DropDownModel>()).OrderByDescending(p => p.EQIndex).First()).EQIndex;
                    // When the highest index is exactly 25, numbering continues from 1024, so the
                    // first imported preset gets 1025. Otherwise it continues from the highest,
                    // e.g. 30 gives 31.
                    if (eqIndex == 25)
                    {
                        eqIndex = 1024;
                    }
                    
                    foreach (var p in model.presets)
                    {
                        eqIndex++;
                        // Only the 31 advanced values are read from the file; any basic values in
                        // it are ignored.
                        Collection<string> values = new Collection<string>
                {
                    p.advanced.S1.ToString(),
                    p.advanced.S2.ToString(),
                    p.advanced.S3.ToString(),
                    p.advanced.S4.ToString(),
                    p.advanced.S5.ToString(),
                    p.advanced.S6.ToString(),
                    p.advanced.S7.ToString(),
                    p.advanced.S8.ToString(),
                    p.advanced.S9.ToString(),
                    p.advanced.S10.ToString(),
                    p.advanced.S11.ToString(),
                    p.advanced.S12.ToString(),
                    p.advanced.S13.ToString(),
                    p.advanced.S14.ToString(),
                    p.advanced.S15.ToString(),
                    p.advanced.S16.ToString(),
                    p.advanced.S17.ToString(),
                    p.advanced.S18.ToString(),
                    p.advanced.S19.ToString(),
                    p.advanced.S20.ToString(),
                    p.advanced.S21.ToString(),
                    p.advanced.S22.ToString(),
                    p.advanced.S23.ToString(),
                    p.advanced.S24.ToString(),
                    p.advanced.S25.ToString(),
                    p.advanced.S26.ToString(),
                    p.advanced.S27.ToString(),
                    p.advanced.S28.ToString(),
                    p.advanced.S29.ToString(),
                    p.advanced.S30.ToString(),
                    p.advanced.S31.ToString(),
                };

                        ImportPreset(eqIndex, p.name, values);
                        // Each imported preset also adds one to the export counter.
                        ExportPresetCount++;
                    }
                    // Rebuilds as on load, shifting the saved index by the number imported.
                    // Example: a saved index of 2 with 3 imports selects 5.
                    UpdateItems(false, true, model.presets.Count);
                    new Boom3D.Dialogs.DialogBox(Loc.LocStrings.ImportCustomPresetOnSuccessMessage).ShowDialog();
                } catch (Exception)
                {
                    // Presets stored before a failing preset are not removed here; the user only
                    // sees the failure message.
                    new Boom3D.Dialogs.DialogBox(Loc.LocStrings.ImportCustomPresetPresetFailedMessage).ShowDialog();
                }
            }
        }

        private void ExportEQButton_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = DefaultBoomPresets.SelectedIndex;
            // The index is saved before any change, and written back only when the export grid is
            // hidden.
            if (this.ExportEQButton.IsChecked.Value)
            {
                ExportGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ExportGrid.Visibility = Visibility.Collapsed;
                DefaultBoomPresets.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// A zero result from AddRow is retried under a new title until the store accepts it.
        /// Example: Rock, then Rock-imported, then Rock-imported1, then Rock-imported11.
        /// </summary>
        public void ImportPreset(int newIndex, string title, Collection<string> values)
        {
            var res = EqualizerDataAccess.Instance.AddRow(
                eqIndex: newIndex,
                title: title,
                values: values);



            if (res == 0)
            {
                if (!title.Contains("-imported"))
                {
                    title = title + "-imported";
                }
                else
                {
                    title = title + "1";
                }

                ImportPreset(newIndex, title, values);
            }
            else
            {
                // The sort index is raised for the title that was finally stored.
                EqualizerDataAccess.Instance.IncrementCustomSortIndex(title);
            }
        }

        /// <summary>
        /// Called for each checked export box. The preset is added and the counter goes up by one.
        /// </summary>
        private void PresetSelectedforExport(object sender, RoutedEventArgs e)
        {
            var newItem = (sender as CheckBox).DataContext as DropDownModel;
            if (newItem != null)
            {
                PresetsToExport.Add(newItem);
                ExportPresetCount++;
            }
        }

        private void PresetUnSelectedforExport(object sender, RoutedEventArgs e)
        {
            // Unchecking any single preset also clears the select-all box.
            SelectAllCB.IsChecked = false;
            var newItem = (sender as CheckBox).DataContext as DropDownModel;
            if (newItem != null)
            {
                PresetsToExport.Remove(newItem);
                ExportPresetCount--;
            }
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {

            // With nothing chosen, no file dialog is shown.
            if (PresetsToExport.Count == 0)
            {
                return;
            }

            SaveFileDialog saveFileDlg = new SaveFileDialog();

            saveFileDlg.Filter = "JSON|*.json";
            saveFileDlg.Title = Loc.LocStrings.ExportCustomPresetsText;
            saveFileDlg.ShowDialog();
            if (saveFileDlg.FileName != "")
            {
                try
                {
                    List<Preset> presetList = new List<Preset>();

                    foreach (var p in PresetsToExport)
                    {
                        // The name comes from Title, not Text. The basic block repeats the first
                        // ten of the same values written to the advanced block.
                        Preset preset = new Preset
                        {
                            name = p.Title,
                            basic = new BasicEQValues
                            {
                                S1 = p.S1,
                                S2 = p.S2,
                                S3 = p.S3,
                                S4 = p.S4,
                                S5 = p.S5,
                                S6 = p.S6,
                                S7 = p.S7,
                                S8 = p.S8,
                                S9 = p.S9,
                                S10 = p.S10,
                            },
                            advanced = new AdvancedEQValues
                            {
                                S1 = p.S1,
                                S2 = p.S2,
                                S3 = p.S3,
                                S4 = p.S4,
                                S5 = p.S5,
                                S6 = p.S6,
                                S7 = p.S7,
                                S8 = p.S8,
                                S9 = p.S9,
                                S10 = p.S10,
                                S11 = p.S11,
                                S12 = p.S12,
                                S13 = p.S13,
                                S14 = p.S14,
                                S15 = p.S15,
                                S16 = p.S16,
                                S17 = p.S17,
                                S18 = p.S18,
                                S19 = p.S19,
                                S20 = p.S20,
                                S21 = p.S21,
                                S22 = p.S22,
                                S23 = p.S23,
                                S24 = p.S24,
                                S25 = p.S25,
                                S26 = p.S26,
                                S27 = p.S27,
                                S28 = p.S28,
                                S29 = p.S29,
                                S30 = p.S30,
                                S31 = p.S31,
                            },
                        };
                        presetList.Add(preset);
                    }

                    JSONPresetModel model = new JSONPresetModel
                    {
                        presets = presetList,
                    };
                    // Serialized with default Newtonsoft settings; WriteAllText replaces any
                    // existing file of that name.
                    string json = JsonConvert.SerializeObject(model);
                    System.IO.File.WriteAllText(saveFileDlg.FileName, json);
                    new Boom3D.Dialogs.DialogBox(Loc.LocStrings.ExportCustomPresetOnSuccessMessage).ShowDialog();
                } catch (Exception)
                {
                    // Any failure while building, serializing or writing the file shows the
                    // failure dialog instead.
                    new Boom3D.Dialogs.DialogBox(Loc.LocStrings.ExportCustomPresetPresetFailedMessage).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Only stores the select-all flag in settings; it does not add to or remove from
        /// PresetsToExport.
        /// </summary>
        private void SelectAllCB_Click(object sender, RoutedEventArgs e)
        {
            if (SelectAllCB.IsChecked.Value)
            {
                Settings.Default.Equalizer.SelectAllEqualizers = true;
            }
            else
            {
                Settings.Default.Equalizer.SelectAllEqualizers = false;
            }
        }
        #endregion
    }
}
