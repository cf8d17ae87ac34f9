<%@ Page Language="C#" CodeBehind="select_list_user_ajax.aspx.cs" Inherits="MIS_weixin_oa_select_list_user_ajax" Debug="false" Trace="false" EnableSessionState="true" EnableViewState="false" %>

<%
string returnobj = Request["returnobj"];
string usernamelist = Request["usernamelist"];

if (returnobj + "CS" == "yesCS" && usernamelist + "CS"=="CS") {
	Response.End();
}


string dept_all_code = Request["dept_all_code"]; //选择的部门代码
string where = " and (label < 6)";
string sql="";

if ((dept_all_code+"CS")!="CS"){ 
	where="and dept_all_code like '"+dept_all_code.Replace("'","''")+"%' and (label < 6)";
}

sql="select id,name,username,userdept,userlevel,dept_all_code,post_name,class_name,pri,email from userinf_view where forbid='no' " + where + "  order by dept_all_code,pri,class_name asc,username ASC";


//已选用户列表
if ((usernamelist+"CS")!="CS"){ 
	usernamelist=usernamelist.Replace(" ","");
	if (Common.Left(usernamelist,1) == ","){
		usernamelist=Common.Right(usernamelist,usernamelist.Length-1);
	}
	if (Common.Right(usernamelist,1) == ","){
		usernamelist=Common.Left(usernamelist,usernamelist.Length-1);
	}
	usernamelist = usernamelist.Replace("'","''");
	usernamelist = usernamelist.Replace(",","' or username='");
	usernamelist = " and (username='" + usernamelist + "')";
	
	sql = "select id,name,username,userdept,userlevel,dept_all_code,post_name,class_name,pri,email from userinf_view where forbid='no' " + usernamelist + " and (label < 6) order by dept_all_code,pri,class_name asc,username ASC";
}

datatb=conn.GetDataSet(sql,"datast").Tables["datast"];
if (datatb != null && datatb.Rows.Count  > 0){
    int i;
    string id;
    string name;
    string username;
    string userdept;
    string post_name;
    string select_user_name = "";
    string email;

    if (returnobj + "CS" == "yesCS") {
        for (i = 0; i < datatb.Rows.Count; i++)
        {
            id = datatb.Rows[i]["id"].ToString();
            name = datatb.Rows[i]["name"].ToString();
            username = datatb.Rows[i]["username"].ToString();
            userdept = datatb.Rows[i]["userdept"].ToString();
            post_name = datatb.Rows[i]["post_name"].ToString();
            email = datatb.Rows[i]["email"].ToString();

            select_user_name = select_user_name + ",{name:\""+ name + "\",username:\"" + username + "\",dept:\"" + userdept + "\",email:\"" + email + "\"}";
        }

		if (Common.Left(select_user_name, 1) == ",") {
            select_user_name = Common.Right(select_user_name, select_user_name.Length - 1);
        }

		select_user_name = "[" + select_user_name + "]";
		select_user_name = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(select_user_name));
		
        Response.Write(select_user_name);
    }
    else {
    for(i=0;i<datatb.Rows.Count;i++)
    {
        id = datatb.Rows[i]["id"].ToString();
        name = datatb.Rows[i]["name"].ToString();
        username = datatb.Rows[i]["username"].ToString();
        userdept = datatb.Rows[i]["userdept"].ToString();
        post_name = datatb.Rows[i]["post_name"].ToString();
        email = datatb.Rows[i]["email"].ToString();
        %>
            
                <label class="weui-cell weui-check__label" for="select_list_user<%=System.Web.HttpUtility.HtmlEncode(id)%>">
                    <div class="weui-cell__bd">
                        <p><%=System.Web.HttpUtility.HtmlEncode(name)%> &nbsp; <%=System.Web.HttpUtility.HtmlEncode(post_name)%></p>
                    </div>
                    <div class="weui-cell__hd">
                        <input type="checkbox" class="weui-check" name="select_list_user" id="select_list_user<%=System.Web.HttpUtility.HtmlEncode(id)%>" cbxval_name="<%=System.Web.HttpUtility.HtmlEncode(name)%>" cbxval_username="<%=System.Web.HttpUtility.HtmlEncode(username)%>" cbxval_email="<%=System.Web.HttpUtility.HtmlEncode(email)%>" onclick="select_list_user_checkval('<%=System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(name))%>','<%=System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(username))%>','<%=System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(userdept))%>',this,'<%=System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(email))%>')">
                        <i class="weui-icon-checked"></i>
                    </div>
                </label>
        <%
    }
    }
}
%>
