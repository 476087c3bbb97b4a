using System.Drawing;
using System.Windows.Forms;

namespace FenraLio {
    /// <summary>Fonts, colours and the label/button factories shared by every tab and dialog.</summary>
    static class Theme {
        public static readonly Font Base = new Font("Segoe UI", 10f);
        public static readonly Font Bold = new Font("Segoe UI", 10f, FontStyle.Bold);
        public static readonly Font Big = new Font("Segoe UI", 14f, FontStyle.Bold);
        public static readonly Font Title = new Font("Segoe UI", 20f, FontStyle.Bold);
        // The header blue; white text sits on it.
        public static readonly Color Accent = Color.FromArgb(0, 90, 170);
        public static readonly Color Muted = Color.FromArgb(110, 110, 110);

        public static Label CreateLabel(string text, Font font, Color? color = null) {
            // A null font falls back to Base.
            var l = new Label { Text = text, AutoSize = true, Font = font ?? Base };
            if (color.HasValue) l.ForeColor = color.Value;
            return l;
        }

        public static Button Btn(string text, bool primary) {
            var b = new Button { Text = text, AutoSize = true, Font = Base, FlatStyle = FlatStyle.Flat, Padding = new Padding(6, 2, 6, 2) };
            // Primary buttons are filled with Accent and carry white text; others are light grey
            // with black text.
            b.FlatAppearance.BorderColor = primary ? Accent : Color.FromArgb(190, 190, 190);
            b.BackColor = primary ? Accent : Color.FromArgb(245, 245, 245);
            b.ForeColor = primary ? Color.White : Color.Black;
            return b;
        }
    }
}
