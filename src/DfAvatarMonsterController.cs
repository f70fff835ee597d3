/*
 * Drives a monster avatar that stays idle while patrolling until a player controller comes within
 * its eyesight radius, then chases that player until the player leaves eyesight or a wall lies
 * between them. Update runs only while the game state is Playing and scans for players only during
 * Patrol. ChangeCommand sets the command, and ChangeState restarts the one state coroutine, which
 * updates the move target. FixedUpdate turns the state and target into a velocity with gravity for
 * the mover, and PutOutFire drains Energy until the monster scores and is destroyed.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Zensator.DinoFireFighter {
    public class DfAvatarMonsterController : DfAvatarController {

        [System.Serializable]
        public class NSetting {
            /// <summary>
            /// The radius for finding players, the distance at which a chase is dropped, and the
            /// maximum length of the wall ray.
            /// </summary>
            public float Eyesight = 10f;
            public float MovementSpeed = 7f;
            public float Gravity = 10f;
        }

        public enum eAICommand {
            None,
            Patrol,
            FollowPlayer,
        }

        public enum eAvatarState {
            Idle,
            Moving,
        }


        public NSetting Setting = new NSetting();

        /// <summary>
        /// Drained by PutOutFire, and the monster dies at zero or below.
        /// </summary>
        public float Energy = 3f;
        private bool _isDead;

        protected eAICommand _command = eAICommand.None;
        protected eAvatarState _avatarState = eAvatarState.Idle;

        protected Vector3 _initPosition;
        protected Vector3 _moveTarget;
        protected DfAvatarPlayerController _targetPlayer;
        private Vector3 _lastVelocity = Vector3.zero;
        /// <summary>
        /// Builds up downward while airborne and is cleared on the ground only when it is not
        /// positive.
        /// </summary>
        private float _currentVerticalSpeed;
        private bool _isGrounded = false;


        public override void OnEnable() {
            base.OnEnable();

            // Clearing the target lets a re-enabled monster pick up a new player on its next
            // patrol scan.
            _targetPlayer = null;
            _initPosition = transform.position;

            // On the first enable _avatarState is already Idle, so ChangeState returns early and
            // no idle coroutine starts here.
            ChangeCommand(eAICommand.Patrol);
        }

        public void Update() {
            if (DfNetDataCenter.GameState != eGameState.Playing)
                return;

            // FollowPlayer needs no work here, because the Moving coroutine tracks the player and
            // ends the chase.
            switch (_command) {
                case eAICommand.Patrol:
                    findPlayerController();
                    break;
            }
        }

        public virtual void FixedUpdate() {
            controllerUpdate();
        }


        // 명령 변경
        // - 명렁 변경 및 이에 따른 상태(action) 갱신
        public virtual void ChangeCommand(eAICommand command) {
            _command = command;

            switch (_command) {
                case eAICommand.Patrol:
                    _targetPlayer = null;
                    ChangeState(eAvatarState.Idle);
                    break;

                case eAICommand.FollowPlayer:
                    ChangeState(eAvatarState.Moving);
                    break;
            }
        }

        // 상태 변경
        // - 상태 변경 및 이에 따른 행동 갱신
        public virtual void ChangeState(eAvatarState s, bool force = false) {
            // Passing force restarts the coroutine even when the state is unchanged.
            if (!force && _avatarState == s)
                return;

            // This also stops the coroutine that is running now, so at most one state loop is
            // active at a time.
            StopAllCoroutines();
            _avatarState = s;

            switch (_avatarState) {
                case eAvatarState.Idle:
                    StartCoroutine(coroutineState_Idle());
                    break;

                case eAvatarState.Moving:
                    StartCoroutine(coroutineState_Moving());
                    break;
            }
        }


        #region []

        protected virtual IEnumerator coroutineState_Idle() {
            Animator?.SetBool("Moving", false);

            // The loop only keeps the coroutine alive until the next ChangeState stops it.
            while (true)
                yield return null;
        }

        protected virtual IEnumerator coroutineState_Moving() {
            Animator?.SetBool("Moving", true);

            while (true) {
                if (_targetPlayer != null)
                    _moveTarget = _targetPlayer.Avatar.Position;

                // The ray starts 0.5 units above the avatar position.
                Vector3 rayStartOffset = new Vector3(0f, 0.5f, 0f);
                float distance = JUtil.DistanceXZ(Avatar.Position, _moveTarget);

                bool outsideOfMonsterEyesight = distance > Setting.Eyesight;
                bool hasHitWall = Physics.Raycast(new Ray(Avatar.Position + rayStartOffset, Vector3.ProjectOnPlane(_moveTarget - Avatar.Position, Vector3.up).normalized), out RaycastHit rayHit, Setting.Eyesight, LayerMask.GetMask("Wall"));
                // Stop chasing when the target leaves eyesight, or when a wall is hit nearer than
                // the target. The ray goes toward the target on XZ, whatever the monster faces.
                if (outsideOfMonsterEyesight || (hasHitWall && rayHit.distance < distance))
                    ChangeCommand(eAICommand.Patrol);
                else
                    CalculateMovementDirection(out _);

                // If ChangeCommand ran above, StopAllCoroutines has already stopped this
                // coroutine, so it does not resume after this yield.
                yield return null;
            }
        }


        // 주변의 DfAvatarPlayerController
        protected void findPlayerController() {
            var cols = Avatar.OverlapColliders(Setting.Eyesight);

            foreach (var c in cols) {
                var avatar = c.transform.GetComponentInParent<DfAvatarPlayerController>();
                if (avatar == null)
                    continue;

                // Only the first player found is kept, so later colliders in the same scan are
                // ignored once a target is set.
                if (_targetPlayer == null) {
                    _targetPlayer = avatar;
                    ChangeCommand(eAICommand.FollowPlayer);
                }
            }
        }


        private void controllerUpdate() {
            mover.CheckForGround();

            // The landing event fires only on the step where grounded goes from false to true, and
            // it passes the previous step's velocity.
            if (!_isGrounded && mover.IsGrounded())
                OnGroundContactRegained(_lastVelocity);
            _isGrounded = mover.IsGrounded();

            //calculate desired velocity
            Vector3 resultantVelocity = Vector3.zero;
            Vector3 movementDirection;
            bool moving = CalculateMovementDirection(out movementDirection);

            // The direction is either a unit vector or zero, so horizontal speed is either
            // MovementSpeed (7 by default) or 0.
            resultantVelocity += movementDirection * Setting.MovementSpeed;

            if (moving) {// rotate to face direction of travel
                // In FixedUpdate, Time.deltaTime is the fixed step, so a step of 0.02 turns the
                // monster 10% of the remaining angle each step.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movementDirection), Time.deltaTime * 5.0f);
            }

            // Gravity
            if (!_isGrounded) {
                _currentVerticalSpeed -= Setting.Gravity * Time.deltaTime;
            } else {
                if (_currentVerticalSpeed <= 0) {
                    _currentVerticalSpeed = 0;
                }
            }
            // LookRotation is given a direction with y set to 0, so transform.up stays world up
            // and this adds pure vertical speed.
            resultantVelocity += transform.up * _currentVerticalSpeed;

            _lastVelocity = resultantVelocity;

            //tell the mover to restrict control in the direction we are trying to travel if we are near an edge
            mover.SetExtendSensorRange(_isGrounded);
            //send the desired velocity to the mover
            mover.SetVelocity(resultantVelocity);
        }

        // 현재 움직이는 방향
        public override Vector3 GetVelocity() {
            return _lastVelocity;
        }

        public override Vector3 GetMovementVelocity() {
            return _lastVelocity;
        }

        public override bool IsGrounded() {
            return _isGrounded;
        }

        public virtual bool CalculateMovementDirection(out Vector3 movement) {
            //start with zero
            movement = Vector3.zero;

            float toTargetDistance = JUtil.DistanceXZ(Avatar.Position, _moveTarget);
            // With the 0.1 threshold, a monster that reaches its target stops instead of jittering
            // around it.
            bool arrived = toTargetDistance < 0.1f;

            if (_avatarState == eAvatarState.Moving && !arrived) {
                movement = _moveTarget - transform.position;
                movement.y = 0;
                movement.Normalize();
                return true;
            } else {
                return false;
            }
        }

        public virtual void OnGroundContactRegained(Vector3 collisionVelocity) {
            OnLand?.Invoke(collisionVelocity);
        }

        public void PutOutFire(eItemType liquidType) {
            // Continuous spraying removes 20 per second, so the default 3 Energy lasts about 0.15
            // s, which is 9 frames at 60 fps; ThrowExtinguisher empties it at once.
            Energy -= Time.deltaTime * 20;
            if (liquidType == eItemType.ThrowExtinguisher)
                Energy = 0;
            if(Energy <= 0 && !_isDead) {
                // _isDead makes the +5000 happen once, though Destroy waits for the end of the
                // frame. Particles are stopped before the object is destroyed.
                _isDead = true;
                GetComponentsInChildren<ParticleSystem>().ForEach(p => p.Stop());
                DfNetDataCenter.Score += 5000;
                Destroy(gameObject);
            }
        }
        #endregion
    }
}
