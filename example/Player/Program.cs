/*
 * Runs the player without a window. It registers the scenes and loads scene 0. A background thread
 * then queues every stdin line, while the main thread calls Engine.RunFor with 1/60 s whenever no
 * line is waiting. Each queued line is split on spaces and handed to Run. Run either acts on the
 * engine directly or resolves a scene path with Find and performs a pointer or text action on that
 * object. A failing command is printed and the loop goes on; quit, or the end of input once the
 * queue is drained, ends it.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;

/// <summary>
/// Loads scene 0 and runs frames; commands typed on stdin are run in order between frames:
/// wait S, click PATH, press PATH S, drag PATH DX DY, type PATH TEXT, key NAME, login USER PASS, show, quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Scenes.Register binds indices 0 and 1 to their builders, and that has to happen before
        // LoadScene asks for index 0.
        Scenes.Register();
        Engine.LoadScene(0);
        var lines = new BlockingCollection<string>();
        // A background thread does not keep the process alive after Main returns, even while it is
        // blocked in ReadLine.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            // After CompleteAdding, IsCompleted turns true once the queue is empty, which ends the
            // main loop.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            string line;
            // TryTake without a timeout returns at once, so frames keep running while stdin is
            // idle.
            if (!lines.TryTake(out line))
            {
                Engine.RunFor(1 / 60f);
                continue;
            }
            // RemoveEmptyEntries drops the empty pieces left by repeated spaces, and a blank line
            // yields an empty array.
            var a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
                continue;
            if (a[0] == "quit")
                break;
            try
            {
                // A missing argument throws IndexOutOfRangeException and a bad number throws
                // FormatException; both reach the catch below.
                Run(a);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + line + ": " + e.Message);
            }
        }
    }

    static void Run(string[] a)
    {
        // Commands that take no target path are handled here; every other command needs a[1] as a
        // path.
        switch (a[0])
        {
            case "wait":
                Engine.RunFor(Num(a[1]));
                return;
            case "key":
                // Parsing ignores case, so "space" matches KeyCode.Space.
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                return;
            case "show":
                Console.Write(Engine.Show());
                return;
            case "login":
                var status = Find("/Canvas/Login/Status").GetComponent<TextMeshProUGUI>();
                Engine.Type(Find("/Canvas/Login/UserName"), a[1]);
                Engine.Type(Find("/Canvas/Login/Password"), a[2]);
                Engine.Click(Find("/Canvas/Login/SignIn"));
                // Waits, with 10 as the limit, until the status label no longer shows the
                // in-progress text that LoginWebView.signIn sets.
                Engine.RunUntil(() => status.text != "登录中...", 10);
                Console.WriteLine(status.text);
                return;
        }
        var go = Find(a[1]);
        switch (a[0])
        {
            case "click":
                Engine.Click(go);
                break;
            case "press":
                Engine.Press(go, Num(a[2]));
                break;
            case "drag":
                Engine.Drag(go, Num(a[2]), Num(a[3]));
                break;
            case "type":
                // The remaining words are rejoined with single spaces, so "type /A hello   world"
                // types "hello world".
                Engine.Type(go, string.Join(" ", a.Skip(2)));
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    static GameObject Find(string path)
    {
        var go = Engine.Find(path);
        if (go == null)
            throw new ArgumentException("nothing at " + path);
        return go;
    }

    static float Num(string s)
    {
        // InvariantCulture makes "0.5" parse the same way under any system locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
