/// <summary>
/// シミュレータ制御　終了通知
/// </summary>
public delegate void evtExit();
/// <summary>
/// シミュレータ制御　非表示要求通知
/// </summary>
public delegate void evtHideWin();
/// <summary>
/// シミュレータ制御　最小化表示要求
/// </summary>
public delegate void evtMinWin();
/// <summary>
/// シミュレータ制御　通常表示要求
/// </summary>
public delegate void evtShowWin();
/// <summary>
/// FORM1 の移動通知
/// </summary>
/// <param name="x">Ｘ座標</param>
/// <param name="y">Ｙ座標</param>
public delegate void evtMove(int x , int y);
/// <summary>
/// COM送信　受信データ通知
/// </summary>
/// <param name="btyData">受信データ配列</param>
public delegate void evtRecComData(byte[] btyData);
/// <summary>
/// TCP受信データ通知
/// </summary>
/// <param name="btyData">受信データ配列</param>
public delegate void evtRecTcpData(byte[] btyData);

/// <summary>
/// テスト用 未使用
/// </summary>
/// <param name="x">Ｘ座標</param>
/// <param name="y">Ｙ座標</param>
internal delegate  void evtMusDown(int x , int y);
