namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>
    /// Names are compared after ToUpper, so each constant must be entirely upper case or it never
    /// matches.
    /// </summary>
    public static class SystemVariableConst
    {
        #region Controller

        /// <summary>
        /// メーカー名です。
        /// </summary>
        public const string MAKER_NAME = "@MAKER_NAME";
        /// <summary>
        /// Varsion番号です。
        /// </summary>
        public const string VERSION = "@VERSION";
        /// <summary>
        /// 接続状態です。
        /// </summary>
        public const string ISCONNECTED = "@ISCONNECTED";
        /// <summary>
        /// 接続先のマシン名のリストです。
        /// </summary>
        public const string MACHINE_NAME_LIST = "@MACHINE_NAME_LIST";

        #endregion

        #region Extension

        /// <summary>
        /// PcbCheckout2 で受信した値を配列で格納します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string PCBCHECKOUTII_DATAS = "@PCBCHECKOUTII_DATAS";

        /// <summary>
        /// LoadComp で受信したデータから取得した日時です。存在しない場合、アクセスするとエラーになります。
        /// 取得形式：yyyyMMddHHmmss
        /// </summary>
        public const string LOADCOMP_TIME = "@LOADCOMP_TIME";

        /// <summary>
        /// ProdStarted で受信したデータから取得した日時です。存在しない場合、アクセスするとエラーになります。
        /// 取得形式：yyyyMMddHHmmss
        /// </summary>
        public const string PRODSTARTED_TIME = "@PRODSTARTED_TIME";

        /// <summary>
        /// FeederUsage で受信した値を配列で格納します。存在しない場合、アクセスするとNullが返ります。
        /// </summary>
        public const string FEEDERUSAGE_DATAS = "@FEEDERUSAGE_DATAS";

        /// <summary>
        /// NozzleUsage で受信した値を配列で格納します。存在しない場合、アクセスするとNullが返ります。
        /// </summary>
        public const string NOZZLEUSAGE_DATAS = "@NOZZLEUSAGE_DATAS";

        /// <summary>
        /// PcbCheckoutP で受信したTemeratureを取得します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string TEMPERATURE = "@TEMPERATURE";

        /// <summary>
        /// PcbCheckoutP で受信したScreenIDを取得します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string SCREENID = "@SCREENID";

        /// <summary>
        /// X, Y and Q offsets come from the PcbCheckoutP model and give null before any has
        /// arrived.
        /// </summary>
        public const string PANEL_OFFSET_AMOUNT_X = "@PANEL_OFFSET_AMOUNT_X";
        public const string PANEL_OFFSET_AMOUNT_Y = "@PANEL_OFFSET_AMOUNT_Y";
        public const string PANEL_OFFSET_AMOUNT_Q = "@PANEL_OFFSET_AMOUNT_Q";

        /// <summary>
        /// PcbCheckoutP で受信したSolderIDを取得します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string SOLDERID = "@SOLDERID";

        /// <summary>
        /// PrintCondition で受信した値を配列で格納します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string PRINTSPEED_DATAS = "@PRINTSPEED_DATAS";

        /// <summary>
        /// PrintCondition で受信した値を配列で格納します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string SNAPOFFSPEED_DATAS = "@SNAPOFFSPEED_DATAS";

        /// <summary>
        /// ProdCompleted2 で受信したCycleTimeを取得します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string CYCLETIME = "@CYCLETIME";

        /// <summary>
        /// ProdCompleted2 で受信したパネル番号を取得します。存在しない場合、アクセスするとエラーになります。
        /// </summary>
        public const string PANELNO = "@PANEL_NO";

        #endregion
    }
}
