/*
 * Implements the controller object of a CAO provider that keeps a TCP session with a peer sending
 * framed event telegrams, and caches the latest decoded model per machine. FinalConnect opens the
 * socket and starts an asynchronous read chain in ReceiveProc. It then performs two handshakes in
 * order, SetEV then StartEV, each blocking on _connectEvent until ReceiveProc stores the
 * acknowledgement result in connectResult. ReceiveProc cuts the byte stream into length-prefixed
 * STX/ETX frames, answers keep-alives, and hands event frames to AppendModel, which stores them
 * under lockObj and raises OnMessage. The Get*Model methods and MachineNameList read those caches
 * under the same lock, and FinalDisconnect closes the stream and waits on _event until the read
 * chain has ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ORiN2.ManagedCaoProvBase;
using System.Linq;
using ORiN2.CAO.Provider.Utility;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using CaoProv.BRILANIX.Velvenor.Model;
using System.IO.Ports;
using System.Threading;
using ConnOptParser;
using System.Diagnostics;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>
    /// CAOコントローラオブジェクト
    /// CAOコントローラオブジェクトはシステム全体で１つのインスタンスとし、
    /// CaoWorkspaceオブジェクトの作成によって生成されます。
    /// CAOコントローラ(CaoController)に対して行ったConnect及びDisconnect等の操作は、
    /// ワークスペース配下のすべてのエンジンオブジェクトに反映します。
    /// </summary>
    /// <overview/>
    /// <item>
    ///     <term>
    ///     <see href="../../../Manual/ManagedCaoProvManual_jp.chm::/html/T_CaoProv_BRILANIX_CaoManagedProvController.htm">CaoManagedProvController Class</see></term>
    ///     <description>コントローラプロバイダの挙動を定義します</description>
    /// </item>
    /// <item>
    ///     <term>
    ///     <see href="../../../Manual/ManagedCaoProvManual_jp.chm::/html/F_CaoProv_BRILANIX_CaoManagedProvController_RegisterFunction.htm">CaoManagedProvController.RegisterFunction Functions</see></term>
    ///     <description>Registers this provider in the registry</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.UnregisterFunction Functions</term>
    ///     <description>Unregisters this provider in the registry</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.FinalDisconnect Method</term>
    ///     <description>Performs disconnection processing</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.FinalConnect Method</term>
    ///     <description>Performs connection processing</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.Attribute Property</term>
    ///     <description>Gets the attribute value</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.FinalExecute Method</term>
    ///     <description>Performs further processing such as executing ErrorReset on the provider</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.Help Property</term>
    ///     <description>Gets help for the provider</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_CommandNames Method</term>
    ///     <description>Gets the list of command names</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_ExtensionNames Method</term>
    ///     <description>Gets the list of extension names</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_FileNames Method</term>
    ///     <description>Gets the list of file object names</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_RobotNames Method</term>
    ///     <description>Gets the list of robot object names</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_TaskNames Method</term>
    ///     <description>Gets the list of task names</description>
    /// </item>
    /// <item>
    ///     <term>CaoManagedProvController.get_VariableNames Method</term>
    ///     <description>Gets the list of variable names</description>
    /// </item>

    [Serializable]
    [ComVisible(true)]
    [ProgId("CaoProv.BRILANIX.Velvenor")]
    [Guid("c25f4556-d674-400c-8fe3-513d86de08ec")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(CAOPROVLib._ICaoProvControllerEvents))]
    public class CaoManagedProvController : CaoManagedProvControllerBase
    {
        /// <summary>
        /// The static name maps are filled only on the first construction in the process; later
        /// controller instances find them non-null and share the same entries.
        /// </summary>
        public CaoManagedProvController()
        {
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                this.InitializeSystemVariableMap();
            }
            if (userVariableMap == null)
            {
                // InitializeUserVariableMap adds no entries, so this leaves the user map empty.
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                this.InitializeUserVariableMap();
            }
        }


        /// <summary>
        /// システム変数情報クラス
        /// </summary>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;

        /// <summary>
        /// システム変数情報追加用メソッド
        /// </summary>
        /// <param name="type">对应的父对象类型</param>
        /// <param name="name">系统变量名称</param>
        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo info = new SystemVariableInfo(type, name);
            // Uses the indexer rather than Add, so a name that matches an existing entry
            // case-insensitively for the same parent type replaces it instead of throwing.
            systemVariableMap[info] = info;
        }

        /// <summary>
        /// システム変数情報を設定
        /// </summary>
        private void InitializeSystemVariableMap()
        {
            //Controller
            AddSystemVariable(ParentObjectType.Controller, "@MAKER_NAME");      //メーカ名
            AddSystemVariable(ParentObjectType.Controller, "@VERSION");         //バージョン情報
            AddSystemVariable(ParentObjectType.Controller, "@ISCONNECTED");     //通信状態
            AddSystemVariable(ParentObjectType.Controller, "@MACHINE_NAME_LIST");   //サーバー列表

            //Extension
            AddSystemVariable(ParentObjectType.Extension, "@PCBCHECKOUTII_DATAS");   //元板生産概要情報
            // The entries from here on have the Extension parent type, so get_VariableNames on the
            // controller does not list them.
            AddSystemVariable(ParentObjectType.Extension, "@LOADCOMP_TIME");    //段取完了時刻
            AddSystemVariable(ParentObjectType.Extension, "@PRODSTARTED_TIME"); //生産開始時刻
            AddSystemVariable(ParentObjectType.Extension, "@FEEDERUSAGE_DATAS");    //フィーダー実績
            AddSystemVariable(ParentObjectType.Extension, "@NOZZLEUSAGE_DATAS");    //ノズル実績
            AddSystemVariable(ParentObjectType.Extension, "@TEMPERATURE");  //周囲温度
            AddSystemVariable(ParentObjectType.Extension, "@SCREENID"); //生産ライン画面ID
            AddSystemVariable(ParentObjectType.Extension, "@PANEL_OFFSET_AMOUNT_X");    //実装オフセット量X
            AddSystemVariable(ParentObjectType.Extension, "@PANEL_OFFSET_AMOUNT_Y");    //実装オフセット量Y
            AddSystemVariable(ParentObjectType.Extension, "@PANEL_OFFSET_AMOUNT_Q");    //実装オフセット量Q
            AddSystemVariable(ParentObjectType.Extension, "@SOLDERID"); //半田ID
            AddSystemVariable(ParentObjectType.Extension, "@SNAPOFFSPEED_DATAS");   //スナップオフ速度情報
            AddSystemVariable(ParentObjectType.Extension, "@PRINTSPEED_DATAS");    //基板整列機速度設定情報
            AddSystemVariable(ParentObjectType.Extension, "@CYCLETIME");    //状態実績
            AddSystemVariable(ParentObjectType.Extension, "@PANEL_NO");
        }

        /// <summary>
        /// ユーザ変数情報クラス
        /// </summary>
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;

        /// <summary>
        /// ユーザ変数情報追加用メソッド
        /// </summary>
        /// <param name="type">对应的父对象类型</param>
        /// <param name="name">ユーザ变数名称</param>
        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo info = new UserVariableInfo(type,name);
            // Same replace-on-duplicate rule as AddSystemVariable.
            userVariableMap[info] = info;
        }

        /// <summary>
        /// ユーザ変数情報を設定
        /// </summary>
        private void InitializeUserVariableMap()
        {
        }

      
        // COM Register Function
        /// <summary>
        /// This function performs extra operations when the register tool (this class) is registered as a local server by the regasm.exe
        /// </summary>
        [ComRegisterFunction]
        internal static void RegisterFunction(Type type)
        {
            // Passes the same ProgId string as the ProgId attribute on the class; the two must
            // stay identical.
            CaoManagedProvControllerBase.RegasmRegisterLocalServer(type, "CaoProv.BRILANIX.Velvenor", "BRILANIX CaoProvBRILANIXVelvenor CAO Provider");
        }

        /// <summary>
        /// This function performs extra operations when the register tool (this class) is unregistered as a local server by the regasm.exe
        /// </summary>
        [ComUnregisterFunction]
        internal static void UnregisterFunction(Type type)
        {
            CaoManagedProvControllerBase.RegasmUnregisterLocalServer(type);
        }
        
       /// <summary>
       /// True only while a TcpClient exists and reports Connected. FinalDisconnect nulls the
       /// client, so this is false afterwards. Connected reflects the socket state as of its last
       /// I/O, so a lost peer may not show here until a read or write fails.
       /// </summary>
       public bool IsConnected
        {
            get
            {
                return (this.client != null && this.client.Connected);
            }
        }

        public List<string> MachineNameList
        {
            get
            {
                lock (this.lockObj)
                { 
                    // Collects machine names from all eight event caches. Keep-alive models are
                    // never stored, so a machine that only sends keep-alives does not appear.
                    IEnumerable<string>[] enums = new IEnumerable<string>[]
                            {
                                this.PcbCheckout2Dic.Keys,
                                this.LoadCompDic.Keys,
                                this.ProdStartedDic.Keys,
                                this.ProdCompleted2Dic.Keys,
                                this.FeederUsageDic.Keys,
                                this.NozzleUsageDic.Keys,
                                this.PcbcheckoutPDic.Keys,
                                this.PrintConditionDic.Keys
                            };
                
                    // The set sorts with the default string comparer and drops repeats, so
                    // {"B","A"} and {"A"} give ["A","B"].
                    SortedSet<string> list = new SortedSet<string>();
                    foreach (IEnumerable<string> enm in enums)
                    {
                        list.UnionWith(enm);
                    }
                    return list.ToList();
                }
            }
        }

        public PCBCHECKOUT2_Model GetPcbCheckout2Model(string machineName)
        {
            lock (this.lockObj)
            {
                // Returns null when no event of this kind has arrived for the name. A newer event
                // for the same name replaces the stored model rather than merging into it.
                return this.PcbCheckout2Dic.ContainsKey(machineName) ? this.PcbCheckout2Dic[machineName] : null;
            }
        }

        public LOADCOMP_Model GetLoadCompModel(string key)
        {
            lock (this.lockObj)
            {
                return this.LoadCompDic.ContainsKey(key) ? this.LoadCompDic[key] : null;
            }
        }

        public PRODSTARTED_Model GetProdStartedModel(string key)
        {
            lock (this.lockObj)
            {
                return this.ProdStartedDic.ContainsKey(key) ? this.ProdStartedDic[key] : null;
            }
        }

        public FEEDERUSAGE_Model GetFeederUsageModel(string key)
        {
            lock (this.lockObj)
            {
                return this.FeederUsageDic.ContainsKey(key) ? this.FeederUsageDic[key] : null;
            }
        }

        public NOZZLEUSAGE_Model GetNozzleUsageModel(string key)
        {
            lock (this.lockObj)
            {
                return this.NozzleUsageDic.ContainsKey(key) ? this.NozzleUsageDic[key] : null;
            }
        }

        public PCBCHECKOUTP_Model GetPcbcheckoutPModel(string key)
        {
            lock (this.lockObj)
            {
                return this.PcbcheckoutPDic.ContainsKey(key) ? this.PcbcheckoutPDic[key] : null;
            }
        }

        public PRINTCONDITION_Model GetPrintConditionModel(string key)
        {
            lock (this.lockObj)
            {
                return this.PrintConditionDic.ContainsKey(key) ? this.PrintConditionDic[key] : null;
            }
        }

        public PRODCOMPLETED2_Model GetProdCompleted2Model(string key)
        {
            lock (this.lockObj)
            {
                return this.ProdCompleted2Dic.ContainsKey(key) ? this.ProdCompleted2Dic[key] : null;
            }
        }

        #region 変数定義

        /// <summary>
        /// Guards the eight caches and model decoding between the read callback thread and callers
        /// of the getters.
        /// </summary>
        private readonly object lockObj = new object();//ロックオブジェクト


        /// <summary>
        /// Set by FinalConnect, closed and nulled by FinalDisconnect. ReceiveProc works on the
        /// stream captured in ReceiveEventInfo, not on this field.
        /// </summary>
        private TcpClient client;
        /// <summary>
        /// Comes from the Message option (default true). When false, FireOnMessageEx raises
        /// nothing, though the caches are still updated.
        /// </summary>
        private bool MessageThrowable;
        /// <summary>
        /// Comes from the RecordData option (default true) and is passed to
        /// CreateFireOnMessageObjArray when messages are built.
        /// </summary>
        private bool RowMessageCreateFlg;
        /// <summary>
        /// Mode argument for FireOnMessage: 0x10000 unless SyncMessage=false is given, in which
        /// case it is 0.
        /// </summary>
        private int MessageMode;

        private readonly string PARAM_CONN = "Conn";
        private readonly string PARAM_TIMEOUT = "Timeout";
        private readonly string PARAM_ON_MESSAGE = "Message";
        private readonly string PARAM_ROW_MESSAGE_CREATE = "RecordData";
        private readonly string PARAM_SYNC_MESSAGE = "SyncMessage";
        /// <summary>
        /// Frames start with a 4-byte big-endian length, so STX is expected at index 4.
        /// </summary>
        private const int STX_POS = 0x4;
        /// <summary>
        /// Signalled when the receive chain ends for any reason; FinalDisconnect blocks on it after
        /// closing the stream.
        /// </summary>
        private readonly ManualResetEvent _event = new ManualResetEvent(false);
        /// <summary>
        /// Reset by FinalConnect before each handshake request and set by ReceiveProc when an
        /// acknowledgement frame arrives.
        /// </summary>
        private readonly ManualResetEvent _connectEvent = new ManualResetEvent(false);
        /// <summary>
        /// Written by ReceiveProc before it sets _connectEvent and read by FinalConnect after its
        /// wait returns. False means the acknowledgement did not parse as success.
        /// </summary>
        private bool connectResult = false;
        #endregion
        #region 未処理イベントデータの保存用辞書
        /// <summary>
        /// Lets AppendModel write into any of the typed caches through one non-generic indexer.
        /// </summary>
        private interface IModelDic
        {
            BaseModel this[string key] { get;set;}
        }

        private class ModelDictionary<T> : Dictionary<string, T>, IModelDic where T : BaseModel
        {
            BaseModel IModelDic.this[string key]
            {
                get { return this[key]; }
                // The cast throws InvalidCastException if a model of another type is stored, so
                // each cache must be paired with its own model class in ReceiveProc.
                set { this[key] = (T)value; }
            }
        }

        /// <summary>PCBCHECKOUT2イベントの辞書型定義</summary>
        private ModelDictionary<PCBCHECKOUT2_Model> PcbCheckout2Dic = new ModelDictionary<PCBCHECKOUT2_Model>();
        /// <summary>LOADCOMPイベントの辞書型定義</summary>
        private ModelDictionary<LOADCOMP_Model> LoadCompDic = new ModelDictionary<LOADCOMP_Model>();
        /// <summary>PRODSTARTEDイベントの辞書型定義</summary>
        private ModelDictionary<PRODSTARTED_Model> ProdStartedDic = new ModelDictionary<PRODSTARTED_Model>();
        /// <summary>FEEDERUSAGEイベントの辞書型定義</summary>
        private ModelDictionary<FEEDERUSAGE_Model> FeederUsageDic = new ModelDictionary<FEEDERUSAGE_Model>();
        /// <summary>NOZZLEUSAGEイベントの辞書型定義</summary>
        private ModelDictionary<NOZZLEUSAGE_Model> NozzleUsageDic = new ModelDictionary<NOZZLEUSAGE_Model>();
        /// <summary>PCBCHECKOUTPイベントの辞書型定義</summary>
        private ModelDictionary<PCBCHECKOUTP_Model> PcbcheckoutPDic = new ModelDictionary<PCBCHECKOUTP_Model>();
        /// <summary>PRINTCONDITIONイベントの辞書型定義</summary>
        private ModelDictionary<PRINTCONDITION_Model> PrintConditionDic = new ModelDictionary<PRINTCONDITION_Model>();
        /// <summary>PRODCOMPLETED2イベントの辞書型定義</summary>
        private ModelDictionary<PRODCOMPLETED2_Model> ProdCompleted2Dic = new ModelDictionary<PRODCOMPLETED2_Model>();
        #endregion

        //FinalConnect処理
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            // bstrOption is parsed once here; every option below and the connection parameters are
            // read from this parser.
            OptionStringParser parser = new OptionStringParser(bstrOption);

            #region オプション取得
            // A missing or empty Conn option fails before any socket is created.
            if (parser.ContainsKey(PARAM_CONN) == false || string.IsNullOrEmpty(parser[PARAM_CONN]))
            {
                throw new ArgumentException("Conn Option is not contained.");
            }
            // Message defaults to true; an unparsable value such as "yes" keeps the default rather
            // than failing.
            this.MessageThrowable = true;
            if (parser.ContainsKey(PARAM_ON_MESSAGE))
            {
                bool flg = false;
                if (bool.TryParse(parser[PARAM_ON_MESSAGE], out flg))
                {
                    this.MessageThrowable = flg;
                }
            }
            // RecordData follows the same rule: default true, and only a parsable boolean changes
            // it.
            this.RowMessageCreateFlg = true;
            if (parser.ContainsKey(PARAM_ROW_MESSAGE_CREATE))
            {
                bool flg = false;
                if (bool.TryParse(parser[PARAM_ROW_MESSAGE_CREATE], out flg))
                {
                    this.RowMessageCreateFlg = flg;
                }
            }
            // SyncMessage=true or an unparsable value keeps 0x10000; only an explicit false
            // selects 0.
            this.MessageMode = 0x10000;
            if (parser.ContainsKey(PARAM_SYNC_MESSAGE))
            {
                bool flg = true;
                if (bool.TryParse(parser[PARAM_SYNC_MESSAGE], out flg))
                {
                    if (!flg)
                    {
                        this.MessageMode = 0x00000;
                    }
                }
            }
            #endregion

            try
            {
                // Turns the Conn value into typed connection parameters; a null result is treated
                // as a bad option.
                var opt = ConnOptParser.ConnOptParser.GetConnectOption(parser, null);

                #region 接続オプション解析
                if (opt == null)
                {
                    throw new ArgumentException();
                }
                #endregion
                // Only ETH and TCP connection types are accepted. Any other type throws
                // ArgumentException, which the catch passes on after cleanup.
                switch (opt.Type)
                {
                    case ConnType.ETH:
                    case ConnType.TCP:

                        var eth = opt as ParamConnEth;

                        // This TcpClient constructor connects synchronously, so a refused or
                        // unreachable endpoint throws here and goes to the catch.
                        this.client = new TcpClient(eth.DestIP.ToString(),eth.DestPort);

                        int timeout = 0;

                        // A missing or non-integer Timeout gives 3000 ms. The same value sets the
                        // socket timeouts and bounds each handshake wait.
                        if (!parser.ContainsKey(PARAM_TIMEOUT) || !int.TryParse(parser[PARAM_TIMEOUT], out timeout))
                        {
                            timeout = 3000;
                        }
                        this.client.ReceiveTimeout = timeout;
                        this.client.SendTimeout = timeout;

                        NetworkStream stream = client.GetStream();
                        ReceiveEventInfo eventInfo = new ReceiveEventInfo(stream);
                        // The read chain starts before the first request is written, so the
                        // acknowledgement cannot arrive unobserved. ReceiveProc re-arms the read
                        // after every chunk.
                        stream.BeginRead(eventInfo.Buffer, 0, eventInfo.Buffer.Length, this.ReceiveProc, eventInfo);

                        // Cleared before sending, so a stale signal or result cannot satisfy this
                        // wait.
                        this.connectResult = false;
                        this._connectEvent.Reset();

                        // First handshake step: the SetEV request built with 0x01. Its SetEvAck is
                        // handled in ReceiveProc.
                        List<byte> eventDataList = VelvenorParser.CreateSetEVSendDataList(0x01);
                        stream.Write(eventDataList.ToArray(), 0, eventDataList.Count);
                        stream.Flush();
                        // No acknowledgement within the timeout throws TimeoutException. An
                        // acknowledgement that did not parse as success throws the E_SETEVACK
                        // HRESULT instead.
                        if (false == this._connectEvent.WaitOne(timeout))
                        {
                            throw new TimeoutException();
                        }
                        if (!this.connectResult)
                        {
                            throw Marshal.GetExceptionForHR(Errors.E_SETEVACK);
                        }

                        // The second step, StartEV built with 0x02, runs only after SetEV
                        // succeeded and reuses the same event and result flag, hence the second
                        // reset.
                        this.connectResult = false;
                        this._connectEvent.Reset();
                        eventDataList = VelvenorParser.CreateStartEVSendDataList(0x02);
                        stream.Write(eventDataList.ToArray(), 0, eventDataList.Count);
                        stream.Flush();
                        if (false==this._connectEvent.WaitOne(timeout))
                        {
                            throw new TimeoutException();
                        }
                        if (!this.connectResult)
                        {
                            throw Marshal.GetExceptionForHR(Errors.E_STARTEVACK);
                        }
                        break;

                    default:
                        {
                            throw new ArgumentException("Conn Option contains invalid value");
                        }
                }
            }
            catch
            {
                // Any failure during setup closes the socket, which also ends the pending read,
                // and rethrows the original exception to the caller.
                if (this.client != null)
                {
                    this.client.Close();
                }
                throw;
            }
            // Last guard: the method succeeds only if a connected client is left.
            if (this.client == null || this.client.Connected == false)
            {
                throw new Exception("Can't connect target server");
            }
        }

        protected override void FinalDisconnect()
        {
            if (this.client != null)
            {
                try
                {
                    if (this.client.Connected)
                    {
                        // Closing the stream makes the pending read complete. ReceiveProc then
                        // sees CanRead false, or gets IOException or ObjectDisposedException, and
                        // sets _event.
                        this.client.GetStream().Close();
                        // Blocks with no timeout until the receive callback has stopped, so no
                        // frame handler runs after the client is closed.
                        this._event.WaitOne();
                    }
                }
                finally
                {
                    // Runs even if closing or waiting throws, so the socket is released either
                    // way.
                    this.client.Close();
                }
            }
            this.client = null;

            // Both wait handles are released here and are not recreated anywhere in this class.
            this._event.Dispose();
            this._connectEvent.Dispose();
        }
        protected override void DisposeManagedObjects()
        {
        }
        protected override void DisposeUnmanagedObjects()
        {
        }

        //アトリビュート
        public override int Attribute
        {
            // Reports no attribute flags.
            get { return 0; }
        }

        // FinalExecuteで実行するコマンド
        protected override dynamic FinalExecute(string command, object data)
        {
            //実行時にコマンド名によって処理を変えることはプロバイダのモデル上は許されていません。
            //エラーは例外スローをしてください
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        //ヘルプメッセージ
        public override string Help
        {
            get { return "";}
        }

        //Providerから取得できるコマンド名一覧を返す
        public override dynamic get_CommandNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        //Providerから取得できる拡張機能名一覧を返す
        public override dynamic get_ExtensionNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        //Providerから取得できるFileオブジェクト名一覧を返す
        public override dynamic get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        //Providerから取得できるRobotオブジェク名一覧を返す
        public override dynamic get_RobotNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        // Provicerから取得できるTaskオブジェクト名一覧を返す
        public override dynamic get_TaskNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        //Providerから取得できる変数名一覧を返す
        public override dynamic get_VariableNames(string bstrOption)
        {
            // Lists only the names whose parent type is Controller in the static map: the four
            // registered with that type. Extension entries are filtered out, and the result is
            // returned as a string array.
            List<string> lst = new List<string>() { };
            foreach (SystemVariableInfo info in systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Controller)
                {
                    lst.Add(info.Name);
                }
            }
            return lst.ToArray();
        }

        #region ChildObjectの生成
        //コマンドオブジェクトの生成
        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            // Like the other Create methods here, name and option are not used; each call returns
            // a fresh default instance.
            return new CaoManagedProvCommand();
        }

        //拡張機能オブジェクトの生成
        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        //Fileオブジェクトの生成
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        //Robotオブジェクトの生成
        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();
        }

        //Taskオブジェクトの生成
        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            return new CaoManagedProvTask();
        }

        //変数オブジェクトの生成
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion

        #region Message Proc

        /// <summary>
        /// ExeCreateLog_File
        /// </summary>
        /// <remarks>
        /// 検証用ログファイル生成メソッド
        /// </remarks>
        /// <param name="eventDataList">検証用バイトデータリスト</param>
        [Conditional("Debug")]
        private void CreateLogFile(List<byte> eventDataList)
        {
            //日時にてファイルを作成
            string logFilePath = string.Format("C:\\work\\Sample\\Test\\log\\{0}.log", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // Calls are compiled only when the symbol Debug is defined, and the check is
            // case-sensitive. FileMode.Create overwrites an existing file, and the name has
            // one-second resolution, so two dumps in the same second keep only the last.
            using (System.IO.FileStream writer = new System.IO.FileStream(logFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                writer.Write(eventDataList.ToArray(), 0, eventDataList.Count);
                writer.Close();
            }
        }

        private void FireOnMessageEx(BaseModel model)
        {
            // With Message=false nothing is raised, but AppendModel has already updated the cache
            // before calling here.
            if (!this.MessageThrowable)
            {
                return;
            }

            // One telegram can yield several messages; RecordData sets the flag passed in.
            CaoManagedProvMessage[] messages = model.CreateFireOnMessageObjArray(this.RowMessageCreateFlg);
            // A null array is logged as an error with the HRESULT of an ArgumentException, and no
            // message is raised.
            if (messages == null)
            {
                Logger.GetLogger("CAO").LogEvent(
                    ORiN2.ManagedCaoProvBase.LogLevel.LOG_ERROR,
                    Marshal.GetHRForException(new ArgumentException()),
                    "FireOnMessage:InvalidMessage");
                return;
            }

            // The try wraps the whole loop, so if one FireOnMessage call throws, the error is
            // logged and the remaining messages of this model are not raised.
            try
            {
                foreach (CaoManagedProvMessage message in messages)
                { 
                    base.FireOnMessage(message, this.MessageMode);
                }
            }
            catch (Exception ex)
            {
                Logger logger = Logger.GetLogger("CAO");
                logger.LogEvent(ORiN2.ManagedCaoProvBase.LogLevel.LOG_ERROR, Marshal.GetHRForException(ex), "FireOnMessage:" + this.MessageMode + ":" + ex.ToString());
            }
        }

        private void AppendModel(BaseModel model, IModelDic dic, List<byte> data)
        {
            // Init decodes the payload into the model while holding the lock.
            lock (this.lockObj)
            {
                model.Init(data);
            }

            // A model whose decoding left EventTypeEnum as Invalid is neither cached nor raised.
            if (VelvenorEventType.Invalid != model.EventTypeEnum)
            {
                if (dic != null)
                {
                    lock (this.lockObj)
                    {
                        // Keyed by MachineName, so each cache holds only the newest model per
                        // machine.
                        dic[model.MachineName] = model;
                    }
                }
                // Raised after the lock is released, so handlers run without holding lockObj.
                this.FireOnMessageEx(model);
            }
        }

        private void ReceiveProc(IAsyncResult ar)
        {
            // Runs on the thread that completes each asynchronous read. eventInfo carries the
            // stream, the read buffer and the bytes not yet consumed from one call to the next.
            ReceiveEventInfo eventInfo = (ReceiveEventInfo)ar.AsyncState;
            // After FinalDisconnect closes the stream, CanRead is false; the chain stops and
            // signals _event without calling EndRead.
            if (eventInfo.Stream == null || eventInfo.Stream.CanRead == false)
            {
                this._event.Set();
                return;
            }

            try
            {
                // EndRead rethrows any socket error from the read; these go to the catches below.
                int bytes = eventInfo.Stream.EndRead(ar);

                // Zero bytes means the peer closed the connection; the else branch closes the
                // stream and the chain ends.
                if (bytes > 0)
                {
                    // New bytes are appended to the leftover tail, so a frame split across reads
                    // is completed on a later call.
                    eventInfo.EventDataList.AddRange(eventInfo.Buffer.Take(bytes));
                    int stxpos = 0;
                    int etxpos = 0;
                    // At least five bytes are needed: four length bytes plus the byte where STX
                    // must be.
                    if (eventInfo.EventDataList.Count > STX_POS)
                    {
                        do
                        {
                            int frameLength = 0;
                            // The length prefix is big-endian. On little-endian machines it is
                            // reversed before conversion, so bytes 00 00 00 0A read as 10.
                            List<byte> lenBytes = eventInfo.EventDataList.GetRange(0, 4);
                            if (BitConverter.IsLittleEndian)
                            {
                                lenBytes.Reverse();
                            }
                            frameLength = BitConverter.ToInt32(lenBytes.ToArray(), 0);

                            // A frame must begin right after the prefix; if byte 4 is not STX, the
                            // else branch skips ahead.
                            if (eventInfo.EventDataList.ElementAt(STX_POS) == VelvenorParser.STX)
                            {
                                stxpos = STX_POS;

                                // Finds the first ETX at or after STX, as an index relative to
                                // STX.
                                etxpos = eventInfo.EventDataList.GetRange(stxpos, eventInfo.EventDataList.Count - stxpos).FindIndex(item => item == VelvenorParser.ETX);
                                #region ETX取得成功
                                // When no ETX is found, etxpos stays -1. The loop condition then
                                // ends the scan, and the partial frame is kept for the next read.
                                if (-1 < etxpos)
                                {
                                    // Converts the relative index to one in the whole buffer; for
                                    // example, relative 9 becomes 13.
                                    etxpos = etxpos + STX_POS;
                                    // The length counts STX through ETX inclusive. For example,
                                    // STX at 4 and ETX at 13 give 10. On a mismatch the frame is
                                    // discarded and parsing goes on with the frames after it.
                                    if (frameLength != etxpos - stxpos + 0x1)
                                    {
                                        eventInfo.EventDataList.RemoveRange(0, etxpos + 0x1);
                                        continue;
                                    }
                                    #region STXからETXまでの有効電文が取得できた場合

                                    // The payload is the bytes strictly between STX and ETX. With
                                    // STX at 4 and ETX at 13, that is indices 5 to 12, eight
                                    // bytes.
                                    List<byte> eventDataList = eventInfo.EventDataList.GetRange(stxpos + 0x1, etxpos - stxpos - 0x1);

                                    // The event type decides which model class and which cache
                                    // receive the payload.
                                    VelvenorEventType eventType = VelvenorParser.GetVelvenorEventType(eventDataList);

                                    switch (eventType)
                                    {
                                        case VelvenorEventType.SetEvAck:
                                            {
                                                // The result is stored before the event is set, so
                                                // FinalConnect sees it once its wait returns.
                                                // SetEvAck and StartEvAck share this pair.
                                                this.connectResult = VelvenorParser.TryParseAckResultData(eventDataList);

                                                this._connectEvent.Set();
                                                break;
                                            }
                                        case VelvenorEventType.StartEvAck:
                                            {
                                                this.connectResult = VelvenorParser.TryParseAckResultData(eventDataList);

                                                this._connectEvent.Set();
                                                break;
                                            }
                                        case VelvenorEventType.KeepAlive:
                                            {
                                                KEEPALIVE_Model model = new KEEPALIVE_Model();
                                                // Keep-alives go through AppendModel with no cache,
                                                // so they are decoded and raised as messages but
                                                // never stored.
                                                this.AppendModel(model, null, eventDataList);
                                                if (VelvenorEventType.Invalid != model.EventTypeEnum)
                                                {
                                                    //正常なキープアライブ電文受信していることであれば、応答（キープアライブACK）電文を送信
                                                    List<byte> ackList = VelvenorParser.CreateKeepAliveAckSendDataList(model.SeqID);
                                                    // The ack echoes the received SeqID and is written
                                                    // synchronously on the callback thread. If the write
                                                    // throws, the catches below end the receive chain.
                                                    eventInfo.Stream.Write(ackList.ToArray(), 0, ackList.Count);
                                                    eventInfo.Stream.Flush();
                                                }
                                                break;
                                            }
                                        case VelvenorEventType.PcbCheckout2:
                                            {
                                                // Each event kind gets a fresh model and the cache
                                                // of the same type.
                                                this.AppendModel(new PCBCHECKOUT2_Model(), this.PcbCheckout2Dic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.LoadComp:
                                            {
                                                this.AppendModel(new LOADCOMP_Model(), this.LoadCompDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.ProdStarted:
                                            {
                                                this.AppendModel(new PRODSTARTED_Model(), this.ProdStartedDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.FeederUsage:
                                            {
                                                this.AppendModel(new FEEDERUSAGE_Model(), this.FeederUsageDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.NozzleUsage:
                                            {
                                                this.AppendModel(new NOZZLEUSAGE_Model(), this.NozzleUsageDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.PcbCheckoutP:
                                            {
                                                this.AppendModel(new PCBCHECKOUTP_Model(), this.PcbcheckoutPDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.PrintCondition:
                                            {
                                                this.AppendModel(new PRINTCONDITION_Model(), this.PrintConditionDic, eventDataList);
                                                break;
                                            }
                                        case VelvenorEventType.ProdCompleted2:
                                            {
                                                this.AppendModel(new PRODCOMPLETED2_Model(), this.ProdCompleted2Dic, eventDataList);
                                                break;
                                            }
                                        // Other and invalid frames are consumed without any
                                        // effect.
                                        case VelvenorEventType.Another:
                                            {
                                                break;
                                            }
                                        case VelvenorEventType.Invalid:
                                            {
                                                break;
                                            }
                                    }

                                    // Removes the handled frame, prefix through ETX, so the next
                                    // frame starts at index 0.
                                    eventInfo.EventDataList.RemoveRange(0, etxpos + 0x1);

                                    #endregion
                                }
                                #endregion

                            }
                            else
                            {
                                //此种情况理论上不可能
                                etxpos = eventInfo.EventDataList.GetRange(STX_POS, eventInfo.EventDataList.Count - STX_POS).FindIndex(item => item == VelvenorParser.ETX);
                                // Without STX at byte 4 the prefix is not used. Everything up to
                                // the first ETX after index 4 is dropped, and scanning resumes.
                                if (-1 < etxpos)
                                {
                                    eventInfo.EventDataList.RemoveRange(0, etxpos + STX_POS + 1);
                                    continue;
                                }
                                else
                                {
                                    // With no ETX either, the whole buffer is discarded; the count
                                    // becomes 0 and the loop ends.
                                    eventInfo.EventDataList.RemoveRange(0, eventInfo.EventDataList.Count);
                                }
                            }


                        } while (0 <= stxpos && 0 <= etxpos && STX_POS < eventInfo.EventDataList.Count);
                    }
                    // Re-arms the read with the same buffer and state, and returns so that _event
                    // stays unset while the chain is alive.
                    eventInfo.Stream.BeginRead(eventInfo.Buffer, 0, eventInfo.Buffer.Length, this.ReceiveProc, eventInfo);
                    return;
                }
                else
                {
                    // After closing here, control falls through to the _event.Set below.
                    eventInfo.Stream.Close();
                }
            }
            catch (IOException)
            {
                // IOException and ObjectDisposedException, as raised when the stream is closed
                // during a read, end the chain without logging.
                ;
            }
            catch (ObjectDisposedException)
            {
                ;
            }
            catch (Exception ex)
            {
                // Any other error, including one thrown while decoding, replying or raising an
                // event, is logged and also ends the chain, since no new read is started.
                Logger logger = Logger.GetLogger("CAO");
                logger.LogEvent(LogLevel.LOG_ERROR, Marshal.GetHRForException(ex), "ReceiveProc:" + ex.ToString());
            }
            // Reached on every path that does not re-arm the read, releasing the wait in
            // FinalDisconnect.
            this._event.Set();
        }
        #endregion

    }
}
