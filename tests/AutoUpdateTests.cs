/*
 * xUnit tests for the auto-update library, run against a local HTTP server. They cover manifest
 * fetch and serialization, version and per-file checks, applying in place or through MRUpdater,
 * resumable hash-checked downloads, settings persistence and hash comparison. TestServer serves
 * bytes from its Files map by path, answers an open-ended Range header with 206 and records each
 * request. Apply learns the engine's temp folder from its log line, so tests can check that the
 * folder is removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyriBex.AutoUpdate;
using Xunit;

// An update server on 127.0.0.1 that answers Range and records what it was asked.
sealed class TestServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    /// <summary>
    /// Keys are request paths without the leading slash and use forward slashes, such as
    /// "sub/b.txt".
    /// </summary>
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    /// <summary>
    /// Each entry is the path, plus a space and the Range header when one was sent, for example
    /// "a.txt bytes=5-".
    /// </summary>
    public readonly List<string> Requests = new List<string>();
    public readonly string Url;

    public TestServer()
    {
        // Binding port 0 makes the system choose a free port, which is read and released before
        // HttpListener claims it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port;
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        // The serving loop runs on the thread pool and is not awaited; Dispose stops it.
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once the listener is stopped, which ends the loop.
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            var path = ctx.Request.Url.AbsolutePath.TrimStart('/');
            var range = ctx.Request.Headers["Range"];
            lock (Requests) Requests.Add(path + (range == null ? "" : " " + range));
            byte[] body;
            // An unknown path gets a 404 but is still recorded above.
            if (!Files.TryGetValue(path, out body)) { ctx.Response.StatusCode = 404; ctx.Response.Close(); continue; }
            if (range != null)
            {
                // Only the "bytes=N-" form is parsed: "bytes=5-" gives from = 5, and the body is
                // sent from the sixth byte on.
                int from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                ctx.Response.StatusCode = 206;
                body = body.Skip(from).ToArray();
            }
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }

    public void Dispose() { _listener.Stop(); }
}

public class AutoUpdateTests
{
    static readonly byte[] NewA = Encoding.UTF8.GetBytes("version two of a");
    static readonly byte[] NewB = Encoding.UTF8.GetBytes("version two of b, in a subfolder");

    /// <summary>
    /// Builds a manifest with version 2.0 and minimum 1.0. The second file has a backslash
    /// RelativePath, while the server stores it as "sub/b.txt".
    /// </summary>
    static UpdateManifest Manifest(string url, string entry = "host.exe") => new UpdateManifest
    {
        ApplicationId = "t", Version = "2.0", MinVersion = "1.0", Url = url, EntryPoint = entry,
        Files =
        {
            new ManifestFile { Name = "a.txt", Size = NewA.Length, Hash = HashUtil.Sha256(NewA) },
            new ManifestFile { Name = "b.txt", Size = NewB.Length, Hash = HashUtil.Sha256(NewB), RelativePath = "sub\\b.txt" },
        }
    };

    static TestServer ServerWithFiles()
    {
        var server = new TestServer();
        server.Files["a.txt"] = NewA;
        server.Files["sub/b.txt"] = NewB;
        return server;
    }

    [Fact]
    public async Task FetchManifestReadsUpdateListOverHttp()
    {
        using (var server = new TestServer())
        {
            server.Files["UpdateList.xml"] = Encoding.UTF8.GetBytes(ManifestSerializer.ToXml(Manifest(server.Url)));
            // The server holds only UpdateList.xml, so the fetch must request that name under the
            // given base URL.
            var manifest = await new UpdateEngine(MRUpdaterTests.NewDir()).FetchManifestAsync(server.Url + "/");
            Assert.Equal("2.0", manifest.Version);
            Assert.Equal("sub\\b.txt", manifest.Files[1].RelativePath);
            Assert.Equal(NewA.Length, manifest.Files[0].Size);
        }
    }

    [Fact]
    public void EvaluateChecksVersionsThenEachFile()
    {
        var dir = MRUpdaterTests.NewDir();
        var engine = new UpdateEngine(dir);
        var manifest = Manifest("http://unused");
        File.WriteAllBytes(Path.Combine(dir, "a.txt"), NewA);

        Assert.False(engine.Evaluate(manifest, "2.0.0.0").HasUpdate);
        Assert.False(engine.Evaluate(manifest, "3.0").HasUpdate);

        // A version below MinVersion forces a full update that lists every file.
        var full = engine.Evaluate(manifest, "0.5");
        Assert.True(full.ForceFull);
        Assert.Equal(2, full.FilesToUpdate.Count);

        // Between MinVersion and Version only changed files are listed; a.txt already has the
        // right bytes.
        var some = engine.Evaluate(manifest, "1.5");
        Assert.False(some.ForceFull);
        Assert.Equal(new[] { "b.txt" }, some.FilesToUpdate.Select(f => f.Name));

        // A file of the wrong size is listed, and so is one of the right size whose bits differ,
        // which the hash catches.
        File.WriteAllBytes(Path.Combine(dir, "a.txt"), NewB);
        Assert.Contains("a.txt", engine.Evaluate(manifest, "1.5").FilesToUpdate.Select(f => f.Name));
        File.WriteAllBytes(Path.Combine(dir, "a.txt"), NewA.Select(b => (byte)(b ^ 1)).ToArray());
        Assert.Contains("a.txt", engine.Evaluate(manifest, "1.5").FilesToUpdate.Select(f => f.Name));

        // With no hash and no size, only the file version is left to compare; the test expects
        // a.txt to be listed.
        manifest.Files[0].Hash = null;
        manifest.Files[0].Size = 0;
        manifest.Files[0].Version = "2.0.0.0";
        Assert.Contains("a.txt", engine.Evaluate(manifest, "1.5").FilesToUpdate.Select(f => f.Name));
    }

    static async Task<string> Apply(UpdateEngine engine, UpdateManifest manifest, UpdateResult result)
    {
        string temp = null;
        // The engine logs its temp folder with this prefix, and the handler stores the text after
        // it.
        engine.Log += m => { if (m.StartsWith("临时目录: ")) temp = m.Substring("临时目录: ".Length); };
        await engine.ApplyAsync(manifest, result, restartIfNeeded: false);
        return temp;
    }

    [Fact]
    public async Task ApplyInPlaceCopiesFilesKeepingPathsAndDeletesTemp()
    {
        var dir = MRUpdaterTests.NewDir();
        File.WriteAllText(Path.Combine(dir, "a.txt"), "old");
        using (var server = ServerWithFiles())
        {
            var engine = new UpdateEngine(dir);
            var manifest = Manifest(server.Url);
            var temp = await Apply(engine, manifest, engine.Evaluate(manifest, "1.5"));
            Assert.Equal(NewA, File.ReadAllBytes(Path.Combine(dir, "a.txt")));
            Assert.Equal(NewB, File.ReadAllBytes(Path.Combine(dir, "sub", "b.txt")));
            // The temp folder is gone once an in-place apply returns.
            Assert.False(Directory.Exists(temp));
        }
    }

    [Fact]
    public async Task ApplyRefusesAPathOutsideTheTempFolder()
    {
        using (var server = ServerWithFiles())
        {
            var engine = new UpdateEngine(MRUpdaterTests.NewDir());
            var manifest = Manifest(server.Url);
            // A RelativePath that climbs out of the temp folder must make ApplyAsync throw
            // InvalidOperationException.
            manifest.Files[1].RelativePath = "..\\..\\escaped.txt";
            await Assert.ThrowsAsync<InvalidOperationException>(() => engine.ApplyAsync(manifest, engine.Evaluate(manifest, "1.5"), false));
        }
    }

    [Fact]
    public async Task ApplyThroughMRUpdaterWhenTheEntryProgramIsAmongTheFiles()
    {
        var dir = MRUpdaterTests.NewDir();
        // The helper is copied into the app folder; this test expects the engine to hand off to it
        // when the entry program is one of the files.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MRUpdater.exe"), Path.Combine(dir, "MRUpdater.exe"));
        using (var server = ServerWithFiles())
        {
            var engine = new UpdateEngine(dir);
            // The entry point "a.txt" is in the update list, which selects the MRUpdater route.
            var manifest = Manifest(server.Url, "a.txt");
            var temp = await Apply(engine, manifest, engine.Evaluate(manifest, "1.5"));
            var b = Path.Combine(dir, "sub", "b.txt");
            // The helper runs in its own process, so the test polls up to 100 times 100 ms, about
            // 10 s, for it to copy b.txt and delete the temp folder.
            for (int i = 0; i < 100 && (Directory.Exists(temp) || !File.Exists(b)); i++) Thread.Sleep(100);
            Assert.Equal(NewA, File.ReadAllBytes(Path.Combine(dir, "a.txt")));
            Assert.Equal(NewB, File.ReadAllBytes(b));
            Assert.False(Directory.Exists(temp));
        }
    }

    [Fact]
    public async Task ApplyThroughBootstrapWithoutMRUpdaterThrows()
    {
        using (var server = ServerWithFiles())
        {
            var engine = new UpdateEngine(MRUpdaterTests.NewDir());
            var manifest = Manifest(server.Url);
            // Version 0.1 is below MinVersion, and the forced full update throws
            // FileNotFoundException when MRUpdater.exe is absent from the app folder.
            await Assert.ThrowsAsync<FileNotFoundException>(() => engine.ApplyAsync(manifest, engine.Evaluate(manifest, "0.1"), false));
        }
    }

    [Fact]
    public async Task DownloadReportsProgressAndChecksTheHash()
    {
        using (var server = ServerWithFiles())
        {
            var dest = Path.Combine(MRUpdaterTests.NewDir(), "x", "a.txt");
            var downloader = new FileDownloader(5000);
            long last = 0;
            downloader.ProgressChanged += (done, total) => last = total;
            // The expected hash is passed in uppercase and is still accepted.
            await downloader.DownloadAsync(server.Url + "/a.txt", dest, HashUtil.Sha256(NewA).ToUpper());
            Assert.Equal(NewA, File.ReadAllBytes(dest));
            // The last total reported equals the file length.
            Assert.Equal(NewA.Length, last);
        }
    }

    [Fact]
    public async Task DownloadResumesAPartialFileWithRange()
    {
        using (var server = ServerWithFiles())
        {
            var dest = Path.Combine(MRUpdaterTests.NewDir(), "a.txt");
            // Five bytes are already on disk, so exactly one request with "bytes=5-" must complete
            // the file.
            File.WriteAllBytes(dest, NewA.Take(5).ToArray());
            await new FileDownloader().DownloadAsync(server.Url + "/a.txt", dest, HashUtil.Sha256(NewA));
            Assert.Equal(NewA, File.ReadAllBytes(dest));
            Assert.Equal(new[] { "a.txt bytes=5-" }, server.Requests);
        }
    }

    [Fact]
    public async Task DownloadWithAWrongHashFailsAfterThreeTriesNamingTheUrl()
    {
        using (var server = ServerWithFiles())
        {
            var url = server.Url + "/a.txt";
            var ex = await Assert.ThrowsAsync<Exception>(() =>
                new FileDownloader().DownloadAsync(url, Path.Combine(MRUpdaterTests.NewDir(), "a.txt"), HashUtil.Sha256(NewB)));
            Assert.Contains(url, ex.Message);
            // Three recorded requests mean three tries.
            Assert.Equal(3, server.Requests.Count(r => r.StartsWith("a.txt")));
        }
    }

    [Fact]
    public void ManifestSavesAndLoadsAsFileAndText()
    {
        var path = Path.Combine(MRUpdaterTests.NewDir(), "UpdateList.xml");
        ManifestSerializer.Save(Manifest("http://x"), path);
        var loaded = ManifestSerializer.Load(path);
        Assert.Equal("sub\\b.txt", loaded.Files[1].RelativePath);
        // The hash survives a round trip through the XML text as well as through the file.
        Assert.Equal(HashUtil.Sha256(NewB), ManifestSerializer.FromXml(ManifestSerializer.ToXml(loaded)).Files[1].Hash);
    }

    [Fact]
    public void UpdateConfigSavesAndLoadsAndIsNullWithoutAFile()
    {
        var dir = MRUpdaterTests.NewDir();
        // Load returns null when the folder has no settings file; Silent comes back false when it
        // was never set.
        Assert.Null(UpdateConfig.Load(dir));
        new UpdateConfig { ServerUrl = "http://x", CurrentVersion = "1.2", AutoUpdate = true }.Save(dir);
        var config = UpdateConfig.Load(dir);
        Assert.Equal("1.2", config.CurrentVersion);
        Assert.True(config.AutoUpdate);
        Assert.False(config.Silent);
    }

    [Fact]
    public void HashesCompareIgnoringCaseAndBlanks()
    {
        var path = Path.Combine(MRUpdaterTests.NewDir(), "abc");
        File.WriteAllText(path, "abc");
        // Both the file overload and the byte overload must give this lowercase hex digest for the
        // three bytes "abc".
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", HashUtil.Sha256(path));
        Assert.Equal(HashUtil.Sha256(path), HashUtil.Sha256(Encoding.ASCII.GetBytes("abc")));
        // Comparison trims blanks and ignores case, while two empty strings or a null never count
        // as equal.
        Assert.True(HashUtil.EqualsHash(" ABC12 ", "abc12"));
        Assert.False(HashUtil.EqualsHash("", ""));
        Assert.False(HashUtil.EqualsHash("abc", null));
    }
}
