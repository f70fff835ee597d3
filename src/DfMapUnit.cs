/*
 * Base for everything placed on the map: it wraps transform access, keeps bounds from the main
 * collider or a local box, offers ray, angle and ground-height queries, and manages an optional
 * HUD. Depending on MapUnitSetting, Awake can fill the bounds from renderers and pick the first
 * child collider. SetActiveHud builds the HUD asynchronously from _hudPrefabName, which subclasses
 * set in Awake. DestroyHud or DestroyOnlyHud removes it.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfMapUnit : DfBaseObject
	{
		[Serializable]
		public class NMapUnitSetting
		{
			public bool FindRenderBounds = false;

			public bool FindMainCollider = false;
		}

		public NMapUnitSetting MapUnitSetting = new NMapUnitSetting();

		protected Collider _mainCollider;

		protected JHeadUpDisplay _hud;

		/// <summary>
		/// The default box spans y 0 to 2 and x, z -0.5 to 0.5, and is used when there is no main
		/// collider.
		/// </summary>
		protected Bounds _localBounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));

		protected string _hudPrefabName;

		public Transform HudParents;

		/// <summary>
		/// Set when a HUD build starts; DestroyOnlyHud clears it so that the next SetActiveHud
		/// builds again.
		/// </summary>
		private bool _isActivedHud;

		public string HudPrefabName
		{
			get
			{
				return _hudPrefabName;
			}
			set
			{
				_hudPrefabName = value;
			}
		}

		public virtual Vector3 LocalPosition
		{
			get
			{
				return base.transform.localPosition;
			}
			set
			{
				base.transform.localPosition = value;
			}
		}

		public virtual Vector3 Position
		{
			get
			{
				return base.transform.position;
			}
			set
			{
				base.transform.position = value;
			}
		}

		public virtual Vector3 CenterPosition
		{
			get
			{
				return Position;
			}
			set
			{
				Position = value;
			}
		}

		/// <summary>
		/// Setting this replaces the whole rotation with a pure Y turn, dropping any X or Z tilt.
		/// </summary>
		public virtual float LocalRotationY
		{
			get
			{
				return LocalRotation.eulerAngles.y;
			}
			set
			{
				LocalRotation = Quaternion.Euler(0f, value, 0f);
			}
		}

		public virtual Quaternion LocalRotation
		{
			get
			{
				return base.transform.localRotation;
			}
			set
			{
				base.transform.localRotation = value;
			}
		}

		public virtual float RotationY
		{
			get
			{
				return Rotation.eulerAngles.y;
			}
			set
			{
				Rotation = Quaternion.Euler(0f, value, 0f);
			}
		}

		public virtual Quaternion Rotation
		{
			get
			{
				return base.transform.rotation;
			}
			set
			{
				base.transform.rotation = value;
			}
		}

		public virtual Vector3 ForwardDirection
		{
			get
			{
				return base.transform.forward;
			}
			set
			{
				base.transform.rotation = Quaternion.LookRotation(value);
			}
		}

		public virtual Vector3 LocalForwardDirection
		{
			get
			{
				return base.transform.localRotation * Vector3.forward;
			}
			set
			{
				base.transform.localRotation = Quaternion.LookRotation(value);
			}
		}

		public virtual Vector3 RightDirection => base.transform.right;

		public virtual Vector3 UpDirection => base.transform.up;

		/// <summary>
		/// Collider bounds are in world space, so they are converted into this transform's space.
		/// </summary>
		public Bounds LocalBound
		{
			get
			{
				if (_mainCollider != null)
				{
					return JUtil.InverseTransformBounds(base.transform, _mainCollider.bounds);
				}
				return _localBounds;
			}
		}

		public Bounds WorldBound
		{
			get
			{
				if (_mainCollider != null)
				{
					return _mainCollider.bounds;
				}
				// Without a collider, the local box is taken into world space.
				return JUtil.TransformBounds(base.transform, _localBounds);
			}
		}

		public Vector3 LocalBoundMin
		{
			get
			{
				return _localBounds.min;
			}
			set
			{
				_localBounds.min = value;
			}
		}

		public Vector3 LocalBoundMax
		{
			get
			{
				return _localBounds.max;
			}
			set
			{
				_localBounds.max = value;
			}
		}

		public Vector3 LocalCenter => _localBounds.center;

		/// <summary>
		/// Half-diagonal of the world box; a 1x2x1 box gives about 1.22.
		/// </summary>
		public virtual float BoundRadius => WorldBound.extents.magnitude;

		public virtual Collider MainCollider
		{
			get
			{
				return _mainCollider;
			}
			set
			{
				_mainCollider = value;
			}
		}

		public virtual void Awake()
		{
			if (MapUnitSetting.FindRenderBounds)
			{
				FindRenderBounds();
			}
			if (MapUnitSetting.FindMainCollider)
			{
				// Picks the first collider found on this object or its children, which then drives
				// the bounds and Raycast.
				_mainCollider = base.gameObject.GetComponentInChildren<Collider>();
			}
		}

		public virtual void OnEnable()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void FindRenderBounds()
		{
			_localBounds = JUtil.FindBoundingBox(base.gameObject);
		}

		public virtual void SetBoundsVisible(bool visible)
		{
			// Reuses an existing child named DebugBoundsLine and builds one only when showing;
			// hiding when there is none does nothing.
			Transform boundsLine = base.transform.Find("DebugBoundsLine");
			if (visible && null == boundsLine)
			{
				boundsLine = JUtil.MakeBoundingBoxLine(LocalBound, base.transform).transform;
			}
			boundsLine?.gameObject.SetActive(visible);
		}

		public bool Raycast(Ray ray, float maxDistance, out Vector3 hitPoint)
		{
			// With a main collider, the exact shape is tested. Otherwise the world box is
			// hit-tested, and a hit beyond maxDistance still sets hitPoint but returns false.
			if (_mainCollider != null)
			{
				if (_mainCollider.Raycast(ray, out RaycastHit hitInfo, maxDistance))
				{
					hitPoint = hitInfo.point;
					return true;
				}
			}
			else
			{
				float distance = 0f;
				if (WorldBound.IntersectRay(ray, out distance))
				{
					hitPoint = ray.GetPoint(distance);
					return distance < maxDistance;
				}
			}
			// On a miss, hitPoint is the ray origin.
			hitPoint = ray.GetPoint(0f);
			return false;
		}

		public virtual float DistanceXZ(DfMapUnit target)
		{
			return JUtil.DistanceXZ(target.Position, Position);
		}

		public float GetAngle(DfMapUnit target)
		{
			return GetAngle(target.LocalPosition);
		}

		public float GetAngle(Vector3 lookCenter)
		{
			// Angle in degrees, from 0 to 180, between the local forward and the direction to the
			// point, both in parent space.
			return Vector3.Angle(lookCenter - LocalPosition, LocalForwardDirection);
		}

		public static float GetAngle(Vector3 center, Vector3 target, Vector3 dir)
		{
			return Vector3.Angle(target - center, dir);
		}

		public virtual async void SetActiveHud(bool active)
		{
			// A HUD that destroyed itself (Unity's == null on a reference that is not null) no
			// longer counts as active, so a new one is built.
			if (active && (!_isActivedHud || (!ReferenceEquals(_hud, null) && _hud == null)))
			{
				// Builds only when no HUD exists. The await yields, so _isActivedHud is set first
				// to keep a second call from starting another build meanwhile.
				if (_hud == null)
				{
					_isActivedHud = active;
					_hud = await JSingleton<JHeadUpDisplayManager>.Instance.MakeHud(eHudType.Overlay2D, _hudPrefabName, transform, HudParents);
				}

				_hud.gameObject.SetActive(active);
			}
			else if (_hud != null)
			{
				_hud.gameObject.SetActive(active);
			}
		}

		public virtual void DestroyHud()
		{
			Debug.Log("[DfMapUnit] DestroyHud");
			if (null != _hud)
			{
				_hud.Destroy();
			}
		}

		public DfMapObject DestroyOnlyHud()
		{
			Debug.Log("[DfMapUnit] DestroyOnlyHud");
			if (null != _hud)
			{
				// Removes the HUD object directly without calling the HUD's own Destroy, and
				// returns null.
				UnityEngine.Object.Destroy(_hud.gameObject);
			}
			_isActivedHud = false;
			return null;
		}

		public static bool GetHeightPos(Vector3 pos, out Vector3 outPos)
		{
			RaycastHit hit3D;
			// Casts down from 1 unit above pos onto the two named background layers, so a point
			// slightly below the ground surface still finds it.
			int layerMask = 1 << LayerMask.NameToLayer("BG Ground") | 1 << LayerMask.NameToLayer("BG Static");
			if (Physics.Raycast(pos + Vector3.up * 1f, Vector3.down, out hit3D, Mathf.Infinity, layerMask))
			{
				outPos = hit3D.point;
				return true;
			}
			outPos = Vector3.zero;
			return false;
		}

		private Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
		{
			Vector3 toTarget = target - origin;
			Vector3 toTargetXZ = toTarget;
			toTargetXZ.y = 0f;
			// Ballistic launch velocity: for example, from the origin to (4,0,3) in 1 s with
			// gravity 9.81 gives horizontal (4,0,3) and vertical 4.905.
			float verticalSpeed = toTarget.y / timeToTarget + 0.5f * Mathf.Abs(Physics.gravity.magnitude) * timeToTarget;
			float horizontalSpeed = toTargetXZ.magnitude / timeToTarget;
			Vector3 velocity = toTargetXZ.normalized;
			velocity *= horizontalSpeed;
			velocity.y = verticalSpeed;
			return velocity;
		}
	}
}
