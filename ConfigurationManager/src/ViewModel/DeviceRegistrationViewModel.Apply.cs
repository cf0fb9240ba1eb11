namespace ConfigurationManager.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using CommonLib;
    using CommonLib.Channels;
    using ConfigurationManager.Infrastructure;
    using ConfigurationManager.Infrastructure.Localization;
    using ConfigurationManager.Interface;
    using ConfigurationManager.Model;

    public partial class DeviceRegistrationViewModel : ConfigViewModel
    {
        private readonly VariableDeviceViewModel variableDeviceViewModel = new VariableDeviceViewModel();

        /// <summary>
        /// Sends the edit of the selected recorder or camera, and keeps it as the details a failed
        /// edit is sent again with (once: isDiscard is cleared for each new edit).
        /// </summary>
        public ICommand ApplyCommand
        {
            get { return new RelayCommand(ApplyExecute); }
        }

        private void ApplyExecute()
        {
            if (SelectedUnit == null)
                return;
            isDiscard = false;
            if (SelectedUnit.UnitType == typeof(Recorder))
            {
                ReqDeviceInfo = (Recorder)SelectedUnit.Unit;
                configMan.RequestCall(REQ_TYPE.EDIT_UNITS, SUB_REQ_TYPE.EDIT_DEVICE_INFO, new List<BaseObj>() { ReqDeviceInfo });
            }
            else if (SelectedUnit.UnitType == typeof(Camera))
            {
                ReqCameraInfo = (Camera)SelectedUnit.Unit;
                configMan.RequestCall(REQ_TYPE.EDIT_UNITS, SUB_REQ_TYPE.EDIT_CAMERA_INFO, new List<BaseObj>() { ReqCameraInfo });
            }
        }

        /// <summary>
        /// The rename button (IsVisibleRenameCamerasButton): opens the rename popup, whose OK
        /// sends "RenameCameras".
        /// </summary>
        public ICommand PopRenameCamerasCommand
        {
            get { return new RelayCommand(PopRenameCamerasExecute); }
        }

        private void PopRenameCamerasExecute()
        {
            if (RenameSetupPopup == null)
                RenameSetupPopup = new RenameCamerasPopUpViewModel();
            dialog.ShowDialog(this, RenameSetupPopup);
        }

        /// <summary>
        /// Units the server changed: their nodes show them (the name the option gives).
        /// </summary>
        private void OnUpdateUnitList(Message message)
        {
            foreach (BaseObj unit in (IEnumerable<BaseObj>)message.Payload)
            {
                List<UnitModel> models;
                if (linearDevices != null && linearDevices.TryGetValue(unit.Uuid, out models))
                {
                    foreach (UnitModel model in models)
                        model.Update(unit);
                }
            }
        }

        private void ResGetMGDDNSIPAddr(Message message)
        {
            SelectedViewModel?.RefreshDeviceStatus();
        }

        /// <summary>
        /// An address asked for an IP install of a device (or of a media server's camera) came in.
        /// </summary>
        private void ResGetIPAddrForModify(Message message)
        {
            m_IPInstallResCnt++;
            SelectedViewModel?.RefreshDeviceStatus();
        }

        private void ResGetIPAddrForMSCameraModify(Message message)
        {
            ResGetIPAddrForModify(message);
        }

        private void OnChangeLanguage(Message message)
        {
            RaisePropertyChanged("Title");
        }

        private void PopEmptyDeviceInRegisteredPortExecute()
        {
            OneBtnMessageViewModel viewModel = new OneBtnMessageViewModel();
            viewModel.Message = (string)TranslationManager.Instance.Translate("IDS_CMS_EMPTY_DEVICE_IN_REGISTERED_PORT");
            viewModel.MessageType = IMAGE_TYPE.WARNING_ICON;
            dialog.ShowDialog(this, viewModel);
        }

        /// <summary>
        /// Devices taken off the tree: each is listed (uuid and name) in the caller's list.
        /// </summary>
        private class VariableDeviceViewModel
        {
            public void Remove(string uid, Device device, Dictionary<Guid, string> list)
            {
                list[device.Uuid] = device.Name;
            }
        }
    }
}
