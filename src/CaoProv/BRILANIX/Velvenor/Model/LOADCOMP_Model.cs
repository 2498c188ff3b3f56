/*
 * Parses a load component event into header fields and a list of six-field component rows. The
 * whole byte list is decoded to an ASCII string once. The header is the text before the first CR,
 * and the rows are the CR-separated text after it. CreateFireOnMessageObjArray always returns
 * exactly one header message. The parsed rows stay on the model and are not emitted as messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>供給部品情報VelvenorEventモデルです</summary>
	public class LOADCOMP_Model : BaseModel
	{
		/// <summary>PCB投入時刻メッセージが発生した時刻</summary>
		public string Time { get; set; }
		/// <summary>ラインID</summary>
		public string LineName { get; set; }
		/// <summary>モジュール番号</summary>
		public byte ModuleNo { get; set; }
		/// <summary>供給部品情報リスト数</summary>
		public int NumList { get { return LoadComponentList != null ? LoadComponentList.Count : 0; } }
		/// <summary>供給部品情報リスト</summary>
		public List<LOADCOMPRow_Model> LoadComponentList { get; set; }

		/// <summary>Velvenorヘッダータイプ</summary>
		protected override VelvenorEventType ModelType { get { return VelvenorEventType.LoadComp; } }

		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public LOADCOMP_Model()
		{
		}

		/// <summary>使用できる不正データであるかどうかを判定します</summary>
		/// <param name="data">不正データかどうか判定する対象のデータリスト</param>
		/// <returns>false: 使用できる不正データ、true: 使用できない不正データ</returns>
		protected override bool IsInvalidDataList(List<byte> data)
		{
			// A CR is required because AnalysisDataList cuts the header at the first CR. Without
			// one, IndexOf returns -1 and Substring throws.
			return base.IsInvalidDataList(data) || !data.Contains(VelvenorParser.CR);
		}

		/// <summary>データ群を分析します</summary>
		/// <param name="data">分析するデータ群</param>
		protected override void AnalysisDataList(List<byte> data)
		{
			// ASCII decoding turns each byte into one char, so string positions match byte
			// positions.
			string dataString = System.Text.Encoding.ASCII.GetString(data.ToArray());

			// The header is the part before the first CR, as in the other models.
			var headerStrArray = dataString.Substring(0, dataString.IndexOf(VelvenorParser.CR_CHAR)).Split(VelvenorParser.TAB_CHAR);

			// Only fields 1-5 are read, so six fields are the minimum. Field 0 is not read.
			if (headerStrArray.Length < 6)
			{
				throw new FormatException();
			}

			this.SeqID = System.Convert.ToInt32(headerStrArray[1]);
			this.Time = headerStrArray[2];
			this.LineName = headerStrArray[3];
			this.MachineName = headerStrArray[4];
			// Values outside 0-255 throw OverflowException.
			this.ModuleNo = System.Convert.ToByte(headerStrArray[5]);


			char crChar = VelvenorParser.CR_CHAR;
			int crCharIndex = dataString.IndexOf(crChar);
			// Example: a 30-char string with the first CR at index 10 leaves 30-10-1 = 19 chars of
			// body starting at index 11.
			var mBodys = dataString.Substring(crCharIndex + 1, dataString.Length - crCharIndex - 1);

			// A new list on each call replaces earlier rows instead of appending to them.
			this.LoadComponentList = new List<LOADCOMPRow_Model>();

			foreach (var mBody in mBodys.Split(crChar))
			{
				var body = mBody.Split(VelvenorParser.TAB_CHAR);

				// Only lines with exactly six fields become rows. Empty pieces and lines with
				// extra or missing fields are dropped without error.
				if (body.Length == 6)
				{
					LOADCOMPRow_Model model = new LOADCOMPRow_Model();
					model.StageNo = System.Convert.ToByte(body[0]);
					model.SlotNo = System.Convert.ToInt32(body[1]);
					model.PartNo = body[2];
					model.FeederID = body[3];
					model.ReelID = body[4];
					// A non-numeric quantity throws and stops the loop. Rows added before it
					// remain in the new list.
					model.Quantity = System.Convert.ToInt32(body[5]);
					this.LoadComponentList.Add(model);
				}
			}

		}

		/// <summary>FireOnMessageイベント引数に指定するMessageObjectリストの初期生成を行います</summary>
		/// <param name="rowDataCreateFlg">明細情報の変数イベント生成フラグ</param>
		/// <returns>生成したMessageObjectリスト</returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// ヘッダー情報の変数イベント発生メッセージ生成
			object messageObj = new object[] { this.SeqID, this.Time };
			// rowDataCreateFlg is ignored, and the message carries only SeqID and Time, stamped
			// with the current time.
			CaoManagedProvMessage message = new CaoManagedProvMessage(
				(int)MessageNumber.LoadComp, messageObj, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);

			return new CaoManagedProvMessage[] { message };
		}
	}

	/// <summary>供給部品情報リストモデルです</summary>
	public class LOADCOMPRow_Model
	{
		/// <summary>設置場所</summary>
		public byte StageNo { get; set; }
		/// <summary>設置パレット上のトレイ番号</summary>
		public int SlotNo { get; set; }
		/// <summary>コンポーネントの型番</summary>
		public string PartNo { get; set; }
		/// <summary>フィーダーのＩＤ</summary>
		public string FeederID { get; set; }
		/// <summary>マガジンＩＤ</summary>
		public string ReelID { get; set; }
		/// <summary>数量</summary>
		public int Quantity { get; set; }
	}
}
