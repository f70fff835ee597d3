/*
 * One-shot map trigger; a tutorial trigger opens the tutorial window named by MapTriggerName.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfMapTrigger : DfMapUnit
	{
		public eMapTriggerType MapTriggerType;

		public string MapTriggerName;

		private bool _triggered;

		public void OnTriggerEnter()
		{
			// Every entry after the first is ignored.
			if (!_triggered)
			{
				_triggered = true;
				Debug.Log("[MapTrigger] OnTriggerEnter:" + MapTriggerType.ToString() + " " + MapTriggerName);
				if (MapTriggerType == eMapTriggerType.Tutorial)
				{
					DfWindow_Tutorial.Instance.Open(MapTriggerName);
				}
			}
		}
	}
}
