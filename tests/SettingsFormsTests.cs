/*
 * These tests check that SettingsForms stores control values per form number in the
 * u_cpwsfw_settings table and loads them back into matching controls. The forms are built in code
 * and never shown. Each Save goes through its own SettingsForms, which is disposed afterwards, and
 * the results are read back through plain queries on the same DBFunctions. Count and Value give
 * the number of rows and the value text for one form number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>S1: form settings in [Torderel].[u_cpwsfw_settings], forms built in code and not shown.</summary>
    public class SettingsFormsTests
    {
        [Fact]
        public void SavedSettingsLoadIntoAFreshFormAndASecondSaveChangesThem()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = Open(host))
            {
                // Form 2 is saved first, to prove that later saves of form 1 leave its rows
                // untouched.
                Save(db, 2, BuildForm("Zwei", false, 0, false));
                Save(db, 1, BuildForm("Hallo", true, 2, true));
                // The empty text and combo index -1 make sure every value asserted afterwards must
                // come from the database.
                Form loaded = BuildForm("", false, -1, false);
                using (SettingsForms settings = new SettingsForms(db))
                {
                    // Controls inside groupBox1 are filled as well, so loading follows nested
                    // control collections.
                    settings.LoadControlSettings(1, loaded.Controls);
                }
                Assert.Equal("Hallo", loaded.Controls["textBox1"].Text);
                Control group = loaded.Controls["groupBox1"];
                Assert.True(((CheckBox)group.Controls["checkBox1"]).Checked);
                Assert.Equal(2, ((ComboBox)group.Controls["comboBox1"]).SelectedIndex);
                Assert.True(((RadioButton)group.Controls["radioButton2"]).Checked);
                // Both radio buttons are stored, so after loading only the saved one is checked.
                Assert.False(((RadioButton)group.Controls["radioButton1"]).Checked);

                Save(db, 1, BuildForm("Neu", false, 1, false));
                // There are 5 rows: textBox1, checkBox1, comboBox1 and the two radio buttons;
                // groupBox1 gets no row of its own. Saving again overwrites these rows instead of
                // adding new ones.
                Assert.Equal(5, Count(db, 1));
                Assert.Equal("Neu", Value(db, 1, "textBox1"));
                // A nested control's key is its parent's name and its own joined by a dot. The
                // combo box is stored as its selected index in text form.
                Assert.Equal("1", Value(db, 1, "groupBox1.comboBox1"));
                Assert.Equal("Zwei", Value(db, 2, "textBox1"));
                Assert.Equal(5, Count(db, 2));
            }
        }

        [Fact]
        public void ExcludedControlsKeepTheirSettings()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = Open(host))
            {
                Save(db, 1, BuildForm("Hallo", true, 2, true));
                Form form = BuildForm("Neu", false, 0, false);
                using (SettingsForms settings = new SettingsForms(db))
                {
                    // Another form's settings, closed meanwhile, leave these usable.
                    new SettingsForms(db).Dispose();
                    List<Control> excluded = new List<Control> { form.Controls["textBox1"] };
                    Assert.True(settings.SaveControlSettings(1, form.Controls, excluded).OpSucceeded);
                }
                // The excluded text box keeps the "Hallo" saved earlier, while the check box takes
                // the new unchecked state, stored as "False".
                Assert.Equal("Hallo", Value(db, 1, "textBox1"));
                Assert.Equal("False", Value(db, 1, "groupBox1.checkBox1"));
            }
        }

        private static DBFunctions Open(TestHost host)
        {
            string key;
            // The returned key is not used here.
            return new DBFunctions(host.Config, "Einstellungen.mdb", out key, true);
        }

        /// <summary>textBox1 on the form; checkBox1, comboBox1 (three items) and radioButton1/2 in groupBox1.</summary>
        private static Form BuildForm(string text, bool check, int index, bool second)
        {
            Form form = new Form();
            GroupBox group = new GroupBox { Name = "groupBox1" };
            ComboBox combo = new ComboBox { Name = "comboBox1" };
            combo.Items.AddRange(new object[] { "A", "B", "C" });
            combo.SelectedIndex = index;
            group.Controls.Add(new CheckBox { Name = "checkBox1", Checked = check });
            group.Controls.Add(combo);
            group.Controls.Add(new RadioButton { Name = "radioButton1", Checked = !second });
            group.Controls.Add(new RadioButton { Name = "radioButton2", Checked = second });
            form.Controls.Add(new TextBox { Name = "textBox1", Text = text });
            form.Controls.Add(group);
            return form;
        }

        private static void Save(DBFunctions db, int formNumber, Form form)
        {
            using (SettingsForms settings = new SettingsForms(db))
            {
                Assert.True(settings.SaveControlSettings(formNumber, form.Controls).OpSucceeded);
            }
        }

        private static int Count(DBFunctions db, int formNumber)
        {
            // The form number is inserted into the SQL as a number, and the count comes back as an
            // object that Convert.ToInt32 turns into an int.
            return Convert.ToInt32(db.GetResultScalar("SELECT COUNT(*) FROM [TORDEREL].[u_cpwsfw_settings] WHERE [SetFormularnummer] = " + formNumber));
        }

        private static string Value(DBFunctions db, int formNumber, string key)
        {
            // The key is the dotted control path as stored, placed in quotes within the query.
            return (string)db.GetResultScalar("SELECT [SetWert] FROM [TORDEREL].[u_cpwsfw_settings] WHERE [SetFormularnummer] = " + formNumber + " AND [SetSchluessel] = '" + key + "'");
        }
    }
}
