/*
 * Drives one of two registered games from typed commands. Main picks the game from the first
 * argument, loads its first scene, runs two frames and then reads lines until input ends, "quit"
 * is typed or the game asks to quit. Each line goes to Run, which turns it into input on the Host
 * and usually steps one frame. When Run returns true, Report drains the Debug log, counts
 * exceptions and prints the scenes, the player, the live camera and the visible UI. That exception
 * count sets the exit code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yarn.Unity;
using UI = UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part, as Unity's player does it: registers the game's scenes, loads the first, runs
    /// frames and turns typed lines into input, printing the Debug output and what the screen would
    /// show. Exits non-zero if the game logged an exception.
    /// </summary>
    internal static class Program
    {
        private const string Help =
            "  wait <seconds> | step [frames] | key|hold|release <KeyCode> | mouse <dx> <dy> | next (dialogue line)\n" +
            "  action <Name> [x y | value] (to the Player: Move 1 0, Interact, MaskAction, NextMask, ...)\n" +
            "  click|hover|unhover <object> | slide <slider> <value> | look | help | quit";

        /// <summary>
        /// Kept across Report calls: exceptions decides the exit code, and urlsShown indexes the
        /// first opened URL not yet printed, so each URL is printed once.
        /// </summary>
        private static int exceptions, urlsShown;

        private static int Main(string[] args)
        {
            // With no argument the mask game runs; any value other than mask or firstperson exits
            // with 2 before a scene is registered or loaded.
            string game = args.Length > 0 ? args[0] : "mask";
            Host.Reset();
            Host.EchoLog = false;
            bool mask = game == "mask";
            if (!mask && game != "firstperson")
            {
                Console.Error.WriteLine("usage: Example [mask|firstperson]");
                return 2;
            }
            if (mask) MaskScenes.Register();
            else FirstPersonScenes.Register();
            Console.WriteLine($"The {game} game. Commands:\n{Help}");
            SceneManager.LoadScene(mask ? MaskScenes.FirstScene : FirstPersonScenes.FirstScene);
            // The first report comes two frames after the load call, not at once.
            Host.Step(2);
            Report();
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                // With redirected input each command is echoed, so the transcript shows it above
                // its own output; comment lines starting with # are echoed too, then skipped.
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (line.StartsWith('#')) continue;
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "quit") break;
                // Bad numbers, missing words (an index past the end of w) and unknown object names
                // are reported and the loop goes on; any other exception ends the program.
                try
                {
                    if (Run(words)) Report();
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine($"  bad command ({e.Message}); type help");
                }
            }
            Console.WriteLine((Host.QuitRequested ? "The game quit. " : "") + $"{exceptions} exception(s) logged.");
            // 1 when at least one exception was logged, else 0.
            return exceptions > 0 ? 1 : 0;
        }

        /// <summary>Runs one command; false when there is nothing new to show.</summary>
        private static bool Run(string[] w)
        {
            // Word i is read as an invariant-culture float, so "0.5" parses the same everywhere; a
            // missing word gives the fallback, so a bare "wait" waits 1 second.
            float F(int i, float fallback = 0f) => w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : fallback;
            KeyCode Key() => Enum.Parse<KeyCode>(w[1], true);
            // Names may hold spaces: words 1 up to end (exclusive) are joined, so "click Start
            // Button" looks for "Start Button".
            GameObject Named(int end) => GameObject.Find(string.Join(" ", w[1..end])) ?? throw new ArgumentException("no such active object");
            switch (w[0])
            {
                case "wait": Host.Wait(F(1, 1f)); return true;
                // The count is truncated, so "step 2.7" runs 2 frames.
                case "step": Host.Step((int)F(1, 1f)); return true;
                case "look": return true;
                case "key": Host.TapKey(Key()); break;
                case "hold": Host.PressKey(Key()); break;
                case "release": Host.ReleaseKey(Key()); break;
                case "mouse": Host.MoveMouse(F(1), F(2)); break;
                case "action":
                    // Two numbers send a Vector2, one sends a float, none sends null; "action Move
                    // 1 0" sends (1, 0).
                    Host.SendAction(GameObject.FindWithTag("Player") ?? throw new ArgumentException("no Player here"), w[1],
                        w.Length > 3 ? new Vector2(F(2), F(3)) : w.Length > 2 ? F(2) : null);
                    break;
                case "click": Host.Click(Named(w.Length)); break;
                case "hover": Host.PointerEnter(Named(w.Length)); break;
                case "unhover": Host.PointerExit(Named(w.Length)); break;
                // The last word is the value and the words before it name the slider.
                case "slide": (Named(w.Length - 1).GetComponent<UI.Slider>() ?? throw new ArgumentException("not a slider")).value = F(w.Length - 1); break;
                case "next":
                    foreach (DialogueRunner runner in All<DialogueRunner>().Where(r => r.IsDialogueRunning)) runner.RequestNextLine();
                    break;
                // help and unknown commands return false, so no frame runs and nothing is
                // reported.
                case "help": Console.WriteLine(Help); return false;
                default: Console.WriteLine("  unknown command; type help"); return false;
            }
            // Input commands leave the switch and run one frame, so the game has reacted before
            // the report.
            Host.Step();
            return true;
        }

        /// <summary>New Debug lines, then what the screen would show.</summary>
        private static void Report()
        {
            foreach (var (type, message) in Host.Log)
            {
                // Only LogType.Exception counts toward the exit code; errors and warnings are
                // printed but not counted.
                if (type == LogType.Exception) exceptions++;
                Console.WriteLine($"  {(type == LogType.Log ? "log" : type.ToString().ToLowerInvariant())}: {message}");
            }
            Host.ClearLog();
            for (; urlsShown < Host.OpenedUrls.Count; urlsShown++) Console.WriteLine("  opened: " + Host.OpenedUrls[urlsShown]);
            Scene active = SceneManager.GetActiveScene();
            // The active scene is printed in brackets, e.g. "[Game], UI".
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Select(s => s == active ? $"[{s.name}]" : s.name);
            Console.WriteLine($"  scene: {string.Join(", ", scenes)}  t={Time.time:0.00}s");
            GameObject player = GameObject.FindWithTag("Player");
            if (player) Console.WriteLine("  player: " + Describe(player));
            Print("camera", All<CinemachineBrain>().Select(b => b.ActiveVirtualCamera).Where(c => c).Select(c => c.name));
            Print("panels", All<CanvasGroup>().Where(Visible).Select(g => g.name));
            foreach (TMP_Text text in All<TMP_Text>().Where(t => Visible(t) && !string.IsNullOrEmpty(t.text))) Console.WriteLine($"  text {text.name}: {text.text}");
            // A fill is shown only below full, so 0.25 prints as " 25%".
            Print("images", All<UI.Image>().Where(i => Visible(i) && i.sprite).Select(i => $"{i.name}={i.sprite.name}" + (i.fillAmount < 1f ? $" {i.fillAmount * 100f:0}%" : "")));
            if (All<DialogueRunner>().Any(r => r.IsDialogueRunning)) Console.WriteLine("  (dialogue: type next)");
        }

        private static string Describe(GameObject player)
        {
            Vector3 p = player.transform.position;
            string text = $"({p.x:0.00}, {p.y:0.00}, {p.z:0.00})";
            var topDown = player.GetComponent<TopDownPlayer>();
            // A player without TopDownPlayer is shown by position and yaw only.
            if (!topDown) return text + $" facing {player.transform.eulerAngles.y:0}";
            text += $" mask {topDown.MaskList[topDown.CurrentMaskIndex]}{(topDown.UsingMask ? " (worn)" : "")}, essence {topDown.CurrentEssence:0.0}/{topDown.PlayerData.MaxEssence:0}";
            // Only the hitbox's interactable and pickup that exist are listed.
            string reach = string.Join(", ", new Component[] { topDown.Hitbox.interactableObject, topDown.Hitbox.pickup }.Where(c => c).Select(c => c.name));
            if (reach.Length > 0) text += $"; in reach: {reach}";
            var carried = InventoryManager.instance ? InventoryManager.instance.inventory.currentObjects.Select(i => i.ItemName) : Enumerable.Empty<string>();
            return text + "; carrying: " + (carried.Any() ? string.Join(", ", carried) : "nothing");
        }

        private static void Print(string label, IEnumerable<string> items)
        {
            if (items.Any()) Console.WriteLine($"  {label}: {string.Join(", ", items)}");
        }

        private static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);

        /// <summary>Active, enabled, and not under a canvas group faded to zero.</summary>
        private static bool Visible(Component c)
        {
            if (!c.gameObject.activeInHierarchy || c is Behaviour b && !b.enabled) return false;
            // Each ancestor, and the object itself, is checked; only an enabled group at alpha 0
            // or less hides it, so a group at 0.3 still counts as visible.
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && g.alpha <= 0f) return false;
            return true;
        }
    }
}
