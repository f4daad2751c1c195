// The start: it does what the Unity player and the boot scene do. It sets the screen, the platform and where
// PlayerPrefs are kept, creates the boot scene's objects (Boot), then steps frames through the Unity stand-in
// while it reads commands from standard input, one per line:
//   frames N            run N frames
//   press X Y|PATH      pointer down at a screen point or on an object
//   move X Y|PATH       pointer to a screen point or an object
//   release             pointer up
//   click PATH          press, a frame, release, a frame
//   key NAME N          hold a KeyCode for N frames
//   focus on|off        the app gains or loses focus
//   dump [PATH]         the objects under PATH (default: all roots) with their state
//   quit                end (also at the end of input)
// PATH is a hierarchy path such as Canvas/UILayer/MainView/BtnStart.
// Options: --platform NAME (ClientConfig.PLATFORM, default WINDOWS), --data DIR (PlayerPrefs), --scene game|editor.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using BasicScript;

namespace Example
{
    /// <summary>
    /// Console host: options, boot scene, command loop.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string scene = "game";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--platform")
                    ClientConfig.PLATFORM = (PlatformType)Enum.Parse(typeof(PlatformType), args[i + 1], true);
                else if (args[i] == "--data")
                    Application.persistentDataPath = args[i + 1];
                else if (args[i] == "--scene")
                    scene = args[i + 1];
            }

            if (scene == "editor")
                Boot.EditorScene();
            else
                Boot.GameScene();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Run(line);
            }
        }

        /// <summary>
        /// Runs one command line.
        /// </summary>
        private static void Run(string line)
        {
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Vector2 point;

            switch (cmd)
            {
                case "frames":
                    Engine.Step(int.Parse(arg));
                    break;
                case "press":
                    if (ScreenPoint(arg, out point))
                        Engine.PointerDown(point);
                    break;
                case "move":
                    if (ScreenPoint(arg, out point))
                        Engine.PointerMove(point);
                    break;
                case "release":
                    Engine.PointerUp();
                    break;
                case "click":
                    if (ScreenPoint(arg, out point))
                    {
                        Engine.PointerDown(point);
                        Engine.Step();
                        Engine.PointerUp();
                        Engine.Step();
                    }
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[0], true);
                    Engine.SetKey(key, true);
                    Engine.Step(int.Parse(parts[1]));
                    Engine.SetKey(key, false);
                    break;
                case "focus":
                    Engine.SetFocus(arg == "on");
                    break;
                case "dump":
                    Dump(arg);
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }

        /// <summary>
        /// "X Y" as a screen point, or the screen point of the object at a path: through the canvas camera
        /// for objects under Canvas, else through the main camera.
        /// </summary>
        public static bool ScreenPoint(string arg, out Vector2 point)
        {
            point = Vector2.zero;
            string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                point = new Vector2(x, y);
                return true;
            }

            GameObject go = Find(arg);
            if (go == null)
            {
                Console.WriteLine("no object " + arg);
                return false;
            }
            Camera camera = arg.StartsWith("Canvas/")
                ? GameObject.Find("Canvas").transform.Find("UICamera").GetComponent<Camera>()
                : Camera.main;
            point = camera.WorldToScreenPoint(go.transform.position);
            return true;
        }

        /// <summary>
        /// The object at a hierarchy path, walking from the root objects by name, inactive ones included.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (GameObject root in Engine.Roots)
            {
                if (root.name != names[0])
                    continue;
                Transform t = root.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                    t = t.Find(names[i]);
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Prints the objects under a path (default: all roots) and the GUI labels drawn this frame.
        /// </summary>
        private static void Dump(string path)
        {
            Console.WriteLine("frame " + Time.frameCount + ", time " + F(Time.time));
            if (path.Length > 0)
            {
                GameObject go = Find(path);
                if (go == null)
                    Console.WriteLine("no object " + path);
                else
                    Dump(go.transform, "");
            }
            else
            {
                foreach (GameObject root in Engine.Roots)
                    Dump(root.transform, "");
                foreach (string label in Engine.GuiLabels)
                    Console.WriteLine("GUI \"" + label + "\"");
            }
        }

        /// <summary>
        /// One object per line: name, active state, world position and its components' plain state; then its children.
        /// </summary>
        private static void Dump(Transform t, string indent)
        {
            GameObject go = t.gameObject;
            StringBuilder sb = new StringBuilder();
            sb.Append(indent).Append(go.name).Append(go.activeSelf ? " on " : " off ").Append(V(t.position));

            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null)
                sb.Append(" sprite=").Append(sr.sprite == null ? "-" : sr.sprite.name).Append(" color=").Append(C(sr.color));
            Image image = go.GetComponent<Image>();
            if (image != null)
                sb.Append(" image=").Append(image.sprite == null ? "-" : image.sprite.name).Append(" color=").Append(C(image.color))
                    .Append(" fill=").Append(F(image.fillAmount));
            Text text = go.GetComponent<Text>();
            if (text != null)
                sb.Append(" text=\"").Append(text.text).Append('"');
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null)
                sb.Append(" alpha=").Append(F(group.alpha));
            Light light = go.GetComponent<Light>();
            if (light != null)
                sb.Append(" light=").Append(F(light.intensity));
            foreach (AudioSource audio in go.GetComponents<AudioSource>())
                sb.Append(" audio=").Append(audio.clip == null ? "-" : audio.clip.name).Append(audio.isPlaying ? " playing" : " stopped");
            Camera camera = go.GetComponent<Camera>();
            if (camera != null)
                sb.Append(" camera size=").Append(F(camera.orthographicSize));

            Console.WriteLine(sb.ToString());
            for (int i = 0; i < t.childCount; i++)
                Dump(t.GetChild(i), indent + "  ");
        }

        private static string F(float f)
        {
            return f.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string V(Vector3 v)
        {
            return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
        }

        private static string C(Color c)
        {
            return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
        }
    }
}
