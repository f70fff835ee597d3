/*
 * Head-up display that pulses its scale and removes itself once a set time has passed.
 */
using System;
using UnityEngine;

namespace Zensator.DinoFireFighter
{
	public class DfHeadUpDisplay_Dinosaur : JHeadUpDisplay
	{
		[Serializable]
		public class NScaleAnimation
		{
			internal float _time;

			internal Vector3 _originScale;

			public float Speed = 1f;

			public float Duration = 1f;

			public float TargetScale = 1f;

			public void Init(Transform transform)
			{
				_originScale = transform.localScale;
			}
		}

		public NScaleAnimation ScaleAnimation = new NScaleAnimation();

		public override void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
		{
			base.Initialize(hud_canvas, targetTM, parentTM);
			ScaleAnimation.Init(base.transform);
			base.gameObject.SetActive(true);
		}

		public override void LateUpdate()
		{
			base.LateUpdate();
			ScaleAnimation._time += Time.deltaTime;
			// Scale is |sin(time*Speed)|*TargetScale added to Vector3.one. With the defaults and
			// an origin scale of 1, t=0 gives 1 and t=1 gives about 1.84, at which point Duration
			// 1 destroys it.
			float scale = Mathf.Abs(Mathf.Sin(ScaleAnimation._time * ScaleAnimation.Speed)) * ScaleAnimation.TargetScale;
			base.transform.localScale = ScaleAnimation._originScale * scale + Vector3.one;
			if (ScaleAnimation._time >= ScaleAnimation.Duration)
			{
				Destroy();
			}
		}

		/// <summary>
		/// These empty overrides replace the base enable and disable handling with nothing.
		/// </summary>
		public override void OnEnable()
		{
		}

		public override void OnDisable()
		{
		}
	}
}
