using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Data.OleDb;

namespace iSetupCom
{
    /// <summary>
    /// Run panel: one objComNet for each enabled DeviceParam row, one under the other.
    /// </summary>
    public class frmView : System.Windows.Forms.Form
    {
        private List<objComNet> lstComNet = new List<objComNet>();
        string strConn;

        public frmView()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(550, 582);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "frmView";
            this.Load += new System.EventHandler(this.frmView_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmView_Load(object sender, EventArgs e)
        {
            // Mono raises Load again each time the window is re-created (as setting MdiParent
            // does), so the panel fills itself on the first Load only.
            if (strConn != null) return;
            strConn = "Provider=Microsoft.Jet.OLEDB.4.0;"
                    + "Data Source=ComParam.idb";
            InitView();
        }

        /// <summary>
        /// Builds the bridges from the enabled rows; setProty comes before the control is shown,
        /// whose Load starts the workers. If the settings database cannot be opened, the panel
        /// stays empty.
        /// </summary>
        public void InitView()
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr;
            objComNet oCN;
            conn.ConnectionString = strConn;
            try
            {
                conn.Open();
                cmd.Connection = conn;
                cmd.CommandText = "Select ComPort, BaudRate, DataBits, Parity, StopBits, IP_Addr, NetPort, Protocol, NetMode "
                    + " from DeviceParam where Status=?";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Status", "Enable");
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    oCN = new objComNet();
                    oCN.setProty(Convert.ToString(dr.GetValue(0)), Convert.ToString(dr.GetValue(1)), Convert.ToString(dr.GetValue(2)),
                        Convert.ToString(dr.GetValue(3)), Convert.ToString(dr.GetValue(4)), Convert.ToString(dr.GetValue(5)),
                        Convert.ToString(dr.GetValue(6)), Convert.ToString(dr.GetValue(7)), Convert.ToString(dr.GetValue(8)));
                    oCN.Left = 36;
                    oCN.Top = 10 + lstComNet.Count * (oCN.Height + 6);
                    lstComNet.Add(oCN);
                    this.Controls.Add(oCN);
                }
                dr.Close();
                conn.Close();
            }
            catch (OleDbException)
            {
            }
        }

        /// <summary>
        /// Stops every bridge and frees its port.
        /// </summary>
        public void objClose()
        {
            foreach (objComNet oCN in lstComNet)
            {
                this.Controls.Remove(oCN);
                oCN.Dispose();
            }
            lstComNet.Clear();
        }

        /// <summary>
        /// Number of bridges whose port is held.
        /// </summary>
        public int checkComOpenStu()
        {
            int cnt = 0;
            foreach (objComNet oCN in lstComNet)
            {
                if (oCN.chkComStu()) cnt++;
            }
            return cnt;
        }
    }
}
