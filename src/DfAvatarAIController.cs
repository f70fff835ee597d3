/*
 * Moves an AI-driven avatar along the path points of a leading player avatar. FollowAvatar
 * subscribes to the leader's path updates and takes a path index, the command picks an Idle or
 * Moving state, and each state runs one coroutine that sets the Animator flag. Every physics step,
 * controllerUpdate steers toward _moveTarget, adds gravity, and passes the velocity to the Mover.
 * The state coroutines and controllerUpdate share _avatarState and _moveTarget, so a target only
 * produces motion while the state is Moving.
 */
using UnityEngine;
using System.Collections;

namespace Zensator.DinoFireFighter
{
    // 공룡 AI 와 Avatar AI 에서 공통되는 부분을 컨트롤하는 로직이 들어가 있음
    public class DfAvatarAIController : DfAvatarController
    {
        /// <summary>
        /// Wait maps to the Idle state and FollowPlayer to Moving; None leaves the current state as
        /// it is.
        /// </summary>
        public enum eAICommand
        {
            None,
            Wait,
            FollowPlayer
        };

        /// <summary>
        /// Each state owns exactly one running coroutine, started by ChangeState.
        /// </summary>
        public enum eAvatarState
        {
            Idle,
            Moving,
        };

        /// <summary>
        /// MovementSpeed scales the unit-length steering direction, and Gravity is taken off the
        /// vertical speed once per second of airtime.
        /// </summary>
        [System.Serializable]
        public class NMovementSetting
        {
            public float MovementSpeed = 7f;
            public float JumpSpeed = 10f;
            public float Gravity = 10f;
        };

        /// <summary>
        /// Used by EscapeAvatar: particle systems under EscapeEffect are played and every object in
        /// Bodies is hidden.
        /// </summary>
        [System.Serializable]
        public class NAISetting
        {
            public GameObject[] Bodies;
            public GameObject EscapeEffect;
        };

        public NMovementSetting MovementSetting = new NMovementSetting();
        public NAISetting AISetting = new NAISetting();

        protected eAICommand _command = eAICommand.None;

        protected eAvatarState _avatarState;
        /// <summary>
        /// Either the leader's path point at _followIndex or the avatar's own position when that
        /// point doesn't exist yet, which reads as arrived.
        /// </summary>
        protected Vector3 _moveTarget;

        protected DfAvatar _followAvatar;
        /// <summary>
        /// Fixed once when following starts, so the follower keeps walking to the same slot of the
        /// leader's path.
        /// </summary>
        protected int _followIndex;

        /// <summary>
        /// Carries fall speed across physics steps; it is cleared on the ground unless it is
        /// positive.
        /// </summary>
        private float _currentVerticalSpeed;
        /// <summary>
        /// Holds the ground state of the previous step so a landing can be detected.
        /// </summary>
        private bool _isGrounded = false;
        private Vector3 _lastVelocity = Vector3.zero;

        public bool IsFollowing = false;
        private CMF.Mover _mover;

        public override void Awake()
        {
            base.Awake();

            // Avatar is assigned in base.Awake, so this assignment has to come after that call.
            Avatar.HudPrefabName = "06. Gui/DfHeadUpDisplay_Dinosaur";
            _mover = GetComponent<CMF.Mover>();

        }

        public override void OnEnable()
        {
            base.OnEnable();

            // Re-enabling drops the leader and returns to Wait, so FollowAvatar can attach to a
            // leader again.
            _followAvatar = null;
            ChangeCommand(eAICommand.Wait);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            JEventHandler.UnregisterEvent(_followAvatar, "OnEvent_PlayerPathPointUpdated", OnEvent_PlayerPathPointUpdated);
        }

        public virtual void FixedUpdate()
        {
            // Movement runs on the physics step, so Time.deltaTime inside controllerUpdate is the
            // fixed step length.
            controllerUpdate();
        }

        public virtual void ChangeCommand(eAICommand command)
        {
            _command = command;

            switch (_command)
            {
                case eAICommand.Wait:
                    ChangeState(eAvatarState.Idle);
                    break;

                case eAICommand.FollowPlayer:
                    ChangeState(eAvatarState.Moving);
                    break;
            }
        }

        public virtual void FollowAvatar(DfAvatar targetAvatar)
        {
            // Only the first leader is taken; later calls are ignored until OnEnable clears
            // _followAvatar.
            if (null != _followAvatar)
            {
                return;
            }

            _followAvatar = targetAvatar;
            // The leader hands out the index, so several followers can get their own path slots.
            _followIndex = _followAvatar.PlayerController.NextAIFollowIndex();

            JEventHandler.RegisterEvent(targetAvatar, "OnEvent_PlayerPathPointUpdated", OnEvent_PlayerPathPointUpdated);
            // The target is set before the command changes, so the first Moving step already has a
            // destination.
            updateMoveTargetPosition();

            ChangeCommand(eAICommand.FollowPlayer);
            IsFollowing = true;
            _mover.SetColliderThickness(0.1f);
        }

        public void EscapeAvatar()
        {
            // Every child of EscapeEffect must carry a ParticleSystem.
            foreach (Transform child in AISetting.EscapeEffect.transform)
            {
                child.GetComponent<ParticleSystem>().Play();
            }

            gameObject.GetComponent<CapsuleCollider>().enabled = false;
            foreach (var child in AISetting.Bodies)
            {
                child.SetActive(false);
            }

            // 미니맵 제거
            foreach (var icon in Zensator.DinoFireFighter.DfWindow_MainGame.Instance.MiniMap_Avatars)
            {
                // Removed icons leave a null slot behind, so later passes skip them.
                if (null == icon) continue;

                int key = icon.Key;

                if (key == gameObject.GetComponent<DfAvatar>().Key)
                {
                   Destroy(icon.Prefab);
                    // The slot is set to null rather than removed, keeping the key in the
                    // collection.
                    Zensator.DinoFireFighter.DfWindow_MainGame.Instance.MiniMap_Avatars[key] = null;
                }
            }
        }

        public virtual void OnEvent_PlayerPathPointUpdated()
        {
            updateMoveTargetPosition();

            if (eAICommand.FollowPlayer == _command)
            {
                // Only an Idle follower is woken up; a Moving one picks up the new target on its
                // next step.
                if (eAvatarState.Idle == _avatarState)
                {
                    ChangeState(eAvatarState.Moving);
                }
            }
        }

        void updateMoveTargetPosition()
        {
            var followController = _followAvatar.PlayerController;
            // For example, with _followIndex 3 and only 2 path points, the target becomes the
            // avatar's own position, CalculateMovementDirection reports no movement, and the
            // Moving coroutine drops back to Idle.
            if (_followIndex < followController.PathPointCount)
            {
                _moveTarget = followController.GetPathPoint(_followIndex);
            }
            else
            {
                _moveTarget = Avatar.Position;
            }
        }

        public virtual void ChangeState(eAvatarState s, bool force = false)
        {
            // Asking for the current state without force does not restart its coroutine or the
            // Animator flag.
            if (!force && _avatarState == s)
            {
                return;
            }

            // This stops every coroutine on this component, including pending DelayRun callbacks
            // from the base class.
            StopAllCoroutines();

            _avatarState = s;

            switch (_avatarState)
            {
                case eAvatarState.Idle:
                    StartCoroutine(coroutineState_Idle());
                    break;

                case eAvatarState.Moving:
                    StartCoroutine(coroutineState_Moving());
                    break;
            }
        }

        protected virtual IEnumerator coroutineState_Idle()
        {
            Animator.SetBool("Moving", false);

            // The loop only keeps the coroutine alive until ChangeState stops it.
            while (true)
            {
                yield return null;
            }
        }

        protected virtual IEnumerator coroutineState_Moving()
        {
            Animator.SetBool("Moving", true);

            while (true)
            {
                Vector3 movement;
                // Arrival is checked every frame; ChangeState stops this coroutine and starts the
                // Idle one.
                if (!CalculateMovementDirection(out movement))
                {
                    ChangeState(eAvatarState.Idle);
                }

                yield return null;
            }
        }

        private void controllerUpdate()
        {
            // Refreshes the ground check before IsGrounded is read below.
            _mover.CheckForGround();

            // Airborne on the previous step and grounded now counts as a landing; the previous
            // step's velocity is passed along as the impact velocity.
            if(!_isGrounded && _mover.IsGrounded())
            {
                OnGroundContactRegained(_lastVelocity);
            }

            _isGrounded = _mover.IsGrounded();
            
            Vector3 velocity = Vector3.zero;

            Vector3 movement;
            bool hasMovement = CalculateMovementDirection(out movement);

            velocity += movement * MovementSetting.MovementSpeed;

            if (hasMovement)
            {
                // With a 0.02 s step, the factor is 0.1, so each step turns a tenth of the
                // remaining angle toward the movement direction.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movement), Time.deltaTime * 5.0f);
            }

            if (!_isGrounded)
            {
                // With Gravity 10 and a 0.02 s step, the vertical speed drops by 0.2 per step
                // while airborne.
                _currentVerticalSpeed -= MovementSetting.Gravity * Time.deltaTime;
            }
            else
            {
                // A positive vertical speed is kept on the ground so upward motion is not
                // cancelled.
                if(_currentVerticalSpeed <= 0.0f)
                {
                    _currentVerticalSpeed = 0.0f;
                }
            }

            velocity += transform.up * _currentVerticalSpeed;

            _lastVelocity = velocity;

            _mover.SetExtendSensorRange(_isGrounded);

            _mover.SetVelocity(velocity);
        }

        public override Vector3 GetVelocity()
        {
            return _lastVelocity;
        }

        public override Vector3 GetMovementVelocity()
        {
            return _lastVelocity;
        }

        public override bool IsGrounded()
        {
            return _isGrounded;
        }

        public virtual bool CalculateMovementDirection(out Vector3 movement)
        {
            movement = Vector3.zero;

            // Arrival is measured on the XZ plane only, within 0.1 units, so height differences
            // are ignored.
            var moveEnd = JUtil.DistanceXZ(Avatar.Position, _moveTarget) < 0.1f;
            if (eAvatarState.Moving == _avatarState && false == moveEnd)
            {
                movement = _moveTarget - transform.position;
                // Height is flattened before normalizing so the steering vector stays horizontal
                // with unit length.
                movement.y = 0f;
                movement.Normalize();
                return true;
            }

            return false;
        }

        public virtual void OnGroundContactRegained(Vector3 collisionVelocity)
        {
            // OnLand is only invoked when something has subscribed to it.
            if (null != OnLand)
            {
                OnLand(collisionVelocity);
            }
        }
    }
}
