/*
 * Event payload: a MOXA_COMMAND value stored as a uint, plus a command-specific object.
 */
using System;
using Type = System.String;

namespace DataManMoxa.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {

        public object Data { get; set; }

        public uint Command { get; set; }
    }
}
