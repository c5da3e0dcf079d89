// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events and UnityEngine.SceneManagement:
// widgets keep their values; LoadScene records the request and, with one peer at most and
// registered scene builders, drops the scene's objects and builds the scene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Image : Graphic { }
    public class RawImage : Graphic { public Texture texture; }
    public class Slider : Behaviour { public float value; }
    public class GridLayoutGroup : Behaviour { public Vector2 cellSize, spacing; }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Vom Host registrierte Szenen-Bauer: 0 Hauptmenue, 1 Spiel, 2 Editor
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        public static readonly List<int> requests = new List<int>();
        internal static Func<bool> severalPeers = () => false;

        static SceneManager() => World.reset += requests.Clear;

        public static void LoadScene(int sceneBuildIndex)
        {
            requests.Add(sceneBuildIndex);
            if (severalPeers() || !builders.TryGetValue(sceneBuildIndex, out Action build)) return;
            World.DropScene();
            build();
        }
    }
}
