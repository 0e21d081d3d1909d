// Jobs G1 to G3: DataGridForm shown under Xvfb and used as a person would, through Desktop.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class DataGridTests
    {
        const string Kunden = "SELECT [Nr], [Name] FROM [Kunde]";

        /// <summary>
        /// Nr is the key, and the names are inserted against alphabetical order so that sorting by
        /// Name reverses the rows.
        /// </summary>
        static DBFunctions OpenKunden(TestHost host) => DbAccessTests.Open(host, "CREATE TABLE [Kunde] ([Nr] INT NOT NULL, [Name] NVARCHAR(20) NULL, CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Nr]))",
                "INSERT INTO [Kunde] VALUES (1, N'Clara'), (2, N'Bernd'), (3, N'Anna')");

        /// <summary>
        /// The connection comes from DBAccess for user U1 on the same database file as db; its
        /// registry key is not needed and is dropped, and the command reaches DataGridForm
        /// unopened.
        /// </summary>
        static SqlCommand Command(DBFunctions db)
        {
            string key;
            return new SqlCommand(Kunden, DBAccess.GetConnection(db.Connection.DatabasePathName, "U1", out key).Connection);
        }

        /// <summary>
        /// No column type is given, so Nr holds text such as "1", and each Name is "Name " followed
        /// by the number.
        /// </summary>
        static DataTable Table(int rows)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Nr");
            table.Columns.Add("Name");
            for (int i = 1; i <= rows; i++)
                table.Rows.Add(i.ToString(), "Name " + i);
            return table;
        }

        static DataGridView Grid(Form form) => Desktop.Find<DataGridView>(form, "dataGridView");

        static DataGridControl Control(Form form) => Desktop.Find<DataGridControl>(form, "dataGridControl");

        /// <summary>Each grid row's cells in column order, separated by blanks.</summary>
        static string[] Rows(DataGridView grid) =>
            grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))).ToArray();

        /// <summary>Clicks in the middle of a cell; column or row -1 is the header.</summary>
        static bool ClickCell(Form form, int column, int row, int clicks = 1)
        {
            Rectangle cell = Grid(form).GetCellDisplayRectangle(column, row, false);
            // Returns Desktop.Click's result so the call can be chained with && inside a step.
            return Desktop.Click(Grid(form), new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2), clicks);
        }

        static bool TypeText(Form form, string text)
        {
            foreach (char c in text)
                Desktop.Key(form, c);
            return Desktop.Key(form, Desktop.Enter);
        }

        /// <summary>Text dropped from another program, as the grid gets it.</summary>
        static bool Drop(Form form, string text)
        {
            // Calls the grid's protected OnDragDrop through reflection with a Text payload, so the
            // grid's drop handling runs without a real drag; fields are tab-separated and rows
            // CRLF-separated.
            typeof(System.Windows.Forms.Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Grid(form),
                new object[] { new DragEventArgs(new DataObject(DataFormats.Text, text), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            // Always true, so it can be chained with other checks.
            return true;
        }

        /// <summary>True once an edit has marked the grid dirty; clears the mark for the next edit.</summary>
        static bool Dirtied(Form form)
        {
            DataGridControl control = Control(form);
            if (!control.IsDirty)
                return false;
            // Clearing the flag lets the next step see whether its own edit set it again.
            control.IsDirty = false;
            return true;
        }

        /// <summary>Mono's own message box, once it is the active window.</summary>
        static bool MessageBoxUp(Form form, string caption) => form.GetType().Name == "MessageBoxForm" && form.Text == caption && Desktop.Activate(form);

        [Fact]
        public void ViewNumbersTheRowsFirstAndNoSortKeepsTheirOrder()
        {
            // Modal combined with noSort.
            using (DataGridForm form = new DataGridForm(EditMode.modal | EditMode.noSort))
            {
                form.setupData(Table(12));
                Desktop.Run(() => form.ShowDialog(),
                    Desktop.Activate,
                    f =>
                    {
                        DataGridView grid = Grid(f);
                        // Mono's grid settles equal display indexes by column order, which puts # behind the first column.
                        Assert.Equal(Type.GetType("Mono.Runtime") == null ? "# Nr Name" : "Nr # Name",
                            string.Join(" ", grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.Name)));
                        // A row's cells come in column order, so the number column, displayed
                        // first, sits last in Cells and holds the row number in two digits, for
                        // example "01" for the first row.
                        Assert.Equal(Enumerable.Range(1, 12).Select(i => i + " Name " + i + " " + i.ToString("00")), Rows(grid));
                        // Modal mode is read-only and lets the user neither add nor delete rows.
                        Assert.True(grid.ReadOnly && !grid.AllowUserToAddRows && !grid.AllowUserToDeleteRows);
                        Assert.All(grid.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode));
                        Assert.False(Desktop.Find<Button>(f, "btn_Save").Visible || Desktop.Find<Button>(f, "btn_Select").Visible);
                        // Clicks the Name header, which noSort must ignore, and then a cell in the
                        // sixth row.
                        return ClickCell(f, 1, -1) && ClickCell(f, 1, 5);
                    },
                    f =>
                    {
                        // Returns false while the current cell has not yet reached row index 5.
                        if (Grid(f).CurrentCell.RowIndex != 5)
                            return false;
                        // The second row is still Name 2 after the header click, so the order was
                        // kept.
                        Assert.Equal("2 Name 2 02", Rows(Grid(f))[1]);
                        return Desktop.CloseCross(f);
                    });
            }
        }

        [Fact]
        public void ViewShowsTheRowsOfASqlCommandSortable()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            using (DataGridForm form = new DataGridForm(Command(db)))
            {
                Desktop.Run(() => form.ShowDialog(),
                    Desktop.Activate,
                    f =>
                    {
                        // These rows have only the two queried cells, in Nr order.
                        Assert.Equal(new[] { "1 Clara", "2 Bernd", "3 Anna" }, Rows(Grid(f)));
                        // A click on the Name header sorts by name ascending, and the next step
                        // waits for Anna, Nr 3, to come first.
                        return ClickCell(f, 1, -1);
                    },
                    f => Rows(Grid(f))[0] == "3 Anna" && Desktop.CloseCross(f));
            }
        }

        [Fact]
        public void SelectSignalsTheCurrentRowAndAuswaehlenCloses()
        {
            List<string> signalled = new List<string>();
            // Records each signal as the sender's name, the hint and the row's values.
            DataGridControl.GridSelectionConfirmed record = (values, sender, hint) =>
                signalled.Add(sender.Name + " " + hint + ": " + string.Join(" ", values));
            // Runs once keeping the form open after a selection and once closing it.
            foreach (bool closeOnSelection in new[] { false, true })
                using (DataGridForm form = new DataGridForm(EditMode.select) { CloseOnSelection = closeOnSelection })
                {
                    form.setupData(Table(3));
                    form.SelectionSignalled += record;
                    // A double-click on the second row signals it; Auswählen signals it again and closes when asked to.
                    List<Func<Form, bool>> steps = new List<Func<Form, bool>> { Desktop.Activate, f => ClickCell(f, 1, 1, 2),
                        f => signalled.Count == 1 && Desktop.Click(Desktop.Find<Button>(f, "btn_Select")) };
                    // Without CloseOnSelection the form is still open after Auswählen and has to
                    // be closed by the cross; with it, no further step is needed.
                    if (!closeOnSelection)
                        steps.Add(f => signalled.Count == 2 && Desktop.CloseCross(f));
                    Desktop.Run(() => form.ShowDialog(), steps.ToArray());
                    // Both runs record the same two signals for the second row, sent by the
                    // control with the hint "select".
                    Assert.Equal(new[] { "dataGridControl select: 2 Name 2", "dataGridControl select: 2 Name 2" }, signalled);
                    // Cleared so the second run is checked on its own.
                    signalled.Clear();
                }
        }

        [Fact]
        public void EditsMarkTheGridDirtyAndSpeichernWritesThem()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            {
                // The Select button is hidden in edit mode. The first edit replaces Clara in row 0
                // with neu, the drop adds Nr 7, and a click on row 1's header selects Bernd's row
                // for Delete, each followed by a Dirtied check. After Escape on the warning the
                // same form is active and still dirty. Save then writes the edits, and its
                // confirmation, a message box without caption, is closed with Enter.
                using (DataGridForm form = new DataGridForm(Command(db), EditMode.edit))
                    Desktop.Run(() => form.ShowDialog(),
                        Desktop.Activate,
                        f => !Desktop.Find<Button>(f, "btn_Select").Visible && ClickCell(f, 1, 0) && TypeText(f, "neu"),
                        f => Dirtied(f) && Drop(f, "7\tNeu"),
                        f => Dirtied(f) && ClickCell(f, -1, 1) && Desktop.Key(f, Desktop.Delete),
                        // Closing with the edits unsaved asks first; Cancel keeps the form open.
                        f => Control(f).IsDirty && Desktop.CloseCross(f),
                        f => MessageBoxUp(f, "Achtung") && Desktop.Key(f, Desktop.Escape),
                        f => f == form && Control(f).IsDirty && Desktop.Click(Desktop.Find<Button>(f, "btn_Save")),
                        f => MessageBoxUp(f, "") && Desktop.Key(f, Desktop.Enter));
                // Read back from the database: Bernd is deleted, Clara is renamed and the dropped
                // row is stored.
                Assert.Equal(new[] { "1 neu", "3 Anna", "7 Neu" }, DbAccessTests.Texts(db.GetDataTable(Kunden + " ORDER BY [Nr]")));
            }
        }

        [Fact]
        public void SaveTakesTheRowStillBeingEdited()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            {
                // Typing x starts an edit of Anna's name cell without ending it, and Save is
                // called while that edit is still open.
                using (DataGridForm form = new DataGridForm(Command(db), EditMode.edit))
                    Desktop.Run(() => form.ShowDialog(),
                        Desktop.Activate,
                        f => ClickCell(f, 1, 2),
                        f => Desktop.Key(f, 'x'),
                        // A program's own toolbar saves without taking the focus from the grid.
                        f => { Control(f).Save(); return Desktop.CloseCross(f); });
                // Save committed the open cell edit, so Anna became x.
                Assert.Equal(new[] { "1 Clara", "2 Bernd", "3 x" }, DbAccessTests.Texts(db.GetDataTable(Kunden + " ORDER BY [Nr]")));
            }
        }

        [Fact]
        public void DroppedTextAddsRowsAndClosingAsksFirst()
        {
            DataTable table = Table(1);
            using (DataGridForm form = new DataGridForm(EditMode.edit))
            {
                form.setupData(table);
                // The dropped text holds three rows; the last begins with a tab, so its first
                // field is empty. Enter on the warning confirms closing.
                Desktop.Run(() => form.ShowDialog(),
                    Desktop.Activate,
                    f => Drop(f, "a\tb\r\nc\td\r\n\te") && Control(f).IsDirty && Desktop.CloseCross(f),
                    f => MessageBoxUp(f, "Achtung") && Desktop.Key(f, Desktop.Enter));
            }
            // The grid edits the DataTable handed to setupData in place, so the dropped rows
            // appear there, and the empty first field gives " e".
            Assert.Equal(new[] { "1 Name 1", "a b", "c d", " e" }, DbAccessTests.Texts(table));
        }
    }
}
