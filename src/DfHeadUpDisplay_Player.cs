/*
 * Health bar HUD that fills an image from the tracked player's current and maximum HP every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	public class DfHeadUpDisplay_Player : JHeadUpDisplay
	{
		public Image HpGuage;

		private DfAvatarPlayerController _player;

		public override void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
		{
			base.Initialize(hud_canvas, targetTM, parentTM);
		}

		public virtual void Update()
		{
			if (null == _targetTM)
			{
				return;
			}
			if (null == _player)
			{
				// Fetched lazily from the target; for example, 30 of 100 HP gives a fill of 0.3.
				_player = _targetTM.GetComponent<DfAvatarPlayerController>();
			}
			HpGuage.fillAmount = _player.CurrentHP / _player.MaxHP;
		}
	}
}
