/*
 * Connection parameter holders. ParamConn carries the connection type and a shallow Clone;
 * ParamConnEth adds destination and source addresses and ports, with defaults and a text form for
 * them.
 */
using System;
using System.Net;

namespace ConnOptParser
{
    /// <summary>
    /// 通信パラメータを格納するクラスの基底クラス
    /// </summary>
    public class ParamConn
    {
        protected ParamConn() { }

        public ConnType Type { get; set; }
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so a clone shares the same IPAddress instances.
        /// </summary>
        public virtual ParamConn Clone() { return (ParamConn)this.MemberwiseClone(); }
    }

    /// <summary>
    /// Ethernet通信パラメータを格納するクラス
    /// </summary>
    public class ParamConnEth : ParamConn
    {
        public ParamConnEth()
        {
            Type = ConnType.ETH;
            DestIP = IPAddress.Loopback;
            DestPort = 30040;
            SrcIP = IPAddress.None;
            SrcPort = 30040;
        }

        public IPAddress DestIP { get; set; }
        public Int32 DestPort { get; set; }
        public IPAddress SrcIP { get; set; }
        public Int32 SrcPort { get; set; }

        public override string ToString()
        {
            if (Type == ConnType.ETH || Type == ConnType.TCP)
            {
                return string.Format("Conn={0}:{1}:{2}:{3}:{4}",
                    Type.ToString(),
                    DestIP == null ? "null" : DestIP.ToString(),
                    DestPort,
                    SrcIP == null ? "null" : SrcIP.ToString(),
                    SrcPort);
            }
            else
            {
                // Any type other than ETH or TCP omits the source address and port, leaving three
                // fields after Conn=.
                return string.Format("Conn={0}:{1}:{2}",
                    Type.ToString(),
                    DestIP == null ? "null" : DestIP.ToString(),
                    DestPort);
            }
        }
    }
}
