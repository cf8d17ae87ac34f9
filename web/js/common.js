//取得cookie的值
function getCookie(name){
	var arr = document.cookie.split("; ");
	for(var i=0;i<arr.length;i++){
		var item = arr[i].split("=");
		if(item[0]==name){
			return item.slice(1).join("=");
		}
	}
	return "";
}

//提示信息
function show_alert(info){
	alert(info);
}

//按钮按下时变色
function changebg(id){
	document.getElementById(id).style.backgroundColor = "#999999";
}
