/*
 * Builds and classifies the byte messages of a tab-separated text protocol. Incoming data is
 * classified by the ASCII text before its first tab. The outgoing SETEV, STARTEV and KEEPALIVE_ACK
 * bodies are built as ASCII fields joined by TAB and CR bytes. CreateWholeMessage then wraps each
 * body in a four-byte big-endian length, STX and ETX. TryParseAckResultData reads the fourth
 * tab-separated field of an acknowledgement as its result code, and GetVelvenorEventName maps an
 * event type back to its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaoProv.BRILANIX.Velvenor.Model;

namespace CaoProv.BRILANIX.Velvenor
{
    public static class VelvenorParser
    {
        #region EVENT NAME

        private const string SETEV = "SETEV";
        private const string STARTEV = "STARTEV";

        private const string SETEV_ACK = "SETEV_ACK";
        private const string STARTEV_ACK = "STARTEV_ACK";
        private const string KEEPALIVE = "KEEPALIVE";
        private const string KEEPALIVE_ACK = "KEEPALIVE_ACK";
        
        private const string PCBCHECKOUTII = "PCBCHECKOUTII";
        private const string LOADCOMP = "LOADCOMP";
        private const string PRODSTARTED = "PRODSTARTED";
        private const string FEEDERUSAGE = "FEEDERUSAGE";
        private const string NOZZLEUSAGE = "NOZZLEUSAGE";
        private const string PCBCHECKOUTP = "PCBCHECKOUTP";
        private const string PRINTCONDITION = "PRINTCONDITION";
        private const string PRODCOMPLETEDII = "PRODCOMPLETEDII";
        private const string ANOTHOER = "ANOTHOER";
        private const string INVALID = "INVALID";

        #endregion

        #region separator code

        /// <summary>
        /// CR ends each record of the SETEV body, TAB separates fields within a record, and STX/ETX
        /// bracket the body inside CreateWholeMessage; the char forms serve text-level splitting.
        /// </summary>
        public static readonly byte CR = 0x0D;//To Client Or Server
        public static readonly byte STX = 0x02;//要素開始制御文字
        public static readonly byte ETX = 0x03;//要素終了制御文字
        public static readonly byte TAB = 0x09;//To Client Or Server
        public static readonly char TAB_CHAR = '\t';
        public static readonly char CR_CHAR = '\r';

        public static readonly string[] CR_TAB_STR = new string[] { ("\r\t") };

        #endregion

        /// <summary>
        /// Example: the bytes of "KEEPALIVE\t5" yield the name KEEPALIVE and so KeepAlive. Names
        /// not listed, including SETEV, STARTEV and KEEPALIVE_ACK themselves, give Another. Null,
        /// empty or tab-free input gives Invalid.
        /// </summary>
        public static VelvenorEventType GetVelvenorEventType(List<byte> dataList)
        {
            VelvenorEventType ret = VelvenorEventType.Invalid;

            // Checking for a tab first guarantees FindIndex finds one, so it cannot return -1,
            // which would make GetRange throw.
            if (dataList == null || dataList.Count == 0 || !dataList.Contains(VelvenorParser.TAB))
           { return ret; }

            // If the data begins with a tab, the range is empty and the name is the empty string,
            // which falls through to Another.
            List<byte> eventNameList = dataList.GetRange(0, dataList.FindIndex(item => item == VelvenorParser.TAB));

            // ASCII decoding turns any byte above 0x7F into '?', so names with such bytes never
            // match a case.
            string str = Encoding.ASCII.GetString(eventNameList.ToArray());

            switch (str)
            {
                case VelvenorParser.SETEV_ACK:
                    ret = VelvenorEventType.SetEvAck;
                    break;
                case VelvenorParser.STARTEV_ACK:
                    ret = VelvenorEventType.StartEvAck;
                    break;
                case VelvenorParser.KEEPALIVE:
                    ret = VelvenorEventType.KeepAlive;
                    break;

                //Event Datas
                case VelvenorParser.PCBCHECKOUTII:  ret = VelvenorEventType.PcbCheckout2;   break;
                case VelvenorParser.LOADCOMP:       ret = VelvenorEventType.LoadComp;       break;
                case VelvenorParser.PRODSTARTED:    ret = VelvenorEventType.ProdStarted;    break;
                case VelvenorParser.FEEDERUSAGE:    ret = VelvenorEventType.FeederUsage;    break;
                case VelvenorParser.NOZZLEUSAGE:    ret = VelvenorEventType.NozzleUsage;    break;
                case VelvenorParser.PCBCHECKOUTP:   ret = VelvenorEventType.PcbCheckoutP;   break;
                case VelvenorParser.PRINTCONDITION: ret = VelvenorEventType.PrintCondition; break;
                case VelvenorParser.PRODCOMPLETEDII:ret = VelvenorEventType.ProdCompleted2; break;

                //上記以外のパターンは、対象外のイベントである
                default:
                    ret = VelvenorEventType.Another;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Inverse of GetVelvenorEventType for most values. SetEvAck, StartEvAck and any value
        /// without a case fall to default and return an empty string, so the initial null is always
        /// replaced.
        /// </summary>
        public static string GetVelvenorEventName(VelvenorEventType eventTypeEnum)
        {
            string ret = null;
            switch (eventTypeEnum)
            {
                case VelvenorEventType.KeepAlive:       ret = VelvenorParser.KEEPALIVE; break;

                case VelvenorEventType.PcbCheckout2:    ret = VelvenorParser.PCBCHECKOUTII; break;
                case VelvenorEventType.LoadComp:        ret = VelvenorParser.LOADCOMP; break;
                case VelvenorEventType.ProdStarted:     ret = VelvenorParser.PRODSTARTED; break;
                case VelvenorEventType.FeederUsage:     ret = VelvenorParser.FEEDERUSAGE; break;
                case VelvenorEventType.NozzleUsage:     ret = VelvenorParser.NOZZLEUSAGE; break;
                case VelvenorEventType.PcbCheckoutP:    ret = VelvenorParser.PCBCHECKOUTP; break;
                case VelvenorEventType.PrintCondition:  ret = VelvenorParser.PRINTCONDITION; break;
                case VelvenorEventType.ProdCompleted2:  ret = VelvenorParser.PRODCOMPLETEDII; break;

                case VelvenorEventType.Another:         ret = VelvenorParser.ANOTHOER; break;

                case VelvenorEventType.Invalid:         ret = VelvenorParser.INVALID; break;

                default:
                    ret = String.Empty;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Decodes the whole byte list as text and splits it on tabs; field index 3 is the result
        /// code, and 0 means success. Example: "SETEV_ACK\t1\t\t0" splits into four fields, the
        /// last being "0", so the result is true.
        /// </summary>
        public static bool TryParseAckResultData(List<byte> ackData) 
        {
            bool ret = false;
            string str = Encoding.ASCII.GetString(ackData.ToArray());
            string[] innerDatas = str.Split(new char[] { VelvenorParser.TAB_CHAR });
            // With fewer than four fields the method throws FormatException instead of returning
            // false, so callers must catch it.
            if (innerDatas.Length >= 4)
            {
                // Convert.ToInt16 also throws for non-numeric text and for values outside the
                // Int16 range, and an empty field would throw as well.
                if (Convert.ToInt16(innerDatas[3]) == 0)
                { ret = true; }
                else { ret = false; }
            }
            else
            {
                throw new FormatException();
            }
            
            return ret;
        }

        /// <summary>
        /// Example: a 10-byte body gives headerLen 12, written as 00 00 00 0C, then STX, the body
        /// and ETX, 16 bytes in all. The length counts STX and ETX but not its own four bytes.
        /// </summary>
        public static List<byte> CreateWholeMessage(List<byte> eventMessagedataList)
        {
            List<byte> wholeMessageDataList = new List<byte>();

            int headerLen = 1 + eventMessagedataList.Count + 1;
            // BitConverter follows host byte order, so on little-endian machines the bytes are
            // reversed to put the most significant byte first on every host.
            IEnumerable<byte> headerBytes = BitConverter.IsLittleEndian
                                          ? BitConverter.GetBytes(headerLen).Reverse()
                                          : BitConverter.GetBytes(headerLen);
            wholeMessageDataList.AddRange(headerBytes);

            wholeMessageDataList.Add(VelvenorParser.STX);
            wholeMessageDataList.AddRange(eventMessagedataList);
            wholeMessageDataList.Add(VelvenorParser.ETX);

            //送信データ返却
            return wholeMessageDataList;
        }

        public static List<byte> CreateSetEVSendDataList(int seqID = 1)
        {
            return CreateWholeMessage(CreateSetEvFormatMessagePart(seqID));
        }

        public static List<byte> CreateStartEVSendDataList(int seqID = 1)
        {
            return CreateWholeMessage(CreateStartEvMessagePart(seqID));
        }

        public static List<byte> CreateKeepAliveAckSendDataList(int seqID) 
        {
            return CreateWholeMessage(CreateKeepAliveAckMessagePart(seqID));
        }

        /// <summary>
        /// Produces "SETEV\t&lt;seq&gt;\t\t8\r" followed by one "&lt;name&gt;\t0\r" record per
        /// subscribed event.
        /// </summary>
        private static List<byte> CreateSetEvFormatMessagePart(int seqID = 1)
        {
            List<byte> retList = new List<byte>();

            //ヘッダ
            retList.AddRange(Encoding.ASCII.GetBytes(VelvenorParser.SETEV));
            retList.Add(VelvenorParser.TAB);

            //SeqID
            retList.AddRange(Encoding.ASCII.GetBytes(seqID.ToString()));
            retList.Add(VelvenorParser.TAB);

            // The second consecutive tab leaves an empty field between the sequence ID and the
            // event count.
            retList.Add(VelvenorParser.TAB);

            //以下送信対象のイベント設定メソッド
            List<string> eventList = new List<string> {
                VelvenorParser.PCBCHECKOUTII,
                VelvenorParser.LOADCOMP,
                VelvenorParser.PRODSTARTED,
                VelvenorParser.FEEDERUSAGE,
                VelvenorParser.NOZZLEUSAGE,
                VelvenorParser.PCBCHECKOUTP,
                VelvenorParser.PRINTCONDITION,
                VelvenorParser.PRODCOMPLETEDII
            };
            // The count is written as decimal text from the list itself, here "8", so adding a
            // name to eventList keeps the count consistent.
            retList.AddRange(Encoding.ASCII.GetBytes(eventList.Count.ToString()));
            retList.Add(VelvenorParser.CR);


            // Records are appended in list order, so the receiver sees them in the same order as
            // eventList.
            eventList.ForEach(eventName => SetEventNameAndAck(retList, eventName));

            return retList;
        }

        /// <summary>
        /// The ack byte is written as its decimal text, not as a raw byte, so the default gives
        /// e.g. "PRODSTARTED\t0\r".
        /// </summary>
        private static void SetEventNameAndAck(List<byte> dataList, string eventName, byte ack = 0) 
        {
            dataList.AddRange(Encoding.ASCII.GetBytes(eventName));
            dataList.Add(VelvenorParser.TAB);
            dataList.AddRange(Encoding.ASCII.GetBytes(ack.ToString()));
            dataList.Add(VelvenorParser.CR);
        }

        /// <summary>
        /// Produces "STARTEV\t&lt;seq&gt;\t", which ends with a tab after the sequence ID.
        /// </summary>
        private static List<byte> CreateStartEvMessagePart(int seqID = 1)
        {
            List<byte> retList = new List<byte>();

            retList.AddRange(Encoding.ASCII.GetBytes(VelvenorParser.STARTEV));
            retList.Add(VelvenorParser.TAB);

            //SeqID
            retList.AddRange(Encoding.ASCII.GetBytes(seqID.ToString()));
            retList.Add(VelvenorParser.TAB);

            return retList;
        }

        /// <summary>
        /// Unlike the STARTEV body, no tab follows the sequence ID: seqID 7 gives
        /// "KEEPALIVE_ACK\t7".
        /// </summary>
        private static List<byte> CreateKeepAliveAckMessagePart(int seqID)
        {
            List<byte> retDataSet = new List<byte>();

            retDataSet.AddRange(Encoding.ASCII.GetBytes(VelvenorParser.KEEPALIVE_ACK));
            retDataSet.Add(VelvenorParser.TAB);
            retDataSet.AddRange(Encoding.ASCII.GetBytes(seqID.ToString()));

            return retDataSet;
        }
    }
}
