/*
 * Defines the key types for the controller's system and user variable maps: a parent object type
 * plus a variable name, compared without regard to letter case. SystemVariableInfo and
 * UserVariableInfo carry the same logic. Equals and GetHashCode agree, so a Dictionary treats
 * "@version" and "@VERSION" under the same parent as one key. CompareTo gives a matching order for
 * sorted use.
 */
using System;
using ORiN2.ManagedCaoProvBase;
using System.Runtime.InteropServices;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>
    /// システム変数情報の構造体
    /// </summary>
    /// <remarks>
    /// タイプ(CONTROLLER/EXTENSION/ROBOT/TASK/FILE)と変数名で１つのインデックスになる
    /// </remarks>
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        private string _name;

        private ParentObjectType _parentObject;

        /// <summary>
        /// クラスのコンストラクタ
        /// </summary>
        /// <param name="parent">対象の親オブジェクト</param>
        /// <param name="name">システム変数名</param>
        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            _parentObject = parent;
            _name = name;
        }

        /// <summary>
        /// 親オブジェクト取得プロパティ
        /// </summary>
        public ParentObjectType ParentObject
        {
            get
            {
                return _parentObject;
            }
        }

        /// <summary>
        /// システム変数名取得プロパティ
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <remarks>
        /// メンバを比較し、set<T>にキーとして格納する際に使用する
        /// </remarks>
        /// <param name="obj">比較対象オブジェクト</param>
        /// <returns>結果</returns>
        public override bool Equals(object obj)
        {
            SystemVariableInfo info = obj as SystemVariableInfo;
            if (info == null)
            {
                return false;
            }
            // Name must be non-null on both sides, since ToUpper is called on each, and ToUpper
            // uses the current culture. Different parent types never match, even with equal names.
            return (this.ParentObject == info.ParentObject && this.Name.ToUpper() == info.Name.ToUpper());
        }

        /// <summary>
        /// ハッシュ値取得メソッド
        /// </summary>
        /// <remarks>
        /// メンバから、ハッシュ値を算出し、set<T>にキーとして格納する際に使用する
        /// </remarks>
        /// <returns>算出結果ハッシュ値</returns>
        public override int GetHashCode()
        {
            // Hashes the parent and the upper-cased name joined by a tab, for example
            // "Controller\t@VERSION", so keys that are equal under Equals get equal hashes.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <remarks>
        /// 自身のメンバと引数のメンバを比較し、int値で返す
        /// </remarks>
        /// <param name="other">比較対象オブジェクト</param>
        /// <returns>int値結果</returns>
        public int CompareTo(SystemVariableInfo other)
        {
            // Orders first by the parent enum value, then by the upper-cased name with the
            // culture-sensitive string comparison. other must not be null.
            int result = this.ParentObject.CompareTo(other.ParentObject);
            if (result == 0)
            {
                result = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return result;
        }
    }
    

    /// <summary>
    /// ユーザ変数情報の構造体
    /// </summary>
    /// <remarks>
    /// タイプ(CONTROLLER/EXTENSION/ROBOT/TASK/FILE)と変数名で１つのインデックスになる
    /// </remarks>
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        private string _name;

        private ParentObjectType _parentObject;

        /// <summary>
        /// クラスのコンストラクタ
        /// </summary>
        /// <param name="parent">対象の親オブジェクト</param>
        /// <param name="name">ユーザ変数名</param>
        public UserVariableInfo(ParentObjectType parent,string name)
        {
            _parentObject = parent;
            _name = name;
        }

        /// <summary>
        /// 親オブジェクト取得プロパティ
        /// </summary>
        public ParentObjectType ParentObject
        {
            get
            {
                return _parentObject;
            }
        }

        /// <summary>
        /// ユーザ変数名取得プロパティ
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <remarks>
        /// メンバを比較し、set<T>にキーとして格納する際に使用する
        /// </remarks>
        /// <param name="obj">比較対象オブジェクト</param>
        /// <returns>結果</returns>
        public override bool Equals(object obj)
        {
            UserVariableInfo info = obj as UserVariableInfo;
            if (info == null)
            {
                return false;
            }
            // Same rule as SystemVariableInfo: equal parent type and case-insensitive name.
            return (this.ParentObject == info.ParentObject && this.Name.ToUpper() == info.Name.ToUpper());
        }

        /// <summary>
        /// ハッシュ値取得メソッド
        /// </summary>
        /// <remarks>
        /// メンバから、ハッシュ値を算出し、set<T>にキーとして格納する際に使用する
        /// </remarks>
        /// <returns>算出結果ハッシュ値</returns>
        public override int GetHashCode()
        {
            // Same tab-joined, upper-cased hash as SystemVariableInfo, consistent with Equals
            // above.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <remarks>
        /// 自身のメンバと引数のメンバを比較し、int値で返す
        /// </remarks>
        /// <param name="other">比較対象オブジェクト</param>
        /// <returns>int値結果</returns>
        public int CompareTo(UserVariableInfo other)
        {
            // Parent value first, then upper-cased name, matching SystemVariableInfo's order.
            int result = this.ParentObject.CompareTo(other.ParentObject);
            if (result == 0)
            {
                result = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }
            return result;
        }
    }
}
