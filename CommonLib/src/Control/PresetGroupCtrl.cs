/*
 * Command naming a camera, a list of preset indexes and a preset duration that defaults to 10.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Control
{
	[Serializable]
	public class PresetGroupCtrl : BaseCommand
	{
		public Guid m_CamUuid;	
		public List<int> m_lstPresetIdx = new List<int>();
		public int m_nPresetDuration = 10;		
	}
}
