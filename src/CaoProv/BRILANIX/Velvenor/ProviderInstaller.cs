/*
 * Holds two types. ProviderInstaller registers the controller type with
 * CaoManagedProvController.RegisterFunction when an install commits, and unregisters it on
 * rollback or uninstall. CaoManagedProvFile is the file-level provider object: it lists the names
 * of system variables whose parent is File, and it creates a new file or variable object for any
 * requested name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace CaoProv.BRILANIX.Velvenor
{
    /// <summary>ProviderInstallerクラスです</summary>
    [RunInstaller(true)]
    public class ProviderInstaller : Installer
    {
        /// <summary>インストール処理を行います</summary>
        /// <param name="stateSaver">インストールによって変更される属性を持つディクショナリです。</param>
        public override void Commit(IDictionary stateSaver)
        {
            // The base commit runs first. If it throws, the controller is never registered.
            base.Commit(stateSaver);
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }

        /// <summary>アンインストールを行います</summary>
        /// <param name="savedState">保存ステートを含むディクショナリです</param>
        public override void Rollback(IDictionary savedState)
        {
            // The base rollback runs first, then the registration is removed, whether or not
            // Commit ever ran.
            base.Rollback(savedState);
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

        /// <summary>アンインストールを行います</summary>
        /// <param name="savedState">保存ステートを含むディクショナリです</param>
        public override void Uninstall(IDictionary savedState)
        {
            // Uninstall undoes the registration in the same way as Rollback, after the base
            // uninstall completes.
            base.Uninstall(savedState);
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }
    }

    /// <summary>プロバイダファイルクラスです</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CaoManagedProvFile : ORiN2.ManagedCaoProvBase.CaoManagedProvFileBase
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
            // Only File-parent entries of the shared map are returned, in the map's enumeration
            // order.
            foreach (SystemVariableInfo systemVariableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (systemVariableInfo.ParentObject == ParentObjectType.File)
                {
                    systemVariableNameList.Add(systemVariableInfo.Name);
                }
            }

            return systemVariableNameList.ToArray();
        }

        /// <summary>ファイルインスタンスを作成する</summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvFileBase CreateFile(string name, string option)
        {
            // The name and option are ignored, so each request returns a new, empty file object.
            return new CaoManagedProvFile();
        }

        /// <summary>変数インスタンスを作成する</summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            // Variables are created without regard to name or option, exactly as on the task
            // object.
            return new CaoManagedProvVariable();
        }
    }
}
