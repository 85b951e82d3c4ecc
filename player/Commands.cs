using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The typed commands: show, press, wait, pause, resume, back and quit. Every command is
    /// followed by one frame.
    /// </summary>
    public class Commands
    {
        readonly TextWriter output;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one command line; false once the player has ended.</summary>
        public bool Execute(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0) return true;
            string command = words[0].ToLowerInvariant();
            List<string> args = words.Skip(1).ToList();
            switch (command)
            {
                case "show":
                    Show(args.Count > 0 ? string.Join(" ", args) : null);
                    break;
                case "press":
                    Press(args);
                    break;
                case "wait":
                    float seconds;
                    if (args.Count != 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        output.WriteLine("usage: wait <seconds>");
                        return true;
                    }
                    for (int i = 0; i < (int)Math.Round(seconds / Time.FrameTime) && !EngineHost.QuitRequested; i++) EngineHost.Frame();
                    break;
                case "pause":
                    EngineHost.SendToAll("OnApplicationFocus", false);
                    EngineHost.SendToAll("OnApplicationPause", true);
                    break;
                case "resume":
                    EngineHost.SendToAll("OnApplicationPause", false);
                    EngineHost.SendToAll("OnApplicationFocus", true);
                    break;
                case "back":
                    EngineHost.PressKey(KeyCode.Escape);
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + command + " (show, press, wait, pause, resume, back, quit)");
                    return true;
            }
            if (!EngineHost.QuitRequested) EngineHost.Frame();
            if (EngineHost.QuitRequested)
            {
                Quit();
                return false;
            }
            return true;
        }

        public void Quit()
        {
            EngineHost.ApplicationQuit();
            output.WriteLine("quit; uncaught exceptions: " + EngineHost.ExceptionCount);
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line ?? string.Empty)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else { current.Append(ch); any = true; }
            }
            if (any) words.Add(current.ToString());
            return words;
        }

        // ---- show ---------------------------------------------------------------------------

        void Show(string filter)
        {
            foreach (GameObject root in EngineHost.Roots())
                ShowTree(root.transform, 0, filter);
        }

        void ShowTree(Transform t, int depth, string filter)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf || (go.hideFlags & HideFlags.HideInHierarchy) != 0) return;
            string line = new string(' ', depth * 2) + Describe(go);
            if (filter == null || line.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) output.WriteLine(line);
            foreach (Transform child in t) ShowTree(child, depth + 1, filter);
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            sb.Append('[').Append(go.GetInstanceID()).Append("] ").Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Text text) sb.Append(" Text=\"").Append(text.text).Append('"');
                else if (c is Image image)
                    sb.Append(" Image(").Append(image.sprite ? image.sprite.name : "none").Append(image.color == Color.white ? "" : ", " + image.color)
                        .Append(image.enabled ? "" : ", off").Append(')');
                else if (c is Toggle toggle) sb.Append(toggle.isOn ? " Toggle=on" : " Toggle=off");
                else if (c is Button button) sb.Append(button.interactable ? " Button" : " Button(off)");
                else if (c is InputField field) sb.Append(" InputField=\"").Append(field.text).Append('"');
                else if (c is RawImage raw) sb.Append(" RawImage(").Append(raw.texture ? raw.texture.width + "x" + raw.texture.height : "none").Append(')');
                else if (c is MonoBehaviour && c.GetType().Assembly == typeof(SceneClass).Assembly) sb.Append(' ').Append(Values(c));
            }
            return sb.ToString();
        }

        static string Values(Component c)
        {
            var values = new List<string>();
            Type type = c.GetType();
            foreach (MemberInfo m in type.GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                Type valueType = m is FieldInfo f ? f.FieldType : m is PropertyInfo p && p.CanRead && p.GetIndexParameters().Length == 0 ? p.PropertyType : null;
                if (valueType != typeof(int) && valueType != typeof(float) && valueType != typeof(bool) && valueType != typeof(string)) continue;
                if (m.DeclaringType.Assembly != type.Assembly) continue;
                try
                {
                    object value = m is FieldInfo field ? field.GetValue(c) : ((PropertyInfo)m).GetValue(c);
                    values.Add(m.Name + "=" + (value is float fl ? fl.ToString("0.###", CultureInfo.InvariantCulture) : value is string s ? "\"" + s + "\"" : value));
                }
                catch (Exception) { }
            }
            return type.Name + "{" + string.Join(", ", values) + "}";
        }

        // ---- press --------------------------------------------------------------------------

        // Only what a touch reaches: a Button or Toggle, a method that an active Button, Toggle or
        // InputField is wired to, a pointer handler, or the text of an InputField.
        void Press(List<string> args)
        {
            if (args.Count == 0)
            {
                output.WriteLine("usage: press <number|ComponentType> [<Method> [args]]");
                return;
            }
            if (EventSystem.current == null)
            {
                output.WriteLine("input is blocked: no enabled EventSystem");
                return;
            }
            Component preferred;
            GameObject go = Find(args[0], out preferred);
            if (go == null)
            {
                output.WriteLine("no active object " + args[0]);
                return;
            }
            try
            {
                if (args.Count == 1) Click(go);
                else if (args[1] == "text") Type(preferred as InputField ?? go.GetComponent<InputField>(), args.Skip(2).ToList());
                else Call(go, preferred, args[1], args.Skip(2).ToList());
            }
            catch (TargetInvocationException e) { EngineHost.HandleException(e.InnerException); }
        }

        static GameObject Find(string target, out Component preferred)
        {
            preferred = null;
            int id;
            if (int.TryParse(target, out id))
                return EngineHost.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.GetInstanceID() == id);
            preferred = Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.GetType().Name == target);
            return preferred ? preferred.gameObject : null;
        }

        void Click(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            EngineHost.Touch();
            if (button) button.Press();
            else if (toggle) toggle.Press();
            else
            {
                output.WriteLine(go.name + " has no Button or Toggle");
                return;
            }
            output.WriteLine("pressed " + Describe(go));
        }

        void Type(InputField field, List<string> args)
        {
            if (!field || !field.IsActive() || !field.interactable || args.Count != 1)
            {
                output.WriteLine("refused: text is typed into an active InputField, as press <target> text <value>");
                return;
            }
            EngineHost.Touch();
            field.text = args[0];
            output.WriteLine("typed \"" + args[0] + "\" into [" + field.gameObject.GetInstanceID() + "] " + field.name);
        }

        void Call(GameObject go, Component preferred, string member, List<string> args)
        {
            IEnumerable<Component> components = go.GetComponents<Component>();
            if (preferred) components = new[] { preferred }.Concat(components.Where(c => c != preferred));
            foreach (Component c in components)
            {
                Type type = c.GetType();
                MethodInfo method = Pick(type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == member), args.Count);
                if (method == null) continue;
                object[] values;
                try
                {
                    values = method.GetParameters().Select((p, i) => p.ParameterType == typeof(PointerEventData)
                        ? new PointerEventData(EventSystem.current) : Convert(args[Math.Min(i, args.Count - 1)], p.ParameterType)).ToArray();
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
                {
                    output.WriteLine("refused: " + string.Join(" ", args) + " does not convert for " + type.Name + "." + member + " (" + e.Message + ")");
                    return;
                }
                if (!Touchable(c, member, values.Where(v => !(v is PointerEventData)).ToArray()))
                {
                    output.WriteLine("refused: no active button, toggle or input field is wired to " + type.Name + "." + member + "(" + string.Join(", ", args) + "), and it is no touch handler");
                    return;
                }
                EngineHost.Touch();
                object result = method.Invoke(c, values);
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                output.WriteLine("called " + type.Name + "." + member + "(" + string.Join(", ", args) + ") on [" + go.GetInstanceID() + "] " + go.name);
                return;
            }
            output.WriteLine("refused: no public method " + member + " taking " + args.Count + " argument(s) on " + go.name);
        }

        static bool Touchable(Component c, string member, object[] arguments)
        {
            if ((c is IPointerDownHandler && member == "OnPointerDown") || (c is IPointerUpHandler && member == "OnPointerUp")) return true;
            return Object.FindObjectsOfType<Selectable>().Any(s => s.IsActive() && s.interactable &&
                (s is Button b ? b.onClick : s is Toggle t ? t.onValueChanged : s is InputField f ? (UnityEventBase)f.onValueChanged : null)?.Calls(c, member, arguments) == true);
        }

        // A touch comes with its event data, so the overload taking it is preferred.
        static MethodInfo Pick(IEnumerable<MethodInfo> methods, int argCount)
        {
            return methods
                .Where(m => m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == argCount)
                .OrderByDescending(m => m.GetParameters().Any(p => p.ParameterType == typeof(PointerEventData)))
                .FirstOrDefault();
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(bool)) return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
