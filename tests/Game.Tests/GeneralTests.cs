using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using Zensator;
using Zensator.DinoFireFighter;
using static Game.Tests.LobbyTests;
using Popup = Zensator.DinoFireFighter.DfWindow_Lobby.ePopupType;

namespace Game.Tests
{
    public class GeneralTests
    {
        // A map unit at (x, y, z), set up before it wakes.
        static DfMapUnit Unit(float x, float y, float z, Action<GameObject, DfMapUnit> setup = null)
        {
            var go = new GameObject("Unit");
            // Kept inactive while setup runs so that added colliders, child renderers and settings
            // such as FindMainCollider already exist when the unit wakes on SetActive(true).
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, z);
            var unit = go.AddComponent<DfMapUnit>();
            setup?.Invoke(go, unit);
            go.SetActive(true);
            return unit;
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            return box;
        }

        [Fact]
        public void Fade()
        {
            var root = Play.Start();
            var image = root.GameSetting.FadeInOutImage;
            int called = 0;
            root.FadeIn(() => called++);
            // After 45 frames the fade-in is partway, with the image shown, alpha strictly inside
            // 0 to 1 and no callback yet. Six more frames, 51 in all, reach alpha 1 and call it
            // once.
            Host.Frames(45);
            Assert.True(image.gameObject.activeSelf);
            Assert.InRange(image.color.a, 0.01f, 0.99f);
            Assert.Equal(0, called);
            Host.Frames(6);
            Assert.Equal((1f, 1), (image.color.a, called));
            root.FadeOut(() => called++);
            // Fading out also finishes within 51 frames, ending at alpha 0 with the image hidden.
            Host.Frames(51);
            Assert.Equal((0f, 2), (image.color.a, called));
            Assert.False(image.gameObject.activeSelf);
            // When already faded out, FadeOut calls back at once, with no frame run.
            root.FadeOut(() => called++);
            Assert.Equal(3, called);
        }

        [Fact]
        public void MapUnitGeometry()
        {
            Play.Start();
            // Unit a has a 2-unit box centred 0.5 up at x 10, so its world centre is (10, 0.5, 0).
            // Unit b has no collider, and its asserted bounds are 1x2x1 with a world centre 1
            // above its position. Unit c takes its bounds from a child renderer 3 up.
            var a = Unit(10f, 0f, 0f, (go, u) => { Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 2f, 2f)); u.MapUnitSetting.FindMainCollider = true; });
            var b = Unit(10f, 6f, 8f);
            var c = Unit(-20f, 0f, 0f, (go, u) =>
            {
                var part = new GameObject("Part", typeof(MeshRenderer));
                part.transform.SetParent(go.transform, false);
                part.transform.localPosition = new Vector3(0f, 3f, 0f);
                u.MapUnitSetting.FindRenderBounds = true;
            });
            Near(new Vector3(10f, 0.5f, 0f), a.WorldBound.center);
            Near(new Vector3(2f, 2f, 2f), a.WorldBound.size);
            Near(new Vector3(0f, 0.5f, 0f), a.LocalBound.center);
            Near(new Vector3(1f, 2f, 1f), b.LocalBound.size);
            Near(new Vector3(10f, 7f, 8f), b.WorldBound.center);
            Near(new Vector3(0f, 3f, 0f), c.LocalBound.center);
            Near(Vector3.one, c.LocalBound.size);

            // At height 1 the +Z ray meets a's near face at z -1. At height 5 it passes over the
            // box, which spans y -0.5 to 1.5, and hit is left at the ray origin.
            Assert.True(a.Raycast(new Ray(new Vector3(10f, 1f, -10f), Vector3.forward), 100f, out var hit));
            Near(new Vector3(10f, 1f, -1f), hit);
            Assert.False(a.Raycast(new Ray(new Vector3(10f, 5f, -10f), Vector3.forward), 100f, out hit));
            Near(new Vector3(10f, 5f, -10f), hit);
            var ray = new Ray(new Vector3(10f, 7f, 0f), Vector3.forward);
            // The box of b spans z 7.5 to 8.5, so the hit lies 7.5 along the ray, which is past
            // the limit of 5.
            Assert.True(b.Raycast(ray, 100f, out hit));
            Near(new Vector3(10f, 7f, 7.5f), hit);
            Assert.False(b.Raycast(ray, 5f, out hit));

            // Units a (10, 0, 0) and b (10, 6, 8) are 8 apart in XZ. The angles fit the unsigned
            // angle between the unit's forward and the direction to the target: (0, 6, 8) gives
            // atan2(6, 8), about 36.87 degrees, and (10, 0, 0) gives 90.
            Assert.Equal(8f, a.DistanceXZ(b), 4);
            Assert.Equal(Mathf.Atan2(6f, 8f) * Mathf.Rad2Deg, a.GetAngle(b), 2);
            Assert.Equal(90f, a.GetAngle(new Vector3(20f, 0f, 0f)), 2);
            // Turned 90 degrees about Y, the unit faces +X, so a target on +X is at 0 and one on
            // +Z is at 90.
            var turned = Unit(0f, 0f, 0f, (go, u) => go.transform.rotation = Quaternion.Euler(0f, 90f, 0f));
            Assert.Equal(0f, turned.GetAngle(new Vector3(10f, 0f, 0f)), 2);
            Assert.Equal(90f, turned.GetAngle(new Vector3(0f, 0f, 10f)), 2);
        }

        [Fact]
        public void HeightAndBoundsLine()
        {
            Play.Start();
            // The ground's top is at y 0 and spans -20 to 20 in X and Z. The crate, on the default
            // layer, spans y 0.75 to 1.25.
            var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("BG Ground") };
            Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
            Box(new GameObject("Crate"), new Vector3(3f, 1f, 4f), new Vector3(1f, 0.5f, 1f));
            // Under the crate the expected height is still the ground's 0. At x 100, off the
            // ground, the call fails and leaves pos at zero.
            Assert.True(DfMapUnit.GetHeightPos(new Vector3(3f, 0.5f, 4f), out var pos));
            Near(new Vector3(3f, 0f, 4f), pos);
            Assert.False(DfMapUnit.GetHeightPos(new Vector3(100f, 0f, 0f), out pos));
            Assert.Equal(Vector3.zero, pos);

            var unit = Unit(0f, 0f, 0f);
            // Hiding before any line exists adds no child. Showing creates DebugBoundsLine with 16
            // points, and later toggles reuse that one child.
            unit.SetBoundsVisible(false);
            Assert.Equal(0, unit.transform.childCount);
            unit.SetBoundsVisible(true);
            var line = unit.transform.Find("DebugBoundsLine");
            Assert.True(line.gameObject.activeSelf);
            Assert.Equal(16, line.GetComponent<LineRenderer>().positionCount);
            unit.SetBoundsVisible(false);
            Assert.False(line.gameObject.activeSelf);
            unit.SetBoundsVisible(true);
            Assert.Equal((1, true), (unit.transform.childCount, line.gameObject.activeSelf));
        }

        [Fact]
        public void CutoutMask()
        {
            Play.Start();
            var mask = Resources.FindObjectsOfTypeAll<DfWindow_CutoutMaskUI>()[0];
            var material = new Material(Shader.Find("UI/Default"));
            material.SetInt("_StencilComp", (int)CompareFunction.Always);
            mask.material = material;
            // The result is a copy of the assigned material, the same copy on every call, with the
            // same shader and _StencilComp at NotEqual, while the assigned material keeps Always.
            var drawn = mask.materialForRendering;
            Assert.NotSame(material, drawn);
            Assert.Same(drawn, mask.materialForRendering);
            Assert.Same(material.shader, drawn.shader);
            Assert.Equal((int)CompareFunction.NotEqual, drawn.GetInt("_StencilComp"));
            Assert.Equal((int)CompareFunction.Always, material.GetInt("_StencilComp"));
        }

        [Fact]
        public void OffscreenMarker()
        {
            Play.Start();
            var camera = new GameObject("Camera").AddComponent<OffscreenMarkersCameraScript>();
            // A marker made after the camera still appears in camera.Markers, and disabling it
            // removes it from the list.
            var marker = (Behaviour)new GameObject("Marker").AddComponent(typeof(DfRoot).Assembly.GetType("Zensator.DinoFireFighter.OffscreenMarker"));
            Assert.Equal(new Component[] { marker }, camera.Markers);
            marker.enabled = false;
            Assert.Empty(camera.Markers);
        }

        [Fact]
        public void AvatarControllers()
        {
            Play.Start();
            var go = new GameObject("Avatar");
            var avatar = go.AddComponent<DfAvatar>();
            // GetController only looks up. GetOrAddController adds on the first call, links the
            // primary controller and avatar both ways, and returns the same component afterwards.
            Assert.Null(avatar.GetController<DfAvatarController>());
            var primary = avatar.GetOrAddController<DfAvatarController>();
            Assert.Same(primary, avatar.AvatarController);
            Assert.Same(avatar, primary.Avatar);
            Assert.Same(primary, avatar.GetOrAddController<DfAvatarController>());
            var extra = avatar.GetOrAddController<DfAvatarMonsterController>();
            Assert.Same(extra, avatar.GetOrAddController<DfAvatarMonsterController>());
            Assert.Same(extra, avatar.GetController<DfAvatarMonsterController>());
            // Both the primary and the monster controller are counted, so
            // DfAvatarMonsterController is a kind of DfAvatarController.
            Assert.Equal(2, go.GetComponents<DfAvatarController>().Length);
            Assert.Null(avatar.GetController<DfAvatarAIController>());
        }

        [Fact]
        public void StarCountBounds()
        {
            // The pairs put the steps after 0, 10 and 20: 0 or less gives 0 stars, 1 to 10 gives
            // 1, 11 to 20 gives 2 and 21 gives 3.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3 }, new[] { -1, 0, 1, 10, 11, 20, 21 }.Select(DfNetDataCenter.StarCount));
        }

        [Fact]
        public void EventHandler()
        {
            var got = new List<string>();
            // Both handlers on one name run in the order they were added. UnregisterEvent by name
            // alone removes them all, so the value 2 reaches nobody.
            JEventHandler.RegisterEvent<int>("T1_Event", v => got.Add("a" + v));
            JEventHandler.RegisterEvent<int>("T1_Event", v => got.Add("b" + v));
            JEventHandler.ExecuteEvent("T1_Event", 1);
            JEventHandler.UnregisterEvent("T1_Event");
            JEventHandler.ExecuteEvent("T1_Event", 2);
            object x = new object(), y = new object();
            Action hx = () => got.Add("x"), hy = () => got.Add("y");
            JEventHandler.RegisterEvent(x, "T1_Target", hx);
            JEventHandler.RegisterEvent(y, "T1_Target", hy);
            // Removing hx with a null target leaves it registered for x. Executing for x skips hy,
            // which is registered for y. After both are removed, the last execute adds nothing.
            JEventHandler.UnregisterEvent(null, "T1_Target", hx);
            JEventHandler.ExecuteEvent(x, "T1_Target");
            JEventHandler.UnregisterEvent(x, "T1_Target", hx);
            JEventHandler.UnregisterEvent(y, "T1_Target", hy);
            JEventHandler.ExecuteEvent(x, "T1_Target");
            Assert.Equal(new[] { "a1", "b1", "x" }, got);
        }

        [Fact]
        public void SceneSwitching()
        {
            // Returning to the lobby takes one frame, after which the main game scene and its
            // window are inactive and Level01-02 is no longer found.
            var root = Play.EnterLevel(1, 2);
            root.ChangeToLobby();
            Host.Frame();
            Assert.True(root.Scene_Lobby.gameObject.activeSelf);
            Assert.False(root.Scene_MainGame.gameObject.activeSelf);
            Assert.False(DfWindow_MainGame.Instance.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Level01-02"));
        }

        [Fact]
        public void InstantiateAsyncNamesAfterTheAsset()
        {
            Play.Start();
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(10f, 0f, 0f);
            // With false as the last argument, the given position ends up as the local position
            // under the parent at x 10, and the object is named after the last part of the path.
            // Neither load is done before frames run, and a path with no asset yields null.
            var task = JAssetManager.InstantiateAsync("05. Gui/RankListItem", new Vector3(1f, 2f, 3f), Quaternion.identity, parent, false);
            var missing = JAssetManager.InstantiateAsync("05. Gui/None", Vector3.zero, Quaternion.identity, null, true);
            Assert.False(task.IsCompleted);
            Host.Frames(2);
            Assert.Equal("RankListItem", task.Result.name);
            Assert.Same(parent, task.Result.transform.parent);
            Near(new Vector3(1f, 2f, 3f), task.Result.transform.localPosition);
            Assert.Null(missing.Result);
        }

        [Fact]
        public void ActivePopUpRange()
        {
            Play.Start();
            var lobby = DfWindow_Lobby.Instance;
            lobby.OnClick_Login();
            // The values 99, -1 and Max change nothing. A valid type then opens beside the login
            // popup rather than replacing it.
            lobby.ActivePopUp((Popup)99);
            lobby.ActivePopUp((Popup)(-1));
            lobby.ActivePopUp(Popup.Max);
            Assert.Equal("Popup_Login", Popups());
            lobby.ActivePopUp(Popup.Stage);
            Assert.Equal("Popup_Login,Popup_Stage", Popups());
        }

        [Fact]
        public void StarDataKeepsTheBest()
        {
            Play.Start();
            var stars = StarDataManager.Instance;
            // A record counts only when it beats the stored best, so 2 counts, 1 and a repeated 2
            // do not, 3 does and 0 does not. The best, 3, is saved under Star_0_1_2, and another
            // level keeps its own record.
            Assert.Equal(new[] { true, false, false, true, false }, new[] { 2, 1, 2, 3, 0 }.Select(n => stars.CheckNewRecord(0, 1, 2, n)));
            Assert.Equal(3, PlayerPrefs.GetInt("Star_0_1_2"));
            Assert.True(stars.CheckNewRecord(0, 1, 3, 1));
        }
    }
}
