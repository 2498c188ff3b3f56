/*
 * Reads and writes parameter-style variables through per-class tables. A variable's parent type
 * and Name form a SystemVariableInfo key, systemVariableMap maps that key to an integer ID from
 * SystemVariableID, and parameterValueMap holds the value stored for it. GetValue and SetValue
 * first call the base implementation, then require LaneNo in the option string, and only then
 * choose a case by ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using ORiN2.CAO.Provider.Utility;
using CaoProv.BRILANIX.Velvenor.Model;

namespace CaoProv.BRILANIX.Velvenor
{
    // コントローラ特有の設定の取得及び変更用のプロパティが追加されます。

    public partial class CaoManagedProvVariable: CaoManagedProvVariableBase
    {
        /// <summary>
        /// Members take the default values 0 to 12 in order, so PartnerValue is 0, Mode is 1 and
        /// TraceInformation is 12; the IDs stored in systemVariableMap are compared against these
        /// numbers.
        /// </summary>
        private enum SystemVariableID
        {
            PartnerValue,
            Mode,
            Timeout,
            MessageWaitingState,
            MessageWaitingCount,
            MessageProcessingCount,
            MessageFilter,
            EnabledEvents,
            ProductionLotSkip,
            ProductionStatusSkip,
            ProductionRecordSkip,
            ProductionDebugSkip,
            TraceInformation
        }

        /// <summary>
        /// Parameter IDs shared by all variables; nothing in this provider registers one, so
        /// it stays empty.
        /// </summary>
        private static readonly Dictionary<SystemVariableInfo, object> systemVariableMap = new Dictionary<SystemVariableInfo, object>();

        /// <summary>
        /// Values written to the parameter variables, kept apart from their IDs in systemVariableMap.
        /// </summary>
        private static readonly Dictionary<SystemVariableInfo, object> parameterValueMap = new Dictionary<SystemVariableInfo, object>();

        /// <summary>
        /// Returns null when the key has no entry in systemVariableMap, 0 for PartnerValue, and
        /// otherwise the stored parameter value, falling back to the base result when none is
        /// stored.
        /// </summary>
        public override object GetValue(string option)
        {
            object value = base.GetValue(option);

            string lineName;
            Byte moduleNo;
            Byte laneNo;
            SystemVariableInfo sysv;

            // レーン番号が指定されていない場合はエラー
            parseOption(option, out lineName, out moduleNo, out laneNo);
            // The key is built only after parseOption has passed, so an absent LaneNo throws
            // ArgumentException even for names that have no entry.
            parseName(Name, out sysv);

            if( systemVariableMap.ContainsKey(sysv) )
            {
                // The stored ID is unboxed with an int cast, so a stored value of another numeric
                // type such as long throws InvalidCastException; a stored 2 selects the Timeout
                // case.
                switch((int)systemVariableMap[sysv])
                {
                // -- 製品パートナー プロパティ --
                case (int)SystemVariableID.PartnerValue:
                    value = 0;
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
                // Because default shares this branch, an ID outside the enum, such as 20, is also
                // read from parameterValueMap.
                default:
                    // A missing or null stored value leaves the result unchanged, so the value from
                    // the base call is returned rather than null.
                    if (parameterValueMap.ContainsKey(sysv) && parameterValueMap[sysv] != null)
                    {
                        value = parameterValueMap[sysv];
                    }
                    break;
                }
            }
            else
            {
                // An unregistered name yields null, replacing whatever the base call returned.
                value = null;
            }

            return value;
        }

        /// <summary>
        /// システム変数を設定します。
        /// </summary>
        /// <param name="value">設定する値</param>
        /// <param name="option">変数固有情報</param>
        public override void SetValue(object value, string option)
        {
            // The base call runs first, so it takes effect even if parseOption then throws for an
            // absent LaneNo.
            base.SetValue(value, option);

            string lineName;
            Byte moduleNo;
            Byte laneNo;
            SystemVariableInfo sysv;

            parseOption(option, out lineName, out moduleNo, out laneNo);
            parseName(Name, out sysv);

            if (systemVariableMap.ContainsKey(sysv))
            {
                switch((int)systemVariableMap[sysv])
                {
                // -- 製品パートナー プロパティ --
                case (int)SystemVariableID.PartnerValue:
                    // Writes to PartnerValue are accepted but not stored, so GetValue keeps
                    // reporting 0 for it.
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
                    // This writes into the shared value map, so the new value is visible to every
                    // variable instance that reads the same key.
                    parameterValueMap[sysv] = value;
                    break;
                // Unlike GetValue, an ID outside the enum is not stored here, so such an entry can
                // be read but never changed through SetValue.
                default:
                    break;
                }
            }
        }

        /// <summary>
        /// ModuleNo defaults to 0 when absent. Convert.ToByte throws FormatException for
        /// non-numeric text and OverflowException above 255, so a LaneNo of 300 fails.
        /// </summary>
        private static void parseOption(string option, out string lineName, out Byte moduleNo, out Byte laneNo)
        {
            OptionStringParser parser = new OptionStringParser(option);
            if (!parser.ContainsKey("LaneNo"))
            {
                throw new ArgumentException("LaneNo Option is not contained.");
            }
            lineName = parser["LineName"];
            moduleNo = parser.ContainsKey("ModuleNo") ? Convert.ToByte(parser["ModuleNo"]) : (Byte)0;
            laneNo = Convert.ToByte(parser["LaneNo"]);
        }

        /// <summary>
        /// The key combines the parent object type from GetObjectType with the variable's Name;
        /// GetObjectType throws InvalidOperationException for an unrecognised parent.
        /// </summary>
        private void parseName(string name, out SystemVariableInfo sysv)
        {
            sysv = new SystemVariableInfo(GetObjectType(), name);
        }
    }
}
