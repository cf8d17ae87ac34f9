//完成计划：按计划的拜访目的保存本次联系、拜访或走访的结果(save_crm_client_trace_add)，并关闭计划
function finish_value(id){
	var obj = document.getElementById(id);
	//服务器端按逗号拆分各拜访目的的内容
	return obj == null ? "" : obj.value.replace(/,/g, "，");
}

function finish_encode(str){
	return encodeURIComponent(str).replace(/%/g, "_||_");
}

function select_plan(){
	var username = document.getElementById("username").value;
	var phone_sn = document.getElementById("phone_sn").value;
	var now = new Date();
	var hour = now.getFullYear() * 1000000 + (now.getMonth() + 1) * 10000 + now.getDate() * 100 + now.getHours();
	var page_sn = sha1(username + phone_sn + hour);

	var rresult = "";
	var opinion = document.querySelector("input[name='zcancloseopinion']:checked");
	if(opinion != null){
		rresult = document.querySelector("label[for='" + opinion.id + "']").innerHTML;
	}
	var rcontent = [finish_value("contact_result"), finish_value("contact_next_plan"), finish_value("visit_result"), finish_value("all_evaluate"), finish_value("thing"), finish_value("link_plan")].join(" ").replace(/^\s+|\s+$/g, "");

	var rtype = document.getElementById("all_check_box_id").value.replace(/^\s+|\s+$/g, "");
	var rtype_num = rtype.split(",").length;
	var all_rresult = [], all_rcontent = [], all_pic_name = [];
	for(var i=0;i<rtype_num;i++){
		all_rresult.push(rresult);
		all_rcontent.push(rcontent);
		all_pic_name.push("");
	}

	$.post("/mis/app_callback/save_crm_client_trace_add.aspx?timestamp=" + now.getTime(), {"username":username
, "phone_sn":phone_sn
, "page_sn":page_sn
, "cid":document.getElementById("cid").value
, "rId":document.getElementById("rId").value
, "c_flow_id":finish_encode(document.getElementById("c_flow_id").value)
, "client_name":finish_encode(document.getElementById("client_name").value)
, "rkind":finish_encode(rKind)
, "rtype":finish_encode(rtype)
, "rresult":finish_encode(all_rresult.join(","))
, "rcontent":finish_encode(all_rcontent.join(","))
, "pic_name":all_pic_name.join(",")
, "cUsername":finish_encode(document.getElementById("cUsername").value)
, "cUser":finish_encode(document.getElementById("cUser").value)
}, function(responseText){
		if(responseText.indexOf("\"exe_result\":\"0\"") > 0){
			alert("保存成功！");
			history.go(-1);
			return;
		}
		alert(responseText);
	});
}
