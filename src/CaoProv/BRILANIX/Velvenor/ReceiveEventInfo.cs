/*
 * Bundles the state for one connection's reads: the stream being read, a fixed 4096-byte buffer
 * for each read, and a growing byte list that collects the received event data.
 */
using System.Collections.Generic;
using System.IO;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>受信データ取得時の各種情報を管理するクラスです</summary>
    internal class ReceiveEventInfo
    {
        /// <summary>受信データを受け取るバッファです</summary>
        internal byte[] Buffer { get; private set; }

        /// <summary>受信データリストです</summary>
        internal List<byte> EventDataList { get; private set; }

        /// <summary>通信を行っているストリームです</summary>
        internal Stream Stream { get; private set; }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public ReceiveEventInfo(Stream stream)
        {
            // Each instance owns its own buffer and list, so separate connections never share
            // receive storage.
            Buffer = new byte[4096];
            EventDataList = new List<byte>();
            Stream = stream;
        }
    }
}
