using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FenraLio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Helpers {
    /// <summary>Fresh settings, as the program starts with when it has no settings file.</summary>
    public static void FreshSettings() {
        if (Directory.Exists(Settings.Dir)) Directory.Delete(Settings.Dir, true);
        Engine.S = Settings.Load();
    }

    /// <summary>A user's click: raises the control's Click as the mouse does.</summary>
    public static void Click(Control c) {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
    }

    public static void KeyDown(Control c, Keys keyData) {
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(keyData) });
    }

    public static IEnumerable<Control> All(Control root) {
        foreach (Control c in root.Controls) {
            yield return c;
            foreach (var d in All(c)) yield return d;
        }
    }

    public static T Find<T>(Control root, Func<T, bool> match) where T : Control {
        return All(root).OfType<T>().First(match);
    }
}

/// <summary>The user32 stand-in's test entry points and its output (USER32_STUB_LOG).</summary>
static class Stub {
    [DllImport("user32.dll")] public static extern int StubKey(uint vk, int down);
    [DllImport("user32.dll")] public static extern void StubWindow(string cls, int pid);

    static string LogFile { get { return Environment.GetEnvironmentVariable("USER32_STUB_LOG"); } }

    public static void ClearLog() { File.WriteAllText(LogFile, ""); }

    public static string[] Sent() {
        return File.ReadAllLines(LogFile).Where(l => l.StartsWith("SendInput ")).Select(l => l.Substring(10)).ToArray();
    }

    /// <summary>Waits for the actions that run on pool threads to send the given inputs.</summary>
    public static string[] WaitSent(int count) {
        for (int i = 0; i < 100 && Sent().Length < count; i++) Thread.Sleep(50);
        Thread.Sleep(100);
        return Sent();
    }

    /// <summary>Presses the keys in order (down), returning whether the last was swallowed.</summary>
    public static bool Press(params uint[] vks) {
        int r = 0;
        foreach (uint vk in vks) r = StubKey(vk, 1);
        return r != 0;
    }

    public static bool Release(params uint[] vks) {
        int r = 0;
        foreach (uint vk in vks) r = StubKey(vk, 0);
        return r != 0;
    }
}
