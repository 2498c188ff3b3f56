/*
 * Holds the body bytes of a NozzleUsage message and parses them into typed rows. Each CR-separated
 * line is split on tabs and, when it has at least 13 fields, becomes a NozzleUsageInfoRow_Model
 * appended to NozzleUsageInfoRowModelList. The constructor only stores the bytes, and rows exist
 * only after AnalysisDataList runs. Each row can be flattened back into an object array for
 * provider variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// Nozzleusage解析情報プロパティクラス
    /// </summary>
    public class NozzleUsageInfo_Model
    {
        /// <summary>
        /// 変換対象のbyte型リスト
        /// </summary>
        private List<byte> TargetDataList;

        /// <summary>
        /// NozzleUseage解析データリスト
        /// </summary>
        public List<NozzleUsageInfoRow_Model> NozzleUsageInfoRowModelList { get; set; }

        /// <summary>
        /// NozzleUseageの情報リスト数
        /// </summary>
        public int NumList
        {
            get {
                // Reports 0 when the list has been set to null through the public setter.
                return (NozzleUsageInfoRowModelList != null) ? NozzleUsageInfoRowModelList.Count : 0;
            }
        }

        /// <summary>
        /// Nozzleusageの情報をList型に格納するプロパティクラスのコンストラクタ
        /// </summary>
        /// <param name="dataList"></param>
        public NozzleUsageInfo_Model(List<byte> dataList)
        {
            // The list reference is stored as given, not copied, so later changes by the caller
            // are seen by the next AnalysisDataList call.
            TargetDataList = dataList;

            NozzleUsageInfoRowModelList = new List<NozzleUsageInfoRow_Model>();
        }

        /// <summary>
        /// 文字列配列から数値に変換し、NozzleUsageInfoRowModelListに格納する処理メソッド
        /// </summary>
        public void AnalysisDataList()
        {
            //データリスト分の初期化
            if (NozzleUsageInfoRowModelList != null)
            {
                // Clearing first means repeated calls rebuild the rows instead of appending
                // duplicates.
                NozzleUsageInfoRowModelList.Clear();
            }


            //ByteリストからStringに変換する。
            string str = Encoding.ASCII.GetString(TargetDataList.ToArray());

            foreach (var dataRow in str.Split(VelvenorParser.CR_CHAR))
            {
                string[] spRow = dataRow.Split(VelvenorParser.TAB_CHAR);

                // Lines with fewer than 13 fields are skipped silently, such as the empty segment
                // after a trailing CR, and fields past index 12 are ignored.
                if (spRow.Length >= 13)
                {
                    // A non-numeric or out-of-range field throws from Convert and stops parsing,
                    // leaving the rows added before it in the list; NozzleNo and NozzlePitNo must
                    // fit 0 to 255.
                    NozzleUsageInfoRow_Model data = new NozzleUsageInfoRow_Model()
                    {
                        NozzleNo = Convert.ToByte(spRow[0]),
                        NozzlePitNo = Convert.ToByte(spRow[1]),
                        NozzleID = spRow[2],
                        NozzleName = spRow[3],
                        NozzleSTID = spRow[4],
                        NozzleSTName = spRow[5],
                        PickupCount = Convert.ToInt32(spRow[6]),
                        ErrorNozzle = Convert.ToInt32(spRow[7]),
                        ErrorReject = Convert.ToInt32(spRow[8]),
                        RejectNozzle = Convert.ToInt32(spRow[9]),
                        DislodgeNozzle = Convert.ToInt32(spRow[10]),
                        Rescancount = Convert.ToInt32(spRow[11]),
                        NoPickup = Convert.ToInt32(spRow[12])
                    };

                    //NozzleUsageInfoRowModelListにNozzleUsageInfoRow_Modelを格納する。
                    NozzleUsageInfoRowModelList.Add(data);
                }
            }
        }

        /// <summary>
        /// ▼CaoManagedProvMessage方式で送信するためのデータフォーマット
        /// </summary>
        public class NozzleUsageInfoRow_Model
        {
            public byte NozzleNo { get; set; }
            public byte NozzlePitNo { get; set; }
            public string NozzleID { get; set; }
            public string NozzleName { get; set; }
            public string NozzleSTID { get; set; }
            public string NozzleSTName { get; set; }
            public int PickupCount { get; set; }
            /// <summary>
            /// ErrorNozzle is a long but is parsed with Convert.ToInt32, so its values stay within
            /// the int range.
            /// </summary>
            public long ErrorNozzle { get; set; }
            public int ErrorReject { get; set; }
            public int RejectNozzle { get; set; }
            public int DislodgeNozzle { get; set; }
            public int Rescancount { get; set; }
            public int NoPickup { get; set; }


            /// <summary>
            /// Returns a new 13-element array in the same column order as the parsed line, with the
            /// numbers boxed as byte, int and long.
            /// </summary>
            public object[] GetPickupCountVariable()
            {
                var data = new object[]
                {
                    NozzleNo,
                    NozzlePitNo,
                    NozzleID,
                    NozzleName,
                    NozzleSTID,
                    NozzleSTName,
                    PickupCount,
                    ErrorNozzle,
                    ErrorReject,
                    RejectNozzle,
                    DislodgeNozzle,
                    Rescancount,
                    NoPickup
                };
                return data;
            }
        }
    }
}
