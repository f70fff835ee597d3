/*
 * Tappable icon over a map object: a tap grants any reward, then removes the HUD and the object
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	public class DfHeadUpDisplay_Touch : JHeadUpDisplay
	{
		private DfMapObject _mapObject;

		public override void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
		{
			base.Initialize(hud_canvas, targetTM, parentTM);
			_mapObject = targetTM.GetComponent<DfMapObject>();
		}

		public void OnClickIcon()
		{
			Debug.Log("[DfHeadUpDisplay_Touch] OnClickIcon");
			// The reward is applied first, since the map object is destroyed right after.
			HUDInteraction();
			_mapObject.SetActiveHud(false);
			_mapObject.DestroyHud();
			UnityEngine.Object.Destroy(_mapObject.gameObject);
			Destroy();
		}

		public void HUDInteraction()
		{
			// Only sparks give a reward: each tap adds one to the cleared-spark counter and 1500
			// points.
			if (_mapObject.MapObjectType == eMapObjectType.Spark)
			{
				DfStageGameMap.Instance.GameLevelClearCondition.PutOffSparksCount++;
				DfNetDataCenter.Score += 1500;
			}
		}
	}
}
