<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="kaoqin_weui.aspx.cs" Inherits="MIS_weixin_oa_kaoqin_weui" %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8">
  <meta name="viewport" content="width=device-width, initial-scale=1, user-scalable=0">
  <link rel="stylesheet" type="text/css" href="new_assets_plus/css/weui.css">
  <link rel="stylesheet" type="text/css" href="new_assets_plus/css/jquery-weui.css">
</head>
<body onload="onLoad();">
<div style="height:100%">
  <div style="width:100%">
    <div style="text-align:center;font-size:1.6rem;">保存位置信息</div>
    <div>
      <%if (id + "CS" == "CS")
          { %>上次<%} %>考勤时间：<span id="last_kaoqin_time"></span></div>
    <div><%if (id + "CS" == "CS")
          { %>上次<%} %>考勤地点：<span id="last_kaoqin_address"></span></div>
    <%if (id + "CS" == "CS")
           { %><div>当前定位地址：<span id="get_address"></span></div><%} %><%if (id + "CS" != "CS")
      {
    %><div id="kaoqinimg"><ul class="weui-uploader__files" id="uploaderFiles"></ul></div><%
            }       %>
  </div>
  <div style="width:100%;height:100%;font-size: 1.6rem" id="baidumap">
  </div>
</div>
<script>
  var username = "<%=HttpUtility.JavaScriptStringEncode(username)%>";
  var phone_sn = username;
  var id = "<%=HttpUtility.JavaScriptStringEncode(id)%>";//是否是已存在于数据库的考勤记录
  var sInput = document.getElementById("uploaderInput");  
  var uploaderFiles = document.getElementById("uploaderFiles");  
  var uploadcount = document.getElementById("uploadcount");  
  
 function setImg(file,max_width,max_height,imgwidth_para,imgheight_para){
        var reader = new FileReader();  
        reader.readAsDataURL(file[0]);  

        reader.onload = function (e) {
            var image = new Image();  
            image.src  = e.target.result;  
            //用onload方法，处理压缩图片  
            image.onload = function () { 
                var canvas = compress(image);  
                //输出压缩后的图片  
                var src = canvas.toDataURL("image/jpeg");  
                
                var li = document.createElement('li');
                li.className = 'weui-uploader__file weui-uploader__file_status';
                li.style = 'background-image:url('+src+');background-size: contain;background-position: 50%; background-repeat: no-repeat;';
                
                var img = document.createElement("img"); 
                img.src = src;
                img.onload = function() {
                    $(li).attr("data-imgwidth",img.width);
                    $(li).attr("data-imgheight",img.height);
                    if($(img).attr("data-imgwidth")>=$(img).attr("data-imgheight")){
                        $(img).attr("data-imgheight",$(img).attr("data-imgheight")*1080/$(img).attr("data-imgwidth"));
                        $(img).attr("data-imgwidth",1080);
                    }else{
                        $(img).attr("data-imgwidth",$(img).attr("data-imgwidth")*1080/$(img).attr("data-imgheight"));
                        $(img).attr("data-imgheight",1080);
                    }
                    
                    
                }
                var div_status_box = document.createElement('div');
                div_status_box.className = 'weui-uploader__file-content';
                $(div_status_box).html('处理中');
                li.appendChild(img); 
                li.appendChild(div_status_box);
                uploaderFiles.appendChild(li);
                
                compressImg($(div_status_box).parent().css('background-image').match(/url\((.*)\)/)[1].replace(/"/gi, ""),$(div_status_box).parent().find('img').attr("url"),function(){
                    $(div_status_box).remove();
                });
            };  
        };  
        
  }
  $(document).ready(function () {
    var compress = function (img) {
        var settings={
            quality:0.7,
            image:img,
            width:1080,
            height:undefined,
            crossOrigin:false,
            orir:0
        };
        
        var width = img.width;
        var height = img.height;
        
        var ratio = width / height;

        if(settings.width && settings.height){//定宽高压缩
             if(width>settings.width){
                width=settings.width;
                height=width/ratio;
             }
             if(height>settings.height){
                height=settings.height;
                width=ratio*height;
             }
        }else if(settings.width){
             if(width>settings.width){
                width=settings.width;
                height=width/ratio;
             }
        }else if(settings.height){
             if(height>settings.height){
                height=settings.height;
                width=ratio*height;
             }
        }

        //生成canvas  
        var canvas = document.createElement('canvas');  
        var ctx = canvas.getContext('2d');  
        canvas.width = width;
        canvas.height = height;
        //创建属性节点  
        var anw = document.createAttribute("width");  
        anw.nodeValue = width;  
        var anh = document.createAttribute("height");  
        anh.nodeValue = height;  
        canvas.setAttributeNode(anw);  
        canvas.setAttributeNode(anh);
        
        switch (settings.orir) {
            case 3:
                ctx.rotate(180 * Math.PI / 180);
                ctx.drawImage(img, -width, -height, width, height);
                break;
            case 8:
                canvas.width = height;
                canvas.height = width;
                ctx.rotate(270 * Math.PI / 180);
                ctx.drawImage(img, -width, 0, width, height);
                break;
            case 6:
                canvas.width = height;
                canvas.height = width;
                ctx.rotate(90 * Math.PI / 180);
                ctx.drawImage(img, 0, -height, width, height);
                break;
            default:
                ctx.drawImage(img, 0, 0, width, height);
        }
        return canvas;
    };  

      
    var sImage = document.getElementById("kaoqinimg");
    if (sInput) sInput.addEventListener('change',function changeFile(){  
        var oFile = $(this)[0].files;
            if(oFile.length>3){
                alert("至多3张");
                return;
            }  
            
            for(var i=0;i<oFile.length;i++){
                    reorientImage(oFile[i],function(allfile_base64){
                
                        sImage.src=window.webkitURL.createObjectURL(dataURLtoBlob(allfile_base64));
                        setImg(oFile,0,0,1080,1920);
                    });
            }
    }, false);  
    var myAddress;
    var mylng;
    var mylat;
    var initData = function(){
      var sGetLocation_url = 'kaoqin_AjaxService.aspx';
      $.post(sGetLocation_url, {option: "getKaoqinLocation", username: username}, function (data) {
        var obj = eval('(' + data + ')');
        $("#last_kaoqin_time").text(obj[0].kaoqintime == null ? "" : obj[0].kaoqintime);//考勤时间
        $("#last_kaoqin_address").text(obj[0].address == null ? "" : obj[0].address);//考勤地址
        myAddress = obj[0].address;//考勤地址
        mylng = obj[0].longitude;//考勤经度
        mylat =  obj[0].latitude;//考勤纬度
        // 百度地图API
        var sub_lat = parseFloat(obj[0].latitude);
        var map = new BMap.Map("baidumap");            // 创建Map实例
        //可鼠标滚轮地图缩放
        map.enableScrollWheelZoom();
        if(isNaN(sub_lat)){
          sub_lat = 40.011101;
        }
        var sub_lng = parseFloat(obj[0].longitude);
        if(isNaN(sub_lng)){
          sub_lng = 116.273074;
        }
        var point = new BMap.Point(sub_lng, sub_lat);  // 创建点坐标
        //添加默认缩放平移控件
        map.addControl(new BMap.NavigationControl());
        if (id + "CS" == "CS") {//从首页链接进入的可获取定位地址。直接链接进入不予显示定位地址
          map.centerAndZoom(point, 18);                 // 初始化地图，设置中心点坐标和地图级别
          var geoc = new BMap.Geocoder();
          map.addEventListener("click", function (e) {
            map.clearOverlays();
            var pt = e.point;
            geoc.getLocation(pt, function (rs) {
              var addComp = rs.addressComponents;
              $("#get_address").text("省:" + addComp.province + "市:" + addComp.city + " 区:" + addComp.district + "街道:" + addComp.street + "街道号码:" + addComp.streetNumber);
              myAddress = addComp.province + addComp.city + addComp.district + addComp.street + addComp.streetNumber;
              mylng = pt.lng;//经度
              mylat = pt.lat;//纬度
            });

            var posMarker = new BMap.Marker(pt);  // 创建点坐标
            map.addOverlay(posMarker);
          });
          if (isNaN(mylat) || mylat + "" == "") {
            mylat = 40.011101;
          }
          if (isNaN(mylng) || mylng + "" == "") {
            mylng = 116.273074;
          }
          var mylat_tmp = parseFloat(mylat);
          var mylng_tmp = parseFloat(mylng);
          if (isNaN(mylat_tmp)) {
            mylat_tmp = 0;
          }
          if (isNaN(mylng_tmp)) {
            mylng_tmp = 0;
          }

          var mylngPos = new BMap.Point(mylng_tmp, mylat_tmp);
          var geoc_last_kaoqin_address = new BMap.Geocoder();
          geoc_last_kaoqin_address.getLocation(mylngPos, function (rs) {
            var addComp = rs.addressComponents;
            myAddress = addComp.province + addComp.city + addComp.district + addComp.street + addComp.streetNumber;
          });
          var mycity = new BMap.Point(mylng_tmp, mylat_tmp);  // 创建点坐标
          map.addOverlay(new BMap.Marker(mycity));      //将标注添加到地图中
        } else {
            map.centerAndZoom(point, 18);                 // 初始化地图，设置中心点坐标和地图级别
            map.addOverlay(new BMap.Marker(point));      //将标注添加到地图中

            $("#baidumap").hide();
            var geoc_last_kaoqin_address = new BMap.Geocoder();
            geoc_last_kaoqin_address.getLocation(point, function (rs) {
              var addComp = rs.addressComponents;
              $("#last_kaoqin_address").text("省:" + addComp.province + "市:" + addComp.city + " 区:" + addComp.district + "街道:" + addComp.street + "街道号码:" + addComp.streetNumber);
            });
            
            var kaoqindate = (/(\d*)-(\d*)-(\d*)/).exec(obj[0].kaoqintime)[0];
            var id = obj[0].id;
            
            kaoqin_img_service = "getImgs.aspx";
            
            $.get(kaoqin_img_service, {username: username,date: kaoqindate,id:id,serverid: 'serverid'+0}, function (data) {
              var data=(new Function("return" + data + ";"))();
              var xmlObj = $.parseXML(data["imgs"]);
              var data1 = $.xml2json(xmlObj);
              for (var i = 0; i < data1.attachment.length && i<3; i++) {
                console.log(data1.attachment[i].filename);
                if (data1.attachment[i].filename != "") {
                    var div = document.createElement('li');
                    div.className = 'weui-uploader__file weui-uploader__file_status';
                    var img = document.createElement('img');
                    img.src = data1.attachment[i].src; //设置图像地址
                    div.appendChild(img);
                    uploaderFiles.appendChild(div);
                }
            }
          });
        }
      });
    }
    initData();
    function compressImg(filename,url,cb){
                            var xmlhttp;
                            if (window.XMLHttpRequest)
                            {// code for IE7+, Firefox, Chrome, Opera, Safari
                              xmlhttp=new XMLHttpRequest();
                            }
                            else
                            {// code for IE6, IE5
                              xmlhttp=new ActiveXObject("Microsoft.XMLHTTP");
                            }

                            xmlhttp.open("POST","khfz_imgservice.aspx",false);
                            xmlhttp.onreadystatechange = function (){
                                if(xmlhttp.readyState == 4){ 
                                    cb();
                                }
                            }
                            xmlhttp.setRequestHeader("Content-Type","application/x-www-form-urlencoded");
                            xmlhttp.send("type=reorientimage&filename="+filename+"&width=1080&height=1920&imgwidth="+url.length+"&imgheight="+url.length+"&url="+url);
    }
  });  
</script>
</body>
</html>
