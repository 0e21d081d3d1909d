/*
 * Keeps per-form control values in a database settings table. The constructor reads the whole
 * table once into a data set, which each instance keeps with its adapter. LoadControlSettings
 * takes the rows of one form number and writes each stored value into the control that the row's
 * dot-separated key names, finding it by walking the control tree from the given collection.
 * SaveControlSettings goes the other way: it builds the path of every leaf control, changes the
 * matching row or adds a new one, and passes data set and adapter to UpdateTable to write the
 * changes back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Handles four control kinds, chosen by the exact runtime type name. A class derived from
    /// TextBox, CheckBox, ComboBox or RadioButton has another name, so it is skipped on load and
    /// save.
    /// </summary>
    public class SettingsForms: IDisposable
    {
        #region Member

        /// <summary>
        /// Column layout of the settings table. Each member's number is used as a column index, so
        /// the table's columns must come in this order. The name of SetFormularnummer is also used
        /// as the column name in the row filter.
        /// </summary>
        private enum SettingSpalten {
            SetID = 0,
            SetSchluessel,
            SetWert,
            SetFormularnummer,
            SetDatentyp
        }

        /// <summary>
        /// Schema and table read by the constructor's select; the table name also names the table
        /// inside the data set, which is how the save methods reach it.
        /// </summary>
        private const string _strDBSchema = "Torderel";
        private const string _strTableSetting = "u_cpwsfw_settings";
        private const string _strTypeFloat = "Float";
        /// <summary>
        /// These strings are compared against Type.Name, the class name without namespace, in the
        /// switch statements.
        /// </summary>
        private const string _strTextBox = "TextBox";
        private const string _strCheckBox = "CheckBox";
        private const string _strComboBox = "ComboBox";
        private const string _strRadioButton = "RadioButton";
        private DBFunctions _myDBFunctions;
        /// <summary>
        /// Each instance has its own, so disposing one leaves the others' adapter and data set.
        /// </summary>
        private SqlDataAdapter _daAdapter;
        private DataSet _dsSetting;

        #endregion


        #region Construction

        /// <summary>
        /// myDBFunctions is used again for row filtering and the final update, so it has to stay
        /// usable for as long as this instance is.
        /// </summary>
        public SettingsForms(DBFunctions myDBFunctions)
        {
            _myDBFunctions = myDBFunctions;
            // Loads every row of the table, not just one form's, so the later filters by form
            // number run in memory. The adapter returned through out is the one UpdateTable later
            // uses to write changes back.
            _dsSetting = _myDBFunctions.GetDataSet(DBSQLStatements.GetSelectSQL(_strTableSetting, _strDBSchema), _strTableSetting, out _daAdapter);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed branch does work: it disposes this instance's adapter and data set and
        /// sets both to null. With bCleanNative false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool bCleanNative)
        {
            if (bCleanNative)
            {
                if (_daAdapter != null)
                    _daAdapter.Dispose();
                _daAdapter = null;
                if (_dsSetting != null)
                    _dsSetting.Dispose();
                _dsSetting = null;
            }
        }

        #endregion


        #region Public

        /// <summary>
        /// Lädt die Formular-Eigenschaften mit der Formularnummer
        /// </summary>
        /// <param name="iSettingType">Formularnummer SettingType</param>
        /// <param name="controls">Form1.Controls</param> 
        public void LoadControlSettings(int iSettingType, Control.ControlCollection controls)
        {
            // Selects this form's rows in memory with a filter such as SetFormularnummer = '3' for
            // form number 3, with the number quoted as text.
            DataRow[] myRows = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType + "'", _dsSetting, _strTableSetting);
            // This outer handler only catches a NullReferenceException, which enumerating a null
            // row array raises. It logs a warning and nothing is loaded.
            try
            {
                foreach(DataRow drItem in myRows)
                {
                    // Each row has its own handler. A key naming a missing control, or a value
                    // that cannot be converted, is logged at Info level, and the remaining rows
                    // are still applied.
                    try
                    {
                        // The key is a path relative to the given collection, e.g.
                        // 'groupBox1.panel1.textBox1'. Every segment but the last names a
                        // container to step into; the last names the control itself.
                        string[] sControls = drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().Split('.');
                        Control.ControlCollection ctrls = controls;
                        // For a key with one segment this loop does not run and the control is
                        // looked up directly in the given collection. A segment with no matching
                        // control yields null, so the next step throws NullReferenceException,
                        // which the per-row handler logs.
                        for (int nIndex = 0; nIndex < sControls.Length - 1; ++nIndex)
                            ctrls = ctrls[sControls[nIndex]].Controls;
                        // Only the control named by the last segment is examined. A type name
                        // other than the four constants reaches the default case, and the row is
                        // ignored without a log entry.
                        switch (ctrls[sControls[sControls.Length - 1]].GetType().Name)
                        {
                            case _strTextBox:
                                TextBox MyTextBox = (TextBox)ctrls[sControls[sControls.Length - 1]];
                                // The text is applied exactly as stored; the data type held with
                                // it is not used to parse or format it.
                                string sWert = drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString();
                                MyTextBox.Text = sWert;
                                // The stored data type ends up in Tag. A save reads it from there
                                // when it has to create a new row for this control.
                                MyTextBox.Tag = drItem[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strCheckBox:
                                CheckBox MyCheckBox = (CheckBox)ctrls[sControls[sControls.Length - 1]];
                                // The value is expected to be 'True' or 'False', as a save writes
                                // it. Any other text makes Convert.ToBoolean throw, and the row is
                                // skipped.
                                MyCheckBox.Checked = Convert.ToBoolean(drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                MyCheckBox.Tag = drItem[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strComboBox:
                                // The value is a selection index. Traced with three items: a
                                // stored '5' is above 2, so nothing is selected; '1' selects the
                                // second item; '-1', which a save writes for an empty selection,
                                // passes the check and sets -1 again. A value below -1, or text
                                // that is not a number, throws and the row is skipped.
                                ComboBox MyCombo = (ComboBox)ctrls[sControls[sControls.Length - 1]];
                                // gibt es einen Datensatz in der Datenbank? Nein->Object ist leer->Initialwert
                                if (Convert.ToInt32(drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString()) > MyCombo.Items.Count - 1) // wenn der Indexwert aus der DB in der Comboliste nicht vorhanden ist, deselektierten
                                    MyCombo.SelectedIndex = -1;
                                else
                                    MyCombo.SelectedIndex = Convert.ToInt32(drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                // Tag gets the data type even when the stored index was out of
                                // range and the selection was cleared.
                                MyCombo.Tag = drItem[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strRadioButton:
                                RadioButton MyRadioButton = (RadioButton)ctrls[sControls[sControls.Length - 1]];
                                // Setting Checked to true on a radio button with AutoCheck
                                // unchecks the other radio buttons in its container. When several
                                // rows of one group say 'True', the last one applied decides.
                                MyRadioButton.Checked = Convert.ToBoolean(drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                MyRadioButton.Tag = drItem[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        LoggingService.Log(LogLevelEnum.Info, "LoadControlSettings: " + exc.Message);
                    }
                }
            }
            catch (NullReferenceException exc)
            {
                LoggingService.Log(LogLevelEnum.Warning, "LoadControlSettings: DataSet ist leer! " + exc.Message);
            }
        }

        /// <summary>
        /// Speichert die Formular-Eigenschaften mit der Formularnummer
        /// </summary>
        /// <param name="iSettingType">Formularnummer SettingType</param>
        /// <param name="controls">Form1.Controls</param> 
        public Result SaveControlSettings(int iSettingType, Control.ControlCollection controls)
        {
            // Rows are fetched once, before the loop, so rows added during this call are not in
            // myRows; each path comes from a distinct leaf control, so one lookup pass per path is
            // enough.
            DataRow[] myRows = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType + "'", _dsSetting, _strTableSetting); // bestehenden Datensatz suchen
            try
            {
                // Collects one path per leaf control, e.g. 'groupBox1.textBox1'. Containers that
                // have children get no row of their own.
                List<string> ctrlPaths = new List<string>();
                GetControlPaths(controls, ref ctrlPaths);
                foreach(string ctrlIDPath in ctrlPaths)
                {
                    // Paths start just below the root control, the one whose Parent is null. The
                    // walk therefore only finds the controls when controls is the root's own
                    // collection, such as a form's Controls. Otherwise the first lookup yields
                    // null, the outer handler catches the exception, and no further controls are
                    // saved.
                    string[] sControls = ctrlIDPath.Split('.');
                    Control.ControlCollection ctrls = controls;
                    for (int nIndex = 0; nIndex < sControls.Length - 1; ++nIndex)
                        ctrls = ctrls[sControls[nIndex]].Controls;
                    switch (ctrls[sControls[sControls.Length - 1]].GetType().Name)
                    {
                        case _strTextBox:
                            TextBox MyTextBox = (TextBox)ctrls[sControls[sControls.Length - 1]];
                            bool bFound1 = false;
                            // The text is saved as is, whatever data type Tag holds.
                            string sWert = MyTextBox.Text;
                            foreach (DataRow drItem in myRows)
                            {
                                // Keys match regardless of case, and the first matching row of
                                // this form is used. Its value is written only when it differs, so
                                // a row that already matches is not edited.
                                if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                {
                                    // Datensatz vorhanden
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != sWert)
                                        drItem[Convert.ToInt32(SettingSpalten.SetWert)] = sWert; // Wert ändern
                                    bFound1 = true;
                                    break;
                                }
                            }
                            // No row exists for this path yet. A new one gets the key, the value,
                            // the form number, and the data type from Tag, or an empty string when
                            // Tag is null. The data type of an existing row is never changed on
                            // save.
                            if (!bFound1)
                            {
                                // Datensatz nicht gefunden also erstellen
                                DataTable t = _dsSetting.Tables[_strTableSetting];
                                DataRow dr = t.NewRow();
                                dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                dr[Convert.ToInt32(SettingSpalten.SetWert)] = sWert;
                                dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (MyTextBox.Tag != null)
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyTextBox.Tag.ToString();
                                else
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                // The row belongs to the table only after this Add; NewRow alone
                                // leaves it detached.
                                t.Rows.Add(dr);
                                // preserveChanges is true, so changes already pending in the data
                                // set, including the row just added, are kept rather than
                                // overwritten.
                                _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen
                            break;
                        // Same find-or-add steps as the text box branch. The value is Checked
                        // written as 'True' or 'False', the form LoadControlSettings reads back
                        // with Convert.ToBoolean.
                        case _strCheckBox:
                            CheckBox MyCheckBox = (CheckBox)ctrls[sControls[sControls.Length - 1]];
                            bool bFound2 = false;
                            foreach (DataRow drItem in myRows)
                            {
                                if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                {
                                    // Datensatz vorhanden
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyCheckBox.Checked.ToString())
                                        drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyCheckBox.Checked.ToString(); // Wert ändern
                                    bFound2 = true;
                                    break;
                                }
                            }
                            if (!bFound2)
                            {
                                // Datensatz nicht gefunden also erstellen
                                DataTable t = _dsSetting.Tables[_strTableSetting];
                                DataRow dr = t.NewRow();
                                dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyCheckBox.Checked.ToString();
                                dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (MyCheckBox.Tag != null)
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyCheckBox.Tag.ToString();
                                else
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                t.Rows.Add(dr);
                                _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen 
                            break;
                        case _strComboBox:
                            // The stored value is SelectedIndex as text, -1 when nothing is
                            // selected. On load, an index beyond the list is turned into -1.
                            ComboBox MyCombo = (ComboBox)ctrls[sControls[sControls.Length - 1]];
                            bool bFound3 = false;
                            foreach (DataRow drItem in myRows)
                            {
                                if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                {
                                    // Datensatz vorhanden
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyCombo.SelectedIndex.ToString())
                                        drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyCombo.SelectedIndex.ToString(); // Wert ändern
                                    bFound3 = true;
                                    break;
                                }
                            }
                            if (!bFound3)
                            {
                                // Datensatz nicht gefunden also erstellen
                                DataTable t = _dsSetting.Tables[_strTableSetting];
                                DataRow dr = t.NewRow();
                                dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyCombo.SelectedIndex.ToString();
                                dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (MyCombo.Tag != null)
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyCombo.Tag.ToString();
                                else
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                t.Rows.Add(dr);
                                _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen                               
                            break;
                        case _strRadioButton:
                            // Each button of a radio group gets its own row under its own path, so
                            // only the checked one stores 'True'.
                            RadioButton MyRadioButton = (RadioButton)ctrls[sControls[sControls.Length - 1]];
                            bool bFound4 = false;
                            foreach (DataRow drItem in myRows)
                            {
                                if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                {
                                    // Datensatz vorhanden
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyRadioButton.Checked.ToString())
                                        drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyRadioButton.Checked.ToString(); // Wert ändern
                                    bFound4 = true;
                                    break;
                                }
                            }
                            if (!bFound4)
                            {
                                // Datensatz nicht gefunden also erstellen
                                DataTable t = _dsSetting.Tables[_strTableSetting];
                                DataRow dr = t.NewRow();
                                dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyRadioButton.Checked.ToString();
                                dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (MyRadioButton.Tag != null)
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyRadioButton.Tag.ToString();
                                else
                                    dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                t.Rows.Add(dr);
                                _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen                              
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (NullReferenceException exc)
            {
                LoggingService.Log(LogLevelEnum.Warning, "SaveControlSettings: DataSet ist leer! " + exc.Message);
            }
            catch (Exception exc)
            {
                // Any other exception also ends the loop. Controls after the failing one are not
                // saved in this call, while those before it have already changed the data set.
                LoggingService.Log(LogLevelEnum.Info, "SaveControlSettings: " + exc.Message);
            }
            // Runs after either handler as well, so rows changed or added before an exception are
            // still written back. The returned Result comes from UpdateTable alone; an exception
            // logged above is not reflected in it.
            return _myDBFunctions.UpdateTable(_daAdapter, _dsSetting, _strTableSetting);
        }

        /// <summary>
        /// Speichert die Formular-Eigenschaften mit der Formularnummer
        /// </summary>
        /// <param name="iSettingType">Formularnummer SettingType</param>
        /// <param name="controls">Form1.Controls</param> 
        public Result SaveControlSettings(int iSettingType, Control.ControlCollection controls, List<Control> lstNotSaving)
        {
            // Works like the two-argument overload, except that controls in lstNotSaving are left
            // out. Their rows, if any, stay as they are in the data set and in the database.
            DataRow[] myRows = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType + "'", _dsSetting, _strTableSetting); // bestehenden Datensatz suchen
            try
            {
                List<string> ctrlPaths = new List<string>();
                GetControlPaths(controls, ref ctrlPaths);
                foreach(string ctrlIDPath in ctrlPaths)
                {
                    string[] sControls = ctrlIDPath.Split('.');
                    Control.ControlCollection ctrls = controls;
                    for (int nIndex = 0; nIndex < sControls.Length - 1; ++nIndex)
                        ctrls = ctrls[sControls[nIndex]].Controls;
                    // Contains compares the control objects themselves. A null list throws
                    // NullReferenceException at the first path; the warning handler logs it,
                    // nothing is saved, and UpdateTable still runs.
                    if (!lstNotSaving.Contains(ctrls[sControls[sControls.Length - 1]]))
                    {
                        switch (ctrls[sControls[sControls.Length - 1]].GetType().Name)
                        {
                            case _strTextBox:
                                TextBox MyTextBox = (TextBox)ctrls[sControls[sControls.Length - 1]];
                                bool bFound1 = false;
                                string sWert = MyTextBox.Text;
                                foreach (DataRow drItem in myRows)
                                {
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                    {
                                        // Datensatz vorhanden
                                        if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != sWert)
                                            drItem[Convert.ToInt32(SettingSpalten.SetWert)] = sWert; // Wert ändern
                                        bFound1 = true;
                                        break;
                                    }
                                }
                                if (!bFound1)
                                {
                                    // Datensatz nicht gefunden also erstellen
                                    DataTable t = _dsSetting.Tables[_strTableSetting];
                                    DataRow dr = t.NewRow();
                                    dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                    dr[Convert.ToInt32(SettingSpalten.SetWert)] = sWert;
                                    dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (MyTextBox.Tag != null)
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyTextBox.Tag.ToString();
                                    else
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    t.Rows.Add(dr);
                                    _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen
                                break;
                            case _strCheckBox:
                                CheckBox MyCheckBox = (CheckBox)ctrls[sControls[sControls.Length - 1]];
                                bool bFound2 = false;
                                foreach (DataRow drItem in myRows)
                                {
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                    {
                                        // Datensatz vorhanden
                                        if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyCheckBox.Checked.ToString())
                                            drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyCheckBox.Checked.ToString(); // Wert ändern
                                        bFound2 = true;
                                        break;
                                    }
                                }
                                if (!bFound2)
                                {
                                    // Datensatz nicht gefunden also erstellen
                                    DataTable t = _dsSetting.Tables[_strTableSetting];
                                    DataRow dr = t.NewRow();
                                    dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                    dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyCheckBox.Checked.ToString();
                                    dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (MyCheckBox.Tag != null)
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyCheckBox.Tag.ToString();
                                    else
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    t.Rows.Add(dr);
                                    _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen 
                                break;
                            case _strComboBox:
                                ComboBox MyCombo = (ComboBox)ctrls[sControls[sControls.Length - 1]];
                                bool bFound3 = false;
                                foreach (DataRow drItem in myRows)
                                {
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                    {
                                        // Datensatz vorhanden
                                        if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyCombo.SelectedIndex.ToString())
                                            drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyCombo.SelectedIndex.ToString(); // Wert ändern
                                        bFound3 = true;
                                        break;
                                    }
                                }
                                if (!bFound3)
                                {
                                    // Datensatz nicht gefunden also erstellen
                                    DataTable t = _dsSetting.Tables[_strTableSetting];
                                    DataRow dr = t.NewRow();
                                    dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                    dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyCombo.SelectedIndex.ToString();
                                    dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (MyCombo.Tag != null)
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyCombo.Tag.ToString();
                                    else
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    t.Rows.Add(dr);
                                    _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen                               
                                break;
                            case _strRadioButton:
                                RadioButton MyRadioButton = (RadioButton)ctrls[sControls[sControls.Length - 1]];
                                bool bFound4 = false;
                                foreach (DataRow drItem in myRows)
                                {
                                    if (drItem[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlIDPath.ToUpper())
                                    {
                                        // Datensatz vorhanden
                                        if (drItem[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != MyRadioButton.Checked.ToString())
                                            drItem[Convert.ToInt32(SettingSpalten.SetWert)] = MyRadioButton.Checked.ToString(); // Wert ändern
                                        bFound4 = true;
                                        break;
                                    }
                                }
                                if (!bFound4)
                                {
                                    // Datensatz nicht gefunden also erstellen
                                    DataTable t = _dsSetting.Tables[_strTableSetting];
                                    DataRow dr = t.NewRow();
                                    dr[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlIDPath;
                                    dr[Convert.ToInt32(SettingSpalten.SetWert)] = MyRadioButton.Checked.ToString();
                                    dr[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (MyRadioButton.Tag != null)
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = MyRadioButton.Tag.ToString();
                                    else
                                        dr[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    t.Rows.Add(dr);
                                    _dsSetting.Merge(t, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(myRows); // bestehenden Datensatz bestätigen                              
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (NullReferenceException exc)
            {
                LoggingService.Log(LogLevelEnum.Warning, "SaveControlSettings: DataSet ist leer! " + exc.Message);
            }
            catch (Exception exc)
            {
                // As in the other overload, an exception here stops the loop, but the changes made
                // so far are still passed to UpdateTable below.
                LoggingService.Log(LogLevelEnum.Info, "SaveControlSettings: " + exc.Message);
            }
            return _myDBFunctions.UpdateTable(_daAdapter, _dsSetting, _strTableSetting);
        }

        #endregion

        #region Private

        /// <summary>
        /// Walks the tree depth first. A control with children is only descended into; a control
        /// without children adds its path. An empty container, such as a panel with no controls,
        /// counts as a leaf and gets a path, but its type name matches no case, so the save skips
        /// it.
        /// </summary>
        private static void GetControlPaths(Control.ControlCollection controls, ref List<string> ctrlPaths)
        {
            foreach (Control ctrl in controls)
            {
                if (ctrl.HasChildren)
                {
                    GetControlPaths(ctrl.Controls, ref ctrlPaths);
                }
                else
                {
                    ctrlPaths.Add(GetLeafLevelPath(ctrl));
                }

            }
        }

        /// <summary>
        /// Builds the dotted path from the control up to, but not including, the root whose Parent
        /// is null. Traced for textBox1 inside groupBox1 on a form: 'textBox1', then
        /// 'groupBox1.textBox1'; the form has no parent, so the loop stops there.
        /// </summary>
        private static string GetLeafLevelPath(Control ctrl)
        {
            string ctrlPath = null;
            for (Control tmpCtrl = ctrl; tmpCtrl.Parent != null; tmpCtrl = tmpCtrl.Parent)
            {
                // While the path is still null or empty, the name is taken as is. After that, each
                // ancestor's name is put in front, followed by a dot.
                if (string.IsNullOrEmpty(ctrlPath))
                {
                    ctrlPath = tmpCtrl.Name;
                }
                else
                {
                    ctrlPath = tmpCtrl.Name + '.' + ctrlPath;
                }
            }
            // A control that has no parent itself never enters the loop and returns null.
            return ctrlPath;

        }

        #endregion
    }
}
