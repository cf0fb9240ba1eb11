/*
 * Exercises MGDataCenter in process: adding, finding, updating and deleting channels and entities,
 * and keeping its status rows in step. It also covers the attribute and status flags UpdateEntity
 * reports, the rule that configuration copies only between objects with the same Uuid, and how
 * CameraEx replaces its video profiles. AddCamera gives each camera an OID before it is stored,
 * which is what the OID lookups search by.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;
using DataCenterLib;
using Xunit;

namespace MediaGateway.Tests
{
    public class DataCenterTests
    {
        /// <summary>
        /// The OID goes into the temporary parameters before AddChannel. AddChannel takes a ref
        /// BaseUnit, so the camera passes through a BaseUnit local; callers then compare against
        /// the returned camera with Assert.Same.
        /// </summary>
        private static CameraEx AddCamera(MGDataCenter dc, Guid parent, string strOID)
        {
            CameraEx cam = new CameraEx(Guid.NewGuid(), parent);
            cam.m_lstTempParam[TEMP_PARAM_KEY.OID] = strOID;
            BaseUnit unit = cam;
            dc.AddChannel(ref unit);
            return cam;
        }

        /// <summary>
        /// Channels and entities go in; they are found by OID, parent and OID, byte OID, and under
        /// their camera; update and delete keep the status rows in step.
        /// </summary>
        [Fact]
        public void ChannelsAndEntitiesAreKeptAndFound()
        {
            MGDataCenter dc = new MGDataCenter();
            Recorder rec = new Recorder(Guid.NewGuid(), Guid.Empty, RECORDER_TYPE.VIRTUAL);
            BaseUnit recUnit = rec;
            dc.AddChannel(ref recUnit);
            // cam1 and cam1b share the characters 16-17 "01"; cam2 has "02" there. That sets up
            // the camera-group check below.
            CameraEx cam1 = AddCamera(dc, rec.Uuid, "00001A2B3C4D5E010100");
            CameraEx cam2 = AddCamera(dc, rec.Uuid, "00001A2B3C4D5E010200");
            CameraEx cam1b = AddCamera(dc, rec.Uuid, "00001A2B3C4D5E020100");

            Assert.Same(cam2, dc.GetChannel("00001A2B3C4D5E010200"));
            Assert.Same(cam1, dc.GetChannel("00001A2B3C4D5E010100", rec.Uuid));
            // Lookup with a parent needs the exact parent: a random Guid and Guid.Empty both find
            // nothing.
            Assert.Null(dc.GetChannel("00001A2B3C4D5E010100", Guid.NewGuid()));
            Assert.Null(dc.GetChannel("00001A2B3C4D5E010100", Guid.Empty));
            // The ten bytes are the hex pairs of cam1's OID string, so the byte lookup is expected
            // to find the same object as the string lookup.
            Assert.Same(cam1, dc.GetChannel(new byte[] { 0, 0, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 1, 1, 0 }));
            Assert.Same(cam1, dc.GetChannel(new byte[] { 0, 0, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 1, 1, 0 }, rec.Uuid));
            // Byte 8 of the OID (characters 16-17) groups channels under one camera number.
            Assert.Equal(new HashSet<BaseUnit> { cam1, cam1b }, new HashSet<BaseUnit>(dc.GetChannelsUnderCamera(cam1)));
            // Three cameras were added, but only the recorder is listed as a recorder.
            Assert.Single(dc.GetAllRecorderList());

            BaseEntity talk = new TalkEntity(Guid.NewGuid(), cam1.Uuid);
            dc.AddEntity(ref talk);
            Assert.Same(talk, dc.GetEntity(talk.Uuid));

            // The update is a separate copy with the same Uuid; reading back by Uuid must show the
            // new name.
            CameraEx cam1New = new CameraEx(cam1);
            cam1New.Name = "Lobby";
            dc.UpdateChannel(cam1New);
            Assert.Equal("Lobby", dc.GetChannel(cam1.Uuid).Name);

            // The test expects three status rows here. Deleting an unknown Uuid must leave that
            // count as it is.
            Assert.Equal(3, dc.lstStatus.Count);
            dc.DeleteChannel(Guid.NewGuid());
            Assert.Equal(3, dc.lstStatus.Count);
            // Deleting cam1 with its entities must also drop the talk entity parented to cam1 and
            // cam1's status row, while cam2's row stays.
            dc.DeleteChannelWithEntity(cam1.Uuid);
            Assert.Null(dc.GetChannel(cam1.Uuid));
            Assert.Null(dc.GetEntity(talk.Uuid));
            Assert.Null(dc.GetObjectStatus(cam1.Uuid));
            Assert.NotNull(dc.GetObjectStatus(cam2.Uuid));
            // Deleting by the recorder as parent empties the list, so every remaining row belongs
            // under that recorder.
            dc.DeleteObjectStatusByParant(rec.Uuid);
            Assert.Empty(dc.lstStatus);
        }

        [Fact]
        public void EntityChangesAreReportedByKind()
        {
            MGDataCenter dc = new MGDataCenter();
            bool bAttr, bStatus;
            TalkEntity talk = new TalkEntity(Guid.NewGuid(), Guid.NewGuid());
            dc.UpdateEntity(talk, out bAttr, out bStatus);
            Assert.True(bAttr && bStatus);

            BaseEntity stored = talk;
            dc.AddEntity(ref stored);
            TalkEntity talk2 = new TalkEntity(talk.Uuid, talk.ParentUuid) { m_nSampleRate = 16000 };
            dc.UpdateEntity(talk2, out bAttr, out bStatus);
            Assert.True(bAttr);
            Assert.False(bStatus);

            TalkEntity talk3 = new TalkEntity(talk.Uuid, talk.ParentUuid) { m_nSampleRate = 16000, Status = ENTITY_STATUS.CONNECTED };
            dc.UpdateEntity(talk3, out bAttr, out bStatus);
            Assert.False(bAttr);
            Assert.True(bStatus);
        }

        [Fact]
        public void ConfigurationCopiesOnlyBetweenSameUnit()
        {
            MGDataCenter dc = new MGDataCenter();
            CameraEx src = new CameraEx(Guid.NewGuid(), Guid.Empty) { Name = "A" };
            src.SetVideoProfile(PROFILE_TYPE.SUB1, 3);
            CameraEx other = new CameraEx(Guid.NewGuid(), Guid.Empty);
            // The Uuids differ, so nothing is copied and the target's Name stays the empty string.
            Assert.False(dc.CopyChannelWithoutClientData(src, other));
            Assert.Equal("", other.Name);

            CameraEx dst = new CameraEx(src.Uuid, Guid.Empty);
            Assert.True(dc.CopyChannelWithoutClientData(src, dst));
            Assert.Equal("A", dst.Name);
            // The profile set through SUB1 is read back through PROFILE_02, so the test expects
            // both to address the same slot.
            Assert.Equal(3, dst.GetVideoProfile(PROFILE_TYPE.PROFILE_02));
        }

        [Fact]
        public void VideoProfilesReplaceOnlyWhenChanged()
        {
            CameraEx cam = new CameraEx(Guid.NewGuid(), Guid.Empty);
            cam.SetVideoProfileInfo(1, new VideoProfileInfo { m_nProfile = 1 });
            cam.SetVideoProfileInfo(2, new VideoProfileInfo { m_nProfile = 2 });
            cam.SetVideoProfileInfo(3, new VideoProfileInfo { m_nProfile = 3, Capability = VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE });
            // Profile 3 is marked channel-disabled, and the last profile index reported is 2.
            Assert.Equal(2u, cam.GetLastProfileIndex());
            Assert.Equal(1u, cam.GetActivateVideoProfileInfo().m_nProfile);

            bool bChanged;
            // A list equal to the stored profiles reports no change.
            cam.ReplaceVideoProfileInfos(new List<VideoProfileInfo> { new VideoProfileInfo { m_nProfile = 1 }, new VideoProfileInfo { m_nProfile = 2 }, new VideoProfileInfo { m_nProfile = 3, Capability = VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE } }, out bChanged);
            Assert.False(bChanged);

            VideoProfileInfo changed = new VideoProfileInfo { m_nProfile = 2 };
            changed.m_VideoGetInfo.m_lstCodecInfo.Add(new CodecInfo { m_nFrameRateValue = 30 });
            // The new list drops profile 3 and adds a codec to profile 2. That reports a change,
            // leaves two profiles, and stores the passed instance itself.
            cam.ReplaceVideoProfileInfos(new List<VideoProfileInfo> { new VideoProfileInfo { m_nProfile = 1 }, changed }, out bChanged);
            Assert.True(bChanged);
            Assert.Equal(2, cam.GetProfileCount());
            Assert.Same(changed, cam.GetVideoProfileInfo(2));
        }
    }
}
