using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace iSetupCom
{
    /// <summary>
    /// クライアント受信データ通知
    /// </summary>
    /// <param name="btyData">受信データ配列</param>
    public delegate void evtRecClientData(byte[] btyData);

    /// <summary>
    /// UDP受信データ通知
    /// </summary>
    public delegate void evtUDPgetData(string strDat, int ix);   
}
