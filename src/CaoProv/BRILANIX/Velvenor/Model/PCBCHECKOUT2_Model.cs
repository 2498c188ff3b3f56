/*
 * Parses a PCB checkout event into a ten-field header and a list of mounted-component rows.
 * AnalysisDataList splits the bytes at the first CR. The header fields are assigned on this model,
 * and the body is handed to UsedComponents2Model, which splits it into CR lines of at least ten
 * tab fields. CreateFireOnMessageObjArray returns null until that sub-model exists. After that it
 * yields one header message, plus one message per component row when rowDataCreateFlg is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>ＰＣＢ排出メッセージ モデルです</summary>
	public class PCBCHECKOUT2_Model : BaseModel
	{
		/// <summary>CRかどうか検索する際に使用する述語です</summary>
		private static Predicate<byte> IsCR = delegate(byte item) { return item == VelvenorParser.CR; };

		/// <summary>ＰＣＢ入出メッセージが発生した時刻</summary>
		public string Time { get; set; }
		/// <summary>ラインID</summary>
		public string LineName { get; set; }
		/// <summary>レーン番号</summary>
		public byte LaneNo { get; set; }
		/// <summary>生産プログラム名</summary>
		public string ProgramName { get; set; }
		/// <summary>ＰＣＢIＤ: 背面に刻印されているＰＣＢの刻印されているＩＤをＰＣＢ認識プログラムをとおして取得したもの。</summary>
		public string PanelID { get; set; }
		/// <summary>クリティカル警告状態残り時間: (単位:ms、-1 :残り時間なし、>0 :残り時間あり)</summary>
		public int CriticalMslRemainingTime { get; set; }
		/// <summary>ＰＣＢステータス 1:PCB良品または不良未検出 5:PCB不良判定または、３連接基板の２枚が検出された</summary>
		public byte PanelStatus { get; set; }
		/// <summary>実装コンポーネントの部品データ（実装部品情報）のモデルです</summary>
		public UsedComponents2Model UsedComponents2 { get; private set; }

		/// <summary>Velvenorヘッダータイプ取得</summary>
		protected override VelvenorEventType ModelType { get { return VelvenorEventType.PcbCheckout2; } }

		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public PCBCHECKOUT2_Model()
			: base()
		{ 
			
		}

		/// <summary>使用できる不正データであるかどうかを判定します</summary>
		/// <param name="data">不正データかどうか判定する対象のデータリスト</param>
		/// <returns>false: 使用できる不正データ、true: 使用できない不正データ</returns>
		protected override bool IsInvalidDataList(List<byte> data)
		{
			// A CR must exist, or FindIndex in AnalysisDataList returns -1 and GetRange throws.
			return base.IsInvalidDataList(data) || !data.Contains(VelvenorParser.CR);
		}

		/// <summary>データ群を分析します</summary>
		/// <param name="data">分析するデータ群</param>
		protected override void AnalysisDataList(List<byte> data)
		{
			// Example: 50 bytes with the first CR at index 30 gives a 30-byte header (0-29) and a
			// 50-30-1 = 19 byte body from index 31.
			int crCharIndex = data.FindIndex(IsCR);
			List<byte> headerData = data.GetRange(0, crCharIndex);
			List<byte> bodyData = data.GetRange(crCharIndex + 1, data.Count - crCharIndex - 1);

			string[] headerStrArray = System.Text.Encoding.ASCII.GetString(headerData.ToArray()).Split(VelvenorParser.TAB_CHAR);
			// Ten fields are needed because indexes 1-9 are read. Field 0 is skipped.
			if (headerStrArray.Length < 10) throw new FormatException();
			this.SeqID = Convert.ToInt32(headerStrArray[1]);
			this.Time = headerStrArray[2];
			this.LineName = headerStrArray[3];
			this.MachineName = headerStrArray[4];
			this.LaneNo = Convert.ToByte(headerStrArray[5]);
			this.ProgramName = headerStrArray[6];
			this.PanelID = headerStrArray[7];
			// The value is parsed as signed, so -1 (no remaining time) passes through unchanged.
			this.CriticalMslRemainingTime = Convert.ToInt32(headerStrArray[8]);
			// The status must fit a byte (0-255), or OverflowException is thrown.
			this.PanelStatus = Convert.ToByte(headerStrArray[9]);

			// The sub-model is built and analysed only after every header field has converted. A
			// header failure leaves UsedComponents2 at its previous value.
			UsedComponents2 = new UsedComponents2Model(bodyData);
			UsedComponents2.AnalysisDataList();
		}

		/// <summary>FireOnMessageイベント引数に指定するMessageObjectリストの初期生成を行います</summary>
		/// <param name="rowDataCreateFlg">明細情報の変数イベント生成フラグ</param>
		/// <returns>生成したMessageObjectリスト</returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// Returning null signals that AnalysisDataList has not completed.
			if (UsedComponents2 == null || UsedComponents2.UsedComponents2RowModelList == null) return null;

			List<CaoManagedProvMessage> retMessageList = new List<CaoManagedProvMessage>();

			// ヘッダー情報の変数イベント発生メッセージ生成
			object messageObj = new object[] { this.SeqID, this.Time };
			// The header message carries SeqID and Time, stamped with the current time rather than
			// the event time.
			CaoManagedProvMessage message = new CaoManagedProvMessage(
				(int)MessageNumber.PcbCheckout2, messageObj, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);
			retMessageList.Add(message);

			// 明細行の変数イベント発生メッセージ生成
			if (rowDataCreateFlg)
			{
				// One message per parsed row, in body order.
				foreach (var row in this.UsedComponents2.UsedComponents2RowModelList)
				{
                    // The payload is SeqID and Time, then the ten row fields in the order
                    // GetPickupStatusVariable uses.
                    object messageObj_Pickup = new object[] { this.SeqID, this.Time, row.SequenceNo, 
						row.ModuleNo, row.StageNo, row.SlotNo, row.PartNo, row.ReelID, row.FeederID, row.PickupStatus, row.BlockNo, row.Reference };
                    CaoManagedProvMessage message_Pickup = new CaoManagedProvMessage(
                        (int)MessageNumber.PcbCheckout2_Row, messageObj_Pickup, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);

					retMessageList.Add(message_Pickup);
				}
			}

			return retMessageList.ToArray();
		}
	}

    /// <summary>実装部品情報(データ群)のモデルです</summary>
    public class UsedComponents2Model
    {
        /// <summary>データ群</summary>
        private List<byte> TargetDataList;

        /// <summary>実装部品明細のリストです</summary>
        public List<UsedComponents2RowModel> UsedComponents2RowModelList { get; set; }

        /// <summary>実装部品明細数</summary>
        public int NumList { get { return UsedComponents2RowModelList != null ? UsedComponents2RowModelList.Count : 0; } }

        /// <summary>実装部品情報(データ群)のコンストラクタです</summary>
        public UsedComponents2Model(List<byte> dataList)
        {
            // The caller's list reference is stored, not a copy.
            TargetDataList = dataList;
            UsedComponents2RowModelList = new List<UsedComponents2RowModel>();
        }

        /// <summary>データ群を分析して、実装部品情報(データ群)に登録する</summary>
        public void AnalysisDataList()
        {
            // Clearing makes a repeat call rebuild the rows rather than duplicate them.
            if (UsedComponents2RowModelList != null) UsedComponents2RowModelList.Clear();
            //データ群を文字列に変換する
            string dataString = System.Text.Encoding.ASCII.GetString(this.TargetDataList.ToArray());
            //"CR"で分割する
            foreach (string dataSplits in dataString.Split(VelvenorParser.CR_CHAR))
            {
                //"TAB"で分割する
                string[] bodySplit = dataSplits.Split(VelvenorParser.TAB_CHAR);
                // Lines with fewer than ten fields, including the empty piece after a trailing CR,
                // are skipped. Fields beyond the tenth are ignored.
                if (bodySplit.Length >= 10)
                {
                    // Any failed conversion throws out of the loop and leaves the rows parsed so
                    // far in the list. BlockNo must fit 0-65535, and ModuleNo, StageNo and
                    // PickupStatus must each fit 0-255.
                    UsedComponents2RowModel usedComponents2RowDataModel = new UsedComponents2RowModel
                    {
                        SequenceNo = Convert.ToInt32(bodySplit[0]),
                        ModuleNo = Convert.ToByte(bodySplit[1]),
                        StageNo = Convert.ToByte(bodySplit[2]),
                        SlotNo = Convert.ToInt32(bodySplit[3]),
                        PartNo = bodySplit[4],
                        ReelID = bodySplit[5],
                        FeederID = bodySplit[6],
                        PickupStatus = Convert.ToByte(bodySplit[7]),
                        BlockNo = Convert.ToUInt16(bodySplit[8]),
                        Reference = bodySplit[9]
                    };

                    UsedComponents2RowModelList.Add(usedComponents2RowDataModel);
                }
            }
        }
    }

    /// <summary>実装部品明細のモデルです</summary>
    public class UsedComponents2RowModel
	{
		/// <summary>通し番号</summary>
		public int SequenceNo { get; set; }
		/// <summary>モジュール番号</summary>
		public byte ModuleNo { get; set; }
		/// <summary>マシン中の設置場所を示す番号</summary>
		public byte StageNo { get; set; }
		/// <summary>設置パレット上のトレイ番号</summary>
		public int SlotNo { get; set; }
		/// <summary>コンポーネントの型番</summary>
		public string PartNo { get; set; }
		/// <summary>マガジンのＩＤ</summary>
		public string ReelID { get; set; }
		/// <summary>フィーダのＩＤ</summary>
		public string FeederID { get; set; }
		/// <summary>ピックアップステータスが異常でない　0:Pickup OK、１以上:Pickup NG</summary>
		public byte PickupStatus { get; set; }
		/// <summary>ブロック番号・・・業務的には不要な列</summary>
		public ushort BlockNo { get; set; }
		/// <summary>・・・業務的には不要な列</summary>
		public string Reference { get; set; }

		/// <summary>
        /// ピックアップステータスが異常でない場合の変数を発行する際に使用するメソッドです
        /// 実際に変数を発行する場合はこのメソッドからオーバーライドしてください
        /// メソッド名は変えないこと
		/// </summary>
        /// <returns>配列値VELVENORヘッダー型プロパティ変数取得文字列配列</returns>
		internal object[] GetPickupStatusVariable()
		{
			// A new boxed array is built on each call, holding the same ten fields in declaration
			// order.
			object[] retStrArray = new object[] { SequenceNo, 
				ModuleNo, StageNo, SlotNo, PartNo, ReelID, FeederID, PickupStatus, BlockNo, Reference };

			return retStrArray;
		}
	}
}
