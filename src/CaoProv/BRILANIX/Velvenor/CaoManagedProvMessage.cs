/*
 * Holds one provider message as a fixed record: a number, an arbitrary data value, a timestamp,
 * and description, source and destination strings. The shorter constructors chain into the
 * six-argument one. Omitted strings become string.Empty, and an omitted time becomes the local
 * clock reading at construction. Nothing in this class writes the fields after construction: every
 * property only returns its field, and Clear and both dispose hooks do nothing.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using ORiN2.CAO.Provider.Utility;
using CaoProv.BRILANIX.Velvenor.Model;

namespace CaoProv.BRILANIX.Velvenor
{
    [Serializable()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("134149f0-2687-4bdf-bf4b-3019738c4fdf")]
    [ComVisible(true)]
    public class CaoManagedProvMessage : CaoManagedProvMessageBase
    {
        #region private field
        /// <summary>
        /// Stored as given with no range check, so zero or negative numbers pass straight through
        /// to Number.
        /// </summary>
        private int _number;
        /// <summary>
        /// Any object, including null, is accepted and returned unchanged by Value.
        /// </summary>
        private object _value;
        /// <summary>
        /// Set from DateTime.Now in the two shortest constructors; the DateTime property returns it
        /// boxed as object, not as a DateTime.
        /// </summary>
        private DateTime _datetime;
        /// <summary>
        /// Only the overloads that omit this argument substitute string.Empty; a null passed
        /// explicitly is stored and returned as null.
        /// </summary>
        private string _description;
        private string _source;
        private string _destination;
        #endregion

        /// <summary>コンストラクタ</summary>
        /// <param name="number">エラー番号</param>
        /// <param name="value">メッセージのデータ</param>
        public CaoManagedProvMessage(int number, object value)
            : this(number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty)
        { }

        /// <summary>コンストラクタ</summary>
        /// <param name="number">エラー番号</param>
        /// <param name="value">メッセージのデータ</param>
        /// <param name="datetime">メッセージの発生時刻</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime)
            : this(number, value, datetime, string.Empty, string.Empty, string.Empty)
        { }

        /// <summary>コンストラクタ</summary>
        /// <param name="number">エラー番号</param>
        /// <param name="value">メッセージのデータ</param>
        /// <param name="datetime">メッセージの発生時刻</param>
        /// <param name="description">メッセージの概要</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description)
            : this(number, value, datetime, description, string.Empty, string.Empty)
        { }

        /// <summary>コンストラクタ</summary>
        /// <param name="number">エラー番号</param>
        /// <param name="value">メッセージのデータ</param>
        /// <param name="datetime">メッセージの発生時刻</param>
        /// <param name="description">メッセージの概要</param>
        /// <param name="source">メッセージの発生源</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, string.Empty)
        { }

        /// <summary>コンストラクタ</summary>
        /// <param name="number">エラー番号</param>
        /// <param name="value">メッセージのデータ</param>
        /// <param name="datetime">メッセージの発生時刻</param>
        /// <param name="description">メッセージの概要</param>
        /// <param name="source">メッセージの発生源</param>
        /// <param name="destination">メッセージの送信先</param>
        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source, string destination)
        {
            // No argument is validated or normalised, so each property reports exactly what the
            // caller supplied, nulls included.
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }

        /// <summary>マネージド オブジェクト破棄メソッド</summary>
        protected override void DisposeManagedObjects()
        { }

        /// <summary>アンマネージド オブジェクト破棄メソッド</summary>
        protected override void DisposeUnmanagedObjects()
        { }

        /// <summary>クリア処理</summary>
        public override void Clear()
        { }

        /// <summary>メッセージ時刻を取得するプロパティ</summary>
        public override object DateTime { get { return _datetime; } }

        /// <summary>エラーの概要を取得するプロパティ</summary>
        public override string Description { get { return _description; } }

        /// <summary>メッセージの送信先を取得するプロパティ</summary>
        public override string Destination { get { return _destination; } }

        /// <summary>エラー番号を取得するプロパティ</summary>
        public override int Number { get { return _number; } }

        /// <summary>メッセージの発生源を取得するプロパティ</summary>
        public override string Source { get { return _source; } }

        /// <summary>メッセージのデータを取得するプロパティ</summary>
        public override object Value { get { return _value; } }
    }
}
