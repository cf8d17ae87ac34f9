/*
 * Applies an approved form-edit request by writing its submitted values into the target tables. It
 * loads the pending request (state 0) by out_order_id along with its template's table list and
 * where clauses. It then turns each row of the JSON "after" snapshot into a parameterized UPDATE
 * for its matching table. All updates, plus the request's change to state 1, run in one ExecSQL
 * call; a non-zero result marks the request state 5. A literal-valued copy of the SQL is built
 * only for the action log, and each branch ends by redirecting with Common.AlertUrl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class mis_workflow_management_general_formedit_audit_pass : Page, IRequiresSessionState
{

    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        ue.GetUserEfficacy();
        string out_order_id = Request["out_order_id"] ?? "";
        out_order_id = Common.getCheckValue("out_order_id", out_order_id, "text", 255, 1);

        string id = "";
        string edit_order_id = "";
        string json_after = "";
        string where_upt = "";
        string returnfd = "";
        string tb_name_list = "";

        DbConnNameSpace.DbConn NDbConn = new DbConnNameSpace.DbConn();
        // Only state 0 requests match, so one already set to 1 or 5 below lands in the not-found
        // branch on a repeat visit.
        DataTable dt_ord = NDbConn.GetDataSet("select top 1 a.id,a.edit_order_id,a.json_edit_after,b.tb_name_list,b.where_upt,b.returnfd from general_formedit_main a left outer join general_formedit_templet b on a.templet_code=b.templet_code where a.out_order_id='" + out_order_id.Replace("'", "''") + "' and a.state=0", "dt").Tables["dt"];
        if (dt_ord != null && dt_ord.Rows.Count > 0)
        {
            id = dt_ord.Rows[0]["id"].ToString();
            edit_order_id = dt_ord.Rows[0]["edit_order_id"].ToString();
            json_after = Common.TextToHtml(dt_ord.Rows[0]["json_edit_after"].ToString());
            // where_upt holds one clause per table, separated by '|' in the same order as the
            // comma-separated tb_name_list. Full-width equals signs become '=' before the
            // {returnfd} placeholder is filled. For example, returnfd "order_no" and clause "where
            // order_no='{order_no}' and id='{id}'" with edit_order_id "E1" give "where
            // order_no='E1' and id='{id}'".
            where_upt = Common.TextToHtml(dt_ord.Rows[0]["where_upt"].ToString()).Replace("＝", "=");
            returnfd = dt_ord.Rows[0]["returnfd"].ToString();
            tb_name_list = dt_ord.Rows[0]["tb_name_list"].ToString();
            where_upt = where_upt.Replace("{" + returnfd + "}", edit_order_id);
        }
        else
        {
            Common.AlertUrl("系统未找到此申请单，可能已被删除。", "/mis/workflow_management/workflow_list.asp");
            return;
        }

        // Expected shape: {"after":[{"table_name":..,"data":[{column:value,..,"id":..}]}]}.
        JObject jdata = JObject.Parse(json_after);
        JToken jafter = jdata["after"];
        if (jafter == null)
        {
            Common.AlertUrl("未找到提交的数据，请申请人重新填写单据提交。", "/mis/workflow_management/workflow_list.asp");
            return;
        }
        if (tb_name_list != "" && where_upt != "")
        {
            List<string[]> upt_parmlist = new List<string[]>();
            string upt_exec = "";
            string upt_exec_error = "";
            string[] arr_tablelist = tb_name_list.Split(',');
            string[] arr_wherelist = where_upt.Split('|');
            for (int t = 0; t < arr_tablelist.Length; t++)
            {
                string _where_upt = arr_wherelist[t];
                string _table_name = arr_tablelist[t];
                // Only the first entry whose table_name matches is used, because of the break
                // after its rows.
                foreach (JToken j in jafter)
                {
                    string _tb_name = j["table_name"].ToString();
                    if (_tb_name == _table_name)//判断是否表名相同
                    {
                        JToken rows = j["data"];
                        int ti = 0;
                        foreach (JToken jrow in rows)
                        {
                            ti++;
                            string str_update_p_fd = "";
                            string str_update_fd = "";
                            foreach (JToken jcolumn in jrow)
                            {
                                JProperty jproperty = (JProperty)jcolumn;
                                if (jproperty.Name != "id")
                                {
                                    // Names are numbered by the shared list's running count, so
                                    // they stay unique across all tables and rows. For example, a
                                    // first row with two columns gives fd0 and fd1, its id gives
                                    // wid2, and the next row starts at fd3.
                                    string p_name = "fd" + upt_parmlist.Count;
                                    str_update_p_fd = str_update_p_fd + ",[" + jproperty.Name.Replace("]", "]]") + "]=@" + p_name;
                                    upt_parmlist.Add(new string[] { p_name, jrow[jproperty.Name].ToString() });

                                    // This literal version only feeds upt_exec_error, which is
                                    // written to the action log and never executed.
                                    str_update_fd = str_update_fd + "," + jproperty.Name + "='" + jrow[jproperty.Name].ToString() + "'";
                                }
                            }

                            string json_id = "";
                            try
                            {
                                // A row without "id" makes the indexer return null and ToString
                                // throw, which leaves json_id empty.
                                json_id = jrow["id"].ToString();
                            }
                            catch (Exception)
                            { }
                            if (json_id != "")
                            {
                                string w_where_upt = _where_upt.Replace("{id}", json_id);
                                string id_parm = "wid" + upt_parmlist.Count;
                                upt_parmlist.Add(new string[] { id_parm, json_id });
                                // The quoted '{id}' is replaced first so the parameter is not left
                                // inside quotes as a string literal.
                                string p_where_upt = _where_upt.Replace("'{id}'", "@" + id_parm).Replace("{id}", "@" + id_parm);

                                upt_exec_error = upt_exec_error + "update " + _table_name + " set " + str_update_fd.Trim(',') + " " + w_where_upt + ";";
                                upt_exec = upt_exec + "update " + _table_name + " set " + str_update_p_fd.Trim(',') + " " + p_where_upt + ";";
                            }
                            else
                            {
                                // Rows without an id get no executed UPDATE and are only noted in
                                // the log text.
                                upt_exec_error = upt_exec_error + "“json不存在id,不执行->update " + _table_name + " set " + str_update_fd.Trim(',') + " " + _where_upt + ";”";
                            }
                        }
                        break;
                    }
                }
            }
            // Copies the name/value pairs into the two-column array form that ExecSQL takes.
            string[,] arr_p = new string[upt_parmlist.Count, 2];
            for (int z = 0; z < upt_parmlist.Count; z++)
            {
                arr_p[z, 0] = upt_parmlist[z][0];
                arr_p[z, 1] = upt_parmlist[z][1];
            }
            // The state change rides in the same batch as the updates.
            upt_exec = upt_exec + "update general_formedit_main set state=1 where id='" + id + "';";
            int i = NDbConn.ExecSQL(upt_exec, arr_p);
            string txt = "修改成功！";
            // ExecSQL returning 0 counts as success; otherwise state 5 is set in a separate call.
            if (i != 0)
            {
                txt = "修改失败！请查看操作日志更多信息检查SQL";
                NDbConn.ExecSQL("update general_formedit_main set state=5 where id='" + id + "';");
            }
            Common.InsertActionLog("通用表单修改", out_order_id, edit_order_id, "admin", "修改单据" + edit_order_id + "的申请已审核通过，已执行修改。" + txt, "SQL语句：" + upt_exec_error);
            Common.AlertUrl("审核成功！" + txt, "/mis/workflow_management/workflow_list.asp?zysp_flow_code=ZYSP-GFE");
        }
        else
        {
            // Nothing is updated here, so the request stays at state 0.
            Common.AlertUrl("未设置要修改的表和过滤条件，请联系管理员修改模板设置。", "/mis/workflow_management/workflow_list.asp?zysp_flow_code=ZYSP-GFE");
        }
    }


}
