/*
 * Wires ASP.NET application events to SqlKey. At the start of each request, it checks the form,
 * query string, cookies and server variables in turn. Each non-empty result is logged with a
 * source code: "1", "0", "2" or "3". On an unhandled error, it builds a message and passes it to
 * saveErrorInfo.
 */
using System;

namespace ASP {
public class global_asax : System.Web.HttpApplication
{   
    void Application_Start(object sender, EventArgs e) 
    {
        ///应用程序启动时运行的代码

    }
    void Application_BeginRequest(object sender, EventArgs e)
    {
         // The white IP check uses a SqlKey built without the request, separate from the
         // request-bound instance below.
         SqlKey k = new SqlKey();
         k.check_white_ip_sql(); 
         //当Application收到请求但是还未开始处理
         SqlKey s = new SqlKey(this.Request);
         
         string c_form = s.CheckRequestForm();
         // Adding "CS" makes null and empty results equal, since both null + "CS" and "" + "CS"
         // give "CS". So only a non-empty finding is logged.
         if (c_form + "CS" != "CS")
         {
             s.saveSQLlog("1", c_form);//存储sql提交日志
         }
         
         string c_query = s.CheckRequestQuery();
         if ((c_query + "CS") != "CS")
         {
             s.saveSQLlog("0", c_query);//存储sql提交日志
         }
         string c_cookies = s.CheckRequestCookies();
         if ((c_cookies + "CS") != "CS")
         {
             s.saveSQLlog("2", c_cookies);//存储sql提交日志
         }
         string c_serverval = s.CheckRequestServerVariables();
         if ((c_serverval + "CS") != "CS")
         {
             s.saveSQLlog("3", c_serverval);//存储sql提交日志
         }
    

    }
    void Application_End(object sender, EventArgs e) 
    {
        //在应用程序关闭时运行的代码
        
    }
        
    void Application_Error(object sender, EventArgs e) 
    {
        //在出现未处理的错误时运行的代码
         Exception lastErr = Server.GetLastError();
         string lastErrStr = lastErr.ToString();
         Exception innerErr = lastErr.InnerException;
         string err_str = string.Empty;

         string err_message = string.Empty;
           // The inner message is preferred when present. err_str still carries the outer ToString
           // text, which includes the inner exception.
           if (innerErr != null)
           {
                err_str = "Message：" + innerErr.Message + "<br>Error_content：" + lastErrStr;
                err_message = innerErr.Message;
            }
            else
            {
               err_str = "Message：" + lastErr.Message + "<br>Error_content：" + lastErrStr;
               err_message = lastErr.Message;
            }
           SqlKey k = new SqlKey();
           k.saveErrorInfo(err_str, err_message);
      
      
    }

    void Session_Start(object sender, EventArgs e) 
    {
        // 在新会话启动时运行的代码

    }

    void Session_End(object sender, EventArgs e) 
    {
        // 在会话结束时运行的代码。 
        // 注意: 只有在 Web.config 文件中的 sessionstate 模式设置为
        // InProc 时，才会引发 Session_End 事件。如果会话模式 
        //设置为 StateServer 或 SQLServer，则不引发该事件。

    }
       
}
}
