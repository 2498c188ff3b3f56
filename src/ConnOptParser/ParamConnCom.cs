/*
 * Holds serial-port connection settings and prints them as a colon-separated "Conn=" string. The
 * defaults are 9600 baud, odd parity, 8 data bits, one stop bit and no handshake.
 */
using System;

using System.IO.Ports;

namespace ConnOptParser
{
	/// <summary>
	/// comオプション パーサー
	/// </summary>
  public class ParamConnCom : ParamConn
  {
		#region コンストラクタ
		public ParamConnCom()
		{
			// The type is fixed to COM here and appears as the first item of the ToString output.
			this.Type = ConnType.COM;
			PortNo = 0;
			BaudRate = 9600;
			Parity = System.IO.Ports.Parity.Odd;
			DataBits = 8;
			StopBits = System.IO.Ports.StopBits.One;
			Flow = System.IO.Ports.Handshake.None;

		}
		#endregion

		#region プロパティ
		/// <summary>
		/// comポート番号のプロパティ
		/// </summary>
    public int PortNo { get; set; }
		/// <summary>
		/// ボーレートのプロパティ
		/// </summary>
    public int BaudRate { get; set; }
		/// <summary>
		/// パリティビットのプロパティ
		/// </summary>
    public System.IO.Ports.Parity Parity { get; set; }
		/// <summary>
		/// データビットのプロパティ
		/// </summary>
    public int DataBits { get; set; }
		/// <summary>
		/// ストップビットのプロパティ
		/// </summary>
    public System.IO.Ports.StopBits StopBits { get; set; }
		/// <summary>
		/// フローコントロールのプロパティ
		/// </summary>
    public System.IO.Ports.Handshake Flow { get; set; }
		#endregion

		/// <summary>
		/// オブジェクト文字列化。
		/// </summary>
		/// <returns>オブジェクト文字列化</returns>
		public override string ToString()
		{
			string parity;
			// Each parity value maps to a one-letter code. None and any value outside the named
			// cases both become "N".
			switch (Parity)
			{
				case System.IO.Ports.Parity.Odd:
					parity = "O";
					break;
				case System.IO.Ports.Parity.Even:
					parity = "E";
					break;
				case System.IO.Ports.Parity.Mark:
					parity = "M";
					break;
				case System.IO.Ports.Parity.Space:
					parity = "S";
					break;
				case System.IO.Ports.Parity.None:
				default:
					parity = "N";
					break;
			}

			string stopbits;
			// None and any value outside the named cases become "0".
			switch ( StopBits )
			{
				case System.IO.Ports.StopBits.One:
					stopbits = "1";
					break;
				case System.IO.Ports.StopBits.OnePointFive:
					stopbits = "1.5";
					break;
				case System.IO.Ports.StopBits.Two:
					stopbits = "2";
					break;
				case System.IO.Ports.StopBits.None:
				default:
					stopbits = "0";
					break;
			}
			// Flow is printed as its integer value. With the defaults and PortNo set to 3, the
			// result is "Conn=COM:3:9600:O:8:1:0".
			return String.Format("Conn={0}:{1}:{2}:{3}:{4}:{5}:{6}", this.Type.ToString(), this.PortNo, BaudRate, parity, DataBits, stopbits, (int)Flow );
		}
  }
}
