//取得XMLHttpRequest对象
function createXmlHttp(){
	if(window.XMLHttpRequest){
		return new XMLHttpRequest();
	}
	return new ActiveXObject("Microsoft.XMLHTTP");
}
