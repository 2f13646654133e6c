/*
 * Plain string record for one device: MAC, second MAC, IP, model, device, port.
 */
using System.Net.Sockets;

namespace iSetupCom
{
	#region "Class sDevMac"
	public class sDevMac
	{
		public string sMAC;
		public string sMac2;
		public string sIP;
		public string sModel;
		public string sDev;
		public string sPort;

	}
	#endregion
}//namespace iSetupCom
