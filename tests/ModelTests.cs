/*
 * Checks key-combo round-trips, settings save and load, and startup and uninstall handling through
 * static members of Keys2, Engine, Settings and Program. Settings tests call Helpers.FreshSettings
 * first because they share Engine.S and the Settings.Dir folder.
 */
using System;
using System.IO;
using System.Linq;
using FenraLio;
using Xunit;

public class Keys2Tests {
    [Fact]
    public void CatalogCombosAreReadAndWrittenBack() {
        // Key codes appear as int or char, hence Convert.ToInt32; Print Screen carries a plain 0
        // for no modifiers.
        var cases = new object[][] {
            new object[] { "Ctrl++", 187, Modifiers.Ctrl },
            new object[] { "Win+Ctrl+Shift+B", 'B', Modifiers.Win | Modifiers.Ctrl | Modifiers.Shift },
            new object[] { "Alt+F4", 0x73, Modifiers.Alt },
            new object[] { "Print Screen", 44, 0 },
            new object[] { "Win+Sol", 37, Modifiers.Win },
        };
        foreach (var c in cases) {
            int vk, mods;
            Assert.True(Keys2.Parse((string)c[0], out vk, out mods));
            Assert.Equal(Convert.ToInt32(c[1]), vk);
            Assert.Equal((int)c[2], mods);
            // Combo must reproduce the input exactly, so the modifier order Win, Ctrl, Shift is
            // part of the format.
            Assert.Equal((string)c[0], Keys2.Combo(vk, mods));
        }
    }
}

public class SettingsTests {
    [Fact]
    public void SettingsAreSavedAndLoadedAgain() {
        Helpers.FreshSettings();
        var s = Engine.S;
        s.Paused = true;
        s.Rules.Add(new Rule { Vk = 'N', Mods = Modifiers.Ctrl, Condition = "uygulama", AppName = "chrome", ActionType = "metin", Text = "çğü\n" });
        s.Save();
        var back = Settings.Load();
        Assert.True(back.Paused);
        var r = back.Rules.Single();
        Assert.Equal(s.Rules[0].Id, r.Id);
        // 'N' * 1 makes the int 78 to match Vk; the expected Mods of 1 equals Modifiers.Ctrl.
        Assert.Equal(new object[] { 'N' * 1, 1, "uygulama", "chrome", "metin", "çğü\n" }, new object[] { r.Vk, r.Mods, r.Condition, r.AppName, r.ActionType, r.Text });
        Assert.Equal("claude", back.Copilot.ActionType);
    }

    [Fact]
    public void AMalformedFileFallsBackToDefaults() {
        Helpers.FreshSettings();
        Directory.CreateDirectory(Settings.Dir);
        // Truncated JSON in ayarlar.json must yield defaults rather than an exception.
        File.WriteAllText(Path.Combine(Settings.Dir, "ayarlar.json"), "{\"Rules\": [ {\"Vk\": ");
        var s = Settings.Load();
        Assert.Empty(s.Rules);
        Assert.Equal(Keys2.VK_F23, s.Copilot.Vk);
        Assert.Equal("claude", s.Copilot.ActionType);
    }
}

public class ProgramTests {
    [Fact]
    public void StartupIsSetAndCleared() {
        Program.SetStartup(true);
        Assert.True(Program.StartupEnabled);
        Program.SetStartup(false);
        Assert.False(Program.StartupEnabled);
    }

    [Fact]
    public void UninstallRemovesStartupAndSettings() {
        Helpers.FreshSettings();
        // Saving first creates the folder, so the later check proves Uninstall removed it.
        Engine.S.Save();
        Program.SetStartup(true);
        Program.Uninstall(true);
        Assert.False(Program.StartupEnabled);
        Assert.False(Directory.Exists(Settings.Dir));
    }
}
