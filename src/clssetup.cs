/*
 * Moves command bytes between this tool and devices over UDP and TCP. thdUDP_Rec loops on a
 * UdpClient receive and raises getData with each datagram as text. thdNetProc keeps outgoing
 * commands in a 30-slot ring: AddSendData writes at iDataCnt, and a sender loop reads at
 * iSendingCnt and clears bonExec. It runs either as a TCP client that pings, connects and
 * receives, or as a TCP server that hands each accepted socket to one of 50 thdNetServerProc
 * handlers. Each handler has its own ring and a receive thread and a send thread, and received
 * bytes flow back through recClientData to TcpRecData. setNetProty must run before NETproc or
 * TCPSendData, and each of those blocks in a loop, so each needs its own thread.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Permissions;


namespace iSetupCom
{
	/// <summary>
	/// Receives the replies to a device search.
	/// </summary>
	#region "Class thdUDP_Rec"
	public class  thdUDP_Rec:IDisposable
	{		
		/// <summary>
		/// Raised on the receiving thread with the decoded reply and the current value of iCnt.
		/// </summary>
		public event evtUDPgetData getData;
		/// <summary>
		/// Counts receive attempts, not replies: it is reset when ListenUDP starts and is
		/// incremented before each Receive, including attempts that failed and were retried.
		/// </summary>
		public int iCnt;
		/// <summary>
		/// Public so callers can reach the same client; the constructor gives it no local end
		/// point.
		/// </summary>
		public UdpClient  udpClt;
		
		public thdUDP_Rec()
		{
			udpClt = new UdpClient();
		}
		//===========================

		private void Exit()
		{
			try
			{
				// Closing makes the pending Receive in ListenUDP fail; the retry then throws
				// ObjectDisposedException, which ends the loop.
				udpClt.Close();
			}
			catch(Exception )
			{
			}
		}
		/// <summary>
		/// Blocking receive loop. It ends once the client is closed (Exit or Dispose); any other
		/// exception is swallowed and the receive is retried.
		/// </summary>
		public void ListenUDP()
		{
			byte[] revBytes=null;
			string rev=null;
			IPEndPoint end=null;
		
			iCnt =0;
			
			// Receive overwrites this end point with each reply's sender, so the broadcast address
			// and port are only a starting value.
			end = new IPEndPoint(IPAddress.Broadcast,65535);
			while(true)
			{
				try
				{
					iCnt++;
					revBytes = udpClt.Receive(ref end);
					
					// Decodes with the machine's default code page, so non-ASCII text in a reply
					// depends on system settings.
					rev= System.Text.Encoding.Default.GetString(revBytes);
					if (getData != null)
						getData(rev,iCnt);
					Thread.Sleep(5);
				}
				catch(ObjectDisposedException)
				{
					break;
				}
				catch(System.Exception)
				{
					continue;
				}
			}//while
		}
	
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				//dispose managed object;
				Exit();
			}
		}//Dispose(bool disposing)
		public void Dispose()
		{
			//必须为true，因为Dispose()首先是用来处理托管对象的
			Dispose(true);
			// No finalizer is declared, so this call only matters for derived classes.
			GC.SuppressFinalize(this);
		}
	}//class thdUDP_Rec : IDisposable

	#endregion

	#region "Class clsNETobj"
	public class clsNETobj:Component
	{
		public int iPort;
		private System.Windows.Forms.PictureBox pic;
		private System.Windows.Forms.Label lblCOM;
		private System.Windows.Forms.CheckBox checkBox1;
		public string strAddr;
		private System.ComponentModel.Container components ;

		// 
		//  Network: Defines IPX/TCP, SPX or TCP protocol types
		//
		private System.Net.Sockets.SocketType sockType;
		private System.Net.Sockets.ProtocolType sockProtocol;
		private System.Net.Sockets.Socket clientSocket ; //客户连接
		private IPHostEntry resolvedHost;
		private IPEndPoint destination;
		//添加对Socket的引用
		public clsNETobj(IContainer container)
		{
			///
			/// Windows.Forms 类撰写设计器支持所需的
			//

			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Only this constructor sets the socket type and protocol; the container constructor
		/// leaves them at their defaults.
		/// </summary>
		public clsNETobj()
		{
			///
			/// Windows.Forms 类撰写设计器支持所需的
			//

			InitializeComponent();
			
			sockType = SocketType.Stream ;
			sockProtocol = ProtocolType.Tcp;
		}
		public void setAddr(string sAddr)
		{
			strAddr = sAddr;
		}
		public void StartRun()
		{
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows 组件设计器生成的代码

		///
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		///

		private void InitializeComponent()
		{
			this.pic = new System.Windows.Forms.PictureBox();
			this.lblCOM = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pic)).BeginInit();
			// 
			// pic
			// 
			this.pic.BackColor = System.Drawing.Color.Black;
			this.pic.Location = new System.Drawing.Point(0, 0);
			this.pic.Name = "pic";
			this.pic.Size = new System.Drawing.Size(100, 50);
			this.pic.TabIndex = 0;
			this.pic.TabStop = false;
			// 
			// lblCOM
			// 
			this.lblCOM.AutoSize = true;
			this.lblCOM.Location = new System.Drawing.Point(0, 0);
			this.lblCOM.Name = "lblCOM";
			this.lblCOM.Size = new System.Drawing.Size(100, 23);
			this.lblCOM.TabIndex = 0;
			this.lblCOM.Text = "COM1";
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(0, 0);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(104, 24);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Text = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			((System.ComponentModel.ISupportInitialize)(this.pic)).EndInit();

		}
		#endregion
	}//public class clsNETobj:Component
	#endregion

	#region "Class comData"
	/// <summary>
	/// One queue slot: btyCMD holds a private copy of a command, and bonExec is 1 while it waits to
	/// be sent and 0 once sent.
	/// </summary>
	public class comData
	{
		public byte[] btyCMD;
		public int bonExec;
	}
	#endregion
	#region "Class thdNetServerProc"
	/// <summary>
	/// Serves one accepted client: sockProc receives and reports through RecClientData, while
	/// sockSendData drains stcSendData; both stop once bonRun is false.
	/// </summary>
	public class thdNetServerProc:IDisposable
	{
		/// <summary>
		///TCP
		/// </summary>
		/// 
		public bool bonRun;
		public comData[] stcSendData;
		/// <summary>
		/// Next slot AddSendData writes; it wraps from 29 back to 0.
		/// </summary>
		public int iDataCnt;
		public int iExit;
		/// <summary>
		/// Next slot sockSendData sends; it follows the same 0 to 29 wrap.
		/// </summary>
		public int iSendingCnt;
		/// <summary>
		/// Set by TcpServ_Proc before both threads start; closing it is the only way to unblock a
		/// waiting Receive.
		/// </summary>
		public Socket sock;
		
		public event evtRecClientData RecClientData;

		//=============================
		public thdNetServerProc()
		{
			bonRun =false;
			// The slots themselves stay null until AddSendData first writes each one.
			stcSendData = new comData[30];
					
		}
		//==============================
		private void Exit()
		{
			// Clearing bonRun stops sockSendData, and closing the socket unblocks sockProc.
			bonRun = false;
			try
			{
				sock.Close();
			}
			catch(Exception)
			{
			}
		}

		public void setRunProperty(bool bRun)
		{
			bonRun = bRun;
		}
		/// <summary>
		/// Copies the bytes, so callers may reuse their buffer. The slot's pending flag is not
		/// checked: with iDataCnt at 29, a write fills slot 29 and wraps the index to 0, and if the
		/// sender is still behind, a later write replaces slot 0's unsent command.
		/// </summary>
		public void AddSendData(byte[] btyCMD)
		{
			if(this.stcSendData[this.iDataCnt]== null )
			{
				//创建一个新实例，并分配内存。
				this.stcSendData[this.iDataCnt] = new comData();
			}
			//初始化这个变量
			this.stcSendData[this.iDataCnt].btyCMD = new byte[btyCMD.Length];
			
			//copy array data ，循环添加数据。
			for (int i =0 ; i < btyCMD.Length ; i++ )
			{
				this.stcSendData[this.iDataCnt].btyCMD[i] = btyCMD[i] ;
			}
			this.stcSendData[this.iDataCnt].bonExec = 1;
			iDataCnt++;
			//数据计数器大于30的时候，就对数据计算器进行清空计算。
			if (this.iDataCnt >= 30 )
			{this.iDataCnt =0;}
		}
		/// <summary>
		/// Polls once a millisecond and sends slots strictly in ring order, waiting at the first
		/// slot that is not pending. A send that throws leaves the slot pending, so it is tried
		/// again on the next pass.
		/// </summary>
		public void sockSendData()
		{
			while (true)
			{
				if (bonRun == true)
				{
					try
					{
						if (this.stcSendData[this.iSendingCnt] != null)
						{
							if (this.stcSendData[this.iSendingCnt].bonExec == 1)
							{
								this.sock.Send(this.stcSendData[this.iSendingCnt].btyCMD);
								// Clearing the flag before advancing marks the slot free, so this
								// loop will not resend it after the ring wraps.
								this.stcSendData[this.iSendingCnt].bonExec = 0;
								this.iSendingCnt++;
								if (this.iSendingCnt >= 30 )
								{this.iSendingCnt =0;}
							}//if exec
						}//if stcSendData
					}
					catch(System.Exception)
					{
					}
				}//if bonRun
				if (bonRun == false)
				{
					break;
				}
				Thread.Sleep(1);
			}//while
			
		}

		/// <summary>
		/// Each Receive returns what has arrived so far, up to 2000 bytes, so one message from the
		/// peer can reach RecClientData in several pieces.
		/// </summary>
		public void sockProc()
		{
			int iLen ;
			int i;
			byte[] btyData =null;
			byte[] btySendData=null;
			
			btyData = new byte[2000];
			while (bonRun == true )
			{
				Thread.Sleep(5);
				try
				{
					iLen = sock.Receive(btyData );
					// Zero bytes means the peer closed its side. Clearing bonRun frees this
					// handler slot for reuse and stops the send thread.
					if (iLen == 0)
					{
						bonRun = false;
						break;
					}
					if (iLen > 0)
					{
						// Hands on an array of exactly the received length, so the 2000-byte
						// buffer can be reused by the next Receive.
						btySendData = new byte[iLen];
						for (i=0 ; i < iLen ; i++ )
						{
							btySendData[i] =  btyData[i];
						}
						if (RecClientData != null)
							RecClientData(btySendData);
					}

				}
				catch(Exception)
				{
					// A receive error (a reset connection, say) ends the connection as a close
					// does: the slot is freed and the matching sockSendData thread stops.
					iLen =0;
					bonRun = false;
					Thread.Sleep(100);
				}
			}
			try
			{
				sock.Close();
			}
			catch(System.Exception){}
		}

		//
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				//dispose managed object;
				Exit();
			}
		}//Dispose(bool disposing)
		public void Dispose()
		{
			//必须为true，因为Dispose()首先是用来处理托管对象的
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	#endregion,类thdNetServerProc处理
	//
	#region "Class thdNetProc"
	public class thdNetProc:IDisposable
	{
		public comData[] stcSendData;
		public int iDataCnt;
		public int iExit;
		public int iSendingCnt;
		public int iRecLen;
		/// <summary>
		/// Status codes used below: 0 on a failed or lost connection, 1 on connect, 2 after data
		/// was sent or received.
		/// </summary>
		public event evtComData TcpMsg;
		public event evtRecTcpData TcpRecData;
		public event evtComStatus TcpStatus;
		//
		public string strServerIP;
		public string strPort;
		public string strProto;
		public string strMode;
		/// <summary>
		/// Built by setNetProty; in server mode it is the local address to bind, and in client mode
		/// it is the server to connect to.
		/// </summary>
		public IPEndPoint ClientIP;
		
		public System.Net.SocketAddress tcpIPAddr;
		public Ping xInst;

		//*********************************************
		public Socket sendSocket; //commonTcp/udp/sock
		public Socket SocketForClient;	//serverTcp sock
		public bool bonConnect;
		/// <summary>
		/// Up to 50 client handlers, reused once their bonRun drops to false.
		/// </summary>
		public thdNetServerProc[] tSP;
		public Thread thdNetSerPrc;
		//======================================================
		//=========================================================
		public thdNetProc()
		{
			iDataCnt = 0;
			iSendingCnt  = 0;
			iExit = 0;
			xInst = new Ping();
			stcSendData = new comData[30];
			tSP = new thdNetServerProc[50];
			if (TcpMsg != null)
				TcpMsg("Star");
			bonConnect = false;
		}
		private void Exit()
		{
			// Setting iExit ends the client receive loop and both sender loops; closing sendSocket
			// makes a blocked Accept or Receive throw.
			iExit = 1;
			try
			{
				sendSocket.Close();
			}
			catch (System.Exception ){}
		
			if(tSP != null)
			{
				for (int i=0 ; i<tSP.Length ; i++ )
				{
					if (tSP[i] != null)
					{
						tSP[i].Dispose();
					}
				}
			}

		}//
		/// <summary>
		/// Does the same as Exit, but it also catches errors raised while disposing the handlers.
		/// </summary>
		public void exitTCP()
		{
			try
			{
				iExit = 1;
				sendSocket.Close();
			}
			catch (System.Exception )
			{
			}
			
			try
			{
				if(tSP != null)
				{
					for (int i=0 ; i<tSP.Length ; i++ )
					{
						if ( tSP[i] != null)
						{
							tSP[i].Dispose();
						}
					}
				}
			}
			catch (System.Exception )
			{
			}

		}//
		
		/// <summary>
		/// Same ring rules as the handler's AddSendData: with no check on pending slots, the 31st
		/// command added before any is sent replaces the first.
		/// </summary>
		public void AddSendData(byte[] btyCMD)
		{
			if(this.stcSendData[this.iDataCnt]== null )
			{
				//创建一个新实例，并分配内存。
				this.stcSendData[this.iDataCnt] = new comData();
			}
			//初始化这个变量
			this.stcSendData[this.iDataCnt].btyCMD = new byte[btyCMD.Length];
			
			//copy array data ，循环添加数据。
			for (int i =0 ; i < btyCMD.Length ; i++ )
			{
				this.stcSendData[this.iDataCnt].btyCMD[i] = btyCMD[i] ;
			}
			this.stcSendData[this.iDataCnt].bonExec = 1;
			iDataCnt++;
			//数据计数器大于30的时候，就对数据计算器进行清空计算。
			if (this.iDataCnt >= 30 )
			{this.iDataCnt =0;}
		}//
		
		public void setNetProty(string sIP,string sPort,string sProto,string sMode)
		{
			strServerIP = sIP;
			strPort = sPort;
			strProto = sProto;
			strMode = sMode;
			// For example, "8000" gives port 8000. A malformed IP throws FormatException, and a
			// port above 65535 throws OverflowException, so ClientIP stays unchanged.
			ClientIP = new  IPEndPoint(System.Net.IPAddress.Parse(strServerIP),Convert.ToUInt16(strPort));
		}
		/// <summary>
		/// Returns false on any failed status or exception; Ping.Send blocks until a reply or its
		/// default timeout.
		/// </summary>
		public bool PinIP(string sIP)
		{

			bool bon = false;
			PingReply pRes =null;
			
			try
			{
				pRes = xInst.Send(sIP);
				if(pRes.Status == IPStatus.Success)
				{
					bon = true;
				}//
			}
			catch(Exception)
			{}
			return bon;
		}
//========================================================		
		#region "Process Tcp Server"
		public void sendTcpServ_Proc()
		{
			// Fan-out loop. Each pending command is copied into every running client handler's
			// queue, then marked sent and reported with status 2. Ends once Exit or exitTCP sets
			// iExit.
			while (this.iExit != 1)
			{
				try
				{
					if( this.stcSendData[this.iSendingCnt] != null )
					{
						if(this.stcSendData[this.iSendingCnt].bonExec == 1)
						{
							// Only handlers that are running at this moment get the command; a
							// handler that connects later never receives it.
							for (int i=0 ; i < 50 ;i++ ) //sendData to thdServerProc[50] 0~49
							{
								if(this.tSP[i] != null )
								{
									if(this.tSP[i].bonRun == true)
									{
										this.tSP[i].AddSendData(this.stcSendData[this.iSendingCnt].btyCMD);
									}
								}
							}//for
							// update status
							if (this.TcpStatus != null)
								this.TcpStatus(2); //状态updated
							this.stcSendData[this.iSendingCnt].bonExec = 0;
							this.iSendingCnt++;
							if (this.iSendingCnt >= 30)
							{this.iSendingCnt =0;}
						}//if bonExec
					}//buffer
				}	
				catch(System.Exception)
				{
				}
				Thread.Sleep(1);
			}//while
		}//sendTcpServ_Proc()
		#endregion
//------------------

		#region "Process TCP Client"
		public void  sendTcpClient_Proc()
		{
			// Sends only while connected. On a send error it clears bonConnect so TcpClient_Proc
			// reconnects. The failed slot stays pending and is sent again after reconnecting.
			// Ends once Exit or exitTCP sets iExit.
			while (this.iExit != 1)
			{
				if (this.bonConnect == true)
				{
					try
					{
						if( this.stcSendData[this.iSendingCnt] != null )
						{
							if(this.stcSendData[this.iSendingCnt].bonExec == 1)
							{
								sendSocket.Send(this.stcSendData[this.iSendingCnt].btyCMD);
								this.stcSendData[this.iSendingCnt].bonExec = 0;
								this.iSendingCnt++;
								if (this.iSendingCnt >= 30)
								{this.iSendingCnt =0;}
								if (this.TcpStatus != null)
									this.TcpStatus(2);
							}
						}
					}	
					catch(System.Exception ex)
					{
						if (TcpMsg != null)
							TcpMsg(ex.Message);
						bonConnect =false;
					}
				}//if
				Thread.Sleep(1);
			}//while
		}//sendTcpClient_Proc()
		#endregion
//------------------
		#region "Process UDP Sender"
		public void sendUdpServ_Proc()
		{
		}
		#endregion
//------------------
		#region "Process UDP Client"
		public void sendUdpClient_Proc()
		{
		}
		#endregion
//==============================================
		public void TCPSendData()
		{
			// Dispatches on exact, case-sensitive strings; any other strProto returns at once
			// without sending.
			if(strProto == "TCP")
			{
				if(strMode == "Server")
				{
					this.sendTcpServ_Proc();
				}
				else
				{
					this.sendTcpClient_Proc();
				}
			}
			else if(strProto == "UDP")
			{
				if(strMode == "Server")
				{
					this.sendUdpServ_Proc();
				}
				else
				{
					this.sendUdpClient_Proc();
				}
			}

		}//TCPSendData()
		/// <summary>
		/// Runs on a handler's receive thread, so subscribers that touch forms must marshal back to
		/// the UI thread.
		/// </summary>
		public void recClientData(byte[] btyData)
		{
			if (this.TcpRecData != null)
				this.TcpRecData(btyData); //callback消息回应给Server father
			if (this.TcpStatus != null)
				this.TcpStatus(2);			//状态update为2
		}
//======================================================
		#region "TCP Server Process"
		//==================
		// TCP conncetion
		//
		public void TcpServ_Proc()
		{
			int i;
			Thread thdC_tmp;
			Thread thdS_tmp;
			thdC_tmp =null;
			thdS_tmp = null;
			try
			{
				if (strProto == "TCP")
				{
					sendSocket = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
				}
				else
				{
					sendSocket = new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);
				}
	
				sendSocket.Bind(ClientIP);
				// A backlog of 50 queued connections waiting for Accept.
				sendSocket.Listen(50);

				while (true)
				{
					// Accept blocks until a client arrives. If all 50 handlers are running, the
					// new socket is closed.
					SocketForClient = sendSocket.Accept();
					// create a new Process class by index 
					//add client to tSP[50]
					for (i=0;i<50;i++)
					{
						//1>return a new socket for each client and` 
						//  pass it to a new ServerProc public class 
						//  thdNetServerProc that  has its own thread. 
						if(this.tSP[i] == null)
						{
							// The first use of a slot creates the handler and subscribes to it; a
							// reused slot keeps that subscription, which is why the branch below
							// does not add it again.
							tSP[i] = new thdNetServerProc();
							this.tSP[i].RecClientData +=new evtRecClientData(this.recClientData);
							tSP[i].setRunProperty(true);
							tSP[i].sock = SocketForClient;
							// Each client gets two new threads, one running sockProc and one
							// running sockSendData on the same socket.
							thdC_tmp = new Thread(new  ThreadStart(this.tSP[i].sockProc) );
							thdC_tmp.Start();
							thdS_tmp = new Thread(new  ThreadStart(this.tSP[i].sockSendData) );
							thdS_tmp.Start();
							break;
						}//if
						else if(!this.tSP[i].bonRun)
						{
							tSP[i].setRunProperty(true);
							tSP[i].sock = SocketForClient;
							thdC_tmp = new Thread(new  ThreadStart(this.tSP[i].sockProc) );
							thdC_tmp.Start();
							thdS_tmp = new Thread(new  ThreadStart(this.tSP[i].sockSendData) );
							thdS_tmp.Start();
							break;
						}//
					}//
					// The loop reaches 50 only when no slot was free or idle.
					if (i == 50) SocketForClient.Close();
					Thread.Sleep(1);
				}//while(true)
			}
			catch(System.Exception ex)
			{
				// Any Accept or bind failure ends the server, including the one caused when Exit
				// closes sendSocket; there is no restart.
				if (TcpMsg != null)
					TcpMsg(ex.Message);
				if (TcpStatus != null)
					TcpStatus(0);
				this.bonConnect = false;
				if(sendSocket != null)
					sendSocket.Close();
			}
		}//TcpServ_Proc()
		#endregion
		//==========================================
		#region "TCP Client Process"
		public void TcpClient_Proc()
		{
			int iLen; //recv
			byte[] revBytes =null;
			byte[] btyData =null;
			
			revBytes = new byte[1024];
			// While disconnected, each pass pings first and connects only on a reply, so a server
			// that does not answer ICMP is never connected.
			while (this.iExit != 1 )
			{
				//1.Client
				if((!this.bonConnect) && this.PinIP(this.strServerIP))
				{
					//initialize the tcp endpoint
					try
					{
						//创建 TCP/UDP 套接字
						if (strProto == "TCP")
						{
							sendSocket = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
						}
						else
						{
							sendSocket = new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);
						}

						// Connect blocks this thread; sendTcpClient_Proc uses this same socket
						// from its own thread once bonConnect is true.
						sendSocket.Connect(this.ClientIP);
						bonConnect =true;
						if (TcpStatus != null)
							TcpStatus(1);
					}
					catch(System.Exception ex1)
					{
						if (TcpMsg != null)
							TcpMsg(ex1.Message);
						bonConnect =false;
						if (TcpStatus != null)
							TcpStatus(0);
						if (sendSocket != null)
						{							
							sendSocket.Close();
						}
					}//
				}//if

				//3.tcpClient recive
				if(this.bonConnect == true)
				{
					try
					{
						// Blocks until data arrives, so the loop checks iExit only after a Receive
						// returns or fails.
						iLen = sendSocket.Receive(revBytes);
						if(iLen == 0)
						{
							// A closed peer clears bonConnect, so the next pass pings and
							// reconnects.
							this.bonConnect = false;
							sendSocket.Close();
						}
						if(iLen > 0)
						{
							btyData = new byte[iLen];
							for (int i=0 ; i < iLen ; i++ )
							{
								btyData[i] = revBytes[i];
							}
							if (TcpRecData != null)
								TcpRecData(btyData);
							if (TcpStatus != null)
								TcpStatus(2);
						}
					}
					catch(System.Exception ex2)
					{
						// A failed Receive is treated like a drop: the socket is closed and status
						// 0 is reported before the reconnect attempt.
						this.bonConnect = false;
						sendSocket.Close();
						if (TcpStatus != null)
							TcpStatus(0);
						if (TcpMsg != null)
							TcpMsg(ex2.Message);
						Thread.Sleep(1);
					}
				}//address if
				Thread.Sleep(1);
			}//while
		}//TcpClient_Proc()
		#endregion
		//==============================
		#region "UDP Sender Process"
		public void UdpServ_Proc()
		{
		}
		#endregion
		//====================
		#region "UDP rec Process"
		public void UdpClient_Proc()
		{
		}
		#endregion
		//====================
		public void NETproc()
		{
			// Any mode other than "Server" runs the client loop; strProto is checked only later,
			// when the socket is created.
			if(strMode == "Server")
			{
				this.TcpServ_Proc();
			}
			else
			{
				this.TcpClient_Proc();
			}
		}//"NETproc()"
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				//dispose managed object;
				Exit();
			}
		}//Dispose(bool disposing)
		public void Dispose()
		{
			//必须为true，因为Dispose()首先是用来处理托管对象的
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}//class thdNetProc : IDisposable
	#endregion
}
