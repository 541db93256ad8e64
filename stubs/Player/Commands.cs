// Stand-in for the Unity player: the input of a device (taps, keys, fingers, leaving the app) and what its screen shows, as text commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    private static readonly Vector2 Centre = new Vector2(960, 540);
    private const int Steps = 5;

    public const string Usage = "commands: tap PATH [X Y] | wait SECONDS | key NAME | drag DX DY | pinch RATIO | twist DEGREES | pause | resume | show | quit";

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        try
        {
            switch (words[0])
            {
                case "tap":
                    Tap(words.Skip(1).ToArray());
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "key":
                    Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    Engine.RunFrame();
                    break;
                case "drag":
                    Move(i => new[] { Centre + new Vector2(Number(words[1]) * i / Steps, Number(words[2]) * i / Steps) });
                    break;
                case "pinch":
                    Move(i => Pair(100 * (1 + (Number(words[1]) - 1) * i / Steps), 0));
                    break;
                case "twist":
                    Move(i => Pair(100, Number(words[1]) * i / Steps));
                    break;
                case "pause":
                    Engine.SendToAll("OnApplicationFocus", false);
                    Engine.SendToAll("OnApplicationPause", true);
                    break;
                case "resume":
                    Engine.SendToAll("OnApplicationPause", false);
                    Engine.SendToAll("OnApplicationFocus", true);
                    Engine.RunFrame();
                    break;
                case "show":
                    foreach (var shown in Shown())
                    {
                        Console.WriteLine(shown);
                    }
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine(Usage);
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A pointer click on the object at the path; the last two words, when they are numbers, are the screen point.
    /// </summary>
    private static void Tap(string[] words)
    {
        var position = Centre;
        if (words.Length > 2 && float.TryParse(words[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
        {
            position = new Vector2(x, y);
            words = words.Take(words.Length - 2).ToArray();
        }
        var path = string.Join(" ", words);
        // The target is picked by its path, where on a device the event system picks whatever lies
        // under the touch point; the X Y point, the screen centre by default, plays no part in
        // choosing it.
        var target = Find(path);
        if (target == null)
        {
            Console.WriteLine("no active object at " + path);
            return;
        }
        Engine.Click(target, position);
        Engine.RunFrame();
    }

    /// <summary>
    /// The active object at "Root/Child/…", where "Name#N" is the N-th active sibling of that name.
    /// </summary>
    public static GameObject Find(string path)
    {
        IEnumerable<Transform> level = Engine.Roots.Select(root => root.transform);
        Transform found = null;
        foreach (var part in path.Split('/'))
        {
            var name = part;
            int index = 1;
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index))
            {
                name = part.Substring(0, hash);
            }
            found = level.Where(t => t.gameObject.activeSelf && t.name == name).Skip(index - 1).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            level = Children(found);
        }
        return found.gameObject;
    }

    /// <summary>
    /// What the screen shows: each visible Text as "PATH: text", each image with a sprite as "PATH: [sprite]", each mesh
    /// with its position and material, buttons that are not interactable, the sounds playing.
    /// </summary>
    public static List<string> Shown()
    {
        var lines = new List<string>();
        Walk(Engine.Roots.Select(root => root.transform), "", 1f, lines);
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying && source.clip != null)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "sound: {0}{1}, volume {2}",
                    source.clip.name, source.loop ? " (loop)" : "", source.volume));
            }
        }
        return lines;
    }

    private static void Walk(IEnumerable<Transform> level, string parentPath, float alpha, List<string> lines)
    {
        var seen = new Dictionary<string, int>();
        // Unlike Unity's renderer, this listing hides a Text or Image only when its object is
        // inactive or a CanvasGroup above it brings the alpha to zero; a disabled component or a
        // transparent colour still gets a line, and meshes are listed at any alpha.
        foreach (var t in level.Where(t => t.gameObject.activeSelf))
        {
            seen[t.name] = seen.TryGetValue(t.name, out var count) ? count + 1 : 1;
            var path = parentPath + t.name + (seen[t.name] > 1 ? "#" + seen[t.name] : "");
            var group = t.GetComponent<CanvasGroup>();
            float shownAlpha = group != null ? alpha * group.alpha : alpha;
            var text = t.GetComponent<Text>();
            if (text != null && shownAlpha > 0 && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(path + ": " + text.text.Replace("\n", "\\n"));
            }
            var image = t.GetComponent<Image>();
            if (image != null && shownAlpha > 0 && image.sprite != null)
            {
                lines.Add(path + ": [" + image.sprite.name + "]");
            }
            var mesh = t.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                var position = t.position;
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}: mesh at ({1:0.#}, {2:0.#}, {3:0.#}) [{4}]",
                    path, position.x, position.y, position.z, mesh.material != null ? mesh.material.name : ""));
            }
            var button = t.GetComponent<Button>();
            if (button != null && !button.interactable)
            {
                lines.Add(path + " (not interactable)");
            }
            Walk(Children(t), path + "/", shownAlpha, lines);
        }
    }

    private static IEnumerable<Transform> Children(Transform parent)
    {
        foreach (Transform child in parent)
        {
            yield return child;
        }
    }

    private static Vector2[] Pair(float distance, float degrees)
    {
        float radians = degrees * (float)Math.PI / 180f;
        var offset = new Vector2(distance * (float)Math.Cos(radians), distance * (float)Math.Sin(radians));
        return new[] { Centre + offset, Centre - offset };
    }

    /// <summary>
    /// Fingers put down, moved over a few frames and lifted.
    /// </summary>
    private static void Move(Func<int, Vector2[]> fingersAt)
    {
        // On a device a gesture lasts as many frames as the fingers take; here it is always six
        // frames with touches (i from 0 to 5, so "drag 100 0" moves 20 per frame) and then one
        // frame with none.
        for (int i = 0; i <= Steps; i++)
        {
            Engine.SetTouches(fingersAt(i));
            Engine.RunFrame();
        }
        Engine.SetTouches();
        Engine.RunFrame();
    }
}
