/*
 * Turns one feeder usage event from raw bytes into header fields and a list of per-feeder rows,
 * then into provider messages. IsInvalidDataList rejects data without a CR. AnalysisDataList
 * splits the bytes at the first CR. The part before the CR is a tab-separated header, and the part
 * after it goes to FeederUsageInfo_Model, which splits it into CR lines and tab fields.
 * CreateFireOnMessageObjArray returns null until AnalysisDataList has set FeederUsageInfoModel.
 * After that it yields one header message, plus one message per row when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>フィーダ使用VelvenorEventモデルです</summary>
	public class FEEDERUSAGE_Model : BaseModel
	{
		/// <summary>CRかどうか検索する際に使用する述語です</summary>
		private static Predicate<byte> IsCR = delegate(byte item) { return item == VelvenorParser.CR; };

		/// <summary>PCB投入時刻メッセージが発生した時刻</summary>
		public string Time { get; private set; }
		/// <summary>ラインID</summary>
		public string LineName { get; private set; }
		/// <summary>モジュール番号</summary>
		public byte ModuleNo { get; private set; }

		/// <summary>フィーダー使用モデル</summary>
		public FeederUsageInfo_Model FeederUsageInfoModel { get; private set; }

		/// <summary>Velvenorヘッダータイプ取得</summary>
		protected override VelvenorEventType ModelType { get { return VelvenorEventType.FeederUsage; } }

		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public FEEDERUSAGE_Model()
		{
		}

		/// <summary>使用できる不正データであるかどうかを判定します</summary>
		/// <param name="data">不正データかどうか判定する対象のデータリスト</param>
		/// <returns>false: 使用できる不正データ、true: 使用できない不正データ</returns>
		protected override bool IsInvalidDataList(List<byte> data)
		{
			// A CR must be present because AnalysisDataList uses the first CR as the header/body
			// boundary. Without one, FindIndex gives -1 and GetRange(0, -1) throws.
			return base.IsInvalidDataList(data) || !data.Contains(VelvenorParser.CR);
		}

		/// <summary>データ群を分析します</summary>
		/// <param name="data">分析するデータ群</param>
		protected override void AnalysisDataList(List<byte> data)
		{
			// Example: 20 bytes with the first CR at index 8 gives a header of bytes 0-7 and a
			// body of 20-8-1 = 11 bytes starting at index 9. The CR itself belongs to neither
			// part.
			int crCharIndex = data.FindIndex(IsCR);
			List<byte> headerData = data.GetRange(0, crCharIndex);
			List<byte> bodyData = data.GetRange(crCharIndex + 1, data.Count - crCharIndex - 1);

            string headerDataString = System.Text.Encoding.ASCII.GetString(headerData.ToArray());
            var headerStrArray = headerDataString.Split(VelvenorParser.TAB_CHAR);

			// Header field 0 is never read. Fields 1-5 hold the sequence ID, time, line, machine
			// and module number. Fewer than six fields throws FormatException, and non-numeric
			// text in fields 1 or 5 throws from Convert.
			if (headerStrArray.Length < 6) throw new FormatException();
			this.SeqID = System.Convert.ToInt32(headerStrArray[1]);
			this.Time = headerStrArray[2];
			this.LineName = headerStrArray[3];
			this.MachineName = headerStrArray[4];
			// Module numbers outside 0-255 throw OverflowException, which ends the analysis after
			// the earlier fields have already been assigned.
			this.ModuleNo = System.Convert.ToByte(headerStrArray[5]);
			
			// Row parsing is delegated. The body keeps any later CRs, and these become the row
			// separators.
			FeederUsageInfoModel = new FeederUsageInfo_Model(bodyData);
			FeederUsageInfoModel.AnalysisDataList();
		}

		/// <summary>FireOnMessageイベント引数に指定するMessageObjectリストの初期生成を行います</summary>
		/// <param name="rowDataCreateFlg">明細情報の変数イベント生成フラグ</param>
		/// <returns>生成したMessageObjectリスト</returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// A null result here means "nothing analysed yet", not an empty event.
			if (this.FeederUsageInfoModel == null || this.FeederUsageInfoModel.FeederUsageInfoRowModelList == null)
			{
				return null;
			}

			List<CaoManagedProvMessage> retMessageList = new List<CaoManagedProvMessage>();

			// ヘッダー情報の変数イベント発生メッセージ生成
			object messageObj = new object[] { this.SeqID, this.Time };
			// The header message carries only SeqID and Time. DateTime.Now records when the
			// message was built, not the event's own Time string.
			CaoManagedProvMessage message = new CaoManagedProvMessage(
				(int)MessageNumber.FeederUsage, messageObj, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);
			retMessageList.Add(message);

			// 明細行の変数イベント発生メッセージ生成
			if (rowDataCreateFlg)
			{
				// Messages follow the order of the rows in the body, one per parsed row. Skipped
				// lines produce none.
				foreach (var row in this.FeederUsageInfoModel.FeederUsageInfoRowModelList)
				{
					// The payload is SeqID and Time followed by the eleven row fields, in the same
					// order that GetPickupCountVariable returns them.
					object messageObj_Feeder = new object[] { this.SeqID, this.Time, 
						row.StageNo, row.SlotNo, row.FeederID, row.FeederName, row.PickupCount, row.ErrorFeeder, row.ErrorReject, row.RejectFeeder, row.DislodgeFeeder, row.Rescancount, row.NoPickup };
					CaoManagedProvMessage message_Feeder = new CaoManagedProvMessage(
						(int)MessageNumber.FeederUsage_Row, messageObj_Feeder, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);

					retMessageList.Add(message_Feeder);
				}
			}

			return retMessageList.ToArray();
		}
	}

	/// <summary>フィーダー使用情報　モデルです</summary>
	public class FeederUsageInfo_Model
	{
		/// <summary>データ群</summary>
		private List<byte> TargetDataList;

		/// <summary>フィーダー使用情報明細モデルリスト</summary>
		public List<FeederUsageInfoRow_Model> FeederUsageInfoRowModelList { get; set; }

		/// <summary>フィーダー使用明細</summary>
		public int NumList { get { return FeederUsageInfoRowModelList != null ? FeederUsageInfoRowModelList.Count : 0; } }

		/// <summary>フィーダー使用情報のモデルを初期化する</summary>
		public FeederUsageInfo_Model(List<byte> dataList)
		{
			// The caller's list reference is stored as is. Changes made to that list before
			// AnalysisDataList runs affect what gets parsed.
			TargetDataList = dataList;
			FeederUsageInfoRowModelList = new List<FeederUsageInfoRow_Model>();
		}

		/// <summary>データ群を分析して、フィーダー使用情報に登録する</summary>
		public void AnalysisDataList()
		{
			// Clearing first means a repeated call rebuilds the rows instead of appending
			// duplicates.
			if (FeederUsageInfoRowModelList != null) FeederUsageInfoRowModelList.Clear();
			//データ群を文字列に変換する
			string dataString = System.Text.Encoding.ASCII.GetString(this.TargetDataList.ToArray());
			//"CR"で分割する
			foreach (string dataSplit in dataString.Split(VelvenorParser.CR_CHAR))
			{
				//"TAB"で分割する
				string[] bodySplit = dataSplit.Split(VelvenorParser.TAB_CHAR);
				// Lines with fewer than 11 tab fields are skipped silently, including the empty
				// piece left by a trailing CR. Fields past the eleventh are ignored. For example,
				// "1\t3\tF01\tN\t10\t0\t0\t0\t0\t0\t0" has exactly 11 fields and becomes one row.
				if (bodySplit.Length >= 11)
				{
					FeederUsageInfoRow_Model feederUsageInfoRowDataModel = new FeederUsageInfoRow_Model();
					// Any conversion failure in a row throws out of the whole analysis. Rows
					// already added stay in the list.
					feederUsageInfoRowDataModel.StageNo = Convert.ToByte(bodySplit[0]);
					feederUsageInfoRowDataModel.SlotNo = Convert.ToInt32(bodySplit[1]);
					feederUsageInfoRowDataModel.FeederID = bodySplit[2];
					feederUsageInfoRowDataModel.FeederName = bodySplit[3];
					feederUsageInfoRowDataModel.PickupCount = Convert.ToInt32(bodySplit[4]);
					// ErrorFeeder is parsed as 64-bit, while the other counts are 32-bit and
					// overflow beyond int range.
					feederUsageInfoRowDataModel.ErrorFeeder = Convert.ToInt64(bodySplit[5]);
					feederUsageInfoRowDataModel.ErrorReject = Convert.ToInt32(bodySplit[6]);
					feederUsageInfoRowDataModel.RejectFeeder = Convert.ToInt32(bodySplit[7]);
					feederUsageInfoRowDataModel.DislodgeFeeder = Convert.ToInt32(bodySplit[8]);
					feederUsageInfoRowDataModel.Rescancount = Convert.ToInt32(bodySplit[9]);
					feederUsageInfoRowDataModel.NoPickup = Convert.ToInt32(bodySplit[10]);
					FeederUsageInfoRowModelList.Add(feederUsageInfoRowDataModel);
				}
			}
		}

		/// <summary>フィーダー使用情報　明細モデルです</summary>
		public class FeederUsageInfoRow_Model
		{
			/// <summary>設置場所</summary>
			public byte StageNo { get; set; }
			/// <summary>設置パレット上のトレイ番号</summary>
			public int SlotNo { get; set; }
			/// <summary>フィーダーのＩＤ</summary>
			public string FeederID { get; set; }
			/// <summary>フィーダー名</summary>
			public string FeederName { get; set; }
			/// <summary>ピックアップ回数</summary>
			public int PickupCount { get; set; }
			/// <summary>エラー部品を吸着したフィーダー消費回数</summary>
			public long ErrorFeeder { get; set; }
			/// <summary>エラー部品を捨てた回数</summary>
			public int ErrorReject { get; set; }
			/// <summary>リジェクトトレイへ吸着した件数</summary>
			public int RejectFeeder { get; set; }
			/// <summary>脱着ロボットが「脱着」した件数</summary>
			public int DislodgeFeeder { get; set; }
			/// <summary>再検査成功件数</summary>
			public int Rescancount { get; set; }
			/// <summary>吸着異常件数</summary>
			public int NoPickup { get; set; }

            /// <summary>
            /// フィーダスロットごとに発生する条項目を変数として持つ際に使用するメソッドです
            /// 実際に変数を発行する場合はこのメソッドからオーバーライドしてください
            /// メソッド名は変えないこと
            /// </summary>
			internal object[] GetPickupCountVariable()
			{
				// The values are boxed into a new array on each call, in the same order as the row
				// part of the row message payload.
				object[] retStrArray = new object[] { StageNo, SlotNo, FeederID, FeederName, 
					PickupCount, ErrorFeeder, ErrorReject, RejectFeeder, DislodgeFeeder, Rescancount, NoPickup };

				return retStrArray;
			}
		}
	}
}
