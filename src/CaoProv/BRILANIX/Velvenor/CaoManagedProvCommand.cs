/*
 * Provides the provider's command object, whose initialization hook and both disposal hooks are
 * empty, so creating, finalizing or disposing an instance runs no logic of its own beyond what the
 * base class does.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.BRILANIX.Velvenor
{
    [Serializable()]
    [ComVisible(false)]
    public class CaoManagedProvCommand : CaoManagedProvCommandBase
    {
        /// <summary>ファイナル処理</summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        { }

        /// <summary>マネージド オブジェクト破棄メソッド</summary>
        protected override void DisposeManagedObjects()
        { }

        /// <summary>アンマネージド オブジェクト破棄メソッド</summary>
        protected override void DisposeUnmanagedObjects()
        { }
    }
}
