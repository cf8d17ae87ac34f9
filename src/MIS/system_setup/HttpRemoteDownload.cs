using System;
using System.IO;
using System.Net;

// HttpRemoteDownload: the download helper update_page_download.ashx calls (its own code is not in the repository).
// Fetches url into the folder path (or onto path itself when it names a file), creating the folder as needed.
public class HttpRemoteDownload
{
    private readonly string url;
    private readonly string path;

    public HttpRemoteDownload(string url, string path)
    {
        this.url = url;
        this.path = path;
    }

    public bool DownloadFile()
    {
        string name = Path.GetFileName(new Uri(url).AbsolutePath);
        string target = path.EndsWith("\\") || path.EndsWith("/") || Directory.Exists(path) ? Path.Combine(path, name) : path;
        string dir = Path.GetDirectoryName(target);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        using (var client = new WebClient())
        {
            client.DownloadFile(url, target);
        }
        return true;
    }
}
