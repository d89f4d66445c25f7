/*
 * Shows the rows of the shared DataFile.Instance in a DataGrid named list and connects the add,
 * edit, cut, copy, paste, delete and zoom commands to it. Each row is a List<DataValue>.
 * FillColumns binds each grid column to the cell at its header's index in Headers, so hidden
 * headers leave gaps in the indexes the columns use. Copy and cut store row references in a
 * private clipboard, and paste clones them into new rows. After an edit, setRowToolTip rebuilds
 * that row's tooltip from its realized cells, which the DataGridExtensions helpers find by
 * scrolling them into view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using System.Globalization;

namespace BelviLin
{
  public partial class ContentControl : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Records whether the last Copy came from a cut, so OnPaste knows to remove the source row
    /// from Rows.
    /// </summary>
    private bool _cutting = false;
    /// <summary>
    /// Holds references to the selected row lists, not copies; cloning happens at paste time.
    /// </summary>
    private List<object> clipboard = new List<object>();

    public void CanAdd(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    public void OnAdd(object sender, ExecutedRoutedEventArgs e)
    {
      // Commits any pending grid edit before the dialog changes the data; the result is only
      // logged to the console.
      bool editCommitted = list.CommitEdit();
      Console.WriteLine("list.CommitEdit() " + editCommitted.ToString());
      // The dialog works on DataFile.Instance directly, and the grid is refreshed only when it
      // returns true.
      bool? dialogResult = EditRowControl.ShowDialog(DataFile.Instance);
      if (dialogResult.HasValue && dialogResult.Value)
      {
        list.Items.Refresh();
        // Selects the last grid row, scrolls it into view and rebuilds its tooltip.
        list.SelectedIndex = list.Items.Count - 1;
        list.ScrollIntoView(list.SelectedItem);
        setRowToolTip(list.SelectedIndex);
      }
    }

    private void Copy(bool cutting)
    {
      _cutting = cutting;
      // Each copy replaces the previous clipboard contents, in the order of SelectedItems.
      clipboard.Clear();
      foreach (var item in list.SelectedItems) clipboard.Add(item);
    }

    public void CanCut(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = list.SelectedItems.Count > 0;
    }
    public void OnCut(object sender, ExecutedRoutedEventArgs e)
    {
      Copy(true);
      Delete();
    }

    public void CanCopy(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = list.SelectedItems.Count > 0;
    }
    public void OnCopy(object sender, ExecutedRoutedEventArgs e)
    {
      Copy(false);
    }

    public void CanPaste(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = clipboard.Count > 0;
    }
    public void OnPaste(object sender, ExecutedRoutedEventArgs e)
    {
      // New rows go at index + selectedCount, capped at Rows.Count. For example, SelectedIndex 2
      // with 3 rows selected inserts at 5. With no selection, index -1 becomes 0 and selectedCount
      // is 0, so rows go to the top.
      int index = list.SelectedIndex;
      int selectedCount = list.SelectedItems.Count;
      if (index < 0) index = 0;
      list.SelectedItems.Clear();
      // Inserting every item at the same position reverses them, so the clipboard is reversed
      // first and restored afterwards for later pastes. For example, [A,B] becomes [B,A]; B is
      // inserted at 5, then A at 5 pushes B to 6, which gives A,B.
      clipboard.Reverse();
      foreach (var item in clipboard)
      {
        if (item is List<DataValue>)
        {
          var srcItem = item as List<DataValue>;
          var copyItem = new List<DataValue>();
          // Each cell becomes a new DataValue holding a cloned string, so editing the pasted row
          // leaves the source untouched. Null data becomes an empty string.
          foreach (var cell in srcItem) copyItem.Add(new DataValue(cell.Data != null ? (string)cell.Data.Clone() : string.Empty));
          // After a cut, the source list is removed from Rows if it is still there; Remove leaves
          // the collection unchanged when the item is absent.
          if (_cutting) DataFile.Instance.Rows.Remove(srcItem);
          // Math.Min keeps the insertion position within 0..Rows.Count.
          DataFile.Instance.Rows.Insert(Math.Min(index + selectedCount, DataFile.Instance.Rows.Count), copyItem);
          list.SelectedItems.Add(copyItem);
          list.ScrollIntoView(copyItem);
        }
      }
      clipboard.Reverse();
    }

    private void Delete()
    {
      // The selection is copied first because removing rows from Rows changes list.SelectedItems
      // while they are being enumerated.
      int selectedIndex = list.SelectedIndex;
      List<object> selectedItems = new List<object>();
      foreach (object item in list.SelectedItems) selectedItems.Add(item);
      foreach (object item in selectedItems) DataFile.Instance.Rows.Remove(item as List<DataValue>);
      // The old index is capped to the new last row, and the row before it is selected. For
      // example, deleting at index 3 selects 2, while deleting at index 0 or 1 clears the
      // selection.
      if (selectedIndex > list.Items.Count - 1) selectedIndex = list.Items.Count - 1;
      list.SelectedIndex = selectedIndex <= 0 ? -1 : selectedIndex - 1;
    }

    public void CanDelete(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = list.SelectedItems.Count > 0;
    }
    public void OnDelete(object sender, ExecutedRoutedEventArgs e)
    {
      Delete();
    }

    public void CanEdit(object sender, CanExecuteRoutedEventArgs e)
    {
      // Editing needs exactly one selected row.
      e.CanExecute = list.SelectedItems != null && list.SelectedItems.Count == 1;
    }
    public void OnEdit(object sender, ExecutedRoutedEventArgs e)
    {
      // The row's position in Rows is passed to the dialog and reused to rebuild that grid row's
      // tooltip.
      var index = DataFile.Instance.Rows.IndexOf(list.SelectedItem as List<DataValue>);
      list.CommitEdit();
      bool? dialogResult = EditRowControl.ShowDialog(DataFile.Instance, index);
      if (dialogResult.HasValue && dialogResult.Value)
      {
        list.Items.Refresh();
        setRowToolTip(index);
      }
    }

    public ContentControl()
    {
      InitializeComponent();
      // Turns off the DataGrid's built-in clipboard copy, so Ctrl+C goes only through this
      // control's Copy.
      list.ClipboardCopyMode = DataGridClipboardCopyMode.None;
      list.ItemsSource = DataFile.Instance.Rows;
      // The edit handlers keep isEditing up to date, so OnPreviewKeyDown leaves Ctrl+C and Delete
      // to the cell editor during an edit.
      list.PreviewKeyDown += OnPreviewKeyDown;
      list.BeginningEdit += OnBeginningEdit;
      list.RowEditEnding += OnRowEditEnding;
      list.CellEditEnding += OnCellEditEnding;
    }

    public void Reset()
    {
      // DataFile.Reset drops the singleton, so the grid must be rebound to the new instance's Rows
      // or it keeps showing the old collection.
      list.ItemsSource = DataFile.Instance.Rows;
    }

    private void OnTargetUpdated(object sender, DataTransferEventArgs e)
    {
    }

    private bool isEditing = false;
    private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
      isEditing = true;
    }
    private void OnRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
    {
      isEditing = false;
    }
    private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      int columnIndex = e.Column.DisplayIndex;
      int rowIndex = e.Row.GetIndex();
      // Only committed edits rebuild the tooltip; a cancelled edit keeps the old one.
      if (e.EditAction == DataGridEditAction.Commit)
      {
        setRowToolTip(rowIndex);
      }
      isEditing = false;
    }

    protected void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (isEditing) return;
      // Modifiers must match exactly, so Ctrl+Shift+C is not caught, and Delete acts only with no
      // modifier held.
      if ((e.Key == Key.C) && (Keyboard.Modifiers == ModifierKeys.Control))
      {
        Copy(false);
        e.Handled = true;
      }
      else if ((e.Key == Key.Delete) && (Keyboard.Modifiers == ModifierKeys.None))
      {
        Delete();
        e.Handled = true;
      }
    }

    public void FillColumns()
    {
      list.Columns.Clear();
      // FindAll keeps the header order; hidden headers get no column but still hold a slot in
      // every row.
      List<DataHeader> items = DataFile.Instance.Headers.FindAll(p => p.IsVisible);
      foreach (var item in items)
      {
        // The index is taken from the full Headers list. If NAME2 is hidden, the COUNTRYCODE
        // column still binds to "[2].Data".
        int index = DataFile.Instance.Headers.IndexOf(item);
        DataGridColumn column = null;
        // Headers with a Values list get a combo box offering those values; all other headers get
        // a text column.
        if (item.Values != null)
        {
          DataGridComboBoxColumn comboColumn = new DataGridComboBoxColumn();
          comboColumn.Header = item.Name;
          comboColumn.ItemsSource = item.Values;
          comboColumn.SelectedValueBinding = new ColumnBinding(string.Format("[{0}].Data", index), list);
          comboColumn.EditingElementStyle = FindResource("DataGridComboBoxStyle") as Style;
          column = comboColumn;
        }
        else
        {
          column = new DataGridTextColumn
          {
            Header = item.Name,
            Binding = new ColumnBinding(string.Format("[{0}].Data", index), list)
          };
        }
        list.Columns.Add(column);
      }
    }

    public void SetRowToolTip()
    {
      // Every call to GetRow may scroll a row into view to realize it.
      for (int index = 0; index < DataFile.Instance.Rows.Count; index++) setRowToolTip(index);
    }
    private void setRowToolTip(int index)
    {
      // The tooltip joins each realized cell's displayed text with a trailing comma, for example
      // "A,B,".
      var row = list.GetRow(index);
      string tooltip = "";
      for (int i = 0; i < list.Columns.Count; i++)
      {
        var cell = list.GetCell(row, i);
        if (cell != null)
        {
          var frameworkElement = cell.Content as FrameworkElement;
          // GetString throws NotSupportedException for cell content other than TextBox, TextBlock
          // or ComboBox.
          tooltip += frameworkElement.GetString() + ",";
        }
      }
      row.ToolTip = tooltip;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    internal void OnPropertyChanged(string propertyName)
    {
      var e = PropertyChanged;
      if (e != null) e(this, new PropertyChangedEventArgs(propertyName));
    }

    public const double MinZoomScale = 0.1;
    public const double MaxZoomScale = 4.0;
    public double ZoomScale
    {
      get
      {
        return _zoomScale;
      }
      set
      {
        // A value outside the range snaps to the limit. When the scale is already at that limit,
        // the setter returns without notifying or scrolling. For example, 3.9 * 1.1 = 4.29 becomes
        // 4.0, and the next increase does nothing.
        if (value < MinZoomScale)
        {
          if (_zoomScale == MinZoomScale) return;
          value = MinZoomScale;
        }
        else if (value > MaxZoomScale)
        {
          if (_zoomScale == MaxZoomScale) return;
          value = MaxZoomScale;
        }
        Scale.ScaleX = value;
        Scale.ScaleY = value;
        _zoomScale = value;
        OnPropertyChanged("ZoomScale");
        // Keeps the selected row, or else the middle row, in view. For example, with 10 rows and
        // no selection, row 5 is selected. The current column is used, or else the middle column.
        if (list.Items.Count == 0 || list.Columns.Count == 0) return;
        object selectedItem = (list.SelectedItem != null) ? list.SelectedItem : list.Items[list.Items.Count / 2];
        list.SelectedItem = selectedItem;
        var selectedCell = list.CurrentCell;
        var scrollColumn = (list.CurrentCell.Column != null) ? list.CurrentCell.Column : list.ColumnFromDisplayIndex(list.Columns.Count / 2);
        list.ScrollIntoView(selectedItem, scrollColumn);
      }
    }

    public void OnZoomIncrease(object sender, ExecutedRoutedEventArgs e)
    {
      // Zoom steps multiply the scale, so one increase followed by one decrease gives 0.99, not
      // 1.0.
      AdvanceZoom(1.1);
    }
    public void OnZoomDecrease(object sender, ExecutedRoutedEventArgs e)
    {
      AdvanceZoom(0.9);
    }
    private void ZoomWithWheel(bool rollFurther) { AdvanceZoom(rollFurther ? 1.1 : 0.9); }

    private double _zoomScale = 1.0;
    public void AdvanceZoom(double delta) { ZoomScale = _zoomScale * delta; }
    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // The wheel zooms only while either Ctrl key is down; marking the event handled stops the
      // grid from also scrolling.
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        ZoomWithWheel(e.Delta > 0);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Every column binding reports IDataErrorInfo errors and exceptions, and runs
    /// CustomValidationRule.
    /// </summary>
    private class ColumnBinding : Binding
    {
      public ColumnBinding(string path, DataGrid grid)
        : base(path)
      {
        ValidatesOnDataErrors = true;
        ValidatesOnExceptions = true;
        ValidationRules.Add(new CustomValidationRule(grid, DataFile.Instance));
      }
    }
  }

  public static class FrameworkElementExtensions
  {
    public static string GetString(this FrameworkElement element)
    {
      var textBox = element as TextBox;
      if (textBox != null) return textBox.Text;
      else
      {
        var textBlock = element as TextBlock;
        if (textBlock != null) return textBlock.Text;
        else
        {
          var comboBox = element as ComboBox;
          if (comboBox != null)
          {
            if (comboBox.SelectedValue != null) return comboBox.SelectedValue.ToString();
            else return "";
          }
          else throw new NotSupportedException(element.GetType().ToString() + " is not supported. TextBox or ComboBox only");
        }
      }
    }
  }

  public static class DataGridExtensions
  {
    /// <summary>
    /// Searches the visual tree depth-first and returns the first descendant of type T, or null
    /// when there is none.
    /// </summary>
    public static T GetVisualChild<T>(Visual parent) where T : Visual
    {
      T child = default(T);
      int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < numVisuals; i++)
      {
        Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
        child = v as T;
        if (child == null)
        {
          child = GetVisualChild<T>(v);
        }
        if (child != null)
        {
          break;
        }
      }
      return child;
    }
    public static DataGridRow GetSelectedRow(this DataGrid grid)
    {
      return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
    }
    public static DataGridRow GetRow(this DataGrid grid, int index)
    {
      // A virtualized row may not be generated yet. In that case the grid updates its layout,
      // scrolls to the item and asks again, and the result can still be null.
      DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
      if (row == null)
      {
        grid.UpdateLayout();
        grid.ScrollIntoView(grid.Items[index]);
        row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
      }
      return row;
    }
    public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
    {
      if (row != null)
      {
        DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
        // A row that is not yet templated has no cells presenter; scrolling to that row and column
        // realizes it.
        if (presenter == null)
        {
          grid.ScrollIntoView(row.Item, grid.Columns[column]);
          presenter = GetVisualChild<DataGridCellsPresenter>(row);
        }

        DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        return cell;
      }
      return null;
    }
  }

  public class CustomValidationRule : ValidationRule
  {
    private DataGrid _grid = null;
    private DataFile _file = null;
    public CustomValidationRule(DataGrid grid, DataFile file)
    {
      _grid = grid;
      _file = file;
    }

    /// <summary>
    /// Reports every value as valid.
    /// </summary>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      return ValidationResult.ValidResult;
    }
  }
}
