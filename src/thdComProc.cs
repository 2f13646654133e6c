/*
 * A serial-port worker that queues outgoing commands and collects incoming bytes. AddSendComData
 * writes commands into a 30-slot ring at iDataCnt, while comProc, a loop that runs until iExit is
 * 1, sends the slot at iSendingCnt and advances that index. setComProty configures the port and
 * opens it before the loop is used. Dispose sets iExit and closes the port. ComStus reports 0 when
 * an open or transfer fails, 1 when the port opens, and 2 after a send attempt or a receive, while
 * OnComDataTrans carries exception text.
 */
using System;
using System.IO.Ports;

/// <summary>
/// COM データ送信デリゲート宣言
/// </summary>
public delegate void evtComData(string sData);
/// <summary>
/// COM 状態
/// </summary>
public delegate void evtComStatus(int iStu);

namespace iSetupCom
{
    /// <summary>
    /// COMスレッドProcクラス
    /// </summary>
    public class thdComProc : IDisposable
    {
        /// <summary>
        /// ＣＯＭ送信データの構造体
        /// </summary>
        public comData[] stcComData;         
        /// <summary>
        /// データ数
        /// </summary>
        public int   iDataCnt;
        /// <summary>
        /// 終了処理　１：終了
        /// </summary>
        public int   iExit;                
        /// <summary>
        /// データー送信カウンター
        /// </summary>
        public int   iSendingCnt;          
        /// <summary>
        /// 受信データ長さ
        /// </summary>
        public int   iRecLen;              
        
        /// <summary>
        /// ＣＯＭデータ送信
        /// </summary>
        public event evtComData OnComDataTrans;
        /// <summary>
        /// ＣＯＭ接続状態
        /// </summary>
        public event evtComStatus ComStus;
        /// <summary>
        /// ＣＯＭ受信
        /// </summary>
        public event evtRecComData    RecComData;    
        /// <summary>
        /// ＣＯＭポート
        /// </summary>
        public SerialPort spPort;
       
        //　終了処理
        private void  UnInit()
        {
            // comProc checks this flag only at the end of a pass, so the loop stops after
            // finishing its current send, receive or reopen step.
            iExit = 1;
            if(spPort.IsOpen) spPort.Close();        
        }
        
        /// <summary>
        /// スレッドProcクラスConstruct---------------------------
        /// </summary>
        public thdComProc ()
        {
            
            iDataCnt = 0;
            iSendingCnt = 0;
            iExit = 0;
            //init serial port
            spPort = new SerialPort();
            // The slots are created lazily by AddSendComData, so entries stay null until the write
            // index first reaches them.
            stcComData = new comData[30];
        }
        /// <summary>
        /// COMポートに送信させるデータを登録する
        /// </summary>
        /// <param name="btyCMD">コマンド配列</param>
        public void AddSendComData(byte[] btyCMD)
        {
            // The command is copied into a new array, so later changes to the caller's array do
            // not reach the queued data.
            if (stcComData[iDataCnt] == null) stcComData[iDataCnt] = new comData();
            stcComData[iDataCnt].btyCMD = new byte[btyCMD.Length];
            for (int i = 0 ; i < btyCMD.Length; i++)
            {
                stcComData[iDataCnt].btyCMD[i] = btyCMD[i];
            }
            // comProc sends only slots whose flag is 1 and resets it to 0 after a successful
            // write.
            stcComData[iDataCnt].bonExec = 1;  //送信予約フラグ
            iDataCnt = iDataCnt + 1;    //送信インデックス
            // The index wraps, so after slot 29 is filled iDataCnt goes from 30 back to 0.
            if (iDataCnt >= 30) iDataCnt = 0;
        }
        /// <summary>
        /// COM送信及び受信設定
        /// </summary>
        public void setComProty(string ComName , string BaudRate , string Length , string Parity , string SB) 
        {
            //初期化
            spPort.PortName  = ComName + "X";
            // A non-numeric baud rate or data-bits text throws from Convert here, before the port
            // is touched.
            spPort.BaudRate  = Convert.ToInt32(BaudRate);
            spPort.RtsEnable = false;
            spPort.DataBits  = Convert.ToByte(Length);
            // Only ODD, EVEN or NONE (after Trim) change the parity; any other text leaves the
            // port's current parity as it was.
            if (Parity.Trim() == "ODD") spPort.Parity = System.IO.Ports.Parity.Odd;
            else if (Parity.Trim() == "EVEN") spPort.Parity = System.IO.Ports.Parity.Even;
            else if (Parity.Trim() == "NONE") spPort.Parity = System.IO.Ports.Parity.None;
            // A stop-bit value other than 1 or 2 leaves StopBits unchanged.
            switch (Convert.ToInt16(SB))
            {
                case 1:
                    spPort.StopBits = System.IO.Ports.StopBits.One;
                    break;
                case 2:
                    spPort.StopBits = System.IO.Ports.StopBits.Two;
                    break;
            }
            //設定反映
            try
            {
                // Only IOException is caught, so other exceptions thrown by SerialPort.Open reach
                // the caller.
                spPort.Open();
                if (ComStus != null) ComStus(1);
            }
            catch (System.IO.IOException e)
            {
                if (OnComDataTrans != null) OnComDataTrans(e.Message);
                if (ComStus != null) ComStus(0);            
            }
        }
        /// <summary>
        ///  スレッド関数
        /// </summary>
        public void comProc()
        {
            int            iCnt ;
            byte[]         btyRecData = null;

            while(true)
            {
                if (spPort.IsOpen)
                {
                    //send
                    try
                    {
                        //指定した時間が過ぎても書込みが完了しない場合タイムアウトする
                        if (stcComData[iSendingCnt] != null)
                        {
                            // If the current slot is null or not pending, the index does not move,
                            // so slots are sent strictly in the order AddSendComData filled them.
                            if (stcComData[iSendingCnt].bonExec == 1)
                            {
                                try
                                {
                                    spPort.WriteTimeout = 1000;
                                    // A write that exceeds the 1000 ms timeout throws
                                    // TimeoutException, which is not an IOException. The outer
                                    // catch only reports it, leaving the flag at 1 and the index
                                    // unchanged, so the same slot is retried on the next pass.
                                    spPort.Write(stcComData[iSendingCnt].btyCMD, 0, stcComData[iSendingCnt].btyCMD.Length);
                                    //送信完了
                                    stcComData[iSendingCnt].bonExec = 0;
                                }
                                catch (System.IO.IOException e)
                                {
                                    if (OnComDataTrans != null) OnComDataTrans(e.Message);
                                    if (ComStus != null) ComStus(0);
                                    spPort.Close();
                                }
                                // The index also advances after an IOException, which leaves that
                                // slot flagged as pending until the index comes back round to it.
                                iSendingCnt = iSendingCnt + 1;  //次送信のデータ
                                if (iSendingCnt >= 30) iSendingCnt = 0;
                                if (ComStus != null) ComStus(2);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (OnComDataTrans != null) OnComDataTrans("Com Msg:" + e.Message);
                    }
                    //受信
                    try
                    {
                        // A failed write above may have closed the port already.
                        iRecLen = spPort.IsOpen ? spPort.BytesToRead : 0;
                    }
                    catch (System.IO.IOException e)
                    {
                        // The port failed (its device is gone, say): as after a failed write,
                        // it is closed and the else branch below retries the open.
                        if (OnComDataTrans != null) OnComDataTrans(e.Message);
                        if (ComStus != null) ComStus(0);
                        spPort.Close();
                        iRecLen = 0;
                    }
                    
                    if (iRecLen > 0)
                    {
                        // The loop reads only once the byte count holds steady across a 2 ms
                        // pause, so a message arriving in pieces is delivered as one block. For
                        // example, with 8 bytes seen, then 16, then 16 again, it reads 16.
                        while (true)
                        {
                            System.Threading.Thread.Sleep(2);
                            iCnt = spPort.BytesToRead;
                            if (iCnt == iRecLen) break;
                            iRecLen = iCnt;
                        }
                        btyRecData = new byte[iCnt];

                        // Each receive allocates a new array sized to the settled count and hands
                        // it to RecComData.
                        spPort.Read(btyRecData, 0, iCnt);

                        if (RecComData != null) RecComData(btyRecData);

                        if (ComStus != null) ComStus(2);                        
                    }                    
                }
                else
                {
                    
                    //Comポートを開く
                    System.Threading.Thread.Sleep(3000);
                    // While the port is closed, each pass waits 3 seconds and tries to open it
                    // once. A failure reports 0 and leads to another wait on the next pass.
                    try
                    {
                        spPort.Open();
                        if (ComStus != null) ComStus(1);
                    }
                    catch (System.IO.IOException)
                    {
                        if (ComStus != null) ComStus(0);
                    }
                }
                // Because the flag is checked only here, stopping can take up to one 3-second
                // reopen pause.
                if (iExit == 1)
                {
                    break;
                }
                //COM制御スレッドCPU利用率を節約するためスレッドの実行を一時停止する
                System.Threading.Thread.Sleep(1);
            }
        }
        
        #region メモリ開放
       
        /// <summary>
        /// スレッドProc用デストラクタ　リソース開放
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // When disposing is false, nothing is released here.
            if (disposing)
            {
                UnInit(); // 事前に作成したUnInit メソッドを呼出している。
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// Disposeメソッド
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // 他のデストラクタを呼び出さない
            System.GC.SuppressFinalize(this);
        }        
        #endregion
    }
   #endregion
}
