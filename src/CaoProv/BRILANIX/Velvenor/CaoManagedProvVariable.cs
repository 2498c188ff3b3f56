/*
 * A provider variable whose Name decides its source. A name starting with '@' is a public variable
 * looked up in CaoManagedProvController.systemVariableMap; any other name is non-public and looked
 * up in userVariableMap; both keys also carry the parent's type from GetObjectType.
 * FinalInitialize rejects names absent from the matching map, and each read or write checks again
 * before dispatching. Public reads are answered from fixed values, from the controller's state, or
 * from the message model the controller keeps for the extension's machine. Every other read and
 * every write ends in NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;
using CaoProv.BRILANIX.Velvenor.Model;

namespace CaoProv.BRILANIX.Velvenor
{
    [Serializable]
    [ComVisible(false)]
    public partial class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        #region CaoManagedProvBase abstract メソッド

        /// <summary>
        /// 継承先で固有に行う初期化
        /// </summary>
        /// <param name="bstrName"></param>
        /// <param name="bstrOption"></param>
        /// <param name="parent"></param>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            // 変数名から、見える変数なのかを判定し、公開変数で且つ SystemVariableMap に存在していなければ、例外。
            // 非公開変数で且つ UserVariableMap に存在していなければ、例外。
            // 存在していれば何もしない。
            // どちらといえるのかは、Name プロパティで判定できるので、
            // 値を取得しにいかない段階で、存在をチェックし、例外を発生させる。
            // 上記をしておかないと、いらない変数を作らせて、不正なエラーを発生させることになってしまう。
            if (Name.StartsWith("@"))
            {
                //公開変数
                SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), Name);
                if (CaoManagedProvController.systemVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            else
            {
                //非公開変数
                UserVariableInfo info = new UserVariableInfo(GetObjectType(), Name);
                // Any name without the leading '@', including an empty one, is treated as
                // non-public.
                if (CaoManagedProvController.userVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            // A public name with no entry in systemVariableMap and a non-public name with no entry
            // in userVariableMap both end here, so creation fails with NotImplementedException
            // rather than an argument error.
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// 継承先で固有に行うマネージオブジェクトの開放処理
        /// </summary>
        protected override void DisposeManagedObjects()
        { }

        /// <summary>
        /// 継承先で固有に行うアンマネージオブジェクトの開放処理
        /// </summary>
        protected override void DisposeUnmanagedObjects()
        { }

        #endregion

        #region CaoManagedProvVariableBase 抽象プロパティ

        /// <summary>
        /// 属性を示す整数値。下記を論理和で重ね合わせたもの。
        /// CAO_VARIABLE_READ  = 0x0001 	読込み可
        /// CAO_VARIABLE_WRITE  = 0x0002 	書込み可
        /// CAO_VARIABLE_NONPUBLIC  = 0x0004 	機器内部で使用される変数
        /// CAO_VARIABLE_NONCOPYABLE  = 0x0008 	Copy メソッドによる変数の内容複写不可
        /// CAO_VARIABLE_READ_NOLOCK  = 0x0010 	読込み時にInterlock不要
        /// CAO_VARIABLE_WRITE_NOLOCK  = 0x0020 	書込み時にInterlock不要
        /// CAO_VARIABLE_LOCAL  = 0x0040 	Member（配列）変数以外のLocal変数、 Memberを持たないが、Index使用可能なPointの場合にも用いる。 CaoVariable配列の要素0にセットされる。
        /// </summary>
        public override int Attribute { get { return 0x00; } }
        /// <summary>
        /// Help text is always the empty string.
        /// </summary>
        public override string Help
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// 読出し時刻のマイクロ秒の端数。（ CAO.NET 固有処理）
        /// VB6でCaoPointクラスで定義されているこのプロパティへの取得は、CAO.NETでは未サポートです。
        /// </summary>
        public override int Microsecond { get { throw new NotImplementedException("The method or operation is not implemented."); } }

        /// <summary>
        /// 値
        /// 実数値および整数値は、 1/10000単位の固定小数点形式です。 VisualBASICの場合には、 Cyという 型名を使います。 VisualC++ではCY型が定義されていません。 下記のようなヘッダを使うと良いでしょう。
        /// typedef struct tagCY { #if MAC ULONGLONG int64; #else ULONGLONG int64; #endif } CY;
        /// なお、VC++で取扱う場合は、下記コードにより、倍精度 浮動少数点型への変換を行った後にご利用いただく方が 良いと思われます。
        /// HRESULT  hr = S_OK; CAOCy  cy; double  d; hr = GetValue (&Value ); cy = Value .cyVal; hr = VarR8FromCy (cy , &d );
        /// </summary>
        public override object Value
        {
            get
            {
                object value = null;
                if (Name.StartsWith("@"))
                {
                    //公開変数
                    value = GetSystemVariableValue();
                }
                else
                {
                    //非公開変数
                    value = GetUserVariableValue();
                }
                // The raw result, which is null whenever a case found no data, passes through
                // ManagedCaoProvUtility.ConvertDecimalToCy before it is returned.
                return ManagedCaoProvUtility.ConvertDecimalToCy(value);
            }
            // Both write paths throw NotImplementedException for every parent type, so assigning
            // Value always fails once the name has been rechecked.
            set
            {
                if (Name.StartsWith("@"))
                {
                    //公開変数
                    PutSystemVariableValue(value);
                }
                else
                {
                    //非公開変数
                    PutUserVariableValue(value);
                }
            }
        }

        #endregion

        #region 各変数取得

        /// <summary>
        /// Tests Controller, Task, Robot, Extension and File in that order, and the first match
        /// wins; a null Parent or any other type throws InvalidOperationException.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            if (Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            if (Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            if (Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            if (Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }

            //ここには来ないはず。
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Rebuilds the key from the current parent and Name on each call and throws
        /// NotImplementedException if the controller's map has no entry, repeating the check
        /// FinalInitialize made at creation.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo info = new SystemVariableInfo(GetObjectType(), Name);
            if (!CaoManagedProvController.systemVariableMap.ContainsKey(info))
            {
                //存在しない場合はここにはこないはずである。
                throw new NotImplementedException();
            }
            return info;
        }

        private UserVariableInfo GetUserVariableInfo() 
        {
            UserVariableInfo info = new UserVariableInfo(GetObjectType(), Name);
            // Same existence check as GetSystemVariableInfo, made against userVariableMap with a
            // UserVariableInfo key; a miss throws NotImplementedException.
            if (!CaoManagedProvController.userVariableMap.ContainsKey(info))
            {
                //存在しない場合はここにはこないはずである。
                throw new NotImplementedException();
            }
            return info;
        }

        /// <summary>
        /// 公開変数を取得します。
        /// </summary>
        /// <returns></returns>
        private object GetSystemVariableValue()
        {
            //存在しないときは、ここにくる前にスローされるため、ここには来ないはず。
            SystemVariableInfo info = GetSystemVariableInfo();
            // The name is uppercased before it is matched against the SystemVariableConst values,
            // so a name typed in lower or mixed case selects the same case as its uppercase form.
            string variableName = info.Name.ToUpper();
            // throwFlag marks names or parent types that have no read support; it is checked once
            // after the switch, so every unsupported path ends in the same
            // NotImplementedException.
            bool throwFlag = false;
            // Stays null when a matched case finds no data, so null means supported but nothing
            // held yet, while an unsupported name throws.
            object retValue = null;

            //親オブジェクトごとに必要な情報を取得し、値を取得する。
            switch (info.ParentObject)
            {
                // Controller variables need only the controller itself; no message model is
                // consulted.
                case ParentObjectType.Controller:
                    // The cast holds because GetObjectType returns Controller only when Parent is
                    // a CaoManagedProvController.
                    CaoManagedProvController controller = (CaoManagedProvController)Parent;
                    switch (variableName)
                    {
                        // The maker name is a fixed string and does not depend on the connected
                        // controller.
                        case SystemVariableConst.MAKER_NAME:
                            retValue = "BRILANIX";
                            break;
                        case SystemVariableConst.VERSION:
                            // Reports the executing assembly's version in its four-part
                            // Major.Minor.Build.Revision string form.
                            retValue = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                            break;
                        case SystemVariableConst.ISCONNECTED:
                            retValue = controller.IsConnected;
                            break;
                        case SystemVariableConst.MACHINE_NAME_LIST:
                            // An empty list yields null rather than an empty array.
                            if (controller.MachineNameList.Count != 0)
                            {
                                retValue = controller.MachineNameList.ToArray();
                            }
                            break;
                        // Any other controller-level name sets throwFlag, including names
                        // registered in the map but not handled here.
                        default:
                            throwFlag = true;
                            break;
                    }
                    break;
                case ParentObjectType.Extension:
                    // Extension variables read the controller that owns the extension; the cast
                    // throws InvalidCastException if the extension's parent is not a
                    // CaoManagedProvController.
                    CaoManagedProvExtension extension = (CaoManagedProvExtension)Parent;
                    CaoManagedProvController parentController = (CaoManagedProvController)extension.Parent;
                    // Only the model needed by the matched case is fetched; the others stay null.
                    PCBCHECKOUT2_Model pcbCheckout2Model = null;
                    LOADCOMP_Model loadCompModel = null;
                    PRODSTARTED_Model prodStartedModel = null;
                    FEEDERUSAGE_Model feederUsageModel = null;
                    NOZZLEUSAGE_Model nozzleUsageModel = null;
                    PCBCHECKOUTP_Model pcbCheckoutPModel = null;
                    PRINTCONDITION_Model printConditionModel = null;
                    PRODCOMPLETED2_Model prodCompleted2Model = null;
                    switch (variableName)
                    {
                        #region PcbCheckout2 result

                        case SystemVariableConst.PCBCHECKOUTII_DATAS:
                            // Each case asks the parent controller for the model kept under this
                            // extension's MachineName; when that returns null, the result stays
                            // null.
                            pcbCheckout2Model = parentController.GetPcbCheckout2Model(extension.MachineName);
                            if (pcbCheckout2Model != null)
                            {
                                // Each used-component row adds the value from
                                // GetPickupStatusVariable, so the result is an object array with
                                // one element per row.
                                List<UsedComponents2RowModel> usedComponent2ModelList =
                                    pcbCheckout2Model.UsedComponents2.UsedComponents2RowModelList;
                                List<object> retList = new List<object>();
                                usedComponent2ModelList.ForEach(row =>
                                {
                                    retList.Add(row.GetPickupStatusVariable());
                                });
                                // An empty row list gives null rather than an empty array, as in
                                // the other list-valued cases.
                                if (retList.Count != 0)
                                {
                                    retValue = retList.ToArray();
                                }
                            }
                            break;

                        #endregion

                        #region LoadComp result

                        // LoadComp and ProdStarted each expose only their Time field as a
                        // variable.
                        case SystemVariableConst.LOADCOMP_TIME:
                            loadCompModel = parentController.GetLoadCompModel(extension.MachineName);
                            if (loadCompModel != null)
                            {
                                retValue = loadCompModel.Time;
                            }
                            break;

                        #endregion

                        #region ProdStarted result

                        case SystemVariableConst.PRODSTARTED_TIME:
                            prodStartedModel = parentController.GetProdStartedModel(extension.MachineName);
                            if (prodStartedModel != null)
                            {
                                // For ProdStarted this is the raw text of the message's field 2,
                                // not a parsed DateTime.
                                retValue = prodStartedModel.Time;
                            }
                            break;

                        #endregion

                        #region FeederUsage

                        // Feeder usage follows the same pattern as the nozzle case below: one
                        // element per parsed row from GetPickupCountVariable, and null when there
                        // are no rows.
                        case SystemVariableConst.FEEDERUSAGE_DATAS:
                            feederUsageModel = parentController.GetFeederUsageModel(extension.MachineName);
                            if (feederUsageModel != null)
                            {
                                List<FeederUsageInfo_Model.FeederUsageInfoRow_Model> feederInfoModelList =
                                    feederUsageModel.FeederUsageInfoModel.FeederUsageInfoRowModelList;
                                List<object> retList = new List<object>();
                                feederInfoModelList.ForEach(row =>
                                {
                                    retList.Add(row.GetPickupCountVariable());
                                });
                                if (retList.Count != 0)
                                {
                                    retValue = retList.ToArray();
                                }
                            }
                            break;

                        #endregion

                        #region NozzleUsage result

                        case SystemVariableConst.NOZZLEUSAGE_DATAS:
                            nozzleUsageModel = parentController.GetNozzleUsageModel(extension.MachineName);
                            if (nozzleUsageModel != null)
                            {
                                List<NozzleUsageInfo_Model.NozzleUsageInfoRow_Model> nozzleInfoModelList =
                                    nozzleUsageModel.NozzleUsageInfoModel.NozzleUsageInfoRowModelList;
                                List<object> retList = new List<object>();
                                // Each nozzle row becomes a 13-element array from
                                // GetPickupCountVariable, so two parsed rows give an object[2]
                                // holding two object[13] arrays in column order from NozzleNo to
                                // NoPickup.
                                nozzleInfoModelList.ForEach(row =>
                                {
                                    retList.Add(row.GetPickupCountVariable());
                                });
                                if (retList.Count != 0)
                                {
                                    retValue = retList.ToArray();
                                }
                            }
                            break;

                        #endregion

                        #region PcbCheckoutP result

                        case SystemVariableConst.TEMPERATURE:
                            // Each PcbCheckoutP case fetches the model again instead of sharing
                            // one lookup, so every field read is a separate call to the
                            // controller.
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.Temperature;
                            }
                            break;

                        case SystemVariableConst.SCREENID:
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.ScreenID;
                            }
                            break;

                        case SystemVariableConst.PANEL_OFFSET_AMOUNT_X:
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.PanelOffsetAmountX;
                            }
                            break;

                        case SystemVariableConst.PANEL_OFFSET_AMOUNT_Y:
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.PanelOffsetAmountY;
                            }
                            break;

                        case SystemVariableConst.PANEL_OFFSET_AMOUNT_Q:
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.PanelOffsetAmountQ;
                            }
                            break;

                        case SystemVariableConst.SOLDERID:
                            pcbCheckoutPModel = parentController.GetPcbcheckoutPModel(extension.MachineName);
                            if (pcbCheckoutPModel != null)
                            {
                                retValue = pcbCheckoutPModel.SolderID;
                            }
                            break;

                        #endregion

                        #region PrintCondition result

                        case SystemVariableConst.PRINTSPEED_DATAS:
                            printConditionModel = parentController.GetPrintConditionModel(extension.MachineName);
                            if (printConditionModel != null)
                            {
                                // Print speed and snap-off speed come from separate row lists of
                                // the same print-condition model; each row adds the array from
                                // GetPropertyVariables.
                                List<UsedPrintRow_Model> usedPrintList = printConditionModel.UsedPrintModel.UsedPrintRowList;
                                List<object> retList = new List<object>();
                                usedPrintList.ForEach(row =>
                                {
                                    retList.Add(row.GetPropertyVariables());
                                });
                                if (retList.Count != 0)
                                {
                                    retValue = retList.ToArray();
                                }
                            }
                            break;

                        case SystemVariableConst.SNAPOFFSPEED_DATAS:
                            printConditionModel = parentController.GetPrintConditionModel(extension.MachineName);
                            if (printConditionModel != null)
                            {
                                List<UsedSnapOffRow_Model> usedSnapOffList = printConditionModel.UsedSnapOffModel.UsedSnapOffRowList;
                                List<object> retList = new List<object>();
                                usedSnapOffList.ForEach(row =>
                                {
                                    retList.Add(row.GetPropertyVariables());
                                });
                                if (retList.Count != 0)
                                {
                                    retValue = retList.ToArray();
                                }
                            }
                            break;

                        #endregion

                        #region ProdCompleted2

                        // CycleTime and PanelNo both come from the ProdCompleted2 model, and each
                        // case fetches that model separately.
                        case SystemVariableConst.CYCLETIME:
                            prodCompleted2Model = parentController.GetProdCompleted2Model(extension.MachineName);
                            if (prodCompleted2Model != null)
                            {
                                retValue = prodCompleted2Model.CycleTime;
                            }
                            break;

                        case SystemVariableConst.PANELNO:
                            prodCompleted2Model = parentController.GetProdCompleted2Model(extension.MachineName);
                            if (prodCompleted2Model != null)
                            {
                                retValue = prodCompleted2Model.PanelNo;
                            }
                            break;

                        #endregion
                        // An unknown extension name is only flagged here; it becomes
                        // NotImplementedException after the switch.
                        default:
                            throwFlag = true;
                            break;
                    }
                    break;
                // File, Robot and Task parents have no readable public variables, so any such read
                // throws.
                case ParentObjectType.File:
                    throwFlag = true;
                    break;
                case ParentObjectType.Robot:
                    throwFlag = true;
                    break;
                case ParentObjectType.Task:
                    throwFlag = true;
                    break;
                // The default covers any ParentObjectType value outside the five named ones.
                default:
                    throwFlag = true;
                    break;
            }

            if (throwFlag)
            {
                throw new NotImplementedException();
            }
            return retValue;
        }

        /// <summary>
        /// 非公開変数を取得します。
        /// </summary>
        /// <returns></returns>
        private object GetUserVariableValue()
        {
            //存在しないときは、ここにくる前にスローされるため、ここに来ないはず。
            UserVariableInfo info = GetUserVariableInfo();
            // Every parent type sets the flag below, so reading a non-public variable always
            // throws NotImplementedException once GetUserVariableInfo has found the name.
            bool throwFlag = false;
            object retValue = null;

            //親オブジェクトごとに必要な情報を取得し、値を取得する。
            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    throwFlag = true;
                    break;
                case ParentObjectType.Extension:
                    throwFlag = true;
                    break;
                case ParentObjectType.File:
                    throwFlag = true;
                    break;
                case ParentObjectType.Robot:
                    throwFlag = true;
                    break;
                case ParentObjectType.Task:
                    throwFlag = true;
                    break;
                default:
                    throwFlag = true;
                    break;
            }

            if (throwFlag)
            {
                throw new NotImplementedException();
            }
            return retValue;
        }

        #endregion

        #region 各変数設定

        /// <summary>
        /// 公開変数に値を設定します。
        /// </summary>
        /// <param name="value"></param>
        private void PutSystemVariableValue(object value)
        {
            // The lookup runs first, so an unregistered name throws from GetSystemVariableInfo
            // before the switch; a registered one throws here for every parent type.
            SystemVariableInfo info = GetSystemVariableInfo();
            bool throwFlag = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    throwFlag = true;
                    break;
                case ParentObjectType.Extension:
                    throwFlag = true;
                    break;
                case ParentObjectType.File:
                    throwFlag = true;
                    break;
                case ParentObjectType.Robot:
                    throwFlag = true;
                    break;
                case ParentObjectType.Task:
                    throwFlag = true;
                    break;
                default:
                    throwFlag = true;
                    break;
            }

            if (throwFlag)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 非公開変数に値を設定します。
        /// </summary>
        /// <param name="value"></param>
        private void PutUserVariableValue(object value)
        {
            // Same order as PutSystemVariableValue: the name is validated against userVariableMap,
            // then every parent type leads to NotImplementedException.
            UserVariableInfo info = GetUserVariableInfo();
            bool throwFlag = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    throwFlag = true;
                    break;
                case ParentObjectType.Extension:
                    throwFlag = true;
                    break;
                case ParentObjectType.File:
                    throwFlag = true;
                    break;
                case ParentObjectType.Robot:
                    throwFlag = true;
                    break;
                case ParentObjectType.Task:
                    throwFlag = true;
                    break;
                default:
                    throwFlag = true;
                    break;
            }

            if (throwFlag)
            {
                throw new NotImplementedException();
            }
        }


        #endregion
    }
}
