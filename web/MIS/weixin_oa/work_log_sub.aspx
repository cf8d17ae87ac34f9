<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_log_sub.aspx.cs" Inherits="MIS_weixin_oa_work_log_sub" %>
<%@ Import Namespace="System.Linq" %>
<%=input_button_name%>
			</td>
	        <td width="50%" align="right" nowrap>
            <%
             int intyear_last=int.Parse(myyear);
             int intyear_next=int.Parse(myyear);
             int intweek_last=int.Parse(myweek)-1;
             int intweek_next=int.Parse(myweek)+1;

             
             int datweek_endyear=MIS_weixin_oa_work_log_sub.GetWeekOfYear(System.Convert.ToDateTime(int.Parse(myyear) + "-12-31"));
             int datweek_lastendyear=MIS_weixin_oa_work_log_sub.GetWeekOfYear(System.Convert.ToDateTime((int.Parse(myyear)-1) + "-12-31"));
            



                 if (myweek+"CS"=="1CS")
                 {
                 
             
                     intweek_last=datweek_lastendyear;
            
                    intyear_last=int.Parse(myyear)-1;

                 }
             
             
             
              if (myweek+"CS"==datweek_endyear+"CS")
                 {
                     intweek_next=1;
                      intyear_next=int.Parse(myyear)+1;
                 }
             
             %>
	      	<div style="display:inline-block;border-radius:0.2em;width:3em;height:2em;line-height:2em;border:solid 0px #008000;font-size:1em;background-color:#008000;color:white;text-align:center;" onclick="load_worklogsub_week('<%=intyear_last%>','<%=intweek_last%>')">上周</div>
	      	<div style="display:inline-block;border-radius:0.2em;width:3em;height:2em;line-height:2em;border:solid 0px #008000;font-size:1em;background-color:#008000;color:white;text-align:center;" onclick="load_worklogsub_week('<%=thisyear%>','<%=thisweek%>')">本周</div>
	      	<div style="display:inline-block;border-radius:0.2em;width:3em;height:2em;line-height:2em;border:solid 0px #008000;font-size:1em;background-color:#008000;color:white;text-align:center;" onclick="load_worklogsub_week('<%=intyear_next%>','<%=intweek_next%>')">下周</div>
	      	<input type="hidden" name="username" id="username" value="<%=username%>">
			</td>
	</tr>
</table>
<div style="height:calc(100vh - 3.5em - 20px);width:100%;overflow-x:hidden;overflow-y:auto;">
<!-- 导航-->
<table style="width:100%;border-collapse: collapse;">
	<tr >
        <td width="12.5%"  background-color="white" align="center" style="border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;" >
        </td>
        <td width="12.5%" align="center" class="cl<%=myweek_day_7_day %> <%=day_7 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_7%>','cl<%=myweek_day_7_day%>')">
            <span style=""><%=myweek_day_7_day%></span><span style=""><br>日</span>
        </td>
		<td align="center" class="cl<%=myweek_day_1_day %> <%=day_1 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_1%>','cl<%=myweek_day_1_day%>')">
            <span style=""><%=myweek_day_1_day%></span><span style=""><br>一</span>
        </td>
		<td align="center" class="cl<%=myweek_day_2_day %> <%=day_2 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_2%>','cl<%=myweek_day_2_day%>')">
            <span style=""><%=myweek_day_2_day%></span><span style=""><br>二</span>
        </td>
		<td align="center" class="cl<%=myweek_day_3_day %> <%=day_3 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_3%>','cl<%=myweek_day_3_day%>')">
            <span style=""><%=myweek_day_3_day%></span><span style=""><br>三</span>
        </td>
		<td align="center" class="cl<%=myweek_day_4_day %> <%=day_4 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_4%>','cl<%=myweek_day_4_day%>')">
            <span style=""><%=myweek_day_4_day%></span><span style=""><br>四</span>
        </td>
		<td align="center" class="cl<%=myweek_day_5_day %> <%=day_5 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_5%>','cl<%=myweek_day_5_day%>')">
            <span style=""><%=myweek_day_5_day%></span><span style=""><br>五</span>
        </td>
		<td align="center" class="cl<%=myweek_day_6_day %> <%=day_6 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="open_mbapp('<%=myweek_day_6%>','cl<%=myweek_day_6_day%>')">
            <span style=""><%=myweek_day_6_day%></span><span style=""><br>六</span>
        </td>
	</tr>
	<%
    //------------下属-->
    
        int rowsout=0;
        if(dt_out !=null && dt_out.Rows.Count>0)
        {
            for(int i=0;i<dt_out.Rows.Count;i++)
            {
				rowsout=rowsout+1;
                string currentusername=dt_out.Rows[i]["username"].ToString();
                string currentname=dt_out.Rows[i]["name"].ToString();
        
		%>
    <tr id="tr<%=rowsout%>" style="height:3em;">
		<td class="word_wrap" id="xs<%=rowsout%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;padding:0.3em;" ><%=HttpUtility.HtmlEncode(currentname)%></td>
		<td class="<%=day_7.Replace("isnowday ","")%>" id="xs<%=currentusername+myweek_day_7%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_7%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_7,currentusername)%></td>
		<td class="<%=day_1.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_1%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_1%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_1,currentusername)%></td>
		<td class="<%=day_2.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_2%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_2%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_2,currentusername)%></td>
		<td class="<%=day_3.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_3%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_3%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_3,currentusername)%></td>
		<td class="<%=day_4.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_4%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_4%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_4,currentusername)%></td>
		<td class="<%=day_5.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_5%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_5%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_5,currentusername)%></td>
		<td class="<%=day_6.Replace("isnowday ","") %>" id="xs<%=currentusername+myweek_day_6%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="month_view('<%=myweek_day_6%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_6,currentusername)%></td>
	</tr>
    <%
        }
        }
        else
        {
    %>
    <tr id="tr" style="height:3em;">

		<td align="center" style="border-bottom:1px #D4D4D4 solid;text-align:center;padding:0.3em;" ></td>

		<td align="center" colspan="7"  style="border-bottom:1px #D4D4D4 solid;text-align:center;" >
            暂无下属
        </td>
	</tr>
    <%
        }
    %>
</table>
                    
    <%
    //------------分享-->
    
    if(dt_shr!=null && dt_shr.Rows.Count>0)
    {
      
    %>
    <table style="width:100%;border-collapse: collapse;">
	<tr >
        <td width="12.5%"  background-color="white" align="center" style="border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;" >
        </td>
        <td width="12.5%" align="center" class="<%=day_7 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" >
            <span style=""><%=myweek_day_7_day%></span><span style=""><br>日</span>
        </td>
		<td align="center" class="<%=day_1 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" >
            <span style=""><%=myweek_day_1_day%></span><span style=""><br>一</span>
        </td>
		<td align="center" class="<%=day_2 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_2_day%></span><span style=""><br>二</span>
        </td>
		<td align="center" class="<%=day_3 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_3_day%></span><span style=""><br>三</span>
        </td>
		<td align="center" class="<%=day_4 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_4_day%></span><span style=""><br>四</span>
        </td>
		<td align="center" class="<%=day_5 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_5_day%></span><span style=""><br>五</span>
        </td>
		<td align="center" class="<%=day_6 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_6_day%></span><span style=""><br>六</span>
        </td>
	</tr>
	
    <%
       
        for(int j=0;j<dt_shr.Rows.Count;j++)
        {
            string strsql="select mis_position.position_all_code as position_all_code, mis_position.position_name as position_name, userinf.name, userinf.username, userinf.userdept, userinf.userlevel, assist_mis_position.position_all_code AS assist_position_all_code, assist_mis_position.position_name as assist_position_name from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id LEFT OUTER JOIN mis_position AS assist_mis_position ON userinf.assist_position_inner_id = assist_mis_position.inner_id where username='"+sqlvalue(dt_shr.Rows[j]["username"].ToString())+"' and userinf.userdept<>'离职员工组'";
            dsf=null;
            dsf=connf.GetDataSet(strsql,"dtshr");
            if(dsf.Tables["dtshr"]!=null && dsf.Tables["dtshr"].Rows.Count>0)
            {
                string currentusername=dsf.Tables["dtshr"].Rows[0]["username"].ToString();
                string currentname=dsf.Tables["dtshr"].Rows[0]["name"].ToString();
                string currentuserdept=dsf.Tables["dtshr"].Rows[0]["userdept"].ToString();
                string currentposition_name=dsf.Tables["dtshr"].Rows[0]["position_name"].ToString();
                string currentassist_position_name=dsf.Tables["dtshr"].Rows[0]["assist_position_name"].ToString();
        
		%>
    <tr style="height:3em;">
		<td class="word_wrap" id="fx<%=j%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;padding:0.3em;"><%=HttpUtility.HtmlEncode(currentname)%></td>
		<td class="<%=day_7.Replace("isnowday ","")%>" id="fx<%=currentusername+myweek_day_7%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_7%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_7,currentusername)%></td>
		<td class="<%=day_1.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_1%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_1%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_1,currentusername)%></td>
		<td class="<%=day_2.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_2%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_2%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_2,currentusername)%></td>
		<td class="<%=day_3.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_3%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_3%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_3,currentusername)%></td>
		<td class="<%=day_4.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_4%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_4%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_4,currentusername)%></td>
		<td class="<%=day_5.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_5%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_5%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_5,currentusername)%></td>
		<td class="<%=day_6.Replace("isnowday ","") %>" id="fx<%=currentusername+myweek_day_6%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="share_view('<%=myweek_day_6%>','<%=currentusername%>',this.id)"><%=displaysmallworkrec(myweek_day_6,currentusername)%></td>
	</tr>
    <%
        }
        }
        
    %>
    </table>
    <%
    }
   
    
    //-----------跟进-->
    
            if(dt_dgn !=null && dt_dgn.Rows.Count>0)
            {
              
            
    %>
    <table style="width:100%;border-collapse: collapse;">
	<tr >
        <td width="12.5%"  background-color="white" align="center" style="border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;" >
        </td>
        <td width="12.5%" align="center" class="<%=day_7 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" >
            <span style=""><%=myweek_day_7_day%></span><span style=""><br>日</span>
        </td>
		<td align="center" class="<%=day_1 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;" >
            <span style=""><%=myweek_day_1_day%></span><span style=""><br>一</span>
        </td>
		<td align="center" class="<%=day_2 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_2_day%></span><span style=""><br>二</span>
        </td>
		<td align="center" class="<%=day_3 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_3_day%></span><span style=""><br>三</span>
        </td>
		<td align="center" class="<%=day_4 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_4_day%></span><span style=""><br>四</span>
        </td>
		<td align="center" class="<%=day_5 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_5_day%></span><span style=""><br>五</span>
        </td>
		<td align="center" class="<%=day_6 %>" style="width:12%;border-top:1px #D4D4D4 solid;border-bottom:1px #D4D4D4 solid;text-align:center;">
            <span style=""><%=myweek_day_6_day%></span><span style=""><br>六</span>
        </td>
	</tr>
	
    <%
        for(int j=0;j<dt_dgn.Rows.Count;j++)
        {
                string designatorvalue=dt_dgn.Rows[j]["T_value"].ToString();
                string designator_position=dt_dgn.Rows[j]["followed_position"].ToString();
                string designator_username=dt_dgn.Rows[j]["designator"].ToString();
            
           if(Common.Left(designator_position,1)==",")
           {
               designator_position=Common.Right(designator_position,designator_position.Length-1);
           }
           
            if(Common.Right(designator_position,1)==",")
           {
               designator_position=Common.Left(designator_position,designator_position.Length-1);
           }
           
           if(Common.Left(designatorvalue,1)==",")
           {
               designatorvalue=Common.Right(designatorvalue,designatorvalue.Length-1);
           }
           
           if(Common.Right(designatorvalue,1)==",")
           {
               designatorvalue=Common.Left(designatorvalue,designatorvalue.Length-1);
           }
           if(designator_position+"CS"!="CS")
           {
               
               string[] myarr=designator_position.Split(',');

               for(int myi=0;myi<myarr.Length;myi++)
               {
                   string sqlsttext="SELECT mis_position_assist.position_all_code AS assist_position_all_code, mis_position_main.position_all_code,mis_position_main.position_level, userinf.username as username FROM userinf LEFT OUTER JOIN mis_position AS mis_position_assist ON userinf.assist_position_inner_id = mis_position_assist.inner_id LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id where mis_position_main.position_all_code ='"+sqlvalue(myarr[myi])+"' or mis_position_assist.position_all_code ='"+sqlvalue(myarr[myi])+"'";
                   
                   dt_fl=connf.GetDataSet(sqlsttext,"dt_fl").Tables["dt_fl"];
                if(dt_fl!=null && dt_fl.Rows.Count>0)
                {
       
                    for(int mydt_fli=0;mydt_fli<dt_fl.Rows.Count;mydt_fli++)
                    {
                       
                        designatorvalue=designatorvalue+","+dt_fl.Rows[mydt_fli]["username"].ToString();
                    }
                    
                }
               }
               
           }
           
                
                string strsqlgetname="select name from userinf where username='"+sqlvalue(designator_username)+"'";
                dt_getname=connf.GetDataSet(strsqlgetname,"dt_getname").Tables["dt_getname"];
                if(dt_getname!=null && dt_getname.Rows.Count>0)
                {
                    string designatorname=dt_getname.Rows[0]["name"].ToString();
                }

                    string newdesignatorvalue=",";
                    newdesignatorvalue=string.Join(newdesignatorvalue,designatorvalue.Split(',').Distinct().ToArray());
                    
                    
                    string[] myary=newdesignatorvalue.Split(',');
        
    for(int i=0;i<myary.Length;i++)
    {
          string  strsqlary="select mis_position.position_all_code as position_all_code, mis_position.position_name as position_name, userinf.name, userinf.username, userinf.userdept, userinf.userlevel, assist_mis_position.position_all_code AS assist_position_all_code, assist_mis_position.position_name as assist_position_name from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id LEFT OUTER JOIN mis_position AS assist_mis_position ON userinf.assist_position_inner_id = assist_mis_position.inner_id where username='"+sqlvalue(myary[i])+"' and userinf.userdept<>'离职员工组'";
                dt_flary= connf.GetDataSet(strsqlary,"dt_flary").Tables["dt_flary"];
                if(dt_flary!=null && dt_flary.Rows.Count>0)
                {
           
                   
             string currentusernamedgn=dt_flary.Rows[0]["username"].ToString();
                string currentnamedgn=dt_flary.Rows[0]["name"].ToString();
                string  currentuserdeptdgn=dt_flary.Rows[0]["userdept"].ToString();
                string currentposition_namedgn =dt_flary.Rows[0]["position_name"].ToString();
                string currentassist_position_namedgn=dt_flary.Rows[0]["assist_position_name"].ToString();
        
		%>
    <tr style="height:3em;">
		<td class="word_wrap" id="dgn<%=i%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;padding:0.3em;"><%=HttpUtility.HtmlEncode(currentnamedgn)%></td>
		<td class="<%=day_7.Replace("isnowday ","")%>" id="dgn<%=currentusernamedgn+myweek_day_7%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_7%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_7,currentusernamedgn)%></td>
		<td class="<%=day_1.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_1%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_1%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_1,currentusernamedgn)%></td>
		<td class="<%=day_2.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_2%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_2%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_2,currentusernamedgn)%></td>
		<td class="<%=day_3.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_3%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_3%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_3,currentusernamedgn)%></td>
		<td class="<%=day_4.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_4%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_4%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_4,currentusernamedgn)%></td>
		<td class="<%=day_5.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_5%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_5%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_5,currentusernamedgn)%></td>
		<td class="<%=day_6.Replace("isnowday ","") %>" id="dgn<%=currentusernamedgn+myweek_day_6%>" style="border-bottom:1px #D4D4D4 solid;text-align:center;" onclick="dgn_view('<%=myweek_day_6%>','<%=currentusernamedgn%>',this.id)"><%=displaysmallworkrec(myweek_day_6,currentusernamedgn)%></td>
	</tr>
    <%}}
    %>
    <%
        }
        
    %>
    </table>
    <%
    
    
    }
    %>
</div>

<input id="floater" type="image" src="../images/phone-_002.png" style="position:absolute;left:90%;top:calc(100vh - 13vh);width:calc(100vw / 8);" />
<script>
var progressbar = document.getElementById('sideDrag'), //侧边栏对象
    sidebar = document.getElementById('sidebar'), //窗体对象
    isMouseDown = false;
 //侧边栏可拖动
var floater = document.getElementById('floater'), //楼层tool对象
    $doc = $(document),
    $win = $(window),
    $floater = $(floater);
 
var floaterOffset = {x: $win.width() - $floater.width(), y: $win.height() - $floater.height()};
$floater.css({
    left: floaterOffset.x,
    top: floaterOffset.y
});  

$floater.on('touchstart', function(event) {
    isMouseDown = true;
    var mouseOffset = getMouseOffset(this, event);
    floaterOffset.x = mouseOffset.x ;
    floaterOffset.y = mouseOffset.y ;
    event.stopPropagation();
});

$doc.on('touchend', function() {
    isMouseDown = false;
});
$doc.on('touchmove', function(e) {
    if (isMouseDown) {
        var isMenuShow = !!$('#menu-toggle:checked').length;
        var winWidth = $win.width(),
            winHeight = $win.height(),
            floaterWidth = $floater.width(),
            floaterHeight = $floater.height();
        var x = event.pageX + floaterOffset.x;
        //限制拖动范围不允许超过可视区
        y = event.pageY + floaterOffset.y;
        x = x <= 0 ? 0 : (x >= winWidth - floaterWidth ? winWidth - floaterWidth : x);
        y = y <= 0 ? 0 : (y >= winHeight - floaterHeight ? winHeight - floaterHeight : y);
        
        $floater.css({
            left: x, top: y
        });
        floaterOffset.x = x;
        floaterOffset.y = y;
        console.log('floater拖动：mouseX->' + event.x + '   mouseY->' + event.y)
        console.log('floater位置：X->' + floaterOffset.x + '  Y->' + floaterOffset.y)
    }
});

function getMouseOffset(target, evt) {
    var docPos = getPosition(target);
    return {x: floater.offsetWidth - (evt.touches[0].pageX - docPos.x), y: floater.offsetHeight - (evt.touches[0].pageY - docPos.y)}
}

function getPosition(el) {
    var xPos = 0;
    var yPos = 0;
    while (el) {
        if (el.tagName == "BODY") {
            // 当前为body元素
            var xScroll = el.scrollLeft || document.documentElement.scrollLeft;
            var yScroll = el.scrollTop || document.documentElement.scrollTop;
            xPos += (el.offsetLeft - xScroll + el.clientLeft);
            yPos += (el.offsetTop - yScroll + el.clientTop);
        } else {
            // 非body元素
            xPos += (el.offsetLeft - el.scrollLeft + el.clientLeft);
            yPos += (el.offsetTop - el.scrollTop + el.clientTop);
        }
        el = el.offsetParent; //offsetParent 属性返回最靠近的（closest,nearest）已定位（location，positioned）的祖先元素  
    }
    return {
        x: xPos,
        y: yPos
    };
}
//日选择
  $('#myday').on('click', function(){
	  
	  var d;
	  if($('#myday').val().length==10)
	  {
		   console.log("="+$('#myday').val()+"=");
	       d=new Date($('#myday').val());
		   
	   }
	   else
	   {
		  d=new Date();
	   }
	   var weekday=d.getDay();
	   
	   var joindate=new Date(d.getFullYear()+"-01-01");
	   
	   var weekofYear =Math.ceil((((d.getTime()-joindate.getTime())/86400000)+joindate.getDay()+1)/7);
	   var yy=joindate.getDay()+1;   
	   if(joindate.getDay()+1==1 && d.getMonth()==11)
	   {
	   
	       weekofYear=weekofYear-1;
	   }
	   if(joindate.getDay()+1!=1 && d.getMonth()==0 && weekofYear==0)
	   {
	       document.getElementById("myweek").value=getLastDay(parseInt(d.getFullYear())-1,12,1);
	       document.getElementById("myyear").value=d.getFullYear()-1;
	       
	   }
	   else
	   {
	       document.getElementById("myweek").value=weekofYear;
	       document.getElementById("myyear").value=d.getFullYear();
	   }
	   
	   
	   document.getElementById("myweekday").value=weekday;
	   document.getElementById("myform").submit();
	  
		});
  	function getLastDay(year,month,num){
				var new_year = year;    //取当前的年份  
				var new_month = month++;//取下一个月的第一天，方便计算（最后一天不固定）  
				if(month>12){            //如果当前大于12月，则年份转到下一年  
					new_month -=12;        //月份减  
					new_year++;            //年份增  
				}  
				var new_date = new Date(new_year,new_month,1);                //取当年当月中的第一天  
				return (new Date(new_date.getTime()-num*24*60*60*1000)).getDay()+1;
			}
  $(document).ready(function () {
  document.title = "工作日志";
  document.getElementById("xs<%=username%>2023-05-28").className="fg";
  });
  
  
  
    function month_view(currentday,username,currentid)
    {
		if(document.getElementById(currentid).innerHTML.trim()!="")
		{
			  var f = $.dialog({
				    title: '查看下属：'+document.getElementById(currentid).innerHTML,
				     content: 'url:MIS/weixin_oa/work_log_view.aspx?shr=tmp&day='+currentday+"&username="+username+"&mytype=xs",
				   onOpen:function(){
							 $.dialog({
							  id: 'workrec_view1',
							  title: '工作记录详情',
							  content: 'url:MIS/weixin_oa/work_log_view1.aspx?day='+currentday+"&username="+username,
							  window: f.content.document.window
							});
   }
				});
		}
    }
  

    function share_view(currentday,username,currentid)
    {
		if(document.getElementById(currentid).innerHTML.trim()!="")
		{
			  var f = $.dialog({
				    title: '分享人：'+document.getElementById(currentid).innerHTML,
				     content: 'url:MIS/weixin_oa/work_log_view.aspx?shr=tmp&day='+currentday+"&username="+username+"&mytype=fx",
				   onOpen:function(){
							 $.dialog({
							  id: 'workrec_view1',
							  title: '工作记录详情',
							  content: 'url:MIS/weixin_oa/work_log_view1.aspx?day='+currentday+"&username="+username,
							  window: f.content.document.window
							});
   }
				});
		}
    }
    function dgn_view(currentday,username,currentid)
    {
		if(document.getElementById(currentid).innerHTML.trim()!="")
		{
			  var f = $.dialog({
				    title: '查看：'+document.getElementById(currentid).innerHTML,
				     content: 'url:MIS/weixin_oa/work_log_view.aspx?day='+currentday+"&username="+username+"&mytype=dgn",
				   onOpen:function(){
							 $.dialog({
							  id: 'kms_workrec_view1',
							  title: '工作记录详情',
							  content: 'url:MIS/weixin_oa/work_log_view1.aspx?day='+currentday+"&username="+username,
							  window: f.content.document.window
							});
   }
				});
		}
    }
   
 function kmsday_unclick(currentid)
{
  
  if(document.getElementById(currentid).className.indexOf(" selected ")==-1)
  {
      document.getElementById(currentid).className=document.getElementById(currentid).className+" selected ";
  }
  else
  {
      document.getElementById(currentid).className=document.getElementById(currentid).className.replace(" selected ","");
  }
  
 
}
function load_worklogsub_week(intyear,intweek)
{
							 $.dialog({
							  id: 'kms_workrec_view2',
							  title: '',
							  content: 'url:MIS/weixin_oa/work_log_sub.aspx?day=0&year='+intyear+'&week='+intweek+'&username='+document.getElementById("username").value,
							  window:top
							});
}
 
</script>
</section>
</asp:content>
