/*
 * Thrown extinguisher that slides from where it was thrown to a target, then puts out fires near
 * the landing point and spawns an explosion.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfMapProjectile : DfMapUnit
	{
		public float MoveSpeed = 10f;

		public GameObject ExplosionPrefab;

		private Vector3 _targetPosition;

		private Vector3 _initPosition;

		private float _timer = 0f;

		/// <summary>
		/// Until Throw runs, both endpoints are Vector3.zero.
		/// </summary>
		public void Throw(Vector3 target)
		{
			_initPosition = Position;
			_targetPosition = target;
			_timer = 0f;
		}

		public override void Update()
		{
			base.Update();
			// Progress per second is MoveSpeed/10, so the default 10 arrives in 1 second and 20 in
			// half a second.
			_timer += DfScene_MainGame.DeltaTime * MoveSpeed / 10f;
			Position = Vector3.Lerp(_initPosition, _targetPosition, _timer);
			if (_timer >= 1f)
			{
				// Every fire within 5 units is emptied at once.
				Collider[] colliders = Physics.OverlapSphere(Position, 5f, -1, QueryTriggerInteraction.Ignore);
				foreach (Collider collider in colliders)
				{
					DfMapObject mapObject = collider.transform.GetComponent<DfMapObject>();
					if (mapObject != null && mapObject.MapObjectType == eMapObjectType.Fire)
					{
						mapObject.PutOutFire(eItemType.ThrowExtinguisher);
					}
				}
				GameObject explosion = UnityEngine.Object.Instantiate(ExplosionPrefab, Position, Quaternion.identity);
				if (null != explosion)
				{
					explosion.SetActive(value: true);
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
