/*
 * Turns a provider option string into connection parameters, either Ethernet (ParamConnEth) or
 * serial (ParamConnCom). GetConnectOption reads the keys Conn, Server, COM and Port, rewrites each
 * as an eth: or com: string and hands it to ParseConnOption. That method matches one of two
 * regular expressions, fills a parameter object and reports through bit flags which settings it
 * claimed. The caller ORs those flags together and raises HRES_OVERLOADING_OPTION when two keys
 * claim the same setting, or HRES_NONE_OPTION when no destination was set. It then applies MyIP,
 * MyPort and UDP to an Ethernet result.
 */
using ORiN2.CAO.Provider.Utility;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ConnOptParser
{
    public static class ConnOptParser
    {
        /// <summary>
        /// Error Command No.
        /// </summary>
        private static readonly int HRES_NONE_OPTION = unchecked((int)0x80000907);

        /// <summary>
        /// Error Command No.
        /// </summary>
        private static readonly int HRES_OVERLOADING_OPTION = unchecked((int)0x80000906);

        #region regex pattern

        /// <summary>
        /// Each octet accepts one to three digits, so the pattern allows values above 255; range
        /// checking is left to IPAddress.TryParse.
        /// </summary>
        private static readonly string STR_REGEX_IP = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";

        private static readonly string STR_REGEX_NUM = @"\d+";
        /// <summary>
        /// Accepts an integer without leading zeros plus an optional fraction, e.g. 1, 1.5 or 2.0
        /// but not 01; it is used only for stop bits.
        /// </summary>
        private static readonly string STR_REGEX_FLOAT = @"([1-9]\d*|0)(\.\d+)?";

        private static readonly string STR_REGEX_ETH =
            String.Format(
                          @"^(?<Type>eth|tcp|udp):(?<DstAddr>{0})(:(?<DstPort>{1})(:(?<SrcAddr>{0})(:(?<SrcPort>{1}))?)?)?$",
                          STR_REGEX_IP,
                          STR_REGEX_NUM);

        /// <summary>
        /// Parity, data bits and stop bits must appear together, and flow requires all three, e.g.
        /// com:3:9600:n:8:1:0. The pattern limits data bits to 4 through 8 and flow to 0 through 3.
        /// </summary>
        private static readonly string STR_REGEX_COM =
            String.Format(
                          @"^com:(?<Port>{0})(:(?<BaudRate>{0})(:(?<Parity>n|o|e|m|s):(?<DataBits>[4-8]):(?<StopBits>{1})(:(?<Flow>[0-3]))?)?)?$",
                          STR_REGEX_NUM,
                          STR_REGEX_FLOAT);

        #endregion regex pattern

        #region regex objects

        /// <summary>
        /// IgnoreCase lets ETH:, Tcp: or COM: match, which is why the captured type and parity
        /// letter are lowercased before comparison.
        /// </summary>
        private static readonly Regex REGEX_ETH = new Regex(STR_REGEX_ETH, RegexOptions.IgnoreCase);
        private static readonly Regex REGEX_COM = new Regex(STR_REGEX_COM, RegexOptions.IgnoreCase);

        #endregion regex objects

        #region COMOption 文字列

        /// <summary>
        /// Lower case so they compare directly with the ToLower results and build the prefixes for
        /// the Server, COM and Port keys.
        /// </summary>
        private const string LSTR_ETH = "eth";
        private const string LSTR_TCP = "tcp";
        private const string LSTR_UDP = "udp";
        private const string LSTR_COM = "com";

        #endregion COMOption 文字列

        #region options value

        private static string OPTION_KEY_CONN = "Conn";
        private static string OPTION_KEY_COM = "COM";
        private static string OPTION_KEY_SERVER = "Server";
        private static string OPTION_KEY_PORT = "Port";
        private static string OPTION_KEY_MYIP = "MyIP";
        private static string OPTION_KEY_MYPORT = "MyPort";
        private static string OPTION_KEY_UDP = "UDP";

        #endregion options value

        #region flags

        /// <summary>
        /// The top bit records that the transport type is fixed, whether by a tcp:/udp: prefix, by
        /// any com: option or by the UDP key.
        /// </summary>
        private static uint PARAM_TYPE = 0x80000000;

        /// <summary>
        /// The low byte holds serial settings and the second byte Ethernet settings. Each parse
        /// sets the whole mask of the other kind, so once an option of one kind is parsed, any
        /// option of the other kind overlaps and is rejected.
        /// </summary>
        private static readonly uint PARAM_COM_MASK = 0xFF;
        private static readonly uint PARAM_COM_COMPORT = 0x01;
        private static readonly uint PARAM_COM_BAUDRATE = 0x02;
        private static readonly uint PARAM_COM_PARITY = 0x04;
        private static readonly uint PARAM_COM_DATABIT = 0x08;
        private static readonly uint PARAM_COM_STOPBIT = 0x10;
        private static readonly uint PARAM_COM_FLOW = 0x20;

        private static readonly uint PARAM_ETH_MASK = 0xFF00;
        private static readonly uint PARAM_ETH_DESTIP = 0x0100;
        private static readonly uint PARAM_ETH_DESTPORT = 0x0200;
        private static readonly uint PARAM_ETH_SRCIP = 0x0400;
        private static readonly uint PARAM_ETH_SRCPORT = 0x0800;

        #endregion flags

        /// <summary>
        /// opt 文字列から通信パラメータを取得する
        /// </summary>
        /// <param name="parser">解析済み文字列オブジェクト</param>
        /// <param name="defParam">指定連携先の通信パラメータで初期化するとき設定</param>
        /// <returns>解析成功時、通信パラメータを返す。解析失敗時、例外をスローする。</returns>
        public static ParamConn GetConnectOption(OptionStringParser parser, ParamConn defParam = null)
        {
            // A null parser is rejected with ArgumentException before any key is read.
            if (parser == null) { throw new ArgumentException(); }
            // Accumulates every setting claimed so far; a new claim that overlaps these bits
            // counts as a duplicate.
            uint flag = 0;

            //通信パラメータ解析
            ParamConn ret = null;
            // Cleared before each key so it holds only that key's claims and the overlap test
            // compares just the new bits.
            uint ochk; //上書きチェック用フラグ
            if (parser.ContainsKey(OPTION_KEY_CONN))
            {
                ochk = 0;
                ret = ParseConnOption(parser.GetOption(OPTION_KEY_CONN), ref ochk, defParam);
                if ((flag & ochk) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                flag |= ochk;
            }
            if (parser.ContainsKey(OPTION_KEY_SERVER))
            {
                ochk = 0;
                string opt = String.Format("{0}:{1}", LSTR_ETH, parser.GetOption(OPTION_KEY_SERVER));
                ret = ParseConnOption(opt, ref ochk, defParam);
                if ((flag & ochk) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                flag |= ochk;
            }

            if (parser.ContainsKey(OPTION_KEY_COM))
            {
                ochk = 0;
                string opt = String.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_COM));
                ret = ParseConnOption(opt, ref ochk, defParam);
                if ((flag & ochk) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                flag |= ochk;
            }

            if (parser.ContainsKey(OPTION_KEY_PORT))
            {
                // Both destination bits are set only after an earlier connection option, because
                // each kind also sets the other kind's mask. With none parsed, Port is read as a
                // serial port number; otherwise it is treated as the Ethernet destination port.
                if ((flag & (PARAM_COM_COMPORT | PARAM_ETH_DESTIP)) != (PARAM_COM_COMPORT | PARAM_ETH_DESTIP))
                {
                    ochk = 0;
                    // Example: Port=3 on its own becomes com:3 and yields a serial parameter on
                    // port 3.
                    string opt = String.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_PORT));
                    ret = ParseConnOption(opt, ref ochk, defParam);
                    if ((flag & ochk) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    flag |= ochk;
                }
                else
                {
                    // After a serial option the Ethernet mask is fully set, so Port following COM
                    // or a com: Conn also ends here with HRES_OVERLOADING_OPTION, as does a port
                    // already given in the connection string.
                    if ((flag & PARAM_ETH_DESTPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    ParamConnEth param = ret as ParamConnEth;
                    if (param == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                    string strVal = parser.GetOption(OPTION_KEY_PORT);
                    if (String.IsNullOrEmpty(strVal)) { throw new ArgumentException(); }
                    int num;
                    // The text must parse as an int and must not be negative; no upper bound is
                    // checked here.
                    if (!int.TryParse(strVal, out num)) { throw new ArgumentException(); }
                    if (num < 0) { throw new OverflowException(); }
                    param.DestPort = num;
                    ret = param;
                    flag |= PARAM_ETH_DESTPORT;
                }
            }

            //残らないことを確認し、残ってたら必要なパラメータが設定されていない
            if ((flag & (PARAM_COM_COMPORT | PARAM_ETH_DESTIP)) != (PARAM_COM_COMPORT | PARAM_ETH_DESTIP))
            { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }

            // The check just above guarantees a destination. After a serial option, the Ethernet
            // bits and PARAM_TYPE are already set, so MyIP, MyPort and UDP each raise
            // HRES_OVERLOADING_OPTION. On an Ethernet result they fill a field the connection
            // string did not already set.
            if (parser.ContainsKey(OPTION_KEY_MYIP))
            {
                if ((flag & PARAM_ETH_SRCIP) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth param = ret as ParamConnEth;
                if (param == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strVal = parser.GetOption(OPTION_KEY_MYIP);
                IPAddress val;
                // IPAddress.TryParse accepts IPv6 as well as IPv4 text.
                if (!IPAddress.TryParse(strVal, out val)) { throw new ArgumentException(); }
                param.SrcIP = val;
                ret = param;
                flag |= PARAM_ETH_SRCIP;
            }

            if (parser.ContainsKey(OPTION_KEY_MYPORT))
            {
                if ((flag & PARAM_ETH_SRCPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth param = ret as ParamConnEth;
                if (param == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strVal = parser.GetOption(OPTION_KEY_MYPORT);
                int num;
                // An empty or missing value also fails int.TryParse, so it raises
                // ArgumentException just as Port does.
                if (!int.TryParse(strVal, out num)) { throw new ArgumentException(); }
                if (num < 0) { throw new OverflowException(); }
                param.SrcPort = num;
                ret = param;
                flag |= PARAM_ETH_SRCPORT;
            }

            if (parser.ContainsKey(OPTION_KEY_UDP))
            {
                // tcp: and udp: prefixes already set PARAM_TYPE, so UDP conflicts with them, but
                // it may still choose UDP or TCP after a plain eth: prefix.
                if ((flag & PARAM_TYPE) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth param = ret as ParamConnEth;
                if (param == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strVal = parser.GetOption(OPTION_KEY_UDP);
                bool bval;
                // bool.TryParse accepts only true or false in any letter case; 1, 0, yes and no
                // raise ArgumentException.
                if (!bool.TryParse(strVal, out bval)) { throw new ArgumentException(); }
                param.Type = bval ? ConnType.UDP : ConnType.TCP;
                ret = param;
                flag |= PARAM_TYPE;
            }

            return ret;
        }

        /// <summary>
        /// Opt 文字列から通信パラメータを取得する
        /// </summary>
        /// <param name="bstrSorce">ドライバ登録の Opt 文字列</param>
        /// <param name="defParam">指定連携先の通信パラメータで初期化するとき設定</param>
        /// <returns>成功時通信パラメータを返す。解析エラー時、ArgumentException をスローする。</returns>
        public static ParamConn GetConnectOption(string bstrSorce, ParamConn defParam = null)
        {
            // Convenience overload that parses the raw option text first, then applies the same
            // rules.
            OptionStringParser parser = new OptionStringParser(bstrSorce);
            return GetConnectOption(parser, defParam);
        }

        /// <summary>
        /// 接続先通信パラメータを解析する
        /// </summary>
        /// <param name="strOpt">検査文字列</param>
        /// <param name="defParam">指定連携先の通信パラメータで初期化するとき設定</param>
        /// <returns>解析成功時、通信パラメータを返す。解析失敗時、例外をスローする。</returns>
        private static ParamConn ParseConnOption(string strOpt, ref uint flag, ParamConn defParam = null)
        {
            // The value is trimmed before matching because both patterns are anchored and would
            // fail on surrounding spaces.
            if (String.IsNullOrEmpty(strOpt)) { throw new ArgumentException(); }
            string opt = strOpt.Trim();

            Match match;

            // ETH or TCP or UDP
            match = REGEX_ETH.Match(opt);
            if (match.Success)
            {
                // Claiming every serial bit makes any later serial option collide with this
                // Ethernet one.
                flag |= PARAM_COM_MASK;

                ParamConnEth param;
                // Starting from a clone of defParam keeps its values for settings the string
                // omits. If the clone is not a ParamConnEth, the cast yields null and a fresh
                // object is used instead.
                if (defParam == null) { param = new ParamConnEth(); }
                else { param = defParam.Clone() as ParamConnEth; }
                if (param == null) { param = new ParamConnEth(); }

                // Only eth leaves PARAM_TYPE clear, so a later UDP key can still pick the
                // transport; tcp and udp fix it here.
                string strType = match.Groups["Type"].Value.ToLower();
                switch (strType)
                {
                    case LSTR_ETH:
                        param.Type = ConnType.ETH;
                        break;

                    case LSTR_TCP:
                        param.Type = ConnType.TCP;
                        flag |= PARAM_TYPE;
                        break;

                    case LSTR_UDP:
                        param.Type = ConnType.UDP;
                        flag |= PARAM_TYPE;
                        break;

                    default:
                        throw new ArgumentException();
                }

                string strDstAddr = match.Groups["DstAddr"].Value;
                IPAddress dstIP;
                // Rejects addresses the pattern allows but IP parsing does not, such as an octet
                // of 300.
                if (!IPAddress.TryParse(strDstAddr, out dstIP))
                { throw new ArgumentException(); }
                param.DestIP = dstIP;
                flag |= PARAM_ETH_DESTIP;

                string strDstPort = match.Groups["DstPort"].Value;
                if (!String.IsNullOrEmpty(strDstPort))
                {
                    int port;
                    // A digit string beyond the int range fails TryParse here even though the
                    // pattern matched.
                    if (!int.TryParse(strDstPort, out port))
                    { throw new AggregateException(); }
                    param.DestPort = port;
                    flag |= PARAM_ETH_DESTPORT;
                }

                string strSrcAddr = match.Groups["SrcAddr"].Value;
                if (!String.IsNullOrEmpty(strSrcAddr))
                {
                    IPAddress srcIP;
                    if (!IPAddress.TryParse(strSrcAddr, out srcIP))
                    { throw new ArgumentException(); }
                    param.SrcIP = srcIP;
                    flag |= PARAM_ETH_SRCIP;
                }

                string strSrcPort = match.Groups["SrcPort"].Value;
                if (!String.IsNullOrEmpty(strSrcPort))
                {
                    int port;
                    if (!int.TryParse(strSrcPort, out port))
                    { throw new AggregateException(); }
                    param.SrcPort = port;
                    flag |= PARAM_ETH_SRCPORT;
                }

                return param;
            }

            // COM
            match = REGEX_COM.Match(opt);
            if (match.Success)
            {
                // Claiming every Ethernet bit and the type bit makes this serial result collide
                // with any Ethernet option, with Port used as a destination port, and with MyIP,
                // MyPort or UDP.
                flag |= PARAM_ETH_MASK;
                flag |= PARAM_TYPE;

                ParamConnCom param;
                if (defParam == null) { param = new ParamConnCom(); }
                else { param = defParam.Clone() as ParamConnCom; }
                // As in the Ethernet branch, a non-COM defParam falls back to a fresh
                // ParamConnCom.
                if (param == null) { param = new ParamConnCom(); }
                // The type is always set to COM, even when defParam carried another type.
                param.Type = ConnType.COM;

                string strPort = match.Groups["Port"].Value;
                if (String.IsNullOrEmpty(strPort))
                { throw new ArgumentException(); }

                int port;
                if (!int.TryParse(strPort, out port))
                { throw new ArgumentException(); }
                param.PortNo = port;
                flag |= PARAM_COM_COMPORT;

                string strBaudRate = match.Groups["BaudRate"].Value;
                if (!String.IsNullOrEmpty(strBaudRate))
                {
                    int val;
                    if (!int.TryParse(strBaudRate, out val))
                    { throw new AggregateException(); }
                    param.BaudRate = val;
                    flag |= PARAM_COM_BAUDRATE;
                }

                string strParity = match.Groups["Parity"].Value;
                if (!String.IsNullOrEmpty(strParity))
                {
                    // Lowercasing is needed because IgnoreCase lets N, O, E, M or S match the
                    // pattern.
                    switch (strParity.ToLower())
                    {
                        case "n":
                            param.Parity = Parity.None;
                            break;

                        case "o":
                            param.Parity = Parity.Odd;
                            break;

                        case "e":
                            param.Parity = Parity.Even;
                            break;

                        case "m":
                            param.Parity = Parity.Mark;
                            break;

                        case "s":
                            param.Parity = Parity.Space;
                            break;

                        default:
                            throw new ArgumentException();
                    }//switch (strParity.ToLower())
                    flag |= PARAM_COM_PARITY;
                }

                string strData = match.Groups["DataBits"].Value;
                if (!String.IsNullOrEmpty(strData))
                {
                    int val;
                    if (!int.TryParse(strData, out val))
                    { throw new AggregateException(); }
                    param.DataBits = val;
                    flag |= PARAM_COM_DATABIT;
                }

                string strStop = match.Groups["StopBits"].Value;
                if (!String.IsNullOrEmpty(strStop))
                {
                    double val;
                    // The invariant culture keeps '.' as the decimal separator whatever the system
                    // locale, so 1.5 parses the same everywhere.
                    if (!double.TryParse(strStop, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    { throw new AggregateException(); }
                    // Only 1, 1.5 and 2 are accepted: 1.0 maps to One, while 0.5 or 3 pass the
                    // pattern but raise ArgumentException.
                    if (val == 1.0)
                    { param.StopBits = StopBits.One; }
                    else if (val == 1.5)
                    { param.StopBits = StopBits.OnePointFive; }
                    else if (val == 2.0)
                    { param.StopBits = StopBits.Two; }
                    else { throw new ArgumentException(); }
                    flag |= PARAM_COM_STOPBIT;
                }

                string strFlow = match.Groups["Flow"].Value;
                if (!String.IsNullOrEmpty(strFlow))
                {
                    int val;
                    if (!int.TryParse(strFlow, out val))
                    { throw new AggregateException(); }
                    // The digit is cast directly to Handshake: 0 None, 1 XOnXOff, 2 RequestToSend,
                    // 3 RequestToSendXOnXOff.
                    param.Flow = (Handshake)(val);
                    flag |= PARAM_COM_FLOW;
                }

                return param;
            }

            // 上記に引っかからないパターンはエラーとする
            throw new ArgumentException();
        }//private static ParamConn ParseConnOption(string ConnOpt)
    }//public static class ConnOptParser
}//namespace ConnOptParser
