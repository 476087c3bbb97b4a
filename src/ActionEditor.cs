/*
 * Lets the user pick what a key rule does and fill in that action's target, then moves values
 * between the controls and a Rule. The constructor fills items and the type combo in the same
 * order, and each selection change makes LayoutBody rebuild body with the controls for the chosen
 * key. LoadRule copies a Rule into the controls, and StoreRule checks them and writes them back,
 * returning an error message or null. The static Describe and DescribeCond turn a stored Rule into
 * short summary text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenraLio
{
    /// <summary>"Ne yapsın?" kutucuğu + hedef (tuş / program / metin ...) düzenleyici.</summary>
    class ActionEditor : UserControl
    {
        /// <summary>
        /// Its entries are the display texts from items, added in the same order, so SelectedIndex
        /// indexes items directly.
        /// </summary>
        readonly ComboBox type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 420, Font = Theme.Base };
        readonly Panel body = new Panel { Width = 600, Height = 170 };
        /// <summary>
        /// The target, path, args, url and text controls are created once and only moved in and out
        /// of body by LayoutBody, so what the user typed survives switching the action type back
        /// and forth.
        /// </summary>
        readonly CaptureBox target = new CaptureBox();
        readonly TextBox path = new TextBox { Width = 380, Font = Theme.Base };
        readonly TextBox args = new TextBox { Width = 380, Font = Theme.Base };
        readonly TextBox url = new TextBox { Width = 460, Font = Theme.Base };
        readonly TextBox text = new TextBox { Width = 460, Height = 90, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = Theme.Base };
        /// <summary>
        /// Pairs of stored action key and shown text. The list order is the combo order and decides
        /// which action index 0, the default, means.
        /// </summary>
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public ActionEditor(bool copilot)
        {
            Width = 620; Height = 230; Font = Theme.Base;
            // With copilot true the two extra entries come first, so index 0 becomes the first of
            // them; otherwise index 0 is "tus".
            if (copilot)
            {
                items.Add(new KeyValuePair<string, string>("claude", "Claude hızlı girişini aç (Ctrl+Alt+Boşluk)"));
                items.Add(new KeyValuePair<string, string>("varsayilan", "Windows'un varsayılanı (Copilot'u aç)"));
            }
            items.Add(new KeyValuePair<string, string>("tus", "Başka bir kısayol gönder"));
            items.Add(new KeyValuePair<string, string>("ac", "Program, dosya veya klasör aç"));
            items.Add(new KeyValuePair<string, string>("web", "Web sitesi aç"));
            items.Add(new KeyValuePair<string, string>("metin", "Metin yaz"));
            items.Add(new KeyValuePair<string, string>("engelle", "Hiçbir şey yapma (tuşu kapat)"));
            foreach (var it in items) type.Items.Add(it.Value);
            // LayoutBody runs on every selection change. That includes the SelectedIndex = 0 set
            // below, which fills body for the first time.
            type.SelectedIndexChanged += (s, e) => LayoutBody();

            Controls.Add(Theme.CreateLabel("Ne yapsın?", Theme.Bold));
            Controls[0].Location = new Point(0, 0);
            type.Location = new Point(0, 26);
            Controls.Add(type);
            body.Location = new Point(0, 64);
            Controls.Add(body);
            // This is set after body is added, so the LayoutBody call it triggers has a parent to
            // fill.
            type.SelectedIndex = 0;
        }

        /// <summary>
        /// With nothing selected this falls back to "tus". StoreRule and LayoutBody then behave as if
        /// "send another shortcut" were chosen.
        /// </summary>
        string ActionType { get { return type.SelectedIndex >= 0 ? items[type.SelectedIndex].Key : "tus"; } }

        void LayoutBody()
        {
            // Clear only detaches the previous controls; the reused fields come back when their
            // case adds them again.
            body.Controls.Clear();
            int y = 0;
            // The lambda captures y, so each add places its control at the running offset and
            // moves it down by the control's height plus 6; a 20-pixel control at y 0 leaves the
            // next one at y 26.
            Action<Control> add = (c) => { c.Location = new Point(0, y); body.Controls.Add(c); y += c.Height + 6; };
            switch (ActionType)
            {
                case "claude":
                    add(Theme.CreateLabel("Claude masaüstü uygulaması açıkken hızlı giriş kutusu açılır.\nClaude ayarlarında Ctrl+Alt+Boşluk kısayolu açık olmalı.", null, Theme.Muted));
                    break;
                case "varsayilan":
                    add(Theme.CreateLabel("DrameTec bu tuşa karışmaz, Windows ne yapıyorsa o olur.", null, Theme.Muted));
                    break;
                case "tus":
                    add(Theme.CreateLabel("Gönderilecek kısayol:", null));
                    add(target);
                    add(Theme.CreateLabel("Örnek: Ctrl+N yerine Win+E göndermek gibi.", null, Theme.Muted));
                    break;
                case "ac":
                    add(Theme.CreateLabel("Açılacak program, dosya veya klasör:", null));
                    var row = new FlowLayoutPanel { Width = 600, Height = 34, WrapContents = false };
                    row.Controls.Add(path);
                    var pickFile = Theme.Btn("Dosya…", false);
                    pickFile.Click += delegate
                    {
                        // Choosing a file or folder only writes path.Text; cancelling either
                        // dialog leaves it as it was.
                        using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Programlar|*.exe;*.lnk;*.bat;*.cmd|Tüm dosyalar|*.*" })
                            if (dlg.ShowDialog() == DialogResult.OK) path.Text = dlg.FileName;
                    };
                    var pickFolder = Theme.Btn("Klasör…", false);
                    pickFolder.Click += delegate
                    {
                        using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                            if (dlg.ShowDialog() == DialogResult.OK) path.Text = dlg.SelectedPath;
                    };
                    row.Controls.Add(pickFile); row.Controls.Add(pickFolder);
                    add(row);
                    var quick = new FlowLayoutPanel { Width = 600, Height = 32, WrapContents = false };
                    quick.Controls.Add(new Label { Text = "Hazır:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
                    // Each pair is a link caption and the value put into path. The values are
                    // written as they stand, with %USERPROFILE% left unexpanded in the text.
                    string[][] qs = new[] {
                        new[] { "Masaüstü", "%USERPROFILE%\\Desktop" },
                        new[] { "İndirilenler", "%USERPROFILE%\\Downloads" },
                        new[] { "Belgeler", "%USERPROFILE%\\Documents" },
                        new[] { "Hesap Makinesi", "calc.exe" },
                        new[] { "Not Defteri", "notepad.exe" } };
                    foreach (var qv in qs)
                    {
                        LinkLabel l = new LinkLabel { Text = qv[0], AutoSize = true, Padding = new Padding(4, 6, 4, 0), LinkColor = Theme.Accent };
                        // qv is the foreach variable, which C# scopes per iteration, so each link
                        // keeps its own value.
                        l.Click += delegate { path.Text = qv[1]; };
                        quick.Controls.Add(l);
                    }
                    add(quick);
                    add(Theme.CreateLabel("Ek parametre (isteğe bağlı):", null));
                    add(args);
                    break;
                case "web":
                    add(Theme.CreateLabel("Web adresi:", null));
                    add(url);
                    break;
                case "metin":
                    add(Theme.CreateLabel("Yazılacak metin:", null));
                    add(text);
                    break;
                case "engelle":
                    add(Theme.CreateLabel("Tuşa basıldığında hiçbir şey olmaz.", null, Theme.Muted));
                    break;
            }
        }

        public void LoadRule(Rule r)
        {
            // An ActionType not in items, including one offered only when copilot is true, gives
            // -1 and falls back to index 0.
            int idx = items.FindIndex(delegate(KeyValuePair<string, string> i) { return i.Key == r.ActionType; });
            type.SelectedIndex = idx < 0 ? 0 : idx;
            // The target shortcut is loaded whatever the action type, so it is already filled if
            // the user switches to "tus".
            target.Set(r.TargetVk, r.TargetMods);
            // ac and web both keep their value in Path, so only the box matching the stored type
            // is filled and the other is cleared.
            path.Text = r.ActionType == "ac" ? r.Path : "";
            url.Text = r.ActionType == "web" ? r.Path : "";
            args.Text = r.Args ?? "";
            text.Text = r.Text ?? "";
            // LayoutBody is called even when the index did not change, because then
            // SelectedIndexChanged would not fire.
            LayoutBody();
        }

        /// <summary>Hatalıysa hata mesajı döner.</summary>
        public string StoreRule(Rule r)
        {
            // ActionType is written before the checks, so r is already changed when an error
            // message comes back.
            r.ActionType = ActionType;
            switch (ActionType)
            {
                case "tus":
                    if (target.Vk == 0) return "Gönderilecek kısayolu seçin.";
                    r.TargetVk = target.Vk; r.TargetMods = target.Mods;
                    break;
                case "ac":
                    if (path.Text.Trim() == "") return "Açılacak programı veya klasörü seçin.";
                    r.Path = path.Text.Trim(); r.Args = args.Text.Trim();
                    break;
                case "web":
                    if (url.Text.Trim() == "") return "Web adresini yazın.";
                    r.Path = url.Text.Trim();
                    break;
                case "metin":
                    // Unlike the other fields the text is not trimmed, so only an empty string is
                    // rejected, and spaces or line breaks are kept.
                    if (text.Text == "") return "Yazılacak metni girin.";
                    r.Text = text.Text;
                    break;
            }
            // Types with no case here, such as engelle, need no target and store only ActionType.
            return null;
        }

        public static string Describe(Rule r)
        {
            switch (r.ActionType)
            {
                case "claude": return "Claude hızlı girişini açar";
                case "varsayilan": return "Windows varsayılanı";
                case "tus": return "Kısayol gönderir: " + Keys2.Combo(r.TargetVk, r.TargetMods);
                case "ac": return "Açar: " + r.Path;
                case "web": return "Web: " + r.Path;
                // Text longer than 30 characters is cut to its first 30 plus an ellipsis before
                // line feeds become spaces; a 45-character text shows 30 characters and the
                // ellipsis.
                case "metin": return "Yazar: " + (r.Text.Length > 30 ? r.Text.Substring(0, 30) + "…" : r.Text).Replace("\n", " ");
                case "engelle": return "Hiçbir şey yapmaz";
            }
            return "";
        }

        public static string DescribeCond(Rule r)
        {
            if (r.Condition == "masaustu") return "Yalnız masaüstünde";
            if (r.Condition == "uygulama") return "Yalnız " + r.AppName + " içinde";
            // Any other Condition value, null included, reads as everywhere.
            return "Her yerde";
        }
    }
}
