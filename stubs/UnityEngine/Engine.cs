// Unity engine stand-in: the host's side of the engine (frame loop, scene start, clicks, the screen as text).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> live = new List<Component>();
        internal static bool inFrame;
        static readonly List<Task> pending = new List<Task>();
        const int PendingWaitSeconds = 30;

        public static event Action OnUpdate;
        public static event Action OnReset;

        // Destroys every object (DontDestroyOnLoad ones too), empties the loop and sets the clock to 0.
        public static void Reset()
        {
            SceneManager.Clear();
            // The scene's objects go first, as when a scene unloads, then the DontDestroyOnLoad ones.
            Frame(() => { foreach (var g in roots.ToArray()) if (!g.keep) Object.Destroy(g); });
            for (int i = 0; i < 5 && roots.Count > 0; i++) Frame(() => { foreach (var g in roots.ToArray()) Object.Destroy(g); });
            foreach (var g in roots) g.destroyed = true;
            roots.Clear(); live.Clear();
            Scheduler.Clear(); Life.Clear(); Resources.Clear(); SceneManager.Clear(); Time.Reset();
            lock (pending) pending.Clear();
            OnReset?.Invoke();
        }

        // Loads the scene at once: root object `name` carrying the class named `name`.
        public static void LoadScene(string name) => Frame(() => SceneManager.Load(name));

        // Runs `body` as part of a frame: destructions and scene loads it asks for happen when it ends.
        static void Frame(Action body)
        {
            bool outer = !inFrame;
            inFrame = true;
            try { body(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                if (outer)
                {
                    try { Life.Flush(); SceneManager.RunPending(); Life.Flush(); }
                    finally { inFrame = false; }
                }
            }
        }

        public static void Step()
        {
            WaitPending();
            Frame(() =>
            {
                SceneManager.RunPending();
                Life.Flush();
                Time.Advance();
                var now = live.ToArray();
                foreach (var c in now) if (c is MonoBehaviour b && !b.started && b.enabledCalled && !b.destroyed) { b.started = true; Life.Call(b, "Start"); }
                foreach (var c in now) if (c is MonoBehaviour b && b.started && b.enabledCalled && !b.destroyed) Life.Call(b, "Update");
                Scheduler.Tick();
                if (OnUpdate != null) foreach (Action a in OnUpdate.GetInvocationList()) try { a(); } catch (Exception e) { Debug.LogException(e); }
                foreach (var c in now) if (c is MonoBehaviour b && b.started && b.enabledCalled && !b.destroyed) Life.Call(b, "LateUpdate");
            });
            live.RemoveAll(c => c.destroyed);
        }

        public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds / Time.Frame - 1e-6); n > 0; n--) Step(); }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (int n = (int)Math.Ceiling(maxSeconds / Time.Frame - 1e-6); n > 0; n--) { if (done()) return true; Step(); }
            return done();
        }

        public static void AddPending(Task t) { if (t != null) lock (pending) pending.Add(t); }

        static void WaitPending()
        {
            Task[] ts;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); ts = pending.ToArray(); }
            if (ts.Length == 0) return;
            try { Task.WaitAll(ts, TimeSpan.FromSeconds(PendingWaitSeconds)); } catch (AggregateException) { }
            lock (pending) foreach (var t in ts) { if (!t.IsCompleted) Debug.LogWarning($"Engine: a pending task did not end within {PendingWaitSeconds} s"); pending.Remove(t); }
        }

        // Objects depth-first from the roots in scene order (active ones only when asked).
        internal static IEnumerable<GameObject> Walk(bool activeOnly)
        {
            var stack = new Stack<GameObject>();
            var rs = roots.ToArray();
            for (int i = rs.Length - 1; i >= 0; i--) stack.Push(rs[i]);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (g.destroyed || activeOnly && !g.self) continue;
                yield return g;
                for (int i = g.tr.kids.Count - 1; i >= 0; i--) stack.Push(g.tr.kids[i].go);
            }
        }

        // Clicks the first active object of that name as the EventSystem would: pointer down, up and click go to the
        // nearest object up the hierarchy handling each (Button and Toggle take the click). A CanvasGroup that does not
        // block raycasts hides its objects from the pointer.
        public static bool Click(string name)
        {
            GameObject hit = null;
            foreach (var g in Walk(true)) if (g.m_Name == name && Hittable(g)) { hit = g; break; }
            if (hit == null) return false;
            bool handled = false;
            Frame(() =>
            {
                var p = hit.tr.position;
                var e = new PointerEventData { position = new Vector2(p.x, p.y) };
                handled = Send<IPointerDownHandler>(hit, h => h.OnPointerDown(e)) | Send<IPointerUpHandler>(hit, h => h.OnPointerUp(e))
                    | Send<IPointerClickHandler>(hit, h => h.OnPointerClick(e));
            });
            return handled;
        }

        static bool Hittable(GameObject g)
        {
            for (var t = g.tr; t != null; t = t.p)
            {
                var cg = t.go.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled && !cg.blocksRaycasts) return false;
            }
            return true;
        }

        static bool Send<T>(GameObject from, Action<T> call) where T : class
        {
            for (var t = from.tr; t != null; t = t.p)
            {
                var hs = t.go.GetComponents<T>();
                var any = false;
                foreach (var h in hs) if (!(h is Behaviour b) || b.isActiveAndEnabled) { any = true; call(h); }
                if (any) return true;
            }
            return false;
        }

        // One line per active object, indented by depth, with the text of its Text or TextMesh and its alpha (CanvasGroup or Graphic) below 1.
        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (var g in Walk(true))
            {
                int d = 0;
                for (var t = g.tr.p; t != null; t = t.p) d++;
                sb.Append(' ', 2 * d).Append(g.m_Name);
                var s = g.GetComponent<UI.Text>()?.text ?? g.GetComponent<TextMesh>()?.text;
                if (!string.IsNullOrEmpty(s)) sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
                float a = g.GetComponent<CanvasGroup>()?.alpha ?? g.GetComponent<UI.Graphic>()?.color.a ?? 1f;
                if (a < 1f) sb.Append(" (alpha ").Append(a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append(')');
                sb.Append('\n');
            }
            return sb.ToString();
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool gameLoaded;

        // A loaded type by full or simple name (components preferred); loads the assembly "Game" when needed.
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (types.TryGetValue(name, out var hit)) return hit;
            var t = Search(name);
            if (t == null && !gameLoaded)
            {
                gameLoaded = true;
                try { Assembly.Load("Game"); } catch (Exception) { }
                t = Search(name);
            }
            if (t != null) types[name] = t;
            return t;
        }

        static Type Search(string name)
        {
            Type best = null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var an = a.GetName().Name;
                if (a.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib") continue;
                var t = a.GetType(name);
                if (t != null) return t;
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var x in all)
                    if (x != null && x.Name == name && (best == null || !typeof(Component).IsAssignableFrom(best) && typeof(Component).IsAssignableFrom(x))) best = x;
            }
            return best;
        }
    }
}
