<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="crm_client_trace_plan_finish.aspx.cs" Inherits="MIS_mb_app_crm_client_trace_plan_finish" %>
<!DOCTYPE html>
<html>
<head>
<meta name="viewport" content="width=device-width,initial-scale=1.0,minimum-scale=1.0,maximum-scale=1.0,user-scalable=no" />
<title>完成项目-app</title>
<link rel="stylesheet" href="css/public.css">
<style>
</style>
<script src="func.asp" charset="utf-8"></script>
<script src="js/dropScroll.js" charset="utf-8"></script>
<script src="js/jquery-2.2.4.min.js" charset="utf-8"></script>
<script src="js/sha1.min.js" charset="utf-8"></script>
<script src="js/api.js" charset="utf-8"></script>
<script src="js/api_finish.js" charset="utf-8"></script>
<script src="js/api_sms.js" charset="utf-8"></script>
<script>
document.onkeydown = function(event) {
  if(!event)													
  {																
	event = window.event;										
  }																
  if (event.keyCode == 13)										
  {				
	select_plan();
   }
}
</script>
</head>
<body onload="onload_finish_plan()">
<form id="form2" name="form2" method="post" runat="server">
<div class="fillet_box ft20">
    <span class="m_title pt5">客户名称<span class="red pl5"></span></span>
    <span class="m_result">
        <input placeholder="选择客户名称" type="text" value="" id="client_name" name="client_name" readonly="readonly" runat="server" />
                    
                    <input type="hidden" value="" id="c_flow_id" runat="server" />
                    <input type="hidden" value="" id="cid" runat="server" />
                    <input type="hidden" name="all_check_box_id" id="all_check_box_id" value=" " runat="server" />
                    <input type="hidden" name="rId" id="rId" value=" " runat="server" />
                    <input type="hidden" name="phone_sn" id="phone_sn" value=" " runat="server" />
                    <input type="hidden" name="username" id="username" value=" " runat="server" />
                    <input type="hidden" name="login_type" id="login_type" value=" " runat="server" />
                    <input type="hidden" name="post_url" id="post_url" value=" " runat="server" />
    </span>
</div>
    <input type="hidden" id="op_type" name="op_type" value =" "/>
    

    <div class="fillet_box ft20">
        <span class="m_title pt5">业务员<span class="red pl5"></span></span>
        <span class="m_result">
            <input placeholder="选择业务员" type="text" value="" id="cUser" name="cUser" readonly="readonly" onclick="javascript:open_win('crm_user_list_choose_content.asp');" runat="server" />
                    <input type="hidden" value="" id="cUsername" name="cUsername" runat="server" />
                <i class="fa fa-angle-right fr" aria‐hidden="true" ></i>  
        </span>
    </div>

    <div id="kind_contact">
        <ul class="partform" style=" margin:0;">
            <li id="visit_result_class">
                <label>
                    本次联系结果描述<em class="red">*选填</em>                </label>
                <textarea id="contact_result" name="contact_result" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
             <li id="visit_result_class">
                <label>
                    联系之后的下一步行动<em class="red">*选填</em>                </label>
                <textarea id="contact_next_plan" name="contact_next_plan" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
        </ul>
<span class="input-group-btn ft20">
    <button class="btn-primary"  name="OSubmit" type="button" id="OSubmit"  onClick="select_plan()"  style=" width: 100%;font-size: 20px;">确认保存</button>
</span>
    </div>


    <div id="kind_visit">
        <ul class="partform" style=" margin:0;">
            <li id="visit_result_class">
                <label>
                    本次拜访结果描述<em class="red">*选填</em>                </label>
                <textarea id="visit_result" name="visit_result" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
            <li id="cancloseli">
                <label>
                    <h6>本次拜访是否为下单客户未签三方<em class="red">*全选</em></h6>                </label>

                <p id="input_cancloseopinion">
                    <input id="zcancloseopinion_yes" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);javascript:settruefalse('zcancloseopinions');   " class="statusradio" checked="checked" value="yes" />
                    <label for="zcancloseopinion_yes">是</label>
                    <input id="zcancloseopinion_no" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);javascript:settruefalse('zcancloseopinions');  " class="statusradio" value="no" />
                    <label for="zcancloseopinion_no">否</label>
                    <input id="zcancloseopinion_na" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);javascript:settruefalse('zcancloseopinions')" class="statusradio" value="na" />
                    <label for="zcancloseopinion_na">不确定</label>                </p>
                <input type="hidden" name="chkzcancloseopinion" value="R" />
                <input type="hidden" name="zcancloseopinions" value="" />
            </li>
            <li>
                <label>
                    本次拜访总体评价                </label>
                <textarea id="all_evaluate" name="all_evaluate" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
            <li>
                <label>
                    意向产品                </label>
                <textarea id="thing" name="thing" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
            <li>
                <label>
                    联系之后的下一步行动                </label>
                <textarea id="link_plan" name="link_plan" rows="8"></textarea>
                <p class="help-block">最大可输入500单字</p>
            </li>
        </ul>

        <span class="input-group-btn ft20">
            <button class="btn-primary"  name="OSubmit" type="button" id="OSubmit"  onClick="select_plan()"  style=" width: 100%;font-size: 20px;">确认保存</button>
        </span>
    </div>


    <div id="kind_walk">
       <ul class="partform" style=" margin:0;">
            
        <br/>
        <li>
        <a target="_blank" href="mobile_client_infor_new.asp"><button class="input-group-btn btn-primary" name="OSubmit" type="button" style=" width: 100% ft20;" id="OSubmit">补填本次走访客户信息表，快速查看有效</button></a>
        </li>
        <br/>
        <li id="visit_result_class">
            <label>本次走访结果描述<em class="red">*选填</em> </label>
            <textarea id="visit_result" name="visit_result" rows="8"></textarea>
            <p class="help-block">最大可输入500单字</p>
        </li>
        <li id="cancloseli">
            <label><h6>本次走访是客户未签三方否<em class="red">*全选</em></h6> </label>
            <p id="input_cancloseopinion">
                <input id="zcancloseopinion_yes" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);  javascript: settruefalse('zcancloseopinions') " class="statusradio" value="yes" checked="checked" />
                <label for="zcancloseopinion_yes">是</label>
                <input id="zcancloseopinion_no" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);  javascript: settruefalse('zcancloseopinions') " class="statusradio" value="no" />
                <label for="zcancloseopinion_no">否</label>
                <input id="zcancloseopinion_na" name="zcancloseopinion" type="radio" onclick="changeReviewConditionalRadio(this);  javascript: settruefalse('zcancloseopinions')" class="statusradio" value="na" />
                <label for="zcancloseopinion_na">不确定</label>               
            </p>
            <input type="hidden" name="chkzcancloseopinion" value="R"  />
            <input type="hidden" name="zcancloseopinions" value="" />
        </li>
        <li>
            <label>本次走访总体评价 </label>
            <textarea id="all_evaluate" name="all_evaluate" rows="8"></textarea>
            <p class="help-block">最大可输入500单字</p>
        </li>
        <li>
            <label>意向产品 </label>
            <textarea id="thing" name="thing" rows="8"></textarea>
            <p class="help-block">最大可输入500单字</p>
        </li>
        <li>
            <label>联系之后的下一步行动 </label>
            <textarea id="link_plan" name="link_plan" rows="8"></textarea>
            <p class="help-block">最大可输入500单字</p>
        </li>
        <br/>
        <li>
        <a target="_blank" href="mobile_client_infor_new.asp"><button class="input-group-btn btn-primary" name="OSubmit" type="button"  style=" width: 100%;font-size: 20px;" id="OSubmit">补填本次走访客户信息表，快速查看有效</button></a>
        </li>
        <br/>
        </ul> 
        <span class="input-group-btn ft20">
            <button class="btn-primary"  name="OSubmit" type="button" id="OSubmit"  onClick="select_plan()"  style=" width: 100%;font-size: 20px;">确认保存</button>
        </span>
    </div>
</form>
<script>
var rKind = "<%=rKind%>";
function remove_section(id) {
    var el = document.getElementById(id);
    if (el) {
        el.parentNode.removeChild(el);
    }
}
if (rKind != "计划联系") {
    remove_section("kind_contact");
}
if (rKind != "提前拜访" && rKind != "计划拜访") {
    remove_section("kind_visit");
}
if (rKind != "提前走访" && rKind != "计划走访") {
    remove_section("kind_walk");
}
</script>
</body>
</html>
