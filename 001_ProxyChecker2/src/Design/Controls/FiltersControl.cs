/*
 * Lets a user build filters from the components of a FilterManager, edit each component's settings
 * and keep a list of saved filters. Component icons are dragged from the available panel onto the
 * construct panel, which adds a clone of the item to the filter being edited. Clicking an icon
 * there shows its settings control, whose values are written back to the item when validated. Two
 * copies are kept: _editingFilter takes every edit and _loadedFilter holds the state last loaded
 * or saved, and comparing them drives the unsaved mark and the save prompts. Saved filters go into
 * the manager's Filters list shown in the grid, and switching one on there may delete proxies
 * through GlobalManager. BindToManager must be called before drag and drop or saving has any
 * effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using Global.SpecialForms;
using ProxyChecker2.Design.Controls.FilterItemControls;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Utils;

namespace ProxyChecker2.Design.Controls {
  public class FiltersControl : XtraUserControl {
    #region Поля
    /// <summary>
    /// Captions for the four group boxes and the name given to new filters; the construct and
    /// settings captions get ": name" appended at run time.
    /// </summary>
    private string _groupElementsText = ProxyChecker2StringResources.доступные_компоненты_для_фильтра;

    private string _groupConstructText = ProxyChecker2StringResources.панель_сборки;

    private string _groupSettingsText = ProxyChecker2StringResources.свойства_компонента;

    private string _groupFiltersText = ProxyChecker2StringResources.список_фильтров;

    private string _newFilterString = ProxyChecker2StringResources.новый_фильтр;

    private FilterManager _filterManager;

    /// <summary>
    /// Last loaded or saved state of the edited filter, kept as a clone apart from the manager's
    /// stored entry; null while the filter has never been saved.
    /// </summary>
    private Filter _loadedFilter;

    /// <summary>
    /// Working copy changed by the construct and settings panels; its items back the icons shown in
    /// the construct panel. It is null only after the loaded filter is deleted from the list.
    /// </summary>
    private Filter _editingFilter;

    /// <summary>
    /// Item whose icon was last pressed in the available panel; it is kept between presses and is
    /// itself the drag payload.
    /// </summary>
    private FilterItem _draggingFilterItem;

    /// <summary>
    /// Runtime type of the dragged item, used as the data format in DragOver and DragDrop so only
    /// that object is accepted.
    /// </summary>
    private Type _draggingObjectType;
    #endregion


    #region Свойства
    /// <summary>
    /// File for the grid layout: restored on Load when the file exists, and written in Dispose when
    /// the path is non-empty.
    /// </summary>
    public string PathForSaveFiltersGridLayout { get; set; }

    public string GroupElementsText {
      get {
        return _groupElementsText;
      }
      set {
        _groupElementsText = value;
        groupElements.Text = GroupElementsText;
      }
    }

    public string GroupFiltersText {
      get {
        return _groupFiltersText;
      }
      set {
        _groupFiltersText = value;
        groupFilters.Text = GroupFiltersText;
      }
    }

    public bool IsPreFilters { get; set; }

    /// <summary>
    /// Only stored: it names filters made by later CreateNewFilter calls, since the constructor's
    /// filter already used the default.
    /// </summary>
    public string NewFilterString {
      get {
        return _newFilterString;
      }
      set {
        _newFilterString = value;
        
      }
    }

    #endregion

    #region Конструктор и диструктор
    public FiltersControl() {
      InitializeComponent();
      groupElements.Text = GroupElementsText;
      gcConstruct.Text = _groupConstructText;
      groupFilters.Text = GroupFiltersText;
      
      SetConstructPanelEnabled(false);


      constructPanel.Click += ConstructPanel_Click;

      this.Load += FiltersControl_Load;
      filtersGridView.CellValueChanging += FiltersGridView_CellValueChanging;
      filtersGridView.ValidatingEditor += FiltersGridView_ValidatingEditor;
      filtersGridView.InvalidValueException += FiltersGridView_InvalidValueException;
      // SetConstructPanelEnabled(false) above is undone here, so a fresh control starts with an
      // empty new filter ready for building.
      CreateNewFilter();
    }

    /// <summary>
    /// Unbinds and empties the panels first, and saves the grid layout while the grid still exists;
    /// base.Dispose runs last.
    /// </summary>
    protected override void Dispose(bool disposing) {
      UnbindManager();
      ClearSettingsPanel();
      ClearConstructPanel();
      if (!String.IsNullOrEmpty(PathForSaveFiltersGridLayout)) {
        filtersGrid.MainView.SaveLayoutToXml(PathForSaveFiltersGridLayout);
      }
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Методы - обработчики
    #region Для событий панели конструкции
    private void FiltersControl_Load(object sender, EventArgs e) {
      if (File.Exists(PathForSaveFiltersGridLayout)) {
        // ForceInitialize builds the grid and its views so the restored layout is applied to views
        // and columns that already exist.
        filtersGrid.ForceInitialize();
        filtersGrid.MainView.RestoreLayoutFromXml(PathForSaveFiltersGridLayout);
      }
    }
    #endregion

    #region Для событий панели доступных компонентов
    #region DragAndDrop
    /// <summary>
    /// Hooks only the icons present at call time, so it must run after the available panel is
    /// filled. Construct icons get their own DragOver in SubscribeToIcon.
    /// </summary>
    private void SubscribeDragAndDrop() {
      foreach (Control control in availableItemsPanel.Controls) {
        control.MouseDown += Control_MouseDown;
        control.DragOver += Control_DragOver;
      }
      availableItemsPanel.DragOver += Control_DragOver;
      constructPanel.DragOver += Control_DragOver;
      constructPanel.DragDrop += ConstructPanel_DragDrop;
    }

    /// <summary>
    /// Must run while the same icons are still in the panel, which is why UnbindManager calls it
    /// before the panel is cleared.
    /// </summary>
    private void UnsubscribeDragAndDrop() {
      foreach (Control control in availableItemsPanel.Controls) {
        control.MouseDown -= Control_MouseDown;
        control.DragOver -= Control_DragOver;
      }
      availableItemsPanel.DragOver -= Control_DragOver;
      constructPanel.DragOver -= Control_DragOver;
      constructPanel.DragDrop -= ConstructPanel_DragDrop;
    }

    private void Control_MouseDown(object sender, MouseEventArgs e) {
      var filterItemIcon = sender as FilterItemIcon;
      if (filterItemIcon != null) {
        // A disabled icon means its item is already in the edited filter, so no drag starts.
        if (!filterItemIcon.IconStateStatus) {
          return;
        }
        _draggingFilterItem = filterItemIcon.ParentFilterItem;
      }
      
      // When the sender is not an icon, the item from the previous press is dragged again.
      _draggingObjectType = _draggingFilterItem.GetType();
      DoDragDrop(_draggingFilterItem, DragDropEffects.Move);
    }

    private void Control_DragOver(object sender, DragEventArgs e) {
      bool dataPresent = e.Data.GetDataPresent(_draggingObjectType);
      e.Effect = dataPresent ? DragDropEffects.Move : DragDropEffects.None;
    }

    private void ConstructPanel_DragDrop(object sender, DragEventArgs e) {
      // The payload is the shared available item, so it is cloned and only the clone joins the
      // edited filter.
      var o = e.Data.GetData(_draggingObjectType);
      if (o != null) {
        FilterItem clone = (FilterItem) ((FilterItem) o).Clone();
        TryAddToConstruct(clone);
      }
      
    }
    #endregion
    #endregion
    #endregion

    #region Методы для общего использование
    /// <summary>
    /// Stores the manager (null to unbind), then rebuilds the available icons and the grid source.
    /// </summary>
    private void BindAndUpdate(FilterManager manager) {
      _filterManager = manager;
      UpdateAvailableItemsPanel();
      UpdateFilterList();
    }

    #region Доступные элементы
    private void UpdateAvailableItemsPanel() {
      availableItemsPanel.Controls.Clear();
      if (_filterManager == null) {
        return;
      }
      foreach (FilterItem filterItem in _filterManager.AvailableItems) {
        FilterItemIcon icon = filterItem.GetIconControl();
        toolTipController.SetTitle(icon, filterItem.Name);
        toolTipController.SetToolTip(icon, filterItem.Description);
        toolTipController.SetToolTipIconType(icon, ToolTipIconType.Hand);
     
        availableItemsPanel.Controls.Add(icon);
        // Insertion by Order: the icon is appended, then moved before the first icon with a larger
        // Order. With orders 1, 3, 5 and a new icon of order 4, the loop counts 1 and 3 and stops
        // at 5, so index 2 puts it between 3 and 5; equal orders keep the new icon after the older
        // ones.
        int index = 0;
        foreach (FilterItemIcon control in availableItemsPanel.Controls) {
          if (control.ParentFilterItem.Order > icon.ParentFilterItem.Order) {
            break;
          }
          index++;
        }
        availableItemsPanel.Controls.SetChildIndex(icon, index);
      }
    }

    private void UpdateAvailableIconsStatuses() {
      if (_editingFilter == null || _filterManager == null) {
        return;
      }
      foreach (FilterItem availableFilterItem in _filterManager.AvailableItems) {
        // An icon can be dragged only while its item is absent from the edited filter, which
        // blocks duplicates at drag time as well as in TryAddToConstruct.
        availableFilterItem.GetIconControl().IconStateStatus = !_editingFilter.Contains(availableFilterItem);
      }
    }
    #endregion

    #region Панель сборки
    /// <summary>
    /// Removes the old working copy's items and icons first, then starts an empty filter with no
    /// loaded baseline.
    /// </summary>
    private void CreateNewFilter() {
      ClearConstructPanel();
      _loadedFilter = null;
      _editingFilter = new Filter(){Name = NewFilterString};
      SetFilterNameToConstruct(_editingFilter.Name);
      UpdateConstructPanel();
      SetConstructPanelEnabled(true);
    }

    private void TryAddToConstruct(FilterItem item) {
      // Duplicates, by the filter's Contains check, are dropped silently.
      if (_editingFilter.Contains(item)) {
        return;
      }
      _editingFilter.Items.Add(item);
      
      FilterItemIcon filterIconControl = item.GetIconControl();
      // Construct icons show a close button and no hover animation.
      filterIconControl.IsShowClose = true;
      filterIconControl.IsHoverAnimate = false;
      constructPanel.Controls.Add(filterIconControl);
      // Same Order-based placement as in UpdateAvailableItemsPanel, so the construct panel stays
      // sorted whatever the drop order.
      int index = 0;
      foreach (FilterItemIcon control in constructPanel.Controls) {
        if (control.ParentFilterItem.Order > filterIconControl.ParentFilterItem.Order) {
          break;
        }
        index++;
      }
      constructPanel.Controls.SetChildIndex(filterIconControl, index);
      SubscribeToIcon(filterIconControl);
      // Disables the matching available icon, then refreshes the unsaved mark because the item
      // list changed.
      UpdateAvailableIconsStatuses();

      UpdateConstructPanel();
    }

    private void SetConstructPanelIsNewFilter(bool value) {
      // The suffix marks an unsaved filter in the construct caption; the EndsWith checks stop it
      // being added twice or removed when absent.
      var refSymbolForNewFilter = ProxyChecker2StringResources._не_сохранен;
      if (value) {
        // Flat style lets the DarkOrange border set in InitializeComponent show; the other branch
        // returns to the default look and feel.
        constructPanelHL.LookAndFeel.Style = LookAndFeelStyle.Flat;
        constructPanelHL.LookAndFeel.UseDefaultLookAndFeel = false;
        constructPanelHL.Appearance.Options.UseBorderColor = true;
        if (!gcConstruct.Text.EndsWith(refSymbolForNewFilter)) {
          gcConstruct.Text += refSymbolForNewFilter;
        }
        return;
      }

      constructPanelHL.LookAndFeel.Style = LookAndFeelStyle.Skin;
      constructPanelHL.LookAndFeel.UseDefaultLookAndFeel = true;
      if (gcConstruct.Text.EndsWith(refSymbolForNewFilter)) {
        // Replace removes every occurrence of the suffix, not only the trailing one.
        gcConstruct.Text = gcConstruct.Text.Replace(refSymbolForNewFilter, "");
      }
    }

    private void SetConstructPanelEnabled(bool enabled) {
      constructPanel.Enabled = enabled;
      if (enabled) {
        constructPanel.BackColor = Color.White;
      } else {
        constructPanel.BackColor = gcConstruct.BackColor;
      }
    }

    private void SetFilterNameToConstruct(string name) {
      // The caption becomes the construct text, a colon and the name; SetConstructPanelIsNewFilter
      // may then append the unsaved suffix.
      gcConstruct.Text = _groupConstructText + ": " + name;
    }

    private void DeselectAllIcons() {
      if (_editingFilter == null) {
        return;
      }
      // Does not validate, so callers run ValidateSelectedSettings before deselecting.
      foreach (FilterItem filterItem in _editingFilter.Items) {
        filterItem.GetIconControl().IsSelected = false;
      }
      ClearSettingsPanel();
    }

    private void FillConstructPanelForCurrentEditFilter() {
      if (_editingFilter != null) {
        // Used after a load: icons are added in the stored item order without the Order sort, and
        // each gets the close button and handlers like a dropped one.
        foreach (FilterItem filterItem in _editingFilter.Items) {
          FilterItemIcon icon = filterItem.GetIconControl();
          icon.IsShowClose = true;
          icon.IsHoverAnimate = false;
          constructPanel.Controls.Add(icon);
          SubscribeToIcon(icon);
          UpdateAvailableIconsStatuses();
        }
        UpdateConstructPanel();
      }
    }

    private void ConstructPanel_Click(object sender, EventArgs e) {
      // A click on empty space first saves the open settings; if they are invalid, the selection
      // and the red border stay so the user can correct them.
      if (!ValidateSelectedSettings()) {
        return;  
      }
      UpdateConstructPanel();
      DeselectAllIcons();
    }

    private void ClearConstructPanel() {
      if (_editingFilter != null) {
        // Each DeleteFilterItem removes the first item, so index 0 points at the next one until
        // the list is empty.
        while (_editingFilter.Items.Count > 0) {
          DeleteFilterItem(_editingFilter.Items[0]);
        }
      }
      UpdateConstructPanel();
    }

    private bool SaveNewFilter() {
      // The selected icon's settings are written to its item first, so the saved clone holds them.
      if (_filterManager == null || !ValidateSelectedSettings()) {
        return false;
      }
      // The ".+" regex makes the dialog reject an empty name.
      SimpleDialog dialog =
        new SimpleDialog(ProxyChecker2StringResources.сохранить, _editingFilter.Name) {
          ValidationRegexp = RegexStorage.Instance.GetRegex(".+"),
          ErrorText = ProxyChecker2StringResources.имя_не_может_быть_пустым
        };
      if (dialog.ShowDialog() != DialogResult.OK) {
        return false;
      }
      // Re-prompts until the name is not used by a stored filter; Cancel at any prompt leaves the
      // manager and the filter name untouched.
      while (_filterManager.ContainsFilterName(dialog.EditText)) {
        XtraMessageBox.Show(ProxyChecker2StringResources.такое_имя_уже_существует, ProxyChecker2StringResources.ошибка_сохранения_фильтра, MessageBoxButtons.OK,
          MessageBoxIcon.Error);
        if (dialog.ShowDialog() != DialogResult.OK) {
          return false;
        }
      }
      _editingFilter.Name = dialog.EditText;
      // Two separate clones, so both the manager's entry and the new baseline stay apart from
      // later edits to _editingFilter.
      _filterManager.Filters.Add((Filter)_editingFilter.Clone());
      _loadedFilter = (Filter)_editingFilter.Clone();
      SetFilterNameToConstruct(_editingFilter.Name);
      UpdateFilterList();
      return true;
    }

    private void SaveFilter() {
      if (_filterManager == null) {
        return;
      }
      // Stays -1 when no stored filter matches the baseline, for example after it was deleted from
      // the list.
      Int32 index = -1;
      for (int i = 0; i < _filterManager.Filters.Count; i++) {
        // Filter's == compares name and items, so the clone in _loadedFilter finds its stored
        // entry; with no match the filter is saved as new.
        if (_filterManager.Filters[i] == _loadedFilter) {
          index = i;
          break;
        }
      }

      if (index == -1) {
        SaveNewFilter();
        return;
      }
      _filterManager.Filters[index] = (Filter)_editingFilter.Clone();
      // The replaced entry is stored switched off, so it must be enabled again in the grid, which
      // runs the deletion check in FiltersGridView_CellValueChanging.
      _filterManager.Filters[index].IsEnabled = false;
      _loadedFilter = (Filter)_editingFilter.Clone();
      SetFilterNameToConstruct(_editingFilter.Name);
      UpdateFilterList();
      // Reapplies the filters to the alive list, since the replaced entry was switched off.
      GlobalManager.PCManager.ReApplyFiltersToAliveList();
    }

    private void UpdateConstructPanel() {
      // Filter's == compares name and items, so after a load or save the two clones are equal
      // until an edit changes the name or an item.
      bool isNewFilter = _editingFilter != _loadedFilter;
      SetConstructPanelIsNewFilter(isNewFilter);
    }
    #endregion

    #region Иконки фильтров в панели сборки
    /// <summary>
    /// Construct icons answer DragOver the same way as the panel beneath them.
    /// </summary>
    private void SubscribeToIcon(FilterItemIcon icon) {
      icon.ClickEvent += IconInConstructPanelClickEvent;
      icon.CloseClickEvent += IconInConstructPanelCloseClickEvent;
      icon.DragOver += Control_DragOver;
    }

    private void UnsubscribeToIcon(FilterItemIcon icon) {
      icon.ClickEvent -= IconInConstructPanelClickEvent;
      icon.CloseClickEvent -= IconInConstructPanelCloseClickEvent;
      icon.DragOver -= Control_DragOver;
    }

    /// <summary>
    /// Order matters: the settings panel is cleared while the icon still reports IsSelected,
    /// handlers are detached before the icon is disposed, and the available icon is re-enabled once
    /// the item is gone.
    /// </summary>
    private void DeleteFilterItem(FilterItem filterItem) {
      FilterItemIcon icon = filterItem.GetIconControl();
      if (icon.IsSelected) {
        ClearSettingsPanel();
      }
      UnsubscribeToIcon(icon);
      _editingFilter.Items.Remove(filterItem);
      UpdateAvailableIconsStatuses();
      UpdateConstructPanel();
      icon.Dispose();
    }

    private void IconInConstructPanelClickEvent(object sender, EventArgs e) {
      FilterItemIcon icon = (FilterItemIcon)sender;
      FilterItem filterItem = icon.ParentFilterItem;
      // Switching the selection is refused while the current settings are invalid.
      if (!ValidateSelectedSettings()) {
        return;
      }
      UpdateConstructPanel();
      DeselectAllIcons();
      icon.IsSelected = true;
      ShowFilterItemInSettingsPanel(filterItem);
    }

    private void IconInConstructPanelCloseClickEvent(object sender, EventArgs e) {
      FilterItemIcon icon = (FilterItemIcon)sender;
      DeleteFilterItem(icon.ParentFilterItem);
    }
    #endregion

    #region Панель настроек
    private void SetFilterItemNameToSettings(string name) {
      gcSettings.Text = _groupSettingsText + ": " + name;
    }

    private void ShowFilterItemInSettingsPanel(FilterItem filterItem) {
      // Only one settings control is shown at a time; ValidateSelectedSettings relies on it being
      // Controls[0].
      settingsPanel.Controls.Clear();
      // The control must implement IFilterItemSettings; old errors are cleared before it is shown.
      Control control = filterItem.CetSettingsControl();
      ((IFilterItemSettings) control).ClearErrors();
      settingsPanel.Controls.Add(control);
      SetFilterItemNameToSettings(filterItem.Name);
    }

    private void ClearSettingsPanel() {
      settingsPanel.Controls.Clear();
      gcSettings.Text = _groupSettingsText;
      // Clearing also resets the border to the valid look.
      SetSettingsPanelIsValid(true);
    }

    /// <summary>
    /// Returns true when no settings are open; otherwise SaveSettingsToItem both validates and
    /// writes the values, and a false result switches the panel border to its red flat style.
    /// </summary>
    private bool ValidateSelectedSettings() {
      if (settingsPanel.Controls.Count > 0) {
        if (((IFilterItemSettings) settingsPanel.Controls[0]).SaveSettingsToItem()) {
          SetSettingsPanelIsValid(true);
          return true;
        }
        SetSettingsPanelIsValid(false);
        
        return false;
      }
      SetSettingsPanelIsValid(true);
      // With nothing selected, the caption becomes the bare settings text followed by ": ".
      SetFilterItemNameToSettings("");
      return true;
    }

    private void SetSettingsPanelIsValid(bool value) {
      if (!value) {
        settingsPanelHL.LookAndFeel.Style = LookAndFeelStyle.Flat;
        settingsPanelHL.LookAndFeel.UseDefaultLookAndFeel = false;
        settingsPanelHL.Appearance.Options.UseBorderColor = true;
        return;
      }

      settingsPanelHL.LookAndFeel.Style = LookAndFeelStyle.Skin;
      settingsPanelHL.LookAndFeel.UseDefaultLookAndFeel = true;
    }
    #endregion

    private void UpdateFilterList() {
      // A plain object as the source leaves the grid empty when no manager is bound.
      filtersGrid.DataSource = _filterManager == null ? new object() : _filterManager.Filters;
      filtersGrid.RefreshDataSource();
      filtersGridView.RefreshData();
      // gridView1 is the detail view listing each filter's Items, so it is refreshed too.
      gridView1.RefreshData();
    }

    private Filter GetSelectedFilter() {
      // Only the first selected row counts; GetDataSourceRowIndex maps the view handle to the list
      // index, so sorting the grid does not change which filter is returned. The stored instance
      // is returned, not a copy.
      Int32[] rowHandles = filtersGridView.GetSelectedRows();
      if (rowHandles.Length == 0) {
        return null;
      }
      List<Filter> list = filtersGrid.DataSource as List<Filter>;
      return list[filtersGridView.GetDataSourceRowIndex(rowHandles[0])];
    }

    private void FiltersGridView_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e) {
      // Names must be non-empty and unique; a name equal to the row's current name passes, since
      // ContainsFilterName would find the row itself.
      if (filtersGridView.FocusedColumn.Name == "colName") {
        String name = e.Value as String;
        if (String.IsNullOrEmpty(name)) {
          e.Valid = false;
          e.ErrorText = ProxyChecker2StringResources.имя_не_может_быть_пустым;
          return;
        }
        if (_filterManager.ContainsFilterName(name)) {
          Int32 dataSourceIndex = filtersGridView.GetDataSourceRowIndex(filtersGridView.FocusedRowHandle);
          if (_filterManager.Filters[dataSourceIndex].Name != name) {
            e.Valid = false;
            e.ErrorText = ProxyChecker2StringResources.такое_имя_уже_существует;
          }
        }
      }
    }

    private void FiltersGridView_CellValueChanging(object sender, CellValueChangedEventArgs e) {
      // Only the enable checkbox is handled, before the new value is committed to the filter.
      if (e.Column.Name == "colIsEnabled") {
        Boolean isEnabled = (Boolean) e.Value;
        Int32 dataSourceIndex = filtersGridView.GetDataSourceRowIndex(e.RowHandle);
        Filter filter = _filterManager.Filters[dataSourceIndex];
        // Switching a filter on first counts the proxies it would delete, under a splash;
        // switching it off skips this.
        if (isEnabled) {
          Int32 result;
          using (var splash = new Splash(ProxyChecker2StringResources.подождите, true)) {
            result = GlobalManager.NewDataManager.GetCountOfProxyWillDeletedWhenApply(new List<Filter>(new[] {filter}), null);
          }
          // With, say, 12 proxies to delete, the prompt shows 12. Yes deletes them and flags
          // PPManager to rebuild its proxy ids; No closes the editor and leaves IsEnabled
          // unchanged.
          if (result > 0) {
            if (XtraMessageBox.Show(
                  string.Format(ProxyChecker2StringResources.будет_удалено_0_прокси_продолжить, result),
                  ProxyChecker2StringResources.применение_фильтра,
                  MessageBoxButtons.YesNo,
                  MessageBoxIcon.Information
                ) == DialogResult.Yes
            ) {
              using (var splash = new Splash(ProxyChecker2StringResources.удаление, true)) {
                GlobalManager.NewDataManager.DeleteProxiesForFilters(new List<Filter>(new[] {filter}), null);
              }

              GlobalManager.PPManager.IsNeedReinitProxyIds = true;
            }
            else {
              filtersGridView.HideEditor();
              return;
            }
          }
        }
        // Reached when disabling, when nothing would be deleted, or after the deletion was
        // accepted.
        filter.IsEnabled = isEnabled;
        filtersGridView.RefreshData();
        // Filters are reapplied only when one was switched on.
        if (filter.IsEnabled) {
          GlobalManager.PCManager.ReApplyFiltersToAliveList();
        }
      }
    }

    private void FiltersGridView_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e) {
      // Shows the error text from ValidatingEditor in a window and closes the editor, dropping the
      // rejected value.
      e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.DisplayError;
      e.WindowCaption = ProxyChecker2StringResources.ошибка_изменения_значения;
      filtersGridView.HideEditor();
    }
    #endregion

    #region Методы доступные извне
    /// <summary>
    /// Binding comes before SubscribeDragAndDrop because BindAndUpdate recreates the available
    /// icons that get hooked.
    /// </summary>
    public void BindToManager(FilterManager manager) {
      if (manager == null) {
        throw new ArgumentNullException("manager");
      }
      BindAndUpdate(manager);
      SubscribeDragAndDrop();
    }

    public void UnbindManager() {
      // Handlers are removed while the icons are still in the panel, before BindAndUpdate(null)
      // clears it.
      UnsubscribeDragAndDrop();
      BindAndUpdate(null);
    }

    public void FilterNewClick() {
      // Asks only when the working copy differs from the baseline and has items. Yes saves it as a
      // new filter, No discards it, and Cancel keeps it.
      if (_editingFilter != _loadedFilter && _editingFilter.Items.Count > 0) {
        DialogResult dialogResult = XtraMessageBox.Show(
          String.Format(ProxyChecker2StringResources.сохранить_0, _editingFilter.Name),
          Text,
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Question
          );
        if (dialogResult == DialogResult.Cancel) {
          return;
        }
        if (dialogResult == DialogResult.Yes && !SaveNewFilter()) {
          return;
        }
      }
      CreateNewFilter();
    }

    public void FilterSaveClick() {
      if (!ValidateSelectedSettings()) {
        return;
      }
      // An empty filter is never saved. An unchanged loaded filter returns without touching the
      // caption, a changed one replaces its stored entry, and a never-saved one goes through
      // SaveNewFilter.
      if (_editingFilter != null && _editingFilter.Items.Count > 0) {
        if (_loadedFilter != null) {
          if (_editingFilter != _loadedFilter) {
            SaveFilter();
          }
          else {
            return;
          }
        }
        else {
          SaveNewFilter();
        }
        UpdateConstructPanel();
      }
    }

    public void FilterClearClick() {
      ClearConstructPanel();
      UpdateConstructPanel();
    }

    public void LoadFilterListClick(){
      var filter = this.GetSelectedFilter();
      // Nothing happens when no row is selected, or when the selected filter is already loaded and
      // unedited.
      if (filter == null || (filter == _loadedFilter && _editingFilter == _loadedFilter)) {
        return;
      }
      if (_editingFilter != _loadedFilter && _editingFilter.Items.Count > 0) {
        DialogResult dialogResult = XtraMessageBox.Show(
          String.Format(ProxyChecker2StringResources.сохранить_0, _editingFilter.Name),
          Text,
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Question
          );
        if (dialogResult == DialogResult.Cancel) {
          return;
        }
        if (dialogResult == DialogResult.Yes && !SaveNewFilter()) {
          return;
        }
      }
      ClearConstructPanel();
      // Both copies come from the stored filter, so edits never reach the manager's entry until
      // saved.
      _loadedFilter = (Filter) filter.Clone();
      _editingFilter = (Filter) filter.Clone();
      SetFilterNameToConstruct(_editingFilter.Name);
      FillConstructPanelForCurrentEditFilter();
      SetConstructPanelEnabled(true);
    }

    public void DeleteListClick() {
      var filter = this.GetSelectedFilter();
      if (_filterManager == null || filter == null) {
        return;
      }
      _filterManager.Filters.Remove(filter);
      UpdateFilterList();
      // When the deleted filter was the loaded one, the construct panel is emptied and disabled
      // until New or Load is used.
      if (filter == _loadedFilter) {
        ClearSettingsPanel();
        ClearConstructPanel();
        // ClearConstructPanel may have set the unsaved mark, so it is reset here.
        SetConstructPanelIsNewFilter(false);
        SetConstructPanelEnabled(false);
        _loadedFilter = null;
        _editingFilter = null;
        UpdateConstructPanel();
      }
    }
    #endregion

    #region Компоненты
    /// <summary>
    /// Controls created below; filtersGridView is the main grid view and gridView1 its detail
    /// level.
    /// </summary>
    private IContainer components;
    private SplitContainerControl splitContainerControl1;
    private GroupControl groupFilters;
    private FlowLayoutPanel availableItemsPanel;
    private FlowLayoutPanel constructPanel;
    private DevExpress.XtraGrid.GridControl filtersGrid;
    private DevExpress.XtraGrid.Views.Grid.GridView filtersGridView;
    private PanelControl settingsPanelHL;
    private ToolTipController toolTipController;
    private PanelControl settingsPanel;
    private BindingSource filterManagerBindingSource;
    private DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1;
    private TableLayoutPanel tableLayoutPanel1;
    private GroupControl groupElements;
    private GroupControl gcConstruct;
    private PanelControl constructPanelHL;
    private GroupControl gcSettings;
    private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
    private DevExpress.XtraGrid.Columns.GridColumn colName1;
    private DevExpress.XtraGrid.Columns.GridColumn colSummary;
    private DevExpress.XtraGrid.Columns.GridColumn colName;
    private DevExpress.XtraGrid.Columns.GridColumn colItemsToString;
    private DevExpress.XtraGrid.Columns.GridColumn colFilterLabels;
    private DevExpress.XtraGrid.Columns.GridColumn colIsEnabled;

    /// <summary>
    /// Builds a vertical split: the upper part holds the available components and, below them,
    /// construct and settings side by side; the lower part holds the filter grid. The main view
    /// lists Name, ItemsToString, FilterLabels and IsEnabled, and a detail level on the Items
    /// relation shows each item's Name and Summary. Only IsEnabled can be edited.
    /// </summary>
    private void InitializeComponent() {
      DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
      gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
      colName1 = new DevExpress.XtraGrid.Columns.GridColumn();
      colSummary = new DevExpress.XtraGrid.Columns.GridColumn();
      filtersGrid = new DevExpress.XtraGrid.GridControl();
      filterManagerBindingSource = new BindingSource();
      filtersGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
      colName = new DevExpress.XtraGrid.Columns.GridColumn();
      colItemsToString = new DevExpress.XtraGrid.Columns.GridColumn();
      colFilterLabels = new DevExpress.XtraGrid.Columns.GridColumn();
      colIsEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
      layoutView1 = new DevExpress.XtraGrid.Views.Layout.LayoutView();
      splitContainerControl1 = new SplitContainerControl();
      groupElements = new GroupControl();
      availableItemsPanel = new FlowLayoutPanel();
      tableLayoutPanel1 = new TableLayoutPanel();
      gcSettings = new GroupControl();
      settingsPanelHL = new PanelControl();
      settingsPanel = new PanelControl();
      gcConstruct = new GroupControl();
      constructPanelHL = new PanelControl();
      constructPanel = new FlowLayoutPanel();
      groupFilters = new GroupControl();
      toolTipController = new ToolTipController();
      ((ISupportInitialize)gridView1).BeginInit();
      ((ISupportInitialize)filtersGrid).BeginInit();
      ((ISupportInitialize)filterManagerBindingSource).BeginInit();
      ((ISupportInitialize)filtersGridView).BeginInit();
      ((ISupportInitialize)layoutView1).BeginInit();
      ((ISupportInitialize)splitContainerControl1).BeginInit();
      splitContainerControl1.SuspendLayout();
      ((ISupportInitialize)groupElements).BeginInit();
      groupElements.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      ((ISupportInitialize)gcSettings).BeginInit();
      gcSettings.SuspendLayout();
      ((ISupportInitialize)settingsPanelHL).BeginInit();
      settingsPanelHL.SuspendLayout();
      ((ISupportInitialize)settingsPanel).BeginInit();
      ((ISupportInitialize)gcConstruct).BeginInit();
      gcConstruct.SuspendLayout();
      ((ISupportInitialize)constructPanelHL).BeginInit();
      constructPanelHL.SuspendLayout();
      ((ISupportInitialize)groupFilters).BeginInit();
      groupFilters.SuspendLayout();
      SuspendLayout();

      gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {colName1, colSummary});
      gridView1.DetailTabHeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Top;
      gridView1.GridControl = filtersGrid;
      gridView1.Name = "gridView1";
      gridView1.OptionsCustomization.AllowGroup = false;
      gridView1.OptionsView.RowAutoHeight = true;
      gridView1.OptionsView.ShowColumnHeaders = false;
      gridView1.OptionsView.ShowGroupPanel = false;
      gridView1.OptionsView.ShowVertLines = false;

      colName1.FieldName = "Name";
      colName1.MinWidth = 100;
      colName1.Name = "colName1";
      colName1.OptionsColumn.AllowEdit = false;
      colName1.OptionsColumn.AllowFocus = false;
      colName1.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colName1.OptionsColumn.AllowIncrementalSearch = false;
      colName1.OptionsColumn.AllowSort = DefaultBoolean.False;
      colName1.OptionsColumn.FixedWidth = true;
      colName1.OptionsColumn.ReadOnly = true;
      colName1.OptionsColumn.ShowCaption = false;
      colName1.OptionsColumn.ShowInCustomizationForm = false;
      colName1.OptionsColumn.TabStop = false;
      colName1.Visible = true;
      colName1.VisibleIndex = 0;
      colName1.Width = 100;

      colSummary.FieldName = "Summary";
      colSummary.Name = "colSummary";
      colSummary.OptionsColumn.AllowEdit = false;
      colSummary.OptionsColumn.AllowFocus = false;
      colSummary.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colSummary.OptionsColumn.AllowIncrementalSearch = false;
      colSummary.OptionsColumn.AllowSort = DefaultBoolean.False;
      colSummary.OptionsColumn.ReadOnly = true;
      colSummary.OptionsColumn.ShowCaption = false;
      colSummary.OptionsColumn.ShowInCustomizationForm = false;
      colSummary.OptionsColumn.TabStop = false;
      colSummary.Visible = true;
      colSummary.VisibleIndex = 1;

      filtersGrid.DataMember = "Filters";
      filtersGrid.DataSource = filterManagerBindingSource;
      filtersGrid.Dock = DockStyle.Fill;
      gridLevelNode1.LevelTemplate = gridView1;
      gridLevelNode1.RelationName = "Items";
      filtersGrid.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {gridLevelNode1});
      filtersGrid.Location = new Point(2, 24);
      filtersGrid.MainView = filtersGridView;
      filtersGrid.Name = "filtersGrid";
      filtersGrid.Size = new Size(829, 241);
      filtersGrid.TabIndex = 0;
      filtersGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {filtersGridView, layoutView1, gridView1});

      filterManagerBindingSource.DataSource = typeof(FilterManager);

      filtersGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {colName, colItemsToString, colFilterLabels, colIsEnabled});
      filtersGridView.GridControl = filtersGrid;
      filtersGridView.Name = "filtersGridView";
      filtersGridView.OptionsDetail.AllowZoomDetail = false;
      filtersGridView.OptionsDetail.ShowDetailTabs = false;
      filtersGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      filtersGridView.OptionsView.ShowGroupPanel = false;
      filtersGridView.OptionsView.ShowVertLines = false;

      colName.Caption = ProxyChecker2StringResources.имя;
      colName.FieldName = "Name";
      colName.Name = "colName";
      colName.OptionsColumn.AllowEdit = false;
      colName.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colName.OptionsColumn.AllowIncrementalSearch = false;
      colName.OptionsColumn.AllowMerge = DefaultBoolean.False;
      colName.OptionsColumn.AllowMove = false;
      colName.OptionsColumn.AllowShowHide = false;
      colName.OptionsColumn.AllowSort = DefaultBoolean.True;
      colName.OptionsFilter.AllowAutoFilter = false;
      colName.OptionsFilter.AllowFilter = false;
      colName.Visible = true;
      colName.VisibleIndex = 0;
      colName.Width = 202;

      colItemsToString.Caption = ProxyChecker2StringResources.компоненты;
      colItemsToString.FieldName = "ItemsToString";
      colItemsToString.Name = "colItemsToString";
      colItemsToString.OptionsColumn.AllowEdit = false;
      colItemsToString.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colItemsToString.OptionsColumn.AllowIncrementalSearch = false;
      colItemsToString.OptionsColumn.AllowMerge = DefaultBoolean.False;
      colItemsToString.OptionsColumn.AllowMove = false;
      colItemsToString.OptionsColumn.AllowShowHide = false;
      colItemsToString.OptionsColumn.AllowSort = DefaultBoolean.True;
      colItemsToString.OptionsColumn.ReadOnly = true;
      colItemsToString.OptionsFilter.AllowAutoFilter = false;
      colItemsToString.OptionsFilter.AllowFilter = false;
      colItemsToString.Visible = true;
      colItemsToString.VisibleIndex = 1;
      colItemsToString.Width = 360;

      colFilterLabels.Caption = ProxyChecker2StringResources.метки;
      colFilterLabels.FieldName = "FilterLabels";
      colFilterLabels.Name = "colFilterLabels";
      colFilterLabels.OptionsColumn.AllowEdit = false;
      colFilterLabels.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colFilterLabels.OptionsColumn.AllowIncrementalSearch = false;
      colFilterLabels.OptionsColumn.AllowMerge = DefaultBoolean.False;
      colFilterLabels.OptionsColumn.AllowMove = false;
      colFilterLabels.OptionsColumn.AllowShowHide = false;
      colFilterLabels.OptionsColumn.AllowSort = DefaultBoolean.True;
      colFilterLabels.OptionsColumn.ReadOnly = true;
      colFilterLabels.OptionsFilter.AllowAutoFilter = false;
      colFilterLabels.OptionsFilter.AllowFilter = false;
      colFilterLabels.Visible = true;
      colFilterLabels.VisibleIndex = 2;
      colFilterLabels.Width = 165;

      colIsEnabled.Caption = ProxyChecker2StringResources.включить;
      colIsEnabled.FieldName = "IsEnabled";
      colIsEnabled.Name = "colIsEnabled";
      colIsEnabled.OptionsColumn.AllowGroup = DefaultBoolean.False;
      colIsEnabled.OptionsColumn.AllowIncrementalSearch = false;
      colIsEnabled.OptionsColumn.AllowMerge = DefaultBoolean.False;
      colIsEnabled.OptionsColumn.AllowMove = false;
      colIsEnabled.OptionsColumn.AllowShowHide = false;
      colIsEnabled.OptionsColumn.AllowSort = DefaultBoolean.True;
      colIsEnabled.OptionsFilter.AllowAutoFilter = false;
      colIsEnabled.OptionsFilter.AllowFilter = false;
      colIsEnabled.Visible = true;
      colIsEnabled.VisibleIndex = 3;
      colIsEnabled.Width = 81;

      layoutView1.GridControl = filtersGrid;
      layoutView1.Name = "layoutView1";
      layoutView1.TemplateCard = null;

      splitContainerControl1.Dock = DockStyle.Fill;
      splitContainerControl1.Horizontal = false;
      splitContainerControl1.Location = new Point(0, 0);
      splitContainerControl1.Name = "splitContainerControl1";
      splitContainerControl1.Panel1.Controls.Add(groupElements);
      splitContainerControl1.Panel1.Controls.Add(tableLayoutPanel1);
      splitContainerControl1.Panel1.MinSize = 150;
      splitContainerControl1.Panel1.Text = "Panel1";
      splitContainerControl1.Panel2.Controls.Add(groupFilters);
      splitContainerControl1.Panel2.MinSize = 100;
      splitContainerControl1.Panel2.Padding = new Padding(1);
      splitContainerControl1.Panel2.Text = "Panel2";
      splitContainerControl1.Size = new Size(835, 565);
      splitContainerControl1.SplitterPosition = 290;
      splitContainerControl1.TabIndex = 0;
      splitContainerControl1.Text = "splitContainerControl1";

      groupElements.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      groupElements.CaptionImage = Properties.Resources.FilterControl_ItemsList_title;
      groupElements.Controls.Add(availableItemsPanel);
      groupElements.Location = new Point(1, 1);
      groupElements.Name = "groupElements";
      groupElements.Size = new Size(833, 106);
      groupElements.TabIndex = 9;
      groupElements.Text = ProxyChecker2StringResources.доступные_компоненты_для_фильтра;
      toolTipController.SetToolTip(groupElements, ProxyChecker2StringResources.перетащите_компонент_на_панель_сб);

      availableItemsPanel.AllowDrop = true;
      availableItemsPanel.AutoScroll = true;
      availableItemsPanel.BackColor = Color.Transparent;
      availableItemsPanel.Dock = DockStyle.Fill;
      availableItemsPanel.Location = new Point(2, 24);
      availableItemsPanel.Name = "availableItemsPanel";
      availableItemsPanel.Size = new Size(829, 80);
      availableItemsPanel.TabIndex = 0;
      toolTipController.SetToolTip(availableItemsPanel, ProxyChecker2StringResources.перетащите_компоненты_на_панель_с);

      tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tableLayoutPanel1.ColumnCount = 2;
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.Controls.Add(gcSettings, 1, 0);
      tableLayoutPanel1.Controls.Add(gcConstruct, 0, 0);
      tableLayoutPanel1.Location = new Point(0, 108);
      tableLayoutPanel1.Margin = new Padding(0);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 1;
      tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.Size = new Size(835, 185);
      tableLayoutPanel1.TabIndex = 8;

      gcSettings.CaptionImage = Properties.Resources.FilterControl_SettingsPanel_title;
      gcSettings.Controls.Add(settingsPanelHL);
      gcSettings.Dock = DockStyle.Fill;
      gcSettings.Location = new Point(418, 1);
      gcSettings.Margin = new Padding(1);
      gcSettings.Name = "gcSettings";
      gcSettings.Size = new Size(416, 183);
      gcSettings.TabIndex = 0;
      gcSettings.Text = ProxyChecker2StringResources.свойства_компонента;

      settingsPanelHL.Appearance.BorderColor = Color.FromArgb(255, 128, 128);
      settingsPanelHL.Appearance.Options.UseBorderColor = true;
      settingsPanelHL.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
      settingsPanelHL.Controls.Add(settingsPanel);
      settingsPanelHL.Dock = DockStyle.Fill;
      settingsPanelHL.Location = new Point(2, 24);
      settingsPanelHL.Name = "settingsPanelHL";
      settingsPanelHL.Padding = new Padding(3);
      settingsPanelHL.Size = new Size(412, 157);
      settingsPanelHL.TabIndex = 0;

      settingsPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      settingsPanel.Dock = DockStyle.Fill;
      settingsPanel.Location = new Point(5, 5);
      settingsPanel.Name = "settingsPanel";
      settingsPanel.Size = new Size(402, 147);
      settingsPanel.TabIndex = 0;
      toolTipController.SetToolTip(settingsPanel, ProxyChecker2StringResources.здесь_отображаются_свойства_выбра);

      gcConstruct.CaptionImage = Properties.Resources.FilterControl_ConstructPanel_title;
      gcConstruct.Controls.Add(constructPanelHL);
      gcConstruct.Dock = DockStyle.Fill;
      gcConstruct.Location = new Point(1, 1);
      gcConstruct.Margin = new Padding(1);
      gcConstruct.Name = "gcConstruct";
      gcConstruct.Size = new Size(415, 183);
      gcConstruct.TabIndex = 0;
      gcConstruct.Text = ProxyChecker2StringResources.панель_сборки;
      toolTipController.SetToolTip(gcConstruct, ProxyChecker2StringResources.перетащите_сюда_доступные_компоне);

      constructPanelHL.Appearance.BackColor = Color.Transparent;
      constructPanelHL.Appearance.BackColor2 = Color.Transparent;
      constructPanelHL.Appearance.BorderColor = Color.DarkOrange;
      constructPanelHL.Appearance.Options.UseBackColor = true;
      constructPanelHL.Appearance.Options.UseBorderColor = true;
      constructPanelHL.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
      constructPanelHL.Controls.Add(constructPanel);
      constructPanelHL.Dock = DockStyle.Fill;
      constructPanelHL.Location = new Point(2, 24);
      constructPanelHL.LookAndFeel.Style = LookAndFeelStyle.Flat;
      constructPanelHL.Name = "constructPanelHL";
      constructPanelHL.Padding = new Padding(3);
      constructPanelHL.Size = new Size(411, 157);
      constructPanelHL.TabIndex = 5;

      constructPanel.AllowDrop = true;
      constructPanel.AutoScroll = true;
      constructPanel.BackColor = Color.Transparent;
      constructPanel.Dock = DockStyle.Fill;
      constructPanel.Location = new Point(5, 5);
      constructPanel.Margin = new Padding(0);
      constructPanel.Name = "constructPanel";
      constructPanel.Size = new Size(401, 147);
      constructPanel.TabIndex = 0;
      toolTipController.SetToolTip(constructPanel, ProxyChecker2StringResources.перетащите_сюда_доступные_компоне);

      groupFilters.CaptionImage = Properties.Resources.FilterControl_FiltersList_title;
      groupFilters.Controls.Add(filtersGrid);
      groupFilters.Dock = DockStyle.Fill;
      groupFilters.Location = new Point(1, 1);
      groupFilters.Margin = new Padding(1);
      groupFilters.Name = "groupFilters";
      groupFilters.Size = new Size(833, 267);
      groupFilters.TabIndex = 2;
      groupFilters.Text = ProxyChecker2StringResources.список_фильтров;

      AutoScaleMode = AutoScaleMode.None;
      Controls.Add(splitContainerControl1);
      Name = "FiltersControl";
      Size = new Size(835, 565);
      ((ISupportInitialize)gridView1).EndInit();
      ((ISupportInitialize)filtersGrid).EndInit();
      ((ISupportInitialize)filterManagerBindingSource).EndInit();
      ((ISupportInitialize)filtersGridView).EndInit();
      ((ISupportInitialize)layoutView1).EndInit();
      ((ISupportInitialize)splitContainerControl1).EndInit();
      splitContainerControl1.ResumeLayout(false);
      ((ISupportInitialize)groupElements).EndInit();
      groupElements.ResumeLayout(false);
      tableLayoutPanel1.ResumeLayout(false);
      ((ISupportInitialize)gcSettings).EndInit();
      gcSettings.ResumeLayout(false);
      ((ISupportInitialize)settingsPanelHL).EndInit();
      settingsPanelHL.ResumeLayout(false);
      ((ISupportInitialize)settingsPanel).EndInit();
      ((ISupportInitialize)gcConstruct).EndInit();
      gcConstruct.ResumeLayout(false);
      ((ISupportInitialize)constructPanelHL).EndInit();
      constructPanelHL.ResumeLayout(false);
      ((ISupportInitialize)groupFilters).EndInit();
      groupFilters.ResumeLayout(false);
      ResumeLayout(false);
    }
    #endregion
  }
}
