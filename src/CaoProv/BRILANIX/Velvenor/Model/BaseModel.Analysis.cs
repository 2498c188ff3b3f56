/*
 * Base parsing for tab-separated Velvenor event messages. AnalysisDataList decodes the bytes as
 * ASCII and fills SeqID and MachineName from fields 1 and 2. CreateFireOnMessageObjArray wraps
 * those two values in a single provider message named by OperationEventName, and subclasses
 * override both methods for their own field layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// 設備のイベントを通知する送信データを解析するクラスのための基本クラスです。
    /// </summary>
    public partial class BaseModel
    {
        /// <summary>
        /// EventNameを取得する。
        /// </summary>
        public string OperationEventName
        {
            // Looked up from EventTypeEnum on each access rather than stored.
            get { return VelvenorParser.GetVelvenorEventName(this.EventTypeEnum); }
        }

        /// <summary>
        /// 生成するモデルの元になったデータリスト
        /// </summary>
        private List<byte> _originalDataList;
        
        /// <summary>
        /// 受信したvelvenorメッセージデータを　解析する処理（下位レイヤ側）
        /// </summary>
        /// <param name="data"></param>
        protected virtual void AnalysisDataList(List<byte> data)
        {
            // Bytes outside the ASCII range decode as '?', since Encoding.ASCII replaces them.
            string velvenorMsg = Encoding.ASCII.GetString(data.ToArray());

            string[] splitValues = velvenorMsg.Split(VelvenorParser.TAB_CHAR);
            
            // At least three fields are needed. For "X\t7\tM1", field 0 is not read, SeqID becomes
            // 7 and MachineName becomes "M1"; "X\t7" throws FormatException.
            if (splitValues.Length > 2)
            {
                // Non-numeric text makes Convert.ToInt32 throw FormatException before MachineName
                // is assigned.
                SeqID = Convert.ToInt32(splitValues[1]);
                MachineName = splitValues[2];
            }
            else
            {
                throw new FormatException();
            }
        }
        
        /// <summary>
        /// CaoManagedProvMessage配列生成
        /// </summary>
        /// <param name="rowDataCreateFlg"></param>
        /// <returns></returns>
        internal virtual CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
        {
            
            // The base message carries only SeqID and MachineName; subclasses replace this
            // payload with their own fields.
            object[] variables;
            variables = new object[]
            {
                this.SeqID,
                this.MachineName
            };
                            

            // The message Id is 0, and its timestamp is DateTime.Now when the array is built, not
            // when the data arrived.
            return new CaoManagedProvMessage[]
                {new CaoManagedProvMessage(0, variables, DateTime.Now, OperationEventName, MachineName)};
        }
    }
}
