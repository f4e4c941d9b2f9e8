/*
 * Runs the game from the console. Main starts the Runner, with a PlayerPrefs file if the program
 * is given --prefs PATH, then reads one command per line. Run turns each command's words into a
 * call on Runner or Screen and returns an error or usage text to print, or null when there is
 * nothing to say.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the levels on the engine's stand-in, starts at the loader and reads commands
/// from standard input, one a line, until the input ends.
/// </summary>
public static class Program
{
    /// <summary>
    /// Usage text, printed at start and returned for unknown or malformed commands.
    /// </summary>
    private const string Commands = "commands: wait SECONDS | tap NAME | call NAME METHOD [ARG] | swipe left|right|up|down | key K | answer yes|no | screen W H | state";

    public static void Main(string[] args)
    {
        // Only exactly two arguments of the form --prefs PATH set the prefs file; anything else
        // keeps the default.
        Runner.Start(args.Length == 2 && args[0] == "--prefs" ? args[1] : null);
        Console.WriteLine(Commands);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped, so command files can carry
            // comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // When input comes from a file or pipe, each command is echoed, so the output reads as
            // a transcript.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            string error = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (error != null) Console.WriteLine(error);
        }
    }

    private static string Run(string[] words)
    {
        try
        {
            // Cases read their words by index, so a missing word throws IndexOutOfRangeException,
            // which the filter below turns into a message.
            switch (words[0])
            {
                case "wait":
                    Runner.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return null;
                case "tap":
                    return Runner.Tap(words[1]);
                case "call":
                    return Runner.Call(words[1], words[2], words.Length > 3 ? words[3] : null);
                case "swipe":
                    if (Array.IndexOf(new[] { "left", "right", "up", "down" }, words[1]) < 0) return Commands;
                    Runner.Swipe(words[1]);
                    return null;
                case "key":
                    // The key name is matched ignoring case against KeyCode, so "space" and
                    // "Space" both work.
                    Runner.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    return null;
                case "answer":
                    // Any word other than yes counts as no.
                    return Runner.Answer(words[1] == "yes");
                case "screen":
                    Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), true);
                    return "screen " + Screen.width + "x" + Screen.height;
                case "state":
                    Console.WriteLine(Runner.State());
                    return null;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
        {
            // Only these parse and argument errors become messages. Any other exception escapes
            // Run and ends the program.
            return e.Message + "; " + Commands;
        }
        // Reached for any unknown command word.
        return Commands;
    }
}
