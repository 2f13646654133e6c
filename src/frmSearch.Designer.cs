using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
namespace iSetupCom
{
    partial class frmSearch
    {
        private void wskSendCMD(string scmd)
        {
            int i = 0, cnt = 0;
            System.Net.Sockets.UdpClient udpClt;
            Byte[] sd;
            int icnt;

            System.Net.IPEndPoint epLocal;

            epLocal = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["SearchAddress"]), 65535);
           
            sd = System.Text.Encoding.Default.GetBytes(scmd);
            byte[] udpSd = new Byte[sd.Length + 1];
            for (i = 0; i < udpSd.Length - 1; i++)
            {
                udpSd[i] = sd[i];
            }
            udpSd[udpSd.Length - 1] = 0;
            udpClt = new System.Net.Sockets.UdpClient();
            udpClt.EnableBroadcast = true;
            try
            {
                udpClt.Send(sd, sd.Length, epLocal);

                tUDP = new thdUDP_Rec();
                tUDP.udpClt = udpClt;
                tUDP.getData += new evtUDPgetData(recUDP);

                thdSearchDev = new Thread(new ThreadStart(tUDP.ListenUDP));
                thdSearchDev.Start();
                icnt = tUDP.iCnt;
                while (true)
                {
                    cnt++;
                    System.Threading.Thread.Sleep(100);
                    if (icnt == tUDP.iCnt) break;
                    icnt = tUDP.iCnt;
                    Application.DoEvents();
                    if (cnt > 150) break;
                }
                udpClt.Close(); tUDP.Dispose();
                thdSearchDev.Abort();
            }
            catch (Exception ex)
            {
                udpClt.Close();
                MessageBox.Show(ex.Message);
            }
        }
        private int wskSendCport(string scmd)
        {
            int i = 0;
            System.Net.Sockets.UdpClient udpClt;
            Byte[] sd;
            Byte[] rec;

            System.Net.IPEndPoint epLocal;
            string[] sSp = new string[1]; sSp[0] = "<HostPort>";
            string[] sSp1 = new string[1]; sSp1[0] = "</HostPort>";
            int npt = 0;
            string[] sRec, sRec1;
            string RecStr;
            epLocal = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["SearchAddress"]), 65535);
            sd = System.Text.Encoding.Default.GetBytes(scmd);

            byte[] udpSd = new Byte[sd.Length + 1];
            for (i = 0; i < udpSd.Length - 1; i++)
            {
                udpSd[i] = sd[i];
            }

            udpSd[udpSd.Length - 1] = 0;

            udpClt = new System.Net.Sockets.UdpClient();
            udpClt.EnableBroadcast = true;
          
            try
            {
                udpClt.Send(udpSd, udpSd.Length, epLocal);

                udpClt.Client.ReceiveTimeout = 1000;
                rec = udpClt.Receive(ref epLocal);
                udpClt.Close();
                RecStr = System.Text.Encoding.Default.GetString(rec);
                sRec = RecStr.Split(sSp, StringSplitOptions.RemoveEmptyEntries);
                sRec1 = sRec[1].Split(sSp1, StringSplitOptions.RemoveEmptyEntries);

                npt = Convert.ToUInt16(sRec1[0]);
            }
            catch (Exception)
            {
                udpClt.Close();
                npt = 0;
            }
            return npt;
        }

        private void recUDP(string strS,int ix)
        {
            string[] sLines, sHead, sMacLine, sModelLine, sCmd;

            char[] cSpltCR = new char[1];  cSpltCR[0] = '\r';
            char[] cSpltSlash = new char[1]; cSpltSlash[0] = '/';
            char[] cSpltColon = new char[1]; cSpltColon[0] = ':';
            char[] cSpltSpace = new char[1]; cSpltSpace[0] = ' ';
            string[] sWords;
            sWords = strS.Split(cSpltSpace, StringSplitOptions.RemoveEmptyEntries);
            if (sWords[0] == "AX")
            {

                sLines = strS.Split(cSpltCR, StringSplitOptions.RemoveEmptyEntries);
                sHead = sLines[0].Split(cSpltSlash, StringSplitOptions.RemoveEmptyEntries);
                sCmd = sHead[0].Split(cSpltSpace, StringSplitOptions.RemoveEmptyEntries);

                sMacLine = sLines[1].Split(cSpltColon, StringSplitOptions.RemoveEmptyEntries);
                sModelLine = sLines[2].Split(cSpltColon, StringSplitOptions.RemoveEmptyEntries);
                stcDevMac[ix - 1].sMAC = sMacLine[1];
                stcDevMac[ix - 1].sIP = sHead[1];
                stcDevMac[ix - 1].sDev = sHead[2];
                stcDevMac[ix - 1].sModel = sModelLine[1];
                stcDevMac[ix - 1].sMac2 = sCmd[1];
            }
        }
        private void recPort(string strS,int ix)
        {
            string[] sSp = new string[1]; sSp[0] = "<HostPort>";
            string[] sSp1 = new string[1]; sSp1[0] = "</HostPort>";

                int ePort;
                string[] sRec,sRec1;
                sRec = strS.Split(sSp, StringSplitOptions.RemoveEmptyEntries);
                sRec1 = sRec[1].Split(sSp1, StringSplitOptions.RemoveEmptyEntries);
                 ePort = Convert.ToInt16(sRec1[0]);
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSearch));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnSearch = new System.Windows.Forms.Button();
            this.DataGridView1 = new System.Windows.Forms.DataGridView();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSearch
            // 
            this.btnSearch.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSearch.BackgroundImage")));
            this.btnSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearch.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnSearch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnSearch.Location = new System.Drawing.Point(24, 1);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(159, 58);
            this.btnSearch.TabIndex = 0;
            this.btnSearch.Text = "Search Device";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnSearch_MouseMove);
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // DataGridView1
            // 
            this.DataGridView1.AllowUserToAddRows = false;
            this.DataGridView1.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("新細明體", 13.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.DataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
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
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save Setting";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnSave_MouseMove);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // frmSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(550, 582);
            this.ControlBox = false;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.DataGridView1);
            this.Controls.Add(this.btnSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSearch";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "frmSearch";
            this.Load += new System.EventHandler(this.frmSearch_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
