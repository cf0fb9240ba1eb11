/*
 * Handles the device-option commands and the server responses for the device registration screen.
 * For a selected TransactionServer it builds an HTTPS web-setup address from its public address,
 * HTTPS port and a hex string made from its Uuid, then starts the browser whose path is read from
 * the registry. OnResponse takes each RequestObj reply. It rebuilds SelectedUnit from configMan
 * and blanks the stored recorder or camera password. It stops the loading indicators, passes the
 * reply to PopDeviceStatus, requests the MS system settings and shows save results.
 * PopDeviceStatus turns result codes into localized messages and may ask the user whether to go
 * on. It can resend ReqDeviceInfo or ReqCameraInfo, after which the shared isDiscard field keeps
 * later failures from marking another resend by the password rule. The remaining handlers react to
 * messenger messages about the device-name option, media gateway moves, the loading flag and DDNS
 * tests.
 */
namespace ConfigurationManager.ViewModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using CommonLib;
    using CommonLib.Channels;
    using CommonLib.Control;

    using ConfigurationManager.Infrastructure;
    using ConfigurationManager.Infrastructure.Localization;
    using ConfigurationManager.Interface;
    using ConfigurationManager.Model;

    using LogLib;

    using Unity;

    using System.Security.Cryptography;
    using System.Text;

    public partial class DeviceRegistrationViewModel : ConfigViewModel
    {
        #region # Property

        /// <summary>
        /// Each read of this property builds a new RelayCommand bound to PopTSDeviceSetupExecute;
        /// nothing is cached between reads.
        /// </summary>
        public ICommand PopTSDeviceSetupCommand
        {
            get
            {
                return new RelayCommand(PopTSDeviceSetupExecute);
            }
        }

        /// <summary>
        /// With no selection it only shows a warning dialog. Otherwise SelectedUnit.Unit is cast to
        /// TransactionServer, so the cast throws InvalidCastException when the selected unit is any
        /// other type.
        /// </summary>
        private void PopTSDeviceSetupExecute()
        {
            if(this.selectedUnit == null)
            {
                var viewModel = new OneBtnMessageViewModel();
                viewModel.Message = (string)TranslationManager.Instance.Translate("IDS_CMS_MSG_SELECT_DEVICE");
                viewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                this.dialog.ShowDialog(this, viewModel);
            }
            else
            {
                TransactionServer ts = null;
                ts = (TransactionServer)SelectedUnit.Unit;

                StrongPW ron = new StrongPW();
                // The Uuid text goes through StrongPW.EncryptPW, and the returned bytes become the
                // sessionid value of the address built below.
                byte[] encryptPW = ron.EncryptPW(ts.Uuid.ToString());

                // BitConverter.ToString writes each byte as two uppercase hex digits joined by
                // dashes, so bytes {0x0A, 0x1B} give "0A-1B", and removing the dashes leaves
                // "0A1B".
                string str = BitConverter.ToString(encryptPW);
                str = str.Replace("-", "");

                // The result is whatever GetSystemDefaultBrowser returns, and that includes its
                // "ERROR:" text when the registry read fails.
                string webBrowser = GetSystemDefaultBrowser();

                // 접속 URI 만들기.
                string param = string.Format("https://{0}:{1}/web/index.html?sessionid={2}",
                    ts.NetInfo.GetAddress(ADDRESS_TYPE.PUBLIC),
                    ts.NetInfo.GetPort(ADDRESS_TYPE.HTTPS),
                    str);

                Process.Start(webBrowser, param);
            }
        }

        /// <summary>
        /// Reads the default value of HKEY_CLASSES_ROOT\HTTP\shell\open\command, lowercases it,
        /// strips every double quote and cuts off any arguments after the executable. On any
        /// exception it returns a text starting with "ERROR:" in place of a path. The key is closed
        /// in finally on both paths.
        /// </summary>
        private string GetSystemDefaultBrowser()
        {
            var name = string.Empty;

            Microsoft.Win32.RegistryKey regKey = null;

            try
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);
                // GetValue(null) reads the key's unnamed default value. Removing the quotes lets
                // the later ".exe" search work on the bare path.
                name = regKey.GetValue(null).ToString().ToLower().Replace("" + '\"' + "", "");
                if (!name.EndsWith("exe")) {
                    // LastIndexOf finds the last ".exe", and the +4 keeps those four characters. A
                    // value such as c:\program files\browser\browser.exe -- %1 therefore becomes
                    // c:\program files\browser\browser.exe.
                    name = name.Substring(0, name.LastIndexOf(".exe") + 4);
                }
            }
            catch (Exception ex)
            {
                name = $@"ERROR: An exception of type: {ex.GetType()} occurred in method: {ex.TargetSite} in the following module: {GetType()}";
            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }

            return name;
        }

        /// <summary>
        /// Encodes the text as UTF-8, hashes it with SHA-256 and writes the 32 hash bytes as 64
        /// lowercase hex characters; "{0:x2}" pads each byte, so 0x0a becomes "0a" and not "a".
        /// </summary>
        public static string GetHashSha256_UTF(string src)
        {
            byte[] srcBytes = Encoding.UTF8.GetBytes(src);
            SHA256Managed sha256 = new SHA256Managed();

            byte[] hash = sha256.ComputeHash(srcBytes);

            string result = string.Empty;
            foreach (byte x in hash)
                result += string.Format("{0:x2}", x);

            return result;
        }

        /// <summary>
        /// Encodes the text as UTF-8 and returns it in Base64, so "abc" becomes "YWJj"; a null src
        /// makes Encoding.GetBytes throw ArgumentNullException.
        /// </summary>
        public static string Base64Encode(string src)
        {            
            byte[] srcBytes = Encoding.UTF8.GetBytes(src);
            return Convert.ToBase64String(srcBytes);
        }

        /// <summary>
        /// The command parameter is passed through as the target UIElement. Each read of the
        /// property creates a new RelayCommand.
        /// </summary>
        public ICommand PopDeviceImportExportUpdateCommand
        {
            get
            {
                // 디바이스 import/export
                return new RelayCommand<UIElement>(ui => PopDeviceImportExportUpdateExecute(ui));
            }
        }

        /// <summary>
        /// Does nothing for a null target. Otherwise it resolves a new
        /// DeviceImportExportUpdateViewModel from the application container and assigns this view
        /// model's Devices to it and to its media-server child view model.
        /// </summary>
        private void PopDeviceImportExportUpdateExecute(UIElement targetUI)
        {
            if (targetUI == null)
                return;

            DeviceImportExportUpdateViewModel = App.GetContainer().Resolve<DeviceImportExportUpdateViewModel>();
            DeviceImportExportUpdateViewModel.Devices = Devices;
            DeviceImportExportUpdateViewModel.MediaServerImportExportUpdateViewModel.Devices = Devices;
        }

        /// <summary>
        /// The payload must be a boxed bool; any other payload type makes the unboxing cast throw
        /// InvalidCastException.
        /// </summary>
        private void EvtIsInProgressDevOption(Message message)
        {
            bool IsInProgress = (bool)message.Payload;
            IsInProgressDevOption = IsInProgress;
        }

        #region

        /// <summary>
        /// A reply with an empty m_lstData is dropped before anything else, so no dialog is shown
        /// and the loading indicators are not reset. READER_CONTROL_RES replies show one message
        /// and return early: success text for CMD_SUCCESS and the password-mismatch text for every
        /// other code. All other replies run through the selection refresh, PopDeviceStatus,
        /// ReqGetMSSystemSetting and the save-result dialogs, in that order.
        /// </summary>
        public void OnResponse(Message message)
        {
            // The payload is assumed to be a RequestObj; any other type throws
            // InvalidCastException here.
            RequestObj ResObj = (RequestObj)message.Payload;

            if (ResObj.m_lstData.Count.Equals(0))
                return;
            if (ResObj.m_nCommand == REQ_TYPE.READER_CONTROL_RES)
            {
                string strComplete = "";

                switch (ResObj.m_nResCode)
                {
                    case RES_CODE.CMD_SUCCESS:
                        // 성공
                        strComplete = (string)TranslationManager.Instance.Translate("IDS_CMS_SUCCEED2");
                        break;
                    default:
                        // 실패
                        strComplete = (string)TranslationManager.Instance.Translate("IDS_CMS_POP_NOTMATCH_PW");
                        break;
                }

                // 성공/실패에 따라x 결과 메시지 표시 후 종료
                OneBtnMessageViewModel viewModel = new OneBtnMessageViewModel();
                viewModel.Message = strComplete;
                viewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                dialog.ShowDialog(this, viewModel);
                return;
            }

            // IMPORT/UPDATE 버튼을 위한 코드.
            if (ResObj.m_nCommand == REQ_TYPE.RESP_RECIEVE_UNITS
                || ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS_PWD
                || ResObj.m_nCommand == REQ_TYPE.RESP_RECIEVE_UNITS_UPDATE
                || ResObj.m_nCommand == REQ_TYPE.RESP_RECIEVE_UNITS_IMPORT
                || (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO)
                || (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO))
            {
                // Rebuilds the selection from configMan's current unit with the same UID, so the
                // screen shows the state after the reply, and blanks the stored password. Recorder
                // is matched by exact type, while Camera uses "is" and so also matches types
                // derived from Camera.
                if (SelectedUnit != null)
                {
                    BaseUnit baseUnit = configMan.GetUnitWithUID(SelectedUnit.UID);
                    if (baseUnit != null)
                    {
                        SelectedUnit = new UnitModel(baseUnit);
                        if (baseUnit.GetType() == typeof(Recorder))
                            ((Recorder)SelectedUnit.Unit).NetInfo.m_strPassword = "";
                        else if (baseUnit is Camera)
                            ((Camera)SelectedUnit.Unit).NetInfo.m_strPassword = "";
                    }
                }

                //로딩창 제어
                this.DeviceConnectionInfoViewModel.m_DeviceConnectTimer.Stop();

                // 리코더 장치
                this.DeviceConnectionInfoViewModel.IsDoLoading = false;
                // The connect timer is stopped first, and then the recorder and camera loading
                // flags and the global loading display are all turned off.
                this.CameraConnectionInfoViewModel.MSCameraConnectionInfoViewModel.IsDoLoading = false;
                this.messenger.DoLoading(false);
            }

            // This runs for every reply that reaches this point and not only for the import and
            // update group above.
            this.PopDeviceStatus(ResObj);

            this.ReqGetMSSystemSetting();

            // Every condition pairs EDIT_UNITS with one sub-command. The last one compares the raw
            // sub-command value as an int.
            if (//조회 완료
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DISK_INFO ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_PASSWORD ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.ADD_RECORDER_PLUGIN ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_HOTKEY_INFO ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_MESSANGER_INFO ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.ENGINE_STATUS_CONTROL ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO_OVERWRITE ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && (int)ResObj.m_nSubCommand == 0x2004)
            {
                if (SelectedUnit != null)
                {
                    BaseUnit baseUnit = configMan.GetUnitWithUID(SelectedUnit.UID);
                    if (baseUnit != null)
                    {
                        // The unit's entries are looked up by Uuid in linearDevices. An empty list
                        // returns at once, and then neither the selection change nor the
                        // save-result dialog happens.
                        var list = linearDevices[baseUnit.Uuid];
                        if (list.Count == 0)
                            return;

                        SelectedUnit = list[0];
                        if (baseUnit.GetType() == typeof(Recorder))
                            ((Recorder)SelectedUnit.Unit).NetInfo.m_strPassword = "";
                        else if (baseUnit is Camera)
                            ((Camera)SelectedUnit.Unit).NetInfo.m_strPassword = "";
                    }
                }

                // 저장 명령 결과 메시지
                if (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS)
                {
                    // Overwrite sub-commands show no result dialog here. For the others, a
                    // duplicate hotkey shows a warning and CMD_SUCCESS shows STRING_FINISHED. Any
                    // other result code shows nothing.
                    if (ResObj.m_nSubCommand != SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE &&
                        ResObj.m_nSubCommand != SUB_REQ_TYPE.EDIT_CAMERA_INFO_OVERWRITE)
                    {
                        switch (ResObj.m_nResCode)
                        {
                            case RES_CODE.ERR_DUPLICATE_MESSAGER_HOTKEY:
                                OneBtnMessageViewModel viewModel2 = new OneBtnMessageViewModel();
                                viewModel2.Message = (string)TranslationManager.Instance.Translate("IDS_CMS_DUPLICATE_SHORTCUT_KEY");
                                viewModel2.MessageType = IMAGE_TYPE.WARNING_ICON;
                                dialog.ShowDialog(this, viewModel2);
                                break;

                            case RES_CODE.CMD_SUCCESS:
                                var viewModel3 = new OneBtnMessageViewModel();
                                viewModel3.Message = (string)TranslationManager.Instance.Translate("STRING_FINISHED");
                                viewModel3.MessageType = IMAGE_TYPE.WARNING_ICON;
                                dialog.ShowDialog(this, viewModel3);
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Three flags drive the result. bInputZeroPw marks a failed device or camera edit as one
        /// that can be resent with the stored request object. bMismatch marks a model mismatch on
        /// an overwrite request. bDupOrDiffConn, set for ERR_DUPLICATE_UNIT, blocks any resend. A
        /// matching reply gets a message, and the resend block at the end then sends ReqDeviceInfo
        /// or ReqCameraInfo again when it is allowed.
        /// </summary>
        public void PopDeviceStatus(RequestObj ResObj)
        {
            int nStatus = 0;
            String strErrMsg = "";
            bool bInputZeroPw = false;
            bool bMismatch = false;
            bool bDupOrDiffConn = false;

            CommonLib.Language CommonLanguage = CommonLib.Language.GetInstance();

            // && binds tighter than ||, so this is true for a device or camera info edit under
            // EDIT_UNITS or EDIT_UNITS_PWD with any result, or for ALL_DUPLICATED_NAME on a plugin
            // add or a password edit.
            if ((ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS_PWD || ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS) && (ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO || ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO) ||
                (ResObj.m_nCommand == REQ_TYPE.RESP_RECIEVE_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.ADD_RECORDER_PLUGIN && ResObj.m_nResCode == RES_CODE.ALL_DUPLICATED_NAME) ||
                (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS_PWD && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_PASSWORD && ResObj.m_nResCode == RES_CODE.ALL_DUPLICATED_NAME))
            {
                // Once isDiscard is true, this never sets bInputZeroPw again, so a later failure
                // cannot trigger a resend by this rule, although bMismatch still can.
                if (ResObj.m_nResCode != RES_CODE.CMD_SUCCESS && !isDiscard)
                    bInputZeroPw = true;
            }

            // The first two conditions test only the sub-command, so EDIT_DEVICE_INFO and
            // EDIT_CAMERA_INFO get a message under any command. Replies outside this set get no
            // message and go straight to the resend check.
            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO ||
                ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO ||
                ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS_PWD && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_PASSWORD ||
                (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS_PWD && (int)ResObj.m_nSubCommand == 0x200C) ||
                (ResObj.m_nCommand == REQ_TYPE.RESP_RECIEVE_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.ADD_RECORDER_PLUGIN) ||
                (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE) ||
                (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS && ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO_OVERWRITE))
            {
                // Most codes only choose a localized text. A few also set flags, return early or
                // write a log line.
                switch (ResObj.m_nResCode)
                {
                    case RES_CODE.CMD_SUCCESS:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_CONNECT_SUCCEED");
                        break;
                    case RES_CODE.ERR_DUPLICATE_UNIT:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_DUPLICATED_DEVICE");
                        bDupOrDiffConn = true;
                        break;
                    case RES_CODE.ERR_DUPLICATE_ADDRESS:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_DUPLICATED_ADDRESS");
                        break;
                    case RES_CODE.ERR_DUPLICATE_MAC:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_DUPLICATED_MAC");
                        break;
                    case RES_CODE.ERR_MISMATCH_PASSWORD:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_POP_NOTMATCH_PW");
                        break;
                    case RES_CODE.ERR_UID_IS_ZERO:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_CONFIRM_ID");
                        break;
                    // This code opens its own popup through mainThreadDispatcher and returns, so
                    // no message is shown here and no resend happens.
                    case RES_CODE.ERR_EMPTY_DEVICE_IN_REGISTERED_PORT:
                        // 등록되지 않은 포트에 장비를 연결하였습니다.
                        mainThreadDispatcher.Invoke(new Action(() => {
                            PopEmptyDeviceInRegisteredPortExecute();
                        }), new object[] { });
                        return;
                    case RES_CODE.ERR_NOT_ADMIN:
                    case RES_CODE.ERR_PERMISSION_DENIED:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_ERR_PERMISSION");
                        break;
                    // On an overwrite request the mismatch adds a follow-up notice and marks
                    // bMismatch for a plain resend. On any other request it clears bInputZeroPw,
                    // so no resend happens and the one-button message below is used.
                    case RES_CODE.ERR_DIFFERENT_UNIT_CONNECTION:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MODEL_MISMATCH");
                        if (ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE || ResObj.m_nSubCommand == SUB_REQ_TYPE.EDIT_CAMERA_INFO_OVERWRITE)
                        {
                            strErrMsg += "\n" + CommonLanguage.GetText("IDS_CMS_NOTI_DUPLICATED_DEVICE2");
                            bMismatch = true;
                        }
                        else
                        {
                            bInputZeroPw = false;
                        }
                        break;
                    case RES_CODE.ERR_NETWORK:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_ERR_NETWORK");
                        break;
                    case RES_CODE.ERR_CONNECT_FAIL:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_CONNECTION");
                        break;
                    case RES_CODE.ERR_CAN_NOT_CONNECT:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_CONNECTION");
                        break;
                    case RES_CODE.ERR_LOGIN_USER_FULL:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_LOGIN_USER_FULL");
                        break;
                    case RES_CODE.ERR_NO_RESOURCE:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_NO_RES");
                        break;
                    case RES_CODE.ERR_FAIL_TO_CONNECTION:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_CONNECTION") + " - " + CommonLanguage.GetText("IDS_CMS_SERVER");
                        break;
                    case RES_CODE.ERR_PORT:
                        strErrMsg = (string)TranslationManager.Instance.Translate("IDS_CMS_MSG_CONFIRM_PORT");
                        break;
                    case RES_CODE.ERR_INVALID_NAME:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_INVALID_RANGE");
                        break;
                    case RES_CODE.ERR_INVALID_MAC:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_ERR_MAC");
                        break;
                    case RES_CODE.ALL_DUPLICATED_NAME:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_NOTI_DUPLICATED_DEVICE1");
                        break;
                    case RES_CODE.ERR_LOGIN:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_ERR_LOGIN");
                        break;
                    case RES_CODE.ERR_VERSION_INCOMPATIBLE:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_ERR_VERSION_INCOMPATIBLE");
                        break;
                    case RES_CODE.ERR_DDNS:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_ERR_DDNS");
                        break;
                    case RES_CODE.ERR_LOGIN_TIME_MISMATCH:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_CONNECTION");
                        LogManager.OutputDebugString(4, this, "Res ERR_LOGIN_TIME_MISMATCH", SUB_LOG_TYPE.NONE);
                        break;
                    case RES_CODE.ERR_FAIL_LOGIN_3TIMES:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_LOGIN_3TIMES");
                        break;
                    case RES_CODE.ERR_ANOTHER_MG:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_ANOTHER_MG");
                        break;
                    case RES_CODE.ERR_NOT_SUPPORT_PROTOCOL:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_NOTSUPPORT_PROTOCOL");
                        break;
                    // An unknown error only writes a debug log line and returns, with no dialog
                    // and no resend.
                    case RES_CODE.ERR_UNKNOWN:
                        LogManager.OutputDebugString(4, this, "Res ERR_UNKNOWN", SUB_LOG_TYPE.NONE);
                        return;
                    // The enum name of the code is added straight after the text with no
                    // separator, for example the failure text followed by the code's name.
                    default:
                        strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_FAIL_CONNECTION") + ResObj.m_nResCode.ToString();
                        break;
                }

                // A single warning is shown when the failure does not allow a resend, or when the
                // code is a model mismatch or a duplicate unit. For example, ERR_NETWORK on
                // EDIT_DEVICE_INFO with isDiscard false sets bInputZeroPw and goes to the else
                // branch, but ERR_DUPLICATE_UNIT always lands here, and bDupOrDiffConn later
                // blocks the resend.
                if (!bInputZeroPw || (ResObj.m_nResCode == RES_CODE.ERR_DIFFERENT_UNIT_CONNECTION) || (ResObj.m_nResCode == RES_CODE.ERR_DUPLICATE_UNIT))
                {
                    // connection 실패 시 또는 ip 포트 실패 시
                    var userConfirmMessageViewModel = new OneBtnMessageViewModel();
                    userConfirmMessageViewModel.Message = strErrMsg;
                    userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                    dialog.ShowDialog(this, userConfirmMessageViewModel);
                }
                else
                {
                    // connection 실패 및 비밀번호 틀릴 시
                    if (ResObj.m_nResCode == RES_CODE.ALL_DUPLICATED_NAME)
                    {
                        // Index 0 is read without a count check. When called from OnResponse the
                        // list is known to be non-empty, because empty replies return there first.
                        if (SelectedUnit.UnitType == typeof(Recorder))
                        {
                            // recorder가 변경되었는지 체크 후 변경되었다 알림.
                            if (ResObj.m_lstData[0] is Recorder == false)
                            {
                                var userConfirmMessageViewModel = new OneBtnMessageViewModel();
                                strErrMsg = strErrMsg + "\n" + string.Format("Response m_lstData[0] is not Recorder - type error {0}", ResObj.m_lstData[0].GetType());
                                userConfirmMessageViewModel.Message = strErrMsg;
                                userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                dialog.ShowDialog(this, userConfirmMessageViewModel);
                                return;
                            }
                            // A duplicate only shows the notice and then falls through to the
                            // resend block, because bInputZeroPw is still set.
                            bool bIsDuplicatedDevice = configMan.IsDuplicatedDevice((Recorder)ResObj.m_lstData[0]);
                            if (bIsDuplicatedDevice)
                            {
                                // already same device exists. check disabled status of old one.
                                var userConfirmMessageViewModel = new OneBtnMessageViewModel();
                                strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_NOTI_DUPLICATED_DEVICE2");
                                userConfirmMessageViewModel.Message = strErrMsg;
                                userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                dialog.ShowDialog(this, userConfirmMessageViewModel);
                            }
                            else
                            {
                                // not existing same device, so start to modify new one.
                                var userConfirmMessageViewModel = new TwoBtnMessageViewModel();
                                strErrMsg += CommonLanguage.GetText("IDS_CMS_NOTI_CHANGE_DEVICE1");  // 장치가 변경되었습니다.\n계속 진행하시겠습니까?
                                strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_NOTI_CHANGE_DEVICE2"); //'계속 진행' 하실 경우 설정하신 정보가 초기화 됩니다.\n설정변경을 원하시면 취소 후 다시 진행 바랍니다.
                                userConfirmMessageViewModel.Message = strErrMsg;
                                userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                // A false result falls through to the resend of ReqDeviceInfo
                                // below. A true result asks configMan to overwrite with the
                                // recorder from the reply and returns, so no resend happens.
                                if (!dialog.ShowDialog(this, userConfirmMessageViewModel).Value)
                                {
                                    // keep processing.
                                }
                                else
                                {
                                    configMan.RequestCall(REQ_TYPE.EDIT_UNITS, SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE, new List<BaseObj>() { ResObj.m_lstData[0] });
                                    return;
                                }
                            }
                        }
                        else if (SelectedUnit.UnitType == typeof(Camera))
                        {
                            // This mirrors the recorder branch for cameras, using
                            // IsDuplicatedCamera and the camera overwrite sub-command.
                            if (ResObj.m_lstData[0] is Camera == false)
                            {
                                var userConfirmMessageViewModel = new OneBtnMessageViewModel();
                                strErrMsg = strErrMsg + "\n" + string.Format("Response m_lstData[0] is not Camera - type error {0}", ResObj.m_lstData[0].GetType());
                                userConfirmMessageViewModel.Message = strErrMsg;
                                userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                dialog.ShowDialog(this, userConfirmMessageViewModel);
                                return;
                            }
                            bool bIsDuplicatedDevice = configMan.IsDuplicatedCamera((Camera)ResObj.m_lstData[0]);
                            if (bIsDuplicatedDevice)
                            {
                                // already same device exists. check disabled status of old one.
                                var userConfirmMessageViewModel = new OneBtnMessageViewModel();
                                // Under EDIT_UNITS the duplicate notice is shown and processing
                                // falls through to the resend. Under any other command only the
                                // duplicated-device text is shown, and the method returns without
                                // a resend.
                                if (ResObj.m_nCommand == REQ_TYPE.EDIT_UNITS)
                                {
                                    strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_NOTI_DUPLICATED_DEVICE2");
                                    userConfirmMessageViewModel.Message = strErrMsg;
                                    userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                    dialog.ShowDialog(this, userConfirmMessageViewModel);
                                }
                                else
                                {
                                    strErrMsg = CommonLanguage.GetText("IDS_CMS_MSG_DUPLICATED_DEVICE");
                                    userConfirmMessageViewModel.Message = strErrMsg;
                                    userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                    dialog.ShowDialog(this, userConfirmMessageViewModel);
                                    return;
                                }
                            }
                            else
                            {
                                // not existing same device, so start to modify new one.
                                var userConfirmMessageViewModel = new TwoBtnMessageViewModel();
                                strErrMsg += CommonLanguage.GetText("IDS_CMS_NOTI_CHANGE_DEVICE1");  // 장치가 변경되었습니다.\n계속 진행하시겠습니까?
                                strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_NOTI_CHANGE_DEVICE2"); //'계속 진행' 하실 경우 설정하신 정보가 초기화 됩니다.\n설정변경을 원하시면 취소 후 다시 진행 바랍니다.
                                userConfirmMessageViewModel.Message = strErrMsg;
                                userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
                                // A false result falls through to the resend of ReqCameraInfo. A
                                // true result sends the camera overwrite with the reply's camera
                                // and returns.
                                if (!dialog.ShowDialog(this, userConfirmMessageViewModel).Value)
                                {
                                    // keep processing.
                                }
                                else
                                {
                                    configMan.RequestCall(REQ_TYPE.EDIT_UNITS, SUB_REQ_TYPE.EDIT_CAMERA_INFO_OVERWRITE, new List<BaseObj>() { ResObj.m_lstData[0] });
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // ask to user whether to connect or not.
                        var userConfirmMessageViewModel = new TwoBtnMessageViewModel();
                        strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_POP_CONTINUOUSLY_CONNECT"); // 연결 정보와 경고 정보가 일치하지 않습니다.\n계속해서 연결하시겠습니까?
                        strErrMsg = strErrMsg + "\n" + CommonLanguage.GetText("IDS_CMS_MSG_CONTINUE"); // 계속하시겠습니까?

                        userConfirmMessageViewModel.Message = strErrMsg;
                        userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;

                        // A false result goes on to the resend below, and a true result returns
                        // without resending anything.
                        if (!dialog.ShowDialog(this, userConfirmMessageViewModel).Value)
                        {
                            // keep processing.
                        }
                        else
                        {
                            // delete processing.
                            return;
                        }
                    }
                }
            }
            // SelectedUnit is dereferenced with no null check, and every unit that is not exactly
            // a Recorder is treated as a camera. bMismatch resends the plain edit sub-command
            // under the reply's command. bInputZeroPw alone resends the reply's own command and
            // sub-command.
            if (!bDupOrDiffConn && (bInputZeroPw || bMismatch))
            {
                if (SelectedUnit.UnitType == typeof(Recorder))
                {
                    // A disabled or deleted request object is enabled again before it is resent.
                    if (ReqDeviceInfo.Disable || ReqDeviceInfo.Status == ENTITY_STATUS.DELETED)
                        ReqDeviceInfo.Disable = false;

                    if (bMismatch)
                        configMan.RequestCall(ResObj.m_nCommand, SUB_REQ_TYPE.EDIT_DEVICE_INFO, new List<BaseObj>() { ReqDeviceInfo });
                    else if (bInputZeroPw)
                        configMan.RequestCall(ResObj.m_nCommand, ResObj.m_nSubCommand, new List<BaseObj>() { ReqDeviceInfo });

                    // The selection is replaced by the request object only when its UID matches,
                    // so a different selected unit is left alone.
                    if (SelectedUnit.UID == ReqDeviceInfo.Uuid)
                        SelectedUnit = new UnitModel(ReqDeviceInfo);
                }
                else
                {
                    if (ReqCameraInfo.Disable || ReqCameraInfo.Status == ENTITY_STATUS.DELETED)
                        ReqCameraInfo.Disable = false;

                    if (bMismatch)
                        configMan.RequestCall(ResObj.m_nCommand, SUB_REQ_TYPE.EDIT_CAMERA_INFO, new List<BaseObj>() { ReqCameraInfo });
                    else if (bInputZeroPw)
                        configMan.RequestCall(ResObj.m_nCommand, ResObj.m_nSubCommand, new List<BaseObj>() { ReqCameraInfo });

                    if (SelectedUnit.UID == ReqCameraInfo.Uuid)
                        SelectedUnit = new UnitModel(ReqCameraInfo);
                }
                // From now on, failures no longer set bInputZeroPw. A later mismatch on an
                // overwrite request can still lead to a resend.
                isDiscard = true;
            }
        }

        /// <summary>
        /// Refreshes the device and camera names of every entry in Devices, recomputes
        /// IsCanChangeName, and then copies NameWithoutIP back from OriginalSelectedUnit when both
        /// units exist.
        /// </summary>
        private void OnChangeUseDeviceNameOption(Message obj)
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                CMCommUtil.RefreshDeviceAndCameraName((UnitModel)Devices[i]);
            }

            DetermineNameCanBeChangedOrNot();

            if (SelectedUnit != null && OriginalSelectedUnit != null)
                SelectedUnit.NameWithoutIP = OriginalSelectedUnit.NameWithoutIP;
        }

        /// <summary>
        /// With no selection the name is locked. When the device-name option is on, recorders and
        /// cameras are locked and every other unit type stays editable. When the option is off,
        /// every unit is editable.
        /// </summary>
        private void DetermineNameCanBeChangedOrNot()
        {
            if (selectedUnit == null)
                IsCanChangeName = false;
            else if (App.GetUseDeviceName())
            {
                if (selectedUnit.UnitType == typeof(Recorder) || selectedUnit.UnitType == typeof(Camera))
                    IsCanChangeName = false;
                else
                    IsCanChangeName = true;
            }
            else
            {
                IsCanChangeName = true;
            }
        }

        /// <summary>
        /// Asks whether to move to another MG and reports the choice through
        /// messenger.ResCheckPopChangeMediaGateway. Only a true dialog result sends true.
        /// </summary>
        private void ReqCheckPopChangeMediaGateway(Message message)
        {
            var userConfirmMessageViewModel = new TwoBtnMessageViewModel();
            userConfirmMessageViewModel.Message = (string)TranslationManager.Instance.Translate("IDS_CMS_MOVE_OTHER_MG");
            userConfirmMessageViewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
            if (!dialog.ShowDialog(this, userConfirmMessageViewModel).Value)
            {
                // unchange mg.
                messenger.ResCheckPopChangeMediaGateway(false);
                return;
            }

            messenger.ResCheckPopChangeMediaGateway(true);
        }

        /// <summary>
        /// The payload must be a ChangeMediagatewayInfo. It is sent as READER_CHANGE with
        /// RESTART_RECORDER_INFO, and then the loading display is turned on.
        /// </summary>
        private void RequestChangeMediaGateway(Message message)
        {
            ChangeMediagatewayInfo changeMG = (ChangeMediagatewayInfo)message.Payload;
            configMan.RequestCall(REQ_TYPE.READER_CHANGE, SUB_REQ_TYPE.RESTART_RECORDER_INFO, new List<BaseObj>() { changeMG });
            messenger.DoLoading(true);
        }

        private void ResChangeMGInfo(Message message)
        {
        }

        /// <summary>
        /// Acts only when the selected unit in SelectedViewModel is a MediaGatewayModel with a
        /// BaseUnit. If DDNS is unchecked the status is cleared whatever the test result; otherwise
        /// the success or failure text is shown based on m_bStatus.
        /// </summary>
        private void EvtDDNSTest(Message message)
        {
            if (SelectedViewModel.SelectedUnit != null && SelectedViewModel.SelectedUnit.BaseUnit != null && SelectedViewModel.SelectedUnit is MediaGatewayModel)
            {
                DdnsTest stDdnsTest;
                stDdnsTest = (DdnsTest)message.Payload;
                if (((MediaGatewayModel)SelectedViewModel.SelectedUnit).IsCheckedDDNS == false)
                {
                    ((MediaGatewayModel)SelectedViewModel.SelectedUnit).DDNSStatus = "";
                }
                else if (stDdnsTest.m_bStatus == true)
                {
                    ((MediaGatewayModel)SelectedViewModel.SelectedUnit).DDNSStatus = (string)TranslationManager.Instance.Translate("IDS_CMS_SUCCEED");
                }
                else
                {
                    ((MediaGatewayModel)SelectedViewModel.SelectedUnit).DDNSStatus = (string)TranslationManager.Instance.Translate("IDS_CMS_FAILURE");
                }
            }
        }

        #endregion
    }
}
