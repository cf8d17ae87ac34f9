/*
 * Resolves a requested file name to a file under the site root and makes sure a PDF copy exists
 * next to it, converting the file if needed. The request must first pass the user efficacy check,
 * and only the "personal_file" sort builds a path. The path is then confined to the site root by
 * IsInsideFolder. The response is "saveok" when the PDF already exists or conversion succeeds, or
 * else an error text.
 */
using System;
using System.IO;
using System.Web.SessionState;
using System.Web;

public class check_office_pdf_oldver:IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string strFilename = context.Request["c"] ?? "";
        string strAction = context.Request["sort"] ?? "";

        string strFullFilename = "";

        UserEfficacyNameSpace.UserEfficacy userEfficacy = new UserEfficacyNameSpace.UserEfficacy();
        int l = userEfficacy.mbapp_GetUserEfficacy();
        // Any positive result ends the request with a JSON error before any path work.
        if (l > 0)
        {
            context.Response.Write("{\"error\":\"非法入侵！\"}");
            return;
        }

        if (strAction=="personal_file")
        {
            // The name is decoded twice, with '@' turned into '%' in between, so "@2Fa.docx"
            // becomes "%2Fa.docx" and then "/a.docx".
            strFullFilename = System.Web.HttpContext.Current.Server.UrlDecode(strFilename).Replace("@", "%");
            strFullFilename = System.Web.HttpContext.Current.Server.UrlDecode(strFullFilename);
            if (!strFullFilename.Contains("/files/"))
            {
                // For example, "/a/b.docx" becomes "/files/webfile/a/b.docx".
                strFullFilename = "/files/webfile" + strFullFilename;
            }
            strFullFilename = strFullFilename.TrimStart('/');
            string strRootPath = System.Web.HttpContext.Current.Server.MapPath("~");
            strFullFilename = strRootPath + strFullFilename.Replace("/", "\\");
            // A path that resolves outside the root becomes empty, so the existence check below
            // rejects it.
            if (!IsInsideFolder(strFullFilename, strRootPath))
            {
                strFullFilename = "";
            }
        }

        int find = strFullFilename.LastIndexOf(".");
        string fileExt = "";
        if (find > -1)
        {
            fileExt = strFullFilename.Substring(find);
        }
        if (fileExt.Length > 10)
        {
            fileExt = Common.Left(fileExt, 10);
        }
        if (fileExt != "") fileExt = fileExt.ToLower();

        if (System.IO.File.Exists(strFullFilename))
        {
            FileInfo fileInfo = new FileInfo(strFullFilename);
            string strCurrentFileName = fileInfo.Name;
        }
        else
        {
            context.Response.Write("文件不存在");
            // Response.End stops the request, so the later steps run only for an existing file.
            context.Response.End();
        }
        string strNewPdfFilename = strFullFilename;
        // The index from the full path swaps the extension, so "C:\r\a.docx" gives "C:\r\a.pdf".
        if (find > -1) strNewPdfFilename = strNewPdfFilename.Substring(0, find) + ".pdf";
        if (System.IO.File.Exists(strNewPdfFilename))
        {
            context.Response.Write("saveok");
            return;
        }

        ConvertAsPdfNameSpace.ConvertAsPdf convert = new ConvertAsPdfNameSpace.ConvertAsPdf();
        
        string strWordAllName = strFullFilename.TrimStart('/').Replace("/","\\");
        int npos = strWordAllName.LastIndexOf('\\');

        string strPdfName = strWordAllName.Substring(npos);
        int elen = strPdfName.Length;
        // For "C:\r\a.docx", strPdfName is "\a.docx" and this leaves "C:\r" as the folder.
        string strWordPath = Common.Left(strWordAllName, strWordAllName.Length - elen);

        string strTryTips =  convert.cToPdf(strWordPath, strWordAllName);
        // Conversion text containing this marker goes back to the caller as the error.
        if (strTryTips.Contains("trycatch："))
        {
            context.Response.Write(strTryTips);
            return;
        }
     
        context.Response.Write("saveok");

    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        try
        {
            string fullPath = Path.GetFullPath(path);
            string basePath = Path.GetFullPath(folder);
            // The trailing separator keeps a sibling such as "C:\site2" from matching the root
            // "C:\site".
            if (!basePath.EndsWith("\\") && !basePath.EndsWith("/"))
            {
                basePath += "\\";
            }
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }


 }
