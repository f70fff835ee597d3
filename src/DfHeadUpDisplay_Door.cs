/*
 * Door HUD whose destruction also removes the door object it was attached to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	public class DfHeadUpDisplay_Door : JHeadUpDisplay
	{
		public Text TextName;

		private DfMapObject _mapObject;

		public override void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
		{
			base.Initialize(hud_canvas, targetTM, parentTM);
			// Cached here because Destroy needs it, so Initialize must run before Destroy.
			_mapObject = targetTM.GetComponent<DfMapObject>();
		}

		public override void Destroy()
		{
			base.Destroy();
			Debug.Log("[DfHeadUpDisplay_Door] Destroy");
			gameObject.SetActive(value: false);
			UnityEngine.Object.Destroy(_mapObject.gameObject);
		}
	}
}
