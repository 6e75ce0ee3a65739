// The start: does the host's part, what the scene and the engine's player would do. It creates the
// scene's Universe object, sets the serialized settings the scene holds, then runs frames in real
// time with the device console on standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const float FrameSeconds = 1f / 30f;

    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server")
                server = args[i + 1];
        }

        // The scene's camera (the app's code reads Camera.main).
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject universe = new GameObject("Universe");
        universe.AddComponent<Universe>();
        SetSerialized(Manager<WebService>.Instance, "server", server);
        SetPageAddresses(server);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;

            // A command may run frames itself (wait), so the next frame counts from after it.
            string command;
            while (lines.TryTake(out command))
            {
                if (!DeviceConsole.Execute(command))
                    return 0;
                last = clock.Elapsed.TotalSeconds;
            }

            double sleep = FrameSeconds - (clock.Elapsed.TotalSeconds - now);
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
    }

    // The web pages the app links to (WebCallManager's fields), served under the server address.
    public static void SetPageAddresses(string server)
    {
        WebCallManager web = Manager<WebCallManager>.Instance;
        web.frontPage = server + "/";
        web.privacyPolicy = server + "/privacy";
        web.privacyPolicy_what = server + "/privacy#what";
        web.privacyPolicy_why = server + "/privacy#why";
        web.privacyPolicy_whom = server + "/privacy#whom";
        web.privacyPolicy_contact = server + "/privacy#contact";
    }

    // The scene holds serialized values on its components; this sets one by its field name.
    private static void SetSerialized(object component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
