/*
 * Parses a print condition event: a 19-field header of offsets, contact loads, solder values and
 * stencil offsets, followed by body lines. Each body line is sorted into snap-off, print or
 * squeegee rows purely by its number of tab fields. The three sub-models are created in the
 * constructor. AnalysisDataList only appends to them and never clears them, so analysing twice on
 * one instance accumulates rows. CreateFireOnMessageObjArray emits a header message and, on
 * request, snap-off and print row messages. Squeegee rows are kept but never emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>印刷条件VelvenorEventモデルです</summary>
	public class PRINTCONDITION_Model : BaseModel
	{
		/// <summary>CRかどうか検索する際に使用する述語です</summary>
		private static Predicate<byte> IsCR = delegate(byte item) { return item == VelvenorParser.CR; };

		/// <summary>PCB投入時刻メッセージが発生した時刻</summary>
		public string Time { get; set; }
		/// <summary>ラインID</summary>
		public string LineName { get; set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷開始X方向オフセット量</summary>
		public long FrontOffSetX { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷開始Y方向オフセット量</summary>
		public long FrontOffSetY { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷開始Θ方向オフセット量</summary>
		public long FrontOffSetQ { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷終了X方向オフセット量</summary>
		public long RearOffSetX { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷終了Y方向オフセット量</summary>
		public long RearOffSetY { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージにおける印刷終了Θ方向オフセット量</summary>
		public long RearOffSetQ { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージと基板と接触する際の荷重値、前枠</summary>
		public int FrontOffContact { get; private set; }
		/// <summary>メタルスキージ、ゴムスキージと基板と接触する際の荷重値、後枠</summary>
		public int RearOffContact { get; private set; }
		/// <summary>スキージング時の半田排出面積</summary>
		public long SolderDispenseRate { get; private set; }
		/// <summary>半田の使用範囲: sR40(標準使用条件),23.0 :23℃/+/-5℃, 50.0 :50℃/+/-10℃</summary>
		public long StanderdTemperature { get; private set; }
		/// <summary>半田の使用範囲: sR40(標準使用条件) :40% 55% (温度ダノシジが＋５℃で３１℃まで使用可能)、80 :80% 55% (温度ダンシが＋10℃で34℃まで使用可能)、NoMatch :温度テ゛ンシかん50%以上のしよう、半田ヲ゛、テンヲセツチスルコトカノウ</summary>
		public int StanderdHumidity { get; private set; }
		/// <summary>ステンシルX方向オフセット量</summary>
		public long ScreenOffsetX { get; private set; }
		/// <summary>ステンシルY方向オフセット量</summary>
		public long ScreenOffsetY { get; private set; }
		/// <summary>ステンシルΘ方向オフセット量</summary>
		public long ScreenOffsetQ { get; private set; }
		/// <summary>印刷条件のスナップオフデータコントロールモデル</summary>
		public UsedSnapOff_Model UsedSnapOffModel { get; private set; }
		/// <summary>印刷条件の印刷データコントロールモデル</summary>
		public UsedPrint_Model UsedPrintModel { get; private set; }
		/// <summary>印刷条件のスキージデータモデル</summary>
		public UsedSqueegee_Model UsedSqueegeeModel { get; private set; }

		/// <summary>Velvenorヘッダータイプ取得</summary>
		protected override VelvenorEventType ModelType { get { return VelvenorEventType.PrintCondition; } }

		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public PRINTCONDITION_Model()
		{
			// Creating the sub-models here means their lists are never null. This is what lets
			// CreateFireOnMessageObjArray iterate them without checks, even before any analysis.
			UsedSnapOffModel = new UsedSnapOff_Model();
			UsedPrintModel = new UsedPrint_Model();
			UsedSqueegeeModel = new UsedSqueegee_Model();
		}

		/// <summary>使用できる不正データであるかどうかを判定します</summary>
		/// <param name="data">不正データかどうか判定する対象のデータリスト</param>
		/// <returns>false: 使用できる不正データ、true: 使用できない不正データ</returns>
		protected override bool IsInvalidDataList(List<byte> data)
		{
			// A CR is required so the first-CR split in AnalysisDataList has a boundary. Without
			// it, FindIndex returns -1 and GetRange throws.
			return base.IsInvalidDataList(data) || !data.Contains(VelvenorParser.CR);
		}

		/// <summary>データ群を分析します</summary>
		/// <param name="data">分析するデータ群</param>
		protected override void AnalysisDataList(List<byte> data)
		{
			// Example: 100 bytes with the first CR at index 60 gives header bytes 0-59 and
			// 100-60-1 = 39 body bytes from index 61.
			int crCharIndex = data.FindIndex(IsCR);
			List<byte> headerData = data.GetRange(0, crCharIndex);
			List<byte> bodyData = data.GetRange(crCharIndex + 1, data.Count - crCharIndex - 1);

			string[] headerStrArray = System.Text.Encoding.ASCII.GetString(headerData.ToArray()).Split(VelvenorParser.TAB_CHAR);
			// Indexes 1-18 are read, so at least 19 fields are needed. Field 0 is skipped.
			if (headerStrArray.Length < 19) throw new FormatException();
			this.SeqID = Convert.ToInt32(headerStrArray[1]);
			this.Time = headerStrArray[2];
			this.LineName = headerStrArray[3];
			this.MachineName = headerStrArray[4];
			this.FrontOffSetX = Convert.ToInt64(headerStrArray[5]);
			this.FrontOffSetY = Convert.ToInt64(headerStrArray[6]);
			this.FrontOffSetQ = Convert.ToInt64(headerStrArray[7]);
			this.RearOffSetX = Convert.ToInt64(headerStrArray[8]);
			this.RearOffSetY = Convert.ToInt64(headerStrArray[9]);
			this.RearOffSetQ = Convert.ToInt64(headerStrArray[10]);
			// The contact loads and humidity are 32-bit. Every other numeric header field is
			// 64-bit.
			this.FrontOffContact = Convert.ToInt32(headerStrArray[11]);
			this.RearOffContact = Convert.ToInt32(headerStrArray[12]);
			this.SolderDispenseRate = Convert.ToInt64(headerStrArray[13]);
			this.StanderdTemperature = Convert.ToInt64(headerStrArray[14]);
			this.StanderdHumidity = Convert.ToInt32(headerStrArray[15]);
			this.ScreenOffsetX = Convert.ToInt64(headerStrArray[16]);
			this.ScreenOffsetY = Convert.ToInt64(headerStrArray[17]);
			this.ScreenOffsetQ = Convert.ToInt64(headerStrArray[18]);

			// The body is split on the CR_TAB_STR separator first, and each piece is then split
			// again on CR_CHAR. Every line therefore reaches the classifier regardless of which
			// separator ended it.
			string[] bodyStrArray = System.Text.Encoding.ASCII.GetString(bodyData.ToArray()).Split(VelvenorParser.CR_TAB_STR, StringSplitOptions.None);
			foreach (string baseDataArrayRow in bodyStrArray)
			{
				string[] fixDataArray = baseDataArrayRow.Split(VelvenorParser.CR_CHAR);

				foreach (string fixDataArrayRow in fixDataArray)
				{
					string[] tempList = fixDataArrayRow.Split(VelvenorParser.TAB_CHAR);

					// The field count alone picks the target: 3 means snap-off, 5 means print, 2
					// means squeegee. One field (a blank or single token) is skipped, and any
					// other count is ignored. For example, "1\t200\t15" has three fields and
					// becomes a snap-off row with AreaNo 1, position 200 and speed 15.
					switch (tempList.Length)
					{
						case 1:
							// Inside the foreach, continue moves on to the next line, which here
							// has the same effect as break.
							continue;
						case 3:
							this.UsedSnapOffModel.RowDataAdd(tempList);
							break;
						case 5:
							this.UsedPrintModel.RowDataAdd(tempList);
							break;
						case 2:
							this.UsedSqueegeeModel.RowDataAdd(tempList);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>FireOnMessageイベント引数に指定するMessageObjectリストの初期生成を行います</summary>
		/// <param name="rowDataCreateFlg">明細情報の変数イベント生成フラグ</param>
		/// <returns>生成したMessageObjectリスト</returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// No null check is needed because the constructor always creates the sub-models.
			List<CaoManagedProvMessage> retMessageList = new List<CaoManagedProvMessage>();

			// ヘッダー情報の変数イベント発生メッセージ生成
			object messageObj = new object[] { this.SeqID, this.Time };
			CaoManagedProvMessage message = new CaoManagedProvMessage(
				(int)MessageNumber.PrintCondition, messageObj, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);
			retMessageList.Add(message);

			// 明細行の変数イベント発生メッセージ生成
			if (rowDataCreateFlg)
			{
                //明細行: 使用したスナップオフ
                foreach (var row in this.UsedSnapOffModel.UsedSnapOffRowList)
                {
                    // Snap-off messages carry only AreaNo and SnapOffSpeed. SnapOffSpeedChgPos is
                    // parsed but not sent.
                    object messageObj_SnapOffPos = new object[] { this.SeqID, this.Time, row.AreaNo, row.SnapOffSpeed };
                    CaoManagedProvMessage message_SnapOffPos = new CaoManagedProvMessage((int)MessageNumber.PrintCondition_SnapOffSpeed, messageObj_SnapOffPos, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);
                    retMessageList.Add(message_SnapOffPos);
                }

                //明細行: 使用した印刷
                foreach (var row in this.UsedPrintModel.UsedPrintRowList)
                {
                    // Print messages carry AreaNo, PrintSpeed and PrintPressure. PrintDirection
                    // and PrintSpeedChgPos are parsed but not sent.
                    object messageObj_Print = new object[] { this.SeqID, this.Time, row.AreaNo, row.PrintSpeed, row.PrintPressure };
                    CaoManagedProvMessage message_Print = new CaoManagedProvMessage((int)MessageNumber.PrintCondition_PrintSpeed, messageObj_Print, DateTime.Now, VelvenorParser.GetVelvenorEventName(EventTypeEnum), MachineName);
                    retMessageList.Add(message_Print);
                }
			}

			return retMessageList.ToArray();
		}
	}

	/// <summary>スナップオフコントロールデータクラス</summary>
	public class UsedSnapOff_Model
	{
		/// <summary>使用したスナップオフ数</summary>
		public int NumList { get { return UsedSnapOffRowList != null ? UsedSnapOffRowList.Count : 0; } }
		/// <summary>使用したスナップオフ明細</summary>
		public List<UsedSnapOffRow_Model> UsedSnapOffRowList { get; set; }
		
		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public UsedSnapOff_Model()
		{
			// The list starts empty and is only ever appended to by RowDataAdd.
			UsedSnapOffRowList = new List<UsedSnapOffRow_Model>();
		}

		//データからモデルを生成
		internal void RowDataAdd(string[] tempList)
		{
			// Arrays shorter than three fields add nothing. Fields after the third are ignored.
			if (tempList.Length < 3)
			{
				return;
			}

			// SnapOffSpeed must fit 0-65535, so a negative value throws OverflowException. The
			// exception ends the whole print condition analysis.
			UsedSnapOffRow_Model row = new UsedSnapOffRow_Model
			{
				AreaNo = Convert.ToByte(tempList[0]),
				SnapOffSpeedChgPos = Convert.ToInt64(tempList[1]),
				SnapOffSpeed = Convert.ToUInt16(tempList[2])
			};
			this.UsedSnapOffRowList.Add(row);
		}
	}

	/// <summary>使用したスナップオフ明細クラス</summary>
	public class UsedSnapOffRow_Model
	{
		/// <summary>エリア番号</summary>
		public byte AreaNo { get; set; }
		/// <summary>スナップオフ変更位置</summary>
		public long SnapOffSpeedChgPos { get; set; }
		/// <summary>出力値215</summary>
		public ushort SnapOffSpeed { get; set; }

		/// <summary>プロパティ変数取得親項目が繰り返し発生する子項目を変数として持つ際に使用するメソッドです 実際に変数を発行する場合はこのメソッドからオーバーライドしてください メソッド名は変えないこと</summary>
		/// <returns>プロパティ変数取得配列</returns>
		public object[] GetPropertyVariables()
		{
			// The array order matches the field order in the source line.
			object[] retStrArray = new object[] { AreaNo, SnapOffSpeedChgPos, SnapOffSpeed };
			return retStrArray;
		}
	}
	
	/// <summary>印刷コントロールデータクラス</summary>
	public class UsedPrint_Model
	{
		/// <summary>使用した印刷数</summary>
		public int NumList2 { get { return UsedPrintRowList != null ? UsedPrintRowList.Count : 0; } }

		/// <summary>使用した印刷明細</summary>
		public List<UsedPrintRow_Model> UsedPrintRowList { get; private set; }
		
		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public UsedPrint_Model()
		{
			// The setter is private, so the list instance is fixed for this object's lifetime.
			UsedPrintRowList = new List<UsedPrintRow_Model>();
		}

		/// <summary>データからモデルを生成</summary>
		/// <param name="tempArray"></param>
		public void RowDataAdd(string[] tempArray)
		{
			// Arrays shorter than five fields add nothing. Extra fields are ignored.
			if (tempArray.Length < 5)
			{
				return;
			}
			// The speed change position is parsed as 32-bit here, unlike the 64-bit snap-off
			// position. PrintSpeed and PrintPressure must each fit 0-65535.
			UsedPrintRow_Model row = new UsedPrintRow_Model
			{
				AreaNo = Convert.ToByte(tempArray[0]),
				PrintDirection = Convert.ToByte(tempArray[1]),
				PrintSpeedChgPos = Convert.ToInt32(tempArray[2]),
				PrintSpeed = Convert.ToUInt16(tempArray[3]),
				PrintPressure = Convert.ToUInt16(tempArray[4])
			};

			this.UsedPrintRowList.Add(row);
		}
	}

	/// <summary>使用した印刷明細クラス</summary>
	public class UsedPrintRow_Model
	{
		/// <summary>エリア番号</summary>
		public byte AreaNo { get; set; }
		/// <summary>印刷方向</summary>
		public byte PrintDirection { get; set; }
		/// <summary>印刷変更位置</summary>
		public int PrintSpeedChgPos { get; set; }
		/// <summary>出力値215</summary>
		public ushort PrintSpeed { get; set; }
		/// <summary>出力値216</summary>
		public ushort PrintPressure { get; set; }

		/// <summary>プロパティ変数取得親項目が繰り返し発生する子項目を変数として持つ際に使用するメソッドです 実際に変数を発行する場合はこのメソッドからオーバーライドしてください メソッド名は変えないこと</summary>
		/// <returns>プロパティ変数取得配列</returns>
		public object[] GetPropertyVariables()
		{
			// The fields are returned in source-line order.
			object[] retStrArray = new object[] {AreaNo, PrintDirection, PrintSpeedChgPos, PrintSpeed, PrintPressure};
			return retStrArray;
		}
	}
		
	/// <summary>スキージデータクラス</summary>
	public class UsedSqueegee_Model
	{
		/// <summary>使用したスキージ数</summary>
		public int NumList2 { get { return UsedSqueegeeRowList != null ? UsedSqueegeeRowList.Count : 0; } }

		/// <summary>使用したスキージ明細</summary>
		public List<UsedSqueegeeRow_Model> UsedSqueegeeRowList { get; private set; }

		/// <summary>モデルを生成できるデフォルトコンストラクタです</summary>
		public UsedSqueegee_Model()
		{
			// The list starts empty and the setter is private, so rows enter only through
			// RowDataAdd.
			UsedSqueegeeRowList = new List<UsedSqueegeeRow_Model>();
		}

		//リストモデルの生成
		public void RowDataAdd(string[] tempArray)
		{
			// A line whose first field is empty, such as "\t5", is skipped here instead of letting
			// Convert.ToByte("") throw FormatException.
			if (tempArray.Length < 2 || string.IsNullOrEmpty(tempArray[0]))
			{
				return;
			}
			// The location must fit 0-255, and the angle is parsed as 64-bit.
			UsedSqueegeeRow_Model row = new UsedSqueegeeRow_Model
			{
				Location = Convert.ToByte(tempArray[0]),
				SqueegeePrintingAngle = Convert.ToInt64(tempArray[1])
			};

			this.UsedSqueegeeRowList.Add(row);
		}
	}
	
	/// <summary>使用したスキージ明細クラス</summary>
	public class UsedSqueegeeRow_Model
	{
		/// <summary>使用ロケーション</summary>
		public byte Location { get; set; }
		/// <summary>スキージ角度</summary>
		public long SqueegeePrintingAngle { get; set; }
	}	
}
