/*
 * Reads commands from standard input, one per line, after resetting Host with a preferences file
 * name, loading the scene and stepping it once. The first word picks a Host call or a printout.
 * Blank lines are skipped, an unknown word prints the command list, and quit or the end of input
 * ends the loop. Show prints the GameManager's numbers, then each non-empty text that is neither
 * transparent itself nor under a faded canvas group, then each dynamic Rigidbody2D as a firework.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part, as Unity would. Loads the scene and runs its frames under typed
/// commands: wait S, tap X Y, press NAME, drag N, show, quit. The argument "demo" turns on demo mode.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Reset("playerprefs.txt");
        Scene.Load(args.Contains("demo"));
        Host.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "wait": Host.Wait(Number(words[1])); break;
                case "tap": Host.Tap(new Vector2(Number(words[1]), Number(words[2]))); break;
                case "press":
                    if (!Host.Press(words[1])) Console.WriteLine("no active button " + words[1]);
                    break;
                // Drag N shifts the shop list by N whole pages to the left. For example, drag 1 is
                // an x offset of -600, so a positive N moves towards later shop items.
                case "drag": Host.Drag(Scene.shopList, new Vector2(-Number(words[1]) * Scene.PageWidth, 0f)); break;
                case "show": Show(); break;
                case "quit": return;
                default: Console.WriteLine("commands: wait S | tap X Y | press NAME | drag N | show | quit"); break;
            }
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // Hidden behind a faded-out canvas group or not.
    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() != null && t.GetComponent<CanvasGroup>().alpha < 0.01f) return false;
        return true;
    }

    static void Show()
    {
        GameManager game = GameManager.Instance;
        // The level printed is diffLevel plus one, so the first difficulty, at index 0, shows as
        // level 1.
        Console.WriteLine("state " + game.currentState + " | score " + game.score + " | coins " + game.coins + " | lives " + game.lives
            + " | level " + (FireworksManager.Instance.diffLevel + 1) + " | progress " + game.currentProgress + "/" + game.maxProgress + " | highscore " + game.GetHighScore());
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != "" && t.color.a > 0.01f && Visible(t.transform)))
            Console.WriteLine("  text " + text.name + ": " + text.text.Replace("\n", " "));
        foreach (Rigidbody2D body in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  firework {0} x {1:0.00} y {2:0.00} vy {3:0.00}",
                body.GetComponent<Firework>().type, body.transform.position.x, body.transform.position.y, body.velocity.y));
    }
}
