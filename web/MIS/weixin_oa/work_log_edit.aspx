<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_work_log_edit" %>
<div>
<form id="log_form" method="post" action="work_log_edit_s_ajax.aspx">
    <input type="hidden" name="recdate" value="<%: recdate %>" />
    <input type="hidden" name="log_id" value="<%: log_id %>" />
    <input type="hidden" name="task_id" value="<%: task_id %>" />
    <input type="hidden" name="plan_id" value="<%: plan_id %>" />
    <% if (showlog_flag == "1")
        { %>
    <!--有权编辑日志-->
    <div class="ub ub-pc cont-n"><div class="list-2"><div class="text-1 report-span"><input type="text" name="logtitle" id="log_title" value="<%: show_log_title %>" placeholder="请输入日志简述..." /></div></div></div>
    <div class="cont-n">
        <div class="list-2 ">
            <div class="text-1 ub niao ub-ver ub-ac">
                <textarea name="logcontent" id="log_content" class="textarea ub ub-f1" placeholder="请输入工作内容..."><%: log_content %></textarea>
            </div>
        </div>
    </div>
    <% } %>
    <% if (showplan_flag == "1")
        { %>
    <!--有权编辑计划-->
    <div class="ub ub-pc cont-n"><div class="list-2"><div class="text-1 report-span"><input type="text" name="plantitle" id="plan_title" value="<%: show_plan_title %>" placeholder="请输入计划简述..." /></div></div></div>
    <div class="cont-n">
        <div class="list-2 ">
            <div class="text-1 ub niao ub-ver ub-ac">
                <textarea name="plancontent" id="plan_content" class="textarea ub ub-f1" placeholder="请输入明日计划..."><%: plan_content %></textarea>
            </div>
        </div>
    </div>
    <% } %>
    <% if (showlog_flag == "1" || showplan_flag == "1")
        { %>
    <div class="ccc ub ub-pc">
        <div class="time">填报日期：<%: recdate %></div>
    </div>
    <div class="ub ub-pc"><input type="submit" class="primary_color" value="提交" /></div>
    <% }
        else
        { %>
    <br><div class="ub ub-pc ub-f1 ulev0">已超过允许编辑的期限，或无权限编辑。</div>
    <% } %>
</form>
</div>
<script type="text/javascript">
    var recdate = "<%= HttpUtility.JavaScriptStringEncode(recdate) %>";
    var parentpage = "<%= HttpUtility.JavaScriptStringEncode(parentpage) %>";
    var auto_save_log = "<%= auto_save_log %>";
    var auto_save_plan = "<%= auto_save_plan %>";
</script>
