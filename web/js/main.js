//去掉首尾空格
function myTrim(str){
	return str.replace(/(^\s*)|(\s*$)/g, "");
}

//检查表单中必填(Need="1")的项目
function checkNeed(form_name){
	var objs = document.forms[form_name].elements;
	for(var i=0;i<objs.length;i++){
		if(objs[i].getAttribute("Need")=="1" && myTrim(objs[i].value)==""){
			alert("请填写必填项目！");
			objs[i].focus();
			return false;
		}
	}
	return true;
}

//选中一行：标记颜色，记下其编号，并把其内容放入编辑框
function selectRow(tr_id, info_id){
	var tr_num = document.getElementById("tr_num").value;
	for(var i=1;i<=tr_num;i++){
		if(document.getElementById("s"+i)!=null){
			document.getElementById("s"+i).style.backgroundColor="#ffffff";
		}
	}
	var tr_obj = document.getElementById(tr_id);
	tr_obj.style.backgroundColor="#DCECF6";
	document.getElementById("info_id").value=info_id;
	document.getElementById("time_name").value=myTrim(tr_obj.cells[1].innerText);
	document.getElementById("max_car_number").value=myTrim(tr_obj.cells[2].innerText);
	document.getElementById("time_sort").value=myTrim(tr_obj.cells[3].innerText);
}
