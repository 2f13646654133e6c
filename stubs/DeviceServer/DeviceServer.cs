// Stand-in for the serial device servers (hardware) that Search Device finds. It serves the
// devices given on its command line, each as MAC,IP,DeviceID,Model,Port:
//   "X ..." on UDP 65535      -> one "AX <mac2>/<ip>/<device id>\rMAC:<mac>\rModel:<model>" per device
//   "G <mac2>/<ip>/"          -> "AG <mac2>/<ip>/<HostPort><port></HostPort>" (mac2: the MAC without '-')
//   TCP 127.0.0.1:<port>      -> echoes what it receives, a peer for the Run panel's client mode.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceServer
{
    public class DeviceServer : IDisposable
    {
        private readonly string[][] devices;
        private readonly UdpClient udp;
        private readonly List<TcpListener> listeners = new List<TcpListener>();

        public DeviceServer(string[] args)
        {
            devices = new string[args.Length][];
            for (int i = 0; i < args.Length; i++) devices[i] = args[i].Split(',');
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 65535));
            Start(UdpLoop);
            foreach (string[] dev in devices)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(dev[4]));
                listener.Start();
                listeners.Add(listener);
                Start(() => AcceptLoop(listener));
            }
        }

        private static void Start(ThreadStart work)
        {
            new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        private void Send(string text, IPEndPoint to)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            udp.Send(data, data.Length, to);
        }

        private void UdpLoop()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                string cmd = Encoding.ASCII.GetString(udp.Receive(ref from)).TrimEnd('\0');
                foreach (string[] dev in devices)
                {
                    string id = dev[0].Replace("-", "") + "/" + dev[1] + "/";
                    if (cmd.StartsWith("X"))
                        Send("AX " + id + dev[2] + "\rMAC:" + dev[0] + "\rModel:" + dev[3], from);
                    else if (cmd == "G " + id)
                        Send("AG " + id + "<HostPort>" + dev[4] + "</HostPort>", from);
                }
            }
        }

        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                Socket client = listener.AcceptSocket();
                Start(() =>
                {
                    byte[] buf = new byte[2000];
                    int n;
                    using (client)
                        while ((n = client.Receive(buf)) > 0) client.Send(buf, n, SocketFlags.None);
                });
            }
        }

        public void Dispose()
        {
            udp.Close();
            foreach (TcpListener listener in listeners) listener.Stop();
        }

        public static void Main(string[] args)
        {
            new DeviceServer(args);
            Console.WriteLine("Serving " + args.Length + " device(s) on 127.0.0.1; Ctrl+C ends.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
