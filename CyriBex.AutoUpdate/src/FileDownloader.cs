/*
 * Downloads one URL to a local file with resume, optional SHA-256 verification and up to three
 * attempts. DownloadAsync runs the retry loop and the hash check, while DownloadOnce makes a
 * single HTTP request that continues from whatever bytes already sit at the destination path, so a
 * failed attempt's partial file becomes the next attempt's starting point. ProgressChanged fires
 * for each chunk written, and FileCompleted fires after the download and any hash check succeed.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CyriBex.AutoUpdate
{
    /// <summary>
    /// 文件下载器：进度回调、请求超时、断点续传、下载后哈希校验、失败重试。
    /// </summary>
    public class FileDownloader
    {
        /// <summary>
        /// Applied both to the wait for a response and to each read or write on the response
        /// stream.
        /// </summary>
        private readonly int _timeoutMs;

        public event Action<string> FileCompleted;
        public event Action<long, long> ProgressChanged;

        public FileDownloader(int timeoutMs = 30_000)
        {
            _timeoutMs = timeoutMs;
        }

        public async Task DownloadAsync(string url, string destPath, string expectedHash = null, CancellationToken ct = default)
        {
            // Path.GetDirectoryName returns null for a root path, and creating "." is then a
            // no-op.
            Directory.CreateDirectory(Path.GetDirectoryName(destPath) ?? ".");
            int attempt = 0;
            while (true)
            {
                ct.ThrowIfCancellationRequested();
                // Attempts 1 and 2 fall into the filtered catch below and wait 500 ms, then 1000
                // ms, before looping.
                attempt++;
                try
                {
                    await DownloadOnce(url, destPath, ct);

                    // With no expected hash, any completed download is accepted.
                    if (!string.IsNullOrEmpty(expectedHash))
                    {
                        var actual = HashUtil.Sha256(destPath);
                        if (!HashUtil.EqualsHash(actual, expectedHash))
                        {
                            File.Delete(destPath); // 坏文件不留作续传的起点
                            throw new Exception($"校验和不匹配: 期望 {expectedHash}, 实际 {actual}");
                        }
                    }

                    FileCompleted?.Invoke(destPath);
                    return;
                }
                catch when (attempt < 3)
                {
                    // 简单重试（网络抖动）
                    await Task.Delay(500 * attempt, ct);
                }
                catch (Exception ex)
                {
                    // Reached on the third failure, so the message reports 3 attempts and keeps
                    // only the last error's message.
                    throw new Exception($"下载失败（已重试 {attempt} 次）: {url}\n{ex.Message}");
                }
            }
        }

        private async Task DownloadOnce(string url, string destPath, CancellationToken ct)
        {
            long existing = File.Exists(destPath) ? new FileInfo(destPath).Length : 0;

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            req.Timeout = _timeoutMs;
            req.ReadWriteTimeout = _timeoutMs;
            req.AllowAutoRedirect = true;
            req.UserAgent = "CyriBexAutoUpdate/1.0";
            // Requests only the missing tail: a 1000-byte partial file asks for bytes from offset
            // 1000 onward.
            if (existing > 0) req.AddRange(existing);

            using (var response = (HttpWebResponse)await req.GetResponseAsync())
            {
                if (response.StatusCode == HttpStatusCode.OK && existing > 0)
                    existing = 0; // 服务端不支持断点，覆盖写

                // A range response's ContentLength counts only the remaining bytes, so the bytes
                // already on disk are added back: 1000 on disk plus 4000 sent gives 5000. A value
                // of -1 means the total is unknown.
                long total = response.ContentLength > 0 ? response.ContentLength + existing : -1;

                using (var fs = new FileStream(destPath, FileMode.OpenOrCreate, FileAccess.Write))
                using (var stream = response.GetResponseStream())
                {
                    // Truncating to the resume point drops any bytes past it. After a 200 reset,
                    // it empties the file before the full body is written.
                    fs.SetLength(existing);
                    fs.Seek(existing, SeekOrigin.Begin);
                    var buffer = new byte[81920];
                    long downloaded = existing;
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                    {
                        await fs.WriteAsync(buffer, 0, read, ct);
                        downloaded += read;
                        ProgressChanged?.Invoke(downloaded, total);
                    }
                    await fs.FlushAsync(ct);
                }
            }
        }
    }
}
