/*
 * Defines the stored configuration: each Rule pairs a trigger key code and modifier mask with a
 * condition and an action type, plus fields used by particular action types. Settings holds the
 * rule list, one separate Copilot rule and a few flags, kept as JSON in a FenraLio folder under
 * the roaming application data directory. Load always returns an object with Rules and Copilot
 * filled in, and Save replaces the file through a temporary copy. Keys2 turns key codes and masks
 * into display text and parses such text back into codes.
 */
namespace FenraLio {
    public class Rule {
        public string Id { get; set; }
        public bool Enabled { get; set; }
        public int Vk { get; set; }
        public int Mods { get; set; }        // istenen modifier maskesi
        public string Condition { get; set; }
        public string AppName { get; set; }
        public string ActionType { get; set; }
        // tus
        public int TargetVk { get; set; }
        public int TargetMods { get; set; }
        // ac
        public string Path { get; set; }
        public string Args { get; set; }
        // yaz
        public string Text { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Every string property starts empty rather than null, and Id is a fresh GUID written as
        /// 32 hex digits without hyphens ("N" format).
        /// </summary>
        public Rule() { Id = System.Guid.NewGuid().ToString("N"); Enabled = true; Condition = "her"; ActionType = "tus"; AppName = ""; Path = ""; Args = ""; Text = ""; Note = ""; }
        /// <summary>
        /// Shallow copy; every property is an int, bool or immutable string, so the copy is
        /// independent, but it keeps the source's Id.
        /// </summary>
        public Rule Clone() { return (Rule)MemberwiseClone(); }
    }
    public class Settings {
        public System.Collections.Generic.List<Rule> Rules { get; set; }
        public Rule Copilot { get; set; }
        public bool Paused { get; set; }
        public bool TrayHintShown { get; set; }
        public bool AutoCheckUpdates { get; set; }
        public Settings() { Rules = new System.Collections.Generic.List<Rule>(); AutoCheckUpdates = true; }
        public static string Dir { get { return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "FenraLio"); } }
        static string FilePath { get { return System.IO.Path.Combine(Dir, "ayarlar.json"); } }
        public static Settings Load() {
            Settings s = null;
            // Any failure while reading or deserializing is swallowed, so a missing file and a
            // corrupt file both yield default settings.
            try {
                if (System.IO.File.Exists(FilePath))
                    s = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Settings>(System.IO.File.ReadAllText(FilePath, System.Text.Encoding.UTF8));
            } catch { }
            if (s == null) s = new Settings();
            // A file can set Rules to null explicitly, and Copilot stays null when absent because
            // the constructor gives it no value.
            if (s.Rules == null) s.Rules = new System.Collections.Generic.List<Rule>();
            // The object initializer runs after the constructor, so this default rule still gets a
            // new Id, Enabled true and Condition "her".
            if (s.Copilot == null) s.Copilot = new Rule { Vk = Keys2.VK_F23, ActionType = "claude", Note = "Copilot tuşu" };
            return s;
        }
        public void Save() {
            System.IO.Directory.CreateDirectory(Dir);
            // The full JSON goes to a .tmp file first, so the existing file is untouched if the
            // write throws.
            string tmp = FilePath + ".tmp";
            System.IO.File.WriteAllText(tmp, new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(this), System.Text.Encoding.UTF8);
            if (System.IO.File.Exists(FilePath)) System.IO.File.Delete(FilePath);
            System.IO.File.Move(tmp, FilePath);
        }
    }
    public static class Keys2 {
        /// <summary>
        /// 0x86 also falls in KeyName's F-key range (0x86 - 0x6F = 23), but the names table is
        /// checked first and yields "Copilot".
        /// </summary>
        public const int VK_F23 = 0x86;
        static readonly System.Collections.Generic.Dictionary<int, string> names = new System.Collections.Generic.Dictionary<int, string>() {
            {8,"Geri Sil"},{9,"Tab"},{13,"Enter"},{19,"Pause"},{20,"Caps Lock"},{27,"Esc"},{32,"Boşluk"},
            {33,"Page Up"},{34,"Page Down"},{35,"End"},{36,"Home"},{37,"Sol"},{38,"Yukarı"},{39,"Sağ"},{40,"Aşağı"},
            {44,"Print Screen"},{45,"Insert"},{46,"Delete"},{93,"Menü"},
            {106,"Num *"},{107,"Num +"},{109,"Num -"},{110,"Num ,"},{111,"Num /"},{144,"Num Lock"},{145,"Scroll Lock"},
            {186,"Ş"},{187,"+"},{188,"Virgül"},{189,"-"},{190,"Nokta"},{191,"Ö"},{192,"\""},{219,"Ğ"},{220,"Ç"},{221,"Ü"},{222,"İ"},{226,"<"},
            {173,"Sessiz"},{174,"Ses -"},{175,"Ses +"},{176,"Sonraki parça"},{177,"Önceki parça"},{179,"Oynat/Duraklat"},
            {166,"Geri (tarayıcı)"},{167,"İleri (tarayıcı)"},{172,"Ana sayfa (tarayıcı)"},{180,"E-posta"},{183,"Hesap Makinesi"},
            {VK_F23,"Copilot"},
        };
        /// <summary>
        /// Table names win over the generic ranges; then digits and letters use their ASCII value
        /// (65 → "A"), 0x60–0x69 become "Num 0"–"Num 9", 0x70–0x87 become F1–F24 (0x7B → "F12"),
        /// and anything else falls back to the Keys enum name.
        /// </summary>
        public static string KeyName(int vk) {
            string s;
            if (names.TryGetValue(vk, out s)) return s;
            if (vk >= '0' && vk <= '9') return ((char)vk).ToString();
            if (vk >= 'A' && vk <= 'Z') return ((char)vk).ToString();
            if (vk >= 0x60 && vk <= 0x69) return "Num " + (vk - 0x60);
            if (vk >= 0x70 && vk <= 0x87) return "F" + (vk - 0x6F);
            return ((System.Windows.Forms.Keys)vk).ToString();
        }
        /// <summary>
        /// Modifiers are always written in the order Win, Ctrl, Alt, Shift whatever the mask, e.g.
        /// vk 83 with Ctrl and Shift gives "Ctrl+Shift+S"; the F23 key ignores mods.
        /// </summary>
        public static string Combo(int vk, int mods) {
            if (vk == 0) return "";
            if (vk == VK_F23) return "Copilot tuşu";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if ((mods & Modifiers.Win) != 0) sb.Append("Win+");
            if ((mods & Modifiers.Ctrl) != 0) sb.Append("Ctrl+");
            if ((mods & Modifiers.Alt) != 0) sb.Append("Alt+");
            if ((mods & Modifiers.Shift) != 0) sb.Append("Shift+");
            sb.Append(KeyName(vk));
            return sb.ToString();
        }
        static readonly System.Collections.Generic.Dictionary<string, int> parse = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase) {
            {"Tab",9},{"Enter",13},{"Esc",27},{"Space",32},{"Boşluk",32},{"Up",38},{"Down",40},{"Left",37},{"Right",39},
            {"Yukarı",38},{"Aşağı",40},{"Sol",37},{"Sağ",39},{"Delete",46},{"PrintScreen",44},{"Print Screen",44},{"Pause",19},
            {".",190},{"Nokta",190},{",",188},{"Virgül",188},{"Plus",187},{"+",187},{"-",189},{"Home",36},{"End",35},{"Insert",45},
            {"Geri Sil",8},{"Backspace",8},{"Menü",93},{"Page Up",33},{"Page Down",34},{"Caps Lock",20},
            {"Sessiz",173},{"Ses -",174},{"Ses +",175},{"Oynat/Duraklat",179},
            {"Ş",186},{"Ö",191},{"\"",192},{"Ğ",219},{"Ç",220},{"Ü",221},{"İ",222},{"<",226},
        };
        public static bool Parse(string s, out int vk, out int mods) {
            vk = 0; mods = 0;
            int v;
            // The whole string is tried first, so names containing '+' or spaces, like "Ses +",
            // match before splitting.
            if (parse.TryGetValue(s.Trim(), out v)) { vk = v; return true; }
            string[] parts = s.Split('+');
            // "Ctrl++" would split into "Ctrl", "", "", so it is rewritten to "Ctrl+Plus", which
            // maps to 187.
            if (s.EndsWith("++")) parts = (s.Substring(0, s.Length - 2) + "+Plus").Split('+');
            for (int i = 0; i < parts.Length; i++) {
                string p = parts[i].Trim();
                // All parts but the last are modifiers; unknown words are ignored, so "Foo+A"
                // gives vk 65, mods 0 and true.
                if (i < parts.Length - 1) {
                    p = p.ToLowerInvariant();
                    if (p == "ctrl") mods |= Modifiers.Ctrl; else if (p == "alt") mods |= Modifiers.Alt; else if (p == "shift") mods |= Modifiers.Shift; else if (p == "win") mods |= Modifiers.Win;
                } else {
                    // Key part: alias table, then one letter or digit upper-cased ("a" → 65), then
                    // uppercase F plus a number ("F12" → 0x6F + 12 = 0x7B).
                    if (parse.TryGetValue(p, out v)) vk = v;
                    else if (p.Length == 1 && char.IsLetterOrDigit(p[0])) vk = char.ToUpperInvariant(p[0]);
                    else if (p.Length >= 2 && p[0] == 'F' && int.TryParse(p.Substring(1), out v)) vk = 0x6F + v;
                }
            }
            // "Ctrl+" ends with an empty key part, so vk stays 0 and this returns false although
            // mods already holds Ctrl.
            return vk != 0;
        }
        public static bool IsModifier(int vk) {
            return vk == 0x10 || vk == 0x11 || vk == 0x12 || vk == 0x5B || vk == 0x5C || (vk >= 0xA0 && vk <= 0xA5);
        }
        /// <summary>
        /// Fixed membership test, e.g. the 33–40 range from Page Up to Aşağı, Insert, Delete, Print
        /// Screen and 0xA6–0xB7; Enter (13) is not in it.
        /// </summary>
        public static bool IsExtended(int vk) {
            return (vk >= 0x21 && vk <= 0x28) || vk == 0x2D || vk == 0x2E || vk == 0x5B || vk == 0x5C || vk == 0x5D
                || vk == 0xA3 || vk == 0xA5 || vk == 0x6F || vk == 0x90 || vk == 0x2C || (vk >= 0xA6 && vk <= 0xB7);
        }
    }
}
