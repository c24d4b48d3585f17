/*
 * Reaches the form's private controls through reflection by field name and reads the screen and
 * the database in the same code:name shape, so a test can compare them directly. Clicking a button
 * that opens a message box blocks until the box closes. The answering timer therefore ticks inside
 * the box's own modal loop, records the text from its msgbox_text field and sets its DialogResult.
 * The static constructor must change the connection string before any adapter query runs, and the
 * instance constructor reseeds the table before every test. The largest seeded code, 5, makes 6
 * the next code the tests expect.
 */
namespace Daroo.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Daroo.DataSet_darooTableAdapters;
    using Daroo.m_sabt;
    using Xunit;

    /// <summary>
    /// Drives the product-group form against the SQL Server stand-in, whose table is seeded anew for
    /// each test with the groups 1, 2 and 5. Message boxes are answered by a WinForms timer.
    /// </summary>
    public class FormTests : IDisposable
    {
        /// <summary>
        /// Every query opens and closes its own connection, so this adapter carries no open
        /// connection from one test to the next.
        /// </summary>
        private readonly Table_group_kalaTableAdapter adapter = new Table_group_kalaTableAdapter();
        /// <summary>
        /// Box texts in the order Answer met them; tests compare the whole list, so one extra or
        /// missing box fails them.
        /// </summary>
        private readonly List<string> shown = new List<string>();
        /// <summary>
        /// Set by Open or by the timer in the start test; it stays null when a test never opens a
        /// form, which Dispose checks.
        /// </summary>
        private Form_ثبت_گروه_کالا form;

        /// <summary>
        /// The settings class is found by name in the assembly of DataSet_daroo and changed through
        /// its indexer for this process only; the static constructor runs before the first instance
        /// is built, so the adapter never reaches the configured server.
        /// </summary>
        static FormTests()
        {
            // The xunit console's test domain has no entry assembly, so Mono's settings provider reads
            // no config file there: the setting is pointed here at the stand-in that the test command
            // starts on port 14330.
            PropertyInfo settings = typeof(DataSet_daroo).Assembly.GetType("Daroo.Properties.Settings").GetProperty("Default");
            ((SettingsBase)settings.GetValue(null))["Database_darooConnectionString"] = "Data Source=127.0.0.1,14330;Initial Catalog=Database_daroo;User ID=daroo;Password=daroo";
        }

        /// <summary>
        /// Deleting every code the table holds, then inserting the three groups, gives each test
        /// the same table regardless of what an earlier test added or removed.
        /// </summary>
        public FormTests()
        {
            foreach (string group in this.Groups())
            {
                // Groups yields "code:name", so the text before the colon is the code.
                this.adapter.DeleteQuery(int.Parse(group.Split(':')[0]));
            }
            this.adapter.InsertQuery(1, "مسکن قوی");
            this.adapter.InsertQuery(2, "مسکن");
            this.adapter.InsertQuery(5, "ویتامین");
        }

        public void Dispose()
        {
            // Closing by Escape or by the start test already disposes the form; disposing it again
            // here does nothing more.
            if (this.form != null)
            {
                this.form.Dispose();
            }
        }

        /// <summary>
        /// Program.Main blocks in Application.Run until its form closes. The checks therefore run
        /// in the timer tick, which fires from that loop once the form appears in
        /// Application.OpenForms. Closing the form then ends Run and lets Invoke return.
        /// </summary>
        [Fact]
        public void Start_OpensTheFormListingEveryGroupWithTheNextCode()
        {
            List<string> grid = null;
            string code = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                this.form = Application.OpenForms.OfType<Form_ثبت_گروه_کالا>().FirstOrDefault();
                if (this.form != null)
                {
                    timer.Stop();
                    grid = this.Grid();
                    code = this.Field<TextBox>("textBox_code").Text;
                    this.form.Close();
                }
            };
            timer.Start();
            // Main takes no parameters, so null is passed as the argument list.
            typeof(Form_ثبت_گروه_کالا).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();
            Assert.Equal(new string[] { "1:مسکن قوی", "2:مسکن", "5:ویتامین" }, grid);
            // The next code is one more than the largest code, 5, and not the count plus one, 3 +
            // 1 = 4.
            Assert.Equal("6", code);
        }

        [Fact]
        public void Register_InsertsTheTrimmedNameAndShowsTheNextCode()
        {
            this.Open();
            // The spaces on both sides check that the name is trimmed before it is stored as
            // "6:قطره".
            this.Field<TextBox>("textBox_name").Text = "  قطره  ";
            this.Answer("button_sabt", DialogResult.OK);
            Assert.Equal(new string[] { "نام گروه با موفقیط ثبت شد" }, this.shown);
            Assert.Contains("6:قطره", this.Groups());
            // The grid must equal a fresh read of the table, which shows the form reloads it after
            // registering.
            Assert.Equal(this.Groups(), this.Grid());
            // With 6 now taken the largest code is 6, so the box shows 7.
            Assert.Equal("7", this.Field<TextBox>("textBox_code").Text);
        }

        [Fact]
        public void Pick_PutsTheGroupInTheBoxesAndTurnsOnEditAndDelete()
        {
            this.Open();
            // Row 1 is group 2, since the seeded grid lists 1, 2 and 5 in that order, as the start
            // test shows.
            this.ClickRow(1);
            Assert.Equal("2", this.Field<TextBox>("textBox_code").Text);
            Assert.Equal("مسکن", this.Field<TextBox>("textBox_name").Text);
            Assert.False(this.Field<Button>("button_sabt").Enabled);
            Assert.True(this.Field<Button>("button_edit").Enabled);
            Assert.True(this.Field<Button>("button_del").Enabled);
        }

        [Fact]
        public void Rename_UpdatesThePickedGroup()
        {
            this.Open();
            this.ClickRow(1);
            this.Field<TextBox>("textBox_name").Text = "شربت";
            this.Answer("button_edit", DialogResult.OK);
            Assert.Equal(new string[] { "آیا نام گروه ویرایش شود ؟", "نام گروه با موفقیت ویرایش شد" }, this.shown);
            // The first box is the question answered OK, the second the confirmation; only the
            // name of code 2 changes.
            Assert.Equal(new string[] { "1:مسکن قوی", "2:شربت", "5:ویتامین" }, this.Groups());
            Assert.Equal(this.Groups(), this.Grid());
            Assert.Equal("6", this.Field<TextBox>("textBox_code").Text);
        }

        [Fact]
        public void Delete_RemovesThePickedGroup()
        {
            this.Open();
            this.ClickRow(1);
            this.Answer("button_del", DialogResult.OK);
            Assert.Equal(new string[] { "آیا این گروه حذف شود ؟", "نام گروه با موفقیت حذف شد" }, this.shown);
            Assert.Equal(new string[] { "1:مسکن قوی", "5:ویتامین" }, this.Groups());
            Assert.Equal(this.Groups(), this.Grid());
            // With 2 gone the largest code is still 5, so the next code stays 6.
            Assert.Equal("6", this.Field<TextBox>("textBox_code").Text);
        }

        [Fact]
        public void New_ShowsTheNextCodeAndTurnsRegisterBackOn()
        {
            this.Open();
            // A row is picked first so the test shows that button_new undoes the picked state.
            this.ClickRow(0);
            this.Field<Button>("button_new").PerformClick();
            Assert.Equal("6", this.Field<TextBox>("textBox_code").Text);
            Assert.Equal("", this.Field<TextBox>("textBox_name").Text);
            Assert.True(this.Field<Button>("button_sabt").Enabled);
            Assert.False(this.Field<Button>("button_edit").Enabled);
            Assert.False(this.Field<Button>("button_del").Enabled);
        }

        [Fact]
        public void Search_ListsTheGroupsWhoseNameHoldsTheText()
        {
            this.Open();
            // Typing in the name box filters the grid; this text is a part of group 5's name only.
            this.Field<TextBox>("textBox_name").Text = "تامی";
            Assert.Equal(new string[] { "5:ویتامین" }, this.Grid());
            // Clearing the text lists every group again.
            this.Field<TextBox>("textBox_name").Text = "";
            Assert.Equal(this.Groups(), this.Grid());
        }

        [Fact]
        public void Escape_ClosesTheForm()
        {
            this.Open();
            // ProcessDialogKey is protected, so it is called by reflection to act as a pressed
            // Escape without a real key event.
            MethodInfo key = typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic);
            key.Invoke(this.form, new object[] { Keys.Escape });
            // A form shown without ShowDialog is disposed when it closes, so IsDisposed shows that
            // Escape closed it.
            Assert.True(this.form.IsDisposed);
        }

        [Fact]
        public void NextCode_IsOneWithNoGroups()
        {
            // With all three seeded codes deleted the table is empty before the form opens.
            foreach (int code in new int[] { 1, 2, 5 })
            {
                this.adapter.DeleteQuery(code);
            }
            this.Open();
            Assert.Equal("1", this.Field<TextBox>("textBox_code").Text);
        }

        [Fact]
        public void Register_WithAnEmptyNameInsertsNothing()
        {
            this.Open();
            this.Answer("button_sabt", DialogResult.OK);
            // An empty name shows no box at all and leaves the three seeded rows and the next code
            // 6.
            Assert.Empty(this.shown);
            Assert.Equal(3, this.Groups().Count);
            Assert.Equal("6", this.Field<TextBox>("textBox_code").Text);
        }

        [Fact]
        public void Register_OfACodeAlreadyTakenShowsTheFormsMessageAndAddsNothing()
        {
            this.Open();
            // Code 6 is taken after the form has already shown 6 as the next code, so registering
            // meets a code in use; the four rows are 1, 2, 5 and this 6.
            this.adapter.InsertQuery(6, "پماد");
            this.Field<TextBox>("textBox_name").Text = "قطره";
            this.Answer("button_sabt", DialogResult.OK);
            Assert.Equal(new string[] { "لطفا از فرم ثبت گروه دارو خارج شوید و دوباره وارد شده و اقدام به ثبت گروه جدید نمایید" }, this.shown);
            Assert.DoesNotContain("6:قطره", this.Groups());
            Assert.Equal(4, this.Groups().Count);
        }

        [Fact]
        public void Rename_ToAnEmptyNameIsRefused()
        {
            this.Open();
            this.ClickRow(1);
            this.Field<TextBox>("textBox_name").Text = "";
            this.Answer("button_edit", DialogResult.OK);
            // The question comes before the check of the name, so an empty name is refused only
            // after OK.
            Assert.Equal(new string[] { "آیا نام گروه ویرایش شود ؟", "لطفا نام گروه را وارد نمایید" }, this.shown);
            Assert.Contains("2:مسکن", this.Groups());
        }

        [Theory]
        [InlineData("button_edit")]
        [InlineData("button_del")]
        public void Cancel_OnTheQuestionChangesNothing(string button)
        {
            this.Open();
            this.ClickRow(1);
            this.Field<TextBox>("textBox_name").Text = "شربت";
            this.Answer(button, DialogResult.Cancel);
            // Cancel on the question is the only box shown, and the table keeps its seeded rows.
            Assert.Single(this.shown);
            Assert.Equal(new string[] { "1:مسکن قوی", "2:مسکن", "5:ویتامین" }, this.Groups());
        }

        /// <summary>
        /// Show returns at once, unlike ShowDialog; DoEvents handles the messages that showing
        /// queued before the test reads the controls.
        /// </summary>
        private void Open()
        {
            this.form = new Form_ثبت_گروه_کالا();
            this.form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Reads the designer field of that name from the open form; a name the form does not
        /// declare gives a null FieldInfo and a NullReferenceException here.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)typeof(Form_ثبت_گروه_کالا).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.form);
        }

        /// <summary>
        /// CurrentCell is set first so the current row and the raised CellClick point at the same
        /// row, as a mouse click would leave them; OnCellClick is protected and is reached by
        /// reflection.
        /// </summary>
        private void ClickRow(int row)
        {
            DataGridView grid = this.Field<DataGridView>("dataGridView1");
            grid.CurrentCell = grid.Rows[row].Cells[0];
            MethodInfo click = typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic);
            click.Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row) });
        }

        /// <summary>
        /// Clicks the button, answering each message box it shows and keeping its text.
        /// </summary>
        private void Answer(string button, DialogResult answer)
        {
            // PerformClick runs the button's handler on this thread and returns only when it ends.
            // Each modal box the handler opens runs its own message loop, where this timer ticks
            // and answers it. Every box in one click therefore gets the same answer.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // ToArray takes a copy first, because answering a box can change
                // Application.OpenForms while the loop runs.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // A form counts as a message box only if its type declares the private field
                    // msgbox_text; the form under test has none, as the empty list in the
                    // empty-name test shows.
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        this.shown.Add((string)text.GetValue(open));
                        // Setting DialogResult ends the box's ShowDialog with that result; the
                        // handler then goes on to its next step.
                        open.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            this.Field<Button>(button).PerformClick();
            timer.Dispose();
        }

        private List<string> Grid()
        {
            DataGridView grid = this.Field<DataGridView>("dataGridView1");
            // IsNewRow marks the grid's blank row for adding, which holds no group and is left
            // out.
            return grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow).Select(row => row.Cells[0].Value + ":" + row.Cells[1].Value).ToList();
        }

        private List<string> Groups()
        {
            DataTable table = new DataTable();
            this.adapter.Fill(table);
            // Ordering by code matches the grid's order and the expected arrays; the cast to int
            // holds because the column arrives from SQL Server as int.
            return table.Rows.Cast<DataRow>().OrderBy(row => (int)row["code"]).Select(row => row["code"] + ":" + row["name"]).ToList();
        }
    }
}
