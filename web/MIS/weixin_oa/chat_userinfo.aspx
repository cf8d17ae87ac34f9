<%@ page language="C#" autoeventwireup="true" CodeBehind="chat_userinfo.aspx.cs" inherits="MIS_weixin_oa_chat_userinfo" enablesessionstate="True" enableViewState="false" %>
<!DOCTYPE html>
<html lang="en">
<head>
    <title>单位通讯录</title>
    <meta charset="utf-8">
    <meta http-equiv="x-ua-compatible" content="ie=edge,chrome=1">
</head>
<body ontouchstart>
<div class="page">
    <div id="page_wode" class="page__bd page__bd_spacing" style="margin-top:0;">
        <div class="weui-cell__bd" style="margin-top:1.4em;">
            <div class="weui-flex">
                <div class="weui-flex__item">
                    <div style="margin-left:10%;font-size: 2.4rem;"><span><%=inner_id%></span><%=name%></div>
        <div style="font-size: 1.4rem;color: #999999;"><span>工号：</span><span style="margin-left:0.4em;"><%=menber_id%></span></div>
                </div>
            </div>
        </div>
    <div class="weui-cell">
        <div class="weui-cell__hd" style="width:26%;">
            <p style="margin-left:5%;">部门</p>
        </div>
        <div class="weui-cell__bt">
            <p><%=userdept%></p>
        </div>
    </div>
    <div class="weui-cell">
        <div class="weui-cell__hd" style="width:26%;">
            <p style="margin-left:5%;">岗位</p>
        </div>
        <div class="weui-cell__bt">
            <p><%=post_name%></p>
        </div>
    </div>
    <%if (companytel+"CS"!="CS")
    {%>
    <div class="weui-cell">
        <div class="weui-cell__hd" style="width:26%;">
            <p style="margin-left:5%;">电话</p>
        </div>
        <div class="weui-cell__bt">
            <p><%=companytel.Replace(",","<br>").Replace("，","<br>")%><%if (sub_companytel+"CS"!="CS"){%> 分机:<%=sub_companytel%><%}%></p>
        </div>
    </div>
    <%}%>
    <%if (handset+"CS"!="CS")
    {%>
    <div class="weui-cell">
        <div class="weui-cell__hd" style="width:26%;">
            <p style="margin-left:5%;">手机</p>
        </div>
        <div class="weui-cell__bt">
            <p><%=handset.Replace(",","<br>").Replace("，","<br>")%><%if (sub_handset+"CS"!="CS"){%> 短号:<%=sub_handset%><%}%></p>
        </div>
    </div>
    <%}%>
</div>
<div class="page__bd page__bd_spacing" style="margin-top:1em;">
    <%if (allowAddFavour+"CS"!="1CS"){%>
    <a href="javascript:void(0);" class="weui-btn weui-btn_default" onclick="add_favorites('<%=HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(target))%>')">加入常联列表</a>
    <%}else{%>
    <a href="javascript:void(0);" class="weui-btn weui-btn_warn" onclick="delete_favorites('<%=HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(target))%>')">移出常联列表</a>
    <%}%>
    <a href="#page_chat" class="weui-btn weui-btn_primary" onclick="open_chat_window('<%=HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(target))%>','3')">发送内部消息</a>
</div>
<script type="text/javascript">
    function add_favorites(usnme) {
        showloading();
        var chat_username = '';
        var username="<%=HttpUtility.JavaScriptStringEncode(username)%>";
        post_addr = "/mis/weixin_oa/add_username_2_favorites.aspx";
        post_data = "chat_username=" + username + "&target=" + usnme;
        $.ajax({
            type: 'POST',
            url: post_addr,
            data: post_data,
            success: function (rcvd_data) {
                hideloading();
                if (rcvd_data == "1") {
                    $.alert("操作完成！");
                    record_operate("添加了[" + usnme + "]");
                    location.href = "index.aspx?from_chat_userinfo=1";
                }else{
                    $.alert("操作失败！");
                    record_operate("添加[" + usnme + "]失败");
                }
            }
        })
    }
    function delete_favorites(usnme) {
        showloading();
        var chat_username = '';
        var username="<%=HttpUtility.JavaScriptStringEncode(username)%>";
        post_addr = "/mis/weixin_oa/delete_username_from_favorites.aspx";
        post_data = "chat_username=" + username + "&target=" + usnme;
        $.ajax({
            type: 'POST',
            url: post_addr,
            data: post_data,
            success: function (rcvd_data) {
                hideloading();
                if (rcvd_data == "1") {
                    $.alert("操作完成！");
                    record_operate("移出了[" + usnme + "]");
                    location.href = "index.aspx?from_chat_userinfo=1";
                }else{
                    $.alert("操作失败！");
                    record_operate("移出[" + usnme + "]");
                }
            }
        })
    }
</script>
</body>
</html>
