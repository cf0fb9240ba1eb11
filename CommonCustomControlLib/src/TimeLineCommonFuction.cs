/*
 * Works out daylight-saving start and end moments for a year from the time zone stored on a
 * recorder, and gives other timeline helpers for camera names and record time spans. A channel id
 * is looked up in the DataCenter. A camera is mapped to its parent recorder, and that recorder's
 * time zone is read. The first adjustment rule's transition is then turned into a concrete date by
 * convert_time_dayofeweek. When no time zone or rule is found, both daylight-saving methods return
 * 1970-01-01 00:00:00.
 */
using System;
using System.Collections.Generic;
using CommonLib.Channels;
using CommonLib;
using static CommonLib.Control.SearchTime;
namespace CommonCustomControlLib
{
    public static class TimeLineCommonFuction
    {
        public static SYSTEM_TIME GetDaylightSavingEndTime(Guid nUID,int nYear)
        {
            // Stays null unless the channel resolves to a camera or to an object whose exact type
            // is Recorder.
            TimeZoneInfo2 timeZone = null; 
            BaseUnit channel = DataCenter.GetInstance().GetChannel(nUID);
            if (channel != null)
            {
                if (channel is Camera )
                {
                    timeZone = GetDeviceTzi(((Camera)channel).ParentUuid);
                }
                else if (channel.GetType() == typeof(Recorder))
                {
                    timeZone = GetDeviceTzi(nUID);
                }
            }
            SYSTEM_TIME nowTime;
            nowTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 1);
            if (timeZone != null)
            {
           
                TimeZoneInfo tInfo = timeZone.GetTimeZoneInfo();
               // Only the first adjustment rule is used, so any later rule for the same zone has
               // no effect here.
               TimeZoneInfo.AdjustmentRule[] Adjustment = tInfo.GetAdjustmentRules();
                if (Adjustment.Length > 0)
                {
                    TimeZoneInfo.TransitionTime endDST = Adjustment[0].DaylightTransitionEnd;
                    nowTime = convert_time_dayofeweek(nYear, endDST.Month, endDST.Week, Convert.ToInt32(endDST.DayOfWeek), endDST.TimeOfDay.Hour, endDST.TimeOfDay.Minute);
                }
            }
            return nowTime;
        }
        public static SYSTEM_TIME GetDaylightSavingStartTime(Guid nUID,int nYear)
        {
            // Only camera channels are resolved here; for a recorder id or any other channel the
            // 1970 value is returned.
            TimeZoneInfo2 timeZone = null;
            BaseUnit channel = DataCenter.GetInstance().GetChannel(nUID);
            if (channel != null)
            {
                if (channel is Camera)
                {
                    timeZone = GetDeviceTzi(((Camera)channel).ParentUuid);
                }
           
            }
            SYSTEM_TIME nowTime;
            nowTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 1);
            if (timeZone != null)
            {

                TimeZoneInfo tInfo = timeZone.GetTimeZoneInfo();
                TimeZoneInfo.AdjustmentRule[] Adjustment = tInfo.GetAdjustmentRules();
                if (Adjustment.Length > 0)
                {
                    TimeZoneInfo.TransitionTime endDST = Adjustment[0].DaylightTransitionStart;
                    nowTime = convert_time_dayofeweek(nYear, endDST.Month, endDST.Week, Convert.ToInt32(endDST.DayOfWeek), endDST.TimeOfDay.Hour, endDST.TimeOfDay.Minute);
                }
            }
            return nowTime;
        }
        public static TimeZoneInfo2 GetDeviceTzi(Guid nUID)
        {
            TimeZoneInfo2 tzi = null;
            BaseUnit channel = DataCenter.GetInstance().GetChannel(nUID);
            // The exact-type test means a subclass of Recorder yields null.
            if (channel != null && channel.GetType() == typeof(Recorder))
            {
                tzi = ((Recorder)channel).m_TimeZone;
            }
            return tzi;

        }
        /// <summary>
        /// Finds the week-th occurrence of dayofweek (0 is Sunday) in the month and adds hour hours
        /// to it. For example, March 2024, week 2, Sunday: the 1st is a Friday, the Sundays fall on
        /// the 3rd and the 10th, the loop breaks with sum 9, and the result is March 10.
        /// </summary>
        public static SYSTEM_TIME convert_time_dayofeweek(int year, int month, int week, int dayofweek, int hour, int min)
        {

            SYSTEM_TIME st = new SYSTEM_TIME(year, month, 1,0,0,0,1);
            
            int someday = 0;
            DateTime dt = new DateTime(year, month, 1, 0, 0, 0);
            int start = Convert.ToInt32(dt.DayOfWeek);      
            SYSTEM_TIME  temptime = st;
            int weekcount = 1;
            int sum = 0;
            // Walks forward one day at a time, at most 35 days, counting matching weekdays until
            // the requested count is reached.
            for (int i = 0; i < 35; ++i)
            {
                if (Convert.ToInt32(temptime.ToDateTime().DayOfWeek) == dayofweek)
                {
                    if (weekcount == week)
                    {
                        break;
                    }
                    else
                    {
                        ++weekcount;
                    }
                }
                temptime = temptime.AddSeconds(86400);
                ++sum;              
            }
            // A week number beyond the month's last occurrence spills into the next month, so the
            // walk steps back 7 days. For example, October 2024, week 5, Sunday ends on Nov 3 with
            // sum 33, giving 26, which is Oct 27.
            if (temptime.wMonth != st.wMonth)
            {
                someday = sum - 7;
            }
            else
            {
                someday = sum;
            }
            st = st.AddSeconds(someday * 86400);
            st = st.AddSeconds(hour * 3600);
            return st;
        }
        public static string GetCameraName(string strUID)
        {
            // nCall is fixed at 0, so the name is formatted as Name(PeerAddress).
            uint nCall = 0;
            string strName = "";
            // Guid.Parse throws on a malformed id; a non-camera id leaves the result empty.
            Camera cam = DataCenter.GetInstance().GetChannel(Guid.Parse(strUID)) as Camera;
            if (cam != null)
            {          
                if (nCall == 0)
                {
                    strName = string.Format("{0}({1})", cam.Name, cam.PeerAddress);
                }
                else if (nCall == 1)
                {
                    strName = string.Format("{0}({1})", cam.Name2, cam.PeerAddress);
                }
                else
                {
                    strName = strUID;
                }
            }
            return strName;
        }
        public static bool CheckCategorySearchFilter(RECORD_TYPE curType, IV_EVENT_TYPE curIVType)
        {
            // Accepts every type combination.
            return true;
        }

        /// <summary>
        /// Sets start to the earliest m_tStart and end to the latest m_tEnd among the records of
        /// camUID. If no record matches, both refs keep the caller's values.
        /// </summary>
        public static void GetStartOrEndTimeFromRecDataList(System.Collections.Generic.List<Record> lstRecData, Guid camUID, ref SYSTEM_TIME start, ref SYSTEM_TIME end)
    {
        // Seeds start from the first matching record so the minimum search that follows compares
        // only this camera's times.
        for (int i = 0; i < lstRecData.Count; i++)
        {
            if (camUID == lstRecData[i].m_CamUuid)
            {
                start = lstRecData[i].m_tStart;
                break;
            }
        }
        for (int i = 0; i < lstRecData.Count; i++)
        {
            if (lstRecData[i].m_CamUuid == camUID && start.Ticks > lstRecData[i].m_tStart.Ticks)
            {
                start = lstRecData[i].m_tStart;
            }
        }

        // The end is seeded from the last matching record and then raised to the maximum m_tEnd.
        for (int i = lstRecData.Count - 1; i >= 0; i--)
        {
            if (camUID == lstRecData[i].m_CamUuid)
            {
                end = lstRecData[i].m_tEnd;
                break;
            }
        }
        for (int i = lstRecData.Count - 1; i >= 0; i--)
        {
            if (camUID == lstRecData[i].m_CamUuid && end.Ticks < lstRecData[i].m_tEnd.Ticks)
            {
                end = lstRecData[i].m_tEnd;
            }
        }
    }
    }
}
