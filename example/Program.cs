// The host's part: loads the scene, then takes typed commands on standard input, one a line, and
// runs the frames (see Commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoFireFighter;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Program
    {
        /// <summary>args[0], optional: the page address (e.g. "http://host/game?stage=2").</summary>
        public static void Main(string[] args)
        {
            Scene.Load(args.Length > 0 ? args[0] : null);
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
                Commands.Run(line, Console.Out);
            Console.WriteLine(Host.QuitRequested ? "bye (the game quit)" : "bye");
        }
    }

    /// <summary>
    /// One typed command, then one frame (except wait and show):
    ///   click Type.Method [arg]     calls that public method of the active component of that type
    ///                               (e.g. click DfWindow_Lobby.OnClickStage_Select 1); a GameObject
    ///                               argument is named (click DfWindow_Tutorial.ClosePopup Popup_1-1)
    ///   key KeyCode down|up         e.g. key Space down
    ///   axis Horizontal|Vertical v  stays until changed
    ///   joystick x y                the virtual joystick's direction
    ///   mouse down|up               mouse button 0
    ///   wait N                      N frames (50 a second)
    ///   show                        prints the screen
    /// Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class Commands
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Run(string line, TextWriter output)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            try
            {
                switch (words[0])
                {
                    case "show":
                        Show(output);
                        return;
                    case "wait":
                        Host.Frames(int.Parse(Word(words, 1), Inv));
                        return;
                    case "click":
                        Click(Word(words, 1), words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                        break;
                    case "key":
                        Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), Word(words, 1), true), Down(Word(words, 2)));
                        break;
                    case "axis":
                        Input.SetAxis(Word(words, 1), float.Parse(Word(words, 2), Inv));
                        break;
                    case "joystick":
                        if (DfWindow_MainGame.Instance == null)
                            throw new Exception("no main game window yet");
                        DfWindow_MainGame.Instance.VirtualJoystick.SetDirection(new Vector2(float.Parse(Word(words, 1), Inv), float.Parse(Word(words, 2), Inv)));
                        break;
                    case "mouse":
                        Input.SetMouseButton(0, Down(Word(words, 1)));
                        break;
                    default:
                        throw new Exception("unknown command (click, key, axis, joystick, mouse, wait, show)");
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                output.WriteLine("error: " + line.Trim() + ": " + e.Message);
                return;
            }
            Host.Frame();
        }

        static string Word(string[] words, int index)
        {
            if (index >= words.Length)
                throw new Exception("missing argument");
            return words[index];
        }

        static bool Down(string word)
        {
            if (word == "down")
                return true;
            if (word == "up")
                return false;
            throw new Exception("down or up expected");
        }

        /// <summary>
        /// Calls Type.Method on the first active component of that type, as its button would. The
        /// overload is the one whose parameter takes arg (none without arg; optional ones get their
        /// defaults).
        /// </summary>
        static void Click(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            if (dot < 0)
                throw new Exception("Type.Method expected");
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var type = typeof(DfRoot).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(MonoBehaviour).IsAssignableFrom(t))
                ?? throw new Exception("no component type " + typeName);
            var component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => type.IsInstanceOfType(c) && c.isActiveAndEnabled)
                ?? throw new Exception("no active " + typeName);
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
            {
                var args = Arguments(method.GetParameters(), arg);
                if (args != null)
                {
                    method.Invoke(component, args);
                    return;
                }
            }
            throw new Exception(string.Format("no {0}.{1} takes {2}", typeName, methodName, arg == null ? "no argument" : "'" + arg + "'"));
        }

        static object[] Arguments(ParameterInfo[] parameters, string arg)
        {
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i == 0 && arg != null)
                {
                    if (!Convert(arg, parameters[0].ParameterType, out values[0]))
                        return null;
                }
                else if (parameters[i].IsOptional)
                    values[i] = parameters[i].DefaultValue;
                else
                    return null;
            }
            return arg != null && parameters.Length == 0 ? null : values;
        }

        static bool Convert(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
                value = text;
            else if (type == typeof(int) && int.TryParse(text, NumberStyles.Integer, Inv, out int i))
                value = i;
            else if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, Inv, out float f))
                value = f;
            else if (type == typeof(bool) && bool.TryParse(text, out bool b))
                value = b;
            else if (type.IsEnum && Enum.TryParse(type, text, true, out object e))
                value = e;
            else if (type == typeof(GameObject))
                value = GameObject.Find(text);
            else if (typeof(Component).IsAssignableFrom(type))
                value = GameObject.Find(text)?.GetComponent(type);
            return value != null;
        }

        // ---- show ----

        /// <summary>
        /// The screen: the active scene; each window shown with its texts; its popups shown (a
        /// popup root that is active and shows something, or a tutorial popup) with their texts;
        /// the HUDs shown; the player; the game's numbers; the music playing.
        /// </summary>
        static void Show(TextWriter o)
        {
            var scenes = Resources.FindObjectsOfTypeAll<JScene>().Where(s => s.gameObject.activeInHierarchy).Select(s => s.name);
            o.WriteLine("scene: " + string.Join(", ", scenes));

            foreach (var window in Object.FindObjectsOfType<JWindow_base>())
            {
                // Windows inside a window (the first-level tutorial) are shown as its popups.
                if (window.transform.parent != null && window.transform.parent.GetComponentInParent<JWindow_base>() != null)
                    continue;
                var popups = Popups(window);
                o.WriteLine("window " + window.name);
                Texts(o, window.transform, popups, "  ");
                foreach (var popup in popups)
                {
                    o.WriteLine("  popup " + popup.name);
                    Texts(o, popup.transform, popups, "    ");
                }
            }

            foreach (var hud in Object.FindObjectsOfType<JHeadUpDisplay>())
            {
                o.WriteLine("hud " + hud.GetType().Name);
                Texts(o, hud.transform, new List<GameObject>(), "  ");
            }

            var player = DfAvatarPlayerController.Instance;
            if (player != null && player.gameObject.activeInHierarchy)
            {
                var p = player.transform.position;
                o.WriteLine(string.Format(Inv, "player: ({0:0.##}, {1:0.##}, {2:0.##}) HP {3:0.##}/{4:0.##}", p.x, p.y, p.z, player.CurrentHP, player.MaxHP));
            }
            o.WriteLine("items: " + string.Join(", ", DfNetDataCenter.NetItems.Select(i => string.Format(Inv, "{0} {1:0.##}", i.ItemType, i.Count))));
            o.WriteLine(string.Format(Inv, "state {0}, score {1}, timer {2:0.##}, time scale {3}, stage {4}-{5}",
                DfNetDataCenter.GameState, DfNetDataCenter.Score, DfNetDataCenter.GameTimer, DfScene_MainGame.TimeScale, DfNetDataCenter.Stage, DfNetDataCenter.GameLevel));
            var fade = DfRoot.Instance != null ? DfRoot.Instance.GameSetting.FadeInOutImage : null;
            if (fade != null && fade.gameObject.activeInHierarchy)
                o.WriteLine(string.Format(Inv, "fade: alpha {0:0.##}", fade.color.a));
            var music = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null).Select(a => a.clip.name);
            o.WriteLine("music: " + (music.Any() ? string.Join(", ", music) : "none"));
        }

        /// <summary>The popups a window shows: its popup roots (fields holding a Root) and its tutorial popups.</summary>
        static List<GameObject> Popups(JWindow_base window)
        {
            var popups = new List<GameObject>();
            foreach (var field in window.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = field.GetValue(window);
                var root = value?.GetType().GetField("Root")?.GetValue(value) as GameObject;
                if (root != null && root.activeInHierarchy && root.transform.Cast<Transform>().Any(c => c.gameObject.activeSelf))
                    popups.Add(root);
            }
            if (window is DfWindow_Tutorial)
            {
                foreach (Transform child in window.transform)
                    if (child.gameObject.activeSelf)
                        popups.Add(child.gameObject);
            }
            return popups;
        }

        /// <summary>
        /// The non-empty texts shown under root and the images showing a sprite (as [name]), by
        /// path, leaving out those under another popup.
        /// </summary>
        static void Texts(TextWriter o, Transform root, List<GameObject> popups, string indent)
        {
            var shown = root.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => (t.transform, t.text.Replace("\n", " ")))
                .Concat(root.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => (i.transform, "[" + i.sprite.name + "]")));
            foreach (var (transform, value) in shown)
            {
                string path = "";
                var t = transform;
                for (; t != root && !popups.Contains(t.gameObject); t = t.parent)
                    path = path.Length == 0 ? t.name : t.name + "/" + path;
                if (t == root)
                    o.WriteLine(indent + (path.Length == 0 ? "" : path + ": ") + value);
            }
        }
    }
}
