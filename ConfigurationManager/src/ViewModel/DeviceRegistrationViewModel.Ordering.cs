/*
 * Renames a recorder's child devices, sorts the device tree and opens a find window. Renaming
 * reads the new name and the three checkboxes from the rename popup. It then sets that name on the
 * original selected unit, gives each checked camera, sensor or relay child under the recorder a
 * numbered version of it, and sends all those units in one device-info request. Sorting replaces
 * each top-level node's children with a sorted copy.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;

#endregion

namespace ConfigurationManager.ViewModel
{
    public partial class DeviceRegistrationViewModel : ConfigViewModel
    {
        void RequestRenameCameras(Message message)
        {
            // The payload is only checked for null; the new name comes from the popup, not the
            // message.
            if (message == null || message.Payload == null) return;
            string strName = RenameSetupPopup.NameToReplace;
            bool checkedForCameras = RenameSetupPopup.CheckedForChangeCameras;
            bool checkedForSensors = RenameSetupPopup.CheckedForChangeSensors;
            bool checkedForAlarms = RenameSetupPopup.CheckedForChangeAlarms;
            // Only a selected recorder is renamed; any other unit type leaves everything
            // unchanged.
            if (SelectedUnit.UnitType == typeof(Recorder))
            {
                List<UnitModel> linearDevices = new List<UnitModel>();

                List<BaseObj> addingUnits = new List<BaseObj>();
                // The selected recorder's node is looked up under its parent in the tree, and if
                // either lookup fails nothing is renamed or sent.
                var parentNode = devices.FirstOrDefault(x => ((UnitModel)x).UID == selectedUnit.ParentUuid);
                if (parentNode == null) return;
                EnhancedTreeViewItem parentUnit = parentNode.Children.FirstOrDefault(a => ((UnitModel)a).UID == selectedUnit.UID);
                if (parentUnit == null) return;
                UnitModel selectedOriginalUnit = OriginalSelectedUnit;
                selectedOriginalUnit.Name = strName;
                addingUnits.Add(selectedOriginalUnit.Unit);
                int nChildIndex = 1;
                foreach (UnitModel child in parentUnit.Children.Where(
                    x =>
                    (((UnitModel)x).UnitType == typeof(Camera) && checkedForCameras) ||
                    (((UnitModel)x).UnitType == typeof(Sensor) && checkedForSensors) ||
                    (((UnitModel)x).UnitType == typeof(Relay) && checkedForAlarms)).ToList())
                {
                    // The counter grows only for matched children, in tree order, so base name
                    // "Cam" gives Cam01 through Cam09, then Cam10.
                    if (nChildIndex < 10)
                        child.Name = strName + "0" + nChildIndex++;
                    else
                        child.Name = strName + nChildIndex++;
                    SUB_REQ_TYPE nSubReq = 0;
                    if (child.UnitType == typeof(Camera)) nSubReq = SUB_REQ_TYPE.SUB_SET_CAMERA_INFO;
                    else if (child.UnitType == typeof(Sensor)) nSubReq = SUB_REQ_TYPE.SUB_SET_SENSOR_INFO;
                    else if (child.UnitType == typeof(Relay)) nSubReq = SUB_REQ_TYPE.SUB_SET_RELAY_INFO;
                    addingUnits.Add(child.Unit);
                }
                // The request lists the recorder's unit first, followed by the children in the
                // order they were renamed.
                configMan.RequestCall(REQ_TYPE.REQ_SET_DEVICE_INFO, 0, addingUnits);
            }
        }

        public ICommand OrderByUIDCommand
        {
            // Each read of the property returns a new command object.
            get { return new RelayCommand(OrderByUIDExecute); }
        }

        private void OrderByUIDExecute()
        {
            foreach (var recorder in devices)
            {
                // Only each recorder's direct children are sorted, by creation time and not by
                // UID. Assigning a new collection, rather than sorting in place, replaces the
                // whole child list at once.
                recorder.Children = new ObservableCollection<EnhancedTreeViewItem>(recorder.Children.OrderBy(i => ((UnitModel)i).CreateTime));
            }
        }

        public ICommand OrderByNameCommand
        {
            get { return new RelayCommand(OrderByNameExecute); }
        }

        private void OrderByNameExecute()
        {
            foreach (var recorder in devices)
            {
                // Names are compared with the default string ordering.
                recorder.Children = new ObservableCollection<EnhancedTreeViewItem>(recorder.Children.OrderBy(i => ((UnitModel)i).Name));
            }
        }

        public ICommand FindObjectCommand
        {
            get { return new RelayCommand(FindObjectExcute); }
        }

        private void FindObjectExcute()
        {
            if (findDialog == null)
            {
                findViewModel = new FindObjectViewModel(Devices, this, dialog.GetViewFromViewModel(this));
                findDialog = dialog.ShowWindow(this, findViewModel);
            }
            else
            {
                // Later calls close the open window and show a new one bound to the same view
                // model, so its state carries over.
                findDialog.Close();
                findDialog = dialog.ShowWindow(this, findViewModel);
            }
        }
    }
}
