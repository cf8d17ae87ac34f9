<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="workflow_add_list.aspx.cs" Inherits="MIS_weixin_oa_workflow_add_list" %>

<div style="min-height:100%;">
<% if (this.checkresult == 1)
    {
        string[] ColorDesc = { "#4683CA", "#1AAD19" };
        Random rd=new Random();
        int rd_index = 0;

        string flow_set_value1 = "";
        string flow_set_value2 = "";
        string flow_set_value3 = "";
        dt0 = connf.GetDataSet("select T_value,N_value,M_value from all_personal_value where info_code='T100497' and username='" + SqlValue(this.username) + "'", "dt0").Tables["dt0"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            flow_set_value1 = dt0.Rows[0]["T_value"].ToString();
            flow_set_value2 = dt0.Rows[0]["M_value"].ToString();
            flow_set_value3 = dt0.Rows[0]["N_value"].ToString();
        }
        dt0.Clear();

        if (flow_set_value2 + "CS" != "CS" || flow_set_value1 + "CS" != "CS")
        { 
%>
<% if (flow_set_value3 + "CS" != "0CS")
        {%>
<div class="weui-cells__title">我的常用流程</div>
<div class="weui-cells" style="margin-top:0;">
<% 
    int random_index=rd.Next(2);
    if (flow_set_value1 + "CS" != "CS")
    {
        string strnews1 = "select flow_sub_sort,flow_code,flow_name,flow_type,flow_remark from mis_workflow_flow where flow_code in ('" + SqlValue(flow_set_value1).Replace(",", "','") + "') and flow_status<>4";
        if (popedom100185 < 1)
        {
            strnews1 = strnews1 + " and ((" + this.all_apply_popedom + ") or apply_popedom='0') and (show_status=0 or show_status is null)";
        }
        dt0 = connf.GetDataSet(strnews1, "dt0").Tables["dt0"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            for (int i = 0; i < dt0.Rows.Count; i++)
            {
                rd_index++;
                string flow_name = dt0.Rows[i]["flow_name"].ToString();
                string curr_color = ColorDesc[random_index];
                string short_name = Common.Left(flow_name, 1);
                if(!Common.CheckChinese(short_name) && flow_name.Length>=2)
                {
                    short_name = Common.Left(flow_name, 2);
                    short_name = short_name.Substring(0, 1).ToUpper() + short_name.Substring(1);
                }

                string flow_type_desc = "固定流程";
                if (dt0.Rows[i]["flow_type"].ToString() + "CS" == "1CS")
                {
                    flow_type_desc = "自由流程";
                }
                %>
  <a class="weui-cell weui-cell_access" href="/mis/mb_app/workflow_add_wxoa.asp?flow_code=<%=dt0.Rows[i]["flow_code"].ToString()%>">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:<%=curr_color%>"><div class="circle2_4-content" style="color:<%=curr_color%>"><%=short_name %></div></div></div>
    <div class="weui-cell__bd">
        <p><span style="color:red;">[置顶]</span><%=flow_name %></p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"><li class="weui-media-box__info__meta"><%=dt0.Rows[i]["flow_sub_sort"].ToString()%></li><li class="weui-media-box__info__meta"><%=flow_type_desc%></li></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a>   
<% }
        }
    }
    if (flow_set_value2 + "CS" != "CS")
    {
        dt0.Clear();
        string strnews1 = "";
        if (flow_set_value1 + "CS" != "CS")
        {
            strnews1 = " and flow_code not in ('" + SqlValue(flow_set_value1).Replace(",", "','") + "')";
        }
        strnews1 = "select flow_sub_sort,flow_code,flow_name,flow_type,flow_remark from mis_workflow_flow where flow_code in ('" + SqlValue(flow_set_value2).Replace(",", "','") + "')" + strnews1 + " and flow_status<>4";
        if (popedom100185 < 1)
        {
            strnews1 = strnews1 + " and ((" + this.all_apply_popedom + ") or apply_popedom='0') and (show_status=0 or show_status is null)";
        }
        dt0 = connf.GetDataSet(strnews1, "dt0").Tables["dt0"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            for (int i = 0; i < dt0.Rows.Count; i++)
            {
                rd_index++;
                string flow_name = dt0.Rows[i]["flow_name"].ToString();
                string curr_color = ColorDesc[random_index];
                string short_name = Common.Left(flow_name, 1);
                if (!Common.CheckChinese(short_name) && flow_name.Length >= 2)
                {
                    short_name = Common.Left(flow_name, 2);
                    short_name = short_name.Substring(0, 1).ToUpper() + short_name.Substring(1);
                }

                string flow_type_desc = "固定流程";
                if (dt0.Rows[i]["flow_type"].ToString() + "CS" == "1CS")
                {
                    flow_type_desc = "自由流程";
                }
                %>
  <a class="weui-cell weui-cell_access" href="/mis/mb_app/workflow_add_wxoa.asp?flow_code=<%=dt0.Rows[i]["flow_code"].ToString()%>">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:<%=curr_color%>"><div class="circle2_4-content" style="color:<%=curr_color%>"><%=short_name %></div></div></div>
    <div class="weui-cell__bd">
        <p><%=flow_name %></p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"><li class="weui-media-box__info__meta"><%=dt0.Rows[i]["flow_sub_sort"].ToString()%></li><li class="weui-media-box__info__meta"><%=flow_type_desc%></li></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a>   
<% }
        }
    } %>
  </div>
  <% } } %>
<%
    string strsl = "SELECT distinct flow_sort,big_sort_sortnumber FROM mis_workflow_flow where left(flow_code,5)<>'ZYSP-' and flow_status<>4 and (" + this.all_apply_popedom + " or apply_popedom='0') order by big_sort_sortnumber asc";
    dtf = connf.GetDataSet(strsl, "dtf").Tables["dtf"];
    if (dtf != null && dtf.Rows.Count > 0)
    {
        for (int i = 0; i < dtf.Rows.Count; i++)
        {
            int random_index = rd.Next(2);
            string flow_sort = dtf.Rows[i]["flow_sort"].ToString();
            this.option = this.option + "<option value=\"" + flow_sort + "\">" + flow_sort + "</option>";

            %>
<div class="weui-cells__title"><%=flow_sort%></div>
<div class="weui-cells" style="margin-top:0;">

        <%string strsl1 = "";
        if (popedom100185 >= 1)
        {
            strsl1 = "SELECT * from mis_workflow_flow where left(flow_code,5)<>'ZYSP-' and flow_status<>4 and (" + this.all_apply_popedom + " or apply_popedom='0') and flow_sort='" + SqlValue(flow_sort) + "'";
        }
        else
        {
            strsl1 = "SELECT * from mis_workflow_flow where left(flow_code,5)<>'ZYSP-' and flow_status<>4 and (" + this.all_apply_popedom + " or apply_popedom='0') and flow_sort='" + SqlValue(flow_sort) + "' AND (show_status=0 or show_status is null)";
        }
        strsl1 = strsl1 + " order by flow_sort_sortnumber asc,sort_id asc";
        this.dtf1 = connf.GetDataSet(strsl1, "dtf1").Tables["dtf1"];
        if (dtf1 != null && dtf1.Rows.Count > 0)
        {
            for (int j = 0; j < dtf1.Rows.Count; j++)
            {
                rd_index++;
                if (dtf1.Rows[j]["big_sort_sortnumber"].ToString() != dtf.Rows[i]["big_sort_sortnumber"].ToString())
                {
                    connf.ExecSQL("update mis_workflow_flow set big_sort_sortnumber='" + dtf.Rows[i]["big_sort_sortnumber"].ToString() + "' where id='" + dtf1.Rows[j]["id"].ToString() + "'");
                }
                string flow_name = dtf1.Rows[j]["flow_name"].ToString();
                string curr_color = ColorDesc[random_index];
                string short_name = Common.Left(flow_name, 1);
                if (!Common.CheckChinese(short_name) && flow_name.Length >= 2)
                {
                    short_name = Common.Left(flow_name, 2);
                    short_name = short_name.Substring(0,1).ToUpper() + short_name.Substring(1);
                }

                string flow_type_desc = "固定流程";
                if (dtf1.Rows[j]["flow_type"].ToString() + "CS" == "1CS")
                {
                    flow_type_desc = "自由流程";
                }
                %>
    <a class="weui-cell weui-cell_access" href="/mis/mb_app/workflow_add_wxoa.asp?flow_code=<%=dtf1.Rows[j]["flow_code"].ToString()%>">
        <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:<%=curr_color%>"><div class="circle2_4-content" style="color:<%=curr_color%>"><%=short_name %></div></div></div>
        <div class="weui-cell__bd">
            <p><%=flow_name %></p>
            <ul style="color:#999999;line-height:1.2;font-size:0.85em;"><li class="weui-media-box__info__meta"><%=dtf1.Rows[j]["flow_sub_sort"].ToString()%></li><li class="weui-media-box__info__meta"><%=flow_type_desc%></li></ul>
        </div>
        <div class="weui-cell__ft"></div>
    </a>   
            <%
            }
        }
    %>
</div>
    <%}
    }
    else
    { %>
<table border="0" width="100%">
<tr style="height: 2em;">
	<td style="text-align:center;">
	<span style="font-size: 1em; color:red">没有相关记录或没有相关权限</span>
	</td>
</tr>
</table>
    <% }

  if (this.getcell_popedom_100180 + "CS" == "0CS")
  {
      if (popedom101957 > 0 || popedom101965 > 0)
      {
    %>
<div class="weui-cells__title">预算报销管理</div>
<div class="weui-cells" style="margin-top:0;">
    <% if (popedom101957 > 0)
        { %>
  <a class="weui-cell weui-cell_access" href="/mis/mb_app/report_sz.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#028f9e"><div class="circle2_4-content" style="color:#028f9e">数预</div></div></div>
    <div class="weui-cell__bd">
        <p>数字化预算业务</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
    <% }
        if (popedom101965 > 0)
        { %>
  <a class="weui-cell weui-cell_access" href="/mis/mb_app/report_sm.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#ff8b0c"><div class="circle2_4-content" style="color:#ff8b0c">秘报</div></div></div>
    <div class="weui-cell__bd">
        <p>秘报平台</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
    <% } %>
</div>
    <% 
      }
  }
  if (this.dzyhp_mgn > 0)
  {
      %>
<div class="weui-cells__title">电子印鉴管理</div>
<div class="weui-cells" style="margin-top:0;">

  <a class="weui-cell weui-cell_access" href="/mis/mb_app/cloud_sealuse_list_userweixin.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#ebd831"><div class="circle2_4-content" style="color:#ebd831">印</div></div></div>
    <div class="weui-cell__bd">
        <p>印鉴使用申请</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
 <% if (this.podedom101687 > 0)
      { %>
<a class="weui-cell weui-cell_access" href="/mis/mb_app/cloud_sealuse_input_userweixin.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#f10c2e"><div class="circle2_4-content" style="color:#f10c2e">录</div></div></div>
    <div class="weui-cell__bd">
        <p>纸质合同录入</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
<% } %>
</div>
    <% 
  }
  if (this.car_book > 0)
  {
      %>
<div class="weui-cells__title">固定资产管理</div>
<div class="weui-cells" style="margin-top:0;">

  <a class="weui-cell weui-cell_access" href="/mis/mb_app/public_book_borrow_userweixin.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#cf601f"><div class="circle2_4-content" style="color:#cf601f">车</div></div></div>
    <div class="weui-cell__bd">
        <p>公共车辆预约</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
</div>
    <% }
  if (this.popedom100741 > 0)
        {
            %>
<div class="weui-cells" style="margin-top:0;">
<a class="weui-cell weui-cell_access" href="/mis/mb_app/car_book_input_userweixin.asp">
    <div class="weui-cell__hd"><div class="circle2_4-out" style="margin-right:0.8em;border-color:#1edbc2"><div class="circle2_4-content" style="color:#1edbc2">记</div></div></div>
    <div class="weui-cell__bd">
        <p>公共车辆记录</p>
        <ul style="color:#999999;line-height:1.2;font-size:0.85em;"></ul>
    </div>
    <div class="weui-cell__ft"></div>
  </a> 
</div>

    <% } %>
</div>
<% } %>
