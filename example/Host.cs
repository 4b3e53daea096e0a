// The engine's part that a person drives: runs frames and carries out typed commands on the
// active scene's objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

public class Host
{
    /// <summary>
    /// One frame is 0.02 s, so one second of game time is 50 frames; every command that changes
    /// state ends by running one frame.
    /// </summary>
    public const float FRAME_TIME = 0.02f;

    /// <summary>False in tests: frames then run back to back.</summary>
    public bool realTime = true;

    public void RunFrames(float seconds)
    {
        // Frame count is round(seconds / 0.02), but at least 1: "wait 1" runs 50 frames and "wait
        // 0.005" rounds to 0 and still runs 1.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FRAME_TIME)); i++)
        {
            // The engine always advances by the fixed step, so game time is the same with or
            // without sleeping; `realTime` only paces the wall clock.
            EngineHost.Frame(FRAME_TIME);
            if (realTime)
                Thread.Sleep((int)(FRAME_TIME * 1000));
        }
    }

    /// <summary>Any object of the scene with that name, the active ones first.</summary>
    public static GameObject Find(string name)
    {
        // `OrderBy` keeps scene order among equals, so the first active match wins and an inactive
        // one is returned only when no active one exists. A missing name throws
        // `ArgumentException`, whose message the command loop in `Program` prints.
        return EngineHost.SceneObjects().Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault()
            ?? throw new ArgumentException("no object named " + name);
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public string Execute(string line)
    {
        // At most three parts, so the last keeps its inner spaces: "type UserName a b" gives
        // "type", "UserName" and "a b".
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line prints nothing and runs no frame.
        if (parts.Length == 0)
            return string.Empty;
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        string rest = parts.Length > 2 ? parts[2] : string.Empty;
        switch (parts[0])
        {
            case "show":
                return Show();
            case "type":
                Find(arg).GetComponent<InputField>().text = rest;
                break;
            case "click":
                var button = Find(arg).GetComponent<Button>();
                // A hidden or non-interactable button is refused with a message, and no frame
                // runs.
                if (!button.gameObject.activeInHierarchy || !button.interactable)
                    return arg + " cannot be clicked now";
                button.onClick.Invoke();
                break;
            case "toggle":
                // Any text other than exactly "on", including none, switches the toggle off.
                Find(arg).GetComponent<Toggle>().isOn = rest == "on";
                break;
            case "choose":
                // A non-numeric index throws `FormatException`; the command loop prints its
                // message.
                Find(arg).GetComponent<Dropdown>().value = int.Parse(rest);
                break;
            case "key":
                // The key name is matched ignoring case; an unknown name throws
                // `ArgumentException`.
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "tap":
                EngineHost.Tap(Find(arg));
                break;
            case "track":
            case "lose":
                // Both commands share this lookup; the command word alone decides whether the
                // target enters or leaves the camera view.
                var target = UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(t => t.TrackableName == arg)
                    ?? throw new ArgumentException("no target named " + arg);
                target.SetInCameraView(parts[0] == "track");
                break;
            case "wait":
                // The invariant culture makes "0.5" parse whatever the machine's locale. It
                // returns at once, so no extra frame is added after the wait.
                RunFrames(float.Parse(arg, CultureInfo.InvariantCulture));
                return string.Empty;
            case "pause":
            case "resume":
                EngineHost.ApplicationPause(parts[0] == "pause");
                break;
            case "scene":
                SceneManager.LoadScene(arg);
                break;
            default:
                // Unknown words print the usage. "quit" is listed, but the command loop stops on
                // it before `Execute` is reached.
                return "commands: show, type OBJ TEXT, click OBJ, toggle OBJ on|off, choose OBJ INDEX, key KEYCODE, "
                    + "tap OBJ, track TARGET, lose TARGET, wait SECONDS, pause, resume, scene NAME, quit";
        }
        // Runs one frame after each handled command, so listeners, new values and a loaded scene
        // have taken effect before the next command or `show`.
        RunFrames(FRAME_TIME);
        return string.Empty;
    }

    /// <summary>The active scene: each active object with what a person would see of it.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + EngineHost.activeScene + ", orientation " + Screen.orientation);
        // Only root objects start a walk; `ShowTree` reaches their children.
        foreach (var go in EngineHost.SceneObjects().Where(g => g.transform.parent == null))
            ShowTree(go.transform, 0, sb);
        // Drops the newline after the last object.
        return sb.ToString().TrimEnd();
    }

    static void ShowTree(Transform t, int depth, StringBuilder sb)
    {
        var go = t.gameObject;
        // An inactive object is skipped together with its whole subtree.
        if (!go.activeInHierarchy)
            return;
        var items = new List<string>();
        // Each component adds at most one item, from the first case that matches, in the order the
        // components sit on the object.
        foreach (var c in go.GetComponents())
        {
            switch (c)
            {
                // Disabled or empty texts are left out; the position is printed only when it is
                // off the horizontal centre.
                case Text text when text.enabled && text.text.Length > 0:
                    items.Add("text \"" + text.text + "\"" + (text.rectTransform.anchoredPosition.x != 0 ? " at " + text.rectTransform.anchoredPosition : ""));
                    break;
                case InputField input: items.Add("input \"" + input.text + "\""); break;
                case Toggle toggle: items.Add("toggle " + (toggle.isOn ? "on" : "off")); break;
                case Dropdown dropdown: items.Add("options [" + string.Join(", ", dropdown.options.Select(o => o.text)) + "] value " + dropdown.value); break;
                case Image image when image.sprite != null: items.Add("sprite " + image.sprite.name + " size " + image.rectTransform.sizeDelta); break;
                // A button is mentioned only when it cannot be clicked.
                case Button button when !button.interactable: items.Add("not interactable"); break;
                case Animator animator when animator.currentState != null: items.Add("animation " + animator.currentState); break;
                case CanvasGroup group: items.Add("alpha " + group.alpha); break;
                case TrackableBehaviour trackable: items.Add("target " + trackable.TrackableName + " " + trackable.CurrentStatus); break;
                case NetworkVideoPlaybackBehaviour video:
                    items.Add("video " + video.currentState + (video.videoPlayer != null ? " at " + video.videoPlayer.GetCurrentPosition().ToString("F2") + " s" : "")
                        + " scale " + video.transform.localScale);
                    break;
                case VideoPlayer player when player.url.Length > 0:
                    items.Add("player " + player.url + (player.isPlaying ? " playing" : " paused") + " at " + player.time.ToString("F2") + " s");
                    break;
            }
        }
        // Indents two spaces per depth, then prints the name and any items after a colon.
        sb.AppendLine(new string(' ', depth * 2) + go.name + (items.Count > 0 ? ": " + string.Join(", ", items) : ""));
        foreach (Transform child in t)
            ShowTree(child, depth + 1, sb);
    }
}
