// Typed commands, one a line, each followed by one frame; `#` starts a comment. They feed the
// engine's input the way a player at the keyboard and mouse would, and print what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Runs the text commands typed by a tester, one at a time. Execute drops everything after `#`,
    /// splits the line into words and picks a branch by the first word, in any case. Each branch
    /// either feeds keys, mouse and UI events to EngineHost or prints what is on screen, then one
    /// trailing frame runs. Step is a shared delegate: Program swaps in a real-time frame, so
    /// Click, Drag, `press` and `frames` all pace through it. Call finds a live component and one
    /// of its public methods by name through reflection and converts the typed words into its
    /// arguments.
    /// </summary>
    public static class Commands
    {
        // Runs one frame; the program replaces it with a frame paced in real time.
        public static Action Step = EngineHost.Frame;

        // Pointer and selection events sent to a UI object by name.
        static readonly Dictionary<string, Func<string, bool>> ByName = new Dictionary<string, Func<string, bool>>
        {
            ["enter"] = EngineHost.PointerEnter,
            ["exit"] = EngineHost.PointerExit,
            ["select"] = EngineHost.Select,
            ["deselect"] = EngineHost.Deselect,
        };

        // Runs one command; returns false on `quit`.
        public static bool Execute(string line, TextWriter output)
        {
            // Everything from the first `#` on is cut, so no typed text can contain that
            // character; for example, `type CodeField ab#12` sends only "ab".
            int hash = line.IndexOf('#');
            line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
            if (line.Length == 0)
            {
                return true;
            }
            // `rest` is the line after the first word with its inner spacing kept, so `ui Create
            // Button` looks up the name "Create Button". It works because the trimmed line always
            // begins with words[0].
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            // A missing word throws IndexOutOfRangeException and an unparsable number or key
            // throws FormatException or ArgumentException. The catch below prints these as a bad
            // command and skips the trailing frame.
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "quit":
                        return false;
                    // Returns before the trailing Step, so `frames 10` runs exactly ten frames;
                    // zero or a negative count runs none.
                    case "frames":
                        for (int i = int.Parse(words[1]); i > 0; i--)
                        {
                            Step();
                        }
                        return true;
                    // The key is down for exactly one frame and comes up before the command's
                    // trailing frame runs.
                    case "press":
                        EngineHost.KeyDown(Key(words[1]));
                        Step();
                        EngineHost.KeyUp(Key(words[1]));
                        break;
                    case "hold":
                        EngineHost.KeyDown(Key(words[1]));
                        break;
                    case "release":
                        EngineHost.KeyUp(Key(words[1]));
                        break;
                    case "mouse":
                        EngineHost.MouseMove(new Vector2(Number(words[1]), Number(words[2])));
                        break;
                    case "click":
                        // The mouse moves only when both coordinates are given. `click 100` with a
                        // single number clicks where the pointer already is.
                        if (words.Length > 2)
                        {
                            EngineHost.MouseMove(new Vector2(Number(words[1]), Number(words[2])));
                        }
                        Click();
                        break;
                    case "drag":
                        Drag(Number(words[1]), Number(words[2]));
                        break;
                    case "scroll":
                        EngineHost.Scroll(Number(words[1]));
                        break;
                    case "gui":
                        EngineHost.PressGuiButton(rest);
                        break;
                    case "ui":
                        // The button reacts on release, as the EventSystem does.
                        Click();
                        // Click leaves the left button up without running a frame. This Step lets
                        // the release be seen before EngineHost.Click looks up the named object.
                        Step();
                        Found(EngineHost.Click(rest), rest, output);
                        break;
                    case "type":
                        // The first word after `type` is the object's name and the rest of the
                        // line is the text. For example, `type UsernameField Jean Dupont` sends
                        // "Jean Dupont" to UsernameField.
                        Found(EngineHost.Type(words[1], rest.Substring(words[1].Length).Trim()), words[1], output);
                        break;
                    case "slide":
                        Found(EngineHost.Slide(words[1], Number(words[2])), words[1], output);
                        break;
                    case "call":
                        Call(words[1], words[2], words.Skip(3).ToArray(), output);
                        break;
                    case "focus":
                        // Only `on`, in any case, turns focus on; every other word turns it off.
                        EngineHost.Focus(words[1].ToLowerInvariant() == "on");
                        break;
                    case "screen":
                        Screen(output);
                        break;
                    case "clipboard":
                        output.WriteLine(EngineHost.Clipboard);
                        break;
                    default:
                        // Any word other than enter, exit, select and deselect is reported as
                        // unknown, and no trailing frame runs.
                        if (!ByName.TryGetValue(words[0].ToLowerInvariant(), out Func<string, bool> send))
                        {
                            output.WriteLine("Unknown command: " + line);
                            return true;
                        }
                        Found(send(rest), rest, output);
                        break;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("Bad command: " + line + " (" + e.Message + ")");
                return true;
            }
            // The trailing frame that every handled command ends with, other than quit, frames,
            // unknown or bad ones.
            Step();
            return true;
        }

        static KeyCode Key(string name)
        {
            // The match ignores case, so `space` gives KeyCode.Space; Enum.Parse also accepts a
            // plain number.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        static float Number(string text)
        {
            // The invariant culture makes `0.5` parse the same whatever the machine's locale is.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static void Found(bool found, string name, TextWriter output)
        {
            if (!found)
            {
                output.WriteLine("No active object named " + name);
            }
        }

        // Left button down for one frame, up the next (that frame is the command's own).
        static void Click()
        {
            EngineHost.MouseButton(0, true);
            Step();
            EngineHost.MouseButton(0, false);
        }

        // Right button held while the mouse moves by (dx, dy) over five frames.
        static void Drag(float dx, float dy)
        {
            // Each move is an absolute position measured from the pointer's place at the start.
            // With dx = 100 the pointer goes to start.x + 20, 40, 60, 80, 100, one frame each,
            // after one frame with only the button down.
            Vector3 start = Input.mousePosition;
            EngineHost.MouseButton(1, true);
            Step();
            for (int i = 1; i <= 5; i++)
            {
                EngineHost.MouseMove(new Vector2(start.x + dx * i / 5f, start.y + dy * i / 5f));
                Step();
            }
            EngineHost.MouseButton(1, false);
        }

        // Every active text, then the OnGUI labels and buttons, then each ship's owner and position.
        static void Screen(TextWriter output)
        {
            // Disabled TMP_Text components are skipped, as are texts under an inactive parent.
            foreach (GameObject go in EngineHost.GameObjects.Where(g => g.activeInHierarchy))
            {
                foreach (TMP_Text text in go.GetComponents<TMP_Text>().Where(t => t.enabled))
                {
                    output.WriteLine(go.name + ": " + text.text);
                }
            }
            foreach (string line in EngineHost.GuiLines)
            {
                output.WriteLine(line);
            }
            foreach (GameObject go in EngineHost.GameObjects.Where(g => g.activeInHierarchy))
            {
                NetworkShip ship = go.GetComponent<NetworkShip>();
                if (ship != null)
                {
                    // The owner comes from the ship's network variable, so every client's copy of
                    // a ship prints its owner's name.
                    output.WriteLine("ship " + ship.m_ShipOwnerUsername.Value + ": " + go.transform.position);
                }
            }
        }

        // Calls a public method of the first active component of that type (or base type) name, as a
        // scene button wired to it would; arguments are numbers, booleans, enum names or text (a
        // last text argument takes the rest of the line).
        static void Call(string typeName, string methodName, string[] args, TextWriter output)
        {
            // Takes the first match in EngineHost.GameObjects order. Disabled Behaviours are
            // passed over, while components that are not Behaviours, such as Transform, always
            // count.
            Component target = EngineHost.GameObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Component>())
                .FirstOrDefault(c => IsNamed(c.GetType(), typeName) && (!(c is Behaviour b) || b.enabled));
            if (target == null)
            {
                output.WriteLine("No active " + typeName);
                return;
            }
            // Overloads are tried in reflection order. The first one whose name and argument count
            // match and whose words all convert is the one called.
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // Extra words may fill a string parameter in the last place. With Foo(int,
                // string), `call X Foo 1 hello world` passes 1 and "hello world".
                bool restAsText = parameters.Length > 0 && args.Length > parameters.Length
                    && parameters[parameters.Length - 1].ParameterType == typeof(string);
                if (method.Name != methodName || (parameters.Length != args.Length && !restAsText))
                {
                    continue;
                }
                object[] values = new object[parameters.Length];
                try
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        string arg = i == parameters.Length - 1 ? string.Join(" ", args.Skip(i)) : args[i];
                        values[i] = Convert(arg, parameters[i].ParameterType);
                    }
                }
                catch (Exception)
                {
                    // A word that does not convert moves on to the next overload instead of
                    // reporting an error.
                    continue;
                }
                try
                {
                    object result = method.Invoke(target, values);
                    if (method.ReturnType != typeof(void))
                    {
                        output.WriteLine(typeName + "." + methodName + ": " + result);
                    }
                }
                catch (TargetInvocationException e)
                {
                    // The exception thrown inside the method is logged, and the call still counts
                    // as done, so no other overload is tried.
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            // Reached only when no overload matched by name, count and conversion.
            output.WriteLine("No method " + typeName + "." + methodName + " taking " + args.Length + " argument(s)");
        }

        /// <summary>
        /// Compares simple names only, walking up the base chain; `call MonoBehaviour ...`
        /// therefore targets the first enabled script of any kind.
        /// </summary>
        static bool IsNamed(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        static object Convert(string arg, Type type)
        {
            if (type == typeof(string))
            {
                return arg;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, arg, true);
            }
            // ChangeType under the invariant culture handles numbers and "true" or "false" for
            // bool. An empty or non-numeric word throws here, which skips the overload.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }
    }
}
