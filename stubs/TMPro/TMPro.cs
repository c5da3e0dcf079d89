// Stand-in for TextMesh Pro (TMPro): text widgets that keep their text and colour; a dropdown
// whose onValueChanged fires when its value changes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_InputField : Behaviour { public string text = ""; }

    public class TMP_Dropdown : Behaviour
    {
        public class DropdownEvent : UnityEvent<int> { }

        public readonly List<string> options = new List<string>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        int current;

        public int value
        {
            get => current;
            set { if (value == current) return; current = value; onValueChanged.Invoke(value); }
        }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> _options) => options.AddRange(_options);
        public void RefreshShownValue() { }
    }
}
