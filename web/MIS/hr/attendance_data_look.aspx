<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="attendance_data_look.aspx.cs" Inherits="MIS_hr_attendance_data_look" EnableSessionState="True" EnableViewState="False" %> 
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1">
    <title>九州云动态人力资源-自定义查询</title>
    <script src="../../js/my.js" type="text/javascript"></script>
    <link href="../../oa/default.css" rel="stylesheet" type="text/css" />
    <style type="text/css">
        #divframe{ position:absolute; top:0; bottom:0;left:165; right:0; overflow:auto;}        
        #divframe .panel-pane { overflow: hidden; BACKGROUND-COLOR: #fff; -moz-user-select: none;}
        
        
        body { font:12px/1.5 arial,tahoma,bigstar-song,helvetica,simsun,宋体;}
        .scroll-pane { border:1px solid #999; width:100%; height: 100%; }
        p { margin:0; line-height:22px; height:22px; margin:0 5px; }
        p span { color:#888; }
        p a {}    

    </style>

    <script type="text/javascript">
    function getXmlHttpObject() {  
        if (window.XMLHttpRequest) {  
            return new XMLHttpRequest();  
        } else if (window.ActiveXObject) {  
            return new ActiveXObject("Microsoft.XMLHTTP");  
        } return null;  
    }         
    function changerowcolor(th){
        var tabArray = document.getElementById("att_data").getElementsByTagName("tr");
        for(var i = 0; i < tabArray.length; i++){
            tabArray[i].style.backgroundColor = "white";
        }
        th.style.backgroundColor="Yellow";
    }     
    </script>
</head>
<body topmargin="0" leftmargin="0" marginheight="0" marginwidth="0" class="bodycolor" scroll="no">
    <form id="form1">
    <%
        string check_onduty = "checked";
        string check_leave = "checked";
        string check_trip = "checked";
        string check_absent = "checked";
        string check_remark = "checked";
        string check_standby = "checked";
        if (lookfor + "CS" == "yesCS")
        {
            check_onduty = "";
            check_leave = "";
            check_trip = "";
            check_absent = "";
            check_remark = "";
            check_standby = "";
        }
        if (att_status_i + "CS" != "CS")
        {
            if (att_status_i.Contains("0"))
            {
                check_onduty = "checked";
            }
            if (att_status_i.Contains("1"))
            {
                check_leave = "checked";
            }
            if (att_status_i.Contains("2"))
            {
                check_trip = "checked";
            }
            if (att_status_i.Contains("4"))
            {
                check_absent = "checked";
            }
            if (att_status_i.Contains("5"))
            {
                check_standby = "checked";
            }
        }
        if (show_remark + "CS" == "yesCS")
        {
            check_remark = "checked";
        }
    %>
    <div style="height:25px;line-height:25px;font-weight:bold;background:#cdcdcd;color:#003046;position:fixed;width:100%;">
        &nbsp;&nbsp;在岗<input type="checkbox" name="att_status" value="0" <%=check_onduty%> onclick="document.form1.submit();"/>&nbsp;请假<input type="checkbox" name="att_status" value="1" <%=check_leave%> onclick="document.form1.submit();"/>&nbsp;出差<input type="checkbox" name="att_status" value="2" <%=check_trip%> onclick="document.form1.submit();"/>&nbsp;旷工<input type="checkbox" name="att_status" value="4" <%=check_absent%> onclick="document.form1.submit();"/>&nbsp;待班<input type="checkbox" name="att_status" value="5" <%=check_standby%> onclick="document.form1.submit();"/>&nbsp;备注<input type="checkbox" name="show_remark" value="yes" <%=check_remark%> onclick="document.form1.submit();"/>
        &nbsp;&nbsp;选定日期：<%=Server.HtmlEncode(att_date)%>&nbsp;&nbsp;人数统计：<%=dt.Rows.Count %>
    </div>
<div style="position:absolute;top:25px;bottom:0;overflow:auto;width:100%;">
    <!--startprint-->
    <table border="0" align="left" cellpadding="0" cellspacing="0" style="border-collapse: collapse;table-layout:fixed;" width="<%=tbwidth%>" class="tablecolor" id="att_data">
        <%
        if (moreflag + "CS" == "yesCS")//范围对比
        {
            %>
        <tr style="font-weight:bold;background-color:#cdcdcd;">
            <td style="width:60px;">姓名</td>
            <%for (int i = 0; i <= day_count; i++)
              {
                  DateTime dt_str = System.Convert.ToDateTime(att_date).AddDays(i);    
            %>
            <td style="width:60px;"><%=dt_str.Month.ToString()+"月"+dt_str.Day.ToString()+"日"%></td>
                <%if (check_remark + "CS" == "checkedCS")
                  { %>
            <td style="width:80px;"><%=dt_str.Month.ToString()+"月"+dt_str.Day.ToString()+"日备注"%></td>
                <%} %>
            <%
              } %>   
            <td style="width:60px;">正常出勤</td>
            <td style="width:60px;">请假</td>
            <td style="width:60px;">旷工</td>
        </tr> 
            <%
            for (int i = 0; i < dt.Rows.Count; i++)
            {
            %>
        <tr onmouseover="over_changcolor(this)" onmouseout="out_changcolor(this)" class="contenttr" onclick="changerowcolor(this)">
            <td><%=dt.Rows[i]["name"].ToString()%></td>
                <%
                for (int j = 0; j <= day_count; j++)
                { DateTime dt_str = System.Convert.ToDateTime(att_date).AddDays(j); %>
            <td><%=get_att_status(dt.Rows[i][dt_str.ToString("yyyy-MM-dd")].ToString())%></td>
                    <%if (check_remark + "CS" == "checkedCS")
                      { %>
            <td><%=dt.Rows[i][dt_str.ToString("yyyy-MM-dd") + "rm"].ToString()%></td>
                    <%} %>
                <%
                }%>
            <td><%=dt.Rows[i]["workcount"].ToString()%></td>
            <td><%=dt.Rows[i]["qingjiacount"].ToString()%></td>
            <td><%=dt.Rows[i]["kgcount"].ToString()%></td>
        </tr>   
            <%
            }
        }
        else//每天对比
        {//如果按天对比
        %>
        <tr style="font-weight:bold;background-color:#cdcdcd;">
            <td style="width:16%;">姓名</td>
            <td style="width:16%;">在岗状态</td>
            <td style="width:68%;">备注</td>
        </tr>
            <%
            for (int i = 0; i < dt.Rows.Count; i++)
            {
            %>
        
        <tr onmouseover="this.bgColor='#CCE2F5';this.style.cursor='pointer';" onmouseout="this.bgColor='#ffffff';">
            <td style="width:16%;">
                <%=dt.Rows[i]["name"].ToString()%>
            </td>
            <td style="width:16%;">
                <%=get_att_status(dt.Rows[i]["att_status"].ToString())%>
            </td>
            <td style="width:68%;">
                <%=dt.Rows[i]["remark"].ToString()%>
            </td>
        </tr>
        
            <%} %>
        <%}%>
    </table>
<!--endprint-->
     <input type="hidden" name="showsub" id="showsub" value="<%=Server.HtmlEncode(showsub)%>" />
     <input type="hidden" name="att_date_form" id="att_date_form" value="<%=Server.HtmlEncode(att_date)%>" />
     <input type="hidden" name="att_date_end_form" id="att_date_end_form" value="<%=Server.HtmlEncode(att_date_end)%>" />
     <input type="hidden" name="dept_all_code" id="dept_all_code" value="<%=Server.HtmlEncode(dept_all_code)%>" />
</div>
    </form>
</body>
</html>
