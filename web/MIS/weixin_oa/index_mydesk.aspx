<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index_mydesk.aspx.cs" Inherits="MIS_weixin_oa_index_mydesk" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.1//EN" "http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
<meta charset="utf-8">
<meta name="viewport" content="width=device-width,initial-scale=1,minimum-scale=1,maximum-scale=1,user-scalable=no">
<title>我的桌面</title>
<link rel="stylesheet" href="css/weui.css">
<link rel="stylesheet" href="css/weuix.css">
<link rel="stylesheet" href="css/example.css">
<% =send_content %>
</head>
<script src="js/jquery-2.1.4.js"></script>
<script src="js/weui.min.js"></script>
<script>
weui.topTips();
var $loadingToast = $('#loadingToast');
var slideWays=0;
var normalPageNo=1,normalPageCount=0;
var domangePageNo=1,domangePageCount=0;
function normalDOChange() {
	if (normalPageNo <= normalPageCount) {
		$('#normalDoto').show();
		$('#normalDoto').children().hide();
		for (var i = 1; i <= 15; i++) {
		    var be_no=(normalPageNo-1)*15+i;
			$('#normalDoto_' + be_no).show();
		}
	} else {
		$('#normalDoto').hide();
	}
	$loadingToast.hide();
	slideWays=0;
}
function normalDODown() {
	if (slideWays==1 || normalPageNo >= normalPageCount) {
		return;
	}
	slideWays=1;
	$loadingToast.show();
	var send_str='RowPage='+4+'&doLimit='+15+'&normalPageNo='+normalPageNo+'&i_person_id=';
	$.post('show_doto.aspx?act_type=dolist',send_str,function(data) {
		$("#normalDoto").append(data);
		normalPageNo+=1;
	});
	setTimeout(normalDOChange, 500);
}
function normalDOSum() {
	if (normalPageCount==0) {
		var act_type='dosum';
		var send_str='RowPage='+4+'&doLimit='+15+'&normalPageNo='+normalPageNo+'&i_person_id=';
		$.post('show_doto.aspx?act_type='+act_type, send_str, function(data) {
			normalPageCount=data;
			if (normalPageCount>1) {
				normalDODown();
			} else if (normalPageCount==1) {
				act_type='dolist';
				send_str='RowPage='+4+'&doLimit='+15+'&normalPageNo='+normalPageNo+'&i_person_id=';
				$.post('show_doto.aspx?act_type='+act_type, send_str, function(data) {
					$("#normalDoto").append(data);
				});
			}
		});
		$loadingToast.hide();
	} else if (normalPageNo<=normalPageCount) {
		normalDOChange();
	} else {
		$loadingToast.hide();
	}
}
function domangeDOChange() {
	if (domangePageNo <= domangePageCount) {
		$('#domangeDoto').show();
		$('#domangeDoto').children().hide();
		for (var i = 1; i <= 15; i++) {
		    var be_no=(domangePageNo-1)*15+i;
			$('#domangeDoto_' + be_no).show();
		}
	} else {
		$('#domangeDoto').hide();
	}
	$loadingToast.hide();
	slideWays=0;
}
function domangeDODown() {
	if (slideWays==1 || domangePageNo >= domangePageCount) {
		return;
	}
	slideWays=1;
	$loadingToast.show();
	var send_str='RowPage='+4+'&doLimit='+15+'&domangePageNo='+domangePageNo+'&i_person_id=';
	$.post('show_domange.aspx?act_type=dolist',send_str,function(data) {
		$("#domangeDoto").append(data);
		domangePageNo+=1;
	});
	setTimeout(domangeDOChange, 500);
}
function domangeDOSum() {
	if (domangePageCount==0) {
		var act_type='dosum';
		var send_str='RowPage='+4+'&doLimit='+15+'&domangePageNo='+domangePageNo+'&i_person_id=';
		$.post('show_domange.aspx?act_type='+act_type, send_str, function(data) {
			domangePageCount=data;
			if (domangePageCount>1) {
				domangeDODown();
			} else if (domangePageCount==1) {
				act_type='dolist';
				send_str='RowPage='+4+'&doLimit='+15+'&domangePageNo='+domangePageNo+'&i_person_id=';
				$.post('show_domange.aspx?act_type='+act_type, send_str, function(data) {
					$("#domangeDoto").append(data);
				});
			}
		});
		$loadingToast.hide();
	} else if (domangePageNo<=domangePageCount) {
		domangeDOChange();
	} else {
		$loadingToast.hide();
	}
}
$(function() {
  var timer;
  $(window).scroll(function() {
    if (timer) {
      clearTimeout(timer);
    }
    timer = setTimeout(function() {
      var bodyHeight = $('body').height();
      var scrollHeight = $(this).height() + $(this).scrollTop();
      if (Math.abs(scrollHeight - bodyHeight) <= toleranceValue) {
        $loadingToast.show();
        setTimeout(normalDODown, 500);
        setTimeout(domangeDODown, 500);
      }
    }, 300);
  });
});
function showMessage(t){
	weui.topTips(t);
	$loadingToast.hide();
}
function change_page_link(send_url){
	weui.topTips('跳转到页面外，请稍候... ...', 1500);
	setTimeout(function(){
		window.location.href=send_url;
	}, 100);
}
</script>
<script>
var KeyValueArray=[],KeyValue=[];
var ValueExplain='';
var d_confirm='';
function KeyValue_opinion(onefieldValue) {
	for(var key in KeyValueArray){
		delete KeyValueArray[key];
	}
	KeyValueArray=[];
	console.log('onefieldValue='+onefieldValue);
	if(onefieldValue==''){
		$('.d-opinion-item').removeAttr('data-display');
	}else{
		var i=0;
		KeyValue=onefieldValue.split('∮');
		for(var key in KeyValue){
			var k;var value=KeyValue[key];
			console.log('key='+key+',KeyValue='+KeyValue[key]);
			if(value.indexOf('＆') > -1){
				var str=value.split('＆');k=str[1];
			}else{
				k=value;
			}
			console.log('k='+k);
			ValueExplain=value;
			i += 1;var opinionItem=$(this).attr("opinionItem");
			if(k=='' || k==undefined || k=='None'){
				k='(空白): ';$("button[opinionItem='"+opinionItem+"']").attr("KeyDisplay",'0');
			}else{
				$("button[opinionItem='"+opinionItem+"']").attr("KeyDisplay",'1');
			}
			console.log('KeyValueArray-A='+KeyValueArray);
			if(KeyValueArray.indexOf(k) > -1){
				i -= 1;
			}else{
				KeyValueArray.push(k);
			}
			console.log('KeyValue='+KeyValue[key]+',KeyValueArray='+KeyValueArray+',k='+k);
		}
		console.log('k_react='+KeyValue_react);
		if(KeyValue_react==''){
			if(KeyValueArray.length==2){
				if(KeyValueArray[1]=='不同意'){
					KeyValue_react=KeyValueArray[1];
				}else{
					KeyValue_react=KeyValueArray[0];
				}
			}else{
				KeyValue_react=KeyValueArray[0];
			}
		}
		console.log('k_react2='+KeyValue_react);
	}
	return ValueExplain;
}
var OrderKeyValue=[],onefieldKeyValue='';
function select_opinion(opinionItemValue,areaValue,opinionItem){
    if(opinionItemValue){
        $('.d-opinion-item').each(function(){
            var opinionItem_list=$(this).attr("opinionItem");
            var OkeyValue=$(this).val();
            if(opinionItem_list!=''){
                return;
            }
            var str=OkeyValue.split(";");
            OrderKeyValue.push(str[1]+"："+str[0]);
        });
        var ValueExplain=OrderKeyValue.join(",");
        $("textarea[name='opinion_explain']").val(ValueExplain);
    }
    if(opinionItemValue){
        var str=opinionItemValue.split(";");
        if(str[1] != '同意' && str[1] != '知悉'){
            $("button[opinionItem='"+opinionItem+"']").addClass('selected');
        }else{
            $("button[opinionItem='"+opinionItem+"']").removeClass('selected');
        }
        $("button[opinionItem='"+opinionItem+"']").attr("opinionItemValue",opinionItemValue);
    }
    if(areaValue){
        $('.d-opinion-item').each(function(){
            var opinionItem_list=$(this).attr("opinionItem");
            var areaValue_list=$(this).val();
            if(opinionItem_list!=''){
                return;
            }
            var str=areaValue_list.split(";");
            onefieldKeyValue+=str[1]+"："+str[0]+"∮";
        });
        $('.d-opinion-area').each(function(){
            var opinionItem_list=$(this).attr("opinionItem");
            var areaValue_list=$(this).val();
            if(areaValue_list==''){
                return;
            }
            var areaValue_lists=opinionItem_list.split("﹏");
            onefieldKeyValue+=areaValue_lists[1]+"："+areaValue_list+"∮";
        });
        onefieldKeyValue=onefieldKeyValue.slice(0, -1);
        $("textarea[name='opinion_explain']").val(onefieldKeyValue);
    }
    if(opinionItemValue || areaValue){
        $("textarea[name='opinion_explain']").trigger('blur');
    }
	unslide('#dialog-opinion', {'fallback':true});
}
function unselect_opinion(opinionItem){
    $("button[opinionItem='"+opinionItem+"']").removeClass('selected');
}
function reset_opinion(nextlist){
	if(d_confirm!=0){
        weui.topTips('展开太多审批项目也不方便，请进行自控！', 1500);
        if(d_confirm!=1){
            return;
        }
	}
    OrderKeyValue=[];onefieldKeyValue='';
    $('.d-opinion-item').each(function(){
        var opinionItem_list=$(this).attr("opinionItem");
        var OkeyValue=$(this).val();
        if(opinionItem_list!=''){
            return;
        }
        var str=OkeyValue.split(";");
        OrderKeyValue.push(str[1]+"："+str[0]);
    });
    var ValueExplain=OrderKeyValue.join(",");
    $("textarea[name='opinion_explain']").val(ValueExplain);
	unslide('#dialog-opinion', {'fallback':true});
}
function manual_opinion(keyValue,onefield){
    if(onefield==''){
        $("button[opinionItem='恳请领导审批']").removeClass('selected');
    }else{
        $("button[opinionItem='恳请领导审批']").addClass('selected');
    }
    $("button[opinionItem='恳请领导审批']").attr("opinionItemValue",keyValue);
    $("button[opinionItem='恳请领导审批']").attr("onefield",onefield);
	unslide('#dialog-opinion', {'fallback':true});
}
function manual_opinion_display(onefield){
	onefield=onefield.replace(/↓/g, '\n');
	weui.alert(onefield, {
	    title: '操作说明提示',
	    buttons: [{
	        label: '关闭',
	        type: 'primary',
	        onClick: function(){  }
	    }]
	});
}
function sole_opinion(){
	unslide('#dialog-opinion', {'fallback':true});
}

//是否强行操作
var confirmOPT=0;
function change_confirmOPT(e){
	check = $(e).prop('checked');
	if(check){
		confirmOPT=1;
	}else{
		confirmOPT=0;
	}
}
</script>
<script type="text/javascript" src="js/unslider.min.js"></script>
<body ontouchstart>
	<div class="container" id="container">
		<div class="container-hd">
			<h1 class="container-hd-heading">我的桌面</h1>
			<p class="container-hd-desc">欢迎您，<%=username %></p>
		</div>
		<div class="container-bd">
			<div class="weui-cells__title">待我审批</div>
			<div class="weui-cells" id="normalDoto"></div>
			<div class="weui-cells__title">我的申请</div>
			<div class="weui-cells" id="domangeDoto"></div>
		</div>
	</div>
	<div id="loadingToast" class="weui_loading_toast" style="display:none;opacity:99">
		<div class="weui_mask_transparent"></div>
		<div class="weui_toast">
			<div class="weui_loading">
				<div class="weui_loading_leaf weui_loading_leaf_0"></div>
				<div class="weui_loading_leaf weui_loading_leaf_1"></div>
				<div class="weui_loading_leaf weui_loading_leaf_2"></div>
				<div class="weui_loading_leaf weui_loading_leaf_3"></div>
				<div class="weui_loading_leaf weui_loading_leaf_4"></div>
				<div class="weui_loading_leaf weui_loading_leaf_5"></div>
				<div class="weui_loading_leaf weui_loading_leaf_6"></div>
				<div class="weui_loading_leaf weui_loading_leaf_7"></div>
				<div class="weui_loading_leaf weui_loading_leaf_8"></div>
				<div class="weui_loading_leaf weui_loading_leaf_9"></div>
				<div class="weui_loading_leaf weui_loading_leaf_10"></div>
				<div class="weui_loading_leaf weui_loading_leaf_11"></div>
			</div>
			<p class="weui_toast_content">服务加载中，请稍候...</p>
		</div>
	</div>
<script>
normalDOSum();
domangeDOSum();
</script>
</body>
</html>
