using System;
using System.Diagnostics;
using System.IO;

namespace ConvertAsPdfNameSpace
{
    /// <summary>
    /// Office 文档转换为 PDF（LibreOffice：soffice --headless --convert-to pdf --outdir 目录 文件），
    /// PDF 与原文件同名、放在 outdir 目录。
    /// </summary>
    public class ConvertAsPdf
    {
        public ConvertAsPdf()
        {
        }

        /// <summary>
        /// 转换文档，成功返回""，失败返回以 "trycatch：" 开头的错误信息
        /// </summary>
        /// <param name="folder">输出目录</param>
        /// <param name="fullName">源文件完整路径</param>
        public string cToPdf(string folder, string fullName)
        {
            try
            {
                folder = LocalPath(folder);
                fullName = LocalPath(fullName);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "soffice";
                psi.Arguments = "--headless --convert-to pdf --outdir \"" + folder + "\" \"" + fullName + "\"";
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    string error = p.StandardError.ReadToEnd();
                    if (!p.WaitForExit(120000))
                    {
                        try { p.Kill(); } catch (Exception) { }
                        return "trycatch：转换超时";
                    }
                    if (p.ExitCode != 0)
                    {
                        return "trycatch：" + error + output;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "trycatch：" + ex.Message;
            }
        }

        /// <summary>
        /// 在 Linux 下把调用方传来的 Windows 风格路径（反斜杠、去掉了开头的 /）还原成本机路径
        /// </summary>
        private string LocalPath(string path)
        {
            path = path ?? "";
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
                if (path != "" && !path.StartsWith("/") && (File.Exists("/" + path) || Directory.Exists("/" + path)))
                {
                    path = "/" + path;
                }
            }
            return path;
        }
    }
}
