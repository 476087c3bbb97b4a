using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenraLio;
using Xunit;

public class ActionEditorTests {
    [Fact]
    public void EachActionTypeIsLoadedAndStoredWithItsFields() {
        var rules = new[] {
            new Rule { ActionType = "tus", TargetVk = 0x45, TargetMods = Modifiers.Win },
            new Rule { ActionType = "ac", Path = "%USERPROFILE%\\Desktop", Args = "/x" },
            new Rule { ActionType = "web", Path = "example.org" },
            new Rule { ActionType = "metin", Text = " iki\nsatır " },
            new Rule { ActionType = "engelle" },
        };
        foreach (var r in rules) {
            var editor = new ActionEditor(false);
            editor.LoadRule(r);
            // The target starts as "claude", so every field must be overwritten. StoreRule returns
            // null on success and the error text otherwise.
            var stored = new Rule { ActionType = "claude" };
            Assert.Null(editor.StoreRule(stored));
            Assert.Equal(r.ActionType, stored.ActionType);
            Assert.Equal(r.TargetVk, stored.TargetVk);
            Assert.Equal(r.TargetMods, stored.TargetMods);
            Assert.Equal(r.Path, stored.Path);
            Assert.Equal(r.Args, stored.Args);
            Assert.Equal(r.Text, stored.Text);
        }
    }

    [Fact]
    public void AnEmptyFieldGivesItsError() {
        var errors = new[] {
            new[] { "tus", "Gönderilecek kısayolu seçin." },
            new[] { "ac", "Açılacak programı veya klasörü seçin." },
            new[] { "web", "Web adresini yazın." },
            new[] { "metin", "Yazılacak metni girin." },
        };
        foreach (var e in errors) {
            var editor = new ActionEditor(false);
            editor.LoadRule(new Rule { ActionType = e[0] });
            var r = new Rule();
            // Each action type names its own missing field.
            Assert.Equal(e[1], editor.StoreRule(r));
        }
    }
}

public class CaptureBoxTests {
    [Fact]
    public void AKeyWithCtrlAndShiftIsCapturedAndWinIsTicked() {
        var box = new CaptureBox();
        int changed = 0;
        box.Changed += delegate { changed++; };
        // The key and its modifiers arrive together in KeyData.
        Helpers.KeyDown(Helpers.Find<TextBox>(box, t => true), Keys.N | Keys.Control | Keys.Shift);
        Assert.Equal(0x4E, box.Vk);
        Assert.Equal(Modifiers.Ctrl | Modifiers.Shift, box.Mods);
        Assert.Equal(1, changed);
        // A modifier alone is not a key to capture.
        Helpers.KeyDown(Helpers.Find<TextBox>(box, t => true), Keys.ShiftKey | Keys.Shift);
        Assert.Equal(0x4E, box.Vk);
        Helpers.Find<CheckBox>(box, c => c.Text == "Win").Checked = true;
        Assert.Equal(Modifiers.Ctrl | Modifiers.Shift | Modifiers.Win, box.Mods);
        // Ticking a modifier box raises Changed just as a captured key does.
        Assert.Equal(2, changed);
    }
}

public class RuleDialogTests {
    [Fact]
    public void TheDialogWarnsOfProtectedKeysAndReturnsTheEditedCopy() {
        Helpers.FreshSettings();
        var original = new Rule { Vk = 'L', Mods = Modifiers.Win };
        using (var d = new RuleDialog(original, true)) {
            // Win+L is protected, and the dialog says so.
            Assert.Contains(Helpers.All(d).OfType<Label>(), l => l.Text == "Win+L Windows tarafından korunuyor, değiştirilemez.");
            Helpers.Find<CaptureBox>(d, c => true).Set('J', Modifiers.Ctrl);
            // The combo with three items is the condition; index 1 stores "masaustu".
            Helpers.Find<ComboBox>(d, c => c.Items.Count == 3).SelectedIndex = 1;
            var type = Helpers.Find<ComboBox>(d, c => c.Items.Contains("Metin yaz"));
            type.SelectedIndex = type.Items.IndexOf("Hiçbir şey yapma (tuşu kapat)");
            Helpers.Click(Helpers.Find<Button>(d, b => b.Text == "Kaydet"));
            Assert.Equal(DialogResult.OK, d.DialogResult);
            // 'J' * 1 makes an int, so it equals the boxed int Vk. The result keeps the original's
            // Id.
            Assert.Equal(new object[] { 'J' * 1, Modifiers.Ctrl, "masaustu", "engelle", original.Id },
                new object[] { d.Result.Vk, d.Result.Mods, d.Result.Condition, d.Result.ActionType, d.Result.Id });
            // The dialog edits a copy; the original rule keeps its key.
            Assert.Equal('L', original.Vk);
        }
    }
}

public class KeyboardTabTests {
    [Fact]
    public void ClickingAKeyEditsItsRuleOrMakesOne() {
        Helpers.FreshSettings();
        var rule = new Rule { Vk = 'A', Mods = Modifiers.Ctrl };
        Engine.S.Rules.Add(rule);
        Rule edited = null; bool? isNew = null; int copilot = 0;
        var tab = new KeyboardTab((r, n) => { edited = r; isNew = n; }, () => copilot++);
        Func<int, Label> key = vk => Helpers.Find<Label>(tab, l => l.Tag is int && (int)l.Tag == vk);

        Helpers.Click(key('A'));
        Assert.Same(rule, edited); Assert.False(isNew.Value);
        Helpers.Click(key('B'));
        // A rule made for an empty key is not in the list until the editor adds it.
        Assert.Equal('B', edited.Vk); Assert.True(isNew.Value); Assert.DoesNotContain(edited, Engine.S.Rules);
        Helpers.Click(key(Keys2.VK_F23));
        Assert.Equal(1, copilot);
        // A key with a rule is marked, like the Copilot key; the others are not.
        Assert.Equal(key(Keys2.VK_F23).BackColor, key('A').BackColor);
        Assert.NotEqual(key('A').BackColor, key('B').BackColor);
    }
}

public class MainFormTests {
    [Fact]
    public void ARuleIsListedAndMarkedInWindowsShortcuts() {
        Helpers.FreshSettings();
        Engine.S.Rules.Add(new Rule { Vk = 'E', Mods = Modifiers.Win, ActionType = "engelle", Note = "kapalı" });
        using (var form = new MainForm()) {
            var wins = Helpers.Find<ListView>(form, l => l.Columns.Count == 4 && l.Columns[2].Text == "Bölüm");
            var winE = wins.Items.Cast<ListViewItem>().Single(i => i.Text == "Win+E");
            // The catalog row of a combo that has a rule is marked; the others are left blank.
            Assert.Equal("✔ Senin kuralın var", winE.SubItems[3].Text);
            Assert.Equal("", wins.Items.Cast<ListViewItem>().Single(i => i.Text == "Win+D").SubItems[3].Text);

            var rules = Helpers.Find<ListView>(form, l => l.CheckBoxes);
            var row = rules.Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "Win+E", "Her yerde", "Hiçbir şey yapmaz", "kapalı" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }
    }

    [Fact]
    public void TheWindowsShortcutsAreSearched() {
        Helpers.FreshSettings();
        using (var form = new MainForm()) {
            var wins = Helpers.Find<ListView>(form, l => l.Columns.Count == 4 && l.Columns[2].Text == "Bölüm");
            // The search box is found by its width. The search ignores case, so "PANO" finds
            // "pano".
            Helpers.Find<TextBox>(form, t => t.Width == 260).Text = "PANO";
            var shown = wins.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
            Assert.Contains("Win+V", shown);
            // A match may be in the combo text or in its description column.
            Assert.All(wins.Items.Cast<ListViewItem>(), i => Assert.Contains("pano", (i.Text + i.SubItems[1].Text).ToLowerInvariant()));
        }
    }

    [Fact]
    public void PausingIsKeptInTheSettings() {
        Helpers.FreshSettings();
        using (var form = new MainForm())
            Helpers.Find<CheckBox>(form, c => c.Text == "Tüm kısayollarımı geçici olarak durdur").Checked = true;
        Assert.True(Engine.S.Paused);
        Assert.True(Settings.Load().Paused);
    }

    [Fact]
    public void TheKlavyeTabLightsModifiersAndKeysPressedWithThem() {
        Helpers.FreshSettings();
        using (var form = new MainForm()) {
            var tabs = Helpers.Find<TabControl>(form, t => true);
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Text == "Klavye");
            // The form reports the generic Ctrl code, 0x11, which the keyboard's Ctrl key uses.
            Helpers.KeyDown(form, Keys.ControlKey | Keys.Control);
            Helpers.KeyDown(form, Keys.K | Keys.Control);
            foreach (int vk in new[] { 0x11, 'K' })
                Assert.Equal(Theme.Accent, Helpers.Find<Label>(form, l => l.Tag is int && (int)l.Tag == vk).BackColor);
        }
    }

    [Fact]
    public void TheCopilotTabSavesTheChosenAction() {
        Helpers.FreshSettings();
        using (var form = new MainForm()) {
            var page = Helpers.Find<TabPage>(form, p => p.Text == "Copilot Tuşu");
            var type = Helpers.Find<ComboBox>(page, c => true);
            type.SelectedIndex = type.Items.IndexOf("Hiçbir şey yapma (tuşu kapat)");
            Helpers.Click(Helpers.Find<Button>(page, b => b.Text == "Kaydet"));
        }
        Assert.Equal("engelle", Engine.S.Copilot.ActionType);
        Assert.Equal("engelle", Settings.Load().Copilot.ActionType);
    }
}
