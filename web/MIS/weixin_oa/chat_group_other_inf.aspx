<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_chat_group_other_inf" %>
<div class="weui-cells__title">群聊成员</div>
<div class="weui-flex" style="flex-wrap:wrap;">
<% for (int i = 0; i < meeting_participant.Count; i++) {
    if (meeting_participant[i] == "{cs}add{cs}" || meeting_participant[i] == "{cs}sub{cs}") {
        if (ispresenter == "1") { %>
    <a class="weui-flex__item" href="chat_group_select_member.aspx?meeting_id=<%=HttpUtility.UrlEncode(meeting_id)%><%=meeting_participant[i] == "{cs}sub{cs}" ? "&amp;sub=yes" : ""%>"><%=meeting_participant[i] == "{cs}sub{cs}" ? "－" : "＋"%></a>
<%      }
    } else { %>
    <a class="weui-flex__item" href="chat_userinfo.aspx?target=<%=HttpUtility.UrlEncode(meeting_participant[i])%>"><span><%: i < mp_menber_id.Count ? mp_menber_id[i] : "" %></span><%: i < meeting_participant_name.Count ? meeting_participant_name[i] : "" %></a>
<%  }
} %>
</div>
<div class="weui-cells">
    <div class="weui-cell"><div class="weui-cell__bd">群聊名称</div><div class="weui-cell__ft"><%: meeting_name %></div></div>
    <div class="weui-cell"><div class="weui-cell__bd">群公告</div><div class="weui-cell__ft"><%: meeting_description %></div></div>
</div>
