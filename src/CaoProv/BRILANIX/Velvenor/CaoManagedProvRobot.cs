/*
 * Robot-level provider object for Velvenor. It holds no resources of its own. It lists the
 * variable names that the controller's shared map registers for the Robot parent type, and it
 * creates variables that check their own names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>
    /// CaoProv.BRILANIX.Velvenor.ロボットプロバイダです。
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvRobot : CaoManagedProvRobotBase
    {
	
	    /// <summary>
        ///  CaoManagedProvRobotのコンストラクタです。
        /// </summary>
	    public CaoManagedProvRobot()
        {
        }

        /// <summary>
        /// 管理対象のすべての管理リソースを開放処理です。
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }

        /// <summary>
        /// 管理対象のすべての非管理リソースを開放処理です。
        /// </summary>
        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// 指定可能な変数名を通知します。
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> variables = new List<string>();

            // Only keys whose ParentObject is Robot are listed; names registered for the
            // controller, extensions or other parents are skipped.
            foreach (SystemVariableInfo sysv in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (sysv.ParentObject == ParentObjectType.Robot)
                {
                    variables.Add(sysv.Name);
                }
            }
            
            // Returns a string array, which is empty rather than null when no Robot entries exist.
            return variables.ToArray();
        }

        /// <summary>
        /// CaoManagedProvVariableのインスタンスを生成するファクトリメソッド
        /// </summary>
        /// <param name="name">変数名</param>
        /// <returns>CaoManagedProvVariableのインスタンス</returns>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            // The name and option are not passed on; the new variable checks its own Name against
            // the controller's maps in FinalInitialize.
            return new CaoManagedProvVariable();
        }
    }
}
