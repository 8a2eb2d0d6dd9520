/*
 * Runs the built MRUpdater.exe as a separate process against temp folders and checks what it
 * leaves on disk. A normal run copies a staged folder tree over a target, deletes the staged
 * folder and starts the named entry program. A run with too few arguments only writes its log.
 * TMPDIR is pointed at a per-test folder so that the updater's log file can be read after it
 * exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class MRUpdaterTests
{
    /// <summary>
    /// Each call creates and returns a new, empty folder under the system temp path, with a GUID
    /// name so that parallel or repeated runs never share it.
    /// </summary>
    internal static string NewDir()
    {
        var d = Path.Combine(Path.GetTempPath(), "mrt_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    // Runs the real MRUpdater.exe with its temp path (and so its log) in logDir.
    static void RunUpdater(string logDir, params string[] args)
    {
        // Each argument is wrapped in double quotes so that paths with spaces stay single
        // arguments. UseShellExecute must be false for EnvironmentVariables to apply.
        var psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MRUpdater.exe"),
            string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""))) { UseShellExecute = false };
        psi.EnvironmentVariables["TMPDIR"] = logDir;
        // The fact fails if the updater is still running after 30 seconds.
        using (var p = Process.Start(psi)) Assert.True(p.WaitForExit(30000));
    }

    [Fact]
    public void ReplacesFilesDeletesTempAndRestartsEntry()
    {
        string temp = NewDir(), target = NewDir(), logDir = NewDir();
        Directory.CreateDirectory(Path.Combine(temp, "sub"));
        File.WriteAllText(Path.Combine(temp, "a.txt"), "new a");
        File.WriteAllText(Path.Combine(temp, "sub", "b.txt"), "new b");
        // A file named MRUpdater.exe in the staged folder must not be copied over the target.
        File.WriteAllText(Path.Combine(temp, "MRUpdater.exe"), "not me");
        File.WriteAllText(Path.Combine(target, "a.txt"), "old a");
        var entry = Path.Combine(target, "run.sh");
        File.WriteAllText(entry, "#!/bin/sh\necho started > \"" + Path.Combine(target, "mark.txt") + "\"\n");
        Process.Start("chmod", "+x \"" + entry + "\"").WaitForExit();

        RunUpdater(logDir, temp, target, "run.sh", "2");

        Assert.Equal("new a", File.ReadAllText(Path.Combine(target, "a.txt")));
        Assert.Equal("new b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        Assert.False(File.Exists(Path.Combine(target, "MRUpdater.exe")));
        Assert.False(Directory.Exists(temp));
        var mark = Path.Combine(target, "mark.txt");
        // The entry script is started without the updater waiting for it, so the fact polls up to
        // 5 seconds for the file it writes.
        for (int i = 0; i < 50 && !File.Exists(mark); i++) System.Threading.Thread.Sleep(100);
        Assert.True(File.Exists(mark));
        Assert.Contains("run.sh", File.ReadAllText(Path.Combine(logDir, "MRUpdater.log")));
    }

    [Fact]
    public void FewerThanThreeArgumentsIsLoggedAndChangesNothing()
    {
        string temp = NewDir(), target = NewDir(), logDir = NewDir();
        File.WriteAllText(Path.Combine(temp, "a.txt"), "new a");

        RunUpdater(logDir, temp, target);

        Assert.True(File.Exists(Path.Combine(temp, "a.txt")));
        Assert.Empty(Directory.GetFiles(target));
        Assert.True(File.Exists(Path.Combine(logDir, "MRUpdater.log")));
    }
}
