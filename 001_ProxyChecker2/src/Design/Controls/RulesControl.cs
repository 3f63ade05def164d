/*
 * Lets the user build filters from components: component icons taken from a bound FilterManager
 * are dragged onto a construct panel, and each placed icon can be selected to edit its settings or
 * closed to remove it. Finished filters are saved into, loaded from, or deleted from the manager's
 * list, which is shown in the grid. Two copies carry the state: _editingFilter is the working copy
 * behind the construct panel, and _loadedFilter is the last saved or loaded baseline. Their
 * inequality drives the unsaved marker and the save prompts. BindToManager must run before the
 * available panel is filled and dragging works, and the public *Click methods are the entry points
 * for the commands.
 */
using DevExpress.Data.Helpers;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Controls
{
    public partial class RulesControl : XtraUserControl
    {
        /// <summary>
        /// XML file for the grid's layout: Dispose writes it when the path is non-empty, and Load
        /// restores it only when the file already exists.
        /// </summary>
        public string PathForSaveFiltersGridLayout { get; set; }

        private FilterManager _filterManager = null;

        /// <summary>
        /// These captions replace the ones the designer sets, and the constructor assigns them
        /// after InitializeComponent. _groupConstructText and _groupSettingsText also serve as
        /// prefixes for the "caption: name" titles.
        /// </summary>
        private string _groupElementsText = ProxyChecker2StringResources.доступные_компоненты_для_правила;
        private string _groupConstructText = ProxyChecker2StringResources.панель_сборки;
        private string _groupSettingsText = ProxyChecker2StringResources.свойства_компонента;
        private string _groupFiltersText = ProxyChecker2StringResources.список_правил;

        /// <summary>
        /// Baseline copy of the filter last loaded from or saved to the list; null while the filter
        /// being built has never been saved.
        /// </summary>
        private Filter _loadedFilter = null;
        /// <summary>
        /// Working copy whose Items are exactly the components shown as icons on the construct
        /// panel; the list entries are never edited through it.
        /// </summary>
        private Filter _editingFilter = null;

        /// <summary>
        /// Set in Control_MouseDown and read by the drag handlers, which look up the drag data by
        /// this exact runtime type.
        /// </summary>
        private FilterItem _draggingFilterItem = null;
        private Type _draggingObjectType = null;

        public RulesControl()
        {
            InitializeComponent();
            groupElements.Text = _groupElementsText;
            gcConstruct.Text = _groupConstructText;
            groupFilters.Text = _groupFiltersText;
            SetConstructPanelEnabled(false);
            constructPanel.Click += ConstructPanel_Click;
            Load += FiltersControl_Load;
            filtersGridView.ValidatingEditor += FiltersGridView_ValidatingEditor;
            filtersGridView.InvalidValueException += FiltersGridView_InvalidValueException;
            // Starts with an empty "new" filter, which also enables the construct panel disabled
            // just above.
            CreateNewFilter();
        }

        protected override void Dispose(bool disposing)
        {
            // Unbinding detaches the drag handlers and empties the available panel and the grid
            // before the controls go away.
            UnbindManager();
            // Clear controls if filter settings item has unsaved data.
            ClearSettingsPanel();
            // Deletes every construct icon through DeleteFilterItem, so each one is unsubscribed
            // and disposed.
            ClearConstructPanel();
            // Save filters grid layout
            if (!string.IsNullOrEmpty(PathForSaveFiltersGridLayout))
            {
                filtersGrid.MainView.SaveLayoutToXml(PathForSaveFiltersGridLayout);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Widnow Form Events
        private void FiltersControl_Load(object sender, EventArgs e)
        {
            // Restore filters grid layout
            if (System.IO.File.Exists(PathForSaveFiltersGridLayout))
            {
                // Forces the grid to create its views so the saved layout has columns to apply to.
                filtersGrid.ForceInitialize();
                filtersGrid.MainView.RestoreLayoutFromXml(PathForSaveFiltersGridLayout);
            }
        }
        #endregion Window Form Events

        #region Private Methods
        private void BindAndUpdate(FilterManager manager)
        {
            // A null manager is allowed: both panels then render empty.
            _filterManager = manager;
            UpdateAvailableItemsPanel();
            UpdateFilterList();
        }
        #region DragAndDrop
        private void SubscribeDragAndDrop()
        {
            // Only the icons present at this moment get handlers, so the available panel must
            // already be filled, which BindToManager ensures by calling BindAndUpdate first.
            foreach (Control control in availableItemsPanel.Controls)
            {
                control.MouseDown += Control_MouseDown;
                control.DragOver += Control_DragOver;
            }
            availableItemsPanel.DragOver += Control_DragOver;
            constructPanel.DragOver += Control_DragOver;
            constructPanel.DragDrop += ConstructPanel_DragDrop;
        }
        private void UnsubscribeDragAndDrop()
        {
            foreach (Control control in availableItemsPanel.Controls)
            {
                control.MouseDown -= Control_MouseDown;
                control.DragOver -= Control_DragOver;
            }
            availableItemsPanel.DragOver -= Control_DragOver;
            constructPanel.DragOver -= Control_DragOver;
            constructPanel.DragDrop -= ConstructPanel_DragDrop;
        }
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            // A disabled icon marks a component the editing filter already holds, so it cannot be
            // dragged a second time.
            if(sender is FilterItemIcon control)
            {
                if (!control.IconStateStatus) { return; } // иконка disabled
                _draggingFilterItem = control.ParentFilterItem;
            }
            _draggingObjectType = _draggingFilterItem.GetType();
            // The original item is dragged, and the drop handler clones it before it is added.
            DoDragDrop(_draggingFilterItem, DragDropEffects.Move);
        }
        private void Control_DragOver(object sender, DragEventArgs e)
        {
            var dataPresent = e.Data.GetDataPresent(_draggingObjectType);
            // Only a drag carrying the current item type shows the Move cursor; any other data is
            // refused.
            e.Effect = dataPresent ? DragDropEffects.Move : DragDropEffects.None;
        }
        private void ConstructPanel_DragDrop(object sender, DragEventArgs e)
        {
            var itemObject = e.Data.GetData(_draggingObjectType);
            if (itemObject != null)
            {
                // Cloning keeps the available component untouched, so each filter gets its own
                // item and settings.
                var filterItemClone = (FilterItem)((FilterItem)itemObject).Clone();
                TryAddToConstruct(filterItemClone);
            }
        }
        #endregion DragAndDrop

        private void UpdateAvailableItemsPanel()
        {
            // Rebuilt from scratch on every bind, so icons from a previous manager are dropped
            // first.
            availableItemsPanel.Controls.Clear();
            if (_filterManager == null) { return; }
            foreach (var item in _filterManager.AvailableItems)
            {
                var icon = item.GetIconControl();
                toolTipController.SetTitle(icon, item.Name);
                toolTipController.SetToolTip(icon, item.Description);
                toolTipController.SetToolTipIconType(icon, ToolTipIconType.Hand);
                availableItemsPanel.Controls.Add(icon);

                // The new icon was appended last, so it counts itself. Each icon whose Order is
                // not greater than the new one's moves the index one step, and the first greater
                // Order stops the loop. Example: orders [1,3,5] plus a new 4 gives [1,3,5,4]; the
                // index reaches 2 and the result is [1,3,4,5].
                var index = 0;
                foreach (Control obj in availableItemsPanel.Controls)
                {
                    var objIcon = (FilterItemIcon)obj;
                    if (objIcon.ParentFilterItem.Order > icon.ParentFilterItem.Order)
                    {
                        break;
                    }
                    index++;
                }
                availableItemsPanel.Controls.SetChildIndex(icon, index);
            }
        }
        private void UpdateAvailableIconsStatuses()
        {
            if (_editingFilter == null || _filterManager == null) { return; }

            foreach (FilterItem item in _filterManager.AvailableItems)
            {
                // An icon is enabled only while the editing filter lacks that component, which
                // keeps each component to at most one use per filter.
                var iconState = !_editingFilter.Contains(item);
                item.GetIconControl().IconStateStatus = iconState;
            }
        }
        private void CreateNewFilter()
        {
            // Clearing has to come before replacing _editingFilter, because it deletes the old
            // filter's items and disposes their icons.
            ClearConstructPanel();
            _loadedFilter = null;
            _editingFilter = new Filter() { Name = ProxyChecker2StringResources.новое_правило };
            SetFilterNameToConstruct(_editingFilter.Name);
            UpdateConstructPanel();
            SetConstructPanelEnabled(true);
        }
        private void TryAddToConstruct(FilterItem item)
        {
            // Duplicate components are ignored, matching the disabled state of their icons on the
            // available panel.
            if (_editingFilter.Contains(item))
            {
                return;
            }
            _editingFilter.Items.Add(item);
            var icon = item.GetIconControl();
            icon.IsShowClose = true;
            icon.IsHoverAnimate = false;
            constructPanel.Controls.Add(icon);

            // Order часть алгоритма компоновки компонентов
            var index = 0;
            foreach (Control obj in constructPanel.Controls)
            {
                var objIcon = (FilterItemIcon)obj;
                if (objIcon.ParentFilterItem.Order > icon.ParentFilterItem.Order)
                {
                    break;
                }
                index++;
            }
            constructPanel.Controls.SetChildIndex(icon, index);

            SubscribeToIcon(icon);
            // Disables the matching available icon and refreshes the unsaved marker now that the
            // item list has changed.
            UpdateAvailableIconsStatuses();
            UpdateConstructPanel();
        }
        private void SetConstructPanelIsNewFilter(bool value)
        {
            // True switches to the flat look, so the orange border from the designer shows, and
            // appends the not-saved suffix just once. False returns to the skin and removes the
            // suffix.
            var isNotSaveText = ProxyChecker2StringResources._не_сохранено;
            if (value)
            {
                constructPanelHL.LookAndFeel.Style = LookAndFeelStyle.Flat;
                constructPanelHL.LookAndFeel.UseDefaultLookAndFeel = false;
                constructPanelHL.Appearance.Options.UseBorderColor = true;
                if (!gcConstruct.Text.EndsWith(isNotSaveText))
                {
                    gcConstruct.Text += isNotSaveText;
                }
            }
            else
            {
                constructPanelHL.LookAndFeel.Style = LookAndFeelStyle.Skin;
                constructPanelHL.LookAndFeel.UseDefaultLookAndFeel = true;
                if (gcConstruct.Text.EndsWith(isNotSaveText))
                {
                    gcConstruct.Text = gcConstruct.Text.Replace(isNotSaveText, "");
                }
            }
        }
        private void SetConstructPanelEnabled(bool enabled)
        {
            constructPanel.Enabled = enabled;
            // A disabled panel takes the group's background color so it looks inactive; an enabled
            // one is white.
            constructPanel.BackColor = enabled ? Color.White : gcConstruct.BackColor;
        }
        private void SetFilterNameToConstruct(string name)
        {
            gcConstruct.Text = _groupConstructText + ": " + name;
        }
        /// <summary>
        /// CAUTION: not call SaveSettingsPanel, deselect without save
        /// </summary>
        private void DeselectAllIcons()
        {
            if (_editingFilter == null) { return; }
            foreach (FilterItem item in _editingFilter.Items)
            {
                var icon = item.GetIconControl();
                icon.IsSelected = false;
            }
            ClearSettingsPanel();
        }

        /// <summary>
        /// Добавляет в панель сборки все компоненты для текущего реадктируемого фильтра
        /// </summary>
        private void FillConstructPanelForCurrentEditFilter()
        {
            if (_editingFilter != null)
            {
                // Icons are added in the order of _editingFilter.Items and are not re-sorted by
                // Order the way TryAddToConstruct sorts them.
                foreach (FilterItem item in _editingFilter.Items)
                {
                    var icon = item.GetIconControl();
                    icon.IsShowClose = true;
                    icon.IsHoverAnimate = false;
                    constructPanel.Controls.Add(icon);
                    SubscribeToIcon(icon);
                    UpdateAvailableIconsStatuses();
                }
                // Right after loading, the two copies compare equal, so this call clears the
                // unsaved marker.
                UpdateConstructPanel();
            }
        }
        private void ConstructPanel_Click(object sender, EventArgs e)
        {
            // Сначала валидируем и сохраняем открытый компонент, затем сбрасываем выбранные компоненты на панели.
            if (!ValidateSelectedSettings())
            {
                return;
            }
            UpdateConstructPanel();
            DeselectAllIcons();
        }
        private void ClearConstructPanel()
        {
            if (_editingFilter != null)
            {
                while (_editingFilter.Items.Count > 0)
                {
                    // Always index 0: each delete removes the item from the list, so the next item
                    // moves into slot 0 until the count reaches zero.
                    DeleteFilterItem(_editingFilter.Items[0]); // сдвиг индексов элементов при удалении
                }
            }
            UpdateConstructPanel();
        }
        /// <returns>Returns false if not saved or cancelled.</returns>
        private bool SaveNewFilter()
        {
            // Settings that fail validation block the save, so an invalid component is never
            // stored.
            if (_filterManager == null || !ValidateSelectedSettings())
            {
                return false;
            }
            var dialog = new SimpleDialog(ProxyChecker2StringResources.сохранить, _editingFilter.Name)
            {
                ValidationRegexp = RegexStorage.Instance.GetRegex(".+"),
                ErrorText = ProxyChecker2StringResources.имя_не_может_быть_пустым
            };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // Repeats the prompt until the name is unique or the user cancels; cancelling at any
            // point returns false with nothing saved.
            while (_filterManager.ContainsFilterName(dialog.EditText))
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(ProxyChecker2StringResources.такое_имя_уже_существует, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
            }
            _editingFilter.Name = dialog.EditText;
            // Separate clones go to the list and to the baseline, so later edits to _editingFilter
            // touch neither of them.
            _filterManager.Filters.Add((Filter)_editingFilter.Clone());
            _loadedFilter = (Filter)_editingFilter.Clone();
            SetFilterNameToConstruct(_editingFilter.Name);
            UpdateFilterList();
            _filterManager.InvokeFiltersChanged();
            return true;
        }
        private void SaveFilter()
        {
            if (_filterManager == null) { return; }

            // Stays -1 when no list entry equals the baseline, for example after that filter was
            // deleted; the filter is then saved as a new one.
            var indexFilter = -1;

            // Filter's == compares name and items, so the clone made on load matches its list
            // entry. A _loadedFilter with no equal entry falls through to SaveNewFilter.
            for (int i = 0; i < _filterManager.Filters.Count; ++i)
            {
                if (_filterManager.Filters[i] == _loadedFilter)
                {
                    indexFilter = i;
                    break;
                }
            }

            if (indexFilter == -1)
            {
                SaveNewFilter();
                return;
            }

            // Overwrites the list entry in place, then re-applies filters to the checker's alive
            // list so the changed rules take effect.
            _filterManager.Filters[indexFilter] = (Filter)_editingFilter.Clone();
            _loadedFilter = (Filter)_editingFilter.Clone();
            SetFilterNameToConstruct(_editingFilter.Name);
            this.UpdateFilterList();
            GlobalManager.PCManager.ReApplyFiltersToAliveList();
        }
        #region Panels Updates
        /// <summary>
        /// Показывает подсказку о несохраненном фильтре.
        /// </summary>
        private void UpdateConstructPanel()
        {
            // Filter's == compares name and items, so two equal copies count as saved.
            var value = _editingFilter != _loadedFilter;
            // True whenever the working copy differs from the baseline.
            SetConstructPanelIsNewFilter(value);
        }
        #endregion
        #region ConstructPanel FilterIcons Events
        private void SubscribeToIcon(FilterItemIcon icon)
        {
            icon.ClickEvent += IconInConstructPanelClickEvent;
            icon.CloseClickEvent += IconInConstructPanelCloseClickEvent;
            // Lets a drag hovering over an icon on the construct panel still show the Move cursor.
            icon.DragOver += Control_DragOver;
        }
        private void UnsubscribeToIcon(FilterItemIcon icon)
        {
            icon.ClickEvent -= IconInConstructPanelClickEvent;
            icon.CloseClickEvent -= IconInConstructPanelCloseClickEvent;
            icon.DragOver -= Control_DragOver;
        }
        #endregion ConstructPanel FilterIcons Events

        private void DeleteFilterItem(FilterItem filterItem)
        {
            var icon = filterItem.GetIconControl();
            // When the selected icon's component is removed, its settings control is discarded
            // without saving.
            if (icon.IsSelected)
            {
                ClearSettingsPanel();
            }

            // This works on the icon returned by GetIconControl, which must be the one placed on
            // the panel for the unsubscribe and the dispose to reach it.
            UnsubscribeToIcon(icon);
            _editingFilter.Items.Remove(filterItem);

            // Re-enables the matching available icon, and then disposes the construct icon as the
            // last step.
            UpdateAvailableIconsStatuses();
            UpdateConstructPanel();
            icon.Dispose();
        }
        #region SettingsPanel
        #region Handlers
        private void IconInConstructPanelClickEvent(object sender, EventArgs e)
        {
            var icon = (FilterItemIcon)sender;
            var filterItem = icon.ParentFilterItem;
            // Сначала валидируем и сохраняем открытый компонент, затем сбрасываем выбранные компоненты на панели.
            if (!ValidateSelectedSettings())
            {
                return;
            }
            // Saving settings may change the item, so the marker is recomputed before a new icon
            // is selected.
            UpdateConstructPanel();
            DeselectAllIcons();
            icon.IsSelected = true;
            ShowFilterItemInSettingsPanel(filterItem);
        }
        private void IconInConstructPanelCloseClickEvent(object sender, EventArgs e)
        {
            DeleteFilterItem(((FilterItemIcon)sender).ParentFilterItem);
        }
        #endregion Handlers

        private void SetFilterItemNameToSettings(string name)
        {
            gcSettings.Text = _groupSettingsText + ": " + name;
        }
        private void ShowFilterItemInSettingsPanel(FilterItem filterItem)
        {
            settingsPanel.Controls.Clear();
            // The settings control becomes the only child of settingsPanel, and
            // ValidateSelectedSettings relies on that through Controls[0].
            var control = filterItem.CetSettingsControl();
            ((IFilterItemSettings)control).ClearErrors();
            settingsPanel.Controls.Add(control);
            SetFilterItemNameToSettings(filterItem.Name);
        }
        private void ClearSettingsPanel()
        {
            // Discards the shown settings control without calling SaveSettingsToItem and resets
            // the error highlight.
            settingsPanel.Controls.Clear();
            gcSettings.Text = _groupSettingsText;
            SetSettingsPanelIsValid(true);
        }
        /// <summary>
        /// Валидирует и сохраняет элемент, отображенный на панели свойств.
        /// </summary>
        private bool ValidateSelectedSettings()
        {
            if (settingsPanel.Controls.Count > 0)
            {
                // SaveSettingsToItem writes the values into the item and reports whether they were
                // valid. A failure leaves the control open and shows the error border.
                if (((IFilterItemSettings)settingsPanel.Controls[0]).SaveSettingsToItem())
                {
                    SetSettingsPanelIsValid(true);
                    return true;
                }
                else
                {
                    SetSettingsPanelIsValid(false);
                    return false;
                }
            }
            SetSettingsPanelIsValid(true);
            // With no component open, the title becomes the prefix followed by an empty name.
            SetFilterItemNameToSettings("");
            return true;
        }
        private void SetSettingsPanelIsValid(bool value)
        {
            if (!value)
            {
                settingsPanelHL.LookAndFeel.Style = LookAndFeelStyle.Flat;
                settingsPanelHL.LookAndFeel.UseDefaultLookAndFeel = false;
                settingsPanelHL.Appearance.Options.UseBorderColor = true;
            }
            else
            {
                settingsPanelHL.LookAndFeel.Style = LookAndFeelStyle.Skin;
                settingsPanelHL.LookAndFeel.UseDefaultLookAndFeel = true;
            }
        }
        #endregion SettingsPanel

        #region Filters
        public void UpdateFilterList()
        {
            // Without a manager, a plain object is bound so the grid shows no rows.
            filtersGrid.DataSource = _filterManager == null ? (new object()) : _filterManager.Filters;
            filtersGrid.RefreshDataSource();
            filtersGridView.RefreshData();
            // Refreshes both the filter rows and the detail view that lists each filter's Items.
            this.gridView1.RefreshData();
        }
        /// <returns>Returns null if no selected filter.</returns>
        private Filter GetSelectedFilter()
        {
            var selectedRows = filtersGridView.GetSelectedRows();

            if (selectedRows.Length > 0)
            {
                // Maps the row handle to its index in the bound list and returns the list entry
                // itself, not a copy; this requires Filters to be a List<Filter>.
                return ((List<Filter>)filtersGrid.DataSource)[filtersGridView.GetDataSourceRowIndex(selectedRows[0])];
            }
            else
            {
                return null;
            }
        }
        #endregion Filters

        #region GridEvents
        private void FiltersGridView_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            var curColumn = filtersGridView.FocusedColumn;
            // Only edits to the name column are checked here.
            if (curColumn.Name != "colName") { return; }

            string name = e.Value as string;
            if (string.IsNullOrEmpty(name))
            {
                e.Valid = false;
                e.ErrorText = ProxyChecker2StringResources.имя_не_может_быть_пустым;
                return;
            }
            // rename не должен называться как другие фильтры
            if (_filterManager.ContainsFilterName(name) &&
                _filterManager.Filters[filtersGridView.GetDataSourceRowIndex(filtersGridView.FocusedRowHandle)].Name != name)
            {
                e.Valid = false;
                e.ErrorText = ProxyChecker2StringResources.такое_имя_уже_существует;
            }
        }
        private void FiltersGridView_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
        {
            e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.DisplayError;
            e.WindowCaption = ProxyChecker2StringResources.ошибка_изменения_значения;
            // Closing the editor after the error message drops the rejected value.
            filtersGridView.HideEditor();
        }
        #endregion GridEvents
        #endregion Private Methods

        #region Public Methods
        public void BindToManager(FilterManager manager)
        {
            if (manager == null) { throw new ArgumentNullException(nameof(manager)); }

            // Binding fills the available panel first, because SubscribeDragAndDrop hooks only the
            // icons that already exist.
            BindAndUpdate(manager);
            SubscribeDragAndDrop();
        }
        public void UnbindManager()
        {
            // Unsubscribing must come first, since binding null clears the icons it walks.
            UnsubscribeDragAndDrop();
            BindAndUpdate(null);
        }

        public void FilterNewClick()
        {
            // An empty filter is discarded without a prompt. Answering Yes saves through
            // SaveNewFilter under a newly chosen name even when a loaded filter is being edited,
            // and a failed or cancelled save keeps the current work.
            if (this._editingFilter != this._loadedFilter && this._editingFilter.Items.Count > 0)
            {
                var result = DevExpress.XtraEditors.XtraMessageBox.Show(
                    string.Format(ProxyChecker2StringResources.сохранить_0, _editingFilter.Name),
                    this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Cancel)
                {
                    return;
                }
                else if (result == DialogResult.Yes)
                {
                    if (!this.SaveNewFilter())
                    {
                        return;
                    }
                }
            }
            this.CreateNewFilter();
        }

        public void FilterSaveClick()
        {
            // Сначала валидируем и сохраняем открытый компонент.
            if (!ValidateSelectedSettings())
            {
                return;
            }
            // A filter with no components is never saved.
            if (_editingFilter != null && _editingFilter.Items.Count > 0)
            {
                if (_loadedFilter != null)  // сохраняем открытый фильтр
                {
                    // An unchanged loaded filter needs no save, so the method returns early.
                    if (_editingFilter != _loadedFilter)
                    {
                        SaveFilter();
                    }
                    else
                    {
                        return;
                    }
                }
                else // если новый фильтр то сохраняем и присваиваем _loadedFilter
                {
                    this.SaveNewFilter();
                }
                this.UpdateConstructPanel();
            }
        }
        public void FilterClearClick()
        {
            // The baseline is kept, so clearing a loaded filter leaves it marked unsaved until it
            // is saved or reloaded.
            this.ClearConstructPanel();
            this.UpdateConstructPanel();
        }
        public void LoadFilterListClick()
        {
            var filter = GetSelectedFilter();
            // Reloading is skipped when the selected filter is the one already loaded and it has
            // no unsaved edits.
            if (filter == null || (filter == _loadedFilter && _editingFilter == _loadedFilter))
            {
                return;
            }
            if (_editingFilter != _loadedFilter && _editingFilter.Items.Count > 0)
            {
                var messageResult = DevExpress.XtraEditors.XtraMessageBox.Show(
                    string.Format(ProxyChecker2StringResources.сохранить_0, _editingFilter.Name),
                    this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (messageResult == DialogResult.Cancel)
                {
                    return;
                }
                else if (messageResult == DialogResult.Yes)
                {
                    if (!this.SaveNewFilter())
                    {
                        return;
                    }
                }
            }
            // The old working items are deleted before the fields are replaced, so their icons are
            // disposed.
            ClearConstructPanel();
            // Two separate clones keep the baseline independent of the edits and both independent
            // of the list entry.
            this._loadedFilter = (Filter)filter.Clone();
            this._editingFilter = (Filter)filter.Clone();
            SetFilterNameToConstruct(_editingFilter.Name);
            FillConstructPanelForCurrentEditFilter();
            SetConstructPanelEnabled(true);
        }
        public void DeleteListClick()
        {
            var filter = GetSelectedFilter();
            // Filters named in DefaultFilterNames cannot be deleted.
            if (_filterManager == null ||
                filter == null ||
                _filterManager.DefaultFilterNames.Contains(filter.Name))
            {
                return;
            }
            var result = DevExpress.XtraEditors.XtraMessageBox.Show(
               string.Format(ProxyChecker2StringResources.удалить_правило_0, filter.Name), "BelnoDex",
               MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                _filterManager.Filters.Remove(filter);
                UpdateFilterList();
                // When the deleted filter equals the loaded one, the editor is cleared and
                // disabled and both copies are set to null; clearing runs first so the old icons
                // are disposed.
                if (filter == _loadedFilter)
                {
                    ClearSettingsPanel();
                    ClearConstructPanel();
                    SetConstructPanelIsNewFilter(false);
                    SetConstructPanelEnabled(false);
                    _loadedFilter = null;
                    _editingFilter = null;
                    UpdateConstructPanel();
                }
            }
        }
        #endregion Public Methods
    }
}
