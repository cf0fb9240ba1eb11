using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using DataManMS.EventArgs;
using DataManMS.Structs;
using DataManMS.Enumerations;
using DataManMS.Utility;
using XmlLib;
using DataManMSLib;
using DataManMS;

internal static unsafe partial class Module1
{
    /// <summary>
    /// Reads the connection id stored as an int four bytes into the device record; almost every
    /// store lookup and request in this class passes it to DataManager.DM.
    /// </summary>
    private static int ConnectionId(CDevice* e)
    {
        return *(int*)((byte*)e + 4);
    }

    /// <summary>
    /// Start of six bytes that become bytes 1 to 6 of each OID this class assembles from the device
    /// record; only indexes 0 to 5 are ever read.
    /// </summary>
    private static byte* OidPrefix(CDevice* e)
    {
        return (byte*)e + 212;
    }

    /// <summary>
    /// NUL-terminated address text at byte 218, read with new string(sbyte*) only to label log
    /// lines in OnEvent and OnResponse.
    /// </summary>
    private static sbyte* AddressText(CDevice* e)
    {
        return (sbyte*)e + 218;
    }

    /// <summary>
    /// Plain device port at byte 476, returned by GetPort whenever the SSL flag is not exactly 1.
    /// </summary>
    private static int* DevicePort(CDevice* e)
    {
        return (int*)((byte*)e + 476);
    }

    /// <summary>
    /// Slot index times 36 bytes from byte 3608: slot 2 sits at 3608 + 72 = 3680. Since 3608 + 1024
    /// * 36 = 40472, the ConnectionSeq offset, the layout leaves room for 1024 slots; no bounds
    /// check is made here, so callers must keep the index in range.
    /// </summary>
    private static ReqSeq* SeqSlot(CDevice* e, int index)
    {
        return (ReqSeq*)((byte*)e + 3608 + index * 36);
    }

    /// <summary>
    /// Non-zero while StartConnection has recorded a sequence; OnEvent skips object and media-info
    /// change events in that state, and StopConnection sets it back to 0.
    /// </summary>
    private static int* ConnectionSeq(CDevice* e)
    {
        return (int*)((byte*)e + 40472);
    }

    /// <summary>
    /// Uid of the camera currently in a talk session; MakeMsCamera reports TalkStatus 1 only for
    /// the camera whose uid equals it.
    /// </summary>
    private static int* TalkUid(CDevice* e)
    {
        return (int*)((byte*)e + 40492);
    }

    /// <summary>
    /// Next slot index handed out by TakeNextSeq; GetCurrentSeq advances it while holding
    /// DataManager.seqLock.
    /// </summary>
    private static int* SeqPosition(CDevice* e)
    {
        return (int*)((byte*)e + 40496);
    }

    /// <summary>
    /// Int array indexed by camera position; MakeMsCamera compares entry nIdx with the current
    /// camera uid. The gap up to the Reconnecting offset is 42548 - 40500 = 2048 bytes, room for
    /// 512 ints.
    /// </summary>
    private static int* ActivateUids(CDevice* e)
    {
        return (int*)((byte*)e + 40500);
    }

    /// <summary>
    /// Non-zero while a reconnect is under way; like ConnectionSeq it suppresses object and
    /// media-info change events in OnEvent, and StopConnection clears it.
    /// </summary>
    private static ushort* Reconnecting(CDevice* e)
    {
        return (ushort*)((byte*)e + 42548);
    }

    /// <summary>
    /// Zero until initialization; while it is zero OnEvent drops every event except EC_INITIALIZE,
    /// DeviceDisconnect and MasterServerReconnectStart.
    /// </summary>
    private static byte* Initialized(CDevice* e)
    {
        return (byte*)e + 42550;
    }

    /// <summary>
    /// SSL flag byte: DisconnectDevice treats any non-zero value as SSL, GetPort only the value 1;
    /// OnResponse writes it as 0 or 1.
    /// </summary>
    private static byte* UseSsl(CDevice* e)
    {
        return (byte*)e + 42551;
    }

    /// <summary>
    /// SSL control port, refreshed from DataManager.DM.GetSslCtrlPort each time OnResponse handles
    /// response code 1.
    /// </summary>
    private static int* SslPort(CDevice* e)
    {
        return (int*)((byte*)e + 42552);
    }

    /// <summary>
    /// Formats nCnt bytes as uppercase two-digit hex with no separators, so bytes 0A and FF give
    /// 0AFF; a null pointer gives an empty string, and so does nCnt 0.
    /// </summary>
    internal static unsafe string BytesToHex(byte * value, uint nCnt)
    {
        if (value == null)
        {
            return "";
        }

        StringBuilder s;

        int i;

        s = new StringBuilder();
        i = 0;

        if (0 < nCnt)
        {
            // The outer nCnt check keeps the do-while from reading a byte when the count is 0.
            do
            {
                s.AppendFormat("{0:X2}", *(byte *)(i + value));
                i++;
            }
            while ((uint)i < nCnt);
        }

        return s.ToString();
    }

    /// <summary>
    /// Decodes UTF-8 and drops everything from the first NUL on, so a fixed-size zero-padded buffer
    /// yields just its text; null gives an empty string. ToText, EventToText, ResponseToText,
    /// ExecuteToText and ConfigToText behave the same way.
    /// </summary>
    internal static string BytesToText(byte [] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        // The search runs on the decoded string, so a buffer holding text, then a NUL, then
        // leftover bytes keeps only the text before the NUL.
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Parses the first 20 characters of oid as ten hex pairs into oidArray[0..9], which must have
    /// room for 10 bytes. Convert.ToSByte with base 16 reads a pair as two's complement, so FF is
    /// stored as -1, the same bit pattern as byte 255. A string shorter than 20 characters makes
    /// Substring throw and a non-hex pair makes the conversion throw; nothing is caught here.
    /// </summary>
    internal static unsafe byte * HexToOid(string oid, byte * oidArray)
    {
        int i = 0;
        // Pair i starts at character i << 1, so byte 3 comes from characters 6 and 7.
        do
        {
            *(sbyte *)(i + oidArray) = Convert.ToSByte(oid.Substring(((int)i << 1), 2), 16);
            i++;

        } while (i < 10);

        return oidArray;
    }

    /// <summary>
    /// Replaces value with the UTF-8 bytes of name, without a trailing NUL; a null name leaves
    /// value as it was, so the caller's old buffer survives.
    /// </summary>
    internal static void TextToBytes(string name, ref byte[] value)
    {
        if (name != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            value = encoding.GetBytes(name);
        }
    }

    /// <summary>
    /// Disconnects through DataManager.DM using the stored connection id, passing the SSL flag as a
    /// bool and VNPE_DISCONNECT as the sub-command; the return value is always 0.
    /// </summary>
    internal static unsafe int DisconnectDevice(CDevice *e)
    {
        bool port;

        port = *UseSsl(e) != 0;
        DataManager.DM.Disconnect(ConnectionId(e), port, false, VNPE_SUB_COMMAND_ID.VNPE_DISCONNECT);

        return 0;
    }

    internal static unsafe uint GetConnectionId(CDevice *e)
    {
        return (uint)ConnectionId(e);
    }

    /// <summary>
    /// Looks up a camera by its store oid and writes its outward OID: type byte 4, the six prefix
    /// bytes, 1, the camera's activate_index, and 0. If no camera is found xns_oid is left
    /// untouched, so the caller keeps whatever it held before; xns_oid needs 10 writable bytes.
    /// </summary>
    internal static unsafe void GetCameraOid(CDevice *e, byte [] vnp_oid, byte * xns_oid)
    {
        VNP_CAMERA camera = (VNP_CAMERA)DataManager.DM.GetObject(ConnectionId(e), vnp_oid);

        if (camera != null)
        {
            xns_oid[0] = 4;
            xns_oid[1] = OidPrefix(e)[0];
            xns_oid[2] = OidPrefix(e)[1];
            xns_oid[3] = OidPrefix(e)[2];
            xns_oid[4] = OidPrefix(e)[3];
            xns_oid[5] = OidPrefix(e)[4];
            xns_oid[6] = OidPrefix(e)[5];
            xns_oid[7] = 1;
            xns_oid[8] = (byte)camera.activate_index;
            xns_oid[9] = 0;
        }
    }

    /// <summary>
    /// Same OID layout as GetCameraOid, but the camera is found by uid with the camera object type.
    /// </summary>
    internal static unsafe void GetCameraOidByUid(CDevice *e, uint vnp_uid, byte * xns_oid)
    {
        VNP_CAMERA camera = (VNP_CAMERA)DataManager.DM.GetObject(ConnectionId(e), vnp_uid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA, (byte)0);

        if (camera != null)
        {
            xns_oid[0] = 4;
            xns_oid[1] = OidPrefix(e)[0];
            xns_oid[2] = OidPrefix(e)[1];
            xns_oid[3] = OidPrefix(e)[2];
            xns_oid[4] = OidPrefix(e)[3];
            xns_oid[5] = OidPrefix(e)[4];
            xns_oid[6] = OidPrefix(e)[5];
            xns_oid[7] = 1;
            xns_oid[8] = (byte)camera.activate_index;
            xns_oid[9] = 0;
        }
    }

    /// <summary>
    /// Returns a new 10-byte array with the camera OID layout; when the uid matches no camera the
    /// array is still returned, every byte left at its default 0, rather than null.
    /// </summary>
    internal static unsafe byte [] MakeCameraOid(CDevice *e, uint vnp_uid)
    {
        byte [] oid = new byte [10];

        VNP_CAMERA camera = (VNP_CAMERA)DataManager.DM.GetObject(ConnectionId(e), vnp_uid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA, (byte)0);

        if (camera != null)
        {
            oid[0] = 4;
            oid[1] = OidPrefix(e)[0];
            oid[2] = OidPrefix(e)[1];
            oid[3] = OidPrefix(e)[2];
            oid[4] = OidPrefix(e)[3];
            oid[5] = OidPrefix(e)[4];
            oid[6] = OidPrefix(e)[5];
            oid[7] = 1;
            oid[8] = (byte)camera.activate_index;
            oid[9] = 0;
        }

        return oid;
    }

    /// <summary>
    /// Builds the camera OID for the first camera the store lists under device vnp_device_uid;
    /// other cameras of that device are ignored, and nothing is written when the list is null or
    /// empty.
    /// </summary>
    internal static unsafe void GetDeviceCameraOid(CDevice *e, uint vnp_device_uid, byte * xns_oid)
    {
        List<VNP_BASE_UNIT> unitList = DataManager.DM.GetAllCameras(ConnectionId(e), vnp_device_uid);

        if (unitList != null && unitList.Count > 0)
        {
            VNP_CAMERA camera = (VNP_CAMERA)unitList[0];

            if (camera != null)
            {

                xns_oid[0] = 4;
                xns_oid[1] = OidPrefix(e)[0];
                xns_oid[2] = OidPrefix(e)[1];
                xns_oid[3] = OidPrefix(e)[2];
                xns_oid[4] = OidPrefix(e)[3];
                xns_oid[5] = OidPrefix(e)[4];
                xns_oid[6] = OidPrefix(e)[5];
                xns_oid[7] = 1;
                xns_oid[8] = (byte)camera.activate_index;
                xns_oid[9] = 0;

            }
        }
    }

    /// <summary>
    /// Builds a video OID with type byte 6: bytes 1 to 8 follow the parent camera (prefix, 1,
    /// activate_index) and byte 9 copies byte 8 of the video's own store oid. Both the video and
    /// its parent camera must be found, otherwise xns_oid is not written.
    /// </summary>
    internal static unsafe void GetVideoOid(CDevice *e, uint vnp_video_uid, byte * xns_oid)
    {
        VNP_VIDEO video = (VNP_VIDEO)DataManager.DM.GetObject(ConnectionId(e), vnp_video_uid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_VIDEO, (byte)0);

        if (video != null)
        {
            VNP_CAMERA camera = (VNP_CAMERA)DataManager.DM.GetObject(ConnectionId(e), video.parent_p_uid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA, (byte)0);

            if (camera != null)
            {
                xns_oid[0] = 6;
                xns_oid[1] = OidPrefix(e)[0];
                xns_oid[2] = OidPrefix(e)[1];
                xns_oid[3] = OidPrefix(e)[2];
                xns_oid[4] = OidPrefix(e)[3];
                xns_oid[5] = OidPrefix(e)[4];
                xns_oid[6] = OidPrefix(e)[5];
                xns_oid[7] = 1;
                xns_oid[8] = (byte)camera.activate_index;
                xns_oid[9] = video.oid[8];
            }
        }
    }

    /// <summary>
    /// Reverses the OID scheme: byte 8 is a one-based index into camera_activate of the store
    /// object with uid 9, cast to VNP_NVR. For byte 8 = 3 the result is camera_activate[2]. A byte
    /// 8 of 0, an index past the array, a null array or a missing object all give 0, which
    /// GetDeviceUid treats as not found.
    /// </summary>
    internal static unsafe uint GetCameraUid(CDevice *e, byte * xns_oid)
    {
        uint uid = 0;

        VNP_NVR nvr = (VNP_NVR)DataManager.DM.GetObject(ConnectionId(e), 9u);
        if (nvr != null)
        {
            int activateIdx = xns_oid[8] - 1;
            if (activateIdx >= 0 && nvr.camera_activate != null && activateIdx < nvr.camera_activate.Length)
            {
                uid = nvr.camera_activate[activateIdx];
            }
        }

        return uid;
    }

    /// <summary>
    /// Resolves an outward OID to the uid of its camera's parent device in two lookups; 0 when
    /// either the camera uid or the camera object is missing.
    /// </summary>
    internal static unsafe uint GetDeviceUid(CDevice *e, byte * xns_oid)
    {
        VNP_CAMERA camera = null;

        uint deviceUid = 0;
        uint cameraUid = 0;

        // get camera
        cameraUid = GetCameraUid(e, xns_oid);

        if (cameraUid != 0)
        {
            camera = (VNP_CAMERA)DataManager.DM.GetObject(ConnectionId(e), cameraUid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA, (byte)0);
            if (camera != null)
            {
                deviceUid = camera.parent_p_uid;
            }
        }

        return deviceUid;
    }

    /// <summary>
    /// Looks the uid up without an object type, unlike the camera lookups, and casts whatever comes
    /// back to VNP_DEVICE.
    /// </summary>
    internal static unsafe VNP_DEVICE GetDevice(CDevice *e, uint deviceUID)
    {
        VNP_DEVICE device = (VNP_DEVICE)DataManager.DM.GetObject(ConnectionId(e), deviceUID);
        return device;
    }

    /// <summary>
    /// Copies the NVR's own 10-byte oid unchanged, so unlike the assembled OIDs it does not use the
    /// device record's prefix. Nothing is written when GetNVR returns null.
    /// </summary>
    internal static unsafe void GetNvrOid(CDevice *e, byte * xns_oid)
    {
        VNP_NVR nvr = (VNP_NVR)DataManager.DM.GetNVR(ConnectionId(e));

        if (nvr != null)
        {
            *xns_oid = nvr.oid[0];
            xns_oid[1] = nvr.oid[1];
            xns_oid[2] = nvr.oid[2];
            xns_oid[3] = nvr.oid[3];
            xns_oid[4] = nvr.oid[4];
            xns_oid[5] = nvr.oid[5];
            xns_oid[6] = nvr.oid[6];
            xns_oid[7] = nvr.oid[7];
            xns_oid[8] = nvr.oid[8];
            xns_oid[9] = nvr.oid[9];
        }
    }

    /// <summary>
    /// Hands out the slot at the current position and resets it through ClearSeqSlot before reuse. The
    /// position wraps to 0 on reaching 1023, so only slots 0..1022 are ever taken. The caller
    /// advances the position and must hold DataManager.seqLock.
    /// </summary>
    internal static unsafe ReqSeq * TakeNextSeq(CDevice *e)
    {
        if (*SeqPosition(e) == 1023)
        {
            *SeqPosition(e) = 0;
        }

        // After the wrap the position is below 1023, so the ushort cast does not change the slot
        // index.
        ClearSeqSlot(e, SeqSlot(e, (ushort)*SeqPosition(e)));

        return SeqSlot(e, *SeqPosition(e));
    }

    /// <summary>
    /// Claims the next request slot and records the request in it. The lock covers only taking the
    /// slot and advancing the position; the fields are written after the lock is released. Slot
    /// layout: ushort nSeq at 0, data type at 4, pData as an int at 8 and again at 28, command at
    /// 12, nSeqID at 16, connection id at 20. The Execute methods pass DataManager.DM.Sequence as
    /// nSeq and send the ushort at offset 0 as the request sequence.
    /// </summary>
    internal static unsafe ReqSeq * GetCurrentSeq(CDevice *e, ushort nSeq, uint nCommand, ushort nSeqID, uint nCnxID, int nDataType, void * pData)
    {
        ReqSeq * pCurrentSeq = null;

        lock (DataManager.seqLock)
        {
            try
            {
                // Position 1022 hands out slot 1022 and moves to 1023; the next call sees 1023,
                // wraps to 0 and hands out slot 0.
                pCurrentSeq = TakeNextSeq(e);
                (*SeqPosition(e))++;
            }
            catch (Exception ex)
            {
                // The exception is logged here and not rethrown.
                DataManager.WriteLine(string.Format("Device_ms.GetCurrentSeq pnSeq({0}) :", nSeqID) + ex.Message);
            }
        }

        *(ushort *)pCurrentSeq = nSeq;
        *(int *)((byte *)pCurrentSeq + 4) = nDataType;
        *(int *)((byte *)pCurrentSeq + 8) = (int)pData;
        *(int *)((byte *)pCurrentSeq + 12) = (int)nCommand;
        *(ushort *)((byte *)pCurrentSeq + 16) = nSeqID;
        *(int *)((byte *)pCurrentSeq + 20) = (int)nCnxID;

        int * parm = (int *)((byte *)pCurrentSeq + 28);
        *parm = (int)pData;

        // The position has already advanced, so SeqPosition - 1 is the slot just filled.
        DataManager.WriteLine(string.Format("Device_ms.GetCurrentSeq pnSeq({0}) cmd({1}) cnxID({2}) CurrentSeqPos({3}) pData({4})", nSeqID, nCommand, nCnxID, *SeqPosition(e) - 1, *parm));

        return pCurrentSeq;
    }

    /// <summary>
    /// Clears the slot at index nSeq; the argument indexes the ring directly and is not the
    /// sequence value stored at offset 0 of a slot.
    /// </summary>
    internal static unsafe void ResetSeq(CDevice *e, ushort nSeq)
    {
        ClearSeqSlot(e, SeqSlot(e, nSeq));
    }

    /// <summary>
    /// Fills msCamera from the stored camera and device and returns the same object. MsUnit is
    /// replaced with a fresh instance, so Status bits start from a new unit, while EventStatus,
    /// ChangedActivate and any field not assigned here keep whatever msCamera already held.
    /// </summary>
    internal static unsafe MsCamera MakeMsCamera(CDevice *e, VNP_CAMERA pCamera, VNP_DEVICE pDevice, MsDevice msDevice, int nIdx, MsCamera msCamera)
    {
        msCamera.MsUnit = new MsUnit();

        // Name is the parent device's name plus a two-digit index: device name Lobby with nIdx 3
        // gives Lobby-03.
        msCamera.MsUnit.Name = string.Format("{0}-{1:D2}", msDevice.MsUnit.Name, (int)nIdx);
        // Any exception while reading remote_name is swallowed, leaving RemoteName unchanged.
        try
        {
            msCamera.RemoteName = ToText(pDevice.remote_name);
        }
        catch (Exception) {}

        // Camera status bit 0x0001 decides unit status bit 1: set when on, cleared with the mask
        // 0xFFFFFFFE when off. Bits 0x1000, 0x0200 and 0x0080 below add 128, 32 and 2.
        if ((pCamera.status & 0x0001) != 0)
        {
            msCamera.MsUnit.Status |= 1;
        }
        else
        {
            msCamera.MsUnit.Status &= 0xFFFFFFFEU;
        }

        if ((pCamera.status & 0x1000) != 0)
        {
            msCamera.MsUnit.Status |= 128;
        }

        if ((pCamera.status & 0x0200) != 0)
        {
            msCamera.MsUnit.Status |= 32;
        }

        if ((pCamera.status & 0x0080) != 0)
        {
            msCamera.MsUnit.Status |= 2;
        }

        // Bit 0x10000 of EventStatus is raised when any of status bits 0x0002, 0x0004, 0x0008,
        // 0x0010, 0x0020, 0x0040, 0x0100, 0x0800 or 0x2000 is set; the checks are split up but all
        // OR in the same bit.
        if ((pCamera.status & 0x0002) != 0)
        {
            msCamera.EventStatus |= 0x10000;
        }

        if ((pCamera.status & 0x0004) != 0)
        {
            msCamera.EventStatus |= 0x10000;
        }

        ushort recordStatus = pCamera.status;

        if ((recordStatus & 0x0008) != 0 || (recordStatus & 0x0040) != 0 || (recordStatus & 0x0010) != 0 ||
            (recordStatus & 0x0020) != 0 || (recordStatus & 0x0100) != 0 || (recordStatus & 0x0800) != 0)
        {
            msCamera.EventStatus |= 0x10000;
        }

        if ((pCamera.status & 0x2000) != 0)
        {
            msCamera.EventStatus |= 0x10000;
        }

        // The low event code follows a priority order, first match wins: 0x0100 gives 6, 0x0800
        // gives 14, 0x0008 gives 4, 0x0010 gives 3, 0x0004 gives 2, then 0x0002 or 0x2000 give 1,
        // then 0x0020 or 0x0040 give 5. Codes are ORed, not assigned, so they combine with earlier
        // bits; status 0x0011 adds 0x10000 and 3.
        ushort eventStatus = pCamera.status;

        if ((eventStatus & 0x0100) != 0)
        {
            msCamera.EventStatus |= 6u;
        }
        else if ((eventStatus & 0x0800) != 0)
        {
            msCamera.EventStatus |= 14u;
        }
        else if ((eventStatus & 0x0008) != 0)
        {
            msCamera.EventStatus |= 4u;
        }
        else if ((eventStatus & 0x0010) != 0)
        {
            msCamera.EventStatus |= 3u;
        }
        else if ((eventStatus & 0x0004) != 0)
        {
            msCamera.EventStatus |= 2u;
        }
        else if (((eventStatus & 0x0002) == 0) && ((eventStatus & 0x2000) == 0))
        {
            if ((eventStatus & 0x0020) == 0 &&
                (eventStatus & 0x0040) == 0)
            {
                // Reached only when none of the event bits above is set; this assignment wipes
                // EventStatus entirely, including bits carried in the msCamera that was passed in.
                msCamera.EventStatus = 0;
            }
            else
            {
                msCamera.EventStatus |= 5u;
            }
        }
        else 
        {
            msCamera.EventStatus |= 1u;
        }



        // A non-zero covert_on adds unit status bits 16 and 4.
        msCamera.CovertOn = (uint)pCamera.covert_on;
        if (pCamera.covert_on != 0)
        {
            msCamera.MsUnit.Status |= 16;
            msCamera.MsUnit.Status |= 4;
        }

        // Online camera: VideoOn copies video_on, and a zero video_on also adds status bit 2.
        // Offline camera: VideoOn is not assigned; bit 2 is added if it is activated with video
        // on, otherwise bit 64.
        if ((pCamera.status & 0x0001) != 0)
        {
            byte videoOn = pCamera.video_on;

            if (videoOn > 0)
            {
                msCamera.VideoOn = videoOn;
            }
            else
            {
                msCamera.VideoOn = 0;
                msCamera.MsUnit.Status |= 2;
            }
        }
        else
        {
            if (pCamera.is_activated != 0 && pCamera.video_on != 0)
            {
                msCamera.MsUnit.Status |= 2;
            }
            else
            {
                msCamera.MsUnit.Status |= 64;
            }
        }

        msCamera.AudioOn = (uint)pCamera.audio_on;
        // ChangedActivate becomes 1 when entry nIdx of the device record held a different non-zero
        // uid; an entry of 0 or the same uid leaves the field untouched, and it is never reset to
        // 0 here.
        uint oldActivate = (uint)ActivateUids(e)[nIdx];

        if (oldActivate != 0 && oldActivate != pCamera.uid)
        {
            msCamera.ChangedActivate = 1;
        }

        // Every permission flag is passed as true except listen, which follows audio_on, so input
        // bits 0x8 and 0x10 are reported only when audio is on.
        msCamera.UnitCap = vnp2xns_UnitCap(
            pCamera.unit_cap,
            true,
            true,
            true,
            true,
            pCamera.audio_on != 0 ? true : false);


        msCamera.UnitCap2 = vnp2xns_UnitCap2(pCamera.unit_cap);
        msCamera.UnitCap3 = vnp2xns_UnitCap3(pCamera.unit_cap);
        // Bit 0x10000000 is forced on in UnitCap3 for every camera regardless of unit_cap.
        msCamera.UnitCap3 |= 0x10000000;

        msCamera.UnitCap4 = vnp2xns_UnitCap4(pCamera.unit_cap);

        // live_ptz is passed as true, so vnp2xns_PtzCap adds 0x30000000 here even for a camera
        // with no PTZ bits.
        msCamera.PtzCap = vnp2xns_PtzCap((uint)pCamera.ptz_cap, true);
        msCamera.PtzCap2 = vnp2xns_PtzCap2((uint)pCamera.ptz_cap, true);

        msCamera.AudioEncoder = vnp2xns_CodecType((byte)pCamera.audio_encoder);
        msCamera.AudioCodec = vnp2xns_CodecType((byte)pCamera.audio_codec);
        // The video codec comes from DataManager.GetVideoCodecType for this camera uid, not from a
        // camera field.
        msCamera.VideoCodec = vnp2xns_CodecType((byte)DataManager.GetVideoCodecType(ConnectionId(e), pCamera.uid));

        msCamera.PlayCap = vnp2xns_PlayCap((uint)pCamera.play_cap);
        msCamera.SpeedCap = vnp2xns_SpeedCap((uint)pCamera.speed_cap);
        // Slow-speed capability is reported as 0, because vnp2xns_SpeedSlowCap returns its
        // argument.
        msCamera.SpeedSlowCap = vnp2xns_SpeedSlowCap(0);

        // TalkStatus is 1 only for the camera whose uid matches the talk uid in the device record,
        // compared as signed ints.
        msCamera.TalkStatus = (uint)((((int)pCamera.uid == *TalkUid(e)) ? 1 : 0));
        msCamera.TalkSampleRate = (uint)pCamera.talk_sample_rate;
        // Only the low byte of the bits-per-sample and channel values is kept.
        msCamera.TalkBitsPerSample = (uint)(pCamera.talk_bits_per_sample & 0xFF);
        msCamera.TalkChannel = (uint)(pCamera.talk_channel & 0xFF);
        msCamera.TalkFrameSize = (uint)pCamera.talk_frame_size;
        msCamera.Disk = (uint)pCamera.disk;
        msCamera.CurrentDisk = (uint)pCamera.current_disk;

        msCamera.CurrentDiskWriteBandWidth = pCamera.current_disk_write_bandwidth;

        msCamera.ArchiveDisk = (uint)pCamera.archive_disk;
        msCamera.LiveVideoSource1 = (uint)pCamera.live_video_source;
        msCamera.LiveVideoSource2 = (uint)pCamera.live_video_source2;
        msCamera.RecordVideoSource = (uint)pCamera.record_video_source;
        msCamera.RecordVideoSource2 = (uint)pCamera.record_video_source2;
        msCamera.MobileVideoSource = (uint)pCamera.mobile_video_source;

        msCamera.ActivateIndex = (uint)pCamera.activate_index;

        // record profile
        msCamera.AlarmPost = (uint)pCamera.alarm_post;
        msCamera.AlarmPre = (uint)pCamera.alarm_pre;
        msCamera.AudioPost = (uint)pCamera.audio_post;
        msCamera.AudioPre = (uint)pCamera.audio_pre;
        msCamera.VLossPre = (uint)pCamera.vloss_pre;
        msCamera.MotionPost = (uint)pCamera.motion_post;
        msCamera.MotionPre = (uint)pCamera.motion_pre;
        msCamera.IvPost = (uint)pCamera.iv_post;
        msCamera.IvPre = (uint)pCamera.iv_pre;
        msCamera.AudioRecOn = (uint)pCamera.audio_rec_on;
        msCamera.NormalRecFps = (uint)pCamera.normal_rec_fps;
        msCamera.NormalRecFrameType = (uint)pCamera.normal_rec_frame_type;
        msCamera.EventRecFps = (uint)pCamera.event_rec_fps;


        msCamera.EventRecFrameType = (uint)pCamera.event_rec_frame_type;
        msCamera.RecAutoDelDuration = (uint)pCamera.rec_autodel_duration;
        msCamera.EdgeStorageBackupOn = pCamera.edge_storage_backup_on;
        msCamera.RecEncryptOn = pCamera.rec_encrypt_on;
        msCamera.EventRecOn = pCamera.event_recording_profile_on;

        // A schedule uid of 0 leaves ScheduleGuid unset; otherwise the store's schedules are
        // scanned in order and the first with a matching uid supplies the GUID text.
        if (pCamera.schedule_uid > 0)
        {
            List<VNP_SCHEDULE> scheduleList = DataManager.DM.GetAllSchedules(ConnectionId(e));
            foreach (VNP_SCHEDULE schedule in scheduleList)
            {
                if (pCamera.schedule_uid == schedule.uid)
                {
                    msCamera.ScheduleGuid = ToText(schedule.guid);
                    break;
                }
            }
        }


        // add device and etc
        if (pCamera != null && pCamera.parent_p_uid > 0 && pDevice != null)
        {
            // The nested device object is built only when the camera has a parent uid above 0 and
            // a device was supplied; otherwise MsDevice keeps its earlier value.
            msCamera.MsDevice = new MsDevice();
            msCamera.MsDevice.MsUnit = new MsUnit();
            msCamera.MsDevice.UnitCap = vnp2xns_UnitCap(pDevice.unit_cap,
                true, true, true, true, false);

            msCamera.MsDevice.MsUnit.Name = ToText(pDevice.name);
            msCamera.MsDevice.OID = ToHexString(pDevice.oid);
            msCamera.MsDevice.VendorName = ToText(pDevice.vendor_name);
            msCamera.MsDevice.ModelName = ToText(pDevice.model_name);
            msCamera.MsDevice.Version = ToText(pDevice.version);
            msCamera.MsDevice.AddressType = (uint)pDevice.addr_type;
            msCamera.MsDevice.MACAddress = ToText(pDevice.mac_addr);
            msCamera.MsDevice.Address = ToText(pDevice.address);
            msCamera.MsDevice.DevicePort = (uint)pDevice.device_port;
            msCamera.MsDevice.HTTPPort = (uint)pDevice.http_port;
            msCamera.MsDevice.UserID = ToText(pDevice.user_id);
            // MsDevice.Password carries what Encrypt.DecryptString returns for the stored text;
            // ConfigDeviceIpInstall passes outgoing passwords through Encrypt.EncryptString
            // instead.
            string password = ToText(pDevice.password);
            string decPassword = Encrypt.DecryptString(password);
            msCamera.MsDevice.Password = decPassword;
            msCamera.MsDevice.DdnsID = ToText(pDevice.ddns_id);
            msCamera.MsDevice.Enc = (uint)pDevice.enc;
            msCamera.MsDevice.Priority = (uint)pDevice.priority;
            msCamera.MsDevice.DisplayName = ToText(pDevice.display_name);
            msCamera.MsDevice.ProtocolType = (uint)pDevice.protocol_type;
            msCamera.MsDevice.DeviceProtocolType = pDevice.device_protocol_type;
            msCamera.MsDevice.Address2 = ToText(pDevice.ip_address);
            msCamera.MsDevice.SetupURI = ToText(pDevice.setup_uri);
        }

        return msCamera;
    }

    /// <summary>
    /// Builds a video entry from the stored video and the camera already built: fisheye settings
    /// and submenu entries are copied field by field into a new array, capability masks 2 to 4 come
    /// from the video's own unit_cap, and mask 1 is taken from the camera.
    /// </summary>
    internal static unsafe MsVideo MakeMsVideo(CDevice *e, VNP_VIDEO pVideo, MsCamera msCam, int nVideoIndex, int nIdx, MsVideo msVideo)
    {
        msVideo.MsUnit = new MsUnit();

        msVideo.FisheyeLensType = pVideo.fisheye_lens_type;
        msVideo.FisheyeLensLocation = pVideo.fisheye_lens_location;
        msVideo.FisheyeViewMode = pVideo.fisheye_view_mode;

        MsFishEyeSubMenu temp;

        List<MsFishEyeSubMenu> listMsFishEyeSubMenu = new List<MsFishEyeSubMenu>();
        foreach (var item in pVideo.lstFishEyeSubMemu)
        {
            temp = new MsFishEyeSubMenu();
            temp.Index = item.index;
            temp.Type = item.type;
            temp.Pan = item.pan;
            temp.Tilt = item.tilt;
            temp.Zoom = item.zoom;
            listMsFishEyeSubMenu.Add(temp);
        }

        msVideo.MsFishEyeSubMenu = listMsFishEyeSubMenu.ToArray();

        // Clears bit 0x2 of the camera's UnitCap, so a camera mask of 0x4003 gives 0x4001.
        msVideo.UnitCap = msCam.UnitCap & 0xFFFFFFFD;
        msVideo.UnitCap2 = vnp2xns_UnitCap2(pVideo.unit_cap);
        msVideo.UnitCap3 = vnp2xns_UnitCap3(pVideo.unit_cap);
        msVideo.UnitCap4 = vnp2xns_UnitCap4(pVideo.unit_cap);

        // Status is assigned, not ORed: 32 when bit 0x0200 is set, else 1.
        if ((pVideo.status & 0x0200) != 0)
        {
            msVideo.MsUnit.Status = 32;
        }
        else
        {
            msVideo.MsUnit.Status = 1;
        }

        return msVideo;
    }

    /// <summary>
    /// Builds a placeholder camera whose OID uses the camera object type, the device prefix, 1, the
    /// one-based index nIdx + 1 and sub-index 0; for nIdx 0 byte 8 is 1. Status 33 is 32 | 1, both
    /// values MakeMsVideo assigns separately.
    /// </summary>
    internal static unsafe MsCamera MakeEmptyCamera(CDevice *e, int nIdx)
    {
        MsCamera msCamera = new MsCamera();
        msCamera.MsUnit = new MsUnit();
        byte [] cameraOID = new byte [10];
        cameraOID[0] = (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA;
        cameraOID[1] = OidPrefix(e)[0];
        cameraOID[2] = OidPrefix(e)[1];
        cameraOID[3] = OidPrefix(e)[2];
        cameraOID[4] = OidPrefix(e)[3];
        cameraOID[5] = OidPrefix(e)[4];
        cameraOID[6] = OidPrefix(e)[5];
        cameraOID[7] = 1;
        cameraOID[8] = (byte)(nIdx + 1);
        cameraOID[9] = 0;
        msCamera.OID = ToHexString(cameraOID);
        msCamera.MsUnit.Status = 33;
        return msCamera;
    }

    /// <summary>
    /// Builds ten placeholder videos for camera position nIdx, with sub-index bytes 1 to 10 in
    /// order.
    /// </summary>
    internal static unsafe MsVideo[] MakeEmptyVideos(CDevice *e, int nIdx)
    {
        MsVideo[] msObj = new MsVideo[10];
        // One buffer is reused for all ten OIDs; each pass turns it into a new string before the
        // next pass changes byte 9.
        byte [] oid = new byte [10];

        int i = 0;
        do
        {
            msObj[i] = new MsVideo();
            msObj[i].MsUnit = new MsUnit();
            oid[0] = (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_VIDEO;
            oid[1] = OidPrefix(e)[0];
            oid[2] = OidPrefix(e)[1];
            oid[3] = OidPrefix(e)[2];
            oid[4] = OidPrefix(e)[3];
            oid[5] = OidPrefix(e)[4];
            oid[6] = OidPrefix(e)[5];
            oid[7] = 1;
            oid[8] = (byte)(nIdx + 1);
            oid[9] = (byte)(i + 1);
            msObj[i].OID = ToHexString(oid);
            msObj[i].MsUnit.Status = 33;

        } while (++i < 10);

        return msObj;
    }

    /// <summary>
    /// Same scheme with two alarm inputs, sub-indexes 1 and 2.
    /// </summary>
    internal static unsafe MsAlarmIn[] MakeEmptyAlarmIns(CDevice *e, int nIdx)
    {
        MsAlarmIn[] msObj = new MsAlarmIn[2];
        byte[] oid = new byte[10];

        int i = 0;
        do
        {
            msObj[i] = new MsAlarmIn();
            msObj[i].MsUnit = new MsUnit();
            oid[0] = (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_ALARM_IN;
            oid[1] = OidPrefix(e)[0];
            oid[2] = OidPrefix(e)[1];
            oid[3] = OidPrefix(e)[2];
            oid[4] = OidPrefix(e)[3];
            oid[5] = OidPrefix(e)[4];
            oid[6] = OidPrefix(e)[5];
            oid[7] = 1;
            oid[8] = (byte)(nIdx + 1);
            oid[9] = (byte)(i + 1);
            msObj[i].OID = ToHexString(oid);
            msObj[i].MsUnit.Status = 33;

        } while (++i < 2);

        return msObj;
    }

    /// <summary>
    /// A single placeholder alarm output with sub-index 1.
    /// </summary>
    internal static unsafe MsAlarmOut MakeEmptyAlarmOut(CDevice *e, int nIdx)
    {
        MsAlarmOut msObj = new MsAlarmOut();
        msObj.MsUnit = new MsUnit();

        byte [] oid = new byte [10];
        oid[0] = (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_ALARM_OUT;
        oid[1] = OidPrefix(e)[0];
        oid[2] = OidPrefix(e)[1];
        oid[3] = OidPrefix(e)[2];
        oid[4] = OidPrefix(e)[3];
        oid[5] = OidPrefix(e)[4];
        oid[6] = OidPrefix(e)[5];
        oid[7] = 1;
        oid[8] = (byte)(nIdx + 1);
        oid[9] = (byte)(1);
        msObj.OID = ToHexString(oid);
        msObj.MsUnit.Status = 33;

        return msObj;
    }

    /// <summary>
    /// Serializes an ObjectList holding one placeholder camera per camera entry in responseList,
    /// built under DataManager.objLock. Non-camera units are skipped and not counted, and nothing
    /// is added when the store has no object with uid 9.
    /// </summary>
    internal static unsafe byte [] MakeConfigureMsObjectList(CDevice *e, List<VNP_BASE_UNIT> responseList, int * pCount)
    {
        ObjectList pObjectList = new ObjectList();

        lock (DataManager.objLock)
        {
            try
            {
                int iCount = 0;
                List<MsCamera> msCamList = new List<MsCamera>();

                VNP_NVR pNVR = (VNP_NVR)DataManager.DM.GetObject(ConnectionId(e), 9u);

                if (pNVR != null)
                {
                    foreach (VNP_BASE_UNIT eUnit in responseList)
                    {
                        if (eUnit.type == (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA)
                        {
                            VNP_CAMERA pCamera = (VNP_CAMERA)eUnit;
                            if (pCamera != null)
                            {
                                iCount++;

                                // MakeEmptyCamera adds 1 back, so OID byte 8 equals
                                // activate_index; an activate_index of 0 gives index -1 and byte 8
                                // of 0.
                                int cameraIndex = pCamera.activate_index - 1;


                                MsCamera msCamera = null;

                                // add camera
                                msCamera = MakeEmptyCamera(e, cameraIndex);

                                msCamList.Add(msCamera);
                            }
                        }
                    }
                }

                pObjectList.MsCamera = msCamList.ToArray();

                // pCount is optional; when given it receives the number of cameras added.
                if (pCount != null)
                {
                    *pCount = iCount;
                }
            }
            catch (Exception ex)
            {
                // If an exception is caught before the assignments above, pCount is not written
                // and the list is still serialized with whatever was set.
                DataManager.WriteLine(string.Format("Device_ms.MakeConfigureMsObjectList Exception : {0}", ex.Message));
            }
        }

        // Serialization runs after the lock is released.
        return XMLSerializeManager.SerializeObject(pObjectList);
    }

    /// <summary>
    /// Records the connection sequence and starts DataManager.DM's timer; while the stored sequence
    /// is non-zero OnEvent ignores object and media-info change events.
    /// </summary>
    internal static unsafe void StartConnection(CDevice *e, uint uSeq)
    {
        *ConnectionSeq(e) = (int)uSeq;
        DataManager.DM.SetTimer();

        DataManager.WriteLine(string.Format(" Device_ms StartConnection : {0}", (uint)*ConnectionSeq(e)));
    }

    /// <summary>
    /// Logs the sequence before clearing it, stops the timer and zeroes both the sequence and the
    /// reconnecting flag, which lets those events through OnEvent again.
    /// </summary>
    internal static unsafe void StopConnection(CDevice * e)
    {
        DataManager.WriteLine(string.Format(" Device_ms StopConnection : {0}", (uint)*ConnectionSeq(e)));

        DataManager.DM.KillTimer();
        *ConnectionSeq(e) = 0;
        *Reconnecting(e) = 0;
    }

    /// <summary>
    /// Port shown in this class's log lines: the SSL port only when the flag is exactly 1, the
    /// plain device port otherwise.
    /// </summary>
    internal static unsafe int GetPort(CDevice * e)
    {
        if (*UseSsl(e) == 1)
        {
            return *SslPort(e);
        }
        else
        {
            return *DevicePort(e);
        }
    }

    /// <summary>
    /// Same formatting as BytesToHex.
    /// </summary>
    internal static unsafe string ToHexString(byte * value, uint nCnt)
    {
        if (value == null)
        {
            return "";
        }

       StringBuilder s;

        int i;

        s = new StringBuilder();
        i = 0;

        if (0 < nCnt)
        {
            do
            {
                s.AppendFormat("{0:X2}", *(byte *)(i + value));
                i++;
            }
            while ((uint)i < nCnt);
        }
        return s.ToString();
    }

    /// <summary>
    /// Marshal.PtrToStringAnsi reads up to the first NUL and returns null for a null pointer, not
    /// an empty string.
    /// </summary>
    internal static unsafe string AnsiToString(sbyte* szSrc)
    {
        return Marshal.PtrToStringAnsi(new IntPtr(szSrc));
    }

    /// <summary>
    /// Writes the same result into strDst; a null pointer sets strDst to null.
    /// </summary>
    internal static unsafe void AnsiToString(sbyte * szSrc, ref string strDst)
    {
        IntPtr ptr = new IntPtr(szSrc);
        strDst = Marshal.PtrToStringAnsi(ptr);
    }

    /// <summary>
    /// Managed-array form: each byte becomes two uppercase hex digits, so a 10-byte OID becomes a
    /// 20-character string that HexToOid can parse back.
    /// </summary>
    internal static string ToHexString(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        StringBuilder s;

        int i;

        s = new StringBuilder();
        i = 0;

        if (0 < value.Length)
        {
            do
            {
                s.AppendFormat("{0:X2}", value[i]);
                i++;
            }
            while (i < value.Length);
        }

        return s.ToString();
    }

    internal static string ToText(byte [] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Routes a device event to its handler. The switch subtracts 4 from the event code, so case k
    /// handles code k + 4: case 10 is code 14, which runs OnMediaReadyConnection and then
    /// OnMediaReadyEvent in that order. Handler exceptions are caught and logged with the device
    /// address and port, never rethrown.
    /// </summary>
    internal static unsafe void OnEvent(CDevice *t, DeviceEventArgs e)
    {
        // Event codes 30 and 15 go to OnLinkLostEvent before the initialization gate, so they are handled even
        // before EC_INITIALIZE.
        if (e.EventCode == EventCode.DeviceDisconnect || e.EventCode == EventCode.MasterServerReconnectStart)
        {
            OnLinkLostEvent(t, null);
        }
        else if ((*Initialized(t) == 0) && (e.EventCode != EventCode.EC_INITIALIZE))
        {
            // Events arriving before initialization are only logged; nothing keeps them for later.
            DataManager.WriteLine(string.Format("Device_ms.OnEvent ignore by Init/Import : {0}", e.EventCode));
        }
        else
        {
            string sIP;
            try
            {
                switch ((int)e.EventCode - 4)
                {
                    case 0:
                        // Object events (code 4) and media-info change events (case 4, code 8) are
                        // skipped while a connection sequence is recorded or a reconnect is in
                        // progress.
                        if ((*ConnectionSeq(t) != 0) || *Reconnecting(t) != 0)
                        {
                            break;
                        }
                        OnObjectEvent(t, e);
                        break;

                    case 1:
                        OnVideoInfoChangeEvent(t, e);
                        break;

                    case 2:
                        OnRecordDiskChangeEvent(t, e);
                        break;

                    case 4:
                        if ((*ConnectionSeq(t) != 0) || *Reconnecting(t) != 0)
                        {
                            break;
                        }
                        OnMediaInfoChangeEvent(t, e);
                        break;

                    // Codes 9 and 10 share one handler, as do the other grouped cases below.
                    case 5:
                    case 6:
                        OnDiskAddedOrRemovedEvent(t, e);
                        break;

                    case 10:
                        OnMediaReadyConnection(t, e);
                        OnMediaReadyEvent(t, e);
                        break;

                    // Empty cases consume their code so it does not reach OnOtherEvent.
                    case 11:
                        break;

                    case 14:
                        OnMasterServerReconnectSuccessEvent(t, e);
                        break;

                    case 16:
                        OnSystemLogEvent(t, e);
                        break;

                    case 18:
                        OnInvalidLicenseEvent(t, e);
                        break;

                    case 20:
                        OnNTPStatusEvent(t, e);
                        break;

                    case 26:
                        break;

                    case 27:
                    case 28:
                    case 29:
                    case 33:
                    case 34:
                        OnServerStateEvent(t, e);
                        break;

                    case 30:
                        OnSetupAuthEvent(t, e);
                        break;

                    case 31:
                    case 32:
                        OnSystemResetOrRestartEvent(t, e);
                        break;

                    case 35:
                    case 36:
                        OnDiskFullOrFailureEvent(t, e);
                        break;

                    case 37:
                        OnInsufficientDiskSpaceEvent(t, e);
                        break;

                    case 38:
                    case 39:
                        OnRAIDStatusErrorOrRebuildFailedEvent(t, e);
                        break;

                    case 40:
                        OnRAIDStatusInfoEvent(t, e);
                        break;

                    case 41:
                        OnProfileChangedEvent(t, e);
                        break;

                    // Any code without a case goes to OnOtherEvent.
                    default:
                        OnOtherEvent(t, e);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The address is read again here for the log line, and GetPort picks the SSL or
                // plain port.
                sIP = new string(AddressText(t));
                DataManager.WriteLine(string.Format("[{0}:{1}] Device_ms.OnEvent Exception : {2}", sIP, GetPort(t), ex));
            }
        }
    }

    /// <summary>
    /// Fills the event OID at byte 12 of the outward event for an alarm-output event. The alarm
    /// output is found by the event's uid, then the cameras and alarm outputs of its parent are
    /// listed; byte 8 comes from the first camera and byte 9 is the one-based position of this
    /// output in the alarm-output list.
    /// </summary>
    internal static unsafe void SetAlarmOutEventOid(CDevice *e, VNP_DEVICE_EVENT pDeviceEvent, xns_device_event_tag* pXnsDeviceEvent)
    {
        int eventIndex;
        List<VNP_BASE_UNIT> cameraUnitList, alarmOutUnitList;

        VNP_BASE_UNIT alarmOutUnit = DataManager.DM.GetObject(ConnectionId(e), pDeviceEvent.uid, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_DO_ALARM, (byte)0);

        if (alarmOutUnit != null)
        {
            cameraUnitList = DataManager.DM.GetAllCameras(ConnectionId(e), alarmOutUnit.parent_p_uid);
            alarmOutUnitList = DataManager.DM.GetAllAlarmOuts(ConnectionId(e), alarmOutUnit.parent_p_uid);
            if (cameraUnitList != null && cameraUnitList.Count > 0 && alarmOutUnitList != null)
            {
                VNP_CAMERA cameraUnit = (VNP_CAMERA)cameraUnitList[0];
                // eventIndex counts from 1 and stops at the match: for outputs A, B, C and a uid
                // matching B it is 2. With no match the loop ends at Count + 1, which the check
                // below reports.
                eventIndex = 1;
                foreach (var item in alarmOutUnitList)
                {
                    if (item.uid == pDeviceEvent.uid)
                    {
                        break;
                    }

                    eventIndex++;
                }


                if (eventIndex > alarmOutUnitList.Count)
                {
                    DataManager.WriteLine(string.Format("[Device_ms Event] OnEventCodeAlarmOut : Not Found AlarmOut"));
                }
                else
                {
                    // Type byte 23 heads this OID; the rest follows the camera OID layout, with
                    // the output's position in byte 9.
                    sbyte* eventOid = (sbyte*)pXnsDeviceEvent + 12;

                    eventOid[0] = 23;
                    eventOid[1] = (sbyte)OidPrefix(e)[0];
                    eventOid[2] = (sbyte)OidPrefix(e)[1];
                    eventOid[3] = (sbyte)OidPrefix(e)[2];
                    eventOid[4] = (sbyte)OidPrefix(e)[3];
                    eventOid[5] = (sbyte)OidPrefix(e)[4];
                    eventOid[6] = (sbyte)OidPrefix(e)[5];
                    eventOid[7] = 1;
                    eventOid[8] = (sbyte)cameraUnit.activate_index;
                    eventOid[9] = (sbyte)eventIndex;
                }
            }
            else
            {
                DataManager.WriteLine(string.Format("[Device_ms Event] OnEventCodeAlarmIn : Not Found cameras or alarmIns"));
            }
        }
        else
        {
            DataManager.WriteLine(string.Format("[Device_ms Event] OnEventCodeAlarmIn : Not Found Device"));
        }
    }

    /// <summary>
    /// Same as ToHexString(byte[]).
    /// </summary>
    internal static string EventToHexString(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        StringBuilder s;

        int i;

        s = new StringBuilder();
        i = 0;

        if (0 < value.Length)
        {
            do
            {
                s.AppendFormat("{0:X2}", value[i]);
                i++;
            }
            while (i < value.Length);
        }
        return s.ToString();
    }

    /// <summary>
    /// Same as ToText.
    /// </summary>
    internal static string EventToText(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Takes a request slot and forwards fields of the raw request to
    /// DataManager.DM.RequestMediaControl. The buffer is read as ints at indexes 0, 1, 2, 4, 5, 6
    /// and 7 (byte offsets 0 to 28) plus the single byte at offset 32; index 0 is narrowed to a
    /// byte.
    /// </summary>
    internal static unsafe void ExecuteMediaControl(CDevice * e, void* pData, uint nCommand, uint* pnSeq)
    {
        ReqSeq *pCurrentSeq;

        long timestamp;

        // The int at byte 8 is widened to long, so the timestamp is sign-extended.
        timestamp = *((int *)pData + 2);

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);
        // The slot's first ushort goes last, as the request sequence.
        DataManager.DM.RequestMediaControl(*((int *)pData + 5), (byte)*((int *)pData + 0), timestamp, *((int *)pData + 6), *((int *)pData + 1), (uint)*((int *)pData + 4), *((int *)pData + 7), (char)*((byte *)pData + 32), *(ushort *)pCurrentSeq);

    }

    /// <summary>
    /// Toggles digital auto tracking for one video. pData starts with an outward OID: byte 8
    /// selects the camera through GetCameraUid and byte 9 is a one-based index into that camera's
    /// video list. The int at byte 12 enables tracking only when it equals 1. No request slot is
    /// taken and no sequence is sent.
    /// </summary>
    internal static unsafe void ExecuteDigitalAutoTracking(CDevice * e, void* pData, uint nCommand, uint* pnSeq)
    {
        int nVideoUID;
        List<VNP_BASE_UNIT> list;

        // nVideoUID holds the camera uid from GetCameraUid, the parent whose videos are listed.
        // The int cast makes uids above int.MaxValue negative, and those are skipped like 0.
        nVideoUID = (int)GetCameraUid(e, (byte *)pData);

        if (nVideoUID > 0)
        {
            list = DataManager.DM.GetAllVideos(ConnectionId(e), (uint)nVideoUID);

            // A byte 9 of 0 gives index -1, which the range check rejects along with indexes at or
            // past the list count.
            int videoIndex = *((byte *)pData + 9) - 1;

            if (list != null && videoIndex >= 0 && videoIndex < list.Count && list[videoIndex] != null)
            {
                bool b;
                
                VNP_VIDEO video = (VNP_VIDEO)list[videoIndex];

                b = *((int *)pData + 3) == 1;

                DataManager.DM.RequestSetDigitalAutoTracking(ConnectionId(e), video.uid, b);
            }
        }
    }

    /// <summary>
    /// Starts an event search or a time search over the cameras named in the request.
    /// </summary>
    internal static unsafe void ExecuteSearch(CDevice * e, void* pData, uint nCommand, uint* pnSeq)
    {
        // camera OIDs occupy the request from byte 24 up to the field at byte 1308
        const int maxCamCount = (1308 - 24) / 10;

        // The count sits at byte 20 and is clamped to 0..128, since (1308 - 24) / 10 = 128 OIDs
        // fit; a count of 200 becomes 128 and -5 becomes 0.
        int nCamCount = *((int *)pData + 5);
        if (nCamCount < 0)
        {
            nCamCount = 0;
        }
        else if (nCamCount > maxCamCount)
        {
            nCamCount = maxCamCount;
        }

        uint[] l = new uint[nCamCount];

        for (int i = 0; i < nCamCount; ++i)
        {
            // OID i starts at byte 24 + 10 * i; an OID that resolves to no camera puts uid 0 into
            // the list rather than being dropped.
            l[i] = GetCameraUid(e, (byte *)pData + 24 + i * 10);
        }

        ReqSeq *pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        // The first 64 bits choose the search kind: any value other than 0 or all ones starts an
        // event search with the value truncated to int, otherwise a time search runs. Both pass
        // the ints at bytes 8, 12 and 1308.
        ulong timestamp = (ulong)*(long *)pData;

        if (timestamp != 0 && timestamp != ulong.MaxValue)
        {
            DataManager.DM.RequestEventSearch(ConnectionId(e), l, 2, (int)timestamp, *((int *)pData + 2), *((int *)pData + 3), *((int *)pData + 327), *(ushort *)pCurrentSeq);
        }
        else
        {
            DataManager.DM.RequestTimeSearch(ConnectionId(e), l, 2, *((int *)pData + 2), *((int *)pData + 3), *((int *)pData + 327), *(ushort *)pCurrentSeq);
        }
    }

    /// <summary>
    /// Switches one alarm output on or off. The camera is resolved from the OID at the start of
    /// pData, byte 9 is a one-based index into the alarm outputs of that camera's parent, and the
    /// int at byte 12 turns it on only when it equals 1.
    /// </summary>
    internal static unsafe void ExecuteAlarmOutControl(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        // The slot is taken before any lookup, so a request that finds no camera or output still
        // consumes a slot.
        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData);
        VNP_BASE_UNIT camera = DataManager.DM.GetObject(ConnectionId(e), uUID, (byte)VNPE_OBJECT_TYPE.VNP_OBJECT_CAMERA, (byte)0);

        if (camera != null)
        {
            List<VNP_BASE_UNIT> eAlarmOutUnitList;
            byte alarmOutIndex;
            
            eAlarmOutUnitList = DataManager.DM.GetAllAlarmOuts(ConnectionId(e), camera.parent_p_uid);
            alarmOutIndex = *((byte *)pData + 9);

            // Valid indexes run from 1 to the list count: with two outputs, a byte 9 of 3 or 0 is
            // only logged.
            if (eAlarmOutUnitList != null && alarmOutIndex >= 1 && eAlarmOutUnitList.Count >= alarmOutIndex)
            {
                VNP_BASE_UNIT alarmOutUnit;
                bool b;

                alarmOutUnit = eAlarmOutUnitList[alarmOutIndex - 1];
                b = *((int *)pData + 3) == 1;

                DataManager.DM.RequestAlarmOutControl(ConnectionId(e), alarmOutUnit.uid, b, *((ushort *)pCurrentSeq));
            }
            else
            {
                DataManager.WriteLine(string.Format("[Device_ms Execute] RequestAlarmOutControl : Not Found alarmIn"));
            }
        }
        else
        {
            DataManager.WriteLine(string.Format("[Device_ms Execute] RequestAlarmOutControl : Not Found camera"));
        }
    }

    /// <summary>
    /// This request carries the camera OID at byte 5532 rather than at the start of the buffer.
    /// </summary>
    internal static unsafe void ExecuteGetIVRule(CDevice * e, void* pData, uint nCommand, uint* pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData + 5532);
        DataManager.DM.RequestGetIVRule(ConnectionId(e), uUID, *((ushort *)pCurrentSeq));
    }

    /// <summary>
    /// Takes a slot, resolves the camera from the leading OID and asks for its current PTZ
    /// position.
    /// </summary>
    internal static unsafe void ExecuteGetPtzPos(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestGetPTZPos(ConnectionId(e), uUID, (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// The ints at bytes 12, 16 and 20 are sent as the middle arguments; the remaining numeric
    /// arguments are fixed at 0.
    /// </summary>
    internal static unsafe void ExecuteSetPtzPos(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestSetPTZPos(ConnectionId(e), uUID, 0, *((int *)pData + 3), *((int *)pData + 4), *((int *)pData + 5), 0, 0, (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// Same slot-then-lookup pattern, asking for the camera's position speed.
    /// </summary>
    internal static unsafe void ExecuteGetPtzPositionSpeed(CDevice * e, void * pData, uint nCommand, uint * pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestGetPtzPositionSpeed(ConnectionId(e), uUID, (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// Pan, tilt, zoom and speed are read as ints from bytes 12, 16, 20 and 24; bytes 10 and 11
    /// after the OID are not read.
    /// </summary>
    internal static unsafe void ExecuteSetPtzPositionSpeed(CDevice * e, void * pData, uint nCommand, uint * pnSeq)
    {
        ReqSeq *pCurrentSeq;
        VNP_PTZ_POS pPtzPos;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        pPtzPos = new VNP_PTZ_POS();
        pPtzPos.pan = *(int *)((byte *)pData + 12);
        pPtzPos.tilt = *(int *)((byte *)pData + 16);
        pPtzPos.zoom = *(int *)((byte *)pData + 20);
        pPtzPos.speed = *(int *)((byte *)pData + 24);

        uUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestSetPtzPositionSpeed(ConnectionId(e), uUID, pPtzPos, (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// No OID is resolved here: the first two uints of pData go to the request unchanged.
    /// </summary>
    internal static unsafe void ExecuteOverlapTrackNum(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        DataManager.DM.RequestOverlapTrackNum(ConnectionId(e), *(uint *)pData, *((uint *)pData + 1), (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// The three ushorts at bytes 10, 12 and 14 follow the OID directly; the character payload is
    /// always null.
    /// </summary>
    internal static unsafe void ExecuteExternalControl(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;
        uint uUID;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uUID = GetCameraUid(e, (byte *)pData);

        DataManager.DM.RequestExternalControl(ConnectionId(e), uUID, *((ushort *)pData + 5), *((ushort *)pData + 6), *((ushort *)pData + 7),
            (char[])null,
            (*((ushort *)pCurrentSeq)));
    }

    /// <summary>
    /// Sends an empty VNP_SNMP_INFO and returns the bool that RequestGetSNMP gives; pData is not
    /// read.
    /// </summary>
    internal static unsafe bool ExecuteGetSnmp(CDevice *e, void *pData, uint nCommand, uint *pnSeq)
    {
        ReqSeq *pCurrentSeq;
        VNP_SNMP_INFO eSnmpInfo;

		eSnmpInfo = new VNP_SNMP_INFO();

		pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        return DataManager.DM.RequestGetSNMP(ConnectionId(e), eSnmpInfo, *((ushort *)pCurrentSeq));
    }

    /// <summary>
    /// The image enhancement options, get and set requests share one pattern: take a slot, resolve
    /// the camera from the leading OID, send with the slot's sequence.
    /// </summary>
    internal static unsafe void ExecuteImageEnhancementOptions(CDevice * e, void* pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestImageInhanmentsOptions(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteImageEnhancementGet(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestImageInhanmentsGet(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteImageEnhancementSet(CDevice *e, void* pData, uint nCommand, uint* pnSeq)
    {
        ImageEnhancementRs imageEnhancementRs;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        imageEnhancementRs = new ImageEnhancementRs();

        imageEnhancementRs.m_nUID = GetCameraUid(e, (byte *)pData);
        // Any non-zero int at byte 44 enables DIS; the parameter comes from byte 12.
        imageEnhancementRs.m_bDISEnable = *((int *)pData + 11) != 0 ? true : false;
        imageEnhancementRs.m_nParameter = (uint)*((int *)pData + 3);

        DataManager.DM.RequestImageInhanmentsSet(ConnectionId(e), imageEnhancementRs, *((ushort *)pCurrentSeq));
    }

    /// <summary>
    /// The image camera options, get and set requests follow the same slot-then-lookup pattern.
    /// </summary>
    internal static unsafe void ExecuteImageCameraOptions(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestImageCameraOptions(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteImageCameraGet(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestImageCameraGet(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteImageCameraSet(CDevice *e, void* pData, uint nCommand, uint* pnSeq)
    {
        ImageCameraRs imageCameraRs;
        ReqSeq *pCurrentSeq;


        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        imageCameraRs = new ImageCameraRs();

        imageCameraRs.m_nUID = GetCameraUid(e, (byte *)pData);

        // Fields come from fixed int indexes: backlight from 53, 54 and 64 (bytes 212, 216, 256),
        // exposure from 3, 32 and 33 (bytes 12, 128, 132), day/night from 68 and 69 (bytes 272,
        // 276).
        imageCameraRs.m_ImageCameraBacklight.m_nParameter = (uint)*((int *)pData + 53);
        imageCameraRs.m_ImageCameraBacklight.m_nCompensationMode = (uint)*((int *)pData + 54);
        imageCameraRs.m_ImageCameraBacklight.m_nWDRLevel = (uint)*((int *)pData + 64);

        imageCameraRs.m_ImageCameraExposure.m_nParameter = (uint)*((int *)pData + 3);
        imageCameraRs.m_ImageCameraExposure.m_nPIRISMode = (uint)*((int *)pData + 32);
        imageCameraRs.m_ImageCameraExposure.m_nPIRISPosition = (uint)*((int *)pData + 33);

        imageCameraRs.m_ImageCameraDayNight.m_nParameter = (uint)*((int *)pData + 68);
        imageCameraRs.m_ImageCameraDayNight.m_nDayNightMode = (uint)*((int *)pData + 69);

        DataManager.DM.RequestImageCameraSet(ConnectionId(e), imageCameraRs, *((ushort *)pCurrentSeq));
    }

    /// <summary>
    /// The auto tracking options and get requests follow the same slot-then-lookup pattern.
    /// </summary>
    internal static unsafe void ExecuteAutotrackingOptions(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestAutotrackingOptions(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteAutotrackingGet(CDevice * e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestAutotrackingGet(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteAutotrackingSet(CDevice * e, void * pData, uint nCommand, uint* pnSeq)
    {
        AutotrackingRs autotrackingRs;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        autotrackingRs = new AutotrackingRs();

        autotrackingRs.m_nUID = GetCameraUid(e, (byte *)pData);
        autotrackingRs.m_nParameter = (uint)*((int *)pData + 3);

        // Any non-zero int at byte 16 enables auto tracking; the parameter is at byte 12.
        autotrackingRs.m_bEnable = *((int *)pData + 4) != 0 ? true : false;


        DataManager.DM.RequestAutotrackingSet(ConnectionId(e), autotrackingRs, *((ushort *)pCurrentSeq));        
    }

    internal static unsafe void ExecuteAutotrackingControl(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        AutotrackingControlRs acRs;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        acRs = new AutotrackingControlRs();

        acRs.m_nUID = GetCameraUid(e, (byte *)pData);
        acRs.m_nParameter = (uint)*((int *)pData + 3);
        // Target lock coordinates are signed ints at bytes 16 and 20; the parameter is at byte 12.
        acRs.m_nTargetLockCoordinateX = *((int *)pData + 4);
        acRs.m_nTargetLockCoordinateY = *((int *)pData + 5);

        DataManager.DM.RequestAutotrackingControl(ConnectionId(e), acRs, *((ushort *)pCurrentSeq));  
    }

    /// <summary>
    /// Focus options follow the same slot-then-lookup pattern.
    /// </summary>
    internal static unsafe void ExecuteImageFocusOptions(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestImageFocusOptions(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecuteImageFocusControl(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        ImageFocusControlRs imageFocusRs;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        imageFocusRs = new ImageFocusControlRs();

        imageFocusRs.m_nUID = GetCameraUid(e, (byte *)pData);
        imageFocusRs.m_nParameter = (uint)*((int *)pData + 3);
        // Focus and zoom are signed ints at bytes 16 and 20.
        imageFocusRs.m_nFocus = *((int *)pData + 4);
        imageFocusRs.m_nZoom = *((int *)pData + 5);

        DataManager.DM.RequestImageFocusControl(ConnectionId(e), imageFocusRs, *((ushort *)pCurrentSeq));  

    }

    internal static unsafe void ExecutePtzGetPosNormalize(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        uint uiUID;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        uiUID = GetCameraUid(e, (byte *)pData);
        DataManager.DM.RequestPtzGetPosNormalize(ConnectionId(e), uiUID, *((ushort *)pCurrentSeq));
    }

    internal static unsafe void ExecutePtzSetPosNormalize(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        PtzPosNormalize d;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        d = new PtzPosNormalize();

        d.m_nUID = GetCameraUid(e, (byte *)pData);
        // Pan, tilt and zoom are read as floats at bytes 12, 16 and 20, speed as an int at byte
        // 24.
        d.m_fPan = *((float *)pData + 3);
        d.m_fTilt = *((float *)pData + 4);
        d.m_fZoom = *((float *)pData + 5);
        d.m_nSpeed = (uint)*((int *)pData + 6);


        DataManager.DM.RequestPtzSetPosNormalize(ConnectionId(e), d, *((ushort *)pCurrentSeq));  
    }

    internal static unsafe void ExecuteDefog(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        Defog d;
        ReqSeq *pCurrentSeq;
        int n;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        // Command 164 sends cmd 1 and every other command sends 0; mode and level come from the
        // ints at bytes 12 and 16.
        n = (nCommand == 164u) ? 1 : 0;

        d = new Defog();
        d.uid = (int)GetCameraUid(e, (byte *)pData);
        d.cmd = n;
        d.mode = (int)*((int *)pData + 3);
        d.level = (uint)*((int *)pData + 4);
        
        DataManager.DM.RequestDefog(ConnectionId(e), d, *((ushort *)pCurrentSeq));  
    }

    internal static unsafe void ExecuteAlarmOutSetup(CDevice *e, void * pData, uint nCommand, uint* pnSeq)
    {
        AlarmOutSetupRs d;
        ReqSeq *pCurrentSeq;

        pCurrentSeq = GetCurrentSeq(e, DataManager.DM.Sequence, nCommand, (ushort)(*pnSeq), (uint)ConnectionId(e), 0, null);

        d = new AlarmOutSetupRs();

        // Type, mode and duration are the ints at bytes 12, 16 and 20.
        d.m_nUID = GetCameraUid(e, (byte *)pData);
        d.m_nType = (int)*((int *)pData + 3);
        d.m_nMode = (int)*((int *)pData + 4);
        d.m_nDuration = (int)*((int *)pData + 5);

        DataManager.DM.RequestAlarmOutSetup(ConnectionId(e), d, *((ushort *)pCurrentSeq));  
    }

    /// <summary>
    /// Same parsing as HexToOid.
    /// </summary>
    internal static unsafe byte* ExecuteHexToOid(string oid, byte * oidArray)
    {
        int i = 0;
        do
        {
            *(sbyte *)(i + oidArray) = Convert.ToSByte(oid.Substring(((int)i << 1), 2), 16);
            i++;

        } while (i < 10);

        return oidArray;
    }

    /// <summary>
    /// Same as ToText.
    /// </summary>
    internal static string ExecuteToText(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Same as TextToBytes.
    /// </summary>
    internal static void ExecuteToBytes(string name, ref byte[] value)
    {
        if (name != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            value = encoding.GetBytes(name);
        }
    }

    /// <summary>
    /// Copies nCnt raw bytes without stopping at a NUL. A null source gives null, unlike the text
    /// helpers that return an empty string; nCnt 0 gives an empty array.
    /// </summary>
    internal static unsafe byte [] CopyBytes(sbyte * szSrc, uint nCnt)
    {
        if (szSrc == null)
        {
            return null;
        }

        byte [] value = new byte [nCnt];

        int i;
        i = 0;

        if (0 < nCnt)
        {
            do
            {
                value[i] = *(byte *)(szSrc + i);
                i++;
            }
            while ((uint)i < nCnt);
        }

        return value;
    }

    /// <summary>
    /// Deserializes the XML into MsDeviceIpInstall and sends a device IP-install request with the
    /// slot's sequence. Returns 0 on success and also when the XML yields no object, in which case
    /// nothing is sent; returns 5 when the request call returns false.
    /// </summary>
    internal static unsafe uint ConfigDeviceIpInstall(CDevice * e, xns_ms_config_tag* obj, ReqSeq* currentSeq, string xml)
    {
        uint nRes;

        nRes = 0;

        MsDeviceIpInstall msDevInstall;
        msDevInstall = XMLSerializeManager.DeserializeObject<MsDeviceIpInstall>(xml);
        if (msDevInstall != null)
        {
            VNP_DEVICE_IPINSTALL deviceBaseInfo = new VNP_DEVICE_IPINSTALL();

            // Each string field is encoded only when present, so absent ones keep the default of
            // the new VNP_DEVICE_IPINSTALL.
            string vendorName = msDevInstall.VendorName;
            if (vendorName != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.vendor_name = encoding.GetBytes(vendorName);
            }

            string modelName = msDevInstall.ModelName;
            if (modelName != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.model_name = encoding.GetBytes(modelName);
            }

            string deviceName = msDevInstall.DeviceName;
            if (deviceName != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.device_name = encoding.GetBytes(deviceName);
            }

            string mac_addr = msDevInstall.MacAddr;
            if (mac_addr != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.mac_addr = encoding.GetBytes(mac_addr);
            }

            string ip_addr = msDevInstall.IpAddr;
            if (ip_addr != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.ip_addr = encoding.GetBytes(ip_addr);
            }

            string subnet_addr = msDevInstall.SubnetAddr;
            if (subnet_addr != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.subnet_addr = encoding.GetBytes(subnet_addr);
            }

            string gateway_addr = msDevInstall.GatewayAddr;
            if (gateway_addr != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.gateway_addr = encoding.GetBytes(gateway_addr);
            }

            // Ports are cast to ushort, keeping the low 16 bits in an unchecked context: 70000
            // becomes 70000 - 65536 = 4464.
            deviceBaseInfo.port = (ushort)msDevInstall.Port;
            deviceBaseInfo.http_port = (ushort)msDevInstall.HttpPort;


            // The password goes through Encrypt.EncryptString before it is encoded.
            string encPassword = Encrypt.EncryptString(msDevInstall.Password);

            if (encPassword != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                deviceBaseInfo.password = encoding.GetBytes(encPassword);
            }

            if (DataManager.DM.RequestDeviceIpInstall(ConnectionId(e), deviceBaseInfo, *((ushort *)currentSeq)) == false)
            {
                nRes = 5;
            }
        }

        return nRes;
    }

    /// <summary>
    /// Returns 0 whatever the request call reports.
    /// </summary>
    internal static unsafe uint ConfigGetMonitoringInfo(CDevice * e, xns_ms_config_tag* obj, ReqSeq* currentSeq, string xml)
    {
        DataManager.DM.RequestGetMonitoringInfo(ConnectionId(e), *((ushort *)currentSeq));
        return 0;
    }

    /// <summary>
    /// Maps the NAS fields of the XML onto a VNP_NAS, encoding each string only when present, and
    /// sends a connection check; the return value is always 0.
    /// </summary>
    internal static unsafe uint ConfigCheckNasConnection(CDevice * e, xns_ms_config_tag* obj, ReqSeq* currentSeq, string xml)
    {
        NASInfo pInfo = XMLSerializeManager.DeserializeObject<NASInfo>(xml);
        VNP_NAS nasUnit = new VNP_NAS();


        string diskName = pInfo.DiskName;
        if (diskName != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.disk_name = encoding.GetBytes(diskName);
        }

        string nasPath = pInfo.NASPath;
        if (nasPath != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.nas_path = encoding.GetBytes(nasPath);
        }

        string id = pInfo.NASID;
        if (id != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.nas_id = encoding.GetBytes(id);
        }

        string pw = pInfo.NASPW;
        if (pw != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.nas_pw = encoding.GetBytes(pw);
        }

        string windowsId = pInfo.WindowsID;
        if (windowsId != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.windows_id = encoding.GetBytes(windowsId);
        }

        string windowsPw = pInfo.WindowsPW;
        if (windowsPw != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            nasUnit.windows_pw = encoding.GetBytes(windowsPw);
        }

        nasUnit.retry_time = pInfo.RetryTime;
        nasUnit.retry_count = pInfo.RetryCount;
        DataManager.DM.RequestCheckNasConnection(ConnectionId(e), nasUnit, *((ushort *)currentSeq));


        return 0;
    }

    /// <summary>
    /// Same parsing as HexToOid.
    /// </summary>
    internal static unsafe byte* ConfigHexToOid(string oid, byte* oidArray)
    {
        int i = 0;
        do
        {
            *(sbyte*)(i + oidArray) = Convert.ToSByte(oid.Substring(((int)i << 1), 2), 16);
            i++;

        } while (i < 10);

        return oidArray;
    }


    /// <summary>
    /// Same as TextToBytes.
    /// </summary>
    internal static void ConfigToBytes(string name, ref byte[] value)
    {
        if (name != null)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            value = encoding.GetBytes(name);
        }
    }

    /// <summary>
    /// Same as ToText.
    /// </summary>
    internal static string ConfigToText(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Logs every response with address and port, then routes by code minus 1, so case k handles
    /// response code k + 1. Handler exceptions are logged and not rethrown.
    /// </summary>
    internal static unsafe void OnResponse(CDevice *t, DeviceEventArgs e)
    {
        string sIP;
        try
        {
            sIP = new string(AddressText(t));
            DataManager.WriteLine(string.Format("[{0}:{1}] Device_ms.OnRes {2}", sIP, GetPort(t), e.ResponseCode));
            switch ((int)e.ResponseCode - 1)
            {
                case 0:
                    // Code 1 updates the SSL flag only when data came with it, an int of 1 meaning
                    // SSL and anything else plain, and always refreshes the SSL port from
                    // DataManager.DM.
                    if (e.Data != null)
                    {
                        *UseSsl(t) = (int)e.Data == 1 ? (byte)1 : (byte)0;
                    }
                    *SslPort(t) = (int)DataManager.DM.GetSslCtrlPort(ConnectionId(t));
                    break;

                case 1:
                case 4:
                    OnConnectFailedOrDisconnectResponse(t, e);
                    break;

                case 2:
                    // The address read for the log line is handed on to the authentication
                    // handler.
                    OnAuthenticateOkResponse(t, e, sIP);
                    break;

                case 3:
                    OnAuthenticateFailedResponse(t, e);
                    break;

                // Codes 27, 139 and 140 are consumed without action.
                case 26:
                    break;

                case 28:
                case 30:
                    OnConfigImportOrExportOkResponse(t, e);
                    break;

                case 29:
                case 31:
                    OnConfigImportOrExportFailedResponse(t, e);
                    break;

                case 32:
                case 34:
                    OnCreateOrDeleteObjectOkResponse(t, e);
                    break;

                case 33:
                case 35:
                    OnCreateOrDeleteObjectFailedResponse(t, e);
                    break;

                case 36:
                case 37:
                case 99:
                    OnChangeObjectOrSSLConfigResponse(t, e);
                    break;

                case 38:
                case 39:
                    OnChangeVideoSettingsResponse(t, e);
                    break;

                case 40:
                case 41:
                case 42:
                case 43:
                    OnNTPOrInternetTimeResponse(t, e);
                    break;

                case 83:
                case 84:
                case 85:
                case 87:
                case 89:
                case 106:
                case 108:
                case 124:
                case 144:
                    OnMediaOrSearchResponse(t, e);
                    break;

                case 93:
                    OnObjectListResponse(t, e);
                    break;

                case 97:
                    OnGetIVRuleResponse(t, e);
                    break;

                case 98:
                    OnPresetResponse(t, e);
                    break;

                case 100:
                    OnGetABSSetupAuthResponse(t, e);
                    break;

                case 104:
                    OnTimeZoneResponse(t, e);
                    break;

                // Code 106 sends a fresh object-list request instead of calling a handler.
                case 105:
                    RequestObjectList(t);
                    break;

                case 118:
                    OnStorageServerAutoScanResponse(t, e);
                    break;

                case 120:
                    OnManualBackupInProgressResponse(t, e);
                    break;

                case 122:
                    OnManualBackupCanceledResponse(t, e);
                    break;

                case 126:
                    OnMediaInfoResponse(t, e);
                    break;

                case 128:
                case 129:
                    OnDeviceIpInstallResponse(t, e);
                    break;

                case 130:
                case 131:
                    OnDeviceAutoScanResponse(t, e);
                    break;

                case 132:
                    OnMediaLinkResponse(t, e);
                    break;

                case 138:
                    break;

                case 139:
                    break;

                case 140:
                case 141:
                    OnGetMonitoringInfoResponse(t, e);
                    break;

                case 142:
                case 143:
                    OnCheckNasConnectionResponse(t, e);
                    break;

                case 147:
                case 148:
                    OnSystemInitializationResponse(t, e);
                    break;

                case 151:
                case 152:
                    OnFirmwareUpgradeResponse(t, e);
                    break;

                case 153:
                    OnFirmwareUpgradeInProgressResponse(t, e);
                    break;

                case 154:
                    OnConfigExportInProgressResponse(t, e);
                    break;

                case 155:
                case 156:
                    OnLogSearchResponse(t, e);
                    break;

                case 157:
                case 158:
                    OnDeleteLogSearchResultsResponse(t, e);
                    break;

                case 159:
                case 160:
                    OnWindowsLogonResponse(t, e);
                    break;

                case 161:
                case 162:
                    OnTestEmailResponse(t, e);
                    break;

                case 163:
                case 164:
                    OnTestDDNSResponse(t, e);
                    break;

                case 165:
                case 166:
                    OnTestFTPBackupResponse(t, e);
                    break;

                case 167:
                case 168:
                    OnCalculateManualBackupSizeResponse(t, e);
                    break;

                case 169:
                case 170:
                    OnManualBackupResponse(t, e);
                    break;

                case 171:
                case 172:
                    OnCancelManualBackupResponse(t, e);
                    break;

                case 173:
                case 174:
                    OnDeleteRecordingFilesResponse(t, e);
                    break;

                case 175:
                case 176:
                    OnAutoDiskDistributionResponse(t, e);
                    break;

                case 177:
                case 178:
                    OnDeviceConnectionResponse(t, e);
                    break;

                case 179:
                case 180:
                    OnGetSetupAuthResponse(t, e);
                    break;

                case 181:
                case 182:
                    OnPTZResponse(t, e);
                    break;

                case 183:
                case 184:
                    OnRecordingResponse(t, e);
                    break;

                case 185:
                case 186:
                    OnRestartDeviceResponse(t, e);
                    break;

                case 187:
                case 188:
                case 189:
                case 190:
                case 191:
                case 192:
                case 193:
                case 194:
                    OnArchivingScheduleOrVaMappingResponse(t, e);
                    break;

                case 195:
                case 196:
                    OnGetSSLConfigResponse(t, e);
                    break;

                case 197:
                case 198:
                    OnDiskInfoListResponse(t, e);
                    break;

                case 199:
                case 200:
                    OnGetDashScheduleResponse(t, e);
                    break;

                case 219:
                case 220:
                    OnCameraRequestResponse(t, e);
                    break;

                // Unlisted codes go to OnOtherResponse.
                default:
                    OnOtherResponse(t, e);
                    break;
            }
        }
        catch (Exception ex)
        {
            sIP = new string(AddressText(t));
            DataManager.WriteLine(string.Format("[{0}:{1}] Device_ms.OnResponse Exception : {2}", sIP, GetPort(t), ex));
        }
    }

    /// <summary>
    /// e.Data is cast straight to VNP_RES_TIMEZONE_INFO; a failed cast is caught and logged by
    /// OnResponse.
    /// </summary>
    internal static unsafe void OnTimeZoneResponse(CDevice * t, DeviceEventArgs e)
    {
        VNP_RES_TIMEZONE_INFO timeZoneInfo = (VNP_RES_TIMEZONE_INFO)e.Data;

        EmitTimeZone(t, timeZoneInfo);
    }

    /// <summary>
    /// Sends DataManager.DM.Sequence directly; no request slot is taken.
    /// </summary>
    internal static unsafe void RequestObjectList(CDevice* e)
    {
        DataManager.DM.RequestObjectList(ConnectionId(e), DataManager.DM.Sequence);
    }

    /// <summary>
    /// Maps a Description value to a numeric code. The switch uses the value minus 1, so value 1
    /// (case 0) gives 5 and value 14 (case 13) also gives 5; values with no case, such as 2, give
    /// 1. The device record is not read.
    /// </summary>
    internal static unsafe int ConvertDescription(CDevice* e, Description description)
    {
        switch ((int)description - 1)
        {
            case 0:
                return 5;

            case 2:
                return 19;

            case 3:
                return 20;

            case 4:
                return 34;

            case 5:
                return 33;

            case 6:
                return 35;

            case 7:
                return 1028;

            case 8:
                return 1029;

            case 9:
                return 65553;

            case 11:
                return 4106;

            case 13:
                return 5;

            case 14:
                return 9;

            case 15:
                return 3;

            case 17:
                return 40;

            case 18:
                return 38;

            case 23:
                return 35;

            case 26:
                return 4107;

            case 28:
                return 65560;

            case 29:
                return 59;

            case 30:
                return 65558;

            case 31:
                return 65559;

            case 34:
                return 81;

            case 39:
                return 87;

            case 52:
                return 52;

            case 53:
                return 65561;

            case 57:
                return 90;

            case 58:
                return 65569;

            case 60:
                return 65585;

            case 61:
                return 42;

            case 62:
                return 10;

            case 63:
                return 65574;

            case 64:
                return 65595;

            case 65:
                return 0;

            case 66:
                return 21;

            case 67:
                return 65597;

            case 68:
                return 37;

            default:
                break;
        }

        return 1;
    }

    /// <summary>
    /// Same as ToHexString(byte[]).
    /// </summary>
    internal static string ResponseToHexString(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        StringBuilder s;

        int i;

        s = new StringBuilder();
        i = 0;

        if (0 < value.Length)
        {
            do
            {
                s.AppendFormat("{0:X2}", value[i]);
                i++;
            }
            while (i < value.Length);
        }
        return s.ToString();
    }

    /// <summary>
    /// Same as ToText.
    /// </summary>
    internal static string ResponseToText(byte[] value)
    {
        if (value == null)
        {
            return "";
        }

        string result;

        result = Encoding.UTF8.GetString(value);

        int strMax;
        strMax = result.IndexOf('\0');
        if (strMax >= 0)
        {
            result = result.Remove(strMax);
        }

        return result;
    }

    /// <summary>
    /// Turns a drive letter in the first byte into one bit: A to Z and a to z map to 1 &lt;&lt;
    /// (letter - A), so A gives 1, c gives 4 and Z gives 33554432. Cases 32 to 57 are the lowercase
    /// letters, 32 above their uppercase forms. Any other first byte, an empty array or null gives
    /// 0.
    /// </summary>
    internal static uint ConvertDiskInfo(byte[] diskName)
    {
        uint result = 0;

        if (diskName != null && diskName.Length >= 1)
        {
            byte diskNameChar = diskName[0];

            switch (diskNameChar - 65)
            {
                case 0:
                case 32:
                    result = 1;
                    break;

                case 1:
                case 33:
                    result = 2;
                    break;

                case 2:
                case 34:
                    result = 4;
                    break;

                case 3:
                case 35:
                    result = 8;
                    break;

                case 4:
                case 36:
                    result = 16;
                    break;

                case 5:
                case 37:
                    result = 32;
                    break;

                case 6:
                case 38:
                    result = 64;
                    break;

                case 7:
                case 39:
                    result = 128;
                    break;

                case 8:
                case 40:
                    result = 256;
                    break;

                case 9:
                case 41:
                    result = 512;
                    break;

                case 10:
                case 42:
                    result = 1024;
                    break;

                case 11:
                case 43:
                    result = 2048;
                    break;

                case 12:
                case 44:
                    result = 4096;
                    break;

                case 13:
                case 45:
                    result = 8192;
                    break;

                case 14:
                case 46:
                    result = 16384;
                    break;

                case 15:
                case 47:
                    result = 32768;
                    break;

                case 16:
                case 48:
                    result = 65536;
                    break;

                case 17:
                case 49:
                    result = 131072;
                    break;

                case 18:
                case 50:
                    result = 262144;
                    break;

                case 19:
                case 51:
                    result = 524288;
                    break;

                case 20:
                case 52:
                    result = 1048576;
                    break;

                case 21:
                case 53:
                    result = 2097152;
                    break;

                case 22:
                case 54:
                    result = 4194304;
                    break;

                case 23:
                case 55:
                    result = 8388608;
                    break;

                case 24:
                case 56:
                    result = 16777216;
                    break;

                case 25:
                case 57:
                    result = 33554432;
                    break;
            }

            return result;
        }
        return 0;
    }

    /// <summary>
    /// Identity for 0 to 5; any other value becomes 0.
    /// </summary>
    internal static uint vnp2xns_AutoRecoveryBackupErrType(uint vnp)
    {
        switch (vnp)
        {
            case 0:
                return 0;

            case 1:
                return 1;

            case 2:
                return 2;

            case 3:
                return 3;

            case 4:
                return 4;

            case 5:
                return 5;
        }

        return 0;
    }

    /// <summary>
    /// Identity for 0 to 3; any other value becomes 0.
    /// </summary>
    internal static uint vnp2xns_MetadataType(uint vnp)
    {
        switch(vnp)
        {
            case 0:
                {
                    return 0;
                }

            case 1:
                {
                    return 1;
                }

            case 2:
                {
                    return 2;
                }

            case 3:
                {
                    return 3;
                }
        }

        return 0;
    }

    /// <summary>
    /// Translates the store's unit capability mask into the outward layout. Flags gate groups:
    /// live_login gates bit 0x1, search_login adds 0x4000 unconditionally and gates 0x2, listen
    /// gates 0x8 and 0x10, search_backup gates 0x1000, live_ptz gates 0x20. The remaining bits map
    /// without a flag, and input bits not tested are dropped. With all flags true, vnp 0x3 gives
    /// 0x4003.
    /// </summary>
    internal static uint vnp2xns_UnitCap(long vnp, [MarshalAs(UnmanagedType.U1)] bool live_login, [MarshalAs(UnmanagedType.U1)] bool live_ptz,
            [MarshalAs(UnmanagedType.U1)] bool search_login, [MarshalAs(UnmanagedType.U1)] bool search_backup, [MarshalAs(UnmanagedType.U1)] bool listen)
    {
        int nCap = 0;

        if (live_login && (vnp & 0x1L) != 0)
        {
            nCap = 1;
        }

        if (search_login)
        {
            nCap |= 0x4000;

            if ((vnp & 0x2L) != 0)
            {
                nCap |= 0x2;
            }
        }

        if (listen)
        {
            if ((vnp & 0x8L) != 0)
            {
                nCap |= 0x8;
            }

            if ((vnp & 0x10L) != 0)
            {
                nCap |= 0x10;
            }
        }

        if (search_backup)
        {
            if ((vnp & 0x1000L) != 0)
            {
                nCap |= 0x1000;
            }
        }

        if (live_ptz && (vnp & 0x20L) != 0)
        {
            nCap |= 0x20;
        }

        // Bits 0x40, 0x80, 0x100, 0x200, 0x400 and 0x800 keep their position; the checks from
        // 0x8000 on move bits elsewhere, for example 0x10000 becomes 0x80000 and 0x2000000 becomes
        // 0x10000.
        if ((vnp & 0x40L) != 0)
        {
            nCap |= 0x40;
        }

        long vnpTalk = vnp & 0x100L;
        if (vnpTalk != 0)
        {
            nCap |= 0x100;
        }

        long vnpVideo = vnp & 0x200L;
        if (vnpVideo != 0)
        {
            nCap |= 0x200;
        }

        if ((vnp & 0x400L) != 0)
        {
            nCap |= 0x400;
        }

        if ((vnp & 0x800L) != 0)
        {
            nCap |= 0x800;
        }

        // Input bit 0x8000 also sets output 0x100, so 0x100 appears when either input 0x100 or
        // 0x8000 is set.
        if ((vnp & 0x8000L) != 0)
        {
            nCap |= 0x100;
        }

        if ((vnp & 0x10000L) != 0)
        {
            nCap |= 0x80000;
        }

        if ((vnp & 0x80000L) != 0)
        {
            nCap |= 0x2000000;
        }

        if ((vnp & 0x100000L) != 0)
        {
            nCap |= 0x10000000;
        }

        if ((vnp & 0x200000L) != 0)
        {
            nCap |= 0x20000000;
        }

        if ((vnp & 0x400000L) != 0)
        {
            nCap |= 0x8000000;
        }

        if ((vnp & 0x1000000L) != 0)
        {
            nCap |= 0x40000000;
        }

        if ((vnp & 0x2000000L) != 0)
        {
            nCap |= 0x10000;
        }

        if ((vnp & 0x20000L) != 0)
        {
            nCap |= 0x40000;
        }

        if ((vnp & 0x80L) != 0)
        {
            nCap |= 0x80;
        }

        if (vnpVideo != 0)
        {
            nCap |= 0x200;
        }

        if (vnpTalk != 0)
        {
            nCap |= 0x100;
        }

        if ((vnp & 0x4000L) != 0)
        {
            nCap |= 0x8000;
        }

        // nCap is an int, but no mapping sets the top bit, so the cast to uint keeps the value.
        return (uint)nCap;
    }

    /// <summary>
    /// Maps store bits from 0x800000 upward into the second outward mask. Bits 0x20000, 0x100000
    /// and 0x200000, together 0x320000, are always set, so even an input of 0 returns 0x320000.
    /// </summary>
    internal static uint vnp2xns_UnitCap2(long vnp)
    {
        uint nCap = 0;

        if ((vnp & 0x800000L) != 0)
        {
            nCap = 0x40;
        }

        if ((vnp & 0x10000000L) != 0)
        {
            nCap |= 0x1000;
        }

        if ((vnp & 0x20000000L) != 0)
        {
            nCap |= 0x2000;
        }

        if ((vnp & 0x40000000L) != 0)
        {
            nCap |= 0x80000;
        }

        if ((vnp & 0x4000000L) != 0)
        {
            nCap |= 0x200;
        }

        if ((vnp & 0x8000000L) != 0)
        {
            nCap |= 0x400;
        }

        if ((vnp & 0x200000000L) != 0)
        {
            nCap |= 0x2000000;
        }

        if ((vnp & 0x2000000000L) != 0)
        {
            nCap |= 0x4000000;
        }

        if ((vnp & 0x40000000000L) != 0)
        {
            nCap |= 0x800000;
        }

        nCap |= 0x320000;

        return nCap;
    }

    /// <summary>
    /// Third mask; unlike UnitCap2 nothing is set unconditionally, so an input of 0 returns 0.
    /// </summary>
    internal static uint vnp2xns_UnitCap3(long vnp)
    {
        uint nCap = 0;

        if ((vnp & 0x80000000L) != 0)
        {
            nCap = 0x100;
        }

        if ((vnp & 0x100000000L) != 0)
        {
            nCap |= 0x200;
        }

        if ((vnp & 0x400000000L) != 0)
        {
            nCap |= 0x400;
        }

        if ((vnp & 0x800000000L) != 0)
        {
            nCap |= 0x8000;
        }

        if ((vnp & 0x1000000000L) != 0)
        {
            nCap |= 0x10000;
        }

        if ((vnp & 0x4000000000L) != 0)
        {
            nCap |= 0x40000;
        }

        if ((vnp & 0x8000000000L) != 0)
        {
            nCap |= 0x80000;
        }

        if ((vnp & 0x10000000000L) != 0)
        {
            nCap |= 0x100000;
        }

        if ((vnp & 0x20000000000L) != 0)
        {
            nCap |= 0x200000;
        }

        if ((vnp & 0x80000000000L) != 0)
        {
            nCap |= 0x800000;
        }

        if ((vnp & 0x400000000000L) != 0)
        {
            nCap |= 0x40000000;
        }

        if ((vnp & 0x10000000000000L) != 0)
        {
            nCap |= 0x40;
        }

        return nCap;
    }

    /// <summary>
    /// Fourth mask, taking four high store bits to outward bits 0x1 to 0x8.
    /// </summary>
    internal static uint vnp2xns_UnitCap4(long vnp)
    {
        uint nCap = 0;

        if ((vnp & 0x800000000000L) != 0)
        {
            nCap = 0x1;
        }

        if ((vnp & 0x2000000000000L) != 0)
        {
            nCap |= 0x2;
        }

        if ((vnp & 0x4000000000000L) != 0)
        {
            nCap |= 0x4;
        }

        if ((vnp & 0x8000000000000L) != 0)
        {
            nCap |= 0x8;
        }

        return nCap;
    }


    /// <summary>
    /// With live_ptz false the result is 0. With it true each known bit moves to its outward
    /// position and 0x30000000 is always added, so input 0 returns 0x30000000 and input 0x1 returns
    /// 0x30000200.
    /// </summary>
    internal static uint vnp2xns_PtzCap(uint vnp, [MarshalAs(UnmanagedType.U1)] bool live_ptz)
    {
        uint nCap = 0;

        if (live_ptz)
        {
            if ((vnp & 0x1u) != 0)
            {
                nCap = 0x200;
            }

            if ((vnp & 0x2u) != 0)
            {
                nCap |= 0x400;
            }

            if ((vnp & 0x4u) != 0)
            {
                nCap |= 0x800;
            }

            if ((vnp & 0x40u) != 0)
            {
                nCap |= 0x1000;
            }

            if ((vnp & 0x8u) != 0)
            {
                nCap |= 0x8;
            }

            if ((vnp & 0x10u) != 0)
            {
                nCap |= 0x10;
            }

            if ((vnp & 0x20u) != 0)
            {
                nCap |= 0x2;
            }

            if ((vnp & 0x100u) != 0)
            {
                nCap |= 0x80;
            }

            if ((vnp & 0x200u) != 0)
            {
                nCap |= 0x20;
            }

            if ((vnp & 0x400u) != 0)
            {
                nCap |= 0x40;
            }

            if ((vnp & 0x800u) != 0)
            {
                nCap |= 0x100;
            }

            if ((vnp & 0x1000u) != 0)
            {
                nCap |= 0x2000;
            }

            if ((vnp & 0x2000u) != 0)
            {
                nCap |= 0x4000;
            }

            if ((vnp & 0x4000u) != 0)
            {
                nCap |= 0x10000;
            }

            if ((vnp & 0x8000u) != 0)
            {
                nCap |= 0x20000;
            }

            if ((vnp & 0x10000u) != 0)
            {
                nCap |= 0x40000;
            }

            if ((vnp & 0x20000u) != 0)
            {
                nCap |= 0x80000;
            }

            if ((vnp & 0x40000u) != 0)
            {
                nCap |= 0x100000;
            }

            if ((vnp & 0x80000u) != 0)
            {
                nCap |= 0x200000;
            }

            if ((vnp & 0x100000u) != 0)
            {
                nCap |= 0x2000000;
            }

            if ((vnp & 0x200000u) != 0)
            {
                nCap |= 0x400000;
            }

            if ((vnp & 0x400000u) != 0)
            {
                nCap |= 0x800000;
            }

            if ((vnp & 0x800000u) != 0)
            {
                nCap |= 0x4000000;
            }

            if ((vnp & 0x2000000u) != 0)
            {
                nCap |= 0x40000000;
            }

            if ((vnp & 0x4000000u) != 0)
            {
                nCap |= 0x80000000;
            }


            nCap |= 0x30000000;
        }

        return nCap;
    }

    /// <summary>
    /// Reads bits 0x8000000, 0x10000000 and 0x20000000 of the same PTZ value into outward bits 0x1,
    /// 0x2 and 0x4; the result is 0 when live_ptz is false.
    /// </summary>
    internal static uint vnp2xns_PtzCap2(uint vnp, [MarshalAs(UnmanagedType.U1)] bool live_ptz)
    {
        uint nCap = 0;

        if (live_ptz)
        {
            if ((vnp & 0x8000000u) != 0)
            {
                nCap = 0x1;
            }

            if ((vnp & 0x10000000u) != 0)
            {
                nCap |= 0x2;
            }

            if ((vnp & 0x20000000u) != 0)
            {
                nCap |= 0x4;
            }
        }

        return nCap;
    }

    /// <summary>
    /// Always reports 59, raised to 571 when store bit 0x200 is set; 571 is 59 plus 0x200 (512).
    /// </summary>
    internal static uint vnp2xns_PlayCap(uint vnp)
    {
        int nCap = 59;

        if ((vnp & 0x200u) == 0x200u)
        {
            nCap = 571;
        }

        return (uint)nCap;
    }

    /// <summary>
    /// Passes the value through unchanged, as does vnp2xns_SpeedSlowCap.
    /// </summary>
    internal static uint vnp2xns_SpeedCap(uint vnp)
    {
        return vnp;
    }

    internal static uint vnp2xns_SpeedSlowCap(uint vnp)
    {
        return vnp;
    }

    /// <summary>
    /// Only the four listed values map; everything else, including combinations of them, gives 0.
    /// </summary>
    internal static uint vnp2xns_MediaType(byte vnp)
    {
        if (vnp == 1)
        {
            return 1;
        }

        if (vnp == 2)
        {
            return 2;
        }

        if (vnp == 4)
        {
            return 32;
        }

        if (vnp == 128)
        {
            return 2048;
        }

        return 0;    
    }

    /// <summary>
    /// Each known store code maps to one outward bit and unknown codes give 0; xns2vnp_CodecType
    /// maps single bits back.
    /// </summary>
    internal static uint vnp2xns_CodecType(byte vnp)
    {
        if (vnp == 1)
        {
            return 0x1;
        }

        if (vnp == 2)
        {
            return 0x2;
        }

        if (vnp == 3)
        {
            return 0x4;
        }

        if (vnp == 4)
        {
            return 0x8;
        }

        if (vnp == 17)
        {
            return 0x10;
        }

        if (vnp == 18)
        {
            return 0x20;
        }

        if (vnp == 19)
        {
            return 0x40;
        }

        if (vnp == 20)
        {
            return 0x400;
        }

        if (vnp == 65)
        {
            return 0x40000;
        }

        if (vnp == 67)
        {
            return 0x10000;
        }

        if (vnp == 68)
        {
            return 0x10000000;
        }

        if (vnp == 69)
        {
            return 0x200000;
        }

        if (vnp == 70)
        {
            return 0x20000;
        }

        if (vnp == 71)
        {
            return 0x80000;
        }

        if (vnp == 72)
        {
            return 0x100000;
        }

        if (vnp == 73)
        {
            return 0x8000000;
        }

        if (vnp == 74)
        {
            return 0x20000000;
        }

        return 0;
    }

    /// <summary>
    /// Maps store codes 65 to 73 to signed outward codes; other inputs give 0.
    /// </summary>
    internal static sbyte vnp2xns_TalkCodecType(byte vnp)
    {
        if (vnp == 65)
        {
            return 10;
        }

        if (vnp == 67)
        {
            return 7;
        }

        if (vnp == 68)
        {
            return 8;
        }

        if (vnp == 69)
        {
            return 13;
        }

        if (vnp == 70)
        {
            return 9;
        }

        if (vnp == 71)
        {
            return 11;
        }

        if (vnp == 72)
        {
            return 12;
        }

        if (vnp == 73)
        {
            return 17;
        }

        return 0;
    }

    /// <summary>
    /// 1 to 4 pass through, 5 and 6 become 8 and 9, anything else gives 0.
    /// </summary>
    internal static uint vnp2xns_FrameType(byte vnp)
    {
        if (vnp == 1)
        {
            return 1;
        }

        if (vnp == 2)
        {
            return 2;
        }

        if (vnp == 3)
        {
            return 3;
        }

        if (vnp == 4)
        {
            return 4;
        }

        if (vnp == 5)
        {
            return 8;
        }

        if (vnp == 6)
        {
            return 9;
        }

        return 0;
    }

    /// <summary>
    /// Expects exactly one known bit; an input that matches none of the listed values, including a
    /// mask with several bits, gives 0.
    /// </summary>
    internal static byte xns2vnp_CodecType(uint xns)
    {
        if (xns == 0x1u)
        {
            return 1;
        }

        if (xns == 0x2u)
        {
            return 2;
        }

        if (xns == 0x4u)
        {
            return 3;
        }

        if (xns == 0x8u)
        {
            return 4;
        }

        if (xns == 0x10u)
        {
            return 17;
        }

        if (xns == 0x20u)
        {
            return 18;
        }

        if (xns == 0x40u)
        {
            return 19;
        }

        if (xns == 0x400u)
        {
            return 20;
        }

        if (xns == 0x10000u)
        {
            return 67;
        }

        if (xns == 0x10000000u)
        {
            return 68;
        }

        if (xns == 0x20000u)
        {
            return 70;
        }

        if (xns == 0x40000u)
        {
            return 65;
        }

        if (xns == 0x80000u)
        {
            return 71;
        }

        if (xns == 0x100000u)
        {
            return 72;
        }

        if (xns == 0x200000u)
        {
            return 69;
        }

        if (xns == 0x20000000u)
        {
            return 74;
        }

        return 0;
    }

    /// <summary>
    /// Store codes 10 to 14 become 1 to 5 and 19 becomes 7; unlisted codes fall back to 3, the same
    /// value code 12 maps to.
    /// </summary>
    internal static uint vnp2xns_MediaEventType(uint vnp)
    {
        switch(vnp)
        {
            case 10:
                {
                    return 1;
                }

            case 11:
                {
                    return 2;
                }

            case 12:
                {
                    return 3;
                }

            case 13:
                {
                    return 4;
                }

            case 14:
                {
                    return 5;
                }

            case 19:
                {
                    return 7;
                }
        }

        return 3;
    }

    /// <summary>
    /// Bit 0x1 stays 0x1, bits 0x2 to 0x20 move three places left (0x2 to 0x10, 0x20 to 0x100), and
    /// 0x200 and 0x400 stay put; 0x40, 0x80, 0x100 and higher input bits are dropped. Input 0x21
    /// gives 0x101.
    /// </summary>
    internal static uint vnp2xns_IV_eventStatus(uint vnp)
    {
        uint nIVEventStatus = 0;

        if ((vnp & 0x1u) != 0)
        {
            nIVEventStatus = 0x1;
        }

        if ((vnp & 0x2u) != 0)
        {
            nIVEventStatus |= 0x10;
        }

        if ((vnp & 0x4u) != 0)
        {
            nIVEventStatus |= 0x20;
        }

        if ((vnp & 0x8u) != 0)
        {
            nIVEventStatus |= 0x40;
        }

        if ((vnp & 0x10u) != 0)
        {
            nIVEventStatus |= 0x80;
        }

        if ((vnp & 0x20u) != 0)
        {
            nIVEventStatus |= 0x100;
        }

        if ((vnp & 0x200u) != 0)
        {
            nIVEventStatus |= 0x200;
        }

        if ((vnp & 0x400u) != 0)
        {
            nIVEventStatus |= 0x400;
        }

        return nIVEventStatus;
    }

    /// <summary>
    /// Types 0 to 6 pass through, 16 and 17 both give 8, 28 gives 1 like input 1, and any unlisted
    /// type gives 0xFFFFFFFF rather than 0, since 0 is itself a mapped result.
    /// </summary>
    internal static uint vnp2xns_DeviceEventType(uint vnp)
    {
        switch (vnp)
        {
            case 0:
                {
                    return 0;
                }
            case 1:
                {
                    return 1;
                }
            case 2:
                {
                    return 2;
                }
            case 3:
                {
                    return 3;
                }
            case 4:
                {
                    return 4;
                }
            case 5:
                {
                    return 5;
                }
            case 6:
                {
                    return 6;
                }
            case 15:
                {
                    return 11;
                }
            case 16:
                {
                    return 8;
                }
            case 17:
                {
                    return 8;
                }
            case 20:
                {
                    return 15;
                }
            case 21:
                {
                    return 16;
                }
            case 22:
                {
                    return 17;
                }
            case 23:
                {
                    return 18;
                }
            case 24:
                {
                    return 19;
                }
            case 25:
                {
                    return 20;
                }
            case 26:
                {
                    return 21;
                }
            case 27:
                {
                    return 26;
                }
            case 28:
                {
                    return 1;
                }
            case 29:
                {
                    return 85;
                }
            case 30:
                {
                    return 86;
                }
            case 31:
                {
                    return 87;
                }
            case 32:
                {
                    return 95;
                }
            case 33:
                {
                    return 7;
                }
            case 34:
                {
                    return 100;
                }
            case 35:
                {
                    return 101;
                }
            case 36:
                {
                    return 102;
                }
            case 37:
                {
                    return 103;
                }
            case 38:
                {
                    return 104;
                }
        }

        return 0xFFFFFFFF;
    }
}
