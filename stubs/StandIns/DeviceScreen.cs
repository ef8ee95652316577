// Stand-in for what device services draw over the game (system alerts, the Play Games leaderboard screen); no outside
// API of its own. The host prints the open panel and taps its buttons by label.
using System;

namespace StandIns
{
    public static class DeviceScreen
    {
        public sealed class Panel
        {
            public string Title;
            public string Text;
            public string[] Buttons;
            internal Action<string> OnButton;
        }

        public static Panel Current { get; private set; }

        public static void Open(string title, string text, string[] buttons, Action<string> onButton) =>
            Current = new Panel { Title = title, Text = text, Buttons = buttons, OnButton = onButton };

        public static bool Press(string label)
        {
            Panel panel = Current;
            if (panel == null || Array.IndexOf(panel.Buttons, label) < 0)
                return false;
            Current = null;
            panel.OnButton?.Invoke(label);
            return true;
        }

        internal static void Close() => Current = null;
    }
}
