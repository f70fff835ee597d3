// The host's part: a fresh start, the scene as Unity would load it from its scene file (built in
// code, no scene file), and the assets the game loads by key.
using System;
using UnityEngine;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoFireFighter;

namespace Example
{
    /// <summary>
    /// Builds the whole scene in code. Load resets the shared static state, registers the assets
    /// the game loads by key, builds every object under one inactive root, fills in the fields that
    /// link DfRoot, its two scenes and their windows, then activates the root and runs one frame.
    /// The small helpers return what they built, so calls nest, as in
    /// Hide(Make(...)).GetComponent&lt;T&gt;().
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Entry i names item type (eItemType)i. The six-step loops in Load, MainGameWindow, Player
        /// and Level, and the minimap icons for i below 6, all index this array, so its order must
        /// match the enum's order.
        /// </summary>
        static readonly string[] ItemNames = { "Extinguisher", "LiquidExtinguisher", "ThrowExtinguisher", "LoudSpeaker", "GasMask", "FireAx" };

        /// <summary>
        /// A fresh start, the scene loaded and activated, then one frame (DfRoot.Start opens the
        /// lobby). pageAddress is the page's URL (Application.absoluteURL), e.g. "http://host/?stage=2".
        /// </summary>
        public static DfRoot Load(string pageAddress = null)
        {
            Host.Reset();
            NetworkManager.Reset();
            // The game's static state as a new process has it.
            DfScene_MainGame.TimeScale = 1f;
            // default(eGameState) is the enum's zero value.
            DfNetDataCenter.GameState = default(eGameState);
            DfNetDataCenter.Score = 0;
            DfNetDataCenter.Stage = 0;
            DfNetDataCenter.GameLevel = 0;
            DfNetDataCenter.GameTimer = 0;
            // With no page address (Main passes null when it gets no argument), the URL becomes
            // the empty string rather than null.
            Application.absoluteURL = pageAddress ?? "";

            // Registration comes before any building because LobbyWindow and Player call
            // Resources.Load for "05. Gui/RankListItem" and "03. Effects/ThrowExtinguisher" while
            // the scene is being built.
            RegisterAssets();

            // Everything under one root built inactive, then activated: Awake/OnEnable run as on load.
            var root = new GameObject("Scene");
            // The root goes inactive before it has any children, so every component added below is
            // added while its object is inactive in the hierarchy, and its fields can be filled
            // before it wakes.
            root.SetActive(false);

            // DfRoot and both managers sit on one object; Load hands the two manager components to
            // dfRoot.Manager further down.
            var rootObject = Make("DfRoot", root.transform, typeof(DfRoot), typeof(JSceneManager), typeof(JSoundManager));
            var dfRoot = rootObject.GetComponent<DfRoot>();
            // The fade image starts hidden and fully transparent; Show prints its alpha only while
            // the game has it active.
            var fade = Hide(Make("FadeInOut", rootObject.transform, typeof(Image))).GetComponent<Image>();
            fade.color = new Color(0f, 0f, 0f, 0f);
            dfRoot.GameSetting.FadeInOutImage = fade;
            // Fills slots 0..5 of ItemInfos, one per item type, each with a 1 x 1 placeholder
            // texture as its icon.
            for (int i = 0; i < 6; i++)
                dfRoot.ItemInfos[i] = new DfDataInfo_Item { ItemType = (eItemType)i, ItemName = ItemNames[i], Icon = new Texture2D(1, 1) };

            // Both scene objects stay inactive when the root is activated, because Hide set them
            // inactive themselves; DfRoot gets references to them through Manager.
            var lobby = Hide(Make("DfScene_Lobby", root.transform, typeof(DfScene_Lobby))).GetComponent<DfScene_Lobby>();
            var mainGame = Hide(Make("DfScene_MainGame", root.transform, typeof(DfScene_MainGame))).GetComponent<DfScene_MainGame>();
            // A plain parent with no components. The lobby, main game and tutorial windows are
            // siblings under it, so Show lists each of them as its own window, since no
            // JWindow_base sits above any of them.
            var canvas = Make("Canvas", root.transform);
            // The lobby scene keeps the window's GameObject; the main game scene keeps the
            // component itself.
            lobby.Window_Lobby = LobbyWindow(canvas.transform).gameObject;
            mainGame.Setting.Window_MainGame = MainGameWindow(canvas.transform);
            mainGame.Setting.Window_Tutorial = Hide(Make("DfWindow_Tutorial", canvas.transform, typeof(DfWindow_Tutorial))).GetComponent<DfWindow_Tutorial>();

            dfRoot.Manager.SceneManager = rootObject.GetComponent<JSceneManager>();
            dfRoot.Manager.SoundManager = rootObject.GetComponent<JSoundManager>();
            dfRoot.Manager.Scene_Lobby = lobby;
            dfRoot.Manager.Scene_MainGame = mainGame;
            // The HUD manager sits in the main game scene, so its canvas and HUDs go with it.
            Make("JHeadUpDisplayManager", mainGame.transform, typeof(JHeadUpDisplayManager));
            // The player is built under the inactive main game scene too, so it stays asleep
            // during the lobby.
            dfRoot.Manager.MainAvatar = Player(mainGame.transform);

            // Activating the root wakes DfRoot, the canvas and every other object that is still
            // active under it. Hidden objects and everything beneath them stay asleep until the
            // game activates them.
            root.SetActive(true);
            Host.Frame();
            // Returns what DfRoot.Instance holds after that first frame.
            return DfRoot.Instance;
        }

        // ---- small helpers ----

        static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            // Passing false for worldPositionStays keeps the new object's local position at zero
            // under its parent, so At later places it relative to that parent.
            go.transform.SetParent(parent, false);
            // Components are added in the order given. The objects are built under the inactive
            // root, or under an asset built the same way, so none of them wakes here.
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        static T Add<T>(string name, Transform parent) where T : Component
        {
            return Make(name, parent, typeof(T)).GetComponent<T>();
        }

        static GameObject Hide(GameObject go)
        {
            // Deactivates only this object. Its children keep their own active flags, and they
            // become visible together with it once the game activates it.
            go.SetActive(false);
            return go;
        }

        static GameObject At(GameObject go, float x, float y, float z)
        {
            // Sets the local position. In Level this is relative to the level object, and in
            // nested objects to their parent: the exit at local (0, 0, 0) under MapObject_Exit at
            // z 70 ends up at z 70.
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Builds a child with a Text component. Show's text listing skips empty texts, so labels
        /// created with "" print nothing until the game fills them.
        /// </summary>
        static Text Label(string name, Transform parent, string text)
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
        {
            // Center and size are in the object's local space. For example, the ground sits at z
            // 35 with center y -0.5 and size 60 x 1 x 90, so it spans x -30..30, y -1..0 and z
            // -10..80.
            var box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static void Particles(Transform parent, params string[] names)
        {
            foreach (var name in names)
                Make(name, parent, typeof(ParticleSystem));
        }

        /// <summary>A registered asset (kept out of the scene); built after registering, so nothing wakes.</summary>
        static GameObject Asset(string path, params Type[] components)
        {
            // The object's name is the part after the last '/'; "06. Gui/DfHeadUpDisplay_Player"
            // gives "DfHeadUpDisplay_Player". A path without '/' gives -1 + 1 = 0, which keeps the
            // whole path.
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            Resources.Register(path, go);
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        /// <summary>A popup root (inactive) with a title.</summary>
        static GameObject Popup(string name, Transform parent, string title)
        {
            // The title is an active child of the hidden root. Once the game activates the root,
            // Show's popup listing, which needs an active root with at least one active child,
            // includes it.
            var popup = Hide(Make(name, parent));
            Label("Title", popup.transform, title);
            return popup;
        }

        /// <summary>
        /// A paged popup as the help and tutorial popups are laid out: "Header/ButtonClose",
        /// "Contents" (one child a page), "Pagination/ButtonPrev", "Pagination/ButtonNext",
        /// "Navigator" (one dot a page).
        /// </summary>
        static void Pages(GameObject popup, int pages)
        {
            // Builds the children directly under popup, which keeps the Header, Contents,
            // Pagination and Navigator paths one level deep.
            var t = popup.transform;
            var header = Make("Header", t);
            Label("Title", header.transform, popup.name);
            Make("ButtonClose", header.transform, typeof(Button), typeof(Image));
            var contents = Make("Contents", t);
            // Each page is a Label that Show can print, for example "Popup_Help page 2/3" for page
            // 2 of 3.
            for (int i = 1; i <= pages; i++)
                Label("Page" + i, contents.transform, string.Format("{0} page {1}/{2}", popup.name, i, pages));
            var pagination = Make("Pagination", t);
            Make("ButtonPrev", pagination.transform, typeof(Button), typeof(Image));
            Make("ButtonNext", pagination.transform, typeof(Button), typeof(Image));
            var navigator = Make("Navigator", t);
            // The dots are numbered 1..pages, matching the page labels one for one.
            for (int i = 1; i <= pages; i++)
                Make("Dot" + i, navigator.transform, typeof(Image));
        }

        // ---- the lobby ----

        static DfWindow_Lobby LobbyWindow(Transform canvas)
        {
            // Built inactive; the lobby scene keeps this window's GameObject through Window_Lobby.
            var window = Hide(Make("DfWindow_Lobby", canvas, typeof(DfWindow_Lobby))).GetComponent<DfWindow_Lobby>();
            var t = window.transform;
            // The window's start button is given a child label reading "Start".
            window.BaseSetting.StarButton = Make("StarButton", t, typeof(Button), typeof(Image));
            Label("Label", window.BaseSetting.StarButton.transform, "Start");

            var login = window.LoginPopup;
            // Show finds a window's popups by reading a public field named Root from each of the
            // window's public fields. Assigning Root here is what lets this popup, and each popup
            // below, be listed.
            login.Root = Popup("Popup_Login", t, "Login");
            login.LoginPanel = Make("LoginPanel", login.Root.transform);
            login.UserID = Add<InputField>("UserID", login.LoginPanel.transform);
            login.UserPassword = Add<InputField>("UserPassword", login.LoginPanel.transform);

            var signUp = window.SignUpPopup;
            signUp.Root = Popup("Popup_SignUp", t, "Sign up");
            // The panel object is named "SignupPanel" and is stored in the field as the field is
            // spelled.
            signUp.SingupPanel = Make("SignupPanel", signUp.Root.transform);
            signUp.UserID = Add<InputField>("UserID", signUp.SingupPanel.transform);
            signUp.NickName = Add<InputField>("NickName", signUp.SingupPanel.transform);
            signUp.Password = Add<InputField>("Password", signUp.SingupPanel.transform);
            signUp.CheckPassword = Add<InputField>("CheckPassword", signUp.SingupPanel.transform);
            signUp.EMail = Add<InputField>("EMail", signUp.SingupPanel.transform);

            var guest = window.GuestPopup;
            guest.Root = Popup("Popup_Guest", t, "Guest");
            guest.CurrentGrade = Label("CurrentGrade", guest.Root.transform, "Grade ?");
            // The grade list starts hidden. It holds six labels, "Grade 1".."Grade 6", each with a
            // hidden Mark image that the game can switch on.
            guest.GradeScroll = Hide(Make("GradeScroll", guest.Root.transform));
            guest.Grades = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                var grade = Label("Grade" + (i + 1), guest.GradeScroll.transform, "Grade " + (i + 1)).gameObject;
                Hide(Make("Mark", grade.transform, typeof(Image)));
                guest.Grades[i] = grade;
            }

            window.MainPopup.Root = Popup("Popup_Main", t, "Main");
            window.StagePopup.Root = Popup("Popup_Stage", t, "Stage select");
            var level = window.LevelPopup;
            level.Root = Popup("Popup_Level", t, "Level select");
            // Five Level_Stars components, one child each, named "Level1".."Level5".
            level.Level_Stars = new Level_Stars[5];
            for (int i = 0; i < 5; i++)
                level.Level_Stars[i] = Add<Level_Stars>("Level" + (i + 1), level.Root.transform);
            window.UserInfoPopup.Root = Popup("Popup_UserInfo", t, "User info");
            var rank = window.RankPopup;
            rank.Root = Popup("Popup_Rank", t, "Rank");
            rank.ListViewRoot = Make("ListView", rank.Root.transform).transform;
            // This looks up the asset RegisterAssets stored under this path, so it relies on Load
            // registering assets before building the lobby.
            rank.ListViewPrefab = Resources.Load<GameObject>("05. Gui/RankListItem");
            return window;
        }

        // ---- the main game ----

        static DfWindow_MainGame MainGameWindow(Transform canvas)
        {
            // Built inactive under the canvas; the main game scene gets this component through
            // Setting.Window_MainGame.
            var window = Hide(Make("DfWindow_MainGame", canvas, typeof(DfWindow_MainGame))).GetComponent<DfWindow_MainGame>();
            var t = window.transform;

            // Starts empty, so Show prints it only after the game writes a tutorial text.
            window.TutorialWindow.TutorialText = Label("TutorialText", t, "");
            window.HudWindow.WindowRoot = Make("Hud", t);

            var info = Make("Information", t).transform;
            window.Information.Level = Label("Level", info, "");
            window.Information.Timer = Label("Timer", info, "");
            window.Information.Score = Label("Score", info, "");
            window.Information.Diamond_Blue = Label("Diamond_Blue", info, "");
            window.Information.Diamond_Red = Label("Diamond_Red", info, "");

            var items = Make("Items", t).transform;
            // One slot per item type, named from ItemNames. The slot's own Image is the gauge,
            // with a "Count" label and a "Delay" image as children, stored at the same index i in
            // the three ItemWindow arrays.
            for (int i = 0; i < 6; i++)
            {
                var slot = Make(ItemNames[i], items, typeof(Image));
                window.ItemWindow.ItemGuage[i] = slot.GetComponent<Image>();
                window.ItemWindow.ItemCounts[i] = Label("Count", slot.transform, "");
                window.ItemWindow.ItemDelay[i] = Add<Image>("Delay", slot.transform);
            }

            var clear = window.ClearConditionWindow;
            // Each counter object holds one "Count" label, added just below, for the game to fill.
            clear.ClearConditionRoot = Make("ClearCondition", t);
            clear.FiresCount = Make("Fires", clear.ClearConditionRoot.transform);
            clear.DinosCount = Make("Dinos", clear.ClearConditionRoot.transform);
            clear.SparksCount = Make("Sparks", clear.ClearConditionRoot.transform);
            Label("Count", clear.FiresCount.transform, "");
            Label("Count", clear.DinosCount.transform, "");
            Label("Count", clear.SparksCount.transform, "");

            // The exit indicator starts hidden.
            window.Indicator.Exit = Hide(Make("Indicator_Exit", t, typeof(Image)));

            var retry = window.Popup_Retry;
            retry.Root = Popup("Popup_Retry", t, "Retry?");
            retry.AccScore = Label("AccScore", retry.Root.transform, "");
            retry.CurScore = Label("CurScore", retry.Root.transform, "");
            // The label object is named "RemainTime" and is stored in the field as the field is
            // spelled.
            retry.ReaminTime = Label("RemainTime", retry.Root.transform, "");

            var result = window.Popup_Result;
            result.Root = Popup("Popup_Result", t, "Level clear");
            result.AccScore = Label("AccScore", result.Root.transform, "");
            result.CurScore = Label("CurScore", result.Root.transform, "");
            result.ReaminTime = Label("RemainTime", result.Root.transform, "");
            // Three star images. They have no sprite yet, so Show leaves them out until the game
            // assigns one.
            result.ClearIcon = new Image[3];
            for (int i = 0; i < 3; i++)
                result.ClearIcon[i] = Add<Image>("Star" + (i + 1), result.Root.transform);
            // These sprites are named so that, once the game puts them on the star images, Show
            // prints them as [StarBack] and [StarFill].
            result.ClearIcon_back = new Sprite { name = "StarBack" };
            result.ClearIcon_fill = new Sprite { name = "StarFill" };

            window.Popup_Pause.Root = Popup("Popup_Pause", t, "Pause");
            // Built with Hide(Make) rather than Popup, so it has no Title of its own; Pages adds
            // Header/Title with the popup's name.
            window.Popup_Help.Root = Hide(Make("Popup_Help", t));
            Pages(window.Popup_Help.Root, 3);

            // The first-level tutorial: the window stays active, its parts start hidden.
            var initTutorial = Make("Popup_InitTutorial", t, typeof(DfWindow_InitTutorial));
            // This window sits inside the main game window. Show therefore lists it only as that
            // window's popup, and only once the game activates one of its children, because all of
            // them start hidden.
            window.Popup_InitTutorial.Root = initTutorial;
            var s = initTutorial.GetComponent<DfWindow_InitTutorial>().Setting;
            s.ChooseBeginTutorial = Hide(Make("ChooseBeginTutorial", initTutorial.transform));
            Label("Question", s.ChooseBeginTutorial.transform, "Play the tutorial? (yes / no)");
            s.Tutorial = Hide(Make("Tutorial", initTutorial.transform));
            // Three circles, arrows and masks, built in matching pairs by index 0..2 under the
            // hidden Tutorial object.
            s.Circle = new GameObject[3];
            s.Arrow = new GameObject[3];
            s.Masks = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                s.Circle[i] = Hide(Make("Circle" + i, s.Tutorial.transform, typeof(Image)));
                s.Arrow[i] = Hide(Make("Arrow" + i, s.Tutorial.transform, typeof(Image)));
                s.Masks[i] = Hide(Make("Mask" + i, s.Tutorial.transform, typeof(DfWindow_CutoutMaskUI)));
            }
            s.DialogBlock = Hide(Make("DialogBlock", s.Tutorial.transform, typeof(Image)));
            s.Block = Hide(Make("Block", s.Tutorial.transform, typeof(Image)));
            s.Dialog = Hide(Make("Dialog", s.Tutorial.transform, typeof(Image)));
            s.DialogText = Label("DialogText", s.Dialog.transform, "");
            s.DialogNextImg = Hide(Make("DialogNextImg", s.Dialog.transform, typeof(Image)));

            // Minimap: 200 x 200; icon templates by item type, 6 = AI avatar.
            window.MiniMap = Make("MiniMap", t, typeof(RectTransform), typeof(Image));
            ((RectTransform)window.MiniMap.transform).sizeDelta = new Vector2(200f, 200f);
            // The seven icon templates, Icon_Extinguisher..Icon_FireAx and then Icon_AIAvatar, are
            // built hidden under this object.
            window.MiniMap_IconPrefabs = Make("IconPrefabs", window.MiniMap.transform);
            for (int i = 0; i < 7; i++)
                Hide(Make("Icon_" + (i < 6 ? ItemNames[i] : "AIAvatar"), window.MiniMap_IconPrefabs.transform, typeof(RectTransform), typeof(Image)));
            // A container for the icons the game creates on the minimap; it starts empty.
            window.MiniMap_Icons = Make("Icons", window.MiniMap.transform, typeof(RectTransform));
            window.MiniMap_Player = Make("Player", window.MiniMap.transform, typeof(RectTransform), typeof(Image));
            window.MiniMap_Exit = Hide(Make("Exit", window.MiniMap.transform, typeof(RectTransform), typeof(Image)));
            // Ten entries of 1f are appended to whatever MinimapRate already holds.
            for (int i = 0; i < 10; i++)
                window.MinimapRate.Add(1f);

            // The joystick command sets this component's direction through
            // DfWindow_MainGame.Instance.
            window.VirtualJoystick = Add<Joystick>("VirtualJoystick", t);
            return window;
        }

        /// <summary>The player avatar, at the origin facing +z, under the main game scene.</summary>
        static DfAvatar Player(Transform scene)
        {
            // Built under the main game scene, so it wakes when that scene is activated.
            var player = Make("Player", scene, typeof(DfAvatar), typeof(CapsuleCollider), typeof(CMF.Mover), typeof(DfAvatarPlayerController), typeof(DfPlayerKeyboardInput));
            var t = player.transform;
            var avatar = player.GetComponent<DfAvatar>();
            avatar.MapUnitSetting.FindMainCollider = true;
            var capsule = player.GetComponent<CapsuleCollider>();
            // With center y 1 and height 2 the capsule spans y 0..2, so the player's feet are at
            // its own origin.
            capsule.center = new Vector3(0f, 1f, 0f);
            capsule.radius = 0.5f;
            capsule.height = 2f;

            var controller = player.GetComponent<DfAvatarPlayerController>();
            var model = Make("Model", t, typeof(Animator));
            controller.MovementSetting.ModelTransform = model.transform;
            for (int i = 0; i < 6; i++)
                controller.ItemSetting.EquipItems[i] = Hide(Make("Equip_" + ItemNames[i], model.transform));
            // Uses the throw projectile registered in RegisterAssets, which itself points at the
            // registered explosion.
            controller.ItemSetting.ThrowItemPrefab = Resources.Load<GameObject>("03. Effects/ThrowExtinguisher");
            // Throws start 1.5 up and 0.5 ahead of the player, in the player's local space.
            controller.ItemSetting.ThrowItemStartPosition = At(Make("ThrowItemStartPosition", t), 0f, 1.5f, 0.5f).transform;

            var ex = controller.ExtinguisherSetting;
            // The fire-range effect starts hidden; FireCollider is an empty object with no
            // collider added.
            ex.FireRangeEffectRoot = Hide(Make("FireRangeEffect", t, typeof(ParticleSystem)));
            ex.FireCollider = Make("FireCollider", t);
            // The spray reaches ahead of the player: its box covers x -2..2, y 0..2, z -1..7
            // around the player.
            ex.ExtinguisherEffectRoot = Make("ExtinguisherEffect", t);
            // Passing true makes this box a trigger.
            Box(ex.ExtinguisherEffectRoot, new Vector3(0f, 1f, 3f), new Vector3(4f, 2f, 8f), true);
            Particles(ex.ExtinguisherEffectRoot.transform, "Spray", "Mist");
            ex.LiquidExtinguisherEffectRoot = Make("LiquidExtinguisherEffect", t);
            Particles(ex.LiquidExtinguisherEffectRoot.transform, "Liquid", "Foam");

            // The camera is a child of the player at local (0, 10, -8), so it moves with the
            // player.
            At(Make("Camera", t, typeof(Camera)), 0f, 10f, -8f);
            return avatar;
        }

        // ---- assets ----

        static void RegisterAssets()
        {
            // Each clip's name is its file name, and Show's music line prints that name while a
            // source plays it.
            Resources.Register("04. Sounds/" + DfBase.MainBGMSoundFileName, new AudioClip(DfBase.MainBGMSoundFileName));
            Resources.Register("04. Sounds/" + DfBase.StageBGMSoundFileName, new AudioClip(DfBase.StageBGMSoundFileName));

            var hpHud = Asset("06. Gui/DfHeadUpDisplay_Player", typeof(RectTransform), typeof(DfHeadUpDisplay_Player));
            hpHud.GetComponent<DfHeadUpDisplay_Player>().HpGuage = Add<Image>("HpGuage", hpHud.transform);
            var dinoHud = Asset("06. Gui/DfHeadUpDisplay_Dinosaur", typeof(RectTransform), typeof(DfHeadUpDisplay_Dinosaur));
            // Sets a 3 second duration on the dinosaur HUD's scale animation.
            dinoHud.GetComponent<DfHeadUpDisplay_Dinosaur>().ScaleAnimation.Duration = 3f;
            Label("Help", dinoHud.transform, "Help!");
            var doorHud = Asset("06. Gui/DfHeadUpDisplay_Door", typeof(RectTransform), typeof(DfHeadUpDisplay_Door));
            doorHud.GetComponent<DfHeadUpDisplay_Door>().TextName = Label("TextName", doorHud.transform, "Locked: use the fire axe");
            // Stored under the Spark path but carrying DfHeadUpDisplay_Touch; its Icon button is
            // what the spark is removed through.
            var sparkHud = Asset("06. Gui/DfHeadUpDisplay_Spark", typeof(RectTransform), typeof(DfHeadUpDisplay_Touch));
            Make("Icon", sparkHud.transform, typeof(Button), typeof(Image));
            Label("Label", sparkHud.transform, "Touch to remove the spark");

            // Two stages with five levels each give ten two-page tutorial popups named
            // "Popup_S-L", plus one three-page "Popup_S_Cause_of_the_fire" per stage. Because the
            // object name is the path's last part, these names match what Level's triggers ask
            // for; stage 1 level 1 gives "Popup_1-1".
            for (int stage = 1; stage <= 2; stage++)
            {
                for (int level = 1; level <= 5; level++)
                    Pages(Asset(string.Format("07. Tutorials/Popup_{0}-{1}", stage, level)), 2);
                Pages(Asset(string.Format("07. Tutorials/Popup_{0}_Cause_of_the_fire", stage)), 3);
            }

            // The rank list template is a root with one "Label" Text child.
            Make("Label", Asset("05. Gui/RankListItem").transform, typeof(Text));

            // The explosion is registered before the projectile so the projectile's
            // ExplosionPrefab can point at it.
            var explosion = Asset("03. Effects/Explosion", typeof(ParticleSystem));
            var projectile = Asset("03. Effects/ThrowExtinguisher", typeof(DfMapProjectile));
            projectile.GetComponent<DfMapProjectile>().ExplosionPrefab = explosion;
            var doorEffect = Asset("03. Effects/DoorEffect", typeof(ParticleSystem));

            // Ten level assets share one door effect asset.
            for (int stage = 1; stage <= 2; stage++)
                for (int level = 1; level <= 5; level++)
                    Level(stage, level, doorEffect);
        }

        /// <summary>A Tutorial trigger at (x, 0, 4) that opens the popup of that name.</summary>
        static void TutorialTrigger(string name, Transform level, float x, string popup)
        {
            // At sets the trigger at (x, 0, 4) in the level's local space.
            var trigger = At(Make(name, level, typeof(DfMapTrigger)), x, 0f, 4f);
            trigger.GetComponent<DfMapTrigger>().MapTriggerType = eMapTriggerType.Tutorial;
            trigger.GetComponent<DfMapTrigger>().MapTriggerName = popup;
            // The box is 4 x 2 x 1 around (x, 1, 4), so it covers x-2..x+2, y 0..2 and z 3.5..4.5.
            // It is not a trigger, because Box defaults to false.
            Box(trigger, new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 1f));
        }

        // Level layout, the same for all ten levels (x to the right, z ahead; the player starts at
        // (0, 0, 0) facing +z, walks the line x = 0 at 10 units/s with axis 1, i.e. 0.2 a frame, and
        // touches what lies within 2.5 of its feet):
        //   ground     x -30..30, z -10..80, top at y 0 (layer "BG Ground"); SizeX 60, SizeZ 90
        //   trigger    (0, 4)   tutorial popup "Popup_S-L" (touched from z 1)
        //   trigger    (-6, 4)  level 1 only: tutorial popup "Popup_S_Cause_of_the_fire", off the line
        //   items      (2, 8) Extinguisher "Item_FireExtinguisher_ForInitTutorial", (-2, 10) LiquidExtinguisher,
        //              (2, 12) ThrowExtinguisher, (-2, 14) LoudSpeaker, (2, 16) GasMask, (-2, 18) FireAx;
        //              keys 0..5, each picked up in passing (from its z - 2.5)
        //   door       hinge (-2, 24), 4 wide, unlocked: opens when touched (from z 21.25)
        //   roof       over x -4..4, z 28..32 at y 6 (layer "Roof"): hidden when walked under
        //   fires      (4, 36) and (-4, 36), energy 20: a throw from z 26 lands at (0, 36), putting out both
        //   fire       (0, 46), energy 20: spray from z 40 (the spray box covers z 39..47); gone 2 s after
        //   dinosaur   (2, 52), AI key 0: rescued in passing (from z 49.5)
        //   door       (0, 58), 4 wide, locked: touched from z 55.25; use the fire axe there
        //   spark      (0, 62): touched from z 59; click its icon
        //   exit       "MapObject_Exit" (0, 70), box 4 x 4 (z 68..72): standing in it clears the level
        //   off the line: gas fog (-10, 12) 4 x 4; monster (14, 30), eyesight 10 (finds the player
        //   within 5), behind a wall at x 10, z 26..34 (layer "Wall")
        static void Level(int stage, int level, GameObject doorEffect)
        {
            // The format's "00" pads both numbers to two digits: stage 1 level 3 gives "01.
            // Levels/Level01-03".
            var go = Asset(string.Format("01. Levels/Level{0:00}-{1:00}", stage, level), typeof(DfStageGameMap));
            var t = go.transform;
            var map = go.GetComponent<DfStageGameMap>();
            map.Setting.GameTime = 90f;
            // One of each of the six item types at the start of the level.
            map.Setting.StartItemsCount = new[] { 1, 1, 1, 1, 1, 1 };
            map.MapInfos.SizeX = 60;
            map.MapInfos.SizeZ = 90;

            var ground = At(Make("Ground", t), 0f, 0f, 35f);
            Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 90f));
            ground.layer = LayerMask.NameToLayer("BG Ground");
            // An empty start marker at the level's origin, where the player starts.
            Make("PlayerStartPosition", t);

            TutorialTrigger("TutorialTrigger", t, 0f, string.Format("Popup_{0}-{1}", stage, level));
            if (level == 1)
                TutorialTrigger("CauseTutorialTrigger", t, -6f, string.Format("Popup_{0}_Cause_of_the_fire", stage));

            var items = Make("Items", t);
            map.MapInfos.Items = items;
            for (int i = 0; i < 6; i++)
            {
                // Even i goes to x 2 and odd i to x -2, with z = 8 + 2i; i = 3 gives LoudSpeaker
                // at (-2, 0, 14). Only index 0 gets the special name.
                var item = At(Make(i == 0 ? "Item_FireExtinguisher_ForInitTutorial" : "Item_" + ItemNames[i], items.transform, typeof(DfMapItem)), i % 2 == 0 ? 2f : -2f, 0f, 8f + 2f * i);
                // Each item's Key is its index, 0..5.
                item.GetComponent<DfMapItem>().NetData = new DfNetData_Item { ItemType = (eItemType)i, Count = 1, Key = i };
                Box(item, new Vector3(0f, 0.5f, 0f), Vector3.one);
            }

            // The box center is offset 2 in x from the object at x -2, so the 4-wide door covers x
            // -2..2, centered on the walking line.
            var door = MapObject("Door_Unlocked", t, eMapObjectType.Door, -2f, 24f, new Vector3(2f, 1.5f, 0f), new Vector3(4f, 3f, 0.5f));
            door.DoorLock = false;
            door.EffectPrefab = doorEffect;

            var roof = At(Make("Roof", t), 0f, 6f, 30f);
            // The roof object is at (0, 6, 30) and its collider is 8 x 0.5 x 4, covering x -4..4
            // and z 28..32. The layer goes on the collider's object, not on "Roof" itself.
            Box(Make("RoofCollider", roof.transform), Vector3.zero, new Vector3(8f, 0.5f, 4f)).gameObject.layer = LayerMask.NameToLayer("Roof");

            Fire("Fire1", t, 4f, 36f);
            Fire("Fire2", t, -4f, 36f);
            // Fire and Fire3 differ only in position; each gets energy 20 and a "Flame" child.
            Fire("Fire3", t, 0f, 46f);

            var aiAvatars = Make("AIAvatars", t);
            map.MapInfos.AIAvatars = aiAvatars;
            // The dinosaur is built like the player (avatar, capsule, mover) but driven by
            // DfAvatarAIController, and sits under AIAvatars at (2, 0, 52).
            var dino = At(Make("Dinosaur", aiAvatars.transform, typeof(DfAvatar), typeof(CapsuleCollider), typeof(CMF.Mover), typeof(DfAvatarAIController)), 2f, 0f, 52f);
            dino.GetComponent<DfAvatar>().Key = 0;
            dino.GetComponent<DfAvatar>().MapUnitSetting.FindMainCollider = true;
            dino.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
            var dinoModel = Make("Model", dino.transform, typeof(Animator));
            var ai = dino.GetComponent<DfAvatarAIController>();
            // One body object under the model is the AI's only entry in Bodies.
            ai.AISetting.Bodies = new[] { Make("Body", dinoModel.transform) };
            ai.AISetting.EscapeEffect = Make("EscapeEffect", dino.transform);
            Particles(ai.AISetting.EscapeEffect.transform, "Smoke", "Stars");

            // Unlike the unlocked door, its box center has no x offset, so at x 0 it also covers x
            // -2..2.
            var lockedDoor = MapObject("Door_Locked", t, eMapObjectType.Door, 0f, 58f, new Vector3(0f, 1.5f, 0f), new Vector3(4f, 3f, 0.5f));
            lockedDoor.DoorLock = true;
            lockedDoor.EffectPrefab = doorEffect;
            MapObject("Spark", t, eMapObjectType.Spark, 0f, 62f, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));

            var exitRoot = At(Make("MapObject_Exit", t), 0f, 0f, 70f);
            // Placed at local (0, 0, 0) under MapObject_Exit, so it sits at z 70. Its 4 x 2 x 4
            // box is then made a trigger, which MapObject alone does not do.
            var exit = MapObject("Exit", exitRoot.transform, eMapObjectType.Exit, 0f, 0f, new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 4f));
            exit.GetComponent<BoxCollider>().isTrigger = true;
            exit.gameObject.AddComponent<ParticleSystem>();

            MapObject("GasFog", t, eMapObjectType.GasFog, -10f, 12f, new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 4f));

            // The monster sits at x 14, on the far side of the wall at x 10 from the walking line.
            var monster = At(Make("Monster", t, typeof(DfAvatar), typeof(CapsuleCollider), typeof(CMF.Mover), typeof(DfAvatarMonsterController)), 14f, 0f, 30f);
            monster.GetComponent<DfAvatar>().MapUnitSetting.FindMainCollider = true;
            monster.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
            Make("Model", monster.transform, typeof(Animator));
            Particles(monster.transform, "Flame");
            var wall = At(Make("Wall", t), 10f, 0f, 30f);
            // The wall object is at (10, 0, 30) and its box, 0.5 x 3 x 8 centered at y 1.5, covers
            // y 0..3 and z 26..34.
            Box(wall, new Vector3(0f, 1.5f, 0f), new Vector3(0.5f, 3f, 8f));
            wall.layer = LayerMask.NameToLayer("Wall");
        }

        static DfMapObject MapObject(string name, Transform parent, eMapObjectType type, float x, float z, Vector3 center, Vector3 size)
        {
            // Each map object stands on the ground at y 0 and gets a non-trigger box; callers
            // change isTrigger afterwards where they need it.
            var go = At(Make(name, parent, typeof(DfMapObject)), x, 0f, z);
            Box(go, center, size);
            var mapObject = go.GetComponent<DfMapObject>();
            mapObject.MapObjectType = type;
            return mapObject;
        }

        static void Fire(string name, Transform parent, float x, float z)
        {
            // A 2 x 2 x 2 box centered 1 up, so a fire at (0, 46) covers x -1..1, y 0..2 and z
            // 45..47.
            var fire = MapObject(name, parent, eMapObjectType.Fire, x, z, new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 2f));
            fire.Energy = 20f;
            Particles(fire.transform, "Flame");
        }
    }
}
