/*
 * Holds one PresetGroupController per camera, keyed by camera Uuid, and routes Start and Stop
 * calls to it. Every access takes a lock on the dictionary, so calls from different threads do not
 * interleave. Controllers are created idle, and Start must be called for the camera before cycling
 * begins.
 */
using System;
using System.Collections.Generic;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using LogLib;

namespace DllSystemMan
{
	internal class PresetGroupCtrlCenter : IDisposable
	{
		private IBaseMan m_ISysMan = null;
		Dictionary<Guid, PresetGroupController> m_dicPresetGroupCtrl = new Dictionary<Guid, PresetGroupController>();

		public PresetGroupCtrlCenter(IBaseMan ISysMan)
		{
			m_ISysMan = ISysMan;
		}

		~PresetGroupCtrlCenter()
		{
			Dispose();
		}

		/// <summary>
		/// Disposes each controller, which stops its timer, then empties the map.
		/// </summary>
		public void Dispose()
		{
			lock (m_dicPresetGroupCtrl)
			{
				if ((m_dicPresetGroupCtrl != null) && (m_dicPresetGroupCtrl.Count > 0))
				{
					foreach (KeyValuePair<Guid, PresetGroupController> group in m_dicPresetGroupCtrl)
					{
						group.Value.Dispose();
					}

					m_dicPresetGroupCtrl.Clear();
				}
			}
		}
		/// <summary>
		/// For a known camera, swaps in the new preset settings and sub view in place. A running
		/// controller keeps its timer and period, and the new presets are used from its next tick.
		/// </summary>
		public void Add(PresetGroupCtrl presetGroupCtrl, uint nSubViewIndex)
		{
			lock (m_dicPresetGroupCtrl)
			{
				PresetGroupController group;
				if(m_dicPresetGroupCtrl.ContainsKey(presetGroupCtrl.m_CamUuid))
				{
					if(m_dicPresetGroupCtrl.TryGetValue(presetGroupCtrl.m_CamUuid, out group))
					{
						group.m_presetGroupCtrl = presetGroupCtrl;
						group.m_nSubViewIdx = nSubViewIndex;
						return;
					}
				}
				else
				{
					group = new PresetGroupController(m_ISysMan, presetGroupCtrl, nSubViewIndex);
					m_dicPresetGroupCtrl.Add(presetGroupCtrl.m_CamUuid, group);
					return;
				}
			}
		}

		/// <summary>
		/// Unknown ids are ignored.
		/// </summary>
		public void Remove(Guid camUuid)
		{
			lock (m_dicPresetGroupCtrl)
			{
				m_dicPresetGroupCtrl.Remove(camUuid);
			}
		}

		/// <summary>
		/// Unknown camera ids are logged rather than thrown.
		/// </summary>
		public void Start(Guid camUuid)
		{
			lock (m_dicPresetGroupCtrl)
			{
				PresetGroupController group;
				if (m_dicPresetGroupCtrl.TryGetValue(camUuid, out group))
				{
					group.Start();
					return;
				}

				LogManager.OutputDebugString(string.Format("[ERROR] PresetGroupControlMan::Start() : Invalid camera Uuid({0})", camUuid));
			}
		}
		public void Stop(Guid camUuid)
		{
			lock (m_dicPresetGroupCtrl)
			{
				PresetGroupController group;
				if (m_dicPresetGroupCtrl.TryGetValue(camUuid, out group))
				{
					group.Stop();
					return;
				}

				LogManager.OutputDebugString(string.Format("[ERROR] PresetGroupControlMan::Stop() : Invalid camera Uuid({0})", camUuid));
			}
		}
	}
}
