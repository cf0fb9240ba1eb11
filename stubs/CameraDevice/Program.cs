// Stand-in (not the product): console host of the recorder stand-in (CameraDevice.cs).
// Usage: CameraDevice [port (4600)] [channels (4)] [discovery UDP port (4602), 0: none]
// stdin: "motion <ch>", "alarm <ch>", "alarmout <ch>", "loss <ch>", "defocus <ch>", "fog <ch>",
// "audio <ch>", "audioanalytics <ch>", "iv <ch>" raise that event; "codec <ch>" doubles (or halves
// back) the channel's frame rate and raises its CODEC event; "cameraoff <ch>" /
// "cameraon <ch>" tell the camera's state; "ptzpos <ch> <n>", "preset <ch> <n>" its PTZ position or
// preset; "quit" ends it.
// Each talk frame received is printed as "talk <ch> <bytes>", each command as it came ("CLOSE 5").
using System;
using System.Collections.Generic;

namespace CameraDevice
{
    public static class Program
    {
        static readonly Dictionary<string, string> m_dicEvent = new Dictionary<string, string> {
            { "motion", "MOTION" }, { "alarm", "ALARM_IN" }, { "alarmout", "ALARM_OUT" }, { "loss", "VIDEO_LOSS" }, { "defocus", "DEFOCUS" },
            { "fog", "FOG" }, { "audio", "AUDIO" }, { "audioanalytics", "AUDIO_ANALYTICS" }, { "iv", "IV" },
            { "cameraoff", "CAMERA" }, { "cameraon", "CAMERA" }, { "ptzpos", "PTZ_POSITION" }, { "preset", "PTZ_PRESET" } };

        public static int Main(string[] args)
        {
            using (Device device = new Device())
            {
                if (args.Length > 1) device.Channels = int.Parse(args[1]);
                device.Start(args.Length > 0 ? int.Parse(args[0]) : 4600, args.Length > 2 ? int.Parse(args[2]) : 4602);
                device.TalkReceived += (ch, bt) => Console.WriteLine("talk {0} {1}", ch, bt.Length);
                new System.Threading.Thread(() => { for (int n = 0; ; System.Threading.Thread.Sleep(100)) lock (device.Received) for (; n < device.Received.Count; n++) Console.WriteLine(device.Received[n]); }) { IsBackground = true }.Start();
                Console.WriteLine("Recorder stand-in on 127.0.0.1:{0}, {1} cameras", device.Port, device.Channels);
                string strLine;
                while ((strLine = Console.ReadLine()) != null && strLine != "quit")
                {
                    string[] arg = strLine.Split(' ');
                    string strType;
                    if (arg[0] == "codec" && arg.Length > 1)
                        device.ChangeCodec(int.Parse(arg[1]));
                    else if (m_dicEvent.TryGetValue(arg[0], out strType) && arg.Length > 1)
                        device.RaiseEvent(int.Parse(arg[1]), strType, arg[0] == "cameraoff" ? 0 : arg.Length > 2 ? int.Parse(arg[2]) : 1);
                }
            }
            return 0;
        }
    }
}
