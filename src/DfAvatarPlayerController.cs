/*
 * Runs the player's avatar in a Unity scene. It handles movement and jumping through a
 * momentum-based ground and air state machine, and it checks contact each frame with items, AI
 * avatars, monsters, doors, sparks, fires, triggers and roofs. Update does its work only while
 * DfNetDataCenter.GameState is Playing: it records jump-key edges, runs the overlap checks and
 * drains the items in use. FixedUpdate runs ControllerUpdate, which gives the mover a velocity and
 * then clears the jump edge flags, so a press seen in Update waits for the next physics step. Item
 * counts live in DfNetDataCenter.NetItems, and held items are the GameObjects in
 * ItemSetting.EquipItems, both indexed by (int)eItemType.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CMF;
using UnityEngine;

namespace Zensator.DinoFireFighter
{
    public class DfAvatarPlayerController : DfAvatarController
    {
        #region Variables
        /// <summary>
        /// Set in Awake without any check, so if several of these controllers exist it refers to
        /// the one whose Awake ran last.
        /// </summary>
        public static DfAvatarPlayerController Instance;

        /// <summary>
        /// The five setting objects are serializable nested classes, so Unity shows their fields in
        /// the inspector as grouped sections.
        /// </summary>
        public NPlayerSetting PlayerSetting = new NPlayerSetting();
        public NMovementSetting MovementSetting = new NMovementSetting();
        public NJumpSetting JumpSetting = new NJumpSetting();
        public NItemSetting ItemSetting = new NItemSetting();
        public NExtinguisherSetting ExtinguisherSetting = new NExtinguisherSetting();

        /// <summary>
        /// Cached in Awake. When it is null, movement input and jump input both read as zero or
        /// false instead of throwing.
        /// </summary>
        protected DfPlayerInput _playerInput;
        /// <summary>
        /// The controller starts as Falling, so the first physics step has to find ground before
        /// the avatar counts as Grounded.
        /// </summary>
        protected ControllerState _currentControllerState = ControllerState.Falling;
        /// <summary>
        /// Held in local space when MovementSetting.UseLocalMomentum is set and in world space
        /// otherwise. Each method here that edits it converts to world space first and converts
        /// back afterwards.
        /// </summary>
        protected Vector3 _momentum = Vector3.zero;
        /// <summary>
        /// The final velocity given to the mover in the last physics step, movement plus momentum.
        /// updateMovingState and GetVelocity read it.
        /// </summary>
        protected Vector3 _savedVelocity = Vector3.zero;
        /// <summary>
        /// Input-derived movement velocity saved each physics step, even while airborne.
        /// OnGroundContactLost reads it through GetMovementVelocity.
        /// </summary>
        protected Vector3 _savedMovementVelocity = Vector3.zero;
        /// <summary>
        /// Set when a jump starts and cleared only when the jump key is released, so holding the
        /// key gives one jump and not repeated ones.
        /// </summary>
        protected bool _jumpInputIsLocked = false;
        /// <summary>
        /// Edge flag set in Update when the key goes down and cleared at the end of
        /// ControllerUpdate, so a short tap between physics steps still reaches HandleJumping.
        /// </summary>
        protected bool _jumpKeyWasPressed = false;
        /// <summary>
        /// Edge flag set in Update when the key goes up. The Jumping state reads it to cut the jump
        /// short, and ControllerUpdate clears it afterwards.
        /// </summary>
        protected bool _jumpKeyWasLetGo = false;
        protected bool _jumpKeyIsPressed = false;

        #region PlayerState
        public enum ePlayerState
        {
            Stand,
            Action
        }

        /// <summary>
        /// Stand is the idle state. Action blocks movement velocity until _playerStateTimer runs
        /// out.
        /// </summary>
        protected ePlayerState _playerState = ePlayerState.Stand;
        /// <summary>
        /// Seconds left in the Action state. coroutineState_Action counts it down each frame.
        /// </summary>
        protected float _playerStateTimer = 0f;

        public bool IsActionState => _playerState == ePlayerState.Action;
        /// <summary>
        /// Reads the GasMask slot of EquipItems directly, so that slot must hold an object or this
        /// property throws.
        /// </summary>
        public bool IsUsingGasMask => ItemSetting.EquipItems[(int)eItemType.GasMask].activeSelf;
        #endregion

        #region PlayerProperty
        protected float _currentHP = 0f;
        /// <summary>
        /// Time.time at which the last jump started. DetermineControllerState compares it with
        /// JumpSetting.JumpDuration.
        /// </summary>
        protected float _currentJumpStartTime = 0f;
        /// <summary>
        /// The speed that movement actually uses. collisionDetectAll resets it to
        /// MovementSetting.MovementSpeed each Update, so a slowdown applied during that frame's
        /// checks lasts only until the next Update.
        /// </summary>
        protected float _movementSpeed = 0f;
        /// <summary>
        /// True between a Fire*Extinguisher call and StopExtinguisher. While it is true, each
        /// Update runs the spray-box overlap checks.
        /// </summary>
        protected bool _extinguisherFired = false;
        /// <summary>
        /// Both particle arrays are filled on first use and then reused, so particle systems added
        /// to the roots later are not picked up.
        /// </summary>
        protected ParticleSystem[] _extinguisherEffects;
        protected ParticleSystem[] _liquidExtinguisherEffects;
        /// <summary>
        /// The last door and spark the avatar overlapped. Each one is dropped once the avatar is
        /// more than 5 units away.
        /// </summary>
        protected DfMapObject _touchDoor;
        protected DfMapObject _touchSpark;
        /// <summary>
        /// Newest point is at index 0. The list is capped at 101 entries by AddPathPoint.
        /// </summary>
        protected List<Vector3> _pathPoints = new List<Vector3>();
        /// <summary>
        /// Reset to 0 at level start. NextAIFollowIndex increments it before returning it.
        /// </summary>
        protected int _aiFollowIndex = 0;

        public float CurrentHP => _currentHP;
        /// <summary>
        /// Only the starting HP. Nothing in this class raises _currentHP, so CurrentHP starts at
        /// this value and only goes down.
        /// </summary>
        public float MaxHP => PlayerSetting.InitHP;
        #endregion

        #region Structures
        public enum ControllerState
        {
            Grounded,
            Sliding,
            Falling,
            Rising,
            Jumping
        }

        [System.Serializable]
        public class NPlayerSetting
        {
            /// <summary>
            /// Copied into _currentHP by OnStartGameLevel.
            /// </summary>
            public float InitHP = 100f;
        }

        [System.Serializable]
        public class NMovementSetting
        {
            public bool UseLocalMomentum = false;
            public float MovementSpeed = 10f;
            /// <summary>
            /// The rate at which grounded horizontal momentum is pulled toward zero. Its default of
            /// 100 is much stronger than the air value JumpSetting.AirFriction of 0.5.
            /// </summary>
            public float GroundFriction = 100;
            /// <summary>
            /// An extra acceleration, per second, down the slope while in the Sliding state.
            /// </summary>
            public float SlideGravity = 5;
            /// <summary>
            /// Angle in degrees between the ground normal and the avatar's up vector. Above this
            /// the ground counts as too steep and the avatar slides.
            /// </summary>
            public float SlopeLimit = 80;
            public Transform ModelTransform = null;
            [Tooltip("Optional camera transform used for calculating movement direction. If assigned, character movement will take camera view into account.")]
            public Transform CameraTransform = null;
        }

        [System.Serializable]
        public class NJumpSetting
        {
            /// <summary>
            /// Upward speed set on the vertical axis every physics step while Jumping, in place of
            /// gravity.
            /// </summary>
            public float JumpSpeed = 10f;
            /// <summary>
            /// Maximum seconds the Jumping state lasts. After that the controller moves to Rising
            /// and gravity takes over.
            /// </summary>
            public float JumpDuration = 0.2f;
            public float Gravity = 30;
            /// <summary>
            /// Scales how much input steers momentum while airborne.
            /// </summary>
            public float AirControlRate = 2;
            public float AirFriction = 0.5f;
        }

        [System.Serializable]
        public class NItemSetting
        {
            public GameObject ThrowItemPrefab;
            public Transform ThrowItemStartPosition;
            /// <summary>
            /// Indexed by (int)eItemType. The GasMask slot is managed apart from the others, which
            /// are mutually exclusive.
            /// </summary>
            public GameObject[] EquipItems = new GameObject[6];
        }

        [System.Serializable]
        public class NExtinguisherSetting
        {
            /// <summary>
            /// Turned on while any fire is inside the second overlap set and turned off otherwise.
            /// </summary>
            public GameObject FireRangeEffectRoot;
            public GameObject FireCollider;

            /// <summary>
            /// Besides its particle systems, this root's BoxCollider defines the spray area for
            /// both extinguisher types.
            /// </summary>
            public GameObject ExtinguisherEffectRoot;
            public GameObject LiquidExtinguisherEffectRoot;
        }
        #endregion
        #endregion

        #region MonoBehaviour Lifecycle
        /// <summary>
        /// Registers Instance and caches the input and ceiling detector components. A missing input
        /// component only logs a warning, because the input readers treat it as no input.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            Avatar.HudPrefabName = "06. Gui/DfHeadUpDisplay_Player";
            _playerInput = gameObject.GetComponent<DfPlayerInput>();
            _ceilingDetector = gameObject.GetComponent<CeilingDetector>();
            if (_playerInput == null)
                Debug.LogWarning("No character input script has been attached to this gameobject", gameObject);
        }

        /// <summary>
        /// Each enable restarts level state through OnStartGameLevel and makes the first child
        /// Camera the Root.MainCamera.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            OnStartGameLevel();
            Root.MainCamera = gameObject.GetComponentInChildren<Camera>();
        }

        /// <summary>
        /// Removes the HUDs of any remembered door or spark. The null-conditional calls skip
        /// whichever one is not set.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();

            _touchDoor?.DestroyHud();
            _touchSpark?.DestroyHud();
        }

        /// <summary>
        /// Resets the per-level state: it clears the path trail and the follow index, restores
        /// speed and HP, shows the avatar HUD, hides every equipped item and removes the door and
        /// spark HUDs.
        /// </summary>
        public void OnStartGameLevel()
        {
            ClearPathPoints();

            _aiFollowIndex = 0;
            _movementSpeed = MovementSetting.MovementSpeed;
            _currentHP = PlayerSetting.InitHP;
            Avatar.SetActiveHud(true);
            UnequipAllItems();
            DestroyAllHUD();
        }

        /// <summary>
        /// The order within a frame matters: jump edges first, then contacts (which may change
        /// speed), then the item drain, which may stop an extinguisher.
        /// </summary>
        public void Update()
        {
            if (DfNetDataCenter.GameState != eGameState.Playing)
                return;

            HandleJumpKeyInput();
            collisionDetectAll();
            updateItemGuages();
        }

        /// <summary>
        /// Unlike Update, this runs in every game state. When the game is not Playing, input reads
        /// as zero but gravity and momentum still act.
        /// </summary>
        void FixedUpdate()
        {
            ControllerUpdate();
            updateMovingState();
        }
        #endregion

        #region PlayerState
        /// <summary>
        /// Does nothing when the state is unchanged unless force is set, so a second Action request
        /// during an Action does not extend the timer. Otherwise it stops every coroutine on this
        /// component, then starts the one for the new state. Example: ChangeState(Action, 0.5f)
        /// from Stand sets the timer to 0.5, and about half a second later the Action coroutine
        /// switches back to Stand.
        /// </summary>
        public virtual void ChangeState(ePlayerState s, float actionTimer = 0.0f, bool force = false)
        {
            if (!force && _playerState == s)
                return;

            StopAllCoroutines();

            _playerState = s;
            _playerStateTimer = actionTimer;
            switch (_playerState)
            {
                case ePlayerState.Stand:
                    StartCoroutine(coroutineState_Stand());
                    break;
                case ePlayerState.Action:
                    StartCoroutine(coroutineState_Action());
                    break;
            }
        }

        /// <summary>
        /// Going back to Stand hides every held item except the gas mask, which stays on.
        /// </summary>
        protected virtual IEnumerator coroutineState_Stand()
        {
            UnequipAllItems(eItemType.GasMask);

            yield return null;
        }

        /// <summary>
        /// When the timer reaches zero, the StopAllCoroutines inside ChangeState(Stand) ends this
        /// loop at its next yield, and the Stand coroutine takes over.
        /// </summary>
        protected virtual IEnumerator coroutineState_Action()
        {
            while (true)
            {
                _playerStateTimer -= Time.deltaTime;
                if (_playerStateTimer <= 0)
                    ChangeState(ePlayerState.Stand);
                yield return null;
            }
        }
        #endregion

        #region PlayerProperty
        /// <summary>
        /// HP has no lower clamp. The retry popup opens only when HP is strictly below zero, and it
        /// opens again on each later damage call while HP stays negative.
        /// </summary>
        public void DamageHP(float damage)
        {
            _currentHP -= damage;

            if (_currentHP < 0)
                DfWindow_MainGame.Instance.OpenRetryPopup();
        }
        #endregion

        #region Collision Detection

        /// <summary>
        /// Runs once per Update while Playing. It handles contacts in the first overlap set,
        /// toggles the fire-range effect from the second set, applies the extinguisher spray, drops
        /// distant doors and sparks, and hides roofs above the avatar.
        /// </summary>
        void collisionDetectAll()
        {
            // Restores full speed before contacts are handled, so only this frame's gas fog can
            // halve it.
            _movementSpeed = MovementSetting.MovementSpeed;

            // Two separate overlap queries with different arguments. The first drives all contact
            // handling, and the second is used only to detect fire for the range effect.
            var mapItemColliders = Avatar.OverlapColliders(5);
            var collidersInFireRange = Avatar.OverlapColliders(22);

            // One collider can match several handlers, and each match is tried in turn. Items, AI
            // avatars and monsters are found on parents, while map objects and triggers are found
            // only on the collider's own transform.
            foreach (var c in mapItemColliders)
            {
                var nowTran = c.transform;
                var mapItem = nowTran.GetComponentInParent<DfMapItem>();
                if (mapItem != null)
                {
                    PickupItem(mapItem);
                }

                var aiAvatar = nowTran.GetComponentInParent<DfAvatarAIController>();
                // AI avatars that are already following are skipped, so OnCollisionAvatar is not
                // run again for them.
                if (aiAvatar != null && !aiAvatar.IsFollowing)
                {
                    OnCollisionAvatar(aiAvatar);
                }

                var monsterAvatar = nowTran.GetComponentInParent<DfAvatarMonsterController>();
                if (monsterAvatar != null)
                {
                    OnCollisionMonster(monsterAvatar);
                }

                var mapObject = nowTran.GetComponent<DfMapObject>();
                if(mapObject != null)
                {
                    // Door and spark contacts are remembered so that items such as the fire ax can
                    // act on them later, and so their HUDs can be removed by distance.
                    if(eMapObjectType.Door == mapObject.MapObjectType)
                    {
                        _touchDoor = mapObject;
                    }
                    else if(eMapObjectType.Spark == mapObject.MapObjectType)
                    {
                        _touchSpark = mapObject;
                    }
                    // Called for every map object type, after the door or spark has been
                    // remembered.
                    mapObject.OnCollision(this, null);
                }

                var mapTrigger = nowTran.GetComponent<DfMapTrigger>();
                if(mapTrigger != null)
                {
                    mapTrigger.OnTriggerEnter();
                    continue;
                }
            }

            // The effect's particle system is started only when the root goes from inactive to
            // active, so it is not restarted every frame while fire stays in range.
            var noFireInRange = true;
            foreach (var c in collidersInFireRange)
            {
                var nowTran = c.transform;

                var mapObject = nowTran.GetComponent<DfMapObject>();
                if(mapObject != null && eMapObjectType.Fire == mapObject.MapObjectType)
                {
                    noFireInRange = false;
                    if(ExtinguisherSetting.FireRangeEffectRoot.activeSelf == false)
                    {
                        ExtinguisherSetting.FireRangeEffectRoot.SetActive(true);
                        ExtinguisherSetting.FireRangeEffectRoot.GetComponent<ParticleSystem>().Play();
                    }
                    break;
                }
            }

            // Runs every frame with no fire in range, deactivating the root and stopping its
            // particle system each time.
            if(noFireInRange)
            {
                ExtinguisherSetting.FireRangeEffectRoot.SetActive(false);
                ExtinguisherSetting.FireRangeEffectRoot.GetComponent<ParticleSystem>().Stop();
            }

            if(_extinguisherFired)
            {
                var collider = ExtinguisherSetting.ExtinguisherEffectRoot.GetComponent<BoxCollider>();
                // Physics.OverlapBox takes half extents: half the collider's size, scaled by its
                // transform, so the box is the collider's own. This runs every Update while
                // spraying, so PutOutFire is called once per frame for each fire in the box.
                var firesInRoot = Physics.OverlapBox(
                    collider.transform.TransformPoint(collider.center),
                    Vector3.Scale(collider.size, collider.transform.lossyScale) * 0.5f,
                    collider.transform.rotation,
                    Physics.AllLayers,
                    QueryTriggerInteraction.Collide
                );

                foreach(var fi in firesInRoot)
                {
                    var mapObject = fi.transform.GetComponent<DfMapObject>();
                    if(mapObject == null)
                        continue;
                    
                    if(mapObject.MapObjectType == eMapObjectType.Fire)
                    {
                        mapObject.PutOutFire(eItemType.Extinguisher);
                    }
                }
            }

            // Queries the same box again, this time for monsters, which are put out with the same
            // item type as fires.
            if(_extinguisherFired)
            {
                var collider = ExtinguisherSetting.ExtinguisherEffectRoot.GetComponent<BoxCollider>();
                var collidersInRoot = Physics.OverlapBox(
                    collider.transform.TransformPoint(collider.center),
                    Vector3.Scale(collider.size, collider.transform.lossyScale) * 0.5f,
                    collider.transform.rotation,
                    Physics.AllLayers,
                    QueryTriggerInteraction.Collide
                );

                foreach(var c in collidersInRoot)
                {
                    var nowTran = c.transform;

                    var monster = nowTran.GetComponent<DfAvatarMonsterController>();
                    if(monster == null)
                        continue;

                    monster.PutOutFire(eItemType.Extinguisher);
                }
            }

            // The field takes the return value of DestroyOnlyHud, so what it holds afterwards
            // depends on that method.
            if(null != _touchDoor && Vector3.Distance(_touchDoor.Position, Avatar.Position) > 5f)
            {
                _touchDoor = _touchDoor.DestroyOnlyHud();
            }
            if(null != _touchSpark && Vector3.Distance(_touchSpark.Position, Avatar.Position) > 5f)
            {
                _touchSpark = _touchSpark.DestroyOnlyHud();
            }

            // Casts 100 units straight up against the Roof layer only and deactivates the parent
            // object of the first roof hit. Nothing in this class turns that object back on.
            var rayStart = Avatar.Position;
            if (Physics.Raycast(new Ray(rayStart, Vector3.up), out var rayHit, 100f, LayerMask.GetMask("Roof")))
            {
                rayHit.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called per contact frame, so the damage is 10 HP per second scaled by the frame time. At
        /// 60 frames per second that is about 0.167 HP per call.
        /// </summary>
        public void OnCollisionFire(DfMapObject mapObject)
        {
            var damage = Time.deltaTime * 10f;
            DamageHP(damage);
        }

        /// <summary>
        /// Without an active gas mask this halves speed for the rest of the frame (default 10
        /// becomes 5) and drains 10 HP per second. With a mask it does nothing.
        /// </summary>
        public void OnCollisionGasFog(DfMapObject mapObject)
        {
            Debug.Log("OnCollisionGasFog:");
            if (IsUsingGasMask == false)
            {
                _movementSpeed = MovementSetting.MovementSpeed / 2;
                DamageHP(Time.deltaTime * 10f);
            }
        }

        /// <summary>
        /// Counts the rescue toward the level clear condition, hides the AI avatar's HUD, then
        /// makes it escape and follow this avatar.
        /// </summary>
        public void OnCollisionAvatar(DfAvatarAIController aiAvatar)
        {
            DfStageGameMap.Instance.GameLevelClearCondition.SaveDinosCount++;
            aiAvatar.Avatar.SetActiveHud(false);
            aiAvatar.EscapeAvatar();
            aiAvatar.FollowAvatar(Avatar);
        }

        /// <summary>
        /// Monster contact drains 20 HP per second, twice the fire rate.
        /// </summary>
        public void OnCollisionMonster(DfAvatarMonsterController monster)
        {
            DamageHP(Time.deltaTime * 20f);
        }
        #endregion

        #region Item Management

        /// <summary>
        /// Increments the shared count for the item's type before notifying the item and raising
        /// the OnPickupItem event.
        /// </summary>
        public void PickupItem(DfMapItem item)
        {
            var netItem = DfNetDataCenter.NetItems[(int)item.ItemType];
            netItem.Count++;
            item.OnPickup(this);

            JEventHandler.ExecuteEvent("OnPickupItem", item);
        }

        /// <summary>
        /// The gas mask is turned on without touching other slots. Any other type turns on its own
        /// slot and turns off every other non-null slot except the gas mask, so only one hand item
        /// shows at a time.
        /// </summary>
        public void EquipItem(eItemType itemType)
        {
            if(itemType == eItemType.GasMask)
            {
                ItemSetting.EquipItems[(int)itemType].SetActive(true);
                return;
            }
            
            for(int i = 0; i < ItemSetting.EquipItems.Length; i++)
            {
                if(i == (int)eItemType.GasMask)
                    continue;

                var item = ItemSetting.EquipItems[i];
                if(item != null)
                    item.SetActive((int)itemType == i);
            }
        }

        /// <summary>
        /// No null check, so the slot for itemType must be assigned.
        /// </summary>
        public void UnequipItem(eItemType itemType)
        {
            ItemSetting.EquipItems[(int)itemType].SetActive(false);
        }

        public void UnequipAllItems()
        {
            ItemSetting.EquipItems
                .Where(g => g != null)
                .ForEach(g => g.SetActive(false));
        }

        /// <summary>
        /// Same as UnequipAllItems, but the slot at the except index is left as it is.
        /// </summary>
        public void UnequipAllItems(eItemType except)
        {
            for(int i = 0; i < ItemSetting.EquipItems.Length; i++)
            {
                var item = ItemSetting.EquipItems[i];
                if(item != null && i != (int)except)
                    item.SetActive(false);
            }
        }

        /// <summary>
        /// For items used continuously. It requires a positive count and sets Using, which makes
        /// updateItemGuages drain the count until UseItemEnd. The item is equipped whatever its
        /// type.
        /// </summary>
        public void UseItemStart(DfNetData_Item netItem)
        {
            var itemType = netItem.ItemType;

            if (netItem.Count <= 0)
                return;

            netItem.Using = true;
            switch(itemType)
            {
            case eItemType.Extinguisher:
                FireExtinguisher();
                break;
            case eItemType.LiquidExtinguisher:
                FireLiquidExtinguisher();
                break;
            }
            EquipItem(itemType);
        }

        /// <summary>
        /// Returns without doing anything unless the item is in use, so calling it twice, or after
        /// the drain already ended the use, is harmless.
        /// </summary>
        public void UseItemEnd(DfNetData_Item netItem)
        {
            var itemType = netItem.ItemType;

            if(false == netItem.Using)
                return;
            
            netItem.Using = false;
            switch(itemType)
            {
            case eItemType.Extinguisher:
                StopExtinguisher();
                break;
            case eItemType.LiquidExtinguisher:
                StopExtinguisher();
                break;
            }
        }

        /// <summary>
        /// Plays every particle system under the extinguisher root. The spray collision check then
        /// starts in the next Update, through _extinguisherFired.
        /// </summary>
        public void FireExtinguisher()
        {
            if(_extinguisherEffects == null)
            {
                _extinguisherEffects = ExtinguisherSetting.ExtinguisherEffectRoot.GetComponentsInChildren<ParticleSystem>();
            }

            _extinguisherEffects.ForEach(p => p.Play());
            _extinguisherFired = true;
            Animator.SetBool("UsingExtinguish", true);
        }

        public void FireLiquidExtinguisher()
        {
            if(_liquidExtinguisherEffects == null)
            {
                _liquidExtinguisherEffects = ExtinguisherSetting.LiquidExtinguisherEffectRoot.GetComponentsInChildren<ParticleSystem>();
            }

            _liquidExtinguisherEffects.ForEach(p => p.Play());
            // Sets the same flag as FireExtinguisher, so the liquid extinguisher also uses the
            // BoxCollider on ExtinguisherEffectRoot for its spray area.
            _extinguisherFired = true;
            Animator.SetBool("UsingExtinguish", true);
        }

        /// <summary>
        /// Stops both particle sets, whichever one was fired, skipping any that were never cached.
        /// </summary>
        public void StopExtinguisher()
        {
            if(_extinguisherEffects != null)
            {
                _extinguisherEffects.ForEach(p => p.Stop());
            }

            if(_liquidExtinguisherEffects != null)
            {
                _liquidExtinguisherEffects.ForEach(p => p.Stop());
            }

            _extinguisherFired = false;
            Animator.SetBool("UsingExtinguish", false);
        }

        /// <summary>
        /// For one-shot items. It requires a positive count, and each branch spends the item
        /// itself.
        /// </summary>
        public void UseItem(DfNetData_Item netItem)
        {
            var itemType = netItem.ItemType;

            if (netItem.Count <= 0)
                return;

            switch (itemType)
            {
                case eItemType.ThrowExtinguisher:
                    ThrowItem(netItem);
                    break;

                case eItemType.LoudSpeaker:
                    UseLoudSpeaker(netItem);
                    break;

                case eItemType.GasMask:
                    UseGasMask(netItem);
                    break;
                
                case eItemType.FireAx:
                    UseFireAx_OpenDoor(netItem);
                    break;
            }
        }

        /// <summary>
        /// The count drops at once, while the projectile is spawned by DelayRun 17 frames
        /// (converted by JUtil.FrameToTime) into a 32-frame Action, during which movement is zero.
        /// The target is 10 units ahead of the model's forward from the avatar's position when the
        /// spawn runs.
        /// </summary>
        public void ThrowItem(DfNetData_Item netItem)
        {
            Animator.SetTrigger("Throw");
            ChangeState(ePlayerState.Action, JUtil.FrameToTime(32));
            EquipItem(eItemType.ThrowExtinguisher);
            netItem.Count--;

            DelayRun(JUtil.FrameToTime(17), () =>
            {
                var startTran = ItemSetting.ThrowItemStartPosition;
                var projectileGO = Instantiate(ItemSetting.ThrowItemPrefab, startTran.position, Quaternion.identity);
                var projectileItem = projectileGO.GetComponent<DfMapProjectile>();
                var endPosition = Avatar.Position + MovementSetting.ModelTransform.forward * 10;

                projectileGO.SetActive(true);
                projectileItem.Throw(endPosition);
            });
        }

        /// <summary>
        /// After the delay, shows the HUD of every AI avatar that is not already following.
        /// </summary>
        public void UseLoudSpeaker(DfNetData_Item netItem)
        {
            Animator.SetTrigger("Loud");
            ChangeState(ePlayerState.Action, JUtil.FrameToTime(32));
            EquipItem(eItemType.LoudSpeaker);
            netItem.Count--;

            DelayRun(JUtil.FrameToTime(17), () =>
            {
                var inactiveAIAvatars = DfStageGameMap.Instance.AllAIAvatars.Where(aiAvatar => !aiAvatar.IsFollowing);
                foreach(var aiAvatar in inactiveAIAvatars)
                {
                    aiAvatar.Avatar.SetActiveHud(true);
                }
            });
        }

        /// <summary>
        /// Spends the ax only when the avatar is touching a locked door. Otherwise the call does
        /// nothing and keeps the count. The door is destroyed 23 frames into a 38-frame Action.
        /// </summary>
        public void UseFireAx_OpenDoor(DfNetData_Item netItem)
        {
            if(null != _touchDoor && _touchDoor.DoorLock)
            {
                Animator.SetTrigger("UseAxe");
                ChangeState(ePlayerState.Action, JUtil.FrameToTime(38));
                EquipItem(eItemType.FireAx);
                netItem.Count--;

                DelayRun(JUtil.FrameToTime(23), () =>
                {
                    _touchDoor.DestroyDoor();
                });
            }
        }

        /// <summary>
        /// Restores full speed, so a gas-fog slowdown applied earlier in the frame is lifted.
        /// </summary>
        public void UseGasMask(DfNetData_Item netItem)
        {
            EquipItem(eItemType.GasMask);
            netItem.Count--;
            _movementSpeed = MovementSetting.MovementSpeed;
        }

        /// <summary>
        /// Every item in use loses 0.05 count per second. For example, a count of 1 lasts about 20
        /// seconds, and once it reaches zero UseItemEnd stops the effect.
        /// </summary>
        void updateItemGuages()
        {
            var netItems = DfNetDataCenter.NetItems;
            for (int i = 0; i < netItems.Length; i++)
            {
                var netData_Item = netItems[i];
                if (netData_Item.Using)
                {
                    netData_Item.Count -= Time.deltaTime * 0.05f;
                    if (netData_Item.Count <= 0)
                    {
                        UseItemEnd(netData_Item);
                    }
                }
            }
        }
        #endregion

        #region PathPoint
        /// <summary>
        /// Adds points at the front, newest first. After the first point, a new one is added only
        /// if it is more than 2 units from the newest. When there are more than 100 points the
        /// oldest is removed before inserting, so the list holds at most 101. The update event is
        /// raised only when a point was added.
        /// </summary>
        public void AddPathPoint(Vector3 point)
        {
            var added = false;
            if (PathPointCount == 0)
            {
                _pathPoints.Insert(0, point);
                added = true;
            }
            else
            {
                const float minPointDistance = 2f;
                var lastPoint = GetPathPoint(0);
                if (Vector3.Distance(point, lastPoint) > minPointDistance)
                {
                    if (_pathPoints.Count > 100)
                        _pathPoints.RemoveAt(_pathPoints.Count - 1);

                    _pathPoints.Insert(0, point);
                    added = true;
                }
            }

            if (added)
            {
                JEventHandler.ExecuteEvent(Avatar, "OnEvent_PlayerPathPointUpdated");
            }
        }

        public void ClearPathPoints()
        {
            _pathPoints.Clear();
        }

        public int PathPointCount => _pathPoints.Count;

        /// <summary>
        /// Index 0 is the most recent point. An index outside the list throws, as List indexing
        /// does.
        /// </summary>
        public Vector3 GetPathPoint(int index)
        {
            return _pathPoints[index];
        }

        /// <summary>
        /// Increments before returning, so the first call after a level start returns 1.
        /// </summary>
        public int NextAIFollowIndex()
        {
            _aiFollowIndex++;
            return _aiFollowIndex;
        }
        #endregion

        #region MovingState
        /// <summary>
        /// Records a trail point whenever the last applied velocity was non-zero, including falling
        /// or sliding. The Moving animator value is that full velocity's magnitude, momentum
        /// included.
        /// </summary>
        void updateMovingState()
        {
            if (_savedVelocity.magnitude > 0f)
            {
                AddPathPoint(Avatar.Position);
            }

            Animator.SetFloat("Moving", _savedVelocity.magnitude);
        }
        #endregion

        /// <summary>
        /// Removes the HUDs but keeps the references, unlike the distance check in
        /// collisionDetectAll, which replaces them.
        /// </summary>
        public void DestroyAllHUD()
        {
            _touchDoor?.DestroyOnlyHud();
            _touchSpark?.DestroyOnlyHud();
        }

        #region Movement
        /// <summary>
        /// The order is fixed: ground probe, state transition, momentum update, jump start, then
        /// velocity. Input velocity is added directly only when Grounded. In the air it acts
        /// through momentum in HandleMomentum instead. A jump started here adds its momentum in
        /// this same step.
        /// </summary>
        void ControllerUpdate()
        {
            //Check if mover is grounded
            mover.CheckForGround();

            //Determine controller state
            _currentControllerState = DetermineControllerState();

            //Apply friction and gravity to 'momentum'
            HandleMomentum();

            //Check for jumping
            HandleJumping();

            //Calculate movement velocity
            Vector3 _velocity = Vector3.zero;
            // Sliding is not included here, so input on a steep slope only acts through the
            // momentum steering in HandleMomentum.
            if (_currentControllerState == ControllerState.Grounded)
            {
                _velocity = CalculateMovementVelocity();
            }

            //Calculate final velocity by adding movement and momentum
            Vector3 worldMomentum = _momentum;
            if (MovementSetting.UseLocalMomentum)
            {
                // Multiplying a Matrix4x4 by a Vector3 converts it to a Vector4 with w of 0, so
                // rotation and scale are applied but not translation.
                worldMomentum = transform.localToWorldMatrix * _momentum;
            }
            _velocity += worldMomentum;

            //If Mover is grounded, extend ground sensor range (to help avoid bumps in the ground)
            mover.SetExtendSensorRange(IsGrounded());

            //Set mover velocity
            mover.SetVelocity(_velocity);

            //Save controller movement velocity
            _savedVelocity = _velocity;
            // Computed again even when it was not applied, so it reflects input and speed rather
            // than what the mover received.
            _savedMovementVelocity = CalculateMovementVelocity();

            //Reset jumping flags
            _jumpKeyWasLetGo = false;
            // The edge flags are consumed once per physics step. Without this reset, one tap could
            // start jumps in later steps.
            _jumpKeyWasPressed = false;

            //Reset ceiling detector, if one is attached to this gameobject
            if (_ceilingDetector != null)
            {
                _ceilingDetector.ResetFlags();
            }
        }

        /// <summary>
        /// Calculates and returns the directional input value for this frame.
        /// </summary>
        protected virtual Vector3 CalculateMovementDirection()
        {
            // Not Playing gives zero input, which stops movement and air steering while momentum
            // physics keep running.
            if (_playerInput == null || DfNetDataCenter.GameState != eGameState.Playing)
                return Vector3.zero;

            Vector3 _velocity = Vector3.zero;
            if (MovementSetting.CameraTransform == null)
            {
                // With no camera, input follows the avatar's own right and forward axes, scaled by
                // DfScene_MainGame.TimeScale.
                _velocity += transform.right * _playerInput.GetHorizontalMovementInput() * DfScene_MainGame.TimeScale;
                _velocity += transform.forward * _playerInput.GetVerticalMovementInput() * DfScene_MainGame.TimeScale;
            }
            else
            {
                // The camera axes are flattened onto the plane perpendicular to the avatar's up
                // vector and normalized, so camera pitch does not shrink the input.
                _velocity += Vector3.ProjectOnPlane(MovementSetting.CameraTransform.right, transform.up).normalized * _playerInput.GetHorizontalMovementInput() * DfScene_MainGame.TimeScale;
                _velocity += Vector3.ProjectOnPlane(MovementSetting.CameraTransform.forward, transform.up).normalized * _playerInput.GetVerticalMovementInput() * DfScene_MainGame.TimeScale;
            }

            // Caps the length at 1 but leaves smaller values as they are. A diagonal of (1, 1),
            // length about 1.414, becomes about (0.707, 0.707), while a half stick of 0.5 stays
            // 0.5. Because TimeScale is applied first, full input cannot exceed length 1 even when
            // TimeScale is greater than 1.
            if (_velocity.magnitude > 1f)
            {
                _velocity.Normalize();
            }

            return _velocity;
        }

        /// <summary>
        /// Calculates and returns the current movement velocity.
        /// </summary>
        protected virtual Vector3 CalculateMovementVelocity()
        {
            // No movement velocity during the Action state, so item animations freeze ground
            // movement and air steering.
            if (IsActionState)
                return Vector3.zero;
            // Unit-or-less direction times the current speed. Full input at speed 10 gives length
            // 10, and under gas fog it gives 5.
            return CalculateMovementDirection() * _movementSpeed;
        }

        /// <summary>
        /// Determines current controller state based on current momentum, configurations, and if character is grounded.
        /// </summary>
        ControllerState DetermineControllerState()
        {
            //Check if vertical momentum is pointing upwards
            bool isRising = IsRisingOrFalling() && (VectorMath.GetDotProduct(GetMomentum(), transform.up) > 0f);

            //Check if controller is sliding

            bool isSliding = mover.IsGrounded() && IsGroundTooSteep();

            //Grounded
            if (_currentControllerState == ControllerState.Grounded)
            {
                // isRising needs upward vertical momentum above 0.001. Each exit from Grounded
                // carries movement velocity into momentum.
                if (isRising)
                {
                    OnGroundContactLost();
                    return ControllerState.Rising;
                }
                else if (!mover.IsGrounded())
                {
                    OnGroundContactLost();
                    return ControllerState.Falling;
                }
                else if (isSliding)
                {
                    OnGroundContactLost();
                    return ControllerState.Sliding;
                }

                // Grounded stays Grounded only while the mover reports ground that is not too
                // steep and there is no upward momentum.
                return ControllerState.Grounded;
            }

            //Falling
            if (_currentControllerState == ControllerState.Falling)
            {
                // Falling checks rising first, then landing on walkable ground, then steep ground.
                if (isRising)
                {
                    return ControllerState.Rising;
                }
                else if (mover.IsGrounded() && !isSliding)
                {
                    // Landing calls OnGroundContactRegained, which raises OnLand with the
                    // world-space momentum.
                    OnGroundContactRegained();
                    return ControllerState.Grounded;
                }
                else if (isSliding)
                {
                    return ControllerState.Sliding;
                }

                return ControllerState.Falling;
            }

            //Sliding
            if (_currentControllerState == ControllerState.Sliding)
            {
                // A slide is left by rising, by losing ground, or by reaching walkable ground.
                // Only the first two add movement velocity to momentum.
                if (isRising)
                {
                    OnGroundContactLost();
                    return ControllerState.Rising;
                }
                else if (!mover.IsGrounded())
                {
                    OnGroundContactLost();
                    return ControllerState.Falling;
                }
                else if (mover.IsGrounded() && !isSliding)
                {
                    OnGroundContactRegained();
                    return ControllerState.Grounded;
                }

                return ControllerState.Sliding;
            }

            //Rising
            if (_currentControllerState == ControllerState.Rising)
            {
                // Rising ends only once vertical momentum stops pointing up (or is at most 0.001).
                // Then the ground check decides between Grounded, Sliding and Falling.
                if (!isRising)
                {
                    if (mover.IsGrounded() && !isSliding)
                    {
                        OnGroundContactRegained();
                        return ControllerState.Grounded;
                    }
                    else if (isSliding)
                    {
                        return ControllerState.Sliding;
                    }
                    else if (!mover.IsGrounded())
                    {
                        return ControllerState.Falling;
                    }
                }
                // A ceiling hit while rising removes vertical momentum and switches to Falling.
                if (_ceilingDetector != null)
                {
                    if (_ceilingDetector.HitCeiling())
                    {
                        OnCeilingContact();
                        return ControllerState.Falling;
                    }
                }
                return ControllerState.Rising;
            }

            //Jumping
            if (_currentControllerState == ControllerState.Jumping)
            {
                //Check if jump key was let go
                if (Time.time - _currentJumpStartTime > JumpSetting.JumpDuration)
                {
                    // Example: a jump started at Time.time 3.0 with JumpDuration 0.2 becomes
                    // Rising on the first step after 3.2, or earlier if the key is released.
                    return ControllerState.Rising;
                }
                else if (_jumpKeyWasLetGo)
                {
                    return ControllerState.Rising;
                }
                if (_ceilingDetector != null)
                {
                    if (_ceilingDetector.HitCeiling())
                    {
                        OnCeilingContact();
                        return ControllerState.Falling;
                    }
                }
                return ControllerState.Jumping;
            }

            return ControllerState.Falling;
        }

        /// <summary>
        /// Handle jump input and jumping
        /// </summary>
        void HandleJumping()
        {
            //Start jump
            if (_currentControllerState == ControllerState.Grounded)
            {
                // Either a held key or a press this step can start a jump, but only from Grounded
                // and only when unlocked. Holding the key through landing therefore does not jump
                // again until it is released.
                if (_jumpKeyIsPressed || _jumpKeyWasPressed)
                {
                    if (!_jumpInputIsLocked)
                    {
                        // Movement velocity is moved into momentum before the jump force is added,
                        // so horizontal speed carries into the jump.
                        OnGroundContactLost();
                        OnJumpStart();
                        _currentControllerState = ControllerState.Jumping;
                    }
                }
            }
        }

        /// <summary>
        /// Handle jump key input
        /// </summary>
        void HandleJumpKeyInput()
        {
            // Compares the new key reading with the last one. Going from up to down sets the
            // pressed edge, and going from down to up sets the released edge and unlocks jumping.
            bool _newJumpKeyPressedState = IsJumpKeyPressed();
            if (_jumpKeyIsPressed == false)
            {
                if (_newJumpKeyPressedState == true)
                    _jumpKeyWasPressed = true;
            }

            if (_jumpKeyIsPressed == true && _newJumpKeyPressedState == false)
            {
                _jumpKeyWasLetGo = true;
                _jumpInputIsLocked = false;
            }

            _jumpKeyIsPressed = _newJumpKeyPressedState;
        }

        protected virtual bool IsJumpKeyPressed()
        {
            // No input component means the key reads as not pressed.
            if(_playerInput == null) return false;

            return _playerInput.IsJumpKeyPressed();
        }

        /// <summary>
        /// Adjusts _velocity vector based on ground slope(if controller is grounded).
        /// </summary>
        void HandleMomentum()
        {
            //If local momentum is used, transform momentum into world space first
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.localToWorldMatrix * _momentum;

            //Split momentum into vertical and horizontal components
            Vector3 _verticalMomentum = Vector3.zero;
            // Splits momentum into a part along the avatar's up vector and a horizontal remainder.
            // Zero momentum skips the split.
            Vector3 _horizontalMomentum = Vector3.zero;
            if (_momentum != Vector3.zero)
            {
                _verticalMomentum = VectorMath.ExtractDotVector(_momentum, transform.up);
                _horizontalMomentum = _momentum - _verticalMomentum;
            }

            //Add gravity to vertical momentum
            _verticalMomentum -= transform.up * JumpSetting.Gravity * Time.deltaTime;

            //Remove any downward force if the controller is grounded
            if (_currentControllerState == ControllerState.Grounded && VectorMath.GetDotProduct(_verticalMomentum, transform.up) < 0f)
            {
                // While grounded, downward vertical momentum is zeroed each step, so gravity does
                // not build up on the ground. Upward momentum is kept.
                _verticalMomentum = Vector3.zero;
            }

            //Manipulate momentum to steer controller in air (if controller is not grounded)
            if (!IsGrounded())
            {
                // Air steering applies only when not Grounded or Sliding. During Action the input
                // velocity is zero, so nothing steers.
                Vector3 _movementVelocity = CalculateMovementVelocity();

                //If controller has received additional momentum from somewhere else
                if (_horizontalMomentum.magnitude > _movementSpeed)
                {
                    //Prevent unwanted accumulation of speed in the direction of the current momentum
                    if (VectorMath.GetDotProduct(_movementVelocity, _horizontalMomentum.normalized) > 0f)
                    {
                        // When momentum already exceeds normal speed, the input component along
                        // the momentum is removed, so input can only steer sideways or brake,
                        // never add speed.
                        _movementVelocity = VectorMath.RemoveDotVector(_movementVelocity, _horizontalMomentum.normalized);
                    }

                    //Lower air control slightly with an extra multiplier
                    //to give players less control over direction
                    float airControlMultiplier = 0.25f;

                    //Manipulate momentum by using movement input
                    _horizontalMomentum += _movementVelocity * Time.deltaTime * JumpSetting.AirControlRate * airControlMultiplier;
                }

                //If controller has not received additional momentum
                else
                {
                    //Manipulate momentum by using movement input
                    _horizontalMomentum += _movementVelocity * Time.deltaTime * JumpSetting.AirControlRate;

                    //Clamp momentum
                    _horizontalMomentum = Vector3.ClampMagnitude(_horizontalMomentum, _movementSpeed);
                }
            }

            //Steer controller on slopes
            if (_currentControllerState == ControllerState.Sliding)
            {
                //Calculate vector pointing away from slope
                Vector3 _pointDownVector = Vector3.ProjectOnPlane(mover.GetGroundNormal(), transform.up).normalized;

                //Calculate movement velocity
                Vector3 _slopeMovementVelocity = CalculateMovementVelocity();

                //Remove all velocity that is pointing up the slope
                _slopeMovementVelocity = VectorMath.RemoveDotVector(_slopeMovementVelocity, _pointDownVector);

                //Add movement velocity to momentum
                _horizontalMomentum += _slopeMovementVelocity * Time.fixedDeltaTime;
            }

            //Apply friction to horizontal momentum based on whether character is grounded or not
            if (_currentControllerState == ControllerState.Grounded)
            {
                // Friction pulls horizontal momentum toward zero: GroundFriction on the ground,
                // AirFriction (much weaker by default) everywhere else, including sliding.
                _horizontalMomentum = VectorMath.IncrementVectorTowardTargetVector(_horizontalMomentum, MovementSetting.GroundFriction, Time.deltaTime, Vector3.zero);
            }
            else
            {
                _horizontalMomentum = VectorMath.IncrementVectorTowardTargetVector(_horizontalMomentum, JumpSetting.AirFriction, Time.deltaTime, Vector3.zero);
            }

            //Add horizontal and vertical momentum back together
            _momentum = _horizontalMomentum + _verticalMomentum;

            //Additional momentum calculations for sliding
            if (_currentControllerState == ControllerState.Sliding)
            {
                //Project momentum onto slope direction
                _momentum = Vector3.ProjectOnPlane(_momentum, mover.GetGroundNormal());

                //Remove any upwards momentum when sliding
                if (VectorMath.GetDotProduct(_momentum, transform.up) > 0f)
                {
                    // Momentum pointing up the slope is removed, so a slide cannot carry the
                    // avatar uphill.
                    _momentum = VectorMath.RemoveDotVector(_momentum, transform.up);
                }

                //Apply additional slide gravity
                Vector3 _slideDirection = Vector3.ProjectOnPlane(-transform.up, mover.GetGroundNormal()).normalized;
                // Slide gravity pushes along the surface, down the slope, at SlideGravity per
                // second.
                _momentum += _slideDirection * MovementSetting.SlideGravity * Time.deltaTime;
            }

            //If controller is jumping, override vertical velocity with jumpSpeed
            if (_currentControllerState == ControllerState.Jumping)
            {
                // While Jumping, the vertical part is replaced each step by JumpSpeed, cancelling
                // the gravity added above, so the climb is at a steady speed until the state ends.
                _momentum = VectorMath.RemoveDotVector(_momentum, transform.up);
                _momentum += transform.up * JumpSetting.JumpSpeed;
            }

            //If local momentum is used, transform momentum into local space again
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.worldToLocalMatrix * _momentum;
        }

        /// <summary>
        /// Returns current momentum. 
        /// </summary>
        public Vector3 GetMomentum()
        {
            // Always returns world space, whichever space _momentum is stored in.
            Vector3 worldMomentum = _momentum;
            if (MovementSetting.UseLocalMomentum)
            {
                worldMomentum = transform.localToWorldMatrix * _momentum;
            }
            return worldMomentum;
        }

        /// <summary>
        /// Adds to current momentum.
        /// </summary>
        public void AddMomentum(Vector3 momentum)
        {
            // The argument is taken as world space and added after converting the stored momentum
            // to world space.
            if (MovementSetting.UseLocalMomentum)
            {
                _momentum = transform.localToWorldMatrix * _momentum;
            }
            _momentum += momentum;
            if (MovementSetting.UseLocalMomentum)
            {
                _momentum = transform.worldToLocalMatrix * _momentum;
            }
        }

        /// <summary>
        /// Overrides current momentum with new vector.
        /// </summary>
        public void SetMomentum(Vector3 newMomentum)
        {
            // The argument is taken as world space and converted to local space when local
            // momentum is used.
            if (MovementSetting.UseLocalMomentum)
            {
                _momentum = transform.worldToLocalMatrix * newMomentum;
            }
            else
            {
                _momentum = newMomentum;
            }
        }
        #endregion

        #region SlopeProperty
        /// <summary>
        /// Returns true if controller is currently rising or falling.
        /// </summary>
        bool IsRisingOrFalling()
        {
            //Calculate current vertical momentum
            Vector3 _verticalMomentum = VectorMath.ExtractDotVector(GetMomentum(), transform.up);

            //Setup threshold to check against
            const float _limit = 0.001f;

            //Return true if vertical momentum is above threshold
            return (_verticalMomentum.magnitude > _limit);
        }

        /// <summary>
        /// Returns true if angle between controller and ground normal is too great.
        /// </summary>
        bool IsGroundTooSteep()
        {
            // Returns true with no ground. DetermineControllerState also requires the mover to be
            // grounded before calling the avatar sliding.
            if (!mover.IsGrounded())
                return true;

            // Example: a ground normal 85 degrees from up is above the default limit of 80, so the
            // avatar slides. At 30 degrees it stays Grounded.
            return (Vector3.Angle(mover.GetGroundNormal(), transform.up) > MovementSetting.SlopeLimit);
        }
        #endregion
        #region Getter
        /// <summary>
        /// Returns true if controller is grounded (or sliding down a slope).
        /// </summary>
        public override bool IsGrounded()
        {
            // Sliding counts as grounded, so air steering is skipped and the ground sensor stays
            // extended while sliding.
            return (_currentControllerState == ControllerState.Grounded || _currentControllerState == ControllerState.Sliding);
        }

        /// <summary>
        /// Returns true if controller is sliding.
        /// </summary>
        public bool IsSliding()
        {
            return _currentControllerState == ControllerState.Sliding;
        }

        /// <summary>
        /// Both getters return values saved in the last physics step, not values recomputed now.
        /// </summary>
        public override Vector3 GetVelocity()
        {
            return _savedVelocity;
        }

        public override Vector3 GetMovementVelocity()
        {
            return _savedMovementVelocity;
        }
        #endregion

        #region Events

        /// <summary>
        /// This function is called when controller begins a jump.
        /// </summary>
        public void OnJumpStart()
        {
            //If local momentum is used, transform momentum into world space first
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.localToWorldMatrix * _momentum;

            //Add jump force to momentum
            _momentum += transform.up * JumpSetting.JumpSpeed;

            //Set jump start time
            _currentJumpStartTime = Time.time;

            // If jump was triggered by player input, prevent jump key from
            // triggering multiple jumps
            _jumpInputIsLocked = true;

            //Notify believers
            if (OnJump != null)
                OnJump(_momentum);

            //If local momentum is used, transform momentum into local space again
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.worldToLocalMatrix * _momentum;
        }

        /// <summary>
        /// This function is called when the controller has lost ground contact, i.e. is either falling or rising, or generally in the air.
        /// </summary>
        public void OnGroundContactLost()
        {
            //If local momentum is used, transform momentum into world space first
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.localToWorldMatrix * _momentum;

            //Get current movement velocity
            Vector3 _velocity = GetMovementVelocity();

            //Check if the controller has both momentum and a current movement velocity
            if (_velocity.sqrMagnitude >= 0f && _momentum.sqrMagnitude > 0f)
            {
                //Project momentum onto movement direction
                Vector3 _projectedMomentum = Vector3.Project(_momentum, _velocity.normalized);

                //Calculate dot product to determine whether momentum and movement are aligned
                float _dot = VectorMath.GetDotProduct(_projectedMomentum.normalized, _velocity.normalized);

                //If current momentum is already pointing in the same direction as movemnt velocity,
                //Don't add further momentum (or movement velocity will accumulate into the thousands over time)
                if (_projectedMomentum.sqrMagnitude >= _velocity.sqrMagnitude && _dot > 0f)
                {
                    // Momentum along the movement direction already matches or exceeds it, so
                    // nothing is added. Example: movement (10,0,0) with momentum (12,0,0) adds
                    // zero.
                    _velocity = Vector3.zero;
                }

                //Else remove some of the velocity momentum (to avoid accumulation of momentum)
                else if (_dot > 0f)
                {
                    // Only the shortfall is added. Example: movement (10,0,0) with momentum
                    // (4,0,0) adds (6,0,0), for a total of 10. Momentum pointing the opposite way
                    // fails both checks, so the full movement is added.
                    _velocity -= _projectedMomentum;
                }
            }

            //Add movement velocity to momentum
            _momentum += _velocity;

            //If local momentum is used, transform momentum into local space again
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.worldToLocalMatrix * _momentum;
        }

        /// <summary>
        /// This function is called when the controller has landed on a surface after being in the air.
        /// </summary>
        public virtual void OnGroundContactRegained()
        {
            //Call 'OnLand' event
            if (OnLand != null)
            {
                //Get local velocity
                Vector3 _velocity = _momentum;

                //If local momentum is used, transform momentum into world space first
                if (MovementSetting.UseLocalMomentum)
                    _velocity = transform.localToWorldMatrix * _velocity;

                //Call 'OnLand' event
                OnLand(_velocity);
            }
        }

        /// <summary>
        /// This function is called where the controller has collided with a ceiling while jumping or moving upwards.
        /// </summary>
        public virtual void OnCeilingContact()
        {
            //If local momentum is used, transform momentum into world space first
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.localToWorldMatrix * _momentum;

            //Remove all vertical parts of momentum
            _momentum = VectorMath.RemoveDotVector(_momentum, transform.up);

            //If local momentum is used, transform momentum into local space again
            if (MovementSetting.UseLocalMomentum)
                _momentum = transform.worldToLocalMatrix * _momentum;
        }
        #endregion
    }
}
