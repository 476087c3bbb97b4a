using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenraLio {
    /// <summary>
    /// A laptop keyboard: keys with a rule are marked, keys light up while pressed, and clicking a
    /// key edits its rule (the Copilot key opens the Copilot tab).
    /// </summary>
    class KeyboardTab : TabPage {
        // Rows of virtual-key codes. Shift/Ctrl/Alt/Win use the generic codes that the form's
        // KeyDown reports; the Copilot key sits beside the right Alt.
        static readonly int[][] rows = {
            new[] { 27, 0x70, 0x71, 0x72, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7A, 0x7B, 44, 46 },
            new[] { 192, '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', 187, 189, 8 },
            new[] { 9, 'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P', 219, 221, 13 },
            new[] { 20, 'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 186, 222, 188 },
            new[] { 0x10, 226, 'Z', 'X', 'C', 'V', 'B', 'N', 'M', 191, 220, 190, 0x10 },
            new[] { 0x11, 0x5B, 0x12, 32, 0x12, Keys2.VK_F23, 0x11, 37, 38, 40, 39 },
        };
        /// <summary>
        /// A key missing here is 46 px wide. Keys are 4 px apart, and rows 48 px apart (44 px key +
        /// 4).
        /// </summary>
        static readonly Dictionary<int, int> widths = new Dictionary<int, int> {
            {8,90},{9,66},{13,70},{20,78},{0x10,80},{0x11,60},{32,250},{Keys2.VK_F23,60},
        };
        static readonly Dictionary<int, string> labels = new Dictionary<int, string> {
            {0x10,"Shift"},{0x11,"Ctrl"},{0x12,"Alt"},{0x5B,"Win"},
        };
        static readonly Color Plain = Color.FromArgb(240, 240, 240), Used = Color.FromArgb(205, 225, 245);

        readonly Action<Rule, bool> editRule;
        readonly Action showCopilot;
        readonly List<Label> keys = new List<Label>();
        readonly HashSet<int> used = new HashSet<int>(), pressed = new HashSet<int>();

        public KeyboardTab(Action<Rule, bool> editRule, Action showCopilot) : base("Klavye") {
            this.editRule = editRule; this.showCopilot = showCopilot;
            BackColor = Color.White; Padding = new Padding(20);
            var title = Theme.CreateLabel("Klavye", Theme.Big); title.Location = new Point(24, 20);
            var sub = Theme.CreateLabel("Bir tuşa tıklayıp ona kısayol ata. Mavi tuşların kuralı var; bastığın tuş burada yanar.", null, Theme.Muted);
            sub.Location = new Point(26, 52);
            Controls.Add(title); Controls.Add(sub);
            int y = 96;
            foreach (var row in rows) {
                int x = 26;
                foreach (int vk in row) {
                    int w;
                    if (!widths.TryGetValue(vk, out w)) w = 46;
                    string name;
                    var l = new Label {
                        Text = labels.TryGetValue(vk, out name) ? name : Keys2.KeyName(vk), Tag = vk, AutoSize = false,
                        Size = new Size(w, 44), Location = new Point(x, y), BorderStyle = BorderStyle.FixedSingle,
                        TextAlign = ContentAlignment.MiddleCenter, Font = Theme.Base, Cursor = Cursors.Hand
                    };
                    // Tag holds the key's virtual-key code, read back here and in PaintKeys.
                    l.Click += (s, e) => KeyClicked((int)((Label)s).Tag);
                    keys.Add(l); Controls.Add(l);
                    x += w + 4;
                }
                y += 48;
            }
            Reload();
        }

        void KeyClicked(int vk) {
            if (vk == Keys2.VK_F23) { showCopilot(); return; }
            // Only Vk is compared: the first rule on this key opens, whatever its Mods or Enabled.
            var r = Engine.S.Rules.FirstOrDefault(x => x.Vk == vk);
            // A new rule is not added to Engine.S.Rules here. The flag tells editRule to add it.
            editRule(r ?? new Rule { Vk = vk }, r == null);
        }

        void PaintKeys() {
            foreach (var l in keys) {
                int vk = (int)l.Tag;
                bool down = pressed.Contains(vk);
                // A pressed key shows as pressed even when it has a rule.
                l.BackColor = down ? Theme.Accent : used.Contains(vk) ? Used : Plain;
                l.ForeColor = down ? Color.White : Color.Black;
            }
        }

        public void Reload() {
            used.Clear();
            // Disabled rules leave their key plain. The Copilot key is always marked.
            foreach (var r in Engine.S.Rules) if (r.Enabled) used.Add(r.Vk);
            used.Add(Keys2.VK_F23);
            PaintKeys();
        }

        public void KeyEvent(int vk, bool down) {
            if (down) pressed.Add(vk); else pressed.Remove(vk);
            PaintKeys();
        }

        public void ClearPressed() { pressed.Clear(); PaintKeys(); }

        public void Flash(int vk) {
            // The engine may report the Copilot key from another thread than the window's.
            if (InvokeRequired) { BeginInvoke(new Action(() => Flash(vk))); return; }
            KeyEvent(vk, true);
            // This Forms timer ticks on the window's thread. It is disposed on its first tick, so
            // the key stays lit about 300 ms, once.
            var t = new Timer { Interval = 300 };
            t.Tick += (s, e) => { t.Dispose(); KeyEvent(vk, false); };
            t.Start();
        }
    }
}
