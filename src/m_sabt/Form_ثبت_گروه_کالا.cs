/*
 * A Windows Forms dialog for adding, renaming and deleting rows of Table_group_kala, where each
 * row is a numeric code and a name. The grid lists the groups. Load, insert, rename, delete and
 * new-entry each rescan the grid and put the last listed row's code plus one into the read-only
 * code box as the next code. Typing in the name box queries the database again and filters the
 * grid. Picking a row copies its values into the boxes and switches the buttons from insert to
 * edit and delete; the new-entry button switches them back.
 */
namespace Daroo.m_sabt
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Windows.Forms;

    public class Form_ثبت_گروه_کالا : Form
    {
        /// <summary>
        /// The next code most recently computed for a new group, written by load, insert and
        /// new-entry alongside the code box.
        /// </summary>
        private int code_group = 0;
        private DataGridViewTextBoxColumn codeDataGridViewTextBoxColumn;
        private IContainer components = null;
        private DataSet_daroo dataSet_daroo;
        private DataGridView dataGridView1;
        private GroupBox groupBox1;
        private Button button_new;
        private Button button_close;
        private Button button_del;
        private Button button_edit;
        private Button button_sabt;
        private Label label_name;
        private Label label_code;
        private TextBox textBox_code;
        private TextBox textBox_name;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        /// <summary>
        /// Binds the grid to the dataset's Table_group_kala. Load sets it as the grid source, and
        /// the name filter later replaces it with its own table.
        /// </summary>
        private BindingSource tablegroupkalaBindingSource;
        /// <summary>
        /// Supplies Fill and the insert, update and delete queries. ClearBeforeFill is set, so each
        /// Fill replaces the dataset rows rather than appending to them.
        /// </summary>
        private Daroo.DataSet_darooTableAdapters.Table_group_kalaTableAdapter table_group_kalaTableAdapter;

        public Form_ثبت_گروه_کالا()
        {
            this.InitializeComponent();
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            // Also reached by Escape, since this button is the form's CancelButton.
            this.Close();
        }

        private void button_del_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel leaves everything unchanged; only OK deletes.
                if (MessageBox.Show("آیا این گروه حذف شود ؟", "توجــــه", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    // The code box holds the picked row's code, because delete is enabled only
                    // after a row is picked. An empty or non-numeric box makes the conversion
                    // throw, and the catch below shows its message.
                    this.table_group_kalaTableAdapter.DeleteQuery(Convert.ToInt32(this.textBox_code.Text));
                    MessageBox.Show("نام گروه با موفقیت حذف شد");
                    // Clear re-runs the name filter with empty text, so the scan below sees every
                    // group and not only those matching the picked name.
                    this.textBox_name.Clear();
                    int code = 0;
                    int rowCount = this.dataGridView1.Rows.Count;
                    // Rows 0 to Count-2 are scanned so the grid's trailing blank new-entry row is
                    // skipped. The next code is the last shown row's code plus one, not the
                    // largest. With codes 1, 2, 5 the count is 4, the loop ends on 5 and the code
                    // becomes 6. With no groups only the blank row exists, so the code becomes 1.
                    for (int i = 0; i <= rowCount - 2; i++)
                    {
                        code = int.Parse(this.dataGridView1.Rows[i].Cells[0].Value.ToString());
                    }
                    code++;
                    this.textBox_code.Text = code.ToString();
                    // This refills the dataset, but after Clear the grid shows the filter's own
                    // table, so the grid itself is not changed by this Fill.
                    this.table_group_kalaTableAdapter.Fill(this.dataSet_daroo.Table_group_kala);
                    this.textBox_name.Clear();
                    this.textBox_name.Focus();
                }
            }                                    
            catch 
            {
                // Any failure above lands here. This includes a throwing DeleteQuery, in which
                // case the code box keeps the deleted group's code.
                MessageBox.Show("لطفا از فرم ثبت گروه دارو خارج شوید و دوباره وارد شده و اقدام به حذف گروه مورد نظر نمایید نمایید");
            }
        }

        private void button_edit_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("آیا نام گروه ویرایش شود ؟", "توجـــه", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    // Only an exactly empty name is refused; a name of spaces passes and is stored
                    // as typed, since rename does not trim.
                    if (this.textBox_name.Text == "")
                    {
                        MessageBox.Show("لطفا نام گروه را وارد نمایید");
                        this.textBox_name.Focus();
                    }
                    else
                    {
                        // The code is converted twice from the same box, so the row being renamed
                        // is the one last picked in the grid.
                        this.table_group_kalaTableAdapter.UpdateQuery(this.textBox_name.Text, Convert.ToInt32(this.textBox_code.Text), Convert.ToInt32(this.textBox_code.Text));
                        MessageBox.Show("نام گروه با موفقیت ویرایش شد");
                        this.textBox_name.Clear();
                        // Renaming changes no codes, so the next code is found by the same
                        // last-row scan as in delete.
                        int code = 0;
                        int rowCount = this.dataGridView1.Rows.Count;
                        for (int i = 0; i <= rowCount - 2; i++)
                        {
                            code = int.Parse(this.dataGridView1.Rows[i].Cells[0].Value.ToString());
                        }
                        code++;
                        this.textBox_code.Text = code.ToString();
                        this.table_group_kalaTableAdapter.Fill(this.dataSet_daroo.Table_group_kala);
                        this.textBox_name.Clear();
                        this.textBox_name.Focus();
                    }
                }
            }
            catch 
            {
                MessageBox.Show("لطفا از فرم ثبت گروه دارو خارج شوید و دوباره وارد شده و اقدام به ویرایش گروه  نمایید");
            }
        }

        private void button_sabt_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty name inserts nothing. A name of only spaces passes this check and is
                // trimmed to empty before InsertQuery.
                if (this.textBox_name.Text == "")
                {
                    this.textBox_name.Focus();
                }
                else
                {
                    // The code comes from the code box, which load, new-entry or the last insert
                    // filled with the next code. If InsertQuery throws, the catch skips the rescan
                    // and the code box keeps its value.
                    this.table_group_kalaTableAdapter.InsertQuery(Convert.ToInt32(this.textBox_code.Text), this.textBox_name.Text.Trim());
                    MessageBox.Show("نام گروه با موفقیط ثبت شد");
                    this.table_group_kalaTableAdapter.Fill(this.dataSet_daroo.Table_group_kala);
                    this.textBox_name.Clear();
                    this.textBox_name.Focus();
                }              
                // This scan comes after Clear. Clear fires the name filter with empty text, which
                // reloads every group, so the group just inserted counts as the last row. The scan
                // also runs when the name was empty and nothing was inserted.
                int code = 0;
                int rowCount = this.dataGridView1.Rows.Count;
                for (int i = 0; i <= rowCount - 2; i++)
                {
                    code = int.Parse(this.dataGridView1.Rows[i].Cells[0].Value.ToString());
                }
                this.textBox_name.Clear();
                this.textBox_name.Focus();
                code++;
                this.textBox_code.Text = code.ToString();
                // Kept in step with the code box.
                this.code_group = code;
            }
            catch
            {
                MessageBox.Show("لطفا از فرم ثبت گروه دارو خارج شوید و دوباره وارد شده و اقدام به ثبت گروه جدید نمایید");
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Cell 0 holds the code and cell 1 the name, matching the column order added in
                // InitializeComponent. Clicking the blank row gives a null value and the handler
                // silently stops. The code is read first: setting the name re-runs the name filter,
                // which can make another group the current row.
                this.textBox_code.Text = this.dataGridView1.CurrentRow.Cells[0].Value.ToString();
                this.textBox_name.Text = this.dataGridView1.CurrentRow.Cells[1].Value.ToString();
                // A picked row can only be edited or deleted. The new-entry button turns insert
                // back on.
                this.button_sabt.Enabled = false;
                // Row-mode buttons. The name box gets focus so the picked name can be edited at
                // once.
                this.button_del.Enabled = true;
                this.button_edit.Enabled = true;
                this.textBox_name.Focus();
                // A blank code switches the form back to new-entry mode.
                if (this.textBox_code.Text.Trim() == "")
                {
                    // The cell event args are passed on as plain EventArgs; button_new_Click does
                    // not read them.
                    this.button_new_Click(sender, e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wired to CellContentClick but empty; row picking is handled by CellClick.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Shows the next code and leaves only insert enabled, the reverse of picking a row.
        /// </summary>
        private void button_new_Click(object sender, EventArgs e)
        {
            try
            {
                int code = 0;
                // Clear re-runs the name filter with empty text, so the scan below sees every group
                // and not only those matching a picked name.
                this.textBox_name.Clear();
                this.textBox_name.Focus();
                int rowCount = this.dataGridView1.Rows.Count;
                for (int i = 0; i <= rowCount - 2; i++)
                {
                    // A code cell that holds no number makes int.Parse throw, and the catch shows
                    // the reopen message with the buttons unchanged.
                    code = int.Parse(this.dataGridView1.Rows[i].Cells[0].Value.ToString());
                }
                code++;
                this.textBox_code.Text = code.ToString();
                this.code_group = code;
                this.textBox_name.Clear();
                this.textBox_name.Focus();
                // Insert mode: a picked row's edit and delete are turned off until another row is
                // clicked.
                this.button_sabt.Enabled = true;
                this.button_del.Enabled = false;
                this.button_edit.Enabled = false;
            }
            catch 
            {
                MessageBox.Show("لطفا از فرم ثبت گروه دارو خارج شوید و دوباره وارد شده و اقدام به ثبت گروه جدید نمایید");
            }
        }

        /// <summary>
        /// Errors are swallowed here. If the Fill fails, the code box stays empty, and a later
        /// insert fails at the code conversion.
        /// </summary>
        private void Form_ثبت_گروه_کالا_Load(object sender, EventArgs e)
        {
            try
            {
                // The grid must be filled before the scan below, or only the blank row is seen and
                // the code becomes 1. It is bound once the rows are there: under Mono a grid bound to
                // an empty list moves onto its blank row when the first rows arrive and never lists them.
                this.table_group_kalaTableAdapter.Fill(this.dataSet_daroo.Table_group_kala);
                this.dataGridView1.DataSource = this.tablegroupkalaBindingSource;
                int code = 0;
                int rowCount = this.dataGridView1.Rows.Count;
                for (int i = 0; i <= rowCount - 2; i++)
                {
                    code = int.Parse(this.dataGridView1.Rows[i].Cells[0].Value.ToString());
                }
                code++;
                this.textBox_code.Text = code.ToString();
                // Load does not touch the buttons, so the form opens in insert mode as set up in
                // InitializeComponent.
                this.code_group = code;
            }
            catch
            {
            }
        }

        private void textBox_name_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs on every keystroke and on each Clear. It matches the name anywhere in the
                // text, and empty text lists all groups. The text is passed as a parameter, so
                // quotes in a name don't change the query.
                SqlDataAdapter adapter = new SqlDataAdapter
                {
                    SelectCommand = new SqlCommand
                    {
                        Connection = new SqlConnection(Properties.Settings.Default.Database_darooConnectionString),
                        CommandText = "SELECT * FROM Table_group_kala where name like  N'%' + @name + N'%'"
                    }
                };
                adapter.SelectCommand.Parameters.Add("@name", SqlDbType.NVarChar).Value = this.textBox_name.Text;
                DataTable dataTable = new DataTable();
                // The adapter opens the closed connection for this fill and closes it again
                // afterwards.
                adapter.Fill(dataTable);
                // This replaces the binding source, so later Fill calls reach the grid only after
                // the next text change. Columns still bind by the names code and name, since
                // automatic columns are off. On any failure the old list stays.
                this.dataGridView1.DataSource = dataTable;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The components container holds the binding source, which was created with it. Controls
        /// on the form are disposed by the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls and wires every handler used above: Load, the name box's
        /// TextChanged, the grid's cell clicks and the five buttons. The code box is disabled, so
        /// codes are only ever set by code. Delete and edit start disabled, while insert starts
        /// enabled. The grid's two columns bind by the property names code and name, and automatic
        /// columns are off, so any source with those columns fills them. BeginInit and EndInit
        /// bracket the setup of the grid, binding source and dataset so they apply their settings
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            DataGridViewCellStyle style2 = new DataGridViewCellStyle();
            this.label_code = new Label();
            this.textBox_name = new TextBox();
            this.label_name = new Label();
            this.textBox_code = new TextBox();
            this.groupBox1 = new GroupBox();
            this.button_new = new Button();
            this.button_close = new Button();
            this.button_del = new Button();
            this.button_edit = new Button();
            this.button_sabt = new Button();
            this.dataGridView1 = new DataGridView();
            this.tablegroupkalaBindingSource = new BindingSource(this.components);
            this.dataSet_daroo = new DataSet_daroo();
            this.table_group_kalaTableAdapter = new Daroo.DataSet_darooTableAdapters.Table_group_kalaTableAdapter();
            this.codeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.nameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            ((ISupportInitialize)this.tablegroupkalaBindingSource).BeginInit();
            this.dataSet_daroo.BeginInit();
            this.SuspendLayout();
            this.label_code.AutoSize = true;
            this.label_code.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label_code.Location = new Point(342, 22);
            this.label_code.Name = "label_code";
            this.label_code.RightToLeft = RightToLeft.No;
            this.label_code.Size = new Size(51, 13);
            this.label_code.TabIndex = 0;
            this.label_code.Text = ": کد گروه ";
            this.textBox_name.Location = new Point(9, 42);
            this.textBox_name.Name = "textBox_name";
            this.textBox_name.RightToLeft = RightToLeft.Yes;
            this.textBox_name.Size = new Size(327, 21);
            this.textBox_name.TabIndex = 1;
            this.textBox_name.TextChanged += new EventHandler(this.textBox_name_TextChanged);
            this.label_name.AutoSize = true;
            this.label_name.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label_name.Location = new Point(342, 49);
            this.label_name.Name = "label_name";
            this.label_name.RightToLeft = RightToLeft.No;
            this.label_name.Size = new Size(53, 13);
            this.label_name.TabIndex = 2;
            this.label_name.Text = ": نام گروه ";
            this.textBox_code.BackColor = Color.FromArgb(255, 255, 128);
            this.textBox_code.Enabled = false;
            this.textBox_code.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.textBox_code.ForeColor = Color.Blue;
            this.textBox_code.Location = new Point(254, 19);
            this.textBox_code.Name = "textBox_code";
            this.textBox_code.RightToLeft = RightToLeft.No;
            this.textBox_code.Size = new Size(82, 21);
            this.textBox_code.TabIndex = 0;
            this.textBox_code.TextAlign = HorizontalAlignment.Center;
            this.groupBox1.Controls.Add(this.button_new);
            this.groupBox1.Controls.Add(this.button_close);
            this.groupBox1.Controls.Add(this.button_del);
            this.groupBox1.Controls.Add(this.button_edit);
            this.groupBox1.Controls.Add(this.button_sabt);
            this.groupBox1.Controls.Add(this.dataGridView1);
            this.groupBox1.Controls.Add(this.textBox_code);
            this.groupBox1.Controls.Add(this.label_code);
            this.groupBox1.Controls.Add(this.label_name);
            this.groupBox1.Controls.Add(this.textBox_name);
            this.groupBox1.Font = new Font("Tahoma", 8.25f);
            this.groupBox1.Location = new Point(5, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = RightToLeft.Yes;
            this.groupBox1.Size = new Size(435, 262);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "   ثبت گروه کالا   ";
            this.button_new.Location = new Point(94, 69);
            this.button_new.Name = "button_new";
            this.button_new.Size = new Size(75, 30);
            this.button_new.TabIndex = 7;
            this.button_new.Text = "جدید";
            this.button_new.UseVisualStyleBackColor = true;
            this.button_new.Click += new EventHandler(this.button_new_Click);
            this.button_close.DialogResult = DialogResult.Cancel;
            this.button_close.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button_close.Location = new Point(9, 69);
            this.button_close.Name = "button_close";
            this.button_close.Size = new Size(84, 30);
            this.button_close.TabIndex = 5;
            this.button_close.Text = "خروج";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new EventHandler(this.button_close_Click);
            this.button_del.Enabled = false;
            this.button_del.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button_del.Location = new Point(169, 69);
            this.button_del.Name = "button_del";
            this.button_del.Size = new Size(84, 30);
            this.button_del.TabIndex = 4;
            this.button_del.Text = "حذف";
            this.button_del.UseVisualStyleBackColor = true;
            this.button_del.Click += new EventHandler(this.button_del_Click);
            this.button_edit.Enabled = false;
            this.button_edit.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button_edit.Location = new Point(254, 69);
            this.button_edit.Name = "button_edit";
            this.button_edit.Size = new Size(84, 30);
            this.button_edit.TabIndex = 3;
            this.button_edit.Text = "ویرایش";
            this.button_edit.UseVisualStyleBackColor = true;
            this.button_edit.Click += new EventHandler(this.button_edit_Click);
            this.button_sabt.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button_sabt.Location = new Point(339, 69);
            this.button_sabt.Name = "button_sabt";
            this.button_sabt.Size = new Size(84, 30);
            this.button_sabt.TabIndex = 2;
            this.button_sabt.Text = "ثبت";
            this.button_sabt.UseVisualStyleBackColor = true;
            this.button_sabt.Click += new EventHandler(this.button_sabt_Click);
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.codeDataGridViewTextBoxColumn, this.nameDataGridViewTextBoxColumn });
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.BackgroundColor = SystemColors.ButtonHighlight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(6, 105);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new Size(420, 148);
            this.dataGridView1.TabIndex = 6;
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.tablegroupkalaBindingSource.DataMember = "Table_group_kala";
            this.tablegroupkalaBindingSource.DataSource = this.dataSet_daroo;
            this.dataSet_daroo.DataSetName = "DataSet_daroo";
            this.dataSet_daroo.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            this.table_group_kalaTableAdapter.ClearBeforeFill = true;
            this.codeDataGridViewTextBoxColumn.DataPropertyName = "code";
            style.BackColor = Color.FromArgb(255, 255, 192);
            style.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 178);
            style.SelectionBackColor = Color.FromArgb(255, 192, 128);
            style.SelectionForeColor = Color.Black;
            this.codeDataGridViewTextBoxColumn.DefaultCellStyle = style;
            this.codeDataGridViewTextBoxColumn.HeaderText = "کد ";
            this.codeDataGridViewTextBoxColumn.Name = "codeDataGridViewTextBoxColumn";
            this.codeDataGridViewTextBoxColumn.Width = 50;
            this.nameDataGridViewTextBoxColumn.DataPropertyName = "name";
            style2.BackColor = Color.FromArgb(224, 224, 224);
            style2.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 178);
            style2.SelectionBackColor = Color.Silver;
            style2.SelectionForeColor = Color.Black;
            this.nameDataGridViewTextBoxColumn.DefaultCellStyle = style2;
            this.nameDataGridViewTextBoxColumn.HeaderText = "نام گروه";
            this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            this.nameDataGridViewTextBoxColumn.Width = 320;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FloralWhite;
            this.CancelButton = this.button_close;
            this.ClientSize = new Size(447, 270);
            this.Controls.Add(this.groupBox1);
            this.Name = "Form_ثبت_گروه_کالا";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "   فرم ثبت گروه دارو";
            this.Load += new EventHandler(this.Form_ثبت_گروه_کالا_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)this.dataGridView1).EndInit();
            ((ISupportInitialize)this.tablegroupkalaBindingSource).EndInit();
            this.dataSet_daroo.EndInit();
            this.ResumeLayout(false);
        }
    }
}
