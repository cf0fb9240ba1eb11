/*
 * Keeps counts of new and confirmed events in two separate stores. The first store is a pair of
 * dictionaries, one keyed by LOG_TYPE and one by UNIT_TYPE. A key must be registered with
 * EventTypeAdd or TopNodeTypeAdd before SetCount, UpdateCount or UpdtaeConfirmCount have any
 * effect on it, and the getters sum fixed groups of keys. The second store is a set of plain uint
 * fields behind get/set properties, added up by the Get...TotalCount methods. ClearAll zeroes the
 * dictionary values and the two running device-system totals, and Clear zeroes the plain fields,
 * so a full reset needs both calls.
 */
using System;
using System.Collections.Generic;
using CommonLib;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Holds two independent counting schemes side by side. Only the dictionary-based methods take
    /// locks; the plain fields and their properties are read and written without any
    /// synchronization.
    /// </summary>
    public class CountingEvent
    {
        /// <summary>
        /// Running total that SetDeviceSystemCount adds to. It is reset by ClearAll but not by
        /// Clear.
        /// </summary>
        private uint nTotalDeviceSystemCount;
        /// <summary>
        /// Confirmed-count partner of nTotalDeviceSystemCount, with the same accumulate and reset
        /// rules.
        /// </summary>
        private uint nTotalDeviceSystemConfirmCount;
        private uint m_nAudioDetectionCount;
        private uint m_nAudioDetectionConfirmCount;
        private uint m_nRfidCount;
        private uint m_nRfidConfirmcount;
        private uint m_nIvDetectCount;
        private uint m_nIvDetectConfirmCount;
        private uint m_nTsmTypeCount;
        private uint CameraTypeCount;
        private uint m_nMotionDetect;
        private uint m_nVideoLoss;
        /// <summary>
        /// Same storage as the TsmUserCount property, and summed by GetTsmTypeTotalcount.
        /// </summary>
        public uint m_nTsmUser;
        private uint m_nSensorCount;
        private uint m_nVaPassing;
        private uint m_nTsmSystemcount;
        private uint m_nVaEnteringCount;
        private uint m_nVaExitingCount;
        private uint m_nVaAppearingCount;
        private uint m_nVaDisAppearingCount;
        private uint m_nVaSceneChangeCount;
        private uint m_nVaTrackingCount;
        private uint m_nVaFaceDectioncount;
        private uint m_nAlarmOutCount;
        private uint m_nDeviceSystemCount;
        private uint m_nDeviceTotalCount;
        private uint m_nMotionDetectConfrimCount;
        private uint m_nVaPassingConfrimCount;
        private uint m_nVideoLossConfirmCount;
        private uint m_nVaFaceDectionConfirmCount;
        private uint m_nVaTrackingConfirmCount;
        private uint m_nVaSceneChangeConfirmCount;
        private uint m_nVaDisAppearingConfirmCount;
        private uint m_nVaAppearingConfirmCount;
        private uint m_nVaExitingConfirmCount;
        private uint m_nVaEnteringConfirmCount;
        private uint m_nSensorConfirmCount;
        /// <summary>
        /// This field and the three MdZone fields below are summed into GetCameraTypeTotalCount
        /// alongside m_nMotionDetect.
        /// </summary>
        private uint m_nMd;
        private uint m_nMdZone1;
        private uint m_nMdZone2;
        private uint m_nMdZone3;
        /// <summary>
        /// This field and the three ConfirmedMdZone fields below are summed into
        /// GetCamerTypeConfrimTotalCount.
        /// </summary>
        private uint m_nConfirmedMd;
        private uint m_nConfirmedMdZone1;
        private uint m_nConfirmedMdZone2;
        private uint m_nConfirmedMdZone3;
        /// <summary>
        /// Counted in GetDeviceConfirmTotalCount. Clear zeroes it.
        /// </summary>
        private uint m_nConfirmedDevSystemCount;

        /// <summary>
        /// Adds to the running totals rather than replacing them. For example, calls with (3,1) and
        /// then (2,0) leave the totals at 5 and 1 until ClearAll runs. Clear does not touch these
        /// totals.
        /// </summary>
        public void SetDeviceSystemCount(uint nNewCount, uint nNewConfirmCount)
        {
            nTotalDeviceSystemCount += nNewCount;
            nTotalDeviceSystemConfirmCount += nNewConfirmCount;
        }
        /// <summary>
        /// Returns the value accumulated by SetDeviceSystemCount since the last ClearAll.
        /// </summary>
        public uint GetSeachTotalDeviceSystemCount()
        {
            return nTotalDeviceSystemCount;
        }
        /// <summary>
        /// Returns the confirmed value accumulated by SetDeviceSystemCount since the last ClearAll.
        /// </summary>
        public uint GetSeachTotalDeviceSystemConfirmCount()
        {
            return nTotalDeviceSystemConfirmCount;
        }
        /// <summary>
        /// Pair of counters stored as dictionary values. Because it is a struct, every update must
        /// read a copy, change it and write it back under the key.
        /// </summary>
        public struct EventCountInfo
        {
            public UInt32 nNewCount;
            public UInt32 nConfirmCount;
        }
        /// <summary>
        /// Per-LOG_TYPE counters. Only registered keys are counted, and every access locks on this
        /// dictionary instance.
        /// </summary>
        private Dictionary<LOG_TYPE, EventCountInfo> m_dicEventCount = new Dictionary<LOG_TYPE, EventCountInfo>();
        /// <summary>
        /// Per-UNIT_TYPE counters, with the same registration and locking rules as m_dicEventCount.
        /// </summary>
        private Dictionary<UNIT_TYPE, EventCountInfo> m_dicTopNodeCount = new Dictionary<UNIT_TYPE, EventCountInfo>();

        /// <summary>
        /// Registers a unit type with both counters at zero. A duplicate call is ignored, so
        /// existing counts survive re-registration.
        /// </summary>
        public void TopNodeTypeAdd(UNIT_TYPE unitType)
        {
            lock (m_dicTopNodeCount)
            {
                if (!m_dicTopNodeCount.ContainsKey(unitType))
                {
                    m_dicTopNodeCount.Add(unitType, new EventCountInfo());
                }
            }
        }
        /// <summary>
        /// Registers a log type with zero counts. An already-registered type keeps its current
        /// counts.
        /// </summary>
        public void EventTypeAdd(LOG_TYPE logType)
        {
            lock (m_dicEventCount)
            {
                if (!m_dicEventCount.ContainsKey(logType))
                {
                    m_dicEventCount.Add(logType, new EventCountInfo());
                }
            }
        }
        /// <summary>
        /// Unregisters a log type and discards its counts. An unknown type is a no-op. Later
        /// updates for that type are silently skipped until it is added again.
        /// </summary>
        public void EventTypeDelete(LOG_TYPE logType)
        {
            lock (m_dicEventCount)
            {
                if (m_dicEventCount.ContainsKey(logType))
                {
                    m_dicEventCount.Remove(logType);
                }
            }
        }
        /// <summary>
        /// Unregisters a unit type and drops its counts. Missing keys are ignored.
        /// </summary>
        public void TopNodeTypeDelete(UNIT_TYPE unitType)
        {
            lock (m_dicTopNodeCount)
            {
                if (m_dicTopNodeCount.ContainsKey(unitType))
                {
                    m_dicTopNodeCount.Remove(unitType);
                }
            }
        }
        /// <summary>
        /// Treats the two dictionaries differently: the log-type entry is overwritten while the
        /// unit-type entry is accumulated. For example, if the event entry holds {5,2} and the unit
        /// entry holds {10,4}, then SetCount(...,3,1) gives {3,1} and {13,5}. Either key may be
        /// unregistered, and that half is skipped independently.
        /// </summary>
        public void SetCount(LOG_TYPE logType, UNIT_TYPE unitType, UInt32 nNewCount, UInt32 nConfirmCount)
        {
            EventCountInfo eventCountInfo;
            // The two locks are taken one after the other, never nested, so a reader between them
            // can see the event entry updated before the unit entry.
            lock (m_dicEventCount)
            {
                if (m_dicEventCount.ContainsKey(logType))
                {
                    // Copy, modify, store back: C# does not allow assigning to a field of the
                    // struct returned by the indexer, and changing only the local copy would be
                    // lost.
                    eventCountInfo = m_dicEventCount[logType];
                    eventCountInfo.nNewCount = nNewCount;
                    eventCountInfo.nConfirmCount = nConfirmCount;
                    m_dicEventCount[logType] = eventCountInfo;
                }
            }
            // Here the counts are added to the stored values rather than replacing them, so
            // repeated SetCount calls for the same unit type build up a sum.
            lock (m_dicTopNodeCount)
            {
                if (m_dicTopNodeCount.ContainsKey(unitType))
                {
                    eventCountInfo = m_dicTopNodeCount[unitType];
                    eventCountInfo.nNewCount += nNewCount;
                    eventCountInfo.nConfirmCount += nConfirmCount;
                    m_dicTopNodeCount[unitType] = eventCountInfo;
                }
            }
        }
        /// <summary>
        /// Adds one new event to both the log-type and the unit-type entries. Each half is applied
        /// only if its key is registered.
        /// </summary>
        public void UpdateCount(LOG_TYPE logType, UNIT_TYPE unitType)
        {
            EventCountInfo eventCountInfo;
            lock (m_dicEventCount)
            {
                if (m_dicEventCount.ContainsKey(logType))
                {
                    eventCountInfo = m_dicEventCount[logType];
                    // Incremented on the local copy, so the write-back on the next line is what
                    // makes the change visible in the dictionary.
                    eventCountInfo.nNewCount++;
                    m_dicEventCount[logType] = eventCountInfo;
                }
            }
            lock (m_dicTopNodeCount)
            {
                if (m_dicTopNodeCount.ContainsKey(unitType))
                {
                    eventCountInfo = m_dicTopNodeCount[unitType];
                    eventCountInfo.nNewCount++;
                    m_dicTopNodeCount[unitType] = eventCountInfo;
                }
            }
        }
        /// <summary>
        /// Adds one confirmation to both entries. nNewCount is left unchanged, so a confirmed event
        /// still counts as new here.
        /// </summary>
        public void UpdtaeConfirmCount(LOG_TYPE logType, UNIT_TYPE unitType)
        {
            EventCountInfo eventCountInfo;
            lock (m_dicEventCount)
            {
                if (m_dicEventCount.ContainsKey(logType))
                {
                    eventCountInfo = m_dicEventCount[logType];
                    eventCountInfo.nConfirmCount++;
                    m_dicEventCount[logType] = eventCountInfo;
                }
            }
            lock (m_dicTopNodeCount)
            {
                if (m_dicTopNodeCount.ContainsKey(unitType))
                {
                    eventCountInfo = m_dicTopNodeCount[unitType];
                    eventCountInfo.nConfirmCount++;
                    m_dicTopNodeCount[unitType] = eventCountInfo;
                }
            }
        }

        /// <summary>
        /// Returns the stored new count for the unit type, or 0 when the type is not registered.
        /// The special-cased types and the other types give the same stored value.
        /// </summary>
        public UInt32 GetNewCount(UNIT_TYPE unitType)
        {
            lock (m_dicTopNodeCount)
            {
				//Camera 카운트 추가
				if (unitType == UNIT_TYPE.MEDIA_DEVICE || unitType == UNIT_TYPE.DIVICE_SYSTEM || unitType == UNIT_TYPE.CAMERA)
                {
                    UInt32 nNewCount = 0;
                    if(m_dicTopNodeCount.ContainsKey(unitType))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[unitType];
                        nNewCount += evt.nNewCount;
                    }
                    return nNewCount;
                }
                else
                {
                    if(m_dicTopNodeCount.ContainsKey(unitType))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[unitType];
                        return evt.nNewCount;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Some log types are reported as a group sum. Any of the five VA entering, exiting,
        /// appearing, disappearing and passing types returns the total of all five. MD_EVENT and
        /// MD_EVENT_ZONE return their combined total. Any other type returns its own count, or 0 if
        /// it is unregistered.
        /// </summary>
        public UInt32 GetNewCount(LOG_TYPE logType)
        {
            lock (m_dicEventCount)
            {
                if (logType == LOG_TYPE.VA_EVENT_ENTERING || logType == LOG_TYPE.VA_EVENT_EXITING || logType == LOG_TYPE.VA_EVENT_APPEARING || logType == LOG_TYPE.VA_EVENT_DISAPPEARING || logType == LOG_TYPE.VA_EVENT_PASSING)
                {
                    // Unregistered members add nothing. For example, ENTERING=2, EXITING=3 and
                    // PASSING unregistered make a query for any of the five return 5.
                    List<LOG_TYPE> logTypes = new List<LOG_TYPE>
                    { LOG_TYPE.VA_EVENT_DISAPPEARING, LOG_TYPE.VA_EVENT_EXITING, LOG_TYPE.VA_EVENT_APPEARING, LOG_TYPE.VA_EVENT_PASSING, LOG_TYPE.VA_EVENT_ENTERING };

                    UInt32 nNewCount = 0;
                    foreach (LOG_TYPE tmpLog in logTypes)
                    {
                        if (m_dicEventCount.ContainsKey(tmpLog))
                        {
                            EventCountInfo evt = m_dicEventCount[tmpLog];
                            nNewCount += evt.nNewCount;
                        }
                    }
                    return nNewCount;
                }
                else if (logType == LOG_TYPE.MD_EVENT || logType == LOG_TYPE.MD_EVENT_ZONE)
                {
                    // The same grouping applies to motion detection. If MD_EVENT=4 and
                    // MD_EVENT_ZONE=1, querying either type returns 5.
                    List<LOG_TYPE> logTypes = new List<LOG_TYPE>
                    { LOG_TYPE.MD_EVENT, LOG_TYPE.MD_EVENT_ZONE };

                    UInt32 nNewCount = 0;
                    foreach (LOG_TYPE tmpLog in logTypes)
                    {
                        if (m_dicEventCount.ContainsKey(tmpLog))
                        {
                            EventCountInfo evt = m_dicEventCount[tmpLog];
                            nNewCount += evt.nNewCount;
                        }
                    }
                    return nNewCount;
                }
                else
                {
                    // Fallback for ungrouped types: the exact stored value, or 0 below when the
                    // key was never added.
                    if(m_dicEventCount.ContainsKey(logType))
                    {
                        EventCountInfo evt = m_dicEventCount[logType];
                        return evt.nNewCount;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the stored confirmed count for the unit type, or 0 when it is not registered.
        /// The listed types resolve exactly like the others.
        /// </summary>
        public UInt32 GetConfirmCount(UNIT_TYPE unitType)
        {
            lock (m_dicTopNodeCount)
            {
				//Camera Count 추가
				if (unitType == UNIT_TYPE.MEDIA_DEVICE || unitType == UNIT_TYPE.DIVICE_SYSTEM || unitType == UNIT_TYPE.CAMERA)
                {
                    UInt32 nConfirmCount = 0;
                    if (m_dicTopNodeCount.ContainsKey(unitType))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[unitType];
                        nConfirmCount += evt.nConfirmCount;
                    }
                    return nConfirmCount;
                }
                else
                {
                    if (m_dicTopNodeCount.ContainsKey(unitType))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[unitType];
                        return evt.nConfirmCount;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Mirrors GetNewCount(LOG_TYPE) for confirmed counts, using the same VA five-type group,
        /// the same motion-detection pair and the same per-type fallback.
        /// </summary>
        public UInt32 GetConfirmCount(LOG_TYPE logType)
        {
            lock (m_dicEventCount)
            {
                if (logType == LOG_TYPE.VA_EVENT_ENTERING || logType == LOG_TYPE.VA_EVENT_EXITING || logType == LOG_TYPE.VA_EVENT_APPEARING || logType == LOG_TYPE.VA_EVENT_DISAPPEARING || logType == LOG_TYPE.VA_EVENT_PASSING)
                {
                    // Summing the whole group means any of the five VA types reports the combined
                    // confirmed total.
                    List<LOG_TYPE> logTypes = new List<LOG_TYPE>
                    { LOG_TYPE.VA_EVENT_DISAPPEARING, LOG_TYPE.VA_EVENT_EXITING, LOG_TYPE.VA_EVENT_APPEARING, LOG_TYPE.VA_EVENT_PASSING, LOG_TYPE.VA_EVENT_ENTERING };

                    UInt32 nConfirmCount = 0;
                    foreach (LOG_TYPE tmpLog in logTypes)
                    {
                        if (m_dicEventCount.ContainsKey(tmpLog))
                        {
                            EventCountInfo evt = m_dicEventCount[tmpLog];
                            nConfirmCount += evt.nConfirmCount;
                        }
                    }
                    return nConfirmCount;
                }
                else if (logType == LOG_TYPE.MD_EVENT || logType == LOG_TYPE.MD_EVENT_ZONE)
                {
                    List<LOG_TYPE> logTypes = new List<LOG_TYPE>
                    { LOG_TYPE.MD_EVENT, LOG_TYPE.MD_EVENT_ZONE };

                    UInt32 nConfirmCount = 0;
                    foreach (LOG_TYPE tmpLog in logTypes)
                    {
                        if (m_dicEventCount.ContainsKey(tmpLog))
                        {
                            EventCountInfo evt = m_dicEventCount[tmpLog];
                            nConfirmCount += evt.nConfirmCount;
                        }
                    }
                    return nConfirmCount;
                }
                else
                {
                    if (m_dicEventCount.ContainsKey(logType))
                    {
                        EventCountInfo evt = m_dicEventCount[logType];
                        return evt.nConfirmCount;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums the new counts of the nine listed unit types under one lock. Types that are not
        /// registered contribute zero, so an empty dictionary yields 0.
        /// </summary>
        public UInt32 GetDeviceNewCount()
        {
            List<UNIT_TYPE> atypes = new List<UNIT_TYPE> {
                UNIT_TYPE.MEDIA_DEVICE,
                UNIT_TYPE.INPUT_UNIT,
                UNIT_TYPE.OUTPUT_UNIT,
                UNIT_TYPE.COM_UNIT,
                UNIT_TYPE.INTERNAL_OUTPUT_UNIT,
                UNIT_TYPE.DIVICE_SYSTEM,
                UNIT_TYPE.CAMERA,
                UNIT_TYPE.VIDEO_INPUT,
                UNIT_TYPE.CMS_RFID_READER
            };
            // Holding the lock over the whole loop makes the sum a consistent snapshot of the unit
            // counters.
            lock (m_dicTopNodeCount)
            {
                UInt32 nNewCount = 0; ;
                for (int i = 0; i < atypes.Count; i++)
                {
                    if (m_dicTopNodeCount.ContainsKey(atypes[i]))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[atypes[i]];
                        nNewCount += evt.nNewCount;
                    }
                }
                return nNewCount;
            }

        }
        /// <summary>
        /// Sums the confirmed counts of the eight listed unit types under a single lock.
        /// Unregistered types add nothing.
        /// </summary>
        public UInt32 GetDeviceConfirmCount()
        {
            List<UNIT_TYPE> atypes = new List<UNIT_TYPE> {
                UNIT_TYPE.MEDIA_DEVICE,
                UNIT_TYPE.INPUT_UNIT,
                UNIT_TYPE.OUTPUT_UNIT,
                UNIT_TYPE.COM_UNIT,
                UNIT_TYPE.INTERNAL_OUTPUT_UNIT,
                UNIT_TYPE.DIVICE_SYSTEM,
                UNIT_TYPE.CAMERA,
                UNIT_TYPE.VIDEO_INPUT,
            };
            lock (m_dicTopNodeCount)
            {
                UInt32 nConfirmCount = 0; ;
                for (int i = 0; i < atypes.Count; i++)
                {
                    if(m_dicTopNodeCount.ContainsKey(atypes[i]))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[atypes[i]];
                        nConfirmCount += evt.nConfirmCount;
                    }
                }
                return nConfirmCount;
            }
        }

        /// <summary>
        /// Sums the new counts for TSM_SERVER, CMS_DEVICE and GMAP_TSM. Each type counts only if it
        /// is registered with TopNodeTypeAdd.
        /// </summary>
        public UInt32 GetTSMSystemCount()
        {
            List<UNIT_TYPE> atypes = new List<UNIT_TYPE> {
                UNIT_TYPE.TSM_SERVER,
                UNIT_TYPE.CMS_DEVICE,
                UNIT_TYPE.GMAP_TSM,   
               
            };
            lock (m_dicTopNodeCount)
            {
                UInt32 nNewCount = 0; ;
                for (int i = 0; i < atypes.Count; i++)
                {
                    if (m_dicTopNodeCount.ContainsKey(atypes[i]))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[atypes[i]];
                        nNewCount += evt.nNewCount;
                    }
                }
                return nNewCount;
            }
        }
        /// <summary>
        /// Sums confirmed counts over a one-entry list, so the result equals the GMAP_TSM confirmed
        /// count, or 0 if that type is unregistered.
        /// </summary>
        public UInt32 GetTSMConfirmCount()
        {
            List<UNIT_TYPE> atypes = new List<UNIT_TYPE> {
            
                UNIT_TYPE.GMAP_TSM
            };
            lock (m_dicTopNodeCount)
            {
                UInt32 nConfirmCount = 0; ;
                for (int i = 0; i < atypes.Count; i++)
                {
                    if (m_dicTopNodeCount.ContainsKey(atypes[i]))
                    {
                        EventCountInfo evt = m_dicTopNodeCount[atypes[i]];
                        nConfirmCount += evt.nConfirmCount;
                    }
                }
                return nConfirmCount;
            }
        }
        /// <summary>
        /// Adds up new counts for the listed camera-related log types through
        /// GetNewCount(LOG_TYPE). None of these types falls into that method's VA or
        /// motion-detection groups, so each type adds only its own count.
        /// </summary>
        public UInt32 GetCameraSystemCount()
        {
            List<LOG_TYPE> aloglTypes = new List<LOG_TYPE>
            {
            LOG_TYPE.VIDEO_SIGNAL_INPUT_RECOVERY,
            LOG_TYPE.VIDEO_SIGNAL_INPUT_LOSS,
            LOG_TYPE.VIDEO_SIGNAL_INPUT_NORMAL,
            LOG_TYPE.MOTION_DETECTION_START,
            LOG_TYPE.MOTION_DETECTION_END,
            LOG_TYPE.FACE_DETECTION_ENTERING,
            LOG_TYPE.FACE_DETECTION_EXITING,
            LOG_TYPE.FACE_DETECTION_PASSING,
            LOG_TYPE.FACE_DETECTION_APPEARING,
            LOG_TYPE.FACE_DETECTION_DISAPPEARING,
            LOG_TYPE.AUDIO_TEXT_DETECTION,
            LOG_TYPE.RFID_TEXT_DETECTION,
            LOG_TYPE.IV_DETECTION_ENTERING,
            LOG_TYPE.IV_DETECTION_EXITING,
            LOG_TYPE.IV_DETECTION_APPEARING,
            LOG_TYPE.IV_DETECTION_DISAPPEARING,
            LOG_TYPE.IV_DETECTION_PASSING,
            LOG_TYPE.VA_EVENT_LOITERING,
            LOG_TYPE.VA_EVENT_ABANDONED,
            LOG_TYPE.VA_EVENT_SCENE_CHANGE,
            LOG_TYPE.VA_EVENT_TRACKING,
            LOG_TYPE.CAMERA_CONNECTED,
            LOG_TYPE.CAMERA_DISCONNECTED,
            };
            UInt32 nNewCount = 0;
            for (int i = 0; i < aloglTypes.Count; i++)
            {
                // Each call takes and releases the m_dicEventCount lock separately, so updates
                // made between iterations can land in the middle of the total.
                nNewCount += GetNewCount(aloglTypes[i]);
            }
            return nNewCount;
        }

        /// <summary>
        /// Zeroes every counter in both dictionaries but keeps all keys registered, so counting
        /// resumes without calling the Add methods again. The plain fields behind the properties
        /// are left for Clear.
        /// </summary>
        public void ClearAll()
        {
            lock (m_dicEventCount)
            {
                // Copying the keys first lets the loop write through the indexer without
                // enumerating the dictionary it changes.
                List<LOG_TYPE> logTypes = new List<LOG_TYPE>(m_dicEventCount.Keys);
                // Bounded by the dictionary's Count, which matches logTypes.Count because no key
                // is added or removed while the lock is held.
                for (int i = 0; i < m_dicEventCount.Count; i++ )
                {
                    m_dicEventCount[logTypes[i]] = new EventCountInfo();
                }
            }
            lock (m_dicTopNodeCount)
            {
                List<UNIT_TYPE> unitTypes = new List<UNIT_TYPE>(m_dicTopNodeCount.Keys);
                for (int i = 0; i < unitTypes.Count; i++ )
                {
                    m_dicTopNodeCount[unitTypes[i]] = new EventCountInfo();
                }
            }
            // The two running totals are reset without a lock, after both dictionary locks have
            // been released.
            nTotalDeviceSystemCount = 0;
            nTotalDeviceSystemConfirmCount = 0;
        }

        /// <summary>
        /// Total of the plain fields for alarm out, sensor and device system, plus the 17
        /// camera-type fields from GetCameraTypeTotalCount. These are values set through the
        /// properties, not the dictionary counts.
        /// </summary>
        public uint GetDeviceTotalCount()
        {
            return ( m_nAlarmOutCount + m_nSensorCount + m_nDeviceSystemCount + GetCameraTypeTotalCount());
        }
        /// <summary>
        /// Confirmed counterpart of GetDeviceTotalCount. It has no alarm-out term because there is
        /// no confirmed alarm-out field.
        /// </summary>
        public uint GetDeviceConfirmTotalCount()
        {
            return ( m_nConfirmedDevSystemCount + m_nSensorConfirmCount + GetCamerTypeConfrimTotalCount());
        }
        /// <summary>
        /// Adds 17 fields: the seven VA fields, video loss, motion detect, Md and its three zones,
        /// IV detect, RFID and audio detection.
        /// </summary>
        public uint GetCameraTypeTotalCount()
        {
            return ( m_nVaFaceDectioncount + m_nVaTrackingCount + m_nVaSceneChangeCount + m_nVaDisAppearingCount + m_nVaAppearingCount + m_nVaExitingCount +
                m_nVaEnteringCount + m_nVaPassing + m_nVideoLoss + m_nMotionDetect + m_nMd + m_nMdZone1 + 
                m_nMdZone2 + m_nMdZone3 + m_nIvDetectCount + m_nRfidCount + m_nAudioDetectionCount);
        }
        /// <summary>
        /// Adds the 17 confirmed fields that pair with the ones summed in GetCameraTypeTotalCount.
        /// </summary>
        public uint GetCamerTypeConfrimTotalCount()
        {
            return ( m_nMotionDetectConfrimCount + m_nVaPassingConfrimCount + m_nVideoLossConfirmCount +
            m_nVaFaceDectionConfirmCount + m_nVaTrackingConfirmCount + m_nVaSceneChangeConfirmCount + m_nVaDisAppearingConfirmCount +
            m_nVaAppearingConfirmCount + m_nVaExitingConfirmCount + m_nVaEnteringConfirmCount + m_nConfirmedMd +
            m_nConfirmedMdZone1 + m_nConfirmedMdZone2 + m_nConfirmedMdZone3 + m_nIvDetectConfirmCount +
            m_nRfidConfirmcount + m_nAudioDetectionConfirmCount);
        }
        /// <summary>
        /// Adds the TSM system count and the TSM user count, both set through TsmSystemCount and
        /// TsmUserCount.
        /// </summary>
        public uint GetTsmTypeTotalcount()
        {
            return ( m_nTsmSystemcount + m_nTsmUser );
        }

        /// <summary>
        /// This property and those below assign their field directly. A set replaces the value
        /// rather than adding to it, and Clear resets them all to zero.
        /// </summary>
        public uint ConfirmedDevSystemCount
        {
            get { return m_nConfirmedDevSystemCount; }
            set { m_nConfirmedDevSystemCount = value; }
        }
        public uint AudioDetectionCount
        {
            get { return m_nAudioDetectionCount; }
            set { m_nAudioDetectionCount = value; }
        }
        public uint AudioDetectionConfirmCount
        {
            get { return m_nAudioDetectionConfirmCount; }
            set { m_nAudioDetectionConfirmCount = value; }
        }		
        public uint RFIDCount
        {
            get { return m_nRfidCount; }
            set { m_nRfidCount = value; }
        }
        public uint RFIDConfirmCount
        {
            get { return m_nRfidConfirmcount; }
            set { m_nRfidConfirmcount = value; }
        }		
		/// <summary>
		/// Backs m_nDeviceSystemCount, which feeds GetDeviceTotalCount. It is separate from the
		/// running total kept by SetDeviceSystemCount.
		/// </summary>
		public uint DeviceSystemCount
        {
            get { return m_nDeviceSystemCount; }
            set { m_nDeviceSystemCount = value; }
        }
        public uint AlarmOutCount
        {
            get { return m_nAlarmOutCount; }
            set { m_nAlarmOutCount = value; }
        }
        
        public uint VaFaceDectionConfirmCount
        {
            get { return m_nVaFaceDectionConfirmCount; }
            set { m_nVaFaceDectionConfirmCount = value; }
        }

        public uint VaFaceDectioncount
        {
            get { return m_nVaFaceDectioncount; }
            set { m_nVaFaceDectioncount = value; }
        }
        
        public uint VaTrackingConfirmCount
        {
            get { return m_nVaTrackingConfirmCount; }
            set { m_nVaTrackingConfirmCount = value; }
        }

        public uint VaTrackingCount
        {
            get { return m_nVaTrackingCount; }
            set { m_nVaTrackingCount = value; }
        }

        public uint VaSceneChangeConfirmCount
        {
            get { return m_nVaSceneChangeConfirmCount; }
            set { m_nVaSceneChangeConfirmCount = value; }
        }

        public uint VaSceneChangeCount
        {
            get { return m_nVaSceneChangeCount; }
            set { m_nVaSceneChangeCount = value; }
        }

        public uint VaDisAppearingConfirmCount
        {
            get { return m_nVaDisAppearingConfirmCount; }
            set { m_nVaDisAppearingConfirmCount = value; }
        }
        public uint VaDisAppearingCount
        {
            get { return m_nVaDisAppearingCount; }
            set { m_nVaDisAppearingCount = value; }
        }
      
        public uint VaAppearingConfirmCount
        {
            get { return m_nVaAppearingConfirmCount; }
            set { m_nVaAppearingConfirmCount = value; }
        }
        public uint VaAppearingCount
        {
            get { return m_nVaAppearingCount; }
            set { m_nVaAppearingCount = value; }
        }
      
        public uint VaExitingConfirmCount
        {
            get { return m_nVaExitingConfirmCount; }
            set { m_nVaExitingConfirmCount = value; }
        }
        public uint VaExitingCount
        {
            get { return m_nVaExitingCount; }
            set { m_nVaExitingCount = value; }
        }
        public uint VaEnteringConfirmCount
        {
            get { return m_nVaEnteringConfirmCount; }
            set { m_nVaEnteringConfirmCount = value; }
        }
        public uint VaEnteringCount
        {
            get { return m_nVaEnteringCount; }
            set { m_nVaEnteringCount = value; }
        }
        
        /// <summary>
        /// Summed with TsmUserCount in GetTsmTypeTotalcount.
        /// </summary>
        public uint TsmSystemCount
        {
            get { return m_nTsmSystemcount; }
            set { m_nTsmSystemcount = value; }
        }

        /// <summary>
        /// Reads and writes the public m_nTsmUser field, so both access paths see the same value.
        /// </summary>
        public uint TsmUserCount
        {
            get { return m_nTsmUser; }
            set { m_nTsmUser = value; }
        }

        public uint VaPassingConfrimCount
        {
            get { return m_nVaPassingConfrimCount; }
            set { m_nVaPassingConfrimCount = value; }
        }
        public uint VaPassingCount
        {
            get { return m_nVaPassing; }
            set { m_nVaPassing = value; }
        }


        public uint IvDetectCount
        {
            get { return m_nIvDetectCount; }
            set { m_nIvDetectCount = value; }
        }

        public uint IvDetectConfirmCount
        {
            get { return m_nIvDetectConfirmCount; }
            set { m_nIvDetectConfirmCount = value; }
        }
       
        public uint VideoLossCount
        {
            get { return m_nVideoLoss; }
            set { m_nVideoLoss = value; }
        }
        public uint VideoLossConfirmCount
        {
            get { return m_nVideoLossConfirmCount; }
            set { m_nVideoLossConfirmCount = value; }
        }
        
        public uint SensorConfirmCount
        {
            get { return m_nSensorConfirmCount; }
            set { m_nSensorConfirmCount = value; }
        }
        public uint SensorCount
        {
            get { return m_nSensorCount; }
            set { m_nSensorCount = value; }
        }

        
        /// <summary>
        /// Counted in GetCameraTypeTotalCount alongside Md and its zones.
        /// </summary>
        public uint MotionDetect
        {
            get { return m_nMotionDetect; }
            set { m_nMotionDetect = value; }
        }
        public uint MotionDetectConfrimCount
        {
            get { return m_nMotionDetectConfrimCount; }
            set { m_nMotionDetectConfrimCount = value; }
        }


        /// <summary>
        /// Md and the zone properties after it each feed GetCameraTypeTotalCount. Their Confirmed
        /// counterparts feed GetCamerTypeConfrimTotalCount.
        /// </summary>
        public uint Md
        {
            get { return m_nMd; }
            set { m_nMd = value; }
        }
        public uint MdZone1
        {
            get { return m_nMdZone1; }
            set { m_nMdZone1 = value; }
        }
        public uint MdZone2
        {
            get { return m_nMdZone2; }
            set { m_nMdZone2 = value; }
        }
        public uint MdZone3
        {
            get { return m_nMdZone3; }
            set { m_nMdZone3 = value; }
        }

        public uint ConfirmedMd
        {
            get { return m_nConfirmedMd; }
            set { m_nConfirmedMd = value; }
        }
        public uint ConfirmedMdZone1
        {
            get { return m_nConfirmedMdZone1; }
            set { m_nConfirmedMdZone1 = value; }
        }
        public uint ConfirmedMdZone2
        {
            get { return m_nConfirmedMdZone2; }
            set { m_nConfirmedMdZone2 = value; }
        }
        public uint ConfirmedMdZone3
        {
            get { return m_nConfirmedMdZone3; }
            set { m_nConfirmedMdZone3 = value; }
        }
        /// <summary>
        /// Zeroes the plain counter fields, including every field behind the properties. It does
        /// not touch the dictionaries or the SetDeviceSystemCount totals, which only ClearAll
        /// resets.
        /// </summary>
        public void Clear()
        {
            m_nIvDetectCount = 0;
            m_nIvDetectConfirmCount = 0;
            m_nTsmTypeCount = 0;
            CameraTypeCount = 0;
            m_nMotionDetect = 0;
            m_nVideoLoss = 0;
            m_nTsmUser = 0;
            m_nSensorCount = 0;
            m_nVaPassing = 0;
            m_nTsmSystemcount = 0;
            m_nVaEnteringCount = 0;
            m_nVaExitingCount = 0;
            m_nVaAppearingCount = 0;
            m_nVaDisAppearingCount = 0;
            m_nVaSceneChangeCount = 0;
            m_nVaTrackingCount = 0;
            m_nVaFaceDectioncount = 0;
            m_nAlarmOutCount = 0;
            m_nDeviceSystemCount = 0;
            m_nDeviceTotalCount = 0;
            m_nMotionDetectConfrimCount = 0;
            m_nVideoLossConfirmCount = 0;
            m_nVaPassingConfrimCount = 0;
            m_nVaEnteringConfirmCount = 0;
            m_nVaExitingConfirmCount = 0;
            m_nVaAppearingConfirmCount = 0;
            m_nVaDisAppearingConfirmCount = 0;
            m_nVaSceneChangeConfirmCount = 0;
            m_nVaFaceDectionConfirmCount = 0;
            m_nVaTrackingConfirmCount = 0;
            m_nSensorConfirmCount = 0;

            // The motion-detection zone fields are cleared here so that both camera-type totals
            // return to 0 together.
            m_nMd = 0;
            m_nMdZone1 = 0;
            m_nMdZone2 = 0;
            m_nMdZone3 = 0;
            m_nConfirmedMd = 0;
            m_nConfirmedMdZone1 = 0;
            m_nConfirmedMdZone2 = 0;
            m_nConfirmedMdZone3 = 0;

            m_nRfidCount = 0;
            m_nRfidConfirmcount = 0;

            m_nAudioDetectionCount = 0;
            m_nAudioDetectionConfirmCount = 0;

            // Clearing this field together with the sensor and camera fields makes
            // GetDeviceConfirmTotalCount return 0 after Clear.
            m_nConfirmedDevSystemCount = 0;
        }
    }
}
