/*
 * Cycles one camera through a list of presets on a timer. Start fires the first tick at once and
 * then one every m_nPresetDuration seconds. Each tick builds a PTZ request for the next list entry
 * and sends it to the video stream manager through RequestEx.
 */
using System;
using System.Threading;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using LogLib;

namespace DllSystemMan
{
	internal class PresetGroupController : IDisposable
	{
		public PresetGroupCtrl m_presetGroupCtrl = null;
		public uint m_nSubViewIdx = 0;
		public Timer m_CtrlTimer = null;
		/// <summary>
		/// Position of the next preset to send; it is kept across Stop and Start, so a restart
		/// resumes the cycle where it stopped.
		/// </summary>
		public int m_nNowPresetIdx = 0;

		IBaseMan m_ISysMan = null;

		public PresetGroupController(IBaseMan ISysMan, PresetGroupCtrl presetGroupCtrl, uint nSubViewIdx)
		{
			m_ISysMan = ISysMan;
			m_presetGroupCtrl = presetGroupCtrl;
			m_nSubViewIdx = nSubViewIdx;
			m_CtrlTimer = new Timer(PresetGroupControlTimer);
		}

		~PresetGroupController()
		{
			Dispose();
		}

		public void Dispose()
		{
			Stop();
			if (m_CtrlTimer != null)
			{
				m_CtrlTimer.Dispose();
				m_CtrlTimer = null;
			}
		}

		public void Start()
		{
			// The duration is in seconds and is converted to milliseconds; a duration of 0 gives a
			// period of 0, which makes the timer fire only once.
			m_CtrlTimer.Change(0, m_presetGroupCtrl.m_nPresetDuration * 1000);
		}
		public void Stop()
		{
			if (m_CtrlTimer != null)
			{
				m_CtrlTimer.Change(-1, -1);
			}
		}

		private void PresetGroupControlTimer(object obj)
		{
			RequestObj reqObj = new RequestObj(REQ_TYPE.MG_REQ_SEND_PTZ);
			PtzCtrl ptzCtrl = new PtzCtrl();
			ptzCtrl.Uuid = m_presetGroupCtrl.m_CamUuid;

			PtzCtrl.ListItem item = new PtzCtrl.ListItem();
			// Wrapped before use because m_presetGroupCtrl may have been replaced with a shorter
			// list; the list must not be empty, since both steps take a remainder by its count.
			m_nNowPresetIdx %= m_presetGroupCtrl.m_lstPresetIdx.Count;
			item.m_nIndex = (uint)m_presetGroupCtrl.m_lstPresetIdx[m_nNowPresetIdx];
			item.m_nSubViewIndex = m_nSubViewIdx;
			ptzCtrl.m_nSubViewIndex = m_nSubViewIdx;

			// Entries above 0 go to that preset, and 0 sends a supports query instead. For the
			// list [3, 0, 5], the ticks send goto 3, supports, goto 5 and then goto 3 again.
			if (item.m_nIndex > 0)
			{
				ptzCtrl.m_nCommand = PTZ_COMMAND.MG_CHANNEL_EXTRA_PTZ_COMMAND;
				ptzCtrl.m_nAction = PTZ_ACTION.MG_CHANNEL_EXTRA_PTZ_GOTO_PRESET;
			}
			else
			{
				ptzCtrl.m_nCommand = PTZ_COMMAND.MG_CHANNEL_EXTRA_PTZ_SUPPORT_COMMAND;
				ptzCtrl.m_nAction = PTZ_ACTION.MG_CHANNEL_EXTRA_PTZ_SUPPORTS;
			}

			ptzCtrl.m_lstItem.Add(item);
			m_nNowPresetIdx = (m_nNowPresetIdx + 1) % m_presetGroupCtrl.m_lstPresetIdx.Count;

			reqObj.m_lstData.Add(ptzCtrl);

			m_ISysMan.RequestEx(ref reqObj, MAN_TYPE.MG_MAN_TYPE_VIDEO_STREAM);
		}
	}
}
