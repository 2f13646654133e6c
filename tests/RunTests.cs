/*
 * Drives the serial-to-TCP bridge end to end and checks its parts one at a time. Each UI test
 * stores a DeviceParam row for COM3 through Bridge, starts the main board and waits for the bridge
 * control's status lamps. Two of these tests then push text through the serial side and the
 * network side in both directions. The other tests cover the bridge's workers directly: the serial
 * worker's property mapping and failure path, the network loops ending, the thirty-slot send
 * rings, and resending after a lost client connection. UI tests dispose the board themselves
 * inside Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace iSetupCom.Tests
{
    public class RunTests
    {
        /// <summary>A COM3 pair and an enabled row for it; the board's Run panel bridges it.</summary>
        private static frmMain Bridge(Ui ui, frmMainBoard board, string mode, int port)
        {
            ui.Pair("COM3");
            ui.Sql("Insert into DeviceParam Values('COM3','19200','8','NONE','1','127.0.0.1',?,'','TCP',?,'Enable','','','','')", port.ToString(), mode);
            // Start is called after the insert, so the Run panel finds the row when the board
            // comes up.
            return BoardTests.Start(board);
        }

        private static bool Lamp(objComNet bridge, string pic, Color color)
        {
            // Polls until the named PictureBox on the bridge control has the given BackColor and
            // returns Ui.Until's verdict. Callers assert it, so a lamp that never changes fails
            // the test.
            return Ui.Until(() => Ui.Get<PictureBox>(bridge, pic).BackColor == color);
        }

        private static string Read(Func<byte[], int> receive, int count)
        {
            StringBuilder got = new StringBuilder();
            // Appends whatever each receive call returns, decoded as ASCII, until at least count
            // characters have arrived. This joins a reply that is split over several reads. For
            // example, reads of 5 and 3 bytes give 8 characters, which ends the loop for count 8.
            // Extra bytes in the last read are kept, so an over-long reply fails the caller's
            // equality check.
            byte[] buf = new byte[100];
            while (got.Length < count) got.Append(Encoding.ASCII.GetString(buf, 0, receive(buf)));
            return got.ToString();
        }

        /// <summary>Bytes written to the user's end come out at the peer, and back.</summary>
        private static void RelayBothWays(Socket net)
        {
            // Takes ownership of the passed socket and disposes it at the end. The 5000 ms
            // timeouts on both ends make a relay that drops bytes end in a timeout exception
            // instead of a blocked test.
            using (net)
            using (SerialPort com = new SerialPort("COM3", 19200) { ReadTimeout = 5000 })
            {
                com.Open();
                net.ReceiveTimeout = 5000;
                // Text written to COM3 must arrive at the network peer, and text sent by the peer
                // must come back out of COM3.
                com.Write("from-com");
                Assert.Equal("from-com", Read(b => net.Receive(b), 8));
                net.Send(Encoding.ASCII.GetBytes("from-net"));
                Assert.Equal("from-net", Read(b => com.Read(b, 0, b.Length), 8));
            }
        }

        [Fact]
        public void ClientModeRelaysBothWays()
        {
            using (Ui ui = new Ui())
            {
                // Port 0 lets the system pick a free port. The listener is started before the
                // bridge so that the Client-mode bridge has something to dial.
                TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
                peer.Start();
                ui.Run(() =>
                {
                    frmMainBoard board = new frmMainBoard();
                    frmMain main = Bridge(ui, board, "Client", ((IPEndPoint)peer.LocalEndpoint).Port);
                    objComNet bridge = main.fView.Controls.OfType<objComNet>().Single();
                    // Both lamps are awaited before accepting, so AcceptSocket picks up the
                    // connection the bridge has already made.
                    Assert.True(Lamp(bridge, "picCOM", Color.Green) && Lamp(bridge, "picNET", Color.Green));
                    RelayBothWays(peer.AcceptSocket());
                    board.Dispose();
                });
                // The listener is stopped only after Run returns, because the accepted socket is
                // used inside it.
                peer.Stop();
            }
        }

        [Fact]
        public void ServerModeRelaysBothWays()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                int port = SearchTests.Port();
                frmMainBoard board = new frmMainBoard();
                frmMain main = Bridge(ui, board, "Server", port);
                objComNet bridge = main.fView.Controls.OfType<objComNet>().Single();
                // Only picCOM is awaited here, because no client has connected yet.
                Assert.True(Lamp(bridge, "picCOM", Color.Green));
                TcpClient client = new TcpClient();
                // Connecting is retried until it succeeds, since the bridge's listener may start
                // after the COM lamp turns green.
                Assert.True(Ui.Until(() => { try { client.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } }));
                // Waits for the first server handler slot to be filled and running before any data
                // is sent, so the relay check does not race the handler's start-up.
                Assert.True(Ui.Until(() => bridge.tTC.tSP[0] != null && bridge.tTC.tSP[0].bonRun));
                RelayBothWays(client.Client);
                board.Dispose();
            });
        }

        [Fact]
        public void SetupStopsTheBridgeAndRunOpensThePortAgain()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Bridge(ui, board, "Server", SearchTests.Port());
                objComNet first = main.fView.Controls.OfType<objComNet>().Single();
                Assert.True(Lamp(first, "picCOM", Color.Green));
                // Opening Setup must tear the bridge down. The control is disposed, its serial
                // port is closed, and its COM and network threads each end within 3 s.
                Ui.Click(main, "lblMnuSetup");
                Assert.True(first.IsDisposed);
                Assert.False(first.tCm.spPort.IsOpen);
                Assert.True(first.thdCom.Join(3000) && first.thdNet.Join(3000));
                // Going back to View builds a fresh control from the table. Its port must open
                // again, which would fail if the first control still held COM3.
                Ui.Click(main, "lblMnuView");
                objComNet second = main.fView.Controls.OfType<objComNet>().Single();
                Assert.True(Lamp(second, "picCOM", Color.Green));
                Assert.True(second.tCm.spPort.IsOpen);
                board.Dispose();
            });
        }

        [Fact]
        public void HeldPortIsCountedAndRefusesExit()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Bridge(ui, board, "Server", SearchTests.Port());
                Assert.True(Lamp(main.fView.Controls.OfType<objComNet>().Single(), "picCOM", Color.Green));
                // While the bridge runs, checkComOpenStu returns 0 as long as the COM3 file in
                // ui.Dir exists, and 1 once the file is deleted.
                Assert.Equal(0, main.fView.checkComOpenStu());
                File.Delete(Path.Combine(ui.Dir, "COM3"));
                Assert.Equal(1, main.fView.checkComOpenStu());
                // With a port counted, Exit shows a message starting "Serial Port is open", which
                // is answered OK here, and the board is left undisposed.
                List<string> said = Ui.Answer("OK", () => Ui.Click(main, "lblMnuExit"));
                Assert.Contains(said, s => s.StartsWith("Serial Port is open"));
                Assert.False(board.IsDisposed);
                board.Dispose();
            });
        }

        [Fact]
        public void SetComProtyMapsParityAndStopBits()
        {
            thdComProc proc = new thdComProc();
            List<int> stus = new List<int>();
            proc.ComStus += s => stus.Add(s);
            // This runs with no real port. NOPORT ends up as PortName NOPORTX, and the first call
            // raises ComStus once, with 0.
            proc.setComProty("NOPORT", "9600", "7", "ODD", "2");
            Assert.Equal("NOPORTX", proc.spPort.PortName);
            Assert.Equal(9600, proc.spPort.BaudRate);
            Assert.Equal(7, proc.spPort.DataBits);
            Assert.Equal(Parity.Odd, proc.spPort.Parity);
            Assert.Equal(StopBits.Two, proc.spPort.StopBits);
            Assert.Equal(new[] { 0 }, stus);
            // Stop bits "3" maps to Two, the same as "2". EVEN, ODD and NONE map to the matching
            // Parity values.
            proc.setComProty("NOPORT", "9600", "8", "EVEN", "3");
            Assert.Equal(Parity.Even, proc.spPort.Parity);
            Assert.Equal(StopBits.Two, proc.spPort.StopBits);
            proc.setComProty("NOPORT", "9600", "8", "NONE", "1");
            Assert.Equal(Parity.None, proc.spPort.Parity);
            Assert.Equal(StopBits.One, proc.spPort.StopBits);
        }

        [Fact]
        public void PortFailureClosesThePortAndTheWorkerGoesOn()
        {
            using (Ui ui = new Ui())
            {
                System.Diagnostics.Process pair = ui.Pair("COM3");
                thdComProc proc = new thdComProc();
                List<int> stus = new List<int>();
                // Setting iExit when status 0 arrives is what lets comProc's loop end, so comProc
                // can be run on the test thread. The statuses expected are 1 and then 0, with the
                // port closed afterwards.
                proc.ComStus += s => { stus.Add(s); if (s == 0) proc.iExit = 1; };
                proc.setComProty("COM3", "19200", "8", "NONE", "1");
                // Killing the pair before comProc makes COM3 fail under the worker.
                pair.Kill();
                pair.WaitForExit();
                proc.comProc();
                Assert.Equal(new[] { 1, 0 }, stus);
                Assert.False(proc.spPort.IsOpen);
            }
        }

        [Fact]
        public void NetworkLoopsEndOnExitTcpAndOnReceiveError()
        {
            thdNetProc net = new thdNetProc();
            // Both sender loops run as background threads, so a loop that never ends cannot keep
            // the test process alive. exitTCP must end both within 3 s.
            Thread client = new Thread(net.sendTcpClient_Proc) { IsBackground = true }, server = new Thread(net.sendTcpServ_Proc) { IsBackground = true };
            client.Start();
            server.Start();
            net.exitTCP();
            Assert.True(client.Join(3000) && server.Join(3000));
            // A socket that was never connected: its Receive throws, as after a reset.
            thdNetServerProc handler = new thdNetServerProc { sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) };
            // setRunProperty(true) lets both the receive and the send loop start. The receive
            // error on the unconnected socket must end both of them.
            handler.setRunProperty(true);
            Thread recv = new Thread(handler.sockProc) { IsBackground = true }, send = new Thread(handler.sockSendData) { IsBackground = true };
            recv.Start();
            send.Start();
            Assert.True(recv.Join(3000) && send.Join(3000));
        }

        private static void Ring(Action<byte[]> add, comData[] ring, Func<int> next)
        {
            // Thirty-one one-byte items go into a thirty-slot ring. Items 1 to 30 fill slots 0 to
            // 29, item 31 wraps to slot 0, and the next index becomes 1. Slots 1 to 29 keep items
            // 2 to 30, and every slot stays pending, with bonExec set to 1.
            for (byte i = 1; i <= 31; i++) add(new byte[] { i });
            Assert.Equal(1, next());
            Assert.Equal(31, ring[0].btyCMD[0]);
            Assert.Equal(Enumerable.Range(2, 29), ring.Skip(1).Select(d => (int)d.btyCMD[0]));
            Assert.All(ring, d => Assert.Equal(1, d.bonExec));
        }

        [Fact]
        public void SendRingsWrapAtThirtyInOrder()
        {
            thdComProc com = new thdComProc();
            // The serial worker, the client sender and the server handler are held to the same
            // wrap rule.
            Ring(com.AddSendComData, com.stcComData, () => com.iDataCnt);
            thdNetProc net = new thdNetProc();
            Ring(net.AddSendData, net.stcSendData, () => net.iDataCnt);
            thdNetServerProc server = new thdNetServerProc();
            Ring(server.AddSendData, server.stcSendData, () => server.iDataCnt);
        }

        [Fact]
        public void FailedClientSendKeepsTheSlotForAfterReconnect()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            thdNetProc net = new thdNetProc();
            List<string> msgs = new List<string>();
            net.TcpMsg += m => msgs.Add(m);
            // A socket that is already closed, with bonConnect set, makes the first send fail.
            net.sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            net.sendSocket.Close();
            net.AddSendData(Encoding.ASCII.GetBytes("kept"));
            net.bonConnect = true;
            Thread sender = new Thread(net.sendTcpClient_Proc);
            sender.Start();
            try
            {
                // After the failure, the sender clears bonConnect, leaves slot 0 pending, keeps
                // iSendingCnt at 0 and raises TcpMsg at least once.
                Assert.True(Ui.Until(() => !net.bonConnect));
                Assert.Equal(1, net.stcSendData[0].bonExec);
                Assert.Equal(0, net.iSendingCnt);
                Assert.NotEmpty(msgs);
                // Supplying a connected socket and setting bonConnect again makes the sender
                // resend the kept slot. iSendingCnt then counts one send.
                net.sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                net.sendSocket.Connect(peer.LocalEndpoint);
                net.bonConnect = true;
                using (Socket got = peer.AcceptSocket())
                {
                    got.ReceiveTimeout = 5000;
                    Assert.Equal("kept", Read(b => got.Receive(b), 4));
                }
                Assert.Equal(1, net.iSendingCnt);
            }
            finally
            {
                // The sender is not a background thread, so it is aborted here to stop its loop.
                sender.Abort();
                net.sendSocket.Close();
                peer.Stop();
            }
        }
    }
}
