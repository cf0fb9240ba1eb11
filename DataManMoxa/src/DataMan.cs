/*
 * Keeps one MoxaDevice per connection ID and relays each device's Event and Response through its
 * own events of the same names. Subscribers therefore watch every device through one pair of
 * events and tell them apart by the first argument, which carries the device's connectionID.
 * Connect registers and wires a device before connecting it, and Disconnect stops it, drops it
 * from the list and unwires it. GetMoxaDevice and AlarmOutControl forward to the device and do
 * nothing for an unknown ID. Handlers run synchronously on whichever thread raised the device
 * event: the caller's, the device's polling thread or its reconnect timer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;

using DataManMoxa.EventArgs;
using DataManMoxa.Enumerations;
using DataManMoxa.DataStructure;

namespace DataManMoxa
{
    public sealed class DataMan
    {
        public delegate void DeviceEventSink(int serverGroupID, DeviceEventArgs e);

        public event DeviceEventSink Event = null;
        public event DeviceEventSink Response = null;

        private List<MoxaDevice> deviceList = new List<MoxaDevice>();

        /// <summary>
        /// Returns early when nothing is subscribed, because invoking a null delegate would throw;
        /// the serverGroupID received here is the device's connectionID.
        /// </summary>
        public void OnEvent(int serverGroupID, DeviceEventArgs e)
        {
            if (Event == null)
            {
                return;
            }

            BeginFireDeviceEvent(Event, serverGroupID, e);
        }
        public void OnResponse(int serverGroupID, DeviceEventArgs e)
        {
            if (Response == null)
            {
                return;
            }

            BeginFireDeviceEvent(Response, serverGroupID, e);
        }

        /// <summary>
        /// Invokes every subscriber synchronously on the raising thread and lets their exceptions
        /// propagate to it.
        /// </summary>
        private void BeginFireDeviceEvent(DeviceEventSink dels, int serverGroupID, DeviceEventArgs e)
        {
            dels.Invoke(serverGroupID, e);
        }

        private void EndFireDeviceEvent(IAsyncResult ar)
        {
            try
            {
                DeviceEventSink dels = (DeviceEventSink)((AsyncResult)ar).AsyncDelegate;
                dels.EndInvoke(ar);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// An ID already in the list returns at once without reconnecting, so Disconnect must come
        /// before reusing an ID. Handlers are attached before device.Connect because Connect raises
        /// Response during the call.
        /// </summary>
        public void Connect(int CnxID, string modelName, string address, int port, string userID, string password, uint bReconnect)
        {
            MoxaDevice device = deviceList.Find(item => item.connectionID == CnxID);

            if (device == null)
            {
                device = new MoxaDevice(CnxID);
                device.Event += new MoxaDevice.DeviceEventSink(this.OnEvent);
                device.Response += new MoxaDevice.DeviceEventSink(this.OnResponse);
                deviceList.Add(device);
            }
            else
            {
                return;
            }

            device.Connect(modelName, address, port, userID, password, bReconnect);
        }

        public void Disconnect(int CnxID)
        {
            MoxaDevice device = deviceList.Find(item => item.connectionID == CnxID);

            if (device != null)
            {
                device.Disconnect();
                deviceList.Remove(device);
                device.Dispose();
                // Unsubscribed only once the thread and timer have stopped: they raise events
                // without a null check.
                device.Event -= new MoxaDevice.DeviceEventSink(this.OnEvent);
                device.Response -= new MoxaDevice.DeviceEventSink(this.OnResponse);
                device = null;
            }
        }

        public void GetMoxaDevice(int CnxID)
        {
            MoxaDevice device = deviceList.Find(item => item.connectionID == CnxID);

            if (device != null)
            {
                device.GetObject();
            }
        }

        public void AlarmOutControl(int CnxID, AlarmOutControl alarmoutControl)
        {
            MoxaDevice device = deviceList.Find(item => item.connectionID == CnxID);
            if (device != null)
            {
                device.AlarmOutControl(alarmoutControl);
            }
        }
    }
}
