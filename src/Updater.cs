/*
 * Asks the update server for the latest release, downloads its installer into a temp folder,
 * checks the file, and starts it. Callers run Check first, pass the returned UpdateInfo to
 * Download, then give the resulting path to RunInstaller. All requests share the Site base address
 * and compare server version codes against CurrentCode. Size and SHA-256 checks run only after the
 * whole file is written, and a file that fails either check is deleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace FenraLio {

    /// <summary>
    /// Filled by Check from the server's "latest" object; a default instance, with Available false,
    /// means there is no release.
    /// </summary>
    public class UpdateInfo {
        public bool   Available;
        public int    VersionCode;
        public string VersionName;
        public string Changelog;
        public string Sha256;
        public string DownloadUrl;
        public long   Size;
    }
    public static class Updater {
        // FENRALIO_SITE points the updater at another server, such as a test one on this machine.
        static readonly string Site = Environment.GetEnvironmentVariable("FENRALIO_SITE") ?? "https://apps-host.example";
        const string Slug = "fenralio";

        // Sürüm → sayısal kod (major*10000 + minor*100 + patch)
        public static int CurrentCode {
            // Turns "1.2.0" into 1*10000 + 2*100 + 0 = 10200; the ordering only holds while minor
            // and patch stay below 100.
            get {
                string[] p = "1.2.0".Split('.');
                return int.Parse(p[0]) * 10000 + int.Parse(p[1]) * 100 + int.Parse(p[2]);
            }
        }

        /// <summary>
        /// Adds TLS 1.2 to the enabled protocols without removing the others, and runs before each
        /// request.
        /// </summary>
        static void Tls() { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; }

        /// <summary>
        /// Returns null for a null dictionary or a missing key, so the callers' ?? defaults apply.
        /// </summary>
        static object Get(Dictionary<string, object> d, string k) {
            object o;
            return d != null && d.TryGetValue(k, out o) ? o : null;
        }

        public static UpdateInfo Check() {
            Tls();
            var req = (HttpWebRequest)WebRequest.Create(Site + "/api/v1/apps/" + Slug + "/latest?versionCode=" + CurrentCode);
            req.Timeout   = 15000;
            req.UserAgent = "FenraLio/1.2.0";
            string json;
            try {
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr   = new StreamReader(resp.GetResponseStream())) json = sr.ReadToEnd();
            } catch (WebException ex) {
                // 404 = henüz yayın yok; hata değil
                var hr = ex.Response as HttpWebResponse;
                if (hr != null && hr.StatusCode == HttpStatusCode.NotFound) return new UpdateInfo();
                // A null Response means no HTTP reply came at all, such as a connection failure or
                // timeout; otherwise the server's error message is passed on.
                throw new Exception(ex.Response == null ? "Siteye ulaşılamadı (internet bağlantısını kontrol edin)." : ex.Message);
            }
            var ser  = new JavaScriptSerializer();
            // A JSON root that is not an object yields null, which leads to an empty UpdateInfo.
            var root = ser.DeserializeObject(json) as Dictionary<string, object>;
            var latest = Get(root, "latest") as Dictionary<string, object>;
            var u = new UpdateInfo();
            if (latest == null) return u;
            u.VersionCode  = Convert.ToInt32(Get(latest, "versionCode") ?? 0);
            u.VersionName  = Convert.ToString(Get(latest, "versionName") ?? "");
            u.Changelog    = Convert.ToString(Get(latest, "changelog") ?? "");
            // Normalised to trimmed lowercase so it can be compared directly with the hex digest
            // Download computes.
            u.Sha256       = Convert.ToString(Get(latest, "sha256") ?? "").Trim().ToLowerInvariant();
            u.Size         = Convert.ToInt64(Get(latest, "size") ?? 0L);
            u.DownloadUrl  = Convert.ToString(Get(latest, "downloadUrl") ?? "");
            object a = Get(root, "updateAvailable");
            u.Available = (a is bool && (bool)a) || u.VersionCode > CurrentCode;
            // The final result is true only when the server code is higher, so a server
            // "updateAvailable": true with versionCode 10200 still gives false.
            if (u.VersionCode <= CurrentCode) u.Available = false;
            return u;
        }

        // Kurulum dosyasını indir + SHA-256 doğrula; dosya yolunu döndürür
        public static string Download(UpdateInfo u, Action<int> progress) {
            Tls();
            if (String.IsNullOrEmpty(u.Sha256)) throw new Exception("Sunucu dosya özetini (SHA-256) vermedi, güvenlik için indirilmedi.");
            // A relative downloadUrl is resolved against Site, and an absolute one replaces it;
            // the https check then applies to the final address.
            Uri url = new Uri(new Uri(Site), u.DownloadUrl);
            if (url.Scheme != "https") throw new Exception("Güncelleme adresi güvenli (https) değil.");

            string dir = Path.Combine(Path.GetTempPath(), "FenraLio");
            Directory.CreateDirectory(dir);
            // Named by version code; any earlier copy is removed so File.Create starts from empty.
            string file = Path.Combine(dir, "FenraLio-Guncelleme-" + u.VersionCode + ".exe");
            if (File.Exists(file)) File.Delete(file);

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Timeout   = 30000;
            req.UserAgent = "FenraLio/1.2.0";
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var src  = resp.GetResponseStream())
            using (var dst  = File.Create(file)) {
                // Prefers the declared Size and falls back to Content-Length, which is -1 when
                // unknown, and then no progress is reported.
                long total = u.Size > 0 ? u.Size : resp.ContentLength;
                long got = 0;
                byte[] buf = new byte[64 * 1024];
                int n;
                while ((n = src.Read(buf, 0, buf.Length)) > 0) {
                    dst.Write(buf, 0, n);
                    got += n;
                    // Reports a percentage capped at 100, e.g. 32768 of 65536 bytes gives 50.
                    if (total > 0 && progress != null) progress((int)Math.Min(100, got * 100 / total));
                }
            }
            // Doğrulama
            if (u.Size > 0 && new FileInfo(file).Length != u.Size) { File.Delete(file); throw new Exception("İndirilen dosyanın boyutu beklenenden farklı."); }
            // The digest is rendered as lowercase hex without dashes, the same format Check stores
            // in Sha256.
            string hash;
            using (var sha = SHA256.Create())
            using (var fs  = File.OpenRead(file)) hash = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
            // The file is deleted before throwing, so an unverified installer is never returned.
            if (hash != u.Sha256) { File.Delete(file); throw new Exception("İndirilen dosya doğrulanamadı (SHA-256 uyuşmuyor)."); }
            return file;
        }

        // Kurulumcuyu --update ile, kendi klasöründe çalıştırır.
        public static void RunInstaller(string file) {
            // Starts the file directly rather than through the shell, with the temp folder as
            // working directory, and returns without waiting for it.
            ProcessStartInfo si = new ProcessStartInfo(file, "--update");
            si.UseShellExecute    = false;
            si.WorkingDirectory   = Path.GetDirectoryName(file);
            Process.Start(si);
        }
    }
}
