/// <summary>
/// Deletes stale temporary folders under the site root whenever the handler is requested.
/// ProcessRequest lists the root's immediate subdirectories, uses DateDiff_Sec to measure each
/// one's age from its last write time, and passes qualifying folders to DeleteDirectory, which
/// empties and removes them bottom-up. ExeCommand runs a command line through cmd.exe and returns
/// its output.
/// </summary>
public class delete_temp_directory : System.Web.IHttpHandler {

    public void ProcessRequest(System.Web.HttpContext context) {
        context.Response.ContentType = "text/html";
        // Only direct children of the mapped root are checked; deeper folders are reached only
        // through a matching parent.
        string _mStr = System.Web.HttpContext.Current.Server.MapPath("/");
        System.IO.DirectoryInfo _mImgDirInfo = new System.IO.DirectoryInfo(_mStr);
        System.IO.DirectoryInfo[] _mImgSubDirInfo = _mImgDirInfo.GetDirectories();

        foreach (System.IO.DirectoryInfo _miSubDirInfo in _mImgSubDirInfo)
        {
            string _mStrPathName = _miSubDirInfo.FullName;
            System.DateTime _mCreateTime = _miSubDirInfo.LastWriteTime;

            // A folder qualifies when its full path contains "~temp", it was last written over 180
            // seconds ago, and the path holds no '%' or '"'.
            if (((_mStrPathName + "CS").IndexOf("~temp") > -1) &&
                (DateDiff_Sec(_mCreateTime, System.DateTime.Now) > 180) &&
                (_mStrPathName.IndexOfAny(new char[] { '%', '"' }) < 0))
            {
                // A failed deletion is swallowed so the loop continues with the remaining folders.
                try
                {
                    DeleteDirectory(_miSubDirInfo);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }

    private void DeleteDirectory(System.IO.DirectoryInfo dir)
    {
        foreach (System.IO.FileInfo _file in dir.GetFiles())
        {
            // Resetting attributes clears read-only so Delete does not fail on such files.
            _file.Attributes = System.IO.FileAttributes.Normal;
            _file.Delete();
        }
        foreach (System.IO.DirectoryInfo _sub in dir.GetDirectories())
        {
            // Reparse points are removed as links rather than recursed into, so their targets keep
            // their contents.
            if ((_sub.Attributes & System.IO.FileAttributes.ReparsePoint) != 0)
                _sub.Delete();
            else
                DeleteDirectory(_sub);
        }
        dir.Attributes = System.IO.FileAttributes.Normal;
        dir.Delete();
    }

    private int DateDiff_Sec(System.DateTime DateTime1, System.DateTime DateTime2)
    {
        System.TimeSpan _ts1 = new System.TimeSpan(DateTime1.Ticks);

        System.TimeSpan _ts2 = new System.TimeSpan(DateTime2.Ticks);

        // Duration makes the order of arguments irrelevant; times 3 min 5 s apart give 185 either
        // way.
        System.TimeSpan _ts = _ts1.Subtract(_ts2).Duration();

        int _imin = _ts.Days * 3600 * 24 + _ts.Hours * 3600 + _ts.Minutes * 60 + _ts.Seconds;

        return _imin;
    }

    private string ExeCommand(string commandText)
    {
        System.Diagnostics.Process _myproc = new System.Diagnostics.Process();

        _myproc.StartInfo.FileName = "cmd.exe";

        _myproc.StartInfo.UseShellExecute = false;

        _myproc.StartInfo.RedirectStandardInput = true;

        _myproc.StartInfo.RedirectStandardOutput = true;

        _myproc.StartInfo.RedirectStandardError = true;

        _myproc.StartInfo.CreateNoWindow = true;

        string _estr = null;

        try
        {
            _myproc.Start();

            _myproc.StandardInput.WriteLine(commandText);

            // Sending "exit" ends cmd, so ReadToEnd reaches end of stream instead of waiting
            // forever.
            _myproc.StandardInput.WriteLine("exit");

            _estr = _myproc.StandardOutput.ReadToEnd();

            _myproc.WaitForExit();

            _myproc.Close();
        }

        catch (System.Exception e)
        {
            // On failure the exception message is returned in place of the command output.
            _estr = e.Message;
        }
        return _estr;
    }

    public bool IsReusable {
        get {
            return false;
        }
    }
}
