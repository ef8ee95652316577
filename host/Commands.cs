// The host's commands: each typed line becomes frames, taps, the back key, pause/resume or a printed screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIns;
using UnityEngine;

namespace SageHost
{
    public sealed class Commands
    {
        /// <summary>
        /// Receives every reply the commands print, including the usage line and the "?" messages;
        /// Program passes standard output here.
        /// </summary>
        readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        // Runs one command line; false when the run is over.
        public bool Run(string line)
        {
            // The line is split into at most two pieces so a name with spaces stays whole: "tap
            // New Game" gives "tap" and "New Game".
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            // The argument is trimmed because, with a count, the last piece can keep spaces left
            // between the words; a bare command gets an empty argument.
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                // When a guard fails, the line drops to default, so "wait x" or a bare "tap"
                // prints the usage; the invariant culture makes "0.5" parse the same on any
                // locale.
                case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    Engine.Run(seconds);
                    break;
                case "tap" when arg.Length > 0:
                    Tap(arg);
                    break;
                case "press" when arg.Length > 0:
                    Pointer(arg, Engine.PointerDown);
                    break;
                case "release" when arg.Length > 0:
                    Pointer(arg, Engine.PointerUp);
                    break;
                case "key" when arg == "escape":
                    Engine.PressKey(KeyCode.Escape);
                    Engine.Frame(Engine.Step);
                    break;
                case "pause":
                    Engine.Pause(true);
                    break;
                case "resume":
                    Engine.Pause(false);
                    break;
                case "show":
                    ScreenText.Print(output);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("? " + line.Trim() + " (commands: wait S, tap NAME, press NAME, release NAME, key escape, pause, resume, show, quit)");
                    break;
            }
            // A command can succeed and still end the run when the engine reports a quit request,
            // which also stops Program's read loop.
            return !Engine.QuitRequested;
        }

        void Tap(string name)
        {
            // While an alert is open it takes every tap: the name must be one of its buttons, and
            // the scene beneath is not searched.
            if (DeviceScreen.Current != null)
            {
                if (!DeviceScreen.Press(name))
                    output.WriteLine("? an alert is open: tap one of " + string.Join(", ", DeviceScreen.Current.Buttons));
                else
                    Engine.Frame(Engine.Step);
                return;
            }
            GameObject go = ScreenText.Find(name);
            if (go == null)
            {
                output.WriteLine("? nothing named " + name + " on the screen");
                return;
            }
            // When something covers the object, the tap goes to the cover instead, as a real touch
            // would, after the warning is printed.
            if (ScreenText.Cover(go) is GameObject cover)
            {
                output.WriteLine("? " + name + " is covered by " + cover.name);
                go = cover;
            }
            // Down, up and click are sent in that order, then one frame of Engine.Step runs before
            // the next command is read.
            Engine.PointerDown(go);
            Engine.PointerUp(go);
            Engine.PointerClick(go);
            Engine.Frame(Engine.Step);
        }

        /// <summary>
        /// Sends a single event to the object or to whatever covers it; unlike Tap, it does not
        /// check for an alert and does not run a frame.
        /// </summary>
        void Pointer(string name, Action<GameObject> send)
        {
            GameObject go = ScreenText.Find(name);
            if (go == null)
                output.WriteLine("? nothing named " + name + " on the screen");
            else
                send(ScreenText.Cover(go) ?? go);
        }
    }
}
