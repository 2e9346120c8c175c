// Stand-in for the player's hands and eyes on the device (the host's part, not rebuilt): the start's commands,
// one a line, each run between two frames: `screen [PATH]`, `tap PATH`, `hold PATH` (the finger stays down),
// `lift`, `drag PATH PATH` (or `drag PATH F`: along the object, e.g. a slider, to F of its width), `type PATH TEXT`,
// `wait N`, `quit`. The touches and the screen are the engine stand-in's (UnityEngine/Core/TouchScreen.cs).
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class Commands
    {
        const string Usage = "commands: screen [PATH], tap PATH, hold PATH, lift, drag PATH PATH, drag PATH F, type PATH TEXT, wait N, quit";

        /// <summary>Runs one command, writing what it shows; returns the frames to run before the next command.</summary>
        public static int Run(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return 0;
            output.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            GameObject go, other;
            switch (verb)
            {
                case "screen":
                    if (rest.Length == 0) output.Write(TouchScreen.Describe());
                    else if ((go = Find(rest, output)) != null) output.Write(TouchScreen.Describe(go));
                    return 0;
                case "tap":
                    if ((go = Find(rest, output)) != null) TouchScreen.Tap(go);
                    return 0;
                case "hold":
                    if ((go = Find(rest, output)) != null) TouchScreen.Hold(go);
                    return 0;
                case "lift":
                    TouchScreen.Lift();
                    return 0;
                case "drag":
                    // Names may hold spaces: the split where both sides are objects.
                    for (int i = rest.IndexOf(' '); i > 0; i = rest.IndexOf(' ', i + 1))
                    {
                        go = TouchScreen.Find(rest.Substring(0, i));
                        other = go != null ? TouchScreen.Find(rest.Substring(i + 1)) : null;
                        if (other != null) { TouchScreen.Drag(go, other); return 0; }
                    }
                    // "drag PATH F": along the object to the point F of its width (0 its left end, 1 its right).
                    int last = rest.LastIndexOf(' ');
                    float along;
                    if (last > 0 && float.TryParse(rest.Substring(last + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out along)
                        && (go = TouchScreen.Find(rest.Substring(0, last))) != null && go.transform is RectTransform)
                    {
                        TouchScreen.Drag(go, along);
                        return 0;
                    }
                    output.WriteLine("no two active objects in: " + rest);
                    return 0;
                case "type":
                    for (int i = rest.IndexOf(' '); i > 0; i = rest.IndexOf(' ', i + 1))
                    {
                        go = TouchScreen.Find(rest.Substring(0, i));
                        InputField field = go != null ? go.GetComponent<InputField>() : null;
                        if (field != null) { TouchScreen.Type(field, rest.Substring(i + 1)); return 0; }
                    }
                    output.WriteLine("no active input field in: " + rest);
                    return 0;
                case "wait":
                    int frames;
                    if (int.TryParse(rest, out frames) && frames >= 0) return frames;
                    output.WriteLine("wait N: N frames");
                    return 0;
                case "quit":
                    Application.Quit();
                    return 0;
                default:
                    output.WriteLine(Usage);
                    return 0;
            }
        }

        static GameObject Find(string path, TextWriter output)
        {
            GameObject go = TouchScreen.Find(path);
            if (go == null) output.WriteLine("no active object at " + path);
            return go;
        }
    }
}
