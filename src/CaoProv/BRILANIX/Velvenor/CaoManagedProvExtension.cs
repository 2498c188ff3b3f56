using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor
{
	/// <summary>マネージクラス</summary>
	[Serializable]
	[ComVisible(false)]
	public class CaoManagedProvExtension : CaoManagedProvExtensionBase
	{
		#region プロパティ定義

		/// <summary>
		/// データ取得の対象となる機種号機
		/// Option引数より取得
		/// </summary>
		public string MachineName
		{
			get; private set;
		}

		#endregion

		#region フィールド定義

		/// <summary>引数設定 機種号機のキー情報</summary>
		private readonly string MACHINE_NAME = "MachineName";

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CaoManagedProvExtension()
		{
			
		}

		#endregion

		#region メソッド

		/// <summary>
		/// CaoProvInitializeの最後に呼ばれます。
		/// </summary>
		/// <param name="bstrName">登録変数のName属性に設定した文字列</param>
		/// <param name="bstrOption">登録変数のOption属性に設定した文字列</param>
		/// <param name="parent">親となる制御対象と接続しているCaoProvインスタンス</param>
		protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
		{
			// 引数パース
			OptionStringParser ops = new OptionStringParser(bstrOption);

			// A missing MachineName key and an empty value are rejected alike, so MachineName is
			// never null or empty once initialization succeeds.
			if ( !ops.ContainsKey(MACHINE_NAME) || String.IsNullOrEmpty(ops[MACHINE_NAME]) )
			{
				// 引数パースにおける指定漏れ
				throw new System.ArgumentException();
			}
			// MachineName is set only after the check passes; on failure it stays unset and the
			// exception propagates out of initialization.
			this.MachineName = ops[MACHINE_NAME];
		}

		/// <summary>
		/// 管理対象リソースの解放処理
		/// </summary>
		protected override void DisposeManagedObjects()
		{
			
		}

		/// <summary>
		/// 非管理対象リソースの解放処理
		/// </summary>
		protected override void DisposeUnmanagedObjects()
		{
			
		}

		/// <summary>
		/// 拡張コントローラの属性を取得します。
		/// </summary>
		/// <returns>拡張コントローラの属性</returns>
		/// <remarks>返却値は PROVIDER_EX_FORREAD 等のプロバイダ定義属性値を OR 演算した値となります。</remarks>
		public override int Attribute
		{
			get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		/// <summary>
		/// 任意にカスタマイズ可能なコマンドです。
		/// </summary>
		/// <param name="bstrCommand">任意の文字列</param>
		/// <param name="vntParam">任意のパラメータ</param>
		/// <returns>任意の戻り値</returns>
		protected override object FinalExecute(string bstrCommand, object vntParam)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// カスタマイズ用コマンドのヘルプ情報を返します。
		/// </summary>
		/// <returns>ヘルプ情報を表す文字列</returns>
		/// <remarks>ヘルプ情報 の記述規約については、別表を参照ください。</remarks>
		public override string Help
		{
			get { throw new NotImplementedException("The method or operation is not implemented."); }
		}

		/// <summary>
		/// CAO プロバイダに固有な ID、エラーやイベントメッセージを識別する ID を取得します。
		/// </summary>
		public override object ID
		{
			get
			{
				throw new NotImplementedException("The method or operation is not implemented.");
			}
			set
			{
				throw new NotImplementedException("The method or operation is not implemented.");
			}
		}

		/// <summary>
		/// CAOプロバイダ配下に登録されているコントローラ・カメラ・入出力装置・拡張変数を対象としてシステム変数名の配列を取得します。
		/// </summary>
		/// <param name="bstrOption">変数の探索基点（コントローラ・カメラ・入出力装置・拡張変数の省略名称）</param>
		/// <returns>指定した基点に登録される変数名リスト</returns>
		public override object get_VariableNames(string bstrOption)
		{
			List<string> variableNames = new List<string>();
			// Only system variables whose parent is the extension are listed; the order follows
			// the map's key enumeration.
			foreach (SystemVariableInfo key in CaoManagedProvController.systemVariableMap.Keys)
			{
				if (key.ParentObject == ParentObjectType.Extension)
				{
					variableNames.Add(key.Name);
				}
			}
			// Returns an empty array, not null, when no extension variables are registered.
			return variableNames.ToArray();
		}

		/// <summary>
		/// 拡張コントローラの変数(CaoVariable Object)を生成し、戻り値とします。
		/// </summary>
		/// <param name="name">変数名</param>
		/// <param name="option">オプション引数</param>
		/// <returns>変数への参照</returns>
		protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
		{
			// The name and option arguments are not used, so every call yields a fresh variable of
			// the same type.
			return new CaoManagedProvVariable();
		}

		#endregion
	}
}
