// The host's command reader: turns each typed command into what a player or the inspector would
// do, and steps frames on the clock (in real time when the program runs, at once in tests).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Commands from Exec run inside Engine.Invoke, and frames advance only through Frame. A "wait"
    /// command only sets _waitUntil, and Busy stays true until engine time reaches it, so callers
    /// keep calling Frame and hold back the next command until then.
    /// </summary>
    public class Runner
    {
        /// <summary>
        /// Fixed step for every frame, so engine time advances by exactly one thirtieth of a second
        /// per Frame, and "wait 1" spans about 30 frames.
        /// </summary>
        const float Dt = 1f / 30f;
        /// <summary>
        /// Used by Inspect and SetField so that private as well as public instance members are
        /// found by reflection.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        readonly bool _realTime;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        /// <summary>
        /// Target end of the next frame, in milliseconds since the stopwatch started. It is raised
        /// by a fixed amount each frame rather than reset from the clock, so a late frame is made
        /// up by a shorter or skipped sleep on the next one instead of drifting.
        /// </summary>
        double _next;
        /// <summary>
        /// Engine time at which the last "wait" ends; it starts at 0, so Busy is false before any
        /// wait.
        /// </summary>
        float _waitUntil;
        bool _quit;

        public Runner(bool realTime = false)
        {
            _realTime = realTime;
            // The scenes are registered here, before the first Frame can run.
            Scenes.Start();
        }

        /// <summary>
        /// The half-step margin absorbs float rounding: after "wait 1" at time 2, Busy turns false
        /// once Time.time passes about 2.983, so on the frame landing near 3 rather than one frame
        /// later when the sum of steps comes out a little under 3.
        /// </summary>
        public bool Busy => Time.time < _waitUntil - Dt / 2;
        public bool Done => _quit || Application.isQuitting;

        /// <summary>Runs the commands one after another, each to its end (tests).</summary>
        public void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                // A command without a wait leaves Busy false, so the next command runs without any
                // frame stepped in between.
                Exec(command);
                while (Busy && !Done) Frame();
            }
        }

        public void Frame()
        {
            // The engine is stepped in both modes; only real-time mode then sleeps to keep 30
            // frames a second.
            Engine.Step(Dt);
            if (!_realTime) return;
            _next += Dt * 1000;
            var wait = _next - _clock.Elapsed.TotalMilliseconds;
            // The sleep is truncated to whole milliseconds, e.g. 33.3 becomes 33; a frame already
            // past its target does not sleep.
            if (wait > 0) System.Threading.Thread.Sleep((int)wait);
        }

        public void Exec(string line)
        {
            // Splits on whitespace but keeps a double-quoted run as one argument without its
            // quotes: `slide "Music Volume" 0.5` gives "slide", "Music Volume", "0.5".
            var args = Regex.Matches(line.Trim(), "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (args.Length == 0) return;
            // Click takes everything after the command word joined by single spaces, so a
            // multi-word button name works with or without quotes.
            var rest = string.Join(" ", args.Skip(1));
            try
            {
                Engine.Invoke(() =>
                {
                    switch (args[0])
                    {
                        case "click": Click(rest); break;
                        // A missing argument makes args[1] throw IndexOutOfRangeException, which
                        // is reported below as "missing argument".
                        case "key": Input.PressKey(Key(args[1])); break;
                        case "swipe": Swipe(args[1]); break;
                        // Tap presses and releases the pointer at the same screen point Swipe
                        // starts from, with no movement in between.
                        case "tap": Input.SetPointer(new Vector3(400, 300), true); Input.SetPointer(new Vector3(400, 300), false); break;
                        case "slide": Find<Slider>(args[1]).value = float.Parse(args[2], CultureInfo.InvariantCulture); break;
                        // Any value other than "on" turns the toggle off.
                        case "toggle": Find<Toggle>(args[1]).isOn = args[2] == "on"; break;
                        case "drag": Drag(args[1], float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture)); break;
                        case "inspect": Inspect(args[1], args[2]); break;
                        case "set": SetField(args[1], args[2], args[3]); break;
                        // Measured from the current engine time; nothing blocks here, Busy reports
                        // the wait to the caller.
                        case "wait": _waitUntil = Time.time + float.Parse(args[1], CultureInfo.InvariantCulture); break;
                        case "look": Console.Write(Look()); break;
                        case "quit": _quit = true; break;
                        default: throw new InvalidOperationException("unknown command");
                    }
                });
            }
            catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // Only these four exception types are turned into a "cannot ..." line; any other
                // exception propagates out of Exec.
                Console.WriteLine("cannot " + line.Trim() + ": " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
            }
        }

        /// <summary>
        /// "stand" is the only name here not mapped to an arrow key.
        /// </summary>
        static KeyCode Key(string name) => name switch
        {
            "left" => KeyCode.LeftArrow, "right" => KeyCode.RightArrow, "up" => KeyCode.UpArrow,
            "down" => KeyCode.DownArrow, "stand" => KeyCode.RightShift,
            _ => throw new ArgumentException("no such key")
        };

        static void Swipe(string dir)
        {
            var from = new Vector3(400, 300);
            var by = dir switch
            {
                "up" => new Vector3(0, 200), "down" => new Vector3(0, -200), "left" => new Vector3(-200, 0),
                "right" => new Vector3(200, 0), _ => throw new ArgumentException("no such direction")
            };
            Input.SetPointer(from, true);
            // The press happens at the centre point and the release 200 units away in the chosen
            // direction, with nothing between them.
            Input.SetPointer(from + by, false);
        }

        /// <summary>
        /// Empty when the component has no TextMeshProUGUI in its children, so unlabelled controls
        /// are matched by object name only.
        /// </summary>
        static string Label(Component c) => c.GetComponentInChildren<TextMeshProUGUI>()?.text ?? "";

        /// <summary>The newest live, active component of type T whose object (or its label) has that name.</summary>
        static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name || Label(c) == name)
            ?? throw new InvalidOperationException("no active " + typeof(T).Name + " named " + name);

        static void Click(string name)
        {
            var button = Find<Button>(name);
            // A locked button reports an error instead of firing, and onClick is invoked directly
            // rather than through pointer events.
            if (!button.interactable) throw new InvalidOperationException("the button is not interactable");
            button.onClick.Invoke();
        }

        static void Drag(string name, float x, float y)
        {
            var target = Find<Transform>(name);
            // The same event data at (x, y) is sent as begin, drag and end to every MonoBehaviour
            // on the target, in component order. The resulting position is then printed.
            var data = new PointerEventData { position = new Vector2(x, y) };
            foreach (var h in target.GetComponents<MonoBehaviour>())
            {
                (h as IBeginDragHandler)?.OnBeginDrag(data);
                (h as IDragHandler)?.OnDrag(data);
                (h as IEndDragHandler)?.OnEndDrag(data);
            }
            Console.WriteLine(name + " at " + target.position);
        }

        /// <summary>An Odin [Button] method, by its label or "Group/label".</summary>
        static void Inspect(string name, string label)
        {
            var go = Find<Transform>(name).gameObject;
            foreach (var c in go.GetComponents<MonoBehaviour>())
                foreach (var m in c.GetType().GetMethods(All))
                {
                    var b = m.GetCustomAttribute<ButtonAttribute>();
                    var g = m.GetCustomAttribute<ButtonGroupAttribute>();
                    // A method matches by its plain label or by "GroupID/label" when it also
                    // carries a ButtonGroup attribute. The first match across components is
                    // invoked with no arguments, and the search stops there.
                    if (b != null && (b.Name == label || g != null && g.GroupID + "/" + b.Name == label))
                    {
                        m.Invoke(c, null);
                        return;
                    }
                }
            throw new InvalidOperationException("no inspector button " + label);
        }

        /// <summary>An inspector edit: sets the field, then calls its [OnValueChanged] method.</summary>
        static void SetField(string name, string field, string value)
        {
            foreach (var c in Find<Transform>(name).GetComponents<MonoBehaviour>())
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    // DeclaredOnly while walking up the base types finds private fields declared
                    // in base classes; the most derived declaration wins.
                    var f = t.GetField(field, All | BindingFlags.DeclaredOnly);
                    if (f == null) continue;
                    // For enums, '|' becomes ',' so flag sets can be typed as "A|B". Other types
                    // are converted with invariant culture, e.g. "1.5" to a float.
                    f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value.Replace('|', ','))
                        : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
                    var changed = f.GetCustomAttribute<OnValueChangedAttribute>();
                    // The callback is looked up by name on the type that declares the field and is
                    // invoked with no arguments.
                    if (changed != null) t.GetMethod(changed.MethodName, All).Invoke(c, null);
                    return;
                }
            throw new InvalidOperationException("no field " + field);
        }

        /// <summary>What the screen would show: active texts, images, controls and live characters.</summary>
        public static string Look()
        {
            var s = new System.Text.StringBuilder();
            // Sections come out in a fixed order: texts, images, buttons, sliders, toggles,
            // characters. Empty texts are skipped.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.text != ""))
                s.AppendLine("text " + t.name + ": " + t.text);
            // An image is listed only when it has a sprite, a partial fill or a non-white tint;
            // fill is shown with up to two decimals, e.g. 0.333 as "0.33".
            foreach (var i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite != null || i.fillAmount < 1 || i.color != Color.white))
                s.AppendLine("image " + i.name + ":" + (i.sprite != null ? " " + i.sprite.name : "") + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "")
                    + (i.color != Color.white ? " colour " + i.color : ""));
            foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
                s.AppendLine("button " + b.name + (Label(b) != "" ? " [" + Label(b) + "]" : "") + (b.interactable ? "" : " (locked)"));
            foreach (var sl in UnityEngine.Object.FindObjectsOfType<Slider>())
                s.AppendLine("slider " + sl.name + ": " + sl.value.ToString(CultureInfo.InvariantCulture));
            foreach (var tg in UnityEngine.Object.FindObjectsOfType<Toggle>())
                s.AppendLine("toggle " + tg.name + ": " + (tg.isOn ? "on" : "off"));
            foreach (var c in UnityEngine.Object.FindObjectsOfType<Character>().Where(c => c.Alive))
            {
                // Only mummies and scorpions get a colour word, e.g. "mummy red row 2 col 3";
                // other characters print just type and position.
                var red = (c as Mummy)?.IsRed ?? (c as Scorpion)?.IsRed;
                s.AppendLine(c.GetType().Name.ToLowerInvariant() + (red == null ? "" : red.Value ? " red" : " white") + " row " + c.Row + " col " + c.Col);
            }
            return s.ToString();
        }
    }
}
