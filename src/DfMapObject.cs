/*
 * Interactive map object whose behaviour is chosen by MapObjectType. Fires drain energy and are
 * scored when put out, doors open or break, and sparks show a tap HUD. Awake picks the HUD prefab
 * for the type, and OnCollision dispatches player contact. The door methods share _isDoorOpened,
 * so a door that has been opened is not broken afterwards.
 */
using DG.Tweening;
using Zensator.DinoFireFighter;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfMapObject : DfMapUnit
	{
		public eMapObjectType MapObjectType;

		public bool DoorLock = true;

		public bool IsInverseRotate = false;

		public float _doorRotateSpeed = 0.5f;

		private bool _isDoorOpened;

		private bool _isDead;

		public float Energy = 100f;

		public GameObject EffectPrefab;

		public override void Awake()
		{
			base.Awake();
			// Runs after base.Awake; types without a case keep the inherited prefab name.
			switch (MapObjectType)
			{
				case eMapObjectType.Door:
					base._hudPrefabName = "06. Gui/DfHeadUpDisplay_Door";
					break;
				case eMapObjectType.Exit:
					base._hudPrefabName = "06. Gui/DfHeadUpDisplay_Indicator";
					break;
				case eMapObjectType.Spark:
					base._hudPrefabName = "06. Gui/DfHeadUpDisplay_Spark";
					break;
			}
		}

		public void OnCollision(DfAvatarPlayerController player, GameObject effect = null)
		{
			switch (MapObjectType)
			{
				case eMapObjectType.Fire:
					player.OnCollisionFire(this);
					break;
				case eMapObjectType.GasFog:
					player.OnCollisionGasFog(this);
					break;
				case eMapObjectType.Door:
					TouchDoor();
					break;
				case eMapObjectType.Spark:
					SetActiveHud(active: true);
					break;
				case eMapObjectType.Shelter:
					break;
				case eMapObjectType.Exit:
					break;
			}
		}

		public void PutOutFire(eItemType liquidType)
		{
			// Called each frame while sprayed: at 10 energy per second, the default 100 lasts 10
			// seconds, while a thrown extinguisher empties it at once.
			Energy -= Time.deltaTime * 10f;
			if (liquidType == eItemType.ThrowExtinguisher)
			{
				Energy = 0f;
			}

			// _isDead makes the score and counter update run once, even though spraying can
			// continue during the 2-second destroy delay while particles stop.
			if (Energy <= 0f && !_isDead)
			{
				_isDead = true;
				DfNetDataCenter.Score += 1000;
				DfStageGameMap.Instance.GameLevelClearCondition.PutOffFiresCount++;
				GetComponentsInChildren<ParticleSystem>().ForEach(delegate (ParticleSystem p)
				{
					p.Stop();
				});
				UnityEngine.Object.Destroy(gameObject, 2f);
			}

			// Opens the tutorial popup only when the score is exactly 3000.
			if (DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial
					   && DfNetDataCenter.Score == 3000)
			{
				DfWindow_MainGame.Instance.Popup_InitTutorial.Root
					.GetComponent<DfWindow_InitTutorial>().Open();
			}
		}

		public void TouchDoor()
		{
			// A locked door only shows its HUD.
			if (DoorLock)
			{
				SetActiveHud(active: true);
				return;
			}
			OpenDoor();
		}

		public void OpenDoor()
		{
			if (!_isDoorOpened)
			{
				_isDoorOpened = true;
				if (EffectPrefab != null)
				{
					UnityEngine.Object.Instantiate(EffectPrefab, transform.position, Quaternion.identity);
				}
				Vector3 eulerAngles = transform.rotation.eulerAngles;
				if (!IsInverseRotate)
				{
					// DOTween turns the door 90 degrees about Y, or -90 when inverted, over
					// _doorRotateSpeed seconds.
					transform.DORotate(eulerAngles + new Vector3(0, 90, 0), _doorRotateSpeed);
				}
				else
				{
					transform.DORotate(eulerAngles + new Vector3(0, -90, 0), _doorRotateSpeed);
				}
				SetActiveHud(active: false);
			}
		}
		public void DestroyDoor()
		{
			// An opened door can no longer be broken for points.
			if (_isDoorOpened)
			{
				return;
			}
			if (EffectPrefab != null)
			{
				UnityEngine.Object.Instantiate(EffectPrefab, transform.position, Quaternion.identity);
			}
			DfNetDataCenter.Score += 3000;
			DestroyHud();
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
