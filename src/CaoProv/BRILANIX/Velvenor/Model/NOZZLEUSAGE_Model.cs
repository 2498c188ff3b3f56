/*
 * Parses a NozzleUsage message whose bytes hold a tab-separated header line, a CR, then the
 * per-nozzle rows. IsInvalidDataList rejects data with no CR byte in addition to what the base
 * check rejects. AnalysisDataList splits at the first CR, fills the header properties and hands
 * the rest to NozzleUsageInfo_Model. CreateFireOnMessageObjArray turns the result into one summary
 * message plus, on request, one message per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// NozzleUsageのデータ解析用クラス
    /// </summary>
    public class NOZZLEUSAGE_Model : BaseModel
    {
        /// <summary>
        /// Nozzleusageイベントを示すイベント列挙を返却する
        /// </summary>
        protected override VelvenorEventType ModelType
        {
            get { return VelvenorEventType.NozzleUsage; }
        }
        
        
        /// <summary>
        /// データ通信日付時間を示すプロパティ
        /// </summary>
        public string Time { get; private set; }
        
        /// <summary>
        /// ライン名を示すプロパティ
        /// </summary>
        public string LineName { get; private set; }
        
        /// <summary>
        /// モジュールナンバーを示すプロパティ
        /// </summary>
        public Byte ModuleNo { get; private set; }
        
        /// <summary>
        /// ノズル使用カウント情報を示すプロパティ
        /// </summary>
        public NozzleUsageInfo_Model NozzleUsageInfoModel { get; private set; }


        /// <summary>
        /// NozzleUseageのデータ解析クラスのコンストラクタ
        /// </summary>
        public NOZZLEUSAGE_Model() { }
        
        
        protected override bool IsInvalidDataList(List<byte> data)
        {
            return base.IsInvalidDataList(data) || !data.Contains(VelvenorParser.CR);

        }
        
        

        /// <summary>
        /// velvenorメッセージデータを解析する処理（下位レイヤ）
        /// </summary>
        /// <param name="data"></param>
        protected override void AnalysisDataList(List<byte> data)
        {
            //CR位置を探す
            int crIndex = data.FindIndex(item => item == VelvenorParser.CR);
            // The split is at the first CR only. With 50 bytes and the CR at index 30, the header
            // is bytes 0–29 and the body is bytes 31–49. Without a CR, crIndex is -1 and GetRange
            // throws ArgumentOutOfRangeException.
            List<byte> dataHeader = data.GetRange(0, crIndex);
            List<byte> dataBody = data.GetRange(crIndex + 1, data.Count - crIndex - 1);

            //ヘッダーキャストする文字列配列
            var strArrheader = Encoding.ASCII.GetString(dataHeader.ToArray()).Split(VelvenorParser.TAB_CHAR);


            // The header needs at least six fields: index 1 is SeqID, 2 Time, 3 LineName, 4
            // MachineName and 5 ModuleNo; fields past index 5 are ignored.
            if (strArrheader.Length < 6)
            {
                throw new FormatException();
            }

            //文字列配列のヘッダーをSEQIDに格納
            SeqID = Convert.ToInt32(strArrheader[1]);
            Time = strArrheader[2];
            LineName = strArrheader[3];
            MachineName = strArrheader[4];
            // ModuleNo must be 0 to 255, or Convert.ToByte throws OverflowException after the
            // earlier properties have already been set.
            ModuleNo = Convert.ToByte(strArrheader[5]);


            //ノズル使用カウント情報解析モデルをインスタンス化
            NozzleUsageInfoModel = new NozzleUsageInfo_Model(dataBody);
            NozzleUsageInfoModel.AnalysisDataList();
        }

        /// <summary>
        /// CaoManagedProvMessage配列生成
        /// </summary>
        /// <param name="rowDataCreateFlg"></param>
        /// <returns></returns>
        internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
        {
            // Returns null, not an empty array, when no analysis has produced a row list.
            if (NozzleUsageInfoModel == null || NozzleUsageInfoModel.NozzleUsageInfoRowModelList == null)
                return null;

            var lm = new List<CaoManagedProvMessage>();

            // エラー以外正常時
            var data = new object[]
            {
                this.SeqID,
                this.Time
            };

            var msgA = new CaoManagedProvMessage((int)MessageNumber.NozzleUsage, data, DateTime.Now, VelvenorParser.GetVelvenorEventName(this.EventTypeEnum), MachineName);
            lm.Add(msgA);

            // 行単位での送信の場合
            if (rowDataCreateFlg)
            {
                // With rowDataCreateFlg set, each parsed row adds a message of 15 values: SeqID
                // and Time followed by the 13 row columns. Three rows give four messages in all;
                // without the flag only the summary is returned.
                CaoManagedProvMessage msg;
                foreach (var row in NozzleUsageInfoModel.NozzleUsageInfoRowModelList)
                {
                    data = new object[]
                    {
                        this.SeqID,
                        this.Time,
                        row.NozzleNo,
                        row.NozzlePitNo,
                        row.NozzleID,
                        row.NozzleName,
                        row.NozzleSTID,
                        row.NozzleSTName,
                        row.PickupCount,
                        row.ErrorNozzle,
                        row.ErrorReject,
                        row.RejectNozzle,
                        row.DislodgeNozzle,
                        row.Rescancount,
                        row.NoPickup
                    };

                    // Each message takes its own DateTime.Now, so timestamps within one array can
                    // differ slightly.
                    msg = new CaoManagedProvMessage
                        (
                            (int)MessageNumber.NozzleUsage_Row,
                            data,
                            DateTime.Now,
                            VelvenorParser.GetVelvenorEventName(this.EventTypeEnum),
                            MachineName
                        );
                    lm.Add(msg);
                }
            }

            return lm.ToArray();
        }
    }
}
