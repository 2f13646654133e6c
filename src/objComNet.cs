using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Net.Sockets;
namespace iSetupCom
{
    /// <summary>
    /// Bridges a serial port and a network connection. setProty stores the settings and fills the
    /// labels, and Load starts one serial worker thread and two network worker threads. Bytes
    /// received on either side are queued for sending on the other side. Worker callbacks only
    /// write fields (two status codes and a message), which the 50 ms timer reads to repaint the
    /// two indicators and the note label.
    /// </summary>
    public class objComNet : System.Windows.Forms.UserControl
    {
        #region var
        private System.Windows.Forms.PictureBox picCOM;
        private System.Windows.Forms.PictureBox picNET;
        private System.Windows.Forms.Label lblCOM;
        private System.Windows.Forms.Label lblNET;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Label lblProto;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.Label lblNote;
        private System.ComponentModel.IContainer components;
        public string sComName;
        public string sBaudRate;
        public string sLength;
        public string sParity;
        public string sSB;
        public string sIPAddr;
        public string sPort;
        public string sProtocol;
        public string sNetMode;
        public System.Threading.Thread thdCom;
        public System.Threading.Thread thdNet;
        public System.Threading.Thread thdNetSend;
        /// <summary>
        /// Status codes are written by the worker callbacks and read by timer1_Tick. They are plain
        /// int fields so the tick can reset them with Interlocked.CompareExchange.
        /// </summary>
        public int iComStatus = 0;
        public int iTcpStatus = 0;
        /// <summary>
        /// Holds the latest message from either worker. The tick shows it once and then clears it
        /// to empty, so if several messages arrive within one tick, only the last one is shown.
        /// </summary>
        public string sComMessage;
        public thdComProc tCm;
        public thdNetProc tTC;
        /// <summary>
        /// Set on the first Load, so the workers are started at most once per control.
        /// </summary>
        public bool bonRuning = false;
        private System.Windows.Forms.Timer timer1;
        #endregion
        public objComNet()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Must be called before the control loads, because objComNet_Load passes these stored
        /// strings to the serial and network workers. Calls made after loading only change the
        /// fields and labels.
        /// </summary>
        public void setProty(string ComName, string BaudRate, string Length, string Parity, string SB, string IPAddr, string Port, string Protocol, string NetMode)
        {
            sComName = ComName;
            sBaudRate = BaudRate;
            sLength = Length;
            sParity = Parity;
            sSB = SB;
            sIPAddr = IPAddr;
            sPort = Port;
            sProtocol = Protocol;
            sNetMode = NetMode;
            lblCOM.Text = sComName;
            lblNET.Text = sIPAddr;
            lblPort.Text = sPort;
            lblProto.Text = sProtocol;
            lblMode.Text = sNetMode;
        }
        /// <summary>
        /// Signals both worker objects first, then aborts the three threads, then disposes the
        /// designer container, which holds timer1.
        /// </summary>
        private void StopWorkers()
        {
            if (tCm != null)
                tCm.Dispose();
            if (tTC != null)
                tTC.exitTCP();
            if (thdCom != null)
                thdCom.Abort();
            if (thdNet != null)
                thdNet.Abort();
            if (thdNetSend != null)
                thdNetSend.Abort();
            if (components != null)
            {
                components.Dispose();
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// 設計師支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picCOM = new System.Windows.Forms.PictureBox();
            this.picNET = new System.Windows.Forms.PictureBox();
            this.lblCOM = new System.Windows.Forms.Label();
            this.lblNET = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblProto = new System.Windows.Forms.Label();
            this.lblMode = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picCOM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNET)).BeginInit();
            this.SuspendLayout();
            // 
            // picCOM
            // 
            this.picCOM.BackColor = System.Drawing.Color.Black;
            this.picCOM.Location = new System.Drawing.Point(5, 5);
            this.picCOM.Name = "picCOM";
            this.picCOM.Size = new System.Drawing.Size(19, 19);
            this.picCOM.TabIndex = 0;
            this.picCOM.TabStop = false;
            // 
            // picNET
            // 
            this.picNET.BackColor = System.Drawing.Color.Black;
            this.picNET.Location = new System.Drawing.Point(29, 5);
            this.picNET.Name = "picNET";
            this.picNET.Size = new System.Drawing.Size(19, 19);
            this.picNET.TabIndex = 1;
            this.picNET.TabStop = false;
            // 
            // lblCOM
            // 
            this.lblCOM.BackColor = System.Drawing.Color.Silver;
            this.lblCOM.Font = new System.Drawing.Font("標楷體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblCOM.Location = new System.Drawing.Point(53, 4);
            this.lblCOM.Name = "lblCOM";
            this.lblCOM.Size = new System.Drawing.Size(65, 23);
            this.lblCOM.TabIndex = 2;
            this.lblCOM.Text = "COM3";
            this.lblCOM.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNET
            // 
            this.lblNET.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblNET.Font = new System.Drawing.Font("標楷體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblNET.Location = new System.Drawing.Point(123, 4);
            this.lblNET.Name = "lblNET";
            this.lblNET.Size = new System.Drawing.Size(147, 23);
            this.lblNET.TabIndex = 3;
            this.lblNET.Text = "192.192.192.192";
            this.lblNET.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPort
            // 
            this.lblPort.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblPort.Font = new System.Drawing.Font("標楷體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblPort.Location = new System.Drawing.Point(275, 4);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(65, 23);
            this.lblPort.TabIndex = 4;
            this.lblPort.Text = "65535";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblProto
            // 
            this.lblProto.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblProto.Font = new System.Drawing.Font("標楷體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblProto.Location = new System.Drawing.Point(345, 4);
            this.lblProto.Name = "lblProto";
            this.lblProto.Size = new System.Drawing.Size(54, 23);
            this.lblProto.TabIndex = 5;
            this.lblProto.Text = "TCP";
            this.lblProto.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMode
            // 
            this.lblMode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblMode.Font = new System.Drawing.Font("標楷體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblMode.Location = new System.Drawing.Point(404, 4);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(65, 23);
            this.lblMode.TabIndex = 6;
            this.lblMode.Text = "Server";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNote
            // 
            this.lblNote.BackColor = System.Drawing.Color.Silver;
            this.lblNote.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblNote.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblNote.Location = new System.Drawing.Point(0, 31);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(478, 17);
            this.lblNote.TabIndex = 7;
            this.lblNote.Text = "Msg";
            this.lblNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // objComNet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblProto);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.lblNET);
            this.Controls.Add(this.lblCOM);
            this.Controls.Add(this.picNET);
            this.Controls.Add(this.picCOM);
            this.Name = "objComNet";
            this.Size = new System.Drawing.Size(478, 48);
            this.Load += new System.EventHandler(this.objComNet_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picCOM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNET)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void objComNet_Load(object sender, EventArgs e)
        {
            if (!bonRuning)
            {
                bonRuning = true;
                sComMessage = "";
                tCm = new thdComProc();
                tCm.RecComData += new evtRecComData(comRecData);
                tCm.OnComDataTrans += new evtComData(comDataEvt);
                tCm.ComStus += new evtComStatus(comStusEvt);
                tCm.setComProty(sComName, sBaudRate, sLength, sParity, sSB);
                thdCom = new System.Threading.Thread(tCm.comProc);
                // comRecData hands serial data to tTC, so it exists before the serial worker runs.
                tTC = new thdNetProc();

                thdCom.Start();
                tTC.TcpMsg += new evtComData(comDataEvt);
                tTC.TcpRecData += new evtRecTcpData(TcpRecData);
                tTC.TcpStatus += new evtComStatus(TcpStusEvt);
                tTC.setNetProty(sIPAddr, sPort, sProtocol, sNetMode);
                // Both network threads run on the same tTC instance, which also receives the
                // serial data through comRecData.
                thdNet = new System.Threading.Thread(tTC.NETproc);
                thdNet.Start();
                thdNetSend = new System.Threading.Thread(tTC.TCPSendData);
                thdNetSend.Start();
            }
        }
        /// <summary>
        /// Serves as the message callback for both workers. It only stores the text for the next
        /// timer tick to display.
        /// </summary>
        public void comDataEvt(string sData)
        {
            sComMessage = sData;
        }
        public void comStusEvt(int iComStu)
        {
            iComStatus = iComStu;
        }
        /// <summary>
        /// Serial-to-network path: bytes received by the serial worker are queued on tTC.
        /// </summary>
        public void comRecData(byte[] btyData)
        {
            tTC.AddSendData(btyData);
        }
        /// <summary>
        /// Network-to-serial path: bytes received over the network are queued on tCm to be written
        /// to the port.
        /// </summary>
        public void TcpRecData(byte[] btyData)
        {
            tCm.AddSendComData(btyData);
        }
        public void TcpStusEvt(int iTcpStu)
        {
            iTcpStatus = iTcpStu;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
           
            // Status codes set by the worker callbacks: 0 is shown black, 1 green and 2 blue. A 2
            // is drawn for one tick and then reset to 1 (unless a worker set another status in
            // between), so the indicator flashes blue for about one 50 ms tick.
            switch (iComStatus)
            {
                case 0:
                    picCOM.BackColor = Color.Black;
                    break;
                case 1:
                    picCOM.BackColor = Color.Green;
                    break;
                case 2:
                    picCOM.BackColor = Color.Blue;
                    Interlocked.CompareExchange(ref iComStatus, 1, 2);
                    break;
            }
            switch (iTcpStatus)
            {
                case 0:
                    picNET.BackColor = Color.Black;
                    break;
                case 1:
                    picNET.BackColor = Color.Green;
                    break;
                case 2:
                    picNET.BackColor = Color.Blue;
                    Interlocked.CompareExchange(ref iTcpStatus, 1, 2);
                    break;
            }
            if (sComMessage != "")
            {
                // The current local time is prefixed so that successive messages can be told apart
                // in the single note label.
                lblNote.Text = System.DateTime.Now + " " + sComMessage;
                 sComMessage = "";
            }

        }
        /// <summary>
        /// Returns true only when the COM indicator is not black and opening sComName with a fresh
        /// SerialPort throws. If the open succeeds, the port is closed again and false is returned.
        /// A black indicator returns false without touching the port.
        /// </summary>
        public bool chkComStu()
        {
            System.IO.Ports.SerialPort scom=null;
            if (picCOM.BackColor != Color.Black)
            {
                scom = new System.IO.Ports.SerialPort();
                scom.PortName = sComName;
                try
                {
                    scom.Open();
                    scom.Close();

                }
                catch (Exception)
                {
                    return true;
                }
                return false;
            }
            else
                return false;
         }
         protected override void Dispose(bool disposing)
         {
            if (disposing)
            {
                // The finally makes base.Dispose run even when stopping the workers throws.
                try
                {
                    StopWorkers();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // When not disposing, the workers and the timer container are left alone and only
                // the base class is released.
                base.Dispose(disposing);
            }
       }
        
    }
}
