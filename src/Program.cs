/*
 * Starts the program by loading settings into Engine.S and starting the engine before running the
 * main window's message loop. It also manages a per-user Run registry value named DrameTec, which
 * launches the quoted executable at sign-in.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenraLio {
    static class Program {
        // The first commit ships no art, so the tray and the windows use the system's placeholder.
        public static readonly Icon AppIcon = SystemIcons.Application;
        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Engine.S = Settings.Load();
            Engine.Start();
            Application.Run(new MainForm());
        }

        public static bool StartupEnabled {
            // Startup counts as enabled only when the Run key exists and holds a DrameTec value;
            // what that value contains is not checked.
            get { using (var k = Registry.CurrentUser.OpenSubKey(RunKey)) return k != null && k.GetValue("DrameTec") != null; }
        }

        public static void SetStartup(bool on) {
            using (var k = Registry.CurrentUser.CreateSubKey(RunKey)) {
                // The path is quoted so a folder with spaces still launches. DeleteValue with
                // false does not throw when the value is already gone.
                if (on) k.SetValue("DrameTec", "\"" + Application.ExecutablePath + "\"");
                else k.DeleteValue("DrameTec", false);
            }
        }

        // Returns whether it was removed; the caller then ends the program as the tray's "Çıkış" does.
        public static bool Uninstall(bool silent) {
            if (!silent && MessageBox.Show("DrameTec kaldırılsın mı? Kısayollarınız ve ayarlarınız silinir.", "DrameTec",
                MessageBoxButtons.YesNo) != DialogResult.Yes) return false;
            // A silent call skips the confirmation. Removal drops the startup entry, then deletes
            // the settings folder and everything under it.
            SetStartup(false);
            if (Directory.Exists(Settings.Dir)) Directory.Delete(Settings.Dir, true);
            return true;
        }

        public static void ExitApp() {
            // The engine is stopped before the message loop is told to end.
            Engine.Stop();
            Application.Exit();
        }
    }
}
