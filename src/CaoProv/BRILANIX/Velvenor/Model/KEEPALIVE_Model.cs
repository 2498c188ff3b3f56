using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// KEEPALIVEのデータ解析用クラス
    /// </summary>
    public class KEEPALIVE_Model : BaseModel
    {
        /// <summary>
        /// KeepAliveイベントを示すイベント列挙を返却する
        /// </summary>
        protected override VelvenorEventType ModelType
        {
            // This value is not used for naming; OperationEventName comes from EventTypeEnum.
            get { return VelvenorEventType.KeepAlive; }
        }

        /// <summary>
        /// KeepAliveのデータ解析クラスのコンストラクタ
        /// </summary>
        public KEEPALIVE_Model() { }


        /// <summary>
        /// velvenorKeepAliveメッセージデータを　解析する処理
        /// </summary>
        /// <param name="data"></param>
        protected override void AnalysisDataList(List<byte> data)
        {
            // Only SeqID at index 1 is read, so any two-field message is accepted and MachineName
            // stays unset.
            string velvenorMsg = Encoding.ASCII.GetString(data.ToArray());
            //Messageを文字列のAscii配列に変換、変換した後にタブ単位に区切ってString配列Analysisに突っ込む。
            string[] Analysis = velvenorMsg.Split(VelvenorParser.TAB_CHAR);

            //要素数から　正常受信か　判断
            if (Analysis.Length > 1)
            {
                //変換した後にタブ単位に区切ってString配列Analysisに突っ込んだ情報から
                //正常なメッセージが送られた場合の処理
                SeqID = Convert.ToInt32(Analysis[1]);
            }
            else
            {
                //異常なメッセージが送られた場合の処理
                throw new FormatException();
            }
        }

        /// <summary>
        /// Id 0 with a bare SeqID as the payload, not an array; MachineName is null unless it was
        /// set elsewhere.
        /// </summary>
        internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
        {
            CaoManagedProvMessage msgA = new CaoManagedProvMessage((int)MessageNumber.KeepAlive, SeqID, DateTime.Now, VelvenorParser.GetVelvenorEventName(this.EventTypeEnum), MachineName);
            return new CaoManagedProvMessage[] { msgA };
        }

    }
}
