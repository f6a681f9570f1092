// Stand-in for the device's screen and touch (no Unity counterpart as a class): the player loop reads typed
// commands, one a line, and runs one frame after each: show, tap H, drag H1 H2, type H TEXT, wait SECONDS,
// key NAME, pause, resume, quit, help. `show` prints the active hierarchy of every loaded scene: one line per
// object that shows something (texts, sprites, fills, toggles, [tap]/[drag]); a handle is the object's name,
// NAME#2, NAME#3... for later objects of the same name. Taps and drags are delivered as Unity's EventSystem does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    // A component with text to show (TextMeshProUGUI implements it); `show` prints it like a Text.
    public interface IShowable { string ShowText { get; } }

    // A text field (TMP_InputField implements it); `type H TEXT` sets it, found on H or its children.
    public interface ITextInput { string text { get; set; } }

    public static class PlayerLoop
    {
        // Extra lines printed before the tree by `show` (null results are skipped). Engine.Reset clears it.
        public static readonly List<Func<string>> ShowHeader = new List<Func<string>>();

        private static StringBuilder output;
        private static List<string> commandErrors;

        private const string Help =
            "commands:\n" +
            "  show               what the screen shows, with a handle for each object\n" +
            "  tap H              tap the object with handle H\n" +
            "  drag H1 H2         drag from H1 to H2\n" +
            "  type H TEXT        type TEXT into the text field under H\n" +
            "  wait SECONDS       let that much game time pass\n" +
            "  key NAME           press a key for one frame (escape, tab, ...)\n" +
            "  pause | resume     send the app to the background / bring it back\n" +
            "  quit               quit the game (progress is saved)\n" +
            "  help               this list\n" +
            "handles: names with spaces may be typed with '_' instead.";

        // Writes a line to the player's output (the running command's, else standard output).
        public static void Print(string line)
        {
            if (output != null) output.Append(line).Append('\n');
            else Console.Out.WriteLine(line);
        }

        internal static void NoteError(Exception ex, string where)
        {
            if (where == null && ex.TargetSite != null) where = ex.TargetSite.DeclaringType?.Name + "." + ex.TargetSite.Name;
            commandErrors?.Add("error: " + ex.GetType().Name + (where != null ? " in " + where : "") + ": " + OneLine(ex.Message));
        }

        public static void Run(TextReader input, TextWriter writer)
        {
            while (!Engine.HasQuit)
            {
                string line = input.ReadLine();
                if (line == null) line = "quit";
                string result = Execute(line);
                writer.Write(result);
                writer.Flush();
            }
        }

        // Runs one command and returns what it printed.
        public static string Execute(string commandLine)
        {
            StringBuilder previous = output;
            List<string> previousErrors = commandErrors;
            output = new StringBuilder();
            commandErrors = new List<string>();
            try
            {
                bool frame = false;
                try { frame = Dispatch((commandLine ?? "").Trim()); }
                catch (Exception ex) { Engine.Report(ex); }
                if (frame && !Engine.HasQuit)
                {
                    try { Engine.Frame(); }
                    catch (Exception ex) { Engine.Report(ex); }
                }
                if (Engine.QuitRequested && !Engine.HasQuit) Engine.Quit();
                // Each distinct error once, with how many times it happened (an Update may throw every frame).
                Dictionary<string, int> counts = new Dictionary<string, int>();
                foreach (string e in commandErrors) { counts.TryGetValue(e, out int n); counts[e] = n + 1; }
                foreach (KeyValuePair<string, int> e in counts) Print(e.Value == 1 ? e.Key : e.Key + " (x" + e.Value + ")");
                return output.ToString();
            }
            finally
            {
                output = previous;
                commandErrors = previousErrors;
            }
        }

        // Returns whether a frame follows.
        private static bool Dispatch(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return false;
            string[] parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant();
            switch (cmd)
            {
                case "help":
                    Print(Help);
                    return false;
                case "show":
                    Show();
                    return true;
                case "tap":
                    if (parts.Length != 2) return Usage("tap H");
                    return Tap(parts[1]);
                case "drag":
                    if (parts.Length != 3 || parts[2].Contains(" ")) return Usage("drag H1 H2");
                    return Drag(parts[1], parts[2]);
                case "type":
                    if (parts.Length < 2) return Usage("type H TEXT");
                    return Type(parts[1], parts.Length > 2 ? parts[2] : "");
                case "wait":
                    if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                        return Usage("wait SECONDS");
                    Engine.Wait(seconds);
                    return true;
                case "key":
                    if (parts.Length != 2 || !Enum.TryParse(parts[1], true, out KeyCode key) || int.TryParse(parts[1], out _))
                        return Usage("key NAME (escape, tab, ...)");
                    Input.PressKey(key);
                    return true;
                case "pause":
                    Engine.Pause();
                    return true;
                case "resume":
                    Engine.Resume();
                    return true;
                case "quit":
                case "exit":
                    Engine.Quit();
                    return false;
                default:
                    Print("error: unknown command '" + parts[0] + "' (type help)");
                    return false;
            }
        }

        private static bool Usage(string usage)
        {
            Print("error: usage: " + usage);
            return false;
        }

        // ---------- show ----------
        private sealed class Node
        {
            public GameObject go;
            public string text;      // what the object shows, or null
            public bool printed;
            public string handle;
            public readonly List<Node> kids = new List<Node>();
        }

        private static List<Node> BuildScreen()
        {
            List<Node> roots = new List<Node>();
            foreach (SceneManagement.SceneData s in SceneManagement.SceneManager.AllScenes())
            {
                if (!s.activated) continue;
                foreach (GameObject root in s.roots.ToArray())
                {
                    Node n = Build(root, true);
                    if (n != null) roots.Add(n);
                }
            }
            // Handles: printed objects first in show order, then every other active object.
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (Node n in Flatten(roots)) if (n.printed) Name(n, counts);
            foreach (Node n in Flatten(roots)) if (!n.printed) Name(n, counts);
            return roots;
        }

        private static void Name(Node n, Dictionary<string, int> counts)
        {
            string name = n.go.name;
            counts.TryGetValue(name, out int c);
            counts[name] = ++c;
            n.handle = c == 1 ? name : name + "#" + c;
        }

        private static IEnumerable<Node> Flatten(List<Node> nodes)
        {
            foreach (Node n in nodes)
            {
                yield return n;
                foreach (Node k in Flatten(n.kids)) yield return k;
            }
        }

        private static Node Build(GameObject go, bool visible)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return null;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f) visible = false;
            Node n = new Node { go = go };
            if (visible) n.text = Describe(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Node k = Build(child.gameObject, visible);
                if (k == null) continue;
                n.kids.Add(k);
                if (k.printed) n.printed = true;
            }
            if (visible && n.text != null) n.printed = true;
            return n;
        }

        private static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            bool tap = false, drag = false;
            bool down = false, dragHandler = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Text t)
                {
                    if (!string.IsNullOrEmpty(t.text)) parts.Add("\"" + OneLine(t.text) + "\"");
                }
                else if (c is IShowable s)
                {
                    string st = s.ShowText;
                    if (!string.IsNullOrEmpty(st)) parts.Add("\"" + OneLine(st) + "\"");
                }
                if (c is Image img)
                {
                    Sprite sp = img.overrideSprite;
                    if (sp != null && !string.IsNullOrEmpty(sp.name)) parts.Add("sprite=" + sp.name);
                    if (img.fillAmount < 1f) parts.Add("fill=" + img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                }
                if (c is Toggle tg)
                {
                    parts.Add(tg.isOn ? "on" : "off");
                    if (tg.IsInteractable()) tap = true;
                }
                if (c is Button btn && btn.IsInteractable()) tap = true;
                if (c is IPointerClickHandler) tap = true;
                if (c is IPointerDownHandler) { tap = true; down = true; }
                if (c is IDragHandler) dragHandler = true;
                if (c is IBeginDragHandler) drag = true;
            }
            if (down && dragHandler) drag = true;
            if (tap) parts.Add("[tap]");
            if (drag) parts.Add("[drag]");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        private static void Show()
        {
            foreach (Func<string> header in ShowHeader.ToArray())
            {
                string h = null;
                try { h = header(); }
                catch (Exception ex) { Engine.Report(ex); }
                if (h != null) Print(h);
            }
            foreach (Node n in BuildScreen()) PrintNode(n, 0);
        }

        private static void PrintNode(Node n, int depth)
        {
            if (!n.printed) return;
            Print(new string(' ', depth * 2) + n.handle + (n.text != null ? " " + n.text : ""));
            foreach (Node k in n.kids) PrintNode(k, depth + 1);
        }

        private static string OneLine(string s) => s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');

        // ---------- handles ----------
        // The active object with this handle (spaces may be given as '_'), or null after printing an error.
        public static GameObject Find(string handle)
        {
            List<Node> all = new List<Node>(Flatten(BuildScreen()));
            foreach (Node n in all) if (n.handle == handle) return n.go;
            string want = handle.Replace(' ', '_');
            foreach (Node n in all) if (n.handle.Replace(' ', '_') == want) return n.go;
            foreach (Node n in all) if (string.Equals(n.handle.Replace(' ', '_'), want, StringComparison.OrdinalIgnoreCase)) return n.go;
            Print("error: nothing called '" + handle + "' on screen (type show)");
            return null;
        }

        // The handle show gives this object.
        public static string HandleOf(GameObject go)
        {
            foreach (Node n in Flatten(BuildScreen())) if (n.go == go) return n.handle;
            return go.name;
        }

        // A drop target that is hidden until the drag starts (the trash bin): found by its name among inactive objects,
        // where nothing shown has that handle.
        private static GameObject FindHidden(string name)
        {
            foreach (Node n in Flatten(BuildScreen())) if (n.handle.Replace(' ', '_') == name.Replace(' ', '_')) return null;
            foreach (SceneManagement.SceneData s in SceneManagement.SceneManager.AllScenes())
                foreach (GameObject root in s.roots.ToArray())
                    foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                        if (!t.gameObject.activeInHierarchy && t.gameObject.name.Replace(' ', '_') == name.Replace(' ', '_')) return t.gameObject;
            return null;
        }

        // ---------- pointer ----------
        private static Vector2 ScreenPoint(GameObject go) => go.m_Transform.position;

        private static GameObject FindUp<T>(GameObject go) where T : class
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in go.m_Components.ToArray())
                if (c is T h && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        private static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null) return;
            foreach (T h in Handlers<T>(go))
            {
                try { call(h); }
                catch (Exception ex) { Engine.Report(ex); }
            }
        }

        /// <summary>
        /// The named object is the target itself, not the result of a raycast at its position, so
        /// an object lying over it does not block the tap as it would with Unity's EventSystem.
        /// </summary>
        private static bool Tap(string handle)
        {
            GameObject target = Find(handle);
            if (target == null) return false;
            Vector2 p = ScreenPoint(target);
            // Only pointerId and position are filled in, so handlers reading
            // pointerCurrentRaycast, pressPosition or pointerPress get default values, where
            // Unity's EventSystem sets them before calling handlers.
            PointerEventData data = new PointerEventData(EventSystem.current) { pointerId = 0, position = p };

            GameObject press = FindUp<IPointerDownHandler>(target);
            GameObject click = null;
            for (Transform t = target.m_Transform; t != null && click == null; t = t.m_Parent)
            {
                GameObject g = t.gameObject;
                if (Handlers<IPointerClickHandler>(g).Count > 0 || Handlers<Button>(g).Count > 0 || Handlers<Toggle>(g).Count > 0) click = g;
            }
            if (press == null && click == null)
            {
                Print("error: nothing to tap on '" + handle + "'");
                return true;
            }
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            // The click is sent even when the pointer-down handler is on a different object from
            // the click handler, while Unity's EventSystem clicks only when both are the same
            // object.
            if (click != null)
            {
                Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
                Send<Button>(click, b => b.Press());
                Send<Toggle>(click, t => t.Press());
            }
            return true;
        }

        private static bool Drag(string from, string to)
        {
            GameObject src = Find(from);
            if (src == null) return false;
            GameObject dst = FindHidden(to) ?? Find(to);
            if (dst == null) return false;
            Vector2 p1 = ScreenPoint(src), p2 = ScreenPoint(dst);
            PointerEventData data = new PointerEventData(EventSystem.current) { pointerId = 0, position = p1 };

            GameObject press = FindUp<IPointerDownHandler>(src);
            GameObject dragged = FindUp<IDragHandler>(src) ?? FindUp<IBeginDragHandler>(src);
            if (press == null && dragged == null)
            {
                Print("error: nothing to drag on '" + from + "'");
                return true;
            }
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));

            // The drag begins at once, with no IInitializePotentialDragHandler call and no drag
            // threshold, unlike Unity's EventSystem.
            data.dragging = true;
            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            const int steps = 4;
            for (int i = 1; i <= steps; i++)
            {
                // Only position changes on each step, so delta stays at its default, while Unity
                // sets delta to the movement since the previous event.
                data.position = Vector2.LerpUnclamped(p1, p2, (float)i / steps);
                Send<IDragHandler>(dragged, h => h.OnDrag(data));
            }
            Engine.Frame();
            // No IDropHandler.OnDrop is sent to the object at the end point, and end-drag comes
            // before pointer-up, while Unity's input module sends pointer-up, then drop, then
            // end-drag.
            Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            data.dragging = false;
            return true;
        }

        private static bool Type(string handle, string text)
        {
            GameObject target = Find(handle);
            if (target == null) return false;
            foreach (Component c in target.GetComponentsInChildren<Component>())
            {
                if (c is ITextInput input) { input.text = text; return true; }
            }
            Text label = target.GetComponentInChildren<Text>();
            if (label != null) { label.text = text; return true; }
            Print("error: no text field under '" + handle + "'");
            return false;
        }
    }
}
