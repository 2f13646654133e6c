namespace iSetupCom
{
    /// <summary>
    /// Vコネクタの端子接続情報の接続先を単方向リスト化して保持します。
    /// </summary>
    class PinSource
    {
        /// <summary>
        /// 接続先の位置座標（"CC_LL"形式）
        /// </summary>
        public string source;

        /// <summary>
        /// 該当端子が反転端子かどうか（反転端子：true / 正相端子：false）
        /// </summary>
        public bool invert;

        /// <summary>
        /// Vコネクタの端子接続情報のコンストラクタ
        /// </summary>
        /// <param name="pin">接続情報</param>
        public PinSource (PinSource pin)
        {
            // Copy constructor: Pin.Link stores a copy, so a later Invert on the pin never changes
            // the PinSource object the caller passed in.
            source = pin.source;
            invert = pin.invert;
        }

        /// <summary>
        /// Vコネクタの端子接続情報のコンストラクタ
        /// </summary>
        /// <param name="_source">接続先の位置座標（"CC_LL"形式）</param>
        /// <param name="_invert">該当端子が反転端子かどうか（反転端子：true / 正相端子：false）</param>
        public PinSource (string _source, bool _invert)
        {
            source = _source;
            invert = _invert;
        }

        /// <summary>
        /// 反転端子かどうかを反転する
        /// </summary>
        public void Invert()
        {
            invert = invert ? false : true;
        }

        /// <summary>
        /// Vコネクタの接続情報が等しいかを比較する
        /// </summary>
        /// <param name="pin">比較先のVコネクタの接続情報</param>
        public bool IsEqual (PinSource pin)
        {
            // Compares by value; a null pin causes a NullReferenceException.
            return source == pin.source && invert == pin.invert;
        }
    }

    /// <summary>
    /// Vコネクタの端子（共通端子／入出力端子）を保持するクラスです。
    /// </summary>
    class Pin
    {
        /// <summary>
        /// 共通端子か入出力端子かを表すフラグの定義
        /// </summary>
        public int C;

        /// <summary>
        /// 通電、非通電、固定を表すフラグの定義
        /// </summary>
        public int L;
        
        /// <summary>
        /// タグ番号
        /// </summary>
        public int IC;

        /// <summary>
        /// 非通電の場合の固定色
        /// </summary>
        public bool isFixed;

        /// <summary>
        /// 該当端子がノイズ源であるかどうか
        /// </summary>
        public bool isNoise;

        /// <summary>
        /// Vコネクタの端子接続情報のVコネクタの接続情報
        /// </summary>
        public PinSource source;

        /// <summary>
        /// Vコネクタの端子接続情報のコンストラクタ
        /// </summary>
        /// <param name="c">共通端子か入出力端子かを表すフラグの定義</param>
        /// <param name="l">通電、非通電、固定を表すフラグの定義</param>
        /// <param name="_isFixed">非通電の場合の固定色</param>
        /// <param name="ic">タグ番号</param>
        public Pin (int c, int l, bool _isFixed, int ic)
        {
            C       = c;
            L       = l;
            IC      = ic;
            isFixed = _isFixed;
            isNoise = false;
            // A null source means the pin has no link and IsSource treats it as a source until
            // Link is called.
            source  = null;
        }

        /// <summary>
        /// 該当の端子の接続先を登録する
        /// </summary>
        /// <param name="_source">接続先の端子位置座標（"CC_LL"形式）</param>
        public void Link (PinSource _source)
        {
            // Link replaces any earlier link; _source must not be null, because the copy
            // constructor reads its fields.
            source = new PinSource(_source);
        }

        /// <summary>
        /// 該当端子が通電端子のソース（電源）かどうか
        /// </summary>
        public bool IsSource()
        {
            return source == null;
        }

        /// <summary>
        /// 該当の端子の反転端子かどうかを反転する
        /// </summary>
        public void Invert()
        {
            // On a source pin that has no link this does nothing, so only linked pins change
            // polarity.
            if (source != null)
                source.Invert();
        }
    }
}
