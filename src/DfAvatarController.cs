/*
 * Base controller for the game's avatars on top of the CMF controller. Awake caches the child
 * Animator, the Mover and the DfAvatar component. While enabled, it listens for time-scale changes
 * and scales the Animator speed. The velocity and ground queries return zero or false here, and
 * DelayRun runs a callback after a wait.
 */
using System;
using UnityEngine;
using System.Collections;
using CMF;

namespace Zensator.DinoFireFighter
{
    public class DfAvatarController : CMF.Controller
    {
        public virtual DfAvatar Avatar { get; set; }
        protected CMF.Mover mover;
        protected CeilingDetector _ceilingDetector;

        protected Animator _animator;
        public virtual Animator Animator { get { return _animator; } }

        public DfRoot Root { get { return DfRoot.Instance; } }
        public DfScene_Lobby Scene_Lobby { get { return Root.Scene_Lobby; } }
        public DfScene_MainGame Scene_MainGame { get { return Root.Scene_MainGame; } }

        public DfAvatar MainAvatar { get { return Root.MainAvatar; } }
        public DfAvatarPlayerController MainAvatarController { get { return Root.MainAvatarController; } }

        public virtual void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
            // Cached in the base class; the AI subclass keeps its own Mover reference in _mover as
            // well.
            mover = GetComponent<CMF.Mover>();
            Avatar = GetComponent<DfAvatar>();
        }

        public virtual void OnEnable()
        {
            JEventHandler.RegisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
        }

        public virtual void OnDisable()
        {
            JEventHandler.UnregisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
        }

        public override Vector3 GetVelocity()
        {
            return Vector3.zero;
        }

        public override Vector3 GetMovementVelocity()
        {
            return Vector3.zero;
        }

        public override bool IsGrounded()
        {
            return false;
        }

        public void DelayRun(float delay, Action callback)
        {
            // The coroutine runs on this component, so a StopAllCoroutines call on it also cancels
            // the callback.
            StartCoroutine(coroutine_delay(delay, callback));
        }

        // ================================================================================
        // Coroutine
        // ================================================================================
        IEnumerator coroutine_delay(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            callback();
        }


        public void OnChangeTimeScale(float speed)
        {
            // The incoming speed is multiplied by the game's TimeScale; with speed 1 and TimeScale
            // 0 the Animator freezes.
            _animator.speed = (speed * DfScene_MainGame.TimeScale);
        }
    }
}
