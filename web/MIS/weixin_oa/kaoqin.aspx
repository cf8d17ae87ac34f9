<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="kaoqin.aspx.cs" Inherits="MIS_weixin_oa_kaoqin" %>
<%@ Import namespace="System.Data" %>
<%@ Import namespace="System.Data.SqlClient" %>
<%@ Import namespace="System.Web.UI" %>
<%@ Import namespace="System.Web.UI.WebControls"%>
<div style="position: relative;background-color:#fff;height:100%;">
  <div style="position:fixed;z-index:999;top:0px;left:0px;padding:8px;width:100%;background-color:#fff;color:#444;">

    <div><%if(id+"CS"=="CS"){%>上次<%}%>考勤时间：<span id="last_kaoqin_time"></span></div>
    <div><%if(id+"CS"=="CS"){%>上次<%}%>考勤地点：<span id="last_kaoqin_address"></span></div>
    <%if(id+"CS"=="CS"){%><div>当前定位地址：<span id="get_address"></span></div><%}%><%if(id+"CS"!="CS"){%><div id="kaoqinimg"><ul class="weui-uploader__files" id="uploaderFiles"></ul></div><%}%><%if(id+"CS"=="CS"){%>
    <button id="get_location_button" onclick="get_gps_common();" type="button" class="weui-btn weui-btn_plain-primary">获取位置</button>
    <button id="post_location_button" onclick="save_kaoqin_info();" type="button" class="weui-btn weui-btn_primary">保存</button>
  </div>
  <div class="weui-grids" id="mstargetname">
    <div class="weui-cell weui-cell_warn">
        <div class="weui-cell__hd">
            <label class="weui-label" style="width:auto;display:block;float: left;">考勤原因：</label>
            <textarea name="content" id="content" style="display:block;height:56px;background:#EEE;width:100%;padding:3px;border:none;" placeholder="必填"></textarea>
        </div>
    </div>
  </div>
  <%}%>
  <div style="height:165px;">
  </div>
  <div id="canvas_wrap" style="position:absoluate;top:-1000px;left:-1000px;height:1000px;width:800px;">
    <canvas id="basicData" height="1000" width="800"></canvas>
  </div>
</div>
<script>
  var username = "<%=HttpUtility.JavaScriptStringEncode(username)%>";
  var phone_sn = username;
  var id = "<%=HttpUtility.JavaScriptStringEncode(id)%>";

  if(id=="CS"){
    gps_get = true;
    get_gps_common();
  }

  var empname = "";
  getEmpname(phone_sn);
  function getEmpname(phone_sn){
    var api_gjc="/MIS/API/GD/API_weixin_daily.aspx?action=getkaoqin"

    $.ajax({
          type: "GET",
          url: api_gjc,
          async:"false",
          data: {"phone_sn":phone_sn,"id":id},
          success: function(msg){
            if(msg && msg.data){
              $("#last_kaoqin_time").html(msg.data[0].create_time || "");
              $("#last_kaoqin_address").html(msg.data[0].addressname || "");
              empname = msg.data[0].empname || "";
              $("#post_location_button").css("background-color","green");
            }else{
              $("#last_kaoqin_time").html('<span style="color:red;">未找到</span>');
              $("#last_kaoqin_address").html('<span style="color:red;">未找到</span>');
            }
          }
        });
  }
  function save_kaoqin_info(){
    if(id=="CS"){
      if(!document.getElementById("address")){
        return;
      }
      var info = JSON.parse(document.getElementById("address").value);
      var post_data = [
        {
          "empno":phone_sn,
          "addressname":info.sAddressName,
          "lat":info.Lat,
          "addressdetail":info.sAddressDetail,
          "lng":info.Lng,
          "type":id=="CS"?"1":"2",
          "content":document.getElementById("content").value
        }
      ];
      $.ajax({
        type: 'POST',
        async:false,
        url: "/MIS/API/GD/API_weixin_daily.aspx?action=addkaoqin",
        data: JSON.stringify(post_data),
        success: function (msg) {
          if(msg && msg.code == 1){
            layer.open({
              content: '保存成功,可以在首页考勤数据里查看',
              skin: 'msg',
              time: 3
            });
          }else{
            if((msg.msg || "").indexOf("ERROR at line")==-1){
              layer.open({
                content: msg.msg,
                skin: 'msg',
                time: 3
              });
            }else{
              layer.open({
                content: '请求出错',
                skin: 'msg',
                time: 3
              });
            }
          }
        }
      });
    }else{
      var get_data = [
        {
          "key":"taskid_"+empname,
          "fileName":"paizhao.jpg"
        }
      ];
      $.ajax({
        type: 'POST',
        async:false,
        url: "/MIS/API/GD/API_weixin_daily.aspx?action=addimg_v2&id=15667",
        data: JSON.stringify(get_data),
        success: function (msg) {
          var empno = phone_sn;
          var type = "1";
          var lat = "";
          var lng = "";
          if(id=="CS"){
            lat = gps_info && gps_info.Lat || $("#lat").val() || "119.106601";
            lng = gps_info && gps_info.Lng || $("#lng").val() || "39.964781";
          }else{
            lat = gps_info && gps_info.Lat || $("#lat").val() || "";
            lng = gps_info && gps_info.Lng || $("#lng").val() || "";
          }

          var addressdetail = $("#get_address").html() || document.getElementById("address").value || "";
          if(id=="CS"){
            addressdetail = JSON.parse(addressdetail).detail;
          }
          var addressname = $("#get_tips").val() || "";
          var content = document.getElementById("content").value || "";

          if(id=="CS" && (!lat || !lng)){
            layer.open({
              content: '定位失败',
              skin: 'msg',
              time: 3
            });
            return;
          }

          var post_data = [
            {
              "empno":empno,
              "addressname":addressname,
              "lat":lat,
              "addressdetail":addressdetail,
              "lng":lng,
              "type":type,
              "content":content,
              "taskid_":"taskid_"+empname,
              "img_key":msg && msg[0] && msg[0].result || "",
              "fileid_":msg && msg[0] && msg[0].fileid || ""
            }
          ];

          $.ajax({
            type: 'POST',
            async:false,
            url: "/MIS/API/GD/API_weixin_daily.aspx?action=addkaoqin_v2",
            data: JSON.stringify(post_data),
            success: function (msg) {
              if(msg && msg.code == 1){
                layer.open({
                  content: '保存成功,可以在首页考勤数据里查看',
                  skin: 'msg',
                  time: 3
                });
              }else{
                if((msg.msg || "").indexOf("ERROR at line")==-1){
                  layer.open({
                    content: msg.msg,
                    skin: 'msg',
                    time: 3
                  });
                }else{
                  layer.open({
                    content: '请求出错',
                    skin: 'msg',
                    time: 3
                  });
                }
              }
            }
          });

        }
      });
    }

  }
  
  var imgArr = [];
  // upload 模块代码学习至 layui upload模块
  if($("#uploaderFiles").length>0){
      function upload(files) {
          getFileBase64(files);
      }

      function getFileBase64(files) {
          $.each(files, function (i) {
              var file = files[i];

              var reader = new FileReader();
              reader.onload = function (e) {
                  onChange(e.target.result, file.name);
                  imgArr.push({ base64: this.result, handle: true });
              };

              reader.readAsDataURL(file);
          });
      }
      function onChange(base64) {
          var uploaderDetails = $("#uploaderFiles");

          var html = '<li class="weui-uploader__file" style="background-image:url(&apos;' + base64 + '&apos;);"  onclick=""></li>';
          uploaderDetails.html(html);
      }
  }

  var title_map = {
    'subscribe':'关注事件',
    'LOCATION':'上报地理位置事件',
    'CLICK_notnext':'点击菜单拉取消息时的事件推送_notnext'
  }

  var gps_info = null;
  var gps_get = false;

  var POIname="";
      var addressComponent=null;
      var items=null;
      var matchType=null;
      var Marker = null;
      var isSupportGeo=false;
        // 获取含经纬度信息及经纬度坐标系的值
      function get_gps_common(){
        wx.ready(function(){
          gps_get = true;
          wx.getLocation({
            type: 'wgs84',
              success: function (res) {
                res.Lat=res.latitude;
                res.Lng=res.longitude;
                gps_info = res;
                gps_get = false;
                document.querySelector('#get_address').textContent = "当前坐标："+res.Lng+','+res.Lat;
                geocoder(res.Lng,res.Lat);
              },
              fail:function(res){
                gps_get = false;
              },
              cancel:function(res){
                gps_get = false;
              }
          });
        });
      }

      function geocoder(lng,lat){
        var api="https://restapi.amap.com/v3/geocode/regeo?key=YOUR_AMAP_KEY&location="+lng+","+lat;

        $.ajax({
          type: "GET",
          url: api,
          async:false,
          data: {},
          success: function(msg){
              if(msg.status? msg.status==1:false){
                  var resources=msg.regeocode;
                  if(resources.addressComponent)
                  {
                    addressComponent=resources.addressComponent;

                    var gjyy = document.querySelector('#get_address').textContent;

                    var result = {
                      sAddressName:gjyy,
                      sAddressDetail:"示例大厦1层",
                      Lat:lat,
                      Lng:lng
                    };

                    if(!document.getElementById("address")){
                      $("#mstargetname").append('<input type="hidden" id="address" name="address" value=\''+JSON.stringify(result)+'\'>');
                    }else{
                      document.getElementById("address").value = JSON.stringify(result);
                    }
                  }
              }
          }
        });
      }
</script>
