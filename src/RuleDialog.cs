/*
 * Shows a form for creating or editing one shortcut rule: the key combination, where it applies,
 * what it does and a note. It edits r.Clone() rather than r. Save checks the inputs, lets
 * ActionEditor write the action part, and asks before saving a duplicate of another rule in
 * Engine.S.Rules. It then sets Result and closes with DialogResult.OK. A caller reads Result only
 * after OK; cancelling leaves it null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenraLio
{
    class RuleDialog : Form
    {
        /// <summary>
        /// Stays null unless Save gets through every check.
        /// </summary>
        public Rule Result;
        readonly Rule rule;
        readonly CaptureBox key = new CaptureBox();
        readonly ComboBox cond = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 380 };
        readonly ComboBox app = new ComboBox { Width = 220 };
        readonly Label info = new Label { AutoSize = false, Width = 600, Height = 38, ForeColor = Theme.Muted };
        /// <summary>
        /// Built with false, so the copilot-only action entries are not offered and the default
        /// action is "tus".
        /// </summary>
        readonly ActionEditor action = new ActionEditor(false);
        readonly TextBox note = new TextBox { Width = 460 };

        public RuleDialog(Rule r, bool isNew)
        {
            rule = r.Clone();
            Text = isNew ? "Yeni kısayol" : "Kısayolu düzenle";
            Font = Theme.Base; BackColor = Color.White; StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = MinimizeBox = false; ShowInTaskbar = false;
            ClientSize = new Size(660, 600);
            Icon = Program.AppIcon;

            int y = 16;
            // y is captured, so each control goes below the last, with gap pixels after its
            // height.
            Action<Control, int> add = delegate(Control c, int gap) { c.Location = new Point(24, y); Controls.Add(c); y += c.Height + gap; };
            add(Theme.CreateLabel("Hangi tuşlara basınca?", Theme.Bold), 4);
            add(key, 4); add(info, 6);
            add(Theme.CreateLabel("Nerede çalışsın?", Theme.Bold), 4);
            cond.Items.AddRange(new object[] { "Her yerde", "Yalnız masaüstündeyken (açık pencere yokken)", "Yalnız şu uygulamadayken" });
            FlowLayoutPanel cr = new FlowLayoutPanel { Width = 620, Height = 32, WrapContents = false };
            cr.Controls.Add(cond); cr.Controls.Add(app);
            add(cr, 12);
            Process[] procs = Process.GetProcesses();
            // Reading MainWindowHandle can throw for some processes; those count as having no
            // window and are skipped. The remaining names are deduplicated and sorted for the app
            // dropdown.
            foreach (string name in procs.Where(delegate(Process p) { try { return p.MainWindowHandle != IntPtr.Zero; } catch { return false; } })
                .Select(delegate(Process p) { return p.ProcessName; }).Distinct().OrderBy(delegate(string n) { return n; }))
                app.Items.Add(name);
            // The process objects are disposed only after the query above has been enumerated.
            foreach (Process p in procs) p.Dispose();
            add(action, 4);
            add(Theme.CreateLabel("Not (isteğe bağlı):", null), 2);
            add(note, 16);

            Button ok = Theme.Btn("Kaydet", true);
            Button cancel = Theme.Btn("Vazgeç", false);
            ok.Location = new Point(ClientSize.Width - 200, ClientSize.Height - 50);
            cancel.Location = new Point(ClientSize.Width - 105, ClientSize.Height - 50);
            Controls.Add(ok); Controls.Add(cancel);
            // With no AcceptButton, Enter does not save; Escape closes through CancelButton.
            AcceptButton = null; CancelButton = cancel;
            cancel.Click += delegate { Close(); };
            ok.Click += delegate { Save(); };
            key.Changed += delegate { UpdateInfo(); };
            cond.SelectedIndexChanged += delegate { app.Visible = cond.SelectedIndex == 2; UpdateInfo(); };

            key.Set(rule.Vk, rule.Mods);
            // Index 0, 1 and 2 stand for "her", "masaustu" and "uygulama"; any other stored
            // condition opens as index 0.
            cond.SelectedIndex = rule.Condition == "masaustu" ? 1 : rule.Condition == "uygulama" ? 2 : 0;
            app.Text = rule.AppName;
            app.Visible = cond.SelectedIndex == 2;
            action.LoadRule(rule);
            note.Text = rule.Note;
            // Called directly so info reflects the loaded key and condition.
            UpdateInfo();
        }

        void UpdateInfo()
        {
            if (key.Vk == 0) { info.Text = ""; return; }
            string combo = Keys2.Combo(key.Vk, key.Mods);
            // hits are catalog shortcuts whose combo parses to exactly the same key and modifiers;
            // one that fails to parse never matches.
            var hits = Catalog.All.Where(delegate(WinShortcut w)
            {
                int vk, mods;
                return Keys2.Parse(w.Combo, out vk, out mods) && vk == key.Vk && mods == key.Mods;
            }).ToList();
            // The Copilot key is routed to the Copilot tab and takes priority over any catalog matches.
            if (key.Vk == Keys2.VK_F23)
            {
                info.Text = "Copilot tuşunu 'Copilot Tuşu' sekmesinden ayarlayın."; return;
            }
            // After the VK_F23 case, messages follow priority order: a locked catalog match, then
            // any match, then none. For example, two unlocked matches are joined with "; " into
            // one line.
            if (hits.Any(delegate(WinShortcut h) { return h.Locked; }))
            {
                info.Text = combo + " Windows tarafından korunuyor, değiştirilemez."; return;
            }
            if (hits.Count > 0)
            {
                info.Text = "Windows'ta bu kısayol: " + string.Join("; ", hits.Select(delegate(WinShortcut h) { return h.Desc; }))
                    + ". Kuralınız onun yerine çalışır.";
                return;
            }
            info.Text = combo + " şu an Windows'ta özel bir işe atanmış görünmüyor.";
        }

        void Save()
        {
            if (key.Vk == 0) { MessageBox.Show(this, "Önce tuş birleşimini seçin.", Text); return; }
            if (key.Vk == Keys2.VK_F23) { MessageBox.Show(this, "Copilot tuşunu 'Copilot Tuşu' sekmesinden ayarlayın.", Text); return; }
            // An app name is required only for the per-app condition, index 2.
            if (cond.SelectedIndex == 2 && app.Text.Trim() == "") { MessageBox.Show(this, "Uygulama adını seçin veya yazın (ör. chrome).", Text); return; }
            rule.Vk = key.Vk; rule.Mods = key.Mods;
            rule.Condition = cond.SelectedIndex == 1 ? "masaustu" : cond.SelectedIndex == 2 ? "uygulama" : "her";
            // The trimmed app text is stored whatever the condition.
            rule.AppName = app.Text.Trim();
            rule.Note = note.Text.Trim();
            // StoreRule has already changed rule when it returns an error, but Result is not set,
            // so the caller gets nothing.
            string err = action.StoreRule(rule);
            if (err != null) { MessageBox.Show(this, err, Text); return; }
            // A duplicate means the same key, modifiers and condition on a different Id, and for the
            // per-app condition the same app name. A null stored AppName counts as empty. The user
            // may still save after confirming.
            if (Engine.S.Rules.Any(delegate(Rule x)
            {
                return x.Id != rule.Id && x.Vk == rule.Vk && x.Mods == rule.Mods && x.Condition == rule.Condition && (rule.Condition != "uygulama" || (x.AppName ?? "") == rule.AppName);
            })
                && MessageBox.Show(this, "Bu kısayol için zaten bir kuralınız var. Yine de eklensin mi?\n(Listede üstteki çalışır.)", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            Result = rule;
            // Setting DialogResult to OK is what tells the caller of ShowDialog to read Result.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
