/*
 * Turns one P_PCB_CHECK_OUT event payload into properties and a single outgoing message.
 * IsInvalidDataList rejects payloads without a CR. AnalysisDataList splits at the first CR. The
 * header part is tab-split into fixed-position fields. Each later CR-separated row goes, by its
 * tab-field count alone, to one of four row-collection models, which turn it into typed row
 * objects. CreateFireOnMessageObjArray packs a subset of the header fields into one message. The
 * row collections are created once in the constructor and are only appended to here, so each
 * AnalysisDataList call on the same instance adds to the rows already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>
	/// P_PCB_CHECK_OUTイベントデータ保持クラス
	/// </summary>
	public class PCBCHECKOUTP_Model : BaseModel
	{
		#region プロパティ

		#region Fujitax 正常データ取得時以下のプロパティを利用できる

		/// <summary>
		/// 取得時間のプロパティ
		/// </summary>
		public string Time { get; set; }
		/// <summary>
		/// 生産ラインのプロパティ
		/// </summary>
		public string LineName { get; set; }
		/// <summary>
		/// レーン番号のプロパティ
		/// </summary>
		public Byte LaneNo { get; set; }
		/// <summary>
		/// プログラム名のプロパティ
		/// </summary>
		public string ProgramName { get; set; }
		/// <summary>
		/// パネルIDのプロパティ
		/// </summary>
		public string PanelID { get; set; }
		/// <summary>
		/// はんだ名称のプロパティ
		/// </summary>
		public string SolderName { get; private set; }
		/// <summary>
		/// はんだIDのプロパティ
		/// </summary>
		public string SolderID { get; private set; }
		/// <summary>
		/// はんだベンダーのプロパティ
		/// </summary>
		public string SolderVender { get; private set; }
		/// <summary>
		/// はんだロット番号のプロパティ
		/// </summary>
		public string SolderLotNo { get; private set; }
		/// <summary>
		/// はんだ製造年月日のプロパティ
		/// </summary>
		public string SolderDateCode { get; private set; }
		/// <summary>
		/// はんだ巻数量のプロパティ
		/// </summary>
		public string SolderRollDiameter { get; private set; }
		/// <summary>
		/// スクリーン名称のプロパティ
		/// </summary>
		public string ScreenName { get; private set; }
		/// <summary>
		/// スクリーンIDのプロパティ
		/// </summary>
		public string ScreenID { get; private set; }
		/// <summary>
		/// スクリーンベンダーのプロパティ
		/// </summary>
		public string ScreenVender { get; private set; }
		/// <summary>
		/// スクリーンロット番号のプロパティ
		/// </summary>
		public string ScreenLotNo { get; private set; }
		/// <summary>
		/// スクリーン製造年月日のプロパティ
		/// </summary>
		public string ScreenDateCode { get; private set; }
		/// <summary>
		/// パネルオフセットX量のプロパティ
		/// </summary>
		public int PanelOffsetAmountX { get; private set; }
		/// <summary>
		/// パネルオフセットY量のプロパティ
		/// </summary>
		public int PanelOffsetAmountY { get; private set; }
		/// <summary>
		/// パネルオフセットQ量のプロパティ
		/// </summary>
		public int PanelOffsetAmountQ { get; private set; }
		/// <summary>
		/// スクリーンオフセット率のプロパティ
		/// </summary>
		public string ScreenOffsetAmountRate { get; private set; }
		/// <summary>
		/// バックアップブロック名称のプロパティ
		/// </summary>
		public string BackupBlockName { get; private set; }
		/// <summary>
		/// バックアップブロックIDのプロパティ
		/// </summary>
		public string BackupBlockID { get; private set; }
		/// <summary>
		/// バックアップブロックベンダーのプロパティ
		/// </summary>
		public string BackupBlockVender { get; private set; }
		/// <summary>
		/// バックアップブロックロット番号のプロパティ
		/// </summary>
		public string BackupBlockLotNo { get; private set; }
		/// <summary>
		/// バックアップブロック製造年月日のプロパティ
		/// </summary>
		public string BackupBlockDateCode { get; private set; }
		/// <summary>
		/// 測定時温度のプロパティ
		/// </summary>
		public Int16 Temperature { get; private set; }
		/// <summary>
		/// 測定時湿度のプロパティ
		/// </summary>
		public int Humidity { get; private set; }
		/// <summary>
		/// リカバリ印刷フラグのプロパティ
		/// </summary>
		public Byte RecoveryPrinting { get; private set; }
		/// <summary>
		/// パネルの印刷判定結果のプロパティ
		/// </summary>
		public Byte PanelStatus { get; private set; }
		/// <summary>
		/// 使用マーク補正量行データのプロパティ
		/// </summary>
		public UsedMarkGap_Model UsedMarkGapModel { get; private set; }
		/// <summary>
		/// プリント圧行データのプロパティ
		/// </summary>
		public UsedPrintPressure_Model UsedPrintPressureModel { get; private set; }
		/// <summary>
		/// スキージー情報行データのプロパティ
		/// </summary>
		public UsedSqueegee_PCBCHECKOUTP_Model UsedSqueegeeModel { get; private set; }
		/// <summary>
		/// 使用ボードIDのプロパティ
		/// </summary>
		public UsedBoardID_Model UsedBoardIDModel { get; private set; }

		#endregion

		#region コンストラクタで初期化

		/// <summary>
		/// 求心イベントの種類
		/// </summary>
		protected override VelvenorEventType ModelType
		{
			// Returns PcbCheckoutP whatever the parsed content is; it is fixed per class, not read
			// from the data.
			get
			{
				return VelvenorEventType.PcbCheckoutP;
			}
		}

		#endregion

		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PCBCHECKOUTP_Model()
		{
			// 初期化
			this.UsedMarkGapModel = new UsedMarkGap_Model();
			// All four row collections exist before any parsing, so AnalysisDataList can call
			// RowDataAdd without null checks. A payload with no trailing rows still leaves empty
			// lists rather than null ones.
			this.UsedPrintPressureModel = new UsedPrintPressure_Model();
			this.UsedSqueegeeModel = new UsedSqueegee_PCBCHECKOUTP_Model();
			this.UsedBoardIDModel = new UsedBoardID_Model();	
		}

		#endregion

		#region BaseModelオブジェクトメソッド

		/// <summary>
		/// データリストがイベントデータパース処理の受け取りとして正しいかを確認する。
		/// </summary>
		protected override bool IsInvalidDataList(List<Byte> data)
		{
			// The CR test is added on top of the base check because AnalysisDataList splits at the
			// first CR. Without a CR, FindIndex returns -1 and GetRange(0, -1) would throw
			// ArgumentOutOfRangeException.
			return (base.IsInvalidDataList(data)
				|| !data.Contains(VelvenorParser.CR)
			);
		}

		/// <summary>
		/// バイト配列をデータとして解析する。
		/// </summary>
		/// <param name="data">イベントデータのバイト配列</param>
		protected override void AnalysisDataList(List<Byte> data)
		{
			// 1行目前半データと2行目後半データとに分割する。
			int wCRIndex = data.FindIndex( item=> item == VelvenorParser.CR );
			// The header is every byte before the first CR, with the CR excluded. For a 10-byte
			// list with CR at index 6, firstRow holds bytes 0 to 5.
			List<Byte> firstRow = data.GetRange(0, wCRIndex);
			// Continuing that example, the count is 10 - 6 - 1 = 3, so bytes 7 to 9 are taken. If
			// the CR is the last byte, the count is 0, and the row loop then sees one empty string
			// that it skips.
			List<Byte> secondRow = data.GetRange(wCRIndex + 1, data.Count - wCRIndex - 1);// 2行目以降は{CR}文字の場合が有る為、切り離す。

			// 1行目の前半データのフィールドのレイアウトを設定する。
			string[] field = System.Text.Encoding.ASCII.GetString(firstRow.ToArray()).Split(VelvenorParser.TAB_CHAR);
			// Fields 0 to 31 are read by index, so fewer than 32 are rejected and any extra fields
			// are ignored. Fields 0 and 5 are not stored. Numeric fields go through Convert: an
			// empty or non-numeric value throws FormatException, and an out-of-range one, such as
			// 256 for a Byte field, throws OverflowException.
			if (field.Length < 32)
			{
				// イベントデータの予期する項目数を満たさない。
				throw new System.FormatException();
			}

			//0はイベント名なのでスキップ
			
			//1
			this.SeqID = Convert.ToInt32(field[1]);
			// 2
			this.Time = field[2];
			// 3
			this.LineName = field[3];
			// 4
			this.MachineName = field[4];
			// 5はスキップ
			// 6
			this.ProgramName = field[6];
			// 7
			this.PanelID = field[7];
			// 8
			this.SolderName = field[8];
			// 9
			this.SolderID = field[9];
			// 10
			this.SolderVender = field[10];
			// 11
			this.SolderLotNo = field[11];
			// 12
			this.SolderDateCode = field[12];
			// 13
			this.SolderRollDiameter = field[13];
			// 14
			this.ScreenName = field[14];
			// 15
			this.ScreenID = field[15];
			// 16
			this.ScreenVender = field[16];
			// 17
			this.ScreenLotNo = field[17];
			// 18
			this.ScreenDateCode = field[18];
			// 19
			this.PanelOffsetAmountX = Convert.ToInt32(field[19]);
			// 20
			this.PanelOffsetAmountY = Convert.ToInt32(field[20]);
			// 21
			this.PanelOffsetAmountQ = Convert.ToInt32(field[21]);
			// 22
			this.ScreenOffsetAmountRate = field[22];
			// 23
			this.BackupBlockName = field[23];
			// 24
			this.BackupBlockID = field[24];
			// 25
			this.BackupBlockVender = field[25];
			// 26
			this.BackupBlockLotNo = field[26];
			// 27
			this.BackupBlockDateCode = field[27];
			// 28
			this.Temperature = System.Convert.ToInt16(field[28]);
			// 29
			this.Humidity = System.Convert.ToInt32(field[29]);
			// 30
			this.RecoveryPrinting = System.Convert.ToByte(field[30]);
			// 31
			this.PanelStatus = System.Convert.ToByte(field[31]);

			// 2行目の行データのレイアウトを設定する
			string secondRowString = System.Text.Encoding.ASCII.GetString(secondRow.ToArray());

			// 行単位に分割する
			foreach (string tempRow in secondRowString.Split(VelvenorParser.CR_CHAR))
			{
				// タブ単位に分割する
				string[] tempTrs = tempRow.Split(VelvenorParser.TAB_CHAR);

				// Rows are told apart only by how many tab-separated fields they have, not by
				// their content. For example, "1\t-20\t35" has 3 fields and becomes a mark-gap
				// row. The text was decoded as ASCII, so any byte above 127 arrives as '?'.
				switch (tempTrs.Length)
				{
					// A one-field row is skipped, which covers the empty string produced by two
					// CRs in a row or by a trailing CR. Four-field rows are skipped too.
					case 1:
					case 4:
						// Nothing follows the switch inside the loop body, so continue here and
						// break in the other cases both just move on to the next row.
						continue;
					// Three fields: mark number plus X and Y gaps.
					case 3:
						// 使用マーク補正量行

						// リストにAdd
						this.UsedMarkGapModel.RowDataAdd(tempTrs);

						break;

					// Five fields: area, direction and three pressure values.
					case 5:
						// スキージプリント圧行

						// リストにAdd
						this.UsedPrintPressureModel.RowDataAdd(tempTrs);

						break;
					// Eleven fields: location plus blade and holder details.
					case 11:
						// 使用スキージ情報行

						// リストにAdd
						this.UsedSqueegeeModel.RowDataAdd(tempTrs);

						break;

					// Two fields: block number and board ID. RowDataAdd drops the row if the block
					// number is empty.
					case 2:
						// 使用ボードID行

						// リストにAdd
						this.UsedBoardIDModel.RowDataAdd(tempTrs);

						break;

					// Any other field count is ignored without error, so an unexpected row layout
					// never aborts the parse.
					default:
						continue;
				}
			}
		}

		/// <summary>
		/// イベントのメッセージオブジェクトリストを生成する。
		/// </summary>
		/// <param name="rowDataCreateFlg">データ列を保持するプロパティ(Rowdata)を生成するかどうか</param>
		/// <returns></returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// Message中に取得時間、温度、スクリーンID、パネルオフセットX、パネルオフセットY、パネルオフセットQ、はんだIDの各プロパティを埋め込む。
			object[] messageArgs = new object[]
									{
										this.SeqID ,
										this.Time ,
										this.Temperature ,
										this.ScreenID ,
										this.PanelOffsetAmountX ,
										this.PanelOffsetAmountY ,
										this.PanelOffsetAmountQ ,
										this.SolderID
									};
			// Receivers read the arguments by position. Index 0 is SeqID, then Time, Temperature,
			// ScreenID, the X, Y and Q offsets, and finally SolderID at index 7. The timestamp is
			// DateTime.Now at message creation, not the Time field parsed from the payload.
			CaoManagedProvMessage message = new CaoManagedProvMessage((int)MessageNumber.PcbCheckoutP,
														messageArgs,
														DateTime.Now,
														VelvenorParser.GetVelvenorEventName(this.EventTypeEnum),
														this.MachineName);

			// 送信用のMessageオブジェクト群
			return new CaoManagedProvMessage[] { message };
		}

		#endregion
	}

	#region イベントデータモデルで利用するローカルモデル

	/// <summary>
	/// PCBCHECKOUTP_Modelクラスで使用する使用マーク補正量行モデル
	/// </summary>
	public class UsedMarkGap_Model
	{
		#region プロパティ定義
		/// <summary>
		/// 使用マーク補正量行のプロパティ
		/// </summary>
		public List<UsedMarkGapRow_Model> UsedMarkGapRowList { get; private set; }
		#endregion

		#region コンストラクタ
		/// <summary>
		/// パブリックコンストラクタ
		/// </summary>
		public UsedMarkGap_Model()
		{
			// Rows are only ever added to this list. Their order follows the order of the rows in
			// the payload.
			this.UsedMarkGapRowList = new List<UsedMarkGapRow_Model>();
		}
		#endregion

		#region メソッド

		/// <summary>
		/// 使用マーク補正量行の行データをリストにAddする
		/// </summary>
		/// <param name="tempArray">行データを分割した文字列配列</param>
		public void RowDataAdd(string[] tempArray)
		{
			// Shorter arrays are dropped without error. From a longer array only the first three
			// entries are used. Both gaps go through ToInt64, so "-20" becomes -20, and a
			// non-numeric gap throws FormatException.
			if (tempArray.Length < 3)
			{
				return;
			}

			// リストにAdd
			UsedMarkGapRow_Model row = new UsedMarkGapRow_Model()
			{
				FMARKSEQNO = tempArray[0],
				MarkReadGapX = Convert.ToInt64(tempArray[1]),
				MarkReadGapY = Convert.ToInt64(tempArray[2])
			};

			// Each accepted row is appended as a new entry, even if an identical row was added
			// before.
			this.UsedMarkGapRowList.Add(row);
			return;
		}

		#endregion
	}

	/// <summary>
	/// 使用マーク補正量行の行データモデル。
	/// </summary>
	public class UsedMarkGapRow_Model
	{
		/// <summary>
		/// マークシリアルNO
		/// </summary>
		public string FMARKSEQNO { get; set; }
		/// <summary>
		/// マークPATN X位置補正量(μm単位）
		/// </summary>
		public long MarkReadGapX { get; set; }
		/// <summary>
		/// マークPATN Y位置補正量(μm単位）
		/// </summary>
		public long MarkReadGapY { get; set; }
	}

	/// <summary>
	/// PCBCHECKOUTP_Modelクラスで使用するスキージプリント圧行モデル
	/// </summary>
	public class UsedPrintPressure_Model
	{
		#region プロパティ定義

		/// <summary>
		/// スキージプリント圧行のプロパティ
		/// </summary>
		public List<UsedPrintPressureRow_Model> UsedPrintPressureRowList { get; private set; }

		#endregion

		#region コンストラクタ

		/// <summary>
		/// パブリックコンストラクタ
		/// </summary>
		public UsedPrintPressure_Model()
		{
			// Created empty here so that RowDataAdd can append straight away.
			this.UsedPrintPressureRowList = new List<UsedPrintPressureRow_Model>();
		}

		#endregion

		#region メソッド
		/// <summary>
		/// スキージプリント圧の行データをリストにAddする
		/// </summary>
		/// <param name="tempArray">行データを分割した文字列配列</param>
		public void RowDataAdd(string[] tempArray)
		{
			// Arrays shorter than 5 are dropped. AreaNo and PrintDirection go through ToByte, so
			// they must be 0 to 255. The three pressures go through ToUInt16, so they must be 0 to
			// 65535; a value such as "-1" throws OverflowException.
			if (tempArray.Length < 5)
			{
				return;
			}

			// リストにAdd
			UsedPrintPressureRow_Model row = new UsedPrintPressureRow_Model()
			{
				AreaNo = Convert.ToByte(tempArray[0]),
				PrintDirection = Convert.ToByte(tempArray[1]),
				PrintPressureMax = Convert.ToUInt16(tempArray[2]),
				PrintPressureMin = Convert.ToUInt16(tempArray[3]),
				PrintPressureAve = Convert.ToUInt16(tempArray[4])
			};

			this.UsedPrintPressureRowList.Add(row);
			return;
		}
		#endregion
	}

	/// <summary>
	/// スキージプリント圧行の行データモデル。
	/// </summary>
	public class UsedPrintPressureRow_Model
	{
		#region プロパティ
		/// <summary>
		/// エリア番号のプロパティ
		/// </summary>
		public Byte AreaNo { get; set; }
		/// <summary>
		/// 印刷方向のプロパティ
		/// </summary>
		public Byte PrintDirection { get; set; }
		/// <summary>
		/// プリント圧MAX値のプロパティ
		/// </summary>
		public UInt16 PrintPressureMax { get; set; }
		/// <summary>
		/// プリント圧MIN値のプロパティ
		/// </summary>
		public UInt16 PrintPressureMin { get; set; }
		/// <summary>
		/// プリント平均圧のプロパティ
		/// </summary>
		public UInt16 PrintPressureAve { get; set; }

		#endregion
	}

	/// <summary>
	/// PCBCHECKOUTP_Modelクラスで使用する使用スキージ情報行モデル
	/// </summary>
	public class UsedSqueegee_PCBCHECKOUTP_Model
	{
		#region プロパティ定義
		/// <summary>
		/// 使用スキージ行リストのプロパティ
		/// </summary>
		public List<UsedSqueegeeRow_PCBCHECKOUTP_Model> UsedSqueegeeRowList { get; set; }
		#endregion

		#region コンストラクタ

		/// <summary>
		/// パブリックコンストラクタ
		/// </summary>
		public UsedSqueegee_PCBCHECKOUTP_Model()
		{
			// Created empty here so that RowDataAdd can append straight away.
			UsedSqueegeeRowList = new List<UsedSqueegeeRow_PCBCHECKOUTP_Model>();
		}
		#endregion

		#region メソッド

		/// <summary>
		/// 使用スキージ情報の行データをリストにAddする
		/// </summary>
		/// <param name="tempArray">行データを分割した文字列配列</param>
		public void RowDataAdd(string[] tempArray)
		{
			// All eleven values are stored as raw strings with no conversion. An array of the
			// right length therefore can't fail on its content, and empty strings are kept as they
			// are.
			if (tempArray.Length < 11)
			{
				return;
			}

			// リストにAdd
			UsedSqueegeeRow_PCBCHECKOUTP_Model row = new UsedSqueegeeRow_PCBCHECKOUTP_Model()
			{
				Location = tempArray[0],
				SqueegeeBladeName = tempArray[1],
				SqueegeeBladeID = tempArray[2],
				SqueegeeBladeVender = tempArray[3],
				SqueegeeBladeLotNo = tempArray[4],
				SqueegeeBladeDateCode = tempArray[5],
				SqueegeeHolderName = tempArray[6],
				SqueegeeHolderID = tempArray[7],
				SqueegeeHolderVender = tempArray[8],
				SqueegeeHolderLotNo = tempArray[9],
				SqueegeeHolderDateCode = tempArray[10]
			};

			this.UsedSqueegeeRowList.Add(row);
			return;
		}
		#endregion
	}

	/// <summary>
	/// 使用スキージ行の行データモデル。
	/// </summary>
	public class UsedSqueegeeRow_PCBCHECKOUTP_Model
	{
		#region プロパティ定義

		/// <summary>
		/// 位置のプロパティ
		/// </summary>
		public string Location { get; set; }
		/// <summary>
		/// スキージ部品名称のプロパティ
		/// </summary>
		public string SqueegeeBladeName { get; set; }
		/// <summary>
		/// スキージ部品IDのプロパティ
		/// </summary>
		public string SqueegeeBladeID { get; set; }
		/// <summary>
		/// スキージ部品ベンダーのプロパティ
		/// </summary>
		public string SqueegeeBladeVender { get; set; }
		/// <summary>
		/// スキージ部品ロット番号のプロパティ
		/// </summary>
		public string SqueegeeBladeLotNo { get; set; }
		/// <summary>
		/// スキージ部品製造年月日のプロパティ
		/// </summary>
		public string SqueegeeBladeDateCode { get; set; }
		/// <summary>
		/// スキージホルダー名称のプロパティ
		/// </summary>
		public string SqueegeeHolderName { get; set; }
		/// <summary>
		/// スキージホルダーIDのプロパティ
		/// </summary>
		public string SqueegeeHolderID { get; set; }
		/// <summary>
		/// スキージホルダーベンダーのプロパティ
		/// </summary>
		public string SqueegeeHolderVender { get; set; }
		/// <summary>
		/// スキージホルダーロット番号のプロパティ
		/// </summary>
		public string SqueegeeHolderLotNo { get; set; }
		/// <summary>
		/// スキージホルダー製造年月日のプロパティ
		/// </summary>
		public string SqueegeeHolderDateCode { get; set; }

		#endregion
	}

	/// <summary>
	/// PCBCHECKOUTP_Modelクラスで使用する使用ボードID行モデル
	/// </summary>
	public class UsedBoardID_Model
	{
		#region プロパティ定義

		/// <summary>
		/// 使用ボードID行のプロパティ
		/// </summary>
		public List<UsedBoardIDRow_Model> UsedBoardIDRowList { get; set; }

		#endregion
		#region コンストラクタ
		/// <summary>
		/// パブリックコンストラクタ
		/// </summary>
		public UsedBoardID_Model()
		{
			// Created empty here so that RowDataAdd can append straight away.
			UsedBoardIDRowList = new List<UsedBoardIDRow_Model>();
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 使用ボードIDの行データをリストにAddする
		/// </summary>
		/// <param name="tempArray">行データを分割した文字列配列</param>
		public void RowDataAdd(string[] tempArray)
		{
			// A row whose block number is empty, such as "\tABC", is dropped instead of reaching
			// ToUInt16. A non-empty, non-numeric block number still throws FormatException. The
			// board ID is kept even if it is empty.
			if (tempArray.Length < 2 || String.IsNullOrEmpty(tempArray[0])) 
			{
				return;
			}

			// リストにAdd
			UsedBoardIDRow_Model row = new UsedBoardIDRow_Model()
			{
				BlockNo = Convert.ToUInt16(tempArray[0]),
				BoardID = tempArray[1]
			};

			this.UsedBoardIDRowList.Add(row);
			return;
		}

		#endregion
	}

	/// <summary>
	/// 使用ボードID行の行データモデル。
	/// </summary>
	public class UsedBoardIDRow_Model
	{
		#region プロパティ
		/// <summary>
		/// ブロック番号のプロパティ
		/// </summary>
		public UInt16 BlockNo { get; set; }
		/// <summary>
		/// BoardIDのプロパティ
		/// </summary>
		public string BoardID { get; set; }

		#endregion

	}
	#endregion
}
