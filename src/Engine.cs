using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FenraLio {
    /// <summary>
    /// Runs the user's rules: a low-level keyboard hook swallows the keys that a rule takes and
    /// runs its action; SendInput types what the action sends.
    /// </summary>
    static class Engine {
        public static Settings S;
        public static Action CopilotPressed;

        const int WH_KEYBOARD_LL = 13, WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104, LLKHF_INJECTED = 0x10;
        const uint INPUT_KEYBOARD = 1, KEYEVENTF_EXTENDEDKEY = 1, KEYEVENTF_KEYUP = 2, KEYEVENTF_UNICODE = 4;

        delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        struct KBDLLHOOKSTRUCT { public uint vkCode, scanCode, flags, time; public IntPtr dwExtraInfo; }
        [StructLayout(LayoutKind.Sequential)]
        struct MOUSEINPUT { public int dx, dy; public uint mouseData, dwFlags, time; public IntPtr dwExtraInfo; }
        [StructLayout(LayoutKind.Sequential)]
        struct KEYBDINPUT { public ushort wVk, wScan; public uint dwFlags, time; public IntPtr dwExtraInfo; }
        // The union holds MOUSEINPUT too, so INPUT has Windows' size (40 bytes on 64-bit).
        [StructLayout(LayoutKind.Explicit)]
        struct InputUnion { [FieldOffset(0)] public MOUSEINPUT mi; [FieldOffset(0)] public KEYBDINPUT ki; }
        [StructLayout(LayoutKind.Sequential)]
        struct INPUT { public uint type; public InputUnion u; }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        static HookProc proc;      // kept here so the collector never frees the hook's delegate
        static IntPtr hook;
        static int heldMods;       // Modifiers bits of the modifier keys now down
        static readonly HashSet<int> swallowed = new HashSet<int>();

        public static void Start() {
            // A second call returns early, so repeated Starts never install a second hook over the
            // first.
            if (hook != IntPtr.Zero) return;
            proc = Hook;
            hook = SetWindowsHookEx(WH_KEYBOARD_LL, proc, Marshal.GetHINSTANCE(typeof(Engine).Module), 0);
        }

        public static void Stop() {
            if (hook == IntPtr.Zero) return;
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }

        static int ModBit(int vk) {
            if (vk == 0x11 || vk == 0xA2 || vk == 0xA3) return Modifiers.Ctrl;
            if (vk == 0x12 || vk == 0xA4 || vk == 0xA5) return Modifiers.Alt;
            if (vk == 0x10 || vk == 0xA0 || vk == 0xA1) return Modifiers.Shift;
            if (vk == 0x5B || vk == 0x5C) return Modifiers.Win;
            return 0;
        }

        static IntPtr Hook(int nCode, IntPtr wParam, IntPtr lParam) {
            // Windows requires a negative nCode to be passed straight on without looking at
            // lParam.
            if (nCode < 0) return CallNextHookEx(hook, nCode, wParam, lParam);
            var k = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
            // Injected events are our own SendInput (or another tool's): they pass untouched.
            if ((k.flags & LLKHF_INJECTED) != 0) return CallNextHookEx(hook, nCode, wParam, lParam);
            int vk = (int)k.vkCode, msg = (int)wParam;
            bool down = msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN;
            int bit = ModBit(vk);
            if (bit != 0) {
                // Modifier keys are only tracked, never swallowed, so Windows and the foreground
                // app always see their ups and downs. Rules match on this exact set of bits.
                heldMods = down ? heldMods | bit : heldMods & ~bit;
                return CallNextHookEx(hook, nCode, wParam, lParam);
            }
            // The up of a swallowed down is swallowed too, so the app never sees an up without its
            // down. Remove makes each up clear the entry; an up with no entry passes.
            if (!down) return swallowed.Remove(vk) ? (IntPtr)1 : CallNextHookEx(hook, nCode, wParam, lParam);
            Rule r = null;
            if (vk == Keys2.VK_F23) {
                // The Copilot key sends Win+Shift+F23.
                if (CopilotPressed != null) CopilotPressed();
                // The Copilot rule skips the condition check, and CopilotPressed fires even while
                // paused or set to "varsayilan".
                if (!S.Paused && S.Copilot.ActionType != "varsayilan") r = S.Copilot;
            } else if (!S.Paused) {
                // "Listede üstteki çalışır": the first matching rule wins.
                r = S.Rules.FirstOrDefault(x => x.Enabled && x.Vk == vk && x.Mods == heldMods && Holds(x));
                // A "varsayilan" rule that matches first hides every later rule for the same key,
                // and the key passes.
                if (r != null && r.ActionType == "varsayilan") r = null;
            }
            if (r == null) return CallNextHookEx(hook, nCode, wParam, lParam);
            // The key is recorded before returning, so its coming key-up is swallowed as well.
            swallowed.Add(vk);
            // The action runs on a pool thread so the hook returns at once; a slow Process.Start
            // or MessageBox here would stall all keyboard input.
            ThreadPool.QueueUserWorkItem(_ => Run(r, true));
            // A nonzero return stops the key from reaching other hooks and the foreground app.
            return (IntPtr)1;
        }

        /// <summary>Reads the rule's condition as ActionEditor.DescribeCond does.</summary>
        static bool Holds(Rule r) {
            IntPtr w = GetForegroundWindow();
            if (r.Condition == "masaustu") {
                var sb = new StringBuilder(256);
                GetClassName(w, sb, sb.Capacity);
                // Either desktop window class counts as the desktop.
                return sb.ToString() == "Progman" || sb.ToString() == "WorkerW";
            }
            if (r.Condition == "uygulama") {
                uint pid;
                GetWindowThreadProcessId(w, out pid);
                // GetProcessById throws when the process has gone, or for pid 0 when no window is
                // in front; both count as no match.
                try { return string.Equals(Process.GetProcessById((int)pid).ProcessName, r.AppName, StringComparison.OrdinalIgnoreCase); }
                catch { return false; }
            }
            return true;
        }

        static INPUT Key(int vk, bool down) {
            var i = new INPUT { type = INPUT_KEYBOARD };
            i.u.ki.wVk = (ushort)vk;
            // Win and keys such as the arrows need the extended flag, or they are sent as their
            // numeric-pad twins.
            i.u.ki.dwFlags = (down ? 0 : KEYEVENTF_KEYUP) | (Keys2.IsExtended(vk) ? KEYEVENTF_EXTENDEDKEY : 0);
            return i;
        }

        static INPUT Unicode(char c, bool down) {
            var i = new INPUT { type = INPUT_KEYBOARD };
            // wScan carries one UTF-16 unit, so a character outside the BMP goes out as two
            // events, one per surrogate.
            i.u.ki.wScan = c;
            i.u.ki.dwFlags = KEYEVENTF_UNICODE | (down ? 0 : KEYEVENTF_KEYUP);
            return i;
        }

        static void Send(List<INPUT> inputs) {
            // cbSize must be the marshalled INPUT size, or SendInput rejects the whole batch. An
            // empty list makes no call.
            if (inputs.Count > 0) SendInput((uint)inputs.Count, inputs.ToArray(), Marshal.SizeOf(typeof(INPUT)));
        }

        /// <summary>The combination's modifier downs (Win, Ctrl, Alt, Shift), the key, then the ups in reverse.</summary>
        static void Combo(int vk, int mods) {
            int[] order = { Modifiers.Win, Modifiers.Ctrl, Modifiers.Alt, Modifiers.Shift }, keys = { 0x5B, 0x11, 0x12, 0x10 };
            var l = new List<INPUT>();
            // Win+E gives Win down, E down, E up, Win up. Ups go in reverse order, so no modifier
            // is left down.
            for (int i = 0; i < 4; i++) if ((mods & order[i]) != 0) l.Add(Key(keys[i], true));
            l.Add(Key(vk, true)); l.Add(Key(vk, false));
            for (int i = 3; i >= 0; i--) if ((mods & order[i]) != 0) l.Add(Key(keys[i], false));
            Send(l);
        }

        static void Open(string file, string args) {
            try { Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = true }); }
            catch (Exception ex) { MessageBox.Show("Açılamadı: " + file + "\n" + ex.Message, "DrameTec"); }
        }

        /// <summary>
        /// Runs the rule's action. held: the rule's keys are still down, so their modifiers are
        /// released first (a Ctrl tap before Win goes up, so that no Start menu opens).
        /// </summary>
        public static void Run(Rule r, bool held) {
            if (held) {
                // The action reads heldMods when it runs, not when the key was pressed.
                int m = heldMods;
                var l = new List<INPUT>();
                // While Win is held, the Ctrl tap already ends with a Ctrl up, so Ctrl needs no
                // separate release.
                if ((m & Modifiers.Win) != 0) { l.Add(Key(0x11, true)); l.Add(Key(0x11, false)); l.Add(Key(0x5B, false)); }
                else if ((m & Modifiers.Ctrl) != 0) l.Add(Key(0x11, false));
                if ((m & Modifiers.Alt) != 0) l.Add(Key(0x12, false));
                if ((m & Modifiers.Shift) != 0) l.Add(Key(0x10, false));
                Send(l);
            }
            switch (r.ActionType) {
                case "tus": Combo(r.TargetVk, r.TargetMods); break;
                // The "claude" action sends Ctrl+Alt+Space.
                case "claude": Combo(32, Modifiers.Ctrl | Modifiers.Alt); break;
                case "ac": Open(Environment.ExpandEnvironmentVariables(r.Path), r.Args); break;
                // An address without "://" is opened as https.
                case "web": Open(r.Path.Contains("://") ? r.Path : "https://" + r.Path, ""); break;
                case "metin":
                    var l = new List<INPUT>();
                    foreach (char c in r.Text) {
                        // CR is dropped, so a CRLF pair types one Enter, not two.
                        if (c == '\r') continue;
                        if (c == '\n') { l.Add(Key(13, true)); l.Add(Key(13, false)); }
                        else { l.Add(Unicode(c, true)); l.Add(Unicode(c, false)); }
                    }
                    Send(l);
                    break;
            }
        }
    }
}
