// Stand-in for the product's installer, which is another program and can't be had here. It is the
// file that stubs/update-server offers: it appends its arguments and working folder to the file
// named by INSTALLER_STUB_LOG (installer-stub.log in the temporary folder when unset) and exits.
using System;
using System.IO;

static class Installer {
    static void Main(string[] args) {
        string log = Environment.GetEnvironmentVariable("INSTALLER_STUB_LOG") ?? Path.Combine(Path.GetTempPath(), "installer-stub.log");
        File.AppendAllText(log, string.Join(" ", args) + " in " + Environment.CurrentDirectory + "\n");
    }
}
