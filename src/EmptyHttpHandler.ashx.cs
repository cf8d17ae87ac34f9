/// <summary>
/// Answers every HTTP request without writing anything, leaving ASP.NET's default empty response.
/// </summary>
public class EmptyHttpHandler : System.Web.IHttpHandler {
    
    public void ProcessRequest (System.Web.HttpContext context) {
    }
 
    public bool IsReusable {
        get {
            return false;
        }
    }

}
