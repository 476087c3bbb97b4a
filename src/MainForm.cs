/*
 * Builds the main window of a keyboard remapping tool, with five tabs: the rule held in
 * Engine.S.Copilot, a keyboard view, the user's rule list, a searchable catalog of Windows
 * shortcuts, and settings. Every edit goes through Engine.S, is saved with SaveSettings, and is
 * then redrawn by RefreshAll, which rebuilds the editor, the rule list, the catalog states and the
 * keyboard tab from that one object. When the user closes the window, it only hides to a tray
 * icon. The app really exits only after reallyExit is set by the tray menu, a started update
 * installer or an uninstall. Update checks and downloads run on pool threads and report back
 * through BeginInvoke, and updBusy lets only one of them run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Web.Script.Serialization;
using System.IO;

namespace FenraLio {
    class MainForm : Form {
        /// <summary>
        /// Tab indexes are fixed by the constructor: 0 is the Engine.S.Copilot editor, 1 the
        /// keyboard, 2 the rule list, 3 the Windows catalog and 4 the settings. EditRule, ChangeWin
        /// and the keyboard tab's callback jump to tabs by these numbers.
        /// </summary>
        readonly TabControl tabs;
        readonly ActionEditor copilotEditor = new ActionEditor(true);
        readonly Label copilotStatus = new Label { AutoSize = true, ForeColor = Color.FromArgb(0, 128, 60) };
        /// <summary>
        /// Each rule row's Tag holds its Rule, so selection and checkbox changes map straight back
        /// to an entry in Engine.S.Rules.
        /// </summary>
        readonly ListView rules = new ListView { View = View.Details, FullRowSelect = true, CheckBoxes = true, Dock = DockStyle.Fill, HideSelection = false, Font = Theme.Base },
            wins = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill, HideSelection = false, Font = Theme.Base };
        readonly TextBox search = new TextBox { Width = 260 };
        readonly ComboBox cat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        readonly CheckBox startup = new CheckBox { Text = "Windows açılışında başlat", AutoSize = true },
            paused = new CheckBox { Text = "Tüm kısayollarımı geçici olarak durdur", AutoSize = true };
        readonly NotifyIcon tray = new NotifyIcon();
        readonly ToolStripMenuItem trayPause = new ToolStripMenuItem("Durdur");
        /// <summary>
        /// True while RefreshAll refills the rule list, so the ItemChecked handler does not treat
        /// the Checked values it assigns as user toggles and save once per row.
        /// </summary>
        bool loadingRules;
        /// <summary>
        /// Set just before Close() when the process must truly end. Without it, a user close is
        /// turned into Hide().
        /// </summary>
        bool reallyExit;

        KeyboardTab kbTab;
        readonly CheckBox autoUpd = new CheckBox { Text = "Bilgisayar açıldığında güncellemeyi denetle", AutoSize = true };
        readonly Button updInstall = Theme.Btn("İndir ve kur", true);
        readonly ProgressBar updProgress = new ProgressBar { Width = 180, Height = 18, Visible = false };
        readonly Label updStatus = new Label { AutoSize = true, ForeColor = Theme.Muted, Text = "Kurulu sürüm: 1.2.0" };
        /// <summary>
        /// Holds the result of the last check that found a newer version. InstallUpdate does
        /// nothing while it is null.
        /// </summary>
        UpdateInfo pendingUpdate;
        /// <summary>
        /// Set on the UI thread before work starts and cleared inside the BeginInvoke callback. A
        /// second check or install is ignored until the first one has reported back.
        /// </summary>
        bool updBusy;

        public MainForm() {
            Text = "DrameTec";
            Font = Theme.Base;
            BackColor = Color.White;
            Icon = Program.AppIcon;
            ClientSize = new Size(940, 760);
            MinimumSize = new Size(800, 560);
            StartPosition = FormStartPosition.CenterScreen;

            var header = new Panel { Dock = DockStyle.Top, Height = 72, BackColor = Theme.Accent };
            var t = Theme.CreateLabel("DrameTec", Theme.Title, Color.White); t.Location = new Point(20, 10);
            var sub = Theme.CreateLabel("Dizüstü tuşlarını ve Windows kısayollarını kendine göre ayarla", null, Color.FromArgb(220, 232, 245));
            sub.Location = new Point(22, 44);
            header.Controls.Add(t); header.Controls.Add(sub);

            tabs = new TabControl { Dock = DockStyle.Fill, Font = Theme.Base, Padding = new Point(14, 6) };
            tabs.TabPages.Add(BuildCopilot());
            // The keyboard tab receives EditRule to open the rule dialog, and a callback that
            // switches to tab 0.
            kbTab = new KeyboardTab(EditRule, () => { tabs.SelectedIndex = 0; });
            tabs.TabPages.Add(kbTab);
            tabs.TabPages.Add(BuildRules());
            // KeyPreview lets the form see key presses before the focused child control. Key codes
            // are passed on only while the keyboard tab is selected, and Deactivate clears its
            // pressed state when the window loses focus.
            KeyPreview = true;
            KeyDown += (s, e) => { if (tabs.SelectedTab == kbTab) kbTab.KeyEvent((int)e.KeyCode, true); };
            KeyUp += (s, e) => { if (tabs.SelectedTab == kbTab) kbTab.KeyEvent((int)e.KeyCode, false); };
            Deactivate += (s, e) => kbTab.ClearPressed();
            // Engine calls this hook for the F23 key. The flash shows only when the window is
            // visible and the keyboard tab is selected.
            Engine.CopilotPressed = () => { if (Visible && tabs.SelectedTab == kbTab) kbTab.Flash(Keys2.VK_F23); };
            tabs.TabPages.Add(BuildWindows());
            tabs.TabPages.Add(BuildSettings());

            // The header is added after the tabs, so it claims the top edge first and the
            // Fill-docked tabs take the remaining space.
            Controls.Add(tabs);
            Controls.Add(header);

            tray.Icon = Program.AppIcon;
            tray.Text = "DrameTec";
            tray.Visible = true;
            var menu = new ContextMenuStrip();
            menu.Items.Add("Aç", null, (s, e) => ShowMain());
            trayPause.Click += (s, e) => { paused.Checked = !paused.Checked; };
            menu.Items.Add(trayPause);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Çıkış", null, (s, e) => { reallyExit = true; Close(); });
            tray.ContextMenuStrip = menu;
            tray.DoubleClick += (s, e) => ShowMain();

            // Only a user close without reallyExit is cancelled and turned into Hide(). Closes
            // from code or from other reasons go through. The explanatory balloon appears once,
            // and TrayHintShown is saved so it does not show again.
            FormClosing += (s, e) => {
                if (!reallyExit && e.CloseReason == CloseReason.UserClosing) {
                    e.Cancel = true; Hide();
                    if (!Engine.S.TrayHintShown) {
                        tray.ShowBalloonTip(4000, "DrameTec çalışmaya devam ediyor",
                            "Kısayollarınız arka planda çalışıyor. Simgeye çift tıklayarak açabilirsiniz.",
                            ToolTipIcon.Info);
                        Engine.S.TrayHintShown = true; SaveSettings();
                    }
                }
            };
            // Removes the tray icon, then ends the application through Program.ExitApp.
            FormClosed += (s, e) => { tray.Visible = false; Program.ExitApp(); };

            // Fills every tab from Engine.S once all controls, including kbTab, exist.
            RefreshAll();

            // Bildirim balonuna tıklanınca, bekleyen güncelleme varsa ana pencere son sekmede açılır.
            tray.BalloonTipClicked += (s, e) => {
                // Count - 1 is the settings tab, which holds the install button and update status.
                if (pendingUpdate != null) { ShowMain(); tabs.SelectedIndex = tabs.TabPages.Count - 1; }
            };

            // Günlük denetim: 15 sn sonra, sonra 24 saatte bir.
            var updTimer = new System.Windows.Forms.Timer { Interval = 15000 };
            updTimer.Tick += (s, e) => {
                // Each tick reads Engine.S.AutoCheckUpdates at that moment, so turning the setting
                // on or off takes effect without restarting the timer. These checks pass
                // manual=false, so failures stay silent.
                updTimer.Interval = 86400000;
                if (Engine.S.AutoCheckUpdates) CheckUpdates(false);
            };
            updTimer.Start();
        }

        /// <summary>
        /// Brings the window back from the tray or taskbar. A minimized window is restored to
        /// Normal before it is activated and raised.
        /// </summary>
        public void ShowMain() {
            Show();
            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            Activate(); BringToFront();
        }

        /// <summary>
        /// Every change on this form is persisted through here. If Engine.S.Save throws, the
        /// message is shown and the in-memory change stays as it is.
        /// </summary>
        static void SaveSettings() {
            try { Engine.S.Save(); }
            catch (Exception ex) { MessageBox.Show("Ayarlar kaydedilemedi: " + ex.Message, "DrameTec"); }
        }

        TabPage Page(string title) {
            return new TabPage(title) { BackColor = Color.White, Padding = new Padding(20) };
        }

        // ============ 1. COPILOT ============
        TabPage BuildCopilot() {
            var p = Page("Copilot Tuşu");
            var title = Theme.CreateLabel("Copilot tuşuna basınca", Theme.Big);
            title.Location = new Point(24, 20);
            var sub = Theme.CreateLabel("Klavyedeki Copilot tuşu (Win+Shift+F23 gönderir) burada istediğin işe atanır.", null, Theme.Muted);
            sub.Location = new Point(26, 52);

            copilotEditor.Location = new Point(26, 90);

            var save = Theme.Btn("Kaydet", true); save.Location = new Point(26, 330);
            var test = Theme.Btn("Şimdi dene", false); test.Location = new Point(120, 330);
            copilotStatus.Location = new Point(240, 336);

            // Works on a clone, so a validation message from StoreRule (non-null) leaves
            // Engine.S.Copilot untouched. Only a valid clone replaces it.
            save.Click += (s, e) => {
                var r = Engine.S.Copilot.Clone();
                var err = copilotEditor.StoreRule(r);
                if (err != null) { MessageBox.Show(this, err, "DrameTec"); return; }
                Engine.S.Copilot = r; SaveSettings();
                copilotStatus.Text = "Kaydedildi. Copilot tuşu artık: " + ActionEditor.Describe(r);
            };
            // Runs the editor's current, unsaved values without storing them. Invalid input and
            // the varsayilan action type return silently. The form hides, and the action fires 400
            // ms later on a pool thread so the UI thread is not blocked. Nothing here shows the
            // form again.
            test.Click += (s, e) => {
                var r = Engine.S.Copilot.Clone();
                if (copilotEditor.StoreRule(r) != null) return;
                if (r.ActionType == "varsayilan") return;
                Hide();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                    System.Threading.Thread.Sleep(400);
                    Engine.Run(r, false);
                });
            };

            p.Controls.AddRange(new Control[] { title, sub, copilotEditor, save, test, copilotStatus });
            return p;
        }

        // ============ 3. KURALLARIM ============
        TabPage BuildRules() {
            var p = Page("Kısayollarım");

            rules.Columns.Add("Kısayol", 190);
            rules.Columns.Add("Nerede", 170);
            rules.Columns.Add("Ne yapar", 320);
            rules.Columns.Add("Not", 150);

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 46, WrapContents = false };
            var add = Theme.Btn("+ Yeni kısayol", true);
            var edit = Theme.Btn("Düzenle", false);
            var del = Theme.Btn("Sil", false);
            var up = Theme.Btn("▲", false);
            var dn = Theme.Btn("▼", false);
            bar.Controls.AddRange(new Control[] { add, edit, del, up, dn });

            var hint = Theme.CreateLabel("  Kutucuğu kaldırırsan kural kapanır. Çift tıklayarak düzenleyebilirsin.", null, Theme.Muted);
            hint.Padding = new Padding(0, 8, 0, 0);
            bar.Controls.Add(hint);

            // A new Rule goes to EditRule with isNew=true, which appends it only if the dialog
            // returns OK.
            add.Click += (s, e) => EditRule(new Rule(), true);
            edit.Click += (s, e) => { var r = Selected(); if (r != null) EditRule(r, false); };
            rules.DoubleClick += (s, e) => { var r = Selected(); if (r != null) EditRule(r, false); };
            // Asks for confirmation using the rule's key combination text and removes the rule
            // only on Yes. Pressing Delete in the list runs this same handler through
            // PerformClick.
            del.Click += (s, e) => {
                var r = Selected(); if (r == null) return;
                if (MessageBox.Show(this, Keys2.Combo(r.Vk, r.Mods) + " kuralı silinsin mi?", "DrameTec",
                    MessageBoxButtons.YesNo) != DialogResult.Yes) return;
                Engine.S.Rules.Remove(r); SaveSettings(); RefreshAll();
            };
            up.Click += (s, e) => MoveRule(-1);
            dn.Click += (s, e) => MoveRule(1);

            // Writes a user's checkbox toggle straight to Rule.Enabled and saves. Rows whose Tag
            // is not a Rule, such as the empty-list placeholder, are ignored.
            rules.ItemChecked += (s, e) => {
                if (loadingRules) return;
                var r = e.Item.Tag as Rule; if (r == null) return;
                r.Enabled = e.Item.Checked; SaveSettings();
            };
            rules.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) del.PerformClick(); };

            p.Controls.Add(rules);
            p.Controls.Add(bar);
            return p;
        }

        /// <summary>
        /// Returns the first selected row's Rule. It returns null when nothing is selected or the
        /// Tag-less placeholder row is selected.
        /// </summary>
        Rule Selected() {
            return rules.SelectedItems.Count > 0 ? rules.SelectedItems[0].Tag as Rule : null;
        }

        /// <summary>
        /// Moves the selected rule by d (-1 up, 1 down) in Engine.S.Rules, whose order matches the
        /// rows. For example, with three rules, moving index 2 by +1 gives j=3, which equals Count,
        /// so nothing changes. After RefreshAll rebuilds the rows, row j is reselected so repeated
        /// clicks keep moving the same rule.
        /// </summary>
        void MoveRule(int d) {
            var r = Selected(); if (r == null) return;
            int i = Engine.S.Rules.IndexOf(r), j = i + d;
            if (j < 0 || j >= Engine.S.Rules.Count) return;
            Engine.S.Rules.RemoveAt(i); Engine.S.Rules.Insert(j, r);
            SaveSettings(); RefreshAll(); rules.Items[j].Selected = true;
        }

        /// <summary>
        /// RuleDialog edits r and returns d.Result. A new rule is appended, and an existing one is
        /// replaced at its current index. After saving, tab 2 is shown unless the edit started from
        /// the keyboard tab.
        /// </summary>
        void EditRule(Rule r, bool isNew) {
            using (var d = new RuleDialog(r, isNew)) {
                if (d.ShowDialog(this) != DialogResult.OK) return;
                if (isNew) Engine.S.Rules.Add(d.Result);
                else Engine.S.Rules[Engine.S.Rules.IndexOf(r)] = d.Result;
                SaveSettings(); RefreshAll();
                if (tabs.SelectedTab != kbTab) tabs.SelectedIndex = 2;
            }
        }

        // ============ 4. WINDOWS KISAYOLLARI ============
        TabPage BuildWindows() {
            var p = Page("Windows Kısayolları");

            wins.Columns.Add("Kısayol", 170);
            wins.Columns.Add("Ne yapar", 400);
            wins.Columns.Add("Bölüm", 110);
            wins.Columns.Add("Durum", 150);

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 46, WrapContents = false };
            bar.Controls.Add(new Label { Text = "Ara:", AutoSize = true, Padding = new Padding(0, 7, 0, 0) });
            bar.Controls.Add(search);
            cat.Items.Add("Tüm bölümler");
            // Category choices come from the catalog without duplicates, after the all-categories
            // entry at index 0.
            foreach (var c in Catalog.All.Select(w => w.Category).Distinct()) cat.Items.Add(c);
            cat.SelectedIndex = 0;
            bar.Controls.Add(cat);
            var change = Theme.Btn("Bu kısayolu değiştir…", true);
            bar.Controls.Add(change);

            search.TextChanged += (s, e) => FillWins();
            cat.SelectedIndexChanged += (s, e) => FillWins();
            change.Click += (s, e) => ChangeWin();
            wins.DoubleClick += (s, e) => ChangeWin();

            var info = Theme.CreateLabel("Kendi kuralın, Windows'un kısayolunun yerine çalışır. Win+L ve Ctrl+Alt+Delete gibi korunan kısayollar değiştirilemez.", null, Theme.Muted);
            info.Dock = DockStyle.Bottom; info.Padding = new Padding(0, 8, 0, 0);

            p.Controls.Add(wins);
            p.Controls.Add(bar);
            p.Controls.Add(info);
            return p;
        }

        /// <summary>
        /// Rebuilds the catalog rows from Catalog.All whenever the search text or category changes,
        /// and on each RefreshAll. A row stays when its category matches (index 0 means any) and
        /// the trimmed, lower-cased query is empty or appears in its combo or description. For
        /// example, "WIN " becomes "win" and matches "Win+D".
        /// </summary>
        void FillWins() {
            wins.BeginUpdate(); wins.Items.Clear();
            string q = search.Text.Trim().ToLowerInvariant();
            foreach (var w in Catalog.All) {
                if (cat.SelectedIndex > 0 && w.Category != (string)cat.SelectedItem) continue;
                if (q != "" && !w.Combo.ToLowerInvariant().Contains(q) && !w.Desc.ToLowerInvariant().Contains(q)) continue;

                // The status is chosen in order: locked entries first, then the Copilot entry
                // showing Engine.S.Copilot's action. Otherwise a mark appears when an enabled rule
                // has the same key and modifiers with condition "her" or the entry's own
                // condition. A combo that Keys2.Parse rejects keeps an empty status.
                string state = "";
                if (w.Locked) state = "Değiştirilemez";
                else if (w.Combo == "Copilot") state = ActionEditor.Describe(Engine.S.Copilot);
                else {
                    int vk, m;
                    if (Keys2.Parse(w.Combo, out vk, out m) &&
                        Engine.S.Rules.Any(r => r.Enabled && r.Vk == vk && r.Mods == m &&
                            (r.Condition == "her" || r.Condition == w.Condition)))
                        state = "✔ Senin kuralın var";
                }
                var item = new ListViewItem(new[] { w.Combo, w.Desc, w.Category, state });
                item.Tag = w;
                if (w.Locked) item.ForeColor = Theme.Muted;
                else if (state.StartsWith("✔")) item.ForeColor = Theme.Accent;
                wins.Items.Add(item);
            }
            wins.EndUpdate();
        }

        /// <summary>
        /// Opens the rule behind a catalog entry. The Copilot entry jumps to tab 0, locked entries
        /// only get a message, and unparsable combos are ignored. An existing rule with the same
        /// key, modifiers and condition is edited, even if it is disabled. Otherwise a new rule
        /// prefilled with that key and condition is created.
        /// </summary>
        void ChangeWin() {
            if (wins.SelectedItems.Count == 0) return;
            var w = (WinShortcut)wins.SelectedItems[0].Tag;
            if (w.Combo == "Copilot") { tabs.SelectedIndex = 0; return; }
            if (w.Locked) {
                MessageBox.Show(this, w.Combo + " Windows tarafından korunuyor veya donanımda çalışıyor; değiştirilemez.", "DrameTec");
                return;
            }
            int vk, mods;
            if (!Keys2.Parse(w.Combo, out vk, out mods)) return;
            var ex = Engine.S.Rules.FirstOrDefault(r => r.Vk == vk && r.Mods == mods && r.Condition == w.Condition);
            if (ex != null) EditRule(ex, false);
            else EditRule(new Rule { Vk = vk, Mods = mods, Condition = w.Condition }, true);
        }

        // ============ GÜNCELLEME ============
        public void CheckUpdates(bool manual) {
            // manual decides how results appear. A manual check writes its progress and errors
            // into updStatus. An automatic one stays silent on failure and shows a tray balloon
            // when a newer version exists. Updater.Check runs on a pool thread, and all control
            // updates happen in the BeginInvoke callback on the UI thread.
            if (updBusy) return;
            updBusy = true;
            if (manual) updStatus.Text = "Denetleniyor…";

            System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                UpdateInfo u = null; string err = null;
                try { u = Updater.Check(); } catch (Exception ex) { err = ex.Message; }

                BeginInvoke(new Action(() => {
                    updBusy = false;
                    if (err != null) {
                        if (manual) updStatus.Text = "Denetlenemedi: " + err;
                        return;
                    }
                    if (u.Available) {
                        pendingUpdate = u;
                        updInstall.Enabled = true;
                        updInstall.Text = "İndir ve kur (" + u.VersionName + ")";
                        // The size part is added only when Size is positive, shown as Size divided
                        // by 1024 with a KB suffix. The changelog goes on its own line only when
                        // it is non-empty.
                        updStatus.Text = "Yeni sürüm var: " + u.VersionName +
                            (u.Size > 0 ? "  ·  " + (u.Size / 1024) + " KB" : "") +
                            (string.IsNullOrEmpty(u.Changelog) ? "" : "\n" + u.Changelog);
                        updStatus.ForeColor = Theme.Accent;
                        if (!manual) tray.ShowBalloonTip(6000, "DrameTec " + u.VersionName + " çıktı",
                            "Kurmak için tıklayın.", ToolTipIcon.Info);
                    } else {
                        // A check that finds nothing clears any earlier pendingUpdate and disables
                        // the install button again.
                        pendingUpdate = null;
                        updInstall.Enabled = false; updInstall.Text = "İndir ve kur";
                        updStatus.ForeColor = Theme.Muted;
                        updStatus.Text = "Güncelsin. Kurulu sürüm: 1.2.0" +
                            "  ·  son denetim " + DateTime.Now.ToString("HH:mm");
                    }
                }));
            });
        }

        /// <summary>
        /// Downloads pendingUpdate on a pool thread. On success it starts the installer and closes
        /// with reallyExit set, so the process ends instead of hiding. A download or launch error
        /// re-enables the button so the user can try again.
        /// </summary>
        void InstallUpdate() {
            var u = pendingUpdate;
            if (u == null || updBusy) return;
            updBusy = true;
            updInstall.Enabled = false;
            updProgress.Value = 0; updProgress.Visible = true;
            updStatus.Text = "İndiriliyor…";

            System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                string file = null; string err = null;
                try {
                    // BeginInvoke posts each percentage to the UI thread, which owns updProgress.
                    file = Updater.Download(u, pct => BeginInvoke(new Action(() => { updProgress.Value = pct; })));
                } catch (Exception ex) { err = ex.Message; }

                BeginInvoke(new Action(() => {
                    updBusy = false;
                    updProgress.Visible = false;
                    if (err != null) {
                        updStatus.Text = "Güncelleme kurulamadı: " + err;
                        updInstall.Enabled = true;
                        return;
                    }
                    updStatus.Text = "Doğrulandı, kuruluyor. DrameTec birazdan yeniden açılacak…";
                    try { Updater.RunInstaller(file); }
                    catch (Exception ex) { updStatus.Text = "Kurulum başlatılamadı: " + ex.Message; updInstall.Enabled = true; return; }
                    reallyExit = true;
                    Close();
                }));
            });
        }

        // ============ 5. AYARLAR ============
        TabPage BuildSettings() {
            var p = Page("Ayarlar");
            p.AutoScroll = true;
            // y is the running top edge. Each add places a control at (24, y) and moves y down by
            // its height plus the gap. For example, a 30 px control added at y=24 with gap 10
            // leaves y at 64.
            int y = 24;
            Action<Control, int> add = (c, gap) => { c.Location = new Point(24, y); p.Controls.Add(c); y += c.Height + gap; };

            add(Theme.CreateLabel("Genel", Theme.Big), 10);
            // The value is set before the handler is attached, so loading the current state does
            // not call Program.SetStartup.
            startup.Checked = Program.StartupEnabled;
            startup.CheckedChanged += (s, e) => Program.SetStartup(startup.Checked);
            add(startup, 6);
            // The tray menu's pause item toggles this same checkbox, so both paths save
            // Engine.S.Paused and update the tray texts. Later assignments in RefreshAll fire the
            // handler only when the value actually changes.
            paused.Checked = Engine.S.Paused;
            paused.CheckedChanged += (s, e) => {
                Engine.S.Paused = paused.Checked; SaveSettings();
                trayPause.Text = paused.Checked ? "Devam et" : "Durdur";
                tray.Text = paused.Checked ? "DrameTec (durduruldu)" : "DrameTec";
            };
            add(paused, 24);

            add(Theme.CreateLabel("Güncelleme", Theme.Big), 10);
            autoUpd.Checked = Engine.S.AutoCheckUpdates;
            autoUpd.CheckedChanged += (s, e) => { Engine.S.AutoCheckUpdates = autoUpd.Checked; SaveSettings(); };
            add(autoUpd, 8);
            var row = new FlowLayoutPanel { Width = 760, Height = 40, WrapContents = false };
            var check = Theme.Btn("Güncellemeleri denetle", false);
            check.Click += (s, e) => CheckUpdates(true);
            // updInstall stays disabled until a check finds an update and fills pendingUpdate.
            updInstall.Click += (s, e) => InstallUpdate();
            updInstall.Enabled = false;
            updProgress.Margin = new Padding(10, 10, 0, 0);
            row.Controls.Add(check); row.Controls.Add(updInstall); row.Controls.Add(updProgress);
            add(row, 4);
            add(updStatus, 24);

            add(Theme.CreateLabel("Yedek", Theme.Big), 10);
            var backupRow = new FlowLayoutPanel { Width = 700, Height = 40, WrapContents = false };
            var export = Theme.Btn("Ayarları dışa aktar…", false);
            var import = Theme.Btn("İçe aktar…", false);
            // SaveSettings runs before the copy so that ayarlar.json in Settings.Dir matches the
            // current Engine.S. An existing target file is overwritten.
            export.Click += (s, e) => {
                using (var d = new SaveFileDialog { FileName = "FenraLio-ayarlar.json", Filter = "JSON|*.json" }) {
                    if (d.ShowDialog(this) != DialogResult.OK) return;
                    SaveSettings();
                    try { File.Copy(Path.Combine(Settings.Dir, "ayarlar.json"), d.FileName, true); }
                    catch (Exception ex) { MessageBox.Show(this, "Dışa aktarılamadı: " + ex.Message, "DrameTec"); }
                }
            };
            import.Click += (s, e) => {
                // Parses the chosen file into Settings with JavaScriptSerializer. A null result or
                // a missing Rules list is rejected, and a missing Copilot entry is taken from the
                // current settings. The imported object then replaces Engine.S as a whole before
                // it is saved and every tab is redrawn.
                using (var d = new OpenFileDialog { Filter = "JSON|*.json" }) {
                    if (d.ShowDialog(this) != DialogResult.OK) return;
                    try {
                        var json = File.ReadAllText(d.FileName);
                        var imported = new JavaScriptSerializer().Deserialize<Settings>(json);
                        if (imported == null || imported.Rules == null) throw new Exception("Dosya tanınmadı.");
                        if (imported.Copilot == null) imported.Copilot = Engine.S.Copilot;
                        Engine.S = imported;
                        SaveSettings(); RefreshAll();
                        MessageBox.Show(this, imported.Rules.Count + " kural içe aktarıldı.", "DrameTec");
                    } catch (Exception ex) { MessageBox.Show(this, "İçe aktarılamadı: " + ex.Message, "DrameTec"); }
                }
            };
            backupRow.Controls.Add(export); backupRow.Controls.Add(import);
            add(backupRow, 4);
            add(Theme.CreateLabel("Format atmadan önce dışa aktar, kurulumdan sonra içe aktar.", null, Theme.Muted), 24);

            add(Theme.CreateLabel("Hakkında", Theme.Big), 10);
            add(Theme.CreateLabel("DrameTec 1.2.0  ·  obrizo", Theme.Base), 6);
            add(Theme.CreateLabel("Yalnızca kural tanımladığın tuşları dinler; hiçbir tuş vuruşunu kaydetmez veya göndermez.", null, Theme.Muted), 16);
            var un = Theme.Btn("DrameTec'u kaldır…", false);
            // The app closes only when Program.Uninstall returns true.
            un.Click += (s, e) => { if (Program.Uninstall(false)) { reallyExit = true; Close(); } };
            add(un, 6);

            return p;
        }

        /// <summary>
        /// Call this after any change to Engine.S, including replacing it, so that all tabs show
        /// the same state.
        /// </summary>
        void RefreshAll() {
            // Copilot sekmesi
            copilotEditor.LoadRule(Engine.S.Copilot);
            copilotStatus.Text = "Şu an: " + ActionEditor.Describe(Engine.S.Copilot);

            // Kuralların listesi
            loadingRules = true;
            rules.BeginUpdate(); rules.Items.Clear();
            foreach (var r in Engine.S.Rules) {
                var item = new ListViewItem(new[] {
                    Keys2.Combo(r.Vk, r.Mods), ActionEditor.DescribeCond(r), ActionEditor.Describe(r), r.Note });
                item.Tag = r; item.Checked = r.Enabled;
                rules.Items.Add(item);
            }
            // When there are no rules, a muted hint row without a Tag explains how to add one.
            if (Engine.S.Rules.Count == 0) {
                var empty = new ListViewItem(new[] { "", "", "Henüz kısayol yok. '+ Yeni kısayol' ile ekleyin ya da Windows Kısayolları sekmesinden birini değiştirin.", "" });
                empty.ForeColor = Theme.Muted; rules.Items.Add(empty);
            }
            rules.EndUpdate();
            loadingRules = false;

            // Keeps the pause checkbox in step with Engine.S, for example after an import.
            paused.Checked = Engine.S.Paused;
            FillWins();
            // Lets the keyboard tab redraw from the same rules.
            if (kbTab != null) kbTab.Reload();
        }
    }
}
