using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor.Model
{
	/// <summary>
	/// PROD_COMPLETED2イベントデータ保持クラス
	/// </summary>
	public class PRODCOMPLETED2_Model : BaseModel
	{
		//TAB文字列のパターン
		private static string tabPattern = "\\t";

		#region プロパティ

		#region Fujitax 正常データ取得時以下のプロパティを利用できる

		/// <summary>
		/// 取得時間のプロパティ
		/// </summary>
		public string Time { get; private set; }
		/// <summary>
		/// 生産ラインのプロパティ
		/// </summary>
		public string LineName { get; private set; }
		/// <summary>
		/// Module番号のプロパティ
		/// </summary>
		public Byte ModuleNo { get; private set; }
		/// <summary>
		/// レーン番号のプロパティ
		/// </summary>
		public Byte LaneNo { get; private set; }
		/// <summary>
		/// 製品モードのプロパティ
		/// </summary>
		public Byte ProductMode { get; private set; }
		/// <summary>
		/// プログラム名のプロパティ
		/// </summary>
		public string ProgramName { get; private set; }
		/// <summary>
		/// パネル通算数のプロパティ
		/// </summary>
		public Int32 PanelNo { get; private set; }
		/// <summary>
		/// ブロック数のプロパティ
		/// </summary>
		public UInt16 BlockCount { get; private set; }
		/// <summary>
		/// ブロックスキップ数のプロパティ
		/// </summary>
		public UInt16 BlockSkipCount { get; private set; }
		/// <summary>
		/// ブロック情報のプロパティ
		/// </summary>
		public Byte[] BSInfoBit { get; private set; }
		/// <summary>
		/// 生産サイクルタイムのプロパティ
		/// </summary>
		public UInt32 CycleTime { get; private set; }

		#endregion

		#region コンストラクタで初期化

		/// <summary>
		/// 求心イベントの種類
		/// </summary>
		protected override VelvenorEventType ModelType
		{
			get
			{
				return VelvenorEventType.ProdCompleted2;
			}
		}

		#endregion

		#endregion

		#region コンストラクタ

		/// <summary>
		/// パブリックコンストラクタ
		/// </summary>
		public PRODCOMPLETED2_Model()
		{

		}

		#endregion

		#region BaseModelオブジェクトメソッド

		/// <summary>
		/// バイト配列をデータとして解析する。
		/// </summary>
		/// <param name="data">イベントデータのバイト配列</param>
		protected override void AnalysisDataList(List<Byte> data)
		{
			// ひとまず文字列変換してみる。Latin-1 maps each byte to one character, so BSInfoBit bytes
			// above 127 survive the round trip.
			string tempString = Encoding.GetEncoding(28591).GetString(data.ToArray());

			// \tのパターンにマッチした箇所と文字数を取得
			MatchCollection tabMatches = Regex.Matches(tempString, tabPattern);

			// 文字列をTabで分割する
			string[] fields = tempString.Split(VelvenorParser.TAB_CHAR);

			// At least 13 tabs are required: BSInfoBit is found by the 12th tab's index, not by
			// Split, and CycleTime follows it.
			if (fields.Length < 14 || tabMatches.Count < 13)
			{
				// イベントデータの予期する項目数に足りない
				throw new System.FormatException();
			}

			//0はイベント名なのでスキップ

			//1
			this.SeqID = Convert.ToInt32(fields[1]);
			// 2
			this.Time = fields[2];
			// 3
			this.LineName = fields[3];
			// 4
			this.MachineName = fields[4];
			// 5
			this.ModuleNo = Convert.ToByte(fields[5]);
			// 6
			this.LaneNo = Convert.ToByte(fields[6]);
			// 7
			this.ProductMode = Convert.ToByte(fields[7]);
			// 8
			this.ProgramName = fields[8];
			// 9
			this.PanelNo = Convert.ToInt32(fields[9]);
			// 10
			this.BlockCount = Convert.ToUInt16(fields[10]);
			// 11
			this.BlockSkipCount = Convert.ToUInt16(fields[11]);

			// BSInfoBit長を計算（ブロック数＋ブロックスキップ数）÷8(切り上げ）
			int allBlockNum = BlockCount + BlockSkipCount;
			// There is one byte per 8 blocks, rounded up; for 10 blocks plus 3 skipped, this gives
			// ceil(13/8) = 2 bytes.
			int bsInfoBitLength = Convert.ToInt32(Math.Ceiling(allBlockNum / 8.0));

			// 12番目のタブ位置取得
			int blockOffset = tabMatches[11].Index;

			// タブ位置に1足すとBSInfoBitの先頭にアクセスできる
			string bsInfoBitContents = tempString.Substring(blockOffset + 1, bsInfoBitLength);
			// BSInfoBit is cut from the raw string by length rather than taken from fields[12],
			// because its bytes may themselves include tab characters.
			BSInfoBit = Encoding.GetEncoding(28591).GetBytes(bsInfoBitContents);

			// 最終項目
			this.CycleTime = Convert.ToUInt32(fields[fields.Length - 1]);
		}

		/// <summary>
		/// イベントのメッセージオブジェクトリストを生成する。
		/// </summary>
		/// <param name="rowDataCreateFlg">データ列を保持するプロパティ(Rowdata)を生成するかどうか</param>
		/// <returns></returns>
		internal override CaoManagedProvMessage[] CreateFireOnMessageObjArray(bool rowDataCreateFlg = false)
		{
			// Message中に取得時間、ライン名、モジュール番号、レーン番号、製品モード、プログラム名
			// 、パネル通算数、ブロック数、ブロックスキップ数、ブロック情報、生産サイクルタイム
			// の各プロパティを埋め込む。
			object[] messageArgs = new object[]
									{									
										this.SeqID ,
										this.Time ,
										this.LineName ,
										this.ModuleNo ,
										this.LaneNo ,
										this.ProductMode ,
										this.ProgramName ,
										this.PanelNo ,
										this.BlockCount ,
										this.BlockSkipCount ,
										this.BSInfoBit,
										this.CycleTime
									};
			// The 12 message arguments follow the order above, and BSInfoBit is passed as a byte
			// array.
			CaoManagedProvMessage message = new CaoManagedProvMessage(			(int)MessageNumber.ProdCompleted2,
														messageArgs,
														DateTime.Now,
														VelvenorParser.GetVelvenorEventName(this.EventTypeEnum),
														this.MachineName);

			// 送信用のMessageオブジェクト群
			return new CaoManagedProvMessage[] { message };
		}

		#endregion
	}
}
