/*
 * Runs one game level's map. On Awake it finds the player start point, the dino avatars, the map
 * objects and the optional exit among named children, and counts the level's fires, sparks and
 * dinos. OnStartGameLevel hands the timer and starting item counts to DfNetDataCenter. While the
 * game is playing, Update calls CheckGameLevelClearCondition every frame. Once fires, dinos and
 * sparks are done, the exit is revealed, and the level clears when the player stands inside the
 * exit's box.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Zensator.DinoFireFighter
{
  public class DfStageGameMap : DfBaseObject
  {
    [System.Serializable]
    public class NSetting
    {
      public float                GameTime = 90;
      public int[]                StartItemsCount = new int[6];
    }

    [System.Serializable]
    public class MapInfo
    {
      public int                  SizeX;
      public int                  SizeZ;
      public GameObject           Items;
      public GameObject           AIAvatars;
    }

    /// <summary>
    /// The bool flags choose which goals are checked. CheckGameLevelClearCondition switches a flag
    /// off once its goal is met, so a met goal stays met. IsClear holds one call's results for
    /// fires, dinos and sparks, in that order; Exit has no entry.
    /// </summary>
    [System.Serializable]
    public class NGameLevelClearCondition
    {
      /// <summary>
      /// 잠재운 불꽃 갯수
      /// </summary>
      public int                  PutOffFiresCount;
      internal int                _totalFiresCount;

      /// <summary>
      /// 구한 다이노 갯수
      /// </summary>
      public int                  SaveDinosCount;
      internal int                _totalDinosCount;

      /// <summary>
      /// 제거한 방화코인 갯수
      /// </summary>
      public int                  PutOffSparksCount;
      internal int                _totalSparksCount;

      /// <summary>
      /// Totals come from what exists when Awake runs: the dino total is the number of AI avatars,
      /// and map objects are counted by type, with types other than Fire and Spark ignored.
      /// </summary>
      public void Init(DfMapObject[] mapObjects, DfAvatarAIController[] aiAvatars)
      {
        PutOffFiresCount = 0;
        SaveDinosCount = 0;
        PutOffSparksCount = 0;

        _totalDinosCount = aiAvatars.Length;
        foreach (var m in mapObjects)
        {
          switch (m.MapObjectType)
          {
            case eMapObjectType.Fire:
              _totalFiresCount++;
              break;

            case eMapObjectType.Spark:
              _totalSparksCount++;
              break;
          }
        }
      }

      /// <summary>
      /// 모든 불을 끔
      /// </summary>
      public bool                 PutOffAllFires  = true;

      /// <summary>
      /// 모든 다이노 구출
      /// </summary>
      public bool                 SaveDinos       = true;

      /// <summary>
      /// 모든 스파크 없앰
      /// </summary>
      public bool                 Spark           = true;

      /// <summary>
      /// 출구에 나감
      /// </summary>
      public bool                 Exit            = true;

      public bool[]               IsClear         = new bool[] { true, true, true };
    }

    /// <summary>
    /// Set in Awake, so the map whose Awake ran last is the one other code reaches.
    /// </summary>
    public static DfStageGameMap  Instance;

    protected DfAvatarAIController[]   _aiAvatars;
    protected DfMapObject         _shelter;

    public DfAvatarAIController[]      AllAIAvatars       { get { return _aiAvatars; } }
    public DfMapObject            Shelter            { get { return _shelter; } }

    public NSetting               Setting                = new NSetting();
    public MapInfo                MapInfos               = new MapInfo();
    public NGameLevelClearCondition GameLevelClearCondition = new NGameLevelClearCondition();

    protected Transform           _playerStartPosition;
    protected Transform           _aiAvatarRoot;
    protected Transform           _shelterRoot;
    protected ParticleSystem      _shelterEffect;
    protected BoxCollider         _shelterCollider;
    protected DfMapObject[]            _mapObjects;

    public virtual void Awake()
    {
      Instance = this;

      _playerStartPosition = transform.Find("PlayerStartPosition");

      _aiAvatarRoot = transform.Find("AIAvatars");

      _mapObjects = GetComponentsInChildren<DfMapObject>();

      _shelterRoot = transform.Find("MapObject_Exit");

      // The exit's parts stay null when the map has no "MapObject_Exit" child.
      if (_shelterRoot != null)
      {
        _shelter = _shelterRoot.GetComponentInChildren<DfMapObject>();
        _shelterCollider = _shelterRoot.GetComponentInChildren<BoxCollider>();
        _shelterEffect = _shelterRoot.GetComponentInChildren<ParticleSystem>();
        _shelterEffect.Stop();
      }

      // Unlike the exit, the "AIAvatars" child is not optional; this line has no null check.
      _aiAvatars = _aiAvatarRoot.GetComponentsInChildren<DfAvatarAIController>();

      // Must run after _mapObjects and _aiAvatars are filled, since Init counts them.
      GameLevelClearCondition.Init(_mapObjects, _aiAvatars);
    }

    /// <summary>
    /// Unity calls Awake before OnEnable, so _playerStartPosition is already found here. The exit
    /// indicator starts hidden until CheckGameLevelClearCondition reveals it.
    /// </summary>
    public virtual void OnEnable()
    {
      MainAvatar.Position = _playerStartPosition.position;
      MainAvatar.Rotation = _playerStartPosition.rotation;

      DfWindow_MainGame.Instance.ClearConditionWindow.Init();

      Scene_MainGame.Setting.Window_MainGame.Indicator.Exit.SetActive(false);
      DfWindow_MainGame.Instance.FindExitObject();
    }

    public void OnStartGameLevel()
    {
      DfNetDataCenter.InitGameLevel(Setting.GameTime);

      // Items are copied by index, so StartItemsCount needs at least as many entries as NetItems;
      // for example, six net items read entries 0 to 5.
      for (int i = 0; i < DfNetDataCenter.NetItems.Length; i++)
      {
        DfNetDataCenter.NetItems[i].Count = Setting.StartItemsCount[i];
      }

      // The count is reset only while the dino goal is still pending.
      if (GameLevelClearCondition.SaveDinos)
        GameLevelClearCondition.SaveDinosCount = 0;

      MainAvatar.MainAvatarController.OnStartGameLevel();

      DfWindow_Tutorial.Instance.OnStartGameLevel();
    }

    public virtual void Update()
    {
      // The check runs every frame during play, so it also drives the exit reveal.
      if (DfNetDataCenter.GameState == eGameState.Playing && CheckGameLevelClearCondition())
      {
        DfWindow_MainGame.Instance.OpenLevelClearPopup();
      }
    }

    public bool CheckGameLevelClearCondition()
    {
      bool result = true;

      // Turned into an array once, so the lazy overlap query runs a single time per check.
      var overlappedAvatarsInShelter = overlapShelterCollider().ToArray();

      GameLevelClearCondition.IsClear[0] = true;
      if (GameLevelClearCondition.PutOffAllFires)
      {
        // Destroyed Unity objects compare equal to null and drop out, so the goal is met once no
        // live Fire object remains.
        if (_mapObjects.Any(m => m != null && m.MapObjectType == eMapObjectType.Fire))
        {
          result = false;
          GameLevelClearCondition.IsClear[0] = false;
        }
        // A met goal switches its flag off. Later calls then skip this block and leave IsClear[0]
        // true.
        if (GameLevelClearCondition.IsClear[0])
          GameLevelClearCondition.PutOffAllFires = false;
      }

      GameLevelClearCondition.IsClear[1] = true;
      if (GameLevelClearCondition.SaveDinos)
      {
        // Example: with 3 dino avatars and SaveDinosCount 2 the goal is pending; at 3 or more it
        // is met.
        if (GameLevelClearCondition.SaveDinosCount < _aiAvatars.Length)
        {
          result = false;
          GameLevelClearCondition.IsClear[1] = false;
        }
        if (GameLevelClearCondition.IsClear[1])
          GameLevelClearCondition.SaveDinos = false;
      }

      GameLevelClearCondition.IsClear[2] = true;
      if (GameLevelClearCondition.Spark)
      {
        if (_mapObjects.Any(m => m != null && m.MapObjectType == eMapObjectType.Spark))
        {
          result = false;
          GameLevelClearCondition.IsClear[2] = false;
        }
        if (GameLevelClearCondition.IsClear[2])
          GameLevelClearCondition.Spark = false;
      }

      // isPlaying makes this reveal happen only once: effect, indicator 3 units above the exit,
      // and minimap marker. A map without an exit has nothing to reveal.
      if (result && null != _shelterEffect && !_shelterEffect.isPlaying)
      {
        _shelterEffect.Play();

        var indicator = Scene_MainGame.Setting.Window_MainGame.Indicator.Exit;
        indicator.SetActive(true);
        indicator.transform.position = _shelterRoot.position + Vector3.up * 3;
        DfWindow_MainGame.Instance.MiniMap_Exit.SetActive(true);
      }

      // At this point result reflects only the first three goals, which is why the exit can be
      // revealed before the player reaches it. The Exit flag is never switched off, so the player
      // must be inside the exit box on any call that clears.
      if (GameLevelClearCondition.Exit)
      {
        var player = DfAvatarPlayerController.Instance;
        bool lPlayerInShelter = overlappedAvatarsInShelter.Any(m => m == player);
        if (!lPlayerInShelter)
        {
          result = false;
        }
        else
        {
          // Once the player is inside the exit, its minimap marker is hidden.
          DfWindow_MainGame.Instance.MiniMap_Exit.SetActive(false);
        }
      }

      return result;
    }

    protected IEnumerable<DfAvatarController> overlapShelterCollider()
    {
      if (null == _shelterCollider) yield break;

      // OverlapBox takes half extents, scaled by the collider's transform, so a collider of size
      // (4, 2, 4) at unit scale gives (2, 1, 2). All layers are tested and triggers are included,
      // so a trigger exit volume still counts.
      var collidedObjects = Physics.OverlapBox(_shelterCollider.transform.TransformPoint(_shelterCollider.center), Vector3.Scale(_shelterCollider.size, _shelterCollider.transform.lossyScale) * 0.5f, _shelterCollider.transform.rotation, ~0, QueryTriggerInteraction.Collide);
      foreach (var o in collidedObjects)
      {
        // Only the collider's own GameObject is searched, so an avatar component on a parent of
        // the collider is not found.
        var avatar = o.transform.GetComponent<DfAvatarController>();
        if (avatar != null)
          yield return avatar;
      }
    }
  }
}
