/*
 * Avatar component that exposes its stats from a network data object and manages controller
 * components on the same GameObject. The stat properties read and write straight through _netdata,
 * so NetData must be assigned before HP, MaxHP, MoveSpeed or RotSpeed are used. GetOrAddController
 * creates controllers: the first one becomes the primary AvatarController. Later controllers of
 * other types are kept per type in a dictionary, which GetController searches without adding
 * anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfAvatar : DfMapUnit
	{
		public int Key;

		protected DfNetData_Avatar _netdata;

		protected DfAvatarController _avatarController;

		/// <summary>
		/// Secondary controllers, at most one per requested type, created lazily by
		/// GetOrAddController.
		/// </summary>
		protected Dictionary<Type, DfAvatarController> _avatarControllers;

		public virtual DfAvatarController AvatarController
		{
			get
			{
				// Falls back to whatever DfAvatarController component is already on the GameObject
				// and caches it.
				if (null == _avatarController)
				{
					_avatarController = base.gameObject.GetComponent<DfAvatarController>();
				}
				return _avatarController;
			}
			set
			{
				_avatarController = value;
			}
		}

		public virtual DfAvatarPlayerController PlayerController => AvatarController as DfAvatarPlayerController;

		public virtual DfAvatarAIController AIController => AvatarController as DfAvatarAIController;

		public DfNetData_Avatar NetData
		{
			get
			{
				return _netdata;
			}
			set
			{
				_netdata = value;
			}
		}

		public virtual float HP
		{
			get
			{
				return _netdata.HP;
			}
			set
			{
				_netdata.HP = value;
			}
		}

		public virtual float MaxHP
		{
			get
			{
				return _netdata.MaxHP;
			}
			set
			{
				_netdata.MaxHP = value;
			}
		}

		/// <summary>
		/// Zero or negative HP counts as dead.
		/// </summary>
		public virtual bool IsLive => HP > 0f;

		public virtual float MoveSpeed
		{
			get
			{
				return _netdata.MoveSpeed;
			}
			set
			{
				_netdata.MoveSpeed = value;
			}
		}

		public virtual float RotSpeed
		{
			get
			{
				return _netdata.RotSpeed;
			}
			set
			{
				_netdata.RotSpeed = value;
			}
		}

		public T GetOrAddController<T>() where T : DfAvatarController
		{
			// The first controller requested becomes the primary one and gets its Avatar
			// back-reference set.
			if (null == _avatarController)
			{
				_avatarController = base.gameObject.AddComponent<T>();
				_avatarController.Avatar = this;
				return _avatarController as T;
			}
			if (JUtil.IsSameType<T>(_avatarController))
			{
				return _avatarController as T;
			}
			if (_avatarControllers == null)
			{
				_avatarControllers = new Dictionary<Type, DfAvatarController>();
			}
			Type controllerType = typeof(T);
			// Each type is added as a component at most once; repeated calls return the stored
			// instance.
			if (!_avatarControllers.ContainsKey(controllerType))
			{
				_avatarControllers[controllerType] = base.gameObject.AddComponent<T>();
				_avatarControllers[controllerType].Avatar = this;
			}
			return _avatarControllers[controllerType] as T;
		}

		public T GetController<T>() where T : DfAvatarController
		{
			if (null == _avatarController)
			{
				return null;
			}
			if (JUtil.IsSameType<T>(_avatarController))
			{
				return _avatarController as T;
			}
			Type controllerType = typeof(T);
			if (_avatarControllers != null && _avatarControllers.ContainsKey(controllerType))
			{
				return _avatarControllers[controllerType] as T;
			}
			return null;
		}

		public Collider[] OverlapColliders(float radiusScale = 1f)
		{
			CapsuleCollider capsuleCollider = MainCollider as CapsuleCollider;
			// Uses the main collider's radius, so radius 0.5 with radiusScale 2 gives a 1-unit
			// sphere; it checks all layers and ignores trigger colliders.
			return Physics.OverlapSphere(capsuleCollider.transform.position, capsuleCollider.radius * radiusScale, -1, QueryTriggerInteraction.Ignore);
		}
	}
}
