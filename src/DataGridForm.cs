/*
 * Hosts a DataGridControl in a dialog whose Select and Save buttons are shown only for the
 * matching EditMode flags. All constructors chain into the EditMode one, which sets the grid mode,
 * button visibility and event forwarding before any SqlCommand data is loaded. Selection events
 * from the grid are re-raised by the form unchanged, and Save runs the grid's save with user
 * feedback. Closing asks for confirmation while unsaved edits exist.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using System.Windows.Forms;

  /// <summary>
  /// ein Form das in der Regel Daten aus der Datenbank anzeigt. Datensätze können in einer Tabelle angezeigt
  /// werden und auch neue Datensätze und Änderungen per Button persistiert werden.
  /// Bei Angabe des Parameters select kann eine Tabelle durchsucht werden und per Doppelklick auf eine Zeile wird der Eintrag
  /// abgespeichert und das Fenster geschlossen.
  /// </summary>
  public partial class DataGridForm : Form
  {
    #region properties

    private Boolean _closeOnSelection = true;
    /// <summary>
    /// wenn die Tabelle einen select unterstützt kann hier bestimmt werden,
    /// ob die Tabelle geschlossen wird oder nicht.
    /// </summary>
    public Boolean CloseOnSelection
    {
      get { return _closeOnSelection; }
      set { _closeOnSelection = value; }
    }

    Boolean _closeOnSave = true;
    /// <summary>
    /// wenn über die Tabelle Datensätze bearbeitet und abgespeichert werden können,
    /// kann hier bestimmt werden, ob die Tabelle geschlossen werden soll, wenn der Speicherknopf gedrückt wird.
    /// </summary>
    public Boolean CloseOnSave
    {
      get { return _closeOnSave; }
      set { _closeOnSave = value; }
    }
    public EditMode GridEditMode
    {
      get { return dataGridControl.GridEditMode; }
      set { dataGridControl.GridEditMode = value; }
    }
    #endregion

    #region events

    public event DataGridControl.GridSelectionConfirmed SelectionSignalled;
    #endregion
    #region constructors

    public DataGridForm() : this(EditMode.view) { }
    public DataGridForm(SqlCommand sqlCmd) : this(sqlCmd, EditMode.view) { }
    /// <summary>
    /// The mode is set first through this(em), so record numbering in setupData already sees the
    /// modal flag.
    /// </summary>
    public DataGridForm(SqlCommand sqlCmd, EditMode em) : this(em) { setupData(sqlCmd); }
    public DataGridForm(EditMode em)
    {
      InitializeComponent();
      dataGridControl.GridEditMode = em;
      btn_Select.Visible = (0 != (em & EditMode.select));
      btn_Save.Visible = (0 != (em & EditMode.edit));
      dataGridControl.SelectionSignalled += new DataGridControl.GridSelectionConfirmed(propagateSelectionSignalled);
    }
    public void setupData(SqlCommand sqlCmd)
    {
      dataGridControl.setupData(sqlCmd);
    }
    public void setupData(DataTable table)
    {
      dataGridControl.setupData(table);
    }
    #endregion
    #region events
    /// <summary>
    /// Forwards the grid's event with the grid control, not the form, as sender.
    /// </summary>
    void propagateSelectionSignalled(Object[] selectedRowData, DataGridControl sender, String hint)
    {
      if (null != SelectionSignalled)
        SelectionSignalled(selectedRowData, sender, hint);
    }
    #endregion

    #region UI events

    /// <summary>
    /// The form closes after this button even when raiseSelection found no current row and raised
    /// nothing. A double-click in the grid raises the selection but does not close the form.
    /// </summary>
    private void btn_Select_Click(object sender, EventArgs e)
    {
      dataGridControl.raiseSelection();
      if (CloseOnSelection)
        Close();
    }

    private void btn_Save_Click(object sender, EventArgs e)
    {
      // Any exception from the grid's Save, such as a database error during Update, is logged and
      // shown. The form then stays open with its edits still marked dirty.
      try
      {
        dataGridControl.Save();
        MessageBox.Show("Die Änderungen wurden in die Tabelle gespeichert.");
        if (_closeOnSave)
          Close();
      }
      catch (Exception ex)
      {
        LoggingService.Log(LogLevelEnum.Error, this + " btn_Save_Click: " + ex);
        MessageBox.Show(ex.Message);
      }
    }

    private void DataGridForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      EditMode em = dataGridControl.GridEditMode;
      // Only edits made in edit mode trigger the prompt. After a successful Save the flag is
      // clear, so the form closes without asking.
      if (dataGridControl.IsDirty && (EditMode.edit == (em & EditMode.edit)))
      {
        DialogResult res = MessageBox.Show("Daten wurden geändert. Wollen Sie trotzdem schließen?", "Achtung", MessageBoxButtons.OKCancel);
        if (DialogResult.Cancel == res)
          e.Cancel = true;
      }
    }

    #endregion
  }
}
