<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_log_reply.aspx.cs" Inherits="MIS_weixin_oa_work_log_reply" EnableSessionState="True" %>

<div>
    <% if (showaudit_flag == "1")
        {%>

    <div class="ub ub-f1 werror uf0" id="top_flag_div">
        <div class="ub ub-ac ub-pc Huiyi">
            <div class="Headtx">
                <div id="task_head" class="Headtx ub ub-ac" style="background-image: url(img/Human/<%Response.Write(user_id); %>.jpg); background-repeat: no-repeat; background-size: cover;">

                    <div class="absolu aaa" style="border-radius: 50%;">
                        <div class="ub ub-ac ub-pc">
                            <div class="Photo1">
                                <img pos="<%Response.Write(user_position_all_code);%>" assist_pos="<%Response.Write(user_assist_position_all_code);%>" user="<%Response.Write(HttpUtility.HtmlAttributeEncode(target));%>" usname="<%Response.Write(target_name);%>" deptcode="<%Response.Write(user_dept);%>" integral="" uplevel="" level="<%Response.Write(user_level);%>" confirm="" class="userdatacard" id="<%Response.Write(HttpUtility.HtmlAttributeEncode(target));%>" src="img/Human/<%Response.Write(HttpUtility.HtmlAttributeEncode(target)); %>.jpg" width="55" height="55" onerror="onerror=null;src='img/user1.jpg'">
                            </div>
                        </div>
                        <h6 style="text-align: center; font-size: 16px"><%Response.Write(target_name); %></h6>
                    </div>
                    <div class="absolu">
                    </div>
                </div>
            </div>


        </div>
    </div>



    <% if (share_flag != "1")
        {%>
    <% if (showlog_flag == "1")
        { %>
    <!--有权查看日志-->
    <div class="cont-n">
        <div class="list-2 ">
            <div class="text-1 ub niao ub-ver ub-ac">

                <textarea readonly="readonly" id="log_content" class="textarea ub ub-f1" placeholder="请输入工作内容..."><% Response.Write(log_content); %></textarea>

            </div>
        </div>
    </div>

    <%if (show_log_title != "") Response.Write("<div class='ub ub-pc cont-n'><div class='list-2'><div class='text-1 report-span'>" + show_log_title + "</div></div></div>"); %>

    <div class="ulev1 ck100" id="save_log"></div>
    <% }
        else
        { %>
    <!--无权查看日志-->

    <!--读操作记录-->

    <% }
        } %>

    <% if (showplan_flag == "1")
        { %>
    <!--有权查看计划-->
    <div class="cont-n">
        <div class="list-2 ">
            <div class="text-1 ub niao ub-ver ub-ac">

                <textarea readonly="readonly" id="plan_content" class="textarea ub ub-f1" placeholder="请输入工作内容..."><% Response.Write(plan_content); %></textarea>

            </div>
        </div>
    </div>
    <%if (show_plan_title != "") Response.Write("<div class='ub ub-pc cont-n'><div class='list-2'><div class='text-1  report-span'>" + show_plan_title + "</div></div></div>"); %>
    <div class="ulev1 ck100" id="save_plan" style=""></div>
    <% }
        else
        { %>
    <!--无权查看计划-->

    <!--读操作记录-->

    <% }
        %>

    <div class="ccc ub ub-pc">
        <div class="time"><%Response.Write("填报日期：" + HttpUtility.HtmlEncode(recdate) ); %></div>
    </div>

    <%
        }
        else
        {%>
        <br><div class="ub ub-pc ub-f1 ulev0">已超过允许编辑的期限，或无权限编辑。</div>
    <% } %>
</div>
<script type="text/javascript">
    var left = "0%";
    var click_loc = "";      //保存当前点击的元素id
    var target_div = ""; //上传文件后操作的div
    var recdate = "<%Response.Write(HttpUtility.JavaScriptStringEncode(recdate)); %>";
    var log_id = "<%Response.Write(log_id); %>";
    var task_id = "<%Response.Write(task_id); %>";
    var plan_id = "<%Response.Write(plan_id); %>";
    var target = "<%Response.Write(HttpUtility.JavaScriptStringEncode(target)); %>";
    var share_flag = "<%Response.Write(HttpUtility.JavaScriptStringEncode(share_flag)); %>";

    var show_log_but = xxtapp0ui.Button(save_log, '', {}); show_log_but.set_text('回复');
    var show_plan_but = xxtapp0ui.Button(save_plan, '', {}); show_plan_but.set_text('回复');

    show_log_but.set_bgclass('primary_color').set_pnl_stylejson({}).callback(function (child) {
        // 点击操作记录
        if (share_flag != "1") {
            get_replyrec_list_message("WORK_REP", log_id, "log");
        }
    });
    show_plan_but.set_bgclass('primary_color').set_pnl_stylejson({}).callback(function (child) {
        if (share_flag != "1") {
            get_replyrec_list_message("WORK_REP", plan_id, "plan");
        }

    });

    function get_mtype() {
        return "WORK_REP";
    }

    function get_receiver() {
        return "<%Response.Write(HttpUtility.JavaScriptStringEncode(receiver));%>";
    }

</script>
