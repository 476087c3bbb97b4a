using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FenraLio;
using Xunit;

/// <summary>Keys go through the user32 stand-in to the hook that Engine.Start installs.</summary>
public class EngineTests {
    const uint Ctrl = 0x11, Shift = 0x10, Win = 0x5B, N = 0x4E, F23 = 0x86;

    public EngineTests() {
        // The actions run on pool threads; enough of them that a sleeping test delays none.
        ThreadPool.SetMinThreads(8, 8);
        // They also release the modifiers held when they run: let the previous test's finish.
        int max, io, free;
        ThreadPool.GetMaxThreads(out max, out io);
        for (int i = 0; i < 100; i++) {
            Thread.Sleep(20);
            ThreadPool.GetAvailableThreads(out free, out io);
            // Waits up to 100 × 20 ms = 2 s until no pool thread is busy, counting this one when
            // the test itself runs on the pool.
            if (max - free <= (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0)) break;
        }
        Helpers.FreshSettings();
        Engine.Start();
        Stub.StubWindow("Notepad", Process.GetCurrentProcess().Id);
        Stub.ClearLog();
    }

    static Rule Add(Rule r) { Engine.S.Rules.Add(r); return r; }

    [Fact]
    public void AShortcutRuleSwallowsTheKeyAndSendsItsTarget() {
        Add(new Rule { Vk = (int)N, Mods = Modifiers.Ctrl, ActionType = "tus", TargetVk = 'E', TargetMods = Modifiers.Win });
        Assert.True(Stub.Press(Ctrl, N));
        // Ctrl, still held, is released first. There is no Ctrl tap, because Win was not held.
        Assert.Equal(new[] { "vk 0x11 up", "vk 0x5B down extended", "vk 0x45 down", "vk 0x45 up", "vk 0x5B up extended" }, Stub.WaitSent(5));
        Assert.True(Stub.Release(N));
        // Ctrl's up passes, because modifiers are never swallowed.
        Assert.False(Stub.Release(Ctrl));
    }

    [Fact]
    public void KeysWithoutAnActiveRulePass() {
        Add(new Rule { Vk = 'A', ActionType = "engelle", Enabled = false });
        Add(new Rule { Vk = 'B', ActionType = "engelle" });
        Add(new Rule { Vk = 'C', Mods = Modifiers.Ctrl, ActionType = "engelle" });
        Assert.False(Stub.Press('A')); Stub.Release('A');
        // C needs Ctrl held, so pressed alone it passes.
        Assert.False(Stub.Press('C')); Stub.Release('C');
        Assert.True(Stub.Press('B')); Assert.True(Stub.Release('B'));
        Engine.S.Paused = true;
        // While paused, both the down and the up pass.
        Assert.False(Stub.Press('B')); Assert.False(Stub.Release('B'));
    }

    [Fact]
    public void ConditionsFollowTheForegroundWindow() {
        Add(new Rule { Vk = 'D', Condition = "masaustu", ActionType = "engelle" });
        // Upper case checks that the name is compared without regard to case.
        Add(new Rule { Vk = 'U', Condition = "uygulama", AppName = Process.GetCurrentProcess().ProcessName.ToUpperInvariant(), ActionType = "engelle" });
        Assert.False(Stub.Press('D')); Stub.Release('D');
        Assert.True(Stub.Press('U')); Stub.Release('U');
        // This window's process (pid 1) is not the test's, so the app rule stops matching.
        Stub.StubWindow("WorkerW", 1);
        Assert.True(Stub.Press('D')); Stub.Release('D');
        Assert.False(Stub.Press('U')); Stub.Release('U');
        Stub.StubWindow("Progman", 1);
        Assert.True(Stub.Press('D')); Stub.Release('D');
    }

    [Fact]
    public void TheFirstMatchingRuleInTheListRuns() {
        Add(new Rule { Vk = 'K', ActionType = "tus", TargetVk = 'X' });
        Add(new Rule { Vk = 'K', ActionType = "tus", TargetVk = 'Y' });
        Stub.Press('K');
        Assert.Equal(new[] { "vk 0x58 down", "vk 0x58 up" }, Stub.WaitSent(2));
        Stub.Release('K');
        // A "varsayilan" rule first in the list lets the key through to Windows.
        Engine.S.Rules.Insert(0, new Rule { Vk = 'K', ActionType = "varsayilan" });
        Assert.False(Stub.Press('K')); Stub.Release('K');
    }

    [Fact]
    public void TextIsTypedAndBlockedKeysSendNothing() {
        Add(new Rule { Vk = 'T', ActionType = "metin", Text = "ç\r\nA" });
        Add(new Rule { Vk = 'Q', ActionType = "engelle" });
        Stub.Press('T'); Stub.Release('T');
        Assert.Equal(new[] { "unicode U+00E7 down", "unicode U+00E7 up", "vk 0x0D down", "vk 0x0D up", "unicode U+0041 down", "unicode U+0041 up" }, Stub.WaitSent(6));
        Stub.ClearLog();
        Assert.True(Stub.Press('Q')); Assert.True(Stub.Release('Q'));
        Thread.Sleep(300);
        Assert.Empty(Stub.Sent());
    }

    [Fact]
    public void TheCopilotKeyRunsItsRule() {
        int pressed = 0;
        Engine.CopilotPressed = () => pressed++;
        Assert.True(Stub.Press(Win, Shift, F23));
        Assert.Equal(1, pressed);
        // The held Win and Shift are released first (Ctrl tap, Win up, Shift up), then "claude"
        // sends Ctrl+Alt+Space.
        Assert.Equal(new[] { "vk 0x11 down", "vk 0x11 up", "vk 0x5B up extended", "vk 0x10 up",
            "vk 0x11 down", "vk 0x12 down", "vk 0x20 down", "vk 0x20 up", "vk 0x12 up", "vk 0x11 up" }, Stub.WaitSent(10));
        Assert.True(Stub.Release(F23));
        Stub.Release(Shift, Win);
        Engine.S.Copilot.ActionType = "varsayilan";
        // With "varsayilan" the key passes, but CopilotPressed still fires.
        Assert.False(Stub.Press(Win, Shift, F23));
        Assert.Equal(2, pressed);
        Stub.Release(F23, Shift, Win);
        Engine.CopilotPressed = null;
    }

    [Fact]
    public void OpenStartsTheProgramWithItsArguments() {
        string dir = Path.Combine(Path.GetTempPath(), "fenralio-ac-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "run.sh"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/out.txt\"\n");
        Process.Start("chmod", "+x " + Path.Combine(dir, "run.sh")).WaitForExit();
        Environment.SetEnvironmentVariable("FENRALIO_TEST_DIR", dir);
        // The %…% part is expanded before the program starts.
        Add(new Rule { Vk = 'O', ActionType = "ac", Path = "%FENRALIO_TEST_DIR%/run.sh", Args = "merhaba dünya" });
        Assert.True(Stub.Press('O')); Stub.Release('O');
        string output = Path.Combine(dir, "out.txt");
        for (int i = 0; i < 100 && !File.Exists(output); i++) Thread.Sleep(50);
        // The file can exist before echo has finished writing it.
        Thread.Sleep(100);
        // echo joins the arguments with a space and ends them with a newline.
        Assert.Equal("merhaba dünya\n", File.ReadAllText(output));
        Directory.Delete(dir, true);
    }
}
