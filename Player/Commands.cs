// The Player's typed commands, one a line: click, type, pick, key, mouse, axis, drag, press, release, value, move, add, wait, show, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Player
{
    public class Commands
    {
        /// <summary>
        /// Time.time at which the current wait ends. The start value of -1 keeps Idle true before
        /// any wait, since Time.time is never negative.
        /// </summary>
        float waitUntil = -1;
        /// <summary>False while a `wait` runs.</summary>
        public bool Idle => Time.time >= waitUntil;

        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads as one half whatever the machine's
        /// locale. Bad text throws FormatException, which Run catches and prints.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Finds the named object: an active one first, else any in the scene.</summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().Where(g => g.name == name).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();

        /// <summary>Runs one line; false when it asks to quit.</summary>
        public bool Run(string line)
        {
            // Splits on spaces and drops empty entries, so "click  Btn" gives two words. w[0] is
            // the command and w[1] is usually an object name.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and keep the loop running.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            // Prints a note when no object has the name w[1], and callers skip their action on
            // null. A missing w[1] throws IndexOutOfRangeException, which is caught below.
            GameObject Target() { GameObject g = Find(w[1]); if (g == null) Console.WriteLine($"> no object named {w[1]}"); return g; }
            try
            {
                switch (w[0])
                {
                    case "quit": return false;
                    // "wait 0.5" at Time.time 10 sets waitUntil to 10.5, so Idle stays false for
                    // half a second of game time.
                    case "wait": waitUntil = Time.time + F(w[1]); break;
                    // Prints a note only when the object exists but UIDriver.Click returns false.
                    case "click": { GameObject g = Target(); if (g != null && !UIDriver.Click(g)) Console.WriteLine($"> {w[1]} did not take the click"); break; }
                    // The text is every word after the name, rejoined with single spaces, so runs
                    // of spaces in the typed line collapse to one.
                    case "type": { GameObject g = Target(); if (g != null) UIDriver.Type(g, string.Join(" ", w.Skip(2))); break; }
                    case "pick": { GameObject g = Target(); if (g != null) UIDriver.Pick(g, F(w[2])); break; }
                    case "show": { GameObject g = Target(); if (g != null) Console.WriteLine(UIDriver.Describe(g)); break; }
                    case "key": Input.SetKey(Enum.Parse<KeyCode>(w[1], true)); break;
                    case "mouse": Input.SetMouse(int.Parse(w[1]), new Vector3(F(w[2]), F(w[3]), 0)); break;
                    // The name is every word between the command and the last word, and the last
                    // word is the value. "axis Mouse X 0.3" gives w of length 4, so Take(2) yields
                    // "Mouse X" and the value is 0.3.
                    case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), F(w[^1])); break;
                    case "drag":
                        {
                            GameObject g = Target();
                            // A Joystick anywhere under the object takes priority over the
                            // object's own drag handlers.
                            Joystick j = g?.GetComponentInChildren<Joystick>();
                            if (j != null) InputDriver.Drag(j, new Vector2(F(w[2]), F(w[3])));
                            // Anything else that takes drags (e.g. a draggable UI element) gets the pointer at that screen point.
                            else if (g != null) foreach (IDragHandler d in g.GetComponents<IDragHandler>()) d.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(F(w[2]), F(w[3])), pointerDrag = g });
                            break;
                        }
                    // Report prints only when the driver returns a count of zero.
                    case "press": Report(InputDriver.Press(w[1]), w[1]); break;
                    case "release": Report(InputDriver.Release(w[1]), w[1]); break;
                    // Four or more words give a 2D value from w[2] and w[3]. Fewer words give a
                    // single float from w[2].
                    case "value": Report(w.Length > 3 ? InputDriver.SetValue(w[1], new Vector2(F(w[2]), F(w[3]))) : InputDriver.SetValue(w[1], F(w[2])), w[1]); break;
                    case "move":
                        {
                            GameObject g = Target();
                            if (g == null) break;
                            g.transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
                            // The rotation is set only with eight or more words, so w[5] to w[7]
                            // all exist. Otherwise only the position from w[2] to w[4] changes.
                            if (w.Length > 7) g.transform.eulerAngles = new Vector3(F(w[5]), F(w[6]), F(w[7]));
                            break;
                        }
                    case "add": Scenes.Add(w[1]); break;
                    default: Console.WriteLine("> unknown command: " + w[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Only format, index and argument errors are caught here. Any other exception
                // propagates out of Run.
                Console.WriteLine($"> bad command '{line}': {e.Message}");
            }
            // Every command except quit keeps the loop running, including failed or unknown ones.
            return true;
        }
        static void Report(int count, string action) { if (count == 0) Console.WriteLine($"> no enabled input action named {action}"); }
    }
}
