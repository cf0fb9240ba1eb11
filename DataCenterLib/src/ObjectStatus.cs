/*
 * Keeps one status row per unit uuid, holding the parent uuid, numeric counters and a list of
 * session ids. UnitStatusCenter stores the rows in a SortedList keyed by uuid and locks that list
 * for its operations; nested calls, such as AddStatus calling GetStatus and UpdateStatus, take the
 * same lock again, which Monitor allows on the same thread. Each UnitStatus locks its own session
 * list, so session adds and removals use that lock rather than the table lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;

namespace DataCenterLib
{
    public class UnitStatus
    {
        public Guid m_ParantUuid = Guid.Empty;
        public Guid m_Uuid = Guid.Empty;
        public UInt32 m_nDefocusTick = 0;
        public UInt32 m_nMotionTick = 0;
        public UInt32 m_nVideoLossTick = 0;
        public UInt32 m_nAlarmTick = 0;
        public UInt32 m_nIVTick = 0;

        public UInt32 m_nAudioDetect = 0;
        public UInt32 m_nAudioAnalyticsTick = 0;
        public UInt32 m_nFogDetect = 0;

        /// <summary>
        /// Session ids kept without duplicates; the three methods below lock this list object.
        /// </summary>
        public List<UInt32> m_lstAutoAbsPtzSessID = new List<UInt32>();

        public UnitStatus()
        {
        }

        /// <summary>
        /// Adding an id already present does nothing, so adding 5 twice leaves the list as [5];
        /// IsMemberAutoAbsPtz takes the same lock again, which Monitor allows on the owning thread.
        /// </summary>
        public void AddAutoAbsPtz(UInt32 nSessID)
        {
            lock(m_lstAutoAbsPtzSessID)
            {
                if (IsMemberAutoAbsPtz(nSessID))
                {
                    return;
                }
                m_lstAutoAbsPtzSessID.Add(nSessID);
            }
        }

        public bool IsMemberAutoAbsPtz(UInt32 nSessID)
        {
            lock(m_lstAutoAbsPtzSessID)
            {
                foreach (UInt32 Id in m_lstAutoAbsPtzSessID)
                {
                    if (nSessID == Id) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the first matching id and stops; since AddAutoAbsPtz keeps ids unique, that is
        /// the only one. An absent id leaves the list unchanged.
        /// </summary>
        public void RemoveAutoAbsPtz(UInt32 nSessID)
        {
            lock (m_lstAutoAbsPtzSessID)
            {
                for (int i = 0; i < m_lstAutoAbsPtzSessID.Count; i++)
                {
                    UInt32 Id = m_lstAutoAbsPtzSessID[i];
                    if (nSessID == Id)
                    {
                        m_lstAutoAbsPtzSessID.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Status rows keyed by unit uuid; every method locks the table.
    /// </summary>
    public class UnitStatusCenter
    {
        /// <summary>
        /// Rows keyed by unit uuid; the list is also the lock object for the table operations.
        /// </summary>
        protected SortedList<Guid, UnitStatus> m_lstUnitStatus = new SortedList<Guid, UnitStatus>();

        /// <summary>
        /// The finalizer empties the table when the center is collected.
        /// </summary>
        ~UnitStatusCenter()
        {
            if (m_lstUnitStatus != null)
            {
                ClearAllStatus();
            }

        }

        public UnitStatusCenter()
        {

        }

        /// <summary>
        /// A uuid already present is not replaced: its stored row takes the counters from status
        /// via UpdateStatus, and the passed object is not stored.
        /// </summary>
        public void AddStatus(UnitStatus status)
        {
            lock (m_lstUnitStatus)
            {
                if (GetStatus(status.m_Uuid) != null)
                {
                    UpdateStatus(status);
                    return;
                }
                m_lstUnitStatus.Add(status.m_Uuid, status);
            }
        }

        /// <summary>
        /// Copies seven counters into the stored row in place, so references handed out by
        /// GetStatus see the change; m_nDefocusTick, the parent uuid and the session list are not
        /// copied, and an unknown uuid does nothing.
        /// </summary>
        public void UpdateStatus(UnitStatus Status)
        {
            lock (m_lstUnitStatus)
            {
                UnitStatus pInfo = null;
                m_lstUnitStatus.TryGetValue(Status.m_Uuid, out pInfo);

                if (pInfo != null)
                {
                    pInfo.m_nMotionTick = Status.m_nMotionTick;
                    pInfo.m_nVideoLossTick = Status.m_nVideoLossTick;
                    pInfo.m_nAlarmTick = Status.m_nAlarmTick;
                    pInfo.m_nAudioDetect = Status.m_nAudioDetect;
                    pInfo.m_nIVTick = Status.m_nIVTick;
                    pInfo.m_nFogDetect = Status.m_nFogDetect;
                    pInfo.m_nAudioAnalyticsTick = Status.m_nAudioAnalyticsTick;
                }
            }
        }

        /// <summary>
        /// Returns the stored row itself, or null when the uuid has no row.
        /// </summary>
        public UnitStatus GetStatus(Guid uuid)
        {
            UnitStatus Status = null;
            lock (m_lstUnitStatus)
            {
                m_lstUnitStatus.TryGetValue(uuid, out Status);
            }

            return Status;
        }

        public void DeleteStatusByParant(Guid parantUuid)
        {
            lock (m_lstUnitStatus)
            {
                // Matching rows are copied into a list before removal, because removing from the
                // SortedList while enumerating it would throw InvalidOperationException.
                foreach (UnitStatus status in m_lstUnitStatus.Where(kv => kv.Value.m_ParantUuid == parantUuid).Select(kv => kv.Value).ToList())
                {
                    m_lstUnitStatus.Remove(status.m_Uuid);
                }
            }
        }

        public void DeleteStatus(Guid uuid)
        {
            lock (m_lstUnitStatus)
            {
                m_lstUnitStatus.Remove(uuid);
            }
        }

        public void DeleteStatusWithSessID(UInt32 nSessID)
        {
            lock (m_lstUnitStatus)
            {
                // For example, if session 7 is in the lists of two rows, both lose it; rows
                // without it are left as they are.
                foreach (UnitStatus status in m_lstUnitStatus.Values.ToList())
                {
                    for(int i=0 ; i< status.m_lstAutoAbsPtzSessID.Count ; i++)
                    {
                        if (nSessID == status.m_lstAutoAbsPtzSessID[i])
                        {
                            // lstAutoAbsPtzSessID는 리스트 특성상 루프문 도중에 지울 수 없어서 따로 처리함.
                            status.RemoveAutoAbsPtz(nSessID);
                            break;
                        }
                    }                    
                }
            }
        }

        public List<UnitStatus> GetStatusList()
        {
            // Copies under the lock, so an add or delete cannot run during the read.
            lock (m_lstUnitStatus)
            {
                return m_lstUnitStatus.Values.ToList<UnitStatus>();
            }
        }

        public void ClearAllStatus()
        {
            lock (m_lstUnitStatus)
            {
                m_lstUnitStatus.Clear();
            }
        }

    }
}
