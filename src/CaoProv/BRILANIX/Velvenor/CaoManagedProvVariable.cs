using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using CaoProv.BRILANIX.Velvenor.Model;

namespace CaoProv.BRILANIX.Velvenor
{
    // コントローラ特有の設定の取得及び変更用のプロパティが追加されます。

    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvVariable: CaoManagedProvVariableBase
    {
        public override object GetValue(string option)
        {
            // The base call runs first, and the option and name parsing after it must succeed
            // before the map is consulted.
            base.GetValue(option);

            string lineName;
            Byte moduleNo;
            Byte laneNo;
            SystemVariableInfo sysv;

            // レーン番号が指定されていない場合はエラー
            parseOption(option, out lineName, out moduleNo, out laneNo);
            // The name is resolved into a SystemVariableInfo key; lineName, moduleNo and laneNo
            // are parsed but not used after this point.
            parseName(Name, out sysv);

            if( systemVariableMap.ContainsKey(sysv) )
            {
                // Every listed parameter falls through to default, so any mapped ID returns its
                // stored value unless it is PartnerValue.
                switch((int)systemVariableMap[sysv])
                {
                // -- 製品パートナー プロパティ --
                case (int)SystemVariableID.PartnerValue:
                    this.Value = 0;
                    break;

                // -- パラメータ --
                case (int)SystemVariableID.Mode:
                case (int)SystemVariableID.Timeout:
                case (int)SystemVariableID.MessageWaitingState:
                case (int)SystemVariableID.MessageWaitingCount:
                case (int)SystemVariableID.MessageProcessingCount:
                case (int)SystemVariableID.MessageFilter:
                case (int)SystemVariableID.EnabledEvents:
                case (int)SystemVariableID.ProductionLotSkip:
                case (int)SystemVariableID.ProductionStatusSkip:
                case (int)SystemVariableID.ProductionRecordSkip:
                case (int)SystemVariableID.ProductionDebugSkip:
                case (int)SystemVariableID.TraceInformation:
                default:
                    // A null stored value leaves Value unchanged, so the previous Value is
                    // returned rather than null.
                    if (systemVariableMap[sysv] != null)
                    {
                        this.Value = systemVariableMap[sysv];
                    }
                    break;
                }
            }
            else
            {
                // An unknown variable name yields null rather than throwing.
                this.Value = null;
            }

            return Value;
        }

        /// <summary>
        /// システム変数を設定します。
        /// </summary>
        /// <param name="value">設定する値</param>
        /// <param name="option">変数固有情報</param>
        public override void SetValue(object value, string option)
        {
            base.SetValue(value, option);

            string lineName;
            Byte moduleNo;
            Byte laneNo;
            SystemVariableInfo sysv;

            parseOption(option, out lineName, out moduleNo, out laneNo);
            parseName(Name, out sysv);

            if (systemVariableMap.ContainsKey(sysv))
            {
                // Only the listed parameter IDs are writable; PartnerValue and unlisted IDs
                // silently ignore the value.
                switch((int)systemVariableMap[sysv])
                {
                // -- 製品パートナー プロパティ --
                case (int)SystemVariableID.PartnerValue:
                    break;

                // -- パラメータ --
                case (int)SystemVariableID.Mode:
                case (int)SystemVariableID.Timeout:
                case (int)SystemVariableID.MessageWaitingState:
                case (int)SystemVariableID.MessageWaitingCount:
                case (int)SystemVariableID.MessageProcessingCount:
                case (int)SystemVariableID.MessageFilter:
                case (int)SystemVariableID.EnabledEvents:
                case (int)SystemVariableID.ProductionLotSkip:
                case (int)SystemVariableID.ProductionStatusSkip:
                case (int)SystemVariableID.ProductionRecordSkip:
                case (int)SystemVariableID.ProductionDebugSkip:
                case (int)SystemVariableID.TraceInformation:
                    // This writes into the shared map, so the new value is visible to every
                    // variable instance that reads the same key.
                    systemVariableMap[sysv] = value;
                    break;
                default:
                    break;
                }
            }
        }
    }
}
