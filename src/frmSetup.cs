/*
 * Grid editor for the DeviceParam table in ComParam.idb, which is opened by a relative path from
 * the working folder. Load only sets the connection string, and WinForms raises Load before the
 * first VisibleChanged. Each time the form becomes visible, the grid is refilled with the table's
 * ten columns. Save writes every row that has a COM value back to the table, updating the row with
 * that ComPort or inserting a new one.
 */
using System;
using System.Windows.Forms;

using System.Data.OleDb;

namespace iSetupCom
{
    /// <summary>
    /// Setup panel: edits the DeviceParam rows that the Run panel reads.
    /// </summary>
    public class frmSetup : System.Windows.Forms.Form
    {
        private DataGridView DataGridView1;
        private Button btnSave;

        string strConn;
        public frmSetup()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSetup));
            this.DataGridView1 = new System.Windows.Forms.DataGridView();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // DataGridView1
            // 
            this.DataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridView1.Location = new System.Drawing.Point(13, 64);
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.RowHeadersVisible = false;
            this.DataGridView1.RowTemplate.Height = 24;
            this.DataGridView1.Size = new System.Drawing.Size(525, 506);
            this.DataGridView1.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSave.BackgroundImage")));
            this.btnSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnSave.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnSave.Location = new System.Drawing.Point(363, 1);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(159, 58);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save Setting";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // frmSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(550, 582);
            this.ControlBox = false;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.DataGridView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "frmSetup";
            this.Load += new System.EventHandler(this.frmSetup_Load);
            this.VisibleChanged += new System.EventHandler(this.frmSetup_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void frmSetup_Load(object sender, EventArgs e)
        {
            strConn = "Provider=Microsoft.Jet.OLEDB.4.0;"
                    + "Data Source=ComParam.idb";
        }

        /// <summary>
        /// The grid is read again each time the panel is shown, since Search may have saved rows.
        /// </summary>
        private void frmSetup_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the panel also raises VisibleChanged, but only showing it reloads the grid.
            if (!this.Visible) return;
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr;
            // One buffer is reused for each row's ten values, in the order of both the columns and
            // the Select list.
            string[] s = new string[10];
            // Clearing first keeps rows from piling up each time the panel is shown.
            DataGridView1.Rows.Clear();
            // Columns are built only the first time the panel is shown; later showings keep them
            // and reload only the rows.
            if (DataGridView1.Columns.Count == 0)
            {
                string[] sCol = { "COM", "Baud Rate", "Data Bits", "Parity", "Stop Bits", "IP Address", "Port", "Protocol", "Mode", "Status" };
                int[] iWidth = { 48, 52, 40, 48, 40, 90, 48, 48, 52, 52 };
                // Columns.Add returns the new column's index, which sets that column's width from
                // iWidth at the same position.
                for (int i = 0; i < sCol.Length; i++) DataGridView1.Columns[DataGridView1.Columns.Add("", sCol[i])].Width = iWidth[i];
            }
            conn.ConnectionString = strConn;
            // If opening the database or reading fails with an OleDbException, such as for a
            // missing file, the grid keeps only the rows read so far.
            try
            {
                conn.Open();
                cmd.Connection = conn;
                cmd.CommandText = "Select ComPort, BaudRate, DataBits, Parity, StopBits, IP_Addr, NetPort, Protocol, NetMode, Status from DeviceParam";
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Convert.ToString turns a DBNull field into an empty string, so a null field
                    // shows as a blank cell.
                    for (int i = 0; i < s.Length; i++) s[i] = Convert.ToString(dr.GetValue(i));
                    DataGridView1.Rows.Add(s);
                }
                dr.Close();
                conn.Close();
            }
            catch (OleDbException)
            {
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr;
            string strCom;
            bool bExist;

            conn.ConnectionString = strConn;
            try
            {
                conn.Open();
                cmd.Connection = conn;
                // The grid's empty new-row line has null cells, so its COM value converts to an
                // empty string and that row is skipped.
                foreach (DataGridViewRow row in DataGridView1.Rows)
                {
                    strCom = Convert.ToString(row.Cells[0].Value);
                    // Rows with an empty COM cell are skipped, as in frmSearch.
                    if (strCom == "") continue;
                    cmd.CommandText = "Select * from DeviceParam where ComPort=?";
                    cmd.Parameters.Clear();
                    // The COM name is upper-cased for both the lookup and the write, so a row
                    // typed as com3 matches and is stored as COM3.
                    cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                    dr = cmd.ExecuteReader();
                    // Only whether a match exists matters; the reader is closed before the same
                    // command is reused for the write.
                    bExist = dr.Read();
                    dr.Close();
                    // ComPort is the key: an existing row is updated, otherwise one is inserted.
                    if (bExist)
                        cmd.CommandText = "Update DeviceParam set BaudRate=?, DataBits=?, Parity=?, StopBits=?, IP_Addr=?, "
                            + " NetPort=?, Protocol=?, NetMode=?, Status=? where ComPort=?";
                    else
                        cmd.CommandText = "Insert into DeviceParam Values(?,?,?,?,?,?,?,'',?,?,?,'','','','')";
                    // Parameters bind to the ? marks by position, not by name, so ComPort must
                    // come first for Insert and last for Update, with the nine grid values
                    // between.
                    cmd.Parameters.Clear();
                    if (!bExist) cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                    // Cells 1 to 9 give BaudRate through Status in grid-column order, all as
                    // strings.
                    for (int i = 1; i < 10; i++)
                        cmd.Parameters.AddWithValue("@" + i, Convert.ToString(row.Cells[i].Value));
                    if (bExist) cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                    // Each row is written as it is reached, with no transaction around them, so an
                    // OleDbException partway leaves the earlier rows written and the later ones
                    // not.
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
                MessageBox.Show("Save the settings have been completed.");
            }
            catch (OleDbException e1)
            {
                MessageBox.Show(e1.Message);
            }
        }
    }
}
