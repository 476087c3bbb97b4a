using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraLio {
    /// <summary>
    /// Records a key combination: the key pressed in the box with the Ctrl/Alt/Shift held, plus a
    /// "Win" tick, because Windows keeps Win+key combinations away from a focused window.
    /// </summary>
    class CaptureBox : UserControl {
        readonly TextBox box = new TextBox { ReadOnly = true, Width = 300, BackColor = Color.White, Font = Theme.Base };
        readonly CheckBox win = new CheckBox { Text = "Win", AutoSize = true, Font = Theme.Base };
        public int Vk { get; private set; }
        public int Mods { get; private set; }
        public event EventHandler Changed;

        public CaptureBox() {
            Width = 400; Height = 30;
            box.Location = new Point(0, 0);
            win.Location = new Point(312, 2);
            Controls.Add(box); Controls.Add(win);
            // Tab, Enter and the arrows would otherwise move focus instead of reaching KeyDown.
            box.PreviewKeyDown += (s, e) => {
                if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter || (e.KeyCode >= Keys.Left && e.KeyCode <= Keys.Down)) e.IsInputKey = true;
            };
            box.KeyDown += (s, e) => {
                e.Handled = e.SuppressKeyPress = true;
                if (Keys2.IsModifier((int)e.KeyCode)) return;
                Set((int)e.KeyCode, (e.Control ? Modifiers.Ctrl : 0) | (e.Alt ? Modifiers.Alt : 0) | (e.Shift ? Modifiers.Shift : 0) | (Mods & Modifiers.Win));
            };
            // Set ticks the box itself; only a tick that differs from Mods is the user's.
            win.CheckedChanged += (s, e) => {
                if (win.Checked != ((Mods & Modifiers.Win) != 0)) Set(Vk, win.Checked ? Mods | Modifiers.Win : Mods & ~Modifiers.Win);
            };
            Set(0, 0);
        }

        public void Set(int vk, int mods) {
            Vk = vk; Mods = mods;
            box.Text = vk == 0 ? "Buraya tıklayıp tuşlara basın" : Keys2.Combo(vk, mods);
            win.Checked = (mods & Modifiers.Win) != 0;
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
}
