/*
 * Parses a ProdStarted event message: the ASCII bytes are split on tabs, at least ten fields are
 * required, and each field is mapped by position onto a public property. Only SeqID and Time go
 * into the provider message built by CreateFireOnMessageObjArray. The other values stay on the
 * model, where the variable layer can read them, as it does with Time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// PRODSTARTEDのデータ解析用クラス
    /// </summary>
    public class PRODSTARTED_Model : BaseModel
    {
        /// <summary>
        /// Prodstartedイベントを示すイベント列挙を返却する
        /// </summary>
        protected override VelvenorEventType ModelType
        {
            get { return VelvenorEventType.ProdStarted; }
        }
        
        /// <summary>
        /// データ通信日付時間を示すプロパティ
        /// </summary>
        public string Time { get; set; }
        
        /// <summary>
        /// ライン名を示すプロパティ
        /// </summary>
        public string LineName { get; set; }
        
        /// <summary>
        /// モジュールナンバーを示すプロパティ
        /// </summary>
        public Byte ModuleNo { get; set; }
        
        /// <summary>
        /// レーンナンバーを示すプロパティ
        /// </summary>
        public Byte LaneNo { get; set; }
        
        /// <summary>
        /// プロダクトモードを示すプロパティ
        /// </summary>
        public Byte ProductMode { get; set; }
        
        /// <summary>
        /// 生産を開始する部品の入ったパネルが属するジョブ名
        /// </summary>
        public String ProgramName { get; set; }
        
        /// <summary>
        /// 生産を開始する部品の入ったパネルのシリアルナンバーを示すプロパティ
        /// </summary>
        public int PanelNo { get; set; }
        
        /// <summary>
        /// PRODSTARTEDのデータ解析クラスのコンストラクタ
        /// </summary>
        public PRODSTARTED_Model() {}

       
        /// <summary>
        /// velvenormessageメッセージデータを　解析する処理
        /// </summary>
        /// <param name="data"></param>
        protected override void AnalysisDataList(List<byte> data)
        {
            //Messageを文字列のAscii配列に変換、変換した後にタブ単位に区切ってString配列Analysisに突っ込む。
            string[] Analysis = Encoding.ASCII.GetString(data.ToArray()).Split(VelvenorParser.TAB_CHAR);
            
            //要素数から　正常受信か　判断
            if (Analysis.Length < 10)
            {
                //異常なメッセージが送られた場合の処理
                throw new FormatException();
            }

            //変換した後にタブ単位に区切ってString配列Analysisに突っ込んだ情報から
            //正常なメッセージが送られた場合の処理
            SeqID = Convert.ToInt32(Analysis[1]);
            // Fields map by tab index: 1 SeqID, 2 Time, 3 LineName, 4 MachineName, 5 ModuleNo, 6
            // LaneNo, 7 ProductMode, 8 ProgramName, 9 PanelNo.
            Time = Analysis[2];
            // Time is kept as the raw text of field 2; no date parsing is done.
            LineName = Analysis[3];
            MachineName = Analysis[4];
            // ModuleNo, LaneNo and ProductMode must each be 0 to 255; a larger value throws
            // OverflowException after SeqID, Time, LineName and MachineName have already been
            // assigned.
            ModuleNo = Convert.ToByte(Analysis[5]);
            LaneNo = Convert.ToByte(Analysis[6]);
            ProductMode = Convert.ToByte(Analysis[7]);
            // ProgramName is kept as raw text, so an empty field gives an empty string rather than
            // null.
            ProgramName = Analysis[8];
            // Fields after index 9 are ignored, so an eleventh field does not cause an error.
            PanelNo = Convert.ToInt32(Analysis[9]);
        }

        /// <summary>
        /// CaoManagedProvMessage配列生成
        /// </summary>
        /// <param name="rowDataCreateFlg"></param>
        /// <returns></returns>
        internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
        {
            
            object[] variables;
            // The message payload is just SeqID and Time; LaneNo, ProductMode, ProgramName and
            // PanelNo are not sent.
            variables = new object[]
            {
                this.SeqID,
                this.Time
                
            };
                            

            // The array always holds exactly one message, stamped with DateTime.Now when it is
            // built.
            return new CaoManagedProvMessage[]
                {new CaoManagedProvMessage((int)MessageNumber.ProdStarted, variables, DateTime.Now, VelvenorParser.GetVelvenorEventName(this.EventTypeEnum), MachineName)};
        }
        
    }
}
