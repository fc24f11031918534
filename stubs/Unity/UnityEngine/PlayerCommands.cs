// Stand-in for Unity's player: the typed commands (one a line) that drive a run, and the pointer events
// they send, as Unity's EventSystem and StandaloneInputModule would:
//   frames N | key NAME | click TEXT | rclick TEXT | mclick TEXT | hover TEXT | drag TEXT TO-TEXT | rdrag TEXT TO-TEXT | type TEXT | scroll N | screen | quit
// (rclick, mclick: a click with the right or middle button; rdrag: a drag with the right button held).
// (scroll N: the mouse wheel turns N notches where the pointer is, forward when N is positive: Unity's scroll
// event goes to the nearest handler above what the pointer is over, and the wheel's axis is read as ever).
// TEXT is the shown text (IShownText) or the name of an active object, the first found depth-first over the
// root objects (or an OnGUI button); else the name of the sprite an Image shows, TEXT#N (the N-th object
// showing TEXT, in the screen's order) or NAME/PATH (the object at PATH below the first one named NAME,
// else the first one named PATH anywhere within the first object named or showing NAME, else the words PATH
// after the words NAME in a text); else words inside a text (whole words). The pointer goes onto a text's
// words where it draws them (IShownWords): those named, else the first line of its text; so a click or hover
// on words of a link is on that link.
// "drag" and "rdrag" take "quoted" texts, or find where to split unquoted ones.
// A click takes two frames (press, release), after a frame that moves the pointer onto the object when it is
// elsewhere; two clicks on one object within 0.3 s of game time (18 frames) are a double click (clickCount 2), as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Player
    {
        static TextWriter output = Console.Out;
        static GameObject lastClicked;
        static float lastClickTime = -1f;
        static bool eligibleForClick;

        /// <summary>Runs the commands read from input until "quit", Application.Quit or the end of the input.</summary>
        public static void Run(TextReader input, TextWriter writer = null)
        {
            output = writer ?? Console.Out;
            string line;
            while (!Application.quitting && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var space = line.IndexOf(' ');
                var (command, arg) = space < 0 ? (line, "") : (line[..space], line[(space + 1)..].Trim());
                if (command == "quit") break;
                try { Execute(command, arg); }
                catch (Exception e) when (e is ArgumentException or FormatException) { output.WriteLine($"! {e.Message}"); }
            }
        }

        static void Execute(string command, string arg)
        {
            pointedWords.Clear();
            switch (command)
            {
                case "frames":
                    for (var n = int.Parse(arg); n > 0 && !Application.quitting; n--) RunFrame();
                    break;
                case "key":
                    var key = Enum.Parse<KeyCode>(arg, true);
                    Input.Press(key);
                    RunFrame();
                    Input.Release(key);
                    break;
                case "click": Click(arg, PointerEventData.InputButton.Left); break;
                case "rclick": Click(arg, PointerEventData.InputButton.Right); break;
                case "mclick": Click(arg, PointerEventData.InputButton.Middle); break;
                case "hover":
                    var target = Find(arg) ?? throw new ArgumentException($"nothing shows '{arg}'");
                    RunFrame(() => MoveTo(target));
                    break;
                case "drag": Drag(arg, PointerEventData.InputButton.Left); break;
                case "rdrag": Drag(arg, PointerEventData.InputButton.Right); break;
                case "type":
                    var field = (EventSystem.current?.currentSelectedGameObject?.GetComponent<ITextInput>())
                        ?? GameObject.AllInScene().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ITextInput>()).FirstOrDefault(t => t.isFocused)
                        ?? throw new ArgumentException("no input field has the focus");
                    try { field.TypeText(arg); }
                    catch (Exception e) { Debug.LogException(e); }
                    RunFrame();
                    break;
                case "scroll":
                    var notches = int.Parse(arg);
                    Input.scrollWheel = 0.1f * notches;
                    RunFrame(() => Scroll(notches));
                    break;
                case "screen": PrintScreen(); break;
                default: throw new ArgumentException($"unknown command '{command}'");
            }
        }

        static string Plain(string text) => Regex.Replace(Regex.Replace(text ?? "", "<[^>]*>", ""), @"\s+", " ").Trim();

        internal static string ShownText(GameObject go) =>
            go.components.OfType<IShownText>().Where(t => t is not Behaviour b || b.enabled).Select(t => Plain(t.ShownText)).FirstOrDefault(t => t.Length > 0);

        static bool Hidden(GameObject go) => go.components.OfType<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0f) || go.components.OfType<Canvas>().Any(c => !c.enabled);

        /// <summary>The active objects shown, depth-first; what lies wholly outside the rectangle of a mask (a scroll
        /// view's viewport) is clipped away with its children, as Unity clips it, and what lies wholly off the screen
        /// is not shown (its children may be).</summary>
        static IEnumerable<(GameObject go, int depth)> Visible(GameObject go, int depth) => Visible(go, depth, null, Object.FindObjectOfType<Camera>());

        static IEnumerable<(GameObject go, int depth)> Visible(GameObject go, int depth, Rect? clip, Camera cam)
        {
            if (!go.activeInHierarchy || Hidden(go)) yield break;
            var area = WorldRect(go);
            if (clip is Rect c && area is Rect a && !a.Overlaps(c)) yield break;
            if (ScreenRect(go, cam) is not Rect shown || shown.Overlaps(new Rect(0f, 0f, Screen.width, Screen.height))) yield return (go, depth);
            if (area is Rect m && go.components.Any(x => x is UI.Mask or UI.RectMask2D && x is Behaviour { enabled: true }))
                clip = clip is Rect outer ? Rect.MinMaxRect(Math.Max(outer.xMin, m.xMin), Math.Max(outer.yMin, m.yMin), Math.Min(outer.xMax, m.xMax), Math.Min(outer.yMax, m.yMax)) : m;
            foreach (var child in InShownOrder(go))
                foreach (var item in Visible(child.gameObject, depth + 1, clip, cam)) yield return item;
        }

        /// <summary>The children in the order of the hierarchy; a scroll view's rows (its content's children) top to bottom.</summary>
        static IEnumerable<Transform> InShownOrder(GameObject go)
        {
            var children = go.transform.children.ToArray();
            var scrolled = go.GetComponentInParent<UI.ScrollRect>() is UI.ScrollRect view && view.content == go.transform;
            return scrolled ? children.OrderByDescending(c => WorldRect(c.gameObject)?.yMax ?? float.MaxValue) : children;
        }

        /// <summary>A UI object's rectangle on the screen, when it has an area.</summary>
        static Rect? WorldRect(GameObject go)
        {
            if (go.transform is not RectTransform rt) return null;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var r = Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
            return r.width > 0f && r.height > 0f ? r : null;
        }

        /// <summary>Where an object lies on the screen: a UI object's rectangle when it has an area (the client's canvases
        /// are overlays, whose world is the screen); what a mesh renderer draws as the camera sees it: its mesh, or its
        /// place when its mesh is missing art here (a star's sphere); null for anything else.</summary>
        static Rect? ScreenRect(GameObject go, Camera cam)
        {
            if (go.transform is RectTransform) return WorldRect(go);
            if (cam == null || go.GetComponent<MeshRenderer>() == null) return null;
            var points = new List<Vector3>();
            go.GetComponent<MeshFilter>()?.mesh?.GetVertices(points);
            if (points.Count == 0) points.Add(Vector3.zero);
            var seen = points.Select(p => cam.WorldToScreenPoint(go.transform.TransformPoint(p))).ToArray();
            return Rect.MinMaxRect(seen.Min(p => p.x), seen.Min(p => p.y), seen.Max(p => p.x), seen.Max(p => p.y));
        }

        static IEnumerable<(GameObject go, int depth)> VisibleFromRoots()
        {
            var cam = Object.FindObjectOfType<Camera>();
            return GameObject.roots.ToArray().SelectMany(r => Visible(r, 0, null, cam));
        }

        static IEnumerable<GameObject> VisibleObjects => VisibleFromRoots().Select(v => v.go);

        /// <summary>The first visible object showing the text or named so (exactly, then ignoring case); else by its
        /// sprite, TEXT#N or NAME/PATH.</summary>
        static GameObject Find(string text) => Find(text, VisibleObjects);

        static GameObject Find(string text, IEnumerable<GameObject> objects)
        {
            text = Plain(text);
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var found = objects.FirstOrDefault(g => string.Equals(ShownText(g), text, comparison) || string.Equals(g.name, text, comparison));
                if (found != null) return found;
            }
            var shown = objects.FirstOrDefault(g => g.components.OfType<UI.Image>().Any(i => i.enabled && i.sprite != null && i.sprite.name == text));
            if (shown != null) return shown;
            var nth = Regex.Match(text, @"^(.+)#(\d+)$");
            if (nth.Success)
                return objects.Where(g => ShownText(g) == nth.Groups[1].Value || g.name == nth.Groups[1].Value).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1);
            var slash = text.IndexOf('/');
            var below = slash > 0 ? objects.FirstOrDefault(g => g.name == text[..slash])?.transform.Find(text[(slash + 1)..]) : null;
            if (below != null && below.gameObject.activeInHierarchy) return below.gameObject;
            for (; slash > 0; slash = text.IndexOf('/', slash + 1))
            {
                if (Find(text[..slash], objects) is GameObject within && Find(text[(slash + 1)..], Visible(within, 0).Skip(1).Select(v => v.go)) is GameObject inner) return inner;
                if (objects.FirstOrDefault(g => PointAtWords(g, text[(slash + 1)..], text[..slash])) is GameObject words) return words;
            }
            return objects.FirstOrDefault(g => PointAtWords(g, text, null));
        }

        /// <summary>Where the command points at words inside a text (the object, the words, what they follow); else at a text's
        /// words, the whole of it.</summary>
        static readonly Dictionary<GameObject, (string words, string after)> pointedWords = new();

        /// <summary>Whether the object is a text showing the words (whole words; after the words after, if given): the command then points at them.</summary>
        static bool PointAtWords(GameObject go, string words, string after)
        {
            if (go.GetComponent<IShownWords>()?.PointOf(words, after) == null) return false;
            pointedWords[go] = (words, after);
            return true;
        }

        static bool TakesClicks(GameObject go) => go.components.Any(c => c is IPointerClickHandler or IPointerDownHandler or ITextInput && c is not Behaviour { enabled: false });

        static void PrintScreen()
        {
            output.WriteLine($"--- screen (frame {Time.frameCount}) ---");
            var printed = new Dictionary<GameObject, int>();
            foreach (var (go, _) in VisibleFromRoots())
            {
                var text = ShownText(go);
                var clicks = TakesClicks(go);
                if (text == null && !clicks) continue;
                var depth = 0;
                for (var t = go.transform.parent; t != null; t = t.parent)
                    if (printed.TryGetValue(t.gameObject, out var d)) { depth = d + 1; break; }
                printed[go] = depth;
                var focused = go.components.OfType<ITextInput>().Any(i => i.isFocused) ? " (focused)" : "";
                output.WriteLine($"{new string(' ', 2 * depth)}{(clicks ? $"[{go.name}]" : go.name)}{(text != null ? ": " + text : "")}{focused}");
            }
            foreach (var (text, button, depth) in GUI.shown)
                output.WriteLine($"{new string(' ', 2 * depth)}{(button ? "[GUI button]" : "GUI")}: {Plain(text)}");
            output.WriteLine("---");
        }

        static PointerEventData Pointer => EventSystem.current?.pointer ?? noSystem;
        static readonly PointerEventData noSystem = new(null);

        /// <summary>The screen point of an object: a text's words (those the command points at, else the first line of all
        /// its text) where it draws them, the middle of its rectangle, or its place (its mesh's middle) seen by the camera.</summary>
        static Vector2 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                var canvas = go.GetComponentInParent<Canvas>();
                var mid = (corners[0] + corners[2]) / 2f;
                var (words, after) = pointedWords.TryGetValue(go, out var pointed) ? pointed : (null, null);
                if (canvas != null && canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay) return go.GetComponent<IShownWords>()?.PointOf(words, after) ?? mid;
            }
            var cam = Object.FindObjectOfType<Camera>();
            var vertices = new List<Vector3>();
            go.GetComponent<MeshFilter>()?.mesh?.GetVertices(vertices);
            var world = go.transform is RectTransform r ? r.TransformPoint(r.rect.center)
                : vertices.Count > 0 ? go.transform.TransformPoint(vertices.Aggregate((a, b) => a + b) / vertices.Count) : go.transform.position;
            return cam != null ? cam.WorldToScreenPoint(world) : world;
        }

        /// <summary>Moves the pointer onto the object: exit for what it leaves, enter for what it now hovers.</summary>
        static void MoveTo(GameObject target)
        {
            var data = Pointer;
            var position = ScreenPoint(target);
            data.delta = position - data.position;
            data.position = position;
            Input.mousePosition = position;
            Hover(target);
            underPointer = RaycastUI(data);
        }

        /// <summary>Exit for what the pointer no longer hovers, enter for what it now hovers: the target and its parents.</summary>
        static void Hover(GameObject target)
        {
            var data = Pointer;
            var now = new List<GameObject>();
            for (var t = target.transform; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var go in data.hovered.Where(g => g != null && !now.Contains(g)).ToArray())
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            var before = data.hovered.ToArray();
            data.hovered.Clear();
            data.hovered.AddRange(now);
            data.pointerEnter = target;
            foreach (var go in now.Where(g => !before.Contains(g)))
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
        }

        static List<GameObject> underPointer = new();

        /// <summary>The UI graphics under the pointer, topmost first (canvases of higher sorting order first).</summary>
        static List<GameObject> RaycastUI(PointerEventData data)
        {
            var hits = new List<RaycastResult>();
            Transform.knownPositions = new();
            try
            {
                foreach (var r in Object.FindObjectsOfType<UI.GraphicRaycaster>().Where(r => r.isActiveAndEnabled).OrderByDescending(r => r.GetComponent<Canvas>().sortingOrder))
                    r.Raycast(data, hits);
            }
            finally { Transform.knownPositions = null; }
            return hits.Select(h => h.gameObject).ToList();
        }

        /// <summary>As Unity's input module each frame: a UI object that comes up on top under a pointer that has not
        /// moved (a window opened there) is entered, and what the pointer hovered is exited.</summary>
        static void RecheckHover()
        {
            if (EventSystem.current == null || Pointer.hovered.Count == 0) return;
            var under = RaycastUI(Pointer);
            var top = under.FirstOrDefault();
            if (top != null && !underPointer.Contains(top) && !Pointer.hovered.Contains(top)) Hover(top);
            underPointer = under;
        }

        /// <summary>As a hand does, the mouse goes onto the target before a button is pressed there: a frame of its own
        /// unless the pointer is there already (a button held while the mouse moves drags, and the map pans on a right drag).</summary>
        static void Reach(GameObject target)
        {
            if (Pointer.position != ScreenPoint(target)) RunFrame(() => MoveTo(target));
        }

        static KeyCode MouseKey(PointerEventData.InputButton button) => KeyCode.Mouse0 + (int)button;

        static void Press(GameObject target, PointerEventData.InputButton button)
        {
            MoveTo(target);
            var data = Pointer;
            Input.Press(MouseKey(button));
            data.button = button;
            data.pressPosition = data.position;
            data.dragging = false;
            eligibleForClick = true;
            var system = EventSystem.current;
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject) system.SetSelectedGameObject(null);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.clickCount = pressed == lastClicked && Time.time - lastClickTime < 0.3f ? data.clickCount + 1 : 1;
            data.pointerPress = pressed;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        static void Release(GameObject over, PointerEventData.InputButton button)
        {
            var data = Pointer;
            Input.Release(MouseKey(button));
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (eligibleForClick && data.pointerPress != null && data.pointerPress == clickHandler)
            {
                lastClicked = data.pointerPress;
                lastClickTime = Time.time;
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            else if (data.dragging) ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.pointerPress = data.pointerDrag = null;
            data.dragging = false;
        }

        /// <summary>As Unity's input module: the scroll event to the nearest handler above what the pointer is over.</summary>
        static void Scroll(int notches)
        {
            var data = Pointer;
            data.scrollDelta = new Vector2(0f, notches);
            ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.scrollHandler);
            data.scrollDelta = Vector2.zero;
        }

        static void Click(string text, PointerEventData.InputButton button)
        {
            var target = Find(text);
            if (target == null && GUI.shown.Any(s => s.button && Plain(s.text) == Plain(text)))
            {
                GUI.pendingClick = GUI.shown.First(s => s.button && Plain(s.text) == Plain(text)).text;
                RunFrame();
                return;
            }
            if (target == null) throw new ArgumentException($"nothing shows '{text}'");
            Reach(target);
            RunFrame(() => Press(target, button));
            RunFrame(() => { if (target) Release(target, button); else Input.Release(MouseKey(button)); });
        }

        static void Drag(string arg, PointerEventData.InputButton button)
        {
            var quoted = Regex.Matches(arg, "\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
            GameObject from = null, to = null;
            if (quoted.Length == 2) (from, to) = (Find(quoted[0]), Find(quoted[1]));
            else
            {
                var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (var i = 1; i < words.Length && (from == null || to == null); i++)
                    (from, to) = (Find(string.Join(' ', words[..i])), Find(string.Join(' ', words[i..])));
            }
            if (from == null || to == null) throw new ArgumentException($"cannot drag '{arg}'");
            Reach(from);
            RunFrame(() => Press(from, button));
            RunFrame(() =>
            {
                MoveTo(to);
                var data = Pointer;
                if (data.pointerDrag == null) return;
                data.dragging = true;
                eligibleForClick = false;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            });
            RunFrame(() => Release(to, button));
        }
    }
}
