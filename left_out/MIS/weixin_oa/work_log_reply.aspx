<%@ Page Language="C#" AutoEventWireup="true" EnableSessionState="True" CodeFile="work_log_reply.aspx.cs"
    Inherits="MIS_weixin_oa_work_log_reply" %>

<div>
    <% if(showaudit_flag+"CS"=="1CS")
      {%>
        <link rel="stylesheet" href="../../WEUI/weui.css" />
        <link rel="stylesheet" href="../../WEUI/example.css" />
        <link href="../../css-zyhtool/base.css" rel="stylesheet" type="text/css" />
        <div class="page">
            <div class="weui-cell">
                <div class="weui-cell__bd">
                    <textarea class="weui-textarea" id="share_remark" name="share_remark" placeholder="请输入内容" rows="10"></textarea>
                </div>
            </div>
            <div class="weui-footer">
                <div class="section-header">
                    <a id="replay" class="weui-btn weui-btn_plain-primary" href="javascript:SaveData( );">确认操作</a>
                </div>
            </div>
        </div>
    <% }
      else
      {%>
        <br><div class="ub ub-pc ub-f1 ulev0">已超过允许编辑的期限，或无权限编辑。</div>
    <% }%>
</div>
<script type="text/javascript">
    var left = "0%";
    var click_loc = "";      //保存当前点击的元素id
    var target_div = ""; //上传文件后操作的div
    var recdate = "<%=HttpUtility.JavaScriptStringEncode(recdate)%>";
    var log_id = "<%=HttpUtility.JavaScriptStringEncode(log_id)%>";
    var task_id = "<%=HttpUtility.JavaScriptStringEncode(task_id)%>";
    var plan_id = "<%=HttpUtility.JavaScriptStringEncode(plan_id)%>";
    var target = "<%=HttpUtility.JavaScriptStringEncode(target)%>";
    var share_flag = "<%=HttpUtility.JavaScriptStringEncode(share_flag)%>";

    function SaveData() {
        var remark = $("#share_remark").val();
        if (remark == "") {
            error("请输入内容");
            return;
        }

        wxSaveLogReply({ log_id: log_id, task_id: task_id, plan_id: plan_id, target: target, share_flag: share_flag, remark: remark, receiver: '<%=HttpUtility.JavaScriptStringEncode(receiver)%>', recdate: '<%=HttpUtility.JavaScriptStringEncode(recdate)%>' }, function () {
            backToLog('<%=HttpUtility.JavaScriptStringEncode(recdate)%>', '<%=HttpUtility.JavaScriptStringEncode(target)%>');
        });
    }
</script>
