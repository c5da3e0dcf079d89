// Stand-in for Unity's Input System (UnityEngine.InputSystem): the project's one input asset
// with its buzz action, binding overrides saved and loaded as JSON, and interactive rebinding
// that the host completes by pressing a key named by its control path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string path;
        public string overridePath;
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;
    }

    public class InputAction
    {
        public string name;
        public InputBinding[] bindings;
        public bool enabled { get; private set; } = true;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public InputActionRebindingExtensions.RebindingOperation PerformInteractiveRebinding() =>
            new InputActionRebindingExtensions.RebindingOperation { action = this };
    }

    public class InputActionAsset : ScriptableObject
    {
        // Die eine Eingabe-Datei des Spiels mit der Buzzer-Aktion
        internal static readonly InputAction[] actions =
            { new InputAction { name = "Buzz", bindings = new[] { new InputBinding { path = "<Keyboard>/space" } } } };

        static InputActionAsset() => World.reset += () => { actions[0].bindings[0].overridePath = null; actions[0].Enable(); };

        /// <summary>
        /// Overrides are saved as a flat object mapping action names to paths, not in Unity's
        /// format with a bindings list, so the two formats don't match.
        /// </summary>
        public string SaveBindingOverridesAsJson() =>
            JsonSerializer.Serialize(actions.Where(a => a.bindings[0].overridePath != null).ToDictionary(a => a.name, a => a.bindings[0].overridePath));

        public void LoadBindingOverridesFromJson(string json)
        {
            Dictionary<string, string> overrides = string.IsNullOrEmpty(json) ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            foreach (InputAction a in actions) a.bindings[0].overridePath = overrides.GetValueOrDefault(a.name);
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action => InputActionAsset.actions[0];
    }

    public static class InputActionRebindingExtensions
    {
        public class RebindingOperation : IDisposable
        {
            internal InputAction action;
            Action<RebindingOperation> onComplete;

            /// <summary>
            /// The wait is skipped; Unity waits the given seconds for a better match before
            /// completing.
            /// </summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation Start() { Keyboard.running = this; return this; }
            public void Dispose() { if (Keyboard.running == this) Keyboard.running = null; }

            internal void Complete(string controlPath)
            {
                action.bindings[0].overridePath = controlPath;
                onComplete?.Invoke(this);
            }
        }
    }

    public static class InputControlPath
    {
        public enum HumanReadableStringOptions { OmitDevice }

        //"<Keyboard>/b" ohne Geraet: "B"
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options)
        {
            string control = path.Substring(path.LastIndexOf('/') + 1);
            return char.ToUpperInvariant(control[0]) + control.Substring(1);
        }
    }

    public static class Keyboard
    {
        internal static InputActionRebindingExtensions.RebindingOperation running;

        // Der Host drueckt eine Taste, z. B. "<Keyboard>/b"; eine laufende Neubelegung endet damit
        public static void Press(string controlPath)
        {
            // A press with no rebinding running does nothing here; it does not trigger the Buzz
            // action.
            InputActionRebindingExtensions.RebindingOperation op = running;
            running = null;
            op?.Complete(controlPath);
        }
    }
}
