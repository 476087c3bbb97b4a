/*
 * Checks Updater against the server named by FENRALIO_SITE: Check must report the offered 1.3.0
 * release, and Download must report progress and return a file whose size and SHA-256 match the
 * offer. Download must throw for a wrong hash, a wrong size or a plain http address.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using FenraLio;
using Xunit;

/// <summary>Against the update-server stand-in that the test command starts (FENRALIO_SITE).</summary>
public class UpdaterTests {
    [Fact]
    public void CheckFindsTheOfferedRelease() {
        var u = Updater.Check();
        Assert.True(u.Available);
        Assert.Equal(10300, u.VersionCode);
        Assert.Equal("1.3.0", u.VersionName);
        Assert.Equal("Yeni klavye", u.Changelog);
        // A hex SHA-256 digest is 64 characters.
        Assert.Equal(64, u.Sha256.Length);
        Assert.True(u.Size > 0);
        Assert.StartsWith("https://localhost:", u.DownloadUrl);
    }

    [Fact]
    public void DownloadGivesTheVerifiedFile() {
        var u = Updater.Check();
        int last = 0;
        string file = Updater.Download(u, p => last = p);
        Assert.Equal(100, last);
        Assert.Equal(u.Size, new FileInfo(file).Length);
        using (var sha = SHA256.Create())
        using (var fs = File.OpenRead(file))
            Assert.Equal(u.Sha256, BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant());
    }

    [Fact]
    public void AFileThatDoesNotMatchIsRefusedAndRemoved() {
        var u = Updater.Check();
        u.Sha256 = new string('0', 64);
        var ex = Assert.Throws<Exception>(() => Updater.Download(u, null));
        Assert.Contains("doğrulanamadı", ex.Message);
        // The rejected download must not remain in the temp folder under its versioned name.
        Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "FenraLio", "FenraLio-Guncelleme-10300.exe")));
        u = Updater.Check();
        // One byte more than the real size triggers the size check.
        u.Size += 1;
        Assert.Contains("boyutu", Assert.Throws<Exception>(() => Updater.Download(u, null)).Message);
    }

    [Fact]
    public void APlainHttpAddressIsRefused() {
        var u = Updater.Check();
        u.DownloadUrl = u.DownloadUrl.Replace("https://", "http://");
        Assert.Contains("https", Assert.Throws<Exception>(() => Updater.Download(u, null)).Message);
    }
}
