/*
 * Wraps a DataGridView that shows a DataTable and switches editing, row selection, record
 * numbering and sorting on or off through the EditMode flags in GridEditMode. Data comes either
 * from a SqlCommand, which also keeps an adapter with generated commands for Save, or from a ready
 * DataTable, in which case Save does nothing. Row changes, deletions and new rows set the dirty
 * flag that the hosting form checks before closing, and Save clears it. In select mode, a
 * double-click or raiseSelection passes the current row's cell values to SelectionSignalled
 * subscribers.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
  using System;
  using System.ComponentModel;
  using System.Data;
  using System.Windows.Forms;

  /// <summary>
  /// Control für die Anzeige von Datensätzen aus Datenbanken oder auch anderen Quellen. Über die Eigenschaft GridEditMode
  /// gibt man an, ob Datensätze bearbeitet, ausgewählt, nummeriert oder sortiert werden können.
  /// Neben dem kompletten Inhalt des Datensatzes kann die gewählte Zeile noch an den Aufrufer zurückgeliefert werden.
  /// </summary>
  public partial class DataGridControl : UserControl
  {
    /// <summary>
    /// Receives the current row's cell values in column order, the control that raised it and a
    /// hint, which raiseSelection always sets to select.
    /// </summary>
    public delegate void GridSelectionConfirmed(Object[] selectedRowData, DataGridControl sender, String hint);

    /// <summary>
    /// Adapter für den Zugriff auf Datensätze aus der Datenbank
    /// </summary>
    protected System.Data.SqlClient.SqlDataAdapter _dapt;
    protected String _sourceSqlSelect;
    /// <summary>
    /// wird true bei Änderungen am Tabelleninhalt. Das Form muss nachfragen bevor der Inhalt verworfen wird.
    /// </summary>
    private bool _dirty = false;
    public bool IsDirty { get { return _dirty; } set { _dirty = value; } }
    private EditMode _gridEditMode;
    public EditMode GridEditMode
    {
      get { return _gridEditMode; }
      // Setting the mode reapplies the grid flags at once; setupData applies them again, so the
      // noSort part also reaches the columns that binding creates.
      set { _gridEditMode = value; setEditMode(); }
    }
    public event GridSelectionConfirmed SelectionSignalled;
    public DataGridControl()
    {
      InitializeComponent();
    }
    private void dataGridView_DoubleClick(object sender, EventArgs e)
    {
      raiseSelection();
    }
    private void table_TableNewRow(object sender, DataTableNewRowEventArgs e)
    {
      _dirty = true;
    }
    private void table_Changed(object sender, DataRowChangeEventArgs e)
    {
      _dirty = true;
    }
    private void dataGridView_DragDrop(object sender, DragEventArgs e)
    {
      // Drops are only accepted in edit mode. The text is split into lines on newlines and into
      // cells on tabs, so a\tb\r\nc\td becomes the rows a,b and c,d once the carriage return is
      // removed; empty cells at either end keep their place.
      if (EditMode.edit != (_gridEditMode & EditMode.edit))
        return;
      if (!e.Data.GetDataPresent(DataFormats.Text))
        return;
      String txt = (String)e.Data.GetData(DataFormats.Text);
      String[] rows = txt.Split(new Char[] { '\n' });
      DataTable t = (DataTable)dataGridView.DataSource;
      foreach (String s in rows)
      {
        String trimmed = s.TrimEnd('\r');
        if (0 == trimmed.Length)
          continue;
        String[] cols = trimmed.Split(new Char[] { '\t' });
        // A line the table rejects, for example one with more cells than columns, is logged and
        // skipped, and the remaining lines are still added.
        try
        {
          t.Rows.Add(cols);
        }
        catch (Exception ex)
        {
          LoggingService.Log(LogLevelEnum.Error, this + "dragDrop" + ex);
        }
      }
    }
    private void dataGridView_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.Copy;
    }

    /// <summary>
    /// vollständiger Setup eines Grids auf Basis von SQL ohne ORM
    /// </summary>
    public void setupData(System.Data.SqlClient.SqlCommand sqlCmd)
    {
      _dapt = new System.Data.SqlClient.SqlDataAdapter(sqlCmd);
      // Creating the command builder on the adapter lets Update in Save generate insert, update
      // and delete statements from the select command.
      System.Data.SqlClient.SqlCommandBuilder bldr = new System.Data.SqlClient.SqlCommandBuilder(_dapt);
      _sourceSqlSelect = sqlCmd.CommandText;

      DataTable tbl = new DataTable();
      tbl.TableName = "GridTable";
      _dapt.Fill(tbl);
      setupData(tbl);

    }
    public void setupData(DataTable table)
    {

      // In modal mode an extra column named # is appended before binding, so setupRecNumbers can
      // fill it as the last grid column.
      if ((_gridEditMode & EditMode.modal) == EditMode.modal)
      {
        table.Columns.Add("#");
      }

      // The handle comes first: Mono binds the grid anew when its handle is created, and the new
      // columns lose the display index and sort mode set below.
      IntPtr gridHandle = dataGridView.Handle;
      dataGridView.DataSource = table;
      setEditMode();
      if ((_gridEditMode & EditMode.modal) == EditMode.modal)
      {
        setupRecNumbers();
      }
      // Change handlers are attached only after numbering, so the record numbers written into the
      // table do not mark it dirty.
      table.RowChanged += new DataRowChangeEventHandler(table_Changed);
      table.RowDeleted += new DataRowChangeEventHandler(table_Changed);
      table.TableNewRow += new DataTableNewRowEventHandler(table_TableNewRow);
      _dirty = false;
    }
    public void setupRecNumbers()
    {
      int i = 1;
      int rowCount = dataGridView.Rows.Count;
      // The digit count of the row count sets the zero padding: with 12 rows the format is {0:00}
      // and the rows read 01 to 12.
      int leadingZeros = (rowCount + "").Length;
      String fmt = "{0:";
      for (int p = 0; p < leadingZeros; p++)
        fmt += "0";

      fmt += "}";
      int idx = dataGridView.Columns.Count - 1;
      foreach (DataGridViewRow r in dataGridView.Rows)
      {
        String no = string.Format(fmt, i++);
        r.Cells[idx].Value = no;
      }
      // The # column stays last in the column collection but is shown first.
      dataGridView.Columns[idx].DisplayIndex = 0;

    }
    internal virtual void setEditMode()
    {
      bool flgEnab = (EditMode.edit == (_gridEditMode & EditMode.edit));
      dataGridView.AllowUserToAddRows = flgEnab;
      dataGridView.AllowUserToDeleteRows = flgEnab;
      dataGridView.ReadOnly = !flgEnab;
      dataGridView.AllowDrop = flgEnab;
      if ((_gridEditMode & EditMode.noSort) == EditMode.noSort)
      {
        foreach (DataGridViewColumn c in dataGridView.Columns)
          c.SortMode = DataGridViewColumnSortMode.NotSortable;
      }
    }
    public void raiseSelection()
    {
      if (EditMode.select != (_gridEditMode & EditMode.select))
        return;
      DataGridViewRow curRow = dataGridView.CurrentRow;
      if (null == curRow)
        return;
      int count = curRow.Cells.Count;
      Object[] selectedRowData = new Object[count];
      for (int i = 0; i < count; i++)
      {
        selectedRowData[i] = curRow.Cells[i].Value;
      }
      if (null != SelectionSignalled)
        SelectionSignalled(selectedRowData, this, "select");
    }
    /// <summary>
    /// Acts only in edit mode and only when setupData was given a SqlCommand. Errors from Update
    /// are not caught here, and the dirty flag is cleared only after Update returns.
    /// </summary>
    public void Save()
    {
      if (EditMode.edit != (_gridEditMode & EditMode.edit))
        return;
      if (null == _dapt)
        return;
      // The row being edited is ended first, so its changes are part of the update.
      dataGridView.EndEdit();
      dataGridView.BindingContext[dataGridView.DataSource].EndCurrentEdit();
      _dapt.Update((DataTable)dataGridView.DataSource);
      _dirty = false;
    }
  }
}
