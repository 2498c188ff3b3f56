/*
 * Lists and creates variables for a task object. get_VariableNames scans the controller's shared
 * systemVariableMap and returns the names of entries whose parent is Task. CreateVariable hands
 * back a fresh variable object. Neither dispose hook releases anything.
 */
using System;
using System.Collections.Generic;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>プロバイダタスククラスです</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CaoManagedProvTask : ORiN2.ManagedCaoProvBase.CaoManagedProvTaskBase
    {
        /// <summary>オブジェクトにマネージ資源だけが含まれている場合にオーバーライドしてください。</summary>
        protected override void DisposeManagedObjects()
        {
        }

        /// <summary>オブジェクトにアンマネージ資源が含まれている場合にオーバーライドしてください。</summary>
        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>下位アイテムのリスト</summary>
        /// <param name="bstrOption">取得するリストの名前</param>
        /// <returns>アイテム配列</returns>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> systemVariableNameList = new List<string>();
            // Only the map's keys are read, and they are read in the map's own enumeration order.
            // The result is built fresh on every call, so entries added to the map later show up
            // on the next call.
            foreach (SystemVariableInfo systemVariableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (systemVariableInfo.ParentObject == ParentObjectType.Task)
                {
                    systemVariableNameList.Add(systemVariableInfo.Name);
                }
            }

            return systemVariableNameList.ToArray();
        }

		/// <summary>変数インスタンスを作成する</summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            // The name and option are ignored, so every request, whatever its name, yields a new,
            // separate CaoManagedProvVariable.
            return new CaoManagedProvVariable();
        }
    }
}
