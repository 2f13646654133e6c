/*
 * Finds devices with a UDP broadcast, lists them in a grid, and saves their network settings to a
 * local OLE DB database. Loading sets the connection string, builds the six grid columns and fills
 * the device array. A search clears that array and broadcasts through wskSendCMD, whose callback
 * recUDP fills slots by index. For each found device it then reads the stored COM and network
 * port, asks the device for its live port with wskSendCport, and adds a row. Saving walks the grid
 * and writes each row that has a COM value into DeviceParam, keyed by COM port.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using System.Data.OleDb;

namespace iSetupCom
{
    public partial class frmSearch : System.Windows.Forms.Form
    {
        /// <summary>
        /// Capacity of stcDevMac and the bound of every slot loop; recUDP writes slot ix - 1, so
        /// reply indexes from 1 to 30 fit.
        /// </summary>
        private const int nMaxUDPRec = 30;
        private System.Windows.Forms.Button btnSearch;
        private DataGridView DataGridView1;
        private Button btnSave;
        private System.ComponentModel.Container components = null;
        private Thread thdSearchDev;
        public thdUDP_Rec tUDP;
        /// <summary>
        /// Slots are filled by recUDP; an empty sMAC marks a slot with no device, and the search
        /// loop skips it.
        /// </summary>
        public sDevMac[] stcDevMac;

        /// <summary>
        /// Set in frmSearch_Load, so the buttons only work after the form has loaded.
        /// </summary>
        string strConn;
        public frmSearch()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// When disposing, the components are released first, and base.Dispose still runs if that
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            int cnt;
            string[] s = null;
            OleDbDataReader dr = null;
            OleDbConnection conn = null;
            int i;
            string strCom, strNp;
            OleDbCommand cmd = null;

            bool bOpenOK;
            int npt;
            string sql = null;
            dr = null;
            strCom = null;
            strNp = null;
            DataGridView1.Rows.Clear();
            // Clears the slots so that devices from an earlier search are not listed again when
            // they no longer answer.
            for (i = 0; i < nMaxUDPRec; i++)
            {
                stcDevMac[i].sMAC = "";
            }
            // wskSendCMD pumps messages with Application.DoEvents while it waits, so the button is
            // disabled to stop a second click from starting a nested search.
            btnSearch.Enabled = false;
            wskSendCMD("X 99.130.83.99");
            btnSearch.Enabled = true;
            s = new string[6];

            bOpenOK = false;
            conn = new OleDbConnection();
            cmd = new OleDbCommand();
            conn.ConnectionString = strConn;
            // If the database cannot be opened, bOpenOK stays false and devices are still listed,
            // just without stored COM values.
            try
            {
                conn.Open();
                cmd.Connection = conn;
                bOpenOK = true;
            }
            catch (OleDbException)
            {

            }
            for (cnt = 0; cnt < nMaxUDPRec; cnt++)
            {
                if (stcDevMac[cnt].sMAC != "")
                {

                    if (bOpenOK == true)
                    {
                        sql = "Select ComPort ,NetPort  from DeviceParam where MAC_Addr=?";
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@MAC_Addr", stcDevMac[cnt].sMAC);
                        // The reader is closed below before the next device's query reuses the
                        // same connection.
                        dr = cmd.ExecuteReader();

                        if (dr.Read())
                        {
                            strCom = Convert.ToString(dr.GetValue(0));
                            strNp = Convert.ToString(dr.GetValue(1));
                            // A stored text value "null" is shown as port 0.
                            if (strNp == "null") strNp = "0";
                        }
                        else
                        {
                            // No stored row: no stored port either, not the previous device's.
                            strCom = "";
                            strNp = null;
                        }
                        dr.Close();

                    }
                    else
                    {
                        strCom = "";
                    }
                    // Builds the port request from sMac2 and sIP, separated by slashes;
                    // wskSendCport returns 0 when no reply comes within its 1 s timeout or the
                    // reply has no HostPort tag.
                    npt = wskSendCport("G " + stcDevMac[cnt].sMac2 + "/" + stcDevMac[cnt].sIP + "/");

                    s[0] = stcDevMac[cnt].sMAC;
                    s[1] = stcDevMac[cnt].sIP;
                    s[2] = stcDevMac[cnt].sModel;
                    s[3] = stcDevMac[cnt].sDev;

                    // The live port wins over the stored one: a reply of 4001 shows "4001", while
                    // no reply (npt 0) falls back to the database value.
                    if (npt != 0) s[4] = Convert.ToString(npt);
                    else s[4] = strNp;

                    s[5] = strCom;

                    // The cells take their values from s when the row is added, so the same array
                    // is refilled for the next device.
                    DataGridView1.Rows.Add(s);
                }
            }

            if (bOpenOK == true)
                conn.Close();


        }

        /// <summary>
        /// Column indexes follow frmSearch_Load: 0 MAC, 1 IP, 3 Device ID, 4 Port, 5 COM.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {

            int cnt;
            OleDbCommand cmd;
            string sql, strCom;
            OleDbConnection conn = null;
            cmd = null;
            strCom = null;
            sql = null;
            OleDbDataReader dr = null;

            if (DataGridView1.Rows.Count <= 0) return;
            conn = new OleDbConnection();
            cmd = new OleDbCommand();

            conn.ConnectionString = strConn;
            try
            {
                conn.Open();
                cmd.Connection = conn;
                for (cnt = 0; cnt < DataGridView1.Rows.Count; cnt++)
                {
                    // Rows with an empty COM cell are skipped, so a device is only saved once the
                    // user has typed a COM port.
                    strCom = Convert.ToString(DataGridView1.Rows[cnt].Cells[5].Value);
                    if (strCom != "")
                    {
                        sql = "Select * from DeviceParam where ComPort=?";
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        // COM ports are matched upper-cased, so "com3" typed in the grid updates
                        // the row stored as "COM3".
                        cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                        dr = cmd.ExecuteReader();

                        if (dr.Read())
                        {
                            // The reader must be closed before the same command runs the update.
                            dr.Close();
                            sql = "Update DeviceParam set IP_Addr=?, "
                                + " NetPort=? , "
                                + " MAC_Addr=?  "
                                + " where ComPort=?";
                            cmd.CommandText = sql;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@IP_Addr", Convert.ToString(DataGridView1.Rows[cnt].Cells[1].Value));
                            cmd.Parameters.AddWithValue("@NetPort", Convert.ToString(DataGridView1.Rows[cnt].Cells[4].Value));
                            cmd.Parameters.AddWithValue("@MAC_Addr", Convert.ToString(DataGridView1.Rows[cnt].Cells[0].Value));
                            // OLE DB binds ? placeholders by position, not by name, so parameters
                            // are added in placeholder order.
                            cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            dr.Close();
                            // Only the COM port, IP, port, MAC and device ID come from the grid;
                            // the other columns of a new row get fixed values.
                            sql = "Insert into DeviceParam Values(?,'19200','8','NONE','1',?,?,?,'TCP','Client',"
                                + "'Enable','','',?,'')";
                            cmd.CommandText = sql;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@ComPort", strCom.ToUpper());
                            cmd.Parameters.AddWithValue("@IP_Addr", Convert.ToString(DataGridView1.Rows[cnt].Cells[1].Value));
                            cmd.Parameters.AddWithValue("@NetPort", Convert.ToString(DataGridView1.Rows[cnt].Cells[4].Value));
                            cmd.Parameters.AddWithValue("@MAC_Addr", Convert.ToString(DataGridView1.Rows[cnt].Cells[0].Value));
                            cmd.Parameters.AddWithValue("@DeviceID", Convert.ToString(DataGridView1.Rows[cnt].Cells[3].Value));
                            cmd.ExecuteNonQuery();
                        }

                    }
                }
                conn.Close();
                MessageBox.Show("Save the settings have been completed.");
            }
            catch (OleDbException e1)
            {
                // Only OLE DB errors are caught; rows written before the failure stay in the
                // database.
                conn.Close();
                MessageBox.Show(e1.Message);
            }


        }

        private void frmSearch_Load(object sender, EventArgs e)
        {
            // The data source is a relative path, so the database file is looked up relative to
            // the working directory.
            strConn = "Provider=Microsoft.Jet.OLEDB.4.0;"
                    + "Data Source=ComParam.idb";
            // The order of these columns sets the indexes used by s[] in the search and by Cells[]
            // in the save.
            DataGridView1.Columns.Add("", "MAC Address ");
            DataGridView1.Columns.Add("", "IP Address");
            DataGridView1.Columns.Add("", "Model");
            DataGridView1.Columns.Add("", "Device ID");
            DataGridView1.Columns.Add("", "Port");
            DataGridView1.Columns.Add("", "COM");


            DataGridView1.Columns[0].Width = 110;
            DataGridView1.Columns[1].Width = 110;
            DataGridView1.Columns[2].Width = 90;
            DataGridView1.Columns[3].Width = 90;
            DataGridView1.Columns[4].Width = 70;
            DataGridView1.Columns[5].Width = 50;
            stcDevMac = new sDevMac[nMaxUDPRec];

            // Every slot gets an instance before any search runs.
            for (int i = 0; i < nMaxUDPRec; i++) stcDevMac[i] = new sDevMac();

        }

        private void btnSearch_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor while the pointer is over the button.
            btnSearch.Cursor = Cursors.Hand;
        }

        private void btnSave_MouseMove(object sender, MouseEventArgs e)
        {
            btnSave.Cursor = Cursors.Hand;
        }

    }
}
