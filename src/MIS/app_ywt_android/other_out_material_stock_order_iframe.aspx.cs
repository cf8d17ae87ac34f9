/// <summary>
/// Turns one scanned stock label into an HTML row for a stock-out form shown inside a frame.
/// Page_Load parses the barcode through ErpStockRunning, looks up the operating center and the
/// single matching stock row with positive quantity, and raises an alert when more than one row
/// matches, when the quality status is in the excluded list, when the batch is locked to a sales
/// order, or when the roll count is not a whole number. A row that passes is filled in from
/// scm_product_list, given quantities by Getconsignment_quantity and Getconsignment_roll_quantity,
/// and written into Label1. Input ids carry a tr_num suffix so the parent page can hold several
/// rows. A script in the response also replaces the parent's div_warehouse markup, and SqlText
/// escapes each string spliced into SQL.
/// </summary>
public class MIS_app_ywt_android_other_out_material_stock_order_iframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
	protected System.Web.UI.HtmlControls.HtmlHead Head1;
	protected System.Web.UI.WebControls.Label Label1;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	/// <summary>
	/// Row index taken from the tr_num query value. The visible row number is tr_num + 1, but the
	/// form field ids and names use tr_num itself, so the parent page can tell rows apart when it
	/// collects their values.
	/// </summary>
	protected int tr_num;
	/// <summary>
	/// Gives typed access to the current request's profile by casting Context.Profile.
	/// </summary>
	protected System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}
	/// <summary>
	/// Gives typed access to the application object by casting Context.ApplicationInstance to the
	/// global_asax type.
	/// </summary>
	protected ASP.global_asax ApplicationInstance
	{
		get
		{
			return ((ASP.global_asax)(this.Context.ApplicationInstance));
		}
	}
	/// <summary>
	/// Host used to build the absolute audio URL in the expiry warning. Page_Load overwrites it
	/// with the request's Host header before any use.
	/// </summary>
	protected string url_web = "stock.example:789";

	protected void Page_Load(object sender, System.EventArgs e)
	{
		// Uses the Host header so the audio link points back to the same host and port the client
		// used.
		url_web = Request.Headers["Host"].ToString();
		HtmEndNameSpace.HtmEnd HtmEnd = new HtmEndNameSpace.HtmEnd();
		string barcode_content = Request.QueryString["barcode_content"];
		string operating_center_inner_id = Request.QueryString["operating_center_inner_id"];
		string operating_center_name = "";
		tr_num = System.Convert.ToInt32(Common.ZeroFormat(Request.QueryString["tr_num"]));
		// Concatenating "CS" turns a null query value into "CS" as well, so this one test skips
		// the whole page body when barcode_content is either missing or empty; Label1 then stays
		// unchanged.
		if ((barcode_content + "CS") != "CS")
		{
			ErpStockRunningNameSpace.ErpStockRunning object_ErpStockRunning = new ErpStockRunningNameSpace.ErpStockRunning();
			string lable_id = "";
			string batch_no = "";
			string roll_no = "";
			string split_roll_no = "";
			// The label lookup returns a comma-separated record. Index 0 is ignored, and indexes 1
			// to 4 give the label id, batch, roll and split roll. For example, "x,L1,B7,3,0" gives
			// lable_id L1, batch_no B7, roll_no 3 and split_roll_no 0.
			string lable_id_info = object_ErpStockRunning.erp_lable_qrcode_batch_info(barcode_content);
			string[] lable_id_info_Array = lable_id_info.Split(',');
			// Each field is read only when the split produced enough parts. A shorter record
			// leaves the trailing fields as "", and "" then goes into the stock query as an empty
			// match value.
			if (lable_id_info_Array.Length > 1)
			{
				lable_id = lable_id_info_Array[1];
			}
			if (lable_id_info_Array.Length > 2)
			{
				batch_no = lable_id_info_Array[2];
			}
			if (lable_id_info_Array.Length > 3)
			{
				roll_no = lable_id_info_Array[3];
			}
			if (lable_id_info_Array.Length > 4)
			{
				split_roll_no = lable_id_info_Array[4];
			}
			AllAroundinfoNameSpace.AllAroundinfo allallinfoClass1 = new AllAroundinfoNameSpace.AllAroundinfo();
			// Both settings are read from AllAroundinfo with the keys shown. stock_period feeds
			// the excluded-quality-status check, and auto_date_match_type switches on the
			// earlier-date and expiry warnings when it equals "是".
			string stock_period = allallinfoClass1.Get_allaroundinfo(100211, 0);
			string auto_date_match_type = allallinfoClass1.Get_allaroundinfo(100319, 0);
			// With no stock_period setting configured, a fixed placeholder list is used. The
			// exclusion check then only matches a quality status equal to that single value.
			if ((stock_period + "CS") == "CS")
			{
				stock_period = "99999999";
			}
			DbConnNameSpace.DbConn Dbc = new DbConnNameSpace.DbConn();
			// Resolves the operating center's display name from its sid. If no row is found, the
			// name stays "" but the hidden id is still emitted.
			string sqlselect = "select name from scm_stock_allocation where sid='" + SqlText(operating_center_inner_id) + "'";
			DbConnNameSpace.DbConn Dbc_1 = new DbConnNameSpace.DbConn();
			System.Data.DataSet ds = Dbc_1.GetDataSet(sqlselect, "operatingTable");
			System.Data.DataTable dt = ds.Tables["operatingTable"];
			if (dt != null && dt.Rows.Count > 0)
			{
				operating_center_name = dt.Rows[0]["name"].ToString();
			}
			string warehouse_html = "<div style=\"margin: 0.6em 0 auto 0;line-height:120%\">" + "<span>运营中心:<font color=\"blue\">" + System.Web.HttpUtility.HtmlEncode(operating_center_name) + "</font></span>" + "<input type=\"hidden\" id=\"operating_center_inner_id\" name=\"operating_center_inner_id\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(operating_center_inner_id) + "\">" + "<input type=\"hidden\" id=\"operating_center_name\" name=\"operating_center_name\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(operating_center_name) + "\">" + "</div>";
			// Pushes the operating-center block into the parent document. JavaScriptStringEncode
			// is needed because the HTML is placed inside a single-quoted JavaScript literal.
			Response.Write("<script type=\"text/javascript\" language=\"javascript\">" + "parent.document.getElementById('div_warehouse').innerHTML='" + System.Web.HttpUtility.JavaScriptStringEncode(warehouse_html) + "';</script>");
			// Finds stock for this exact batch, roll and split roll within the chosen operating
			// center. Only rows with quantity > 0 count, so a label whose stock is already used up
			// falls through to the "not found" branch.
			sqlselect = "select id,quantity,produce_time,stock_width,stock_length,product_code,product_name,quality_status from scm_product_stock_list "
							+ "where operating_center_inner_id='" + SqlText(operating_center_inner_id) + "' and "
							+ "batch_no='" + SqlText(batch_no) + "' and "
							+ "roll_no='" + SqlText(roll_no) + "' and "
							+ "split_roll_no='" + SqlText(split_roll_no) + "' and quantity>0;";
			System.Data.DataSet DataSetMenu = Dbc.GetDataSet(sqlselect, "menuTable");
			System.Data.DataTable DataTableMenu = DataSetMenu.Tables["menuTable"];
			// More than one positive stock row for the same label key is ambiguous, so the
			// response ends before any row is rendered.
			if (DataTableMenu.Rows.Count > 1)
			{
				HtmEnd.GetAlert("该标签批号有两个以上物料，请进行库存调整");
				Response.End();
			}
			if (DataTableMenu != null && DataTableMenu.Rows.Count > 0)
			{
				System.DateTime dTimeEnterInto = System.DateTime.Now;
				dTimeEnterInto.ToString("yyyy-MM-dd");
				// Only the first (and now only) stock row supplies the id, product, date,
				// dimensions and quality status used for the rest of the page.
				string product_stock_list_id = DataTableMenu.Rows[0]["id"].ToString();
				string consignment_unit = "PCS";
				string product_code = DataTableMenu.Rows[0]["product_code"].ToString();
				string product_date = DataTableMenu.Rows[0]["produce_time"].ToString();
				string product_name = DataTableMenu.Rows[0]["product_name"].ToString();
				decimal product_width = System.Convert.ToDecimal(Common.ZeroFormat(DataTableMenu.Rows[0]["stock_width"].ToString()));
				decimal quantity = System.Convert.ToDecimal(Common.ZeroFormat(DataTableMenu.Rows[0]["quantity"].ToString()));
				decimal product_length = System.Convert.ToDecimal(Common.ZeroFormat(DataTableMenu.Rows[0]["stock_length"].ToString()));
				string quality_status = Common.ZeroFormat(DataTableMenu.Rows[0]["quality_status"].ToString());
				// Both values are wrapped in commas so the match is whole-item. For stock_period
				// "3,4" and quality status "4", ",3,4," contains ",4," and the scan stops, while a
				// status of "34" would not match.
				string quality_status_string = "," + quality_status + ",";
				string stock_period_string = "," + stock_period + ",";
				if ((stock_period + "CS") != "CS" && stock_period_string.IndexOf(quality_status_string) > -1)
				{
					Common.Alert("该物料质量状态=" + quality_status_string + "，属于不纳入库存计算的质量状态范围" + stock_period_string + "，请检查或者修改全局设置100211！");
					Response.End();
				}
				string stock_product_date = "";
				//=====================载入自动带出数量==========开始===========
				string sqlselectdate = "select produce_time from scm_product_stock_list "
													 + "where produce_time<'" + SqlText(product_date) + "' and product_code='" + SqlText(product_code) + "' and "
													 + "operating_center_inner_id='" + SqlText(operating_center_inner_id) + "' and quantity>0 order by produce_time";
				System.Data.DataSet dsdate = Dbc.GetDataSet(sqlselectdate, "moreTable");
				System.Data.DataTable dtmoredate = dsdate.Tables["moreTable"];
				if (dtmoredate != null && dtmoredate.Rows.Count > 0)
				{
					stock_product_date = Common.DateFormat(dtmoredate.Rows[0]["produce_time"].ToString());
					// This is only a warning: processing goes on and the newer material can still
					// be added.
					if ((auto_date_match_type + "CS") == "是CS")
					{
						HtmEnd.GetAlert("还有更早生产日期的材料“" + stock_product_date + "”！");
					}
				}
				double product_period_validity = 0;
				double product_height = 0;
				string product_img = "";
				string product_code_wms = "";
				string product_name_en = "";
				string c_material = "0";
				string c_material_type = "0";
				string full_spec_wms = "";
				string mold_info_wms = "";
				string extend_info_wms = "";
				string assist_info_wms = "";
				// The product master supplies the unit, shelf life, image, thickness, coiled flags
				// and descriptive fields. If no product row is found, the defaults above stay in
				// place: unit PCS, flags "0", and empty text.
				string sqlproduct = "select product_unit,period_of_validity,y_images,y_height,coiled_material,coiled_material_type,product_spec,product_model,buildup_materiel,assist_info from scm_product_list where product_code='" + SqlText(product_code) + "'";
				System.Data.DataSet dsproduct = Dbc.GetDataSet(sqlproduct, "timeTable");
				System.Data.DataTable dtproduct = dsproduct.Tables["timeTable"];
				if (dtproduct != null && dtproduct.Rows.Count > 0)
				{
					consignment_unit = dtproduct.Rows[0]["product_unit"].ToString();
					product_period_validity = System.Convert.ToDouble(Common.ZeroFormat(dtproduct.Rows[0]["period_of_validity"].ToString()));
					product_height = System.Convert.ToDouble(Common.ZeroFormat(dtproduct.Rows[0]["y_height"].ToString()));
					product_img = dtproduct.Rows[0]["y_images"].ToString();
					// Any image path without .jpg, .png or .gif in it is replaced by the
					// placeholder image, so the row always has an image source.
					product_img = Common.getImg(product_img, "0");
					if (((product_img + "CS").IndexOf(".jpg") <= -1) && ((product_img + "CS").IndexOf(".png") <= -1) && ((product_img + "CS").IndexOf(".gif") <= -1))
					{
						product_img = "images/imgnotfound.png";
					}
					c_material = Common.ZeroFormat(dtproduct.Rows[0]["coiled_material"].ToString());
					c_material_type = Common.ZeroFormat(dtproduct.Rows[0]["coiled_material_type"].ToString());
					full_spec_wms = dtproduct.Rows[0]["product_spec"].ToString();
					mold_info_wms = dtproduct.Rows[0]["product_model"].ToString();
					extend_info_wms = dtproduct.Rows[0]["buildup_materiel"].ToString();
					assist_info_wms = dtproduct.Rows[0]["assist_info"].ToString();
					if ((auto_date_match_type + "CS") == "是CS")
					{
						// Age is the number of days from the stock's produce_time until now,
						// compared with period_of_validity. For example, material produced 40.5
						// days ago with validity 30 triggers the audio and an alert quoting 40.5
						// days. A validity of 0 flags any material produced in the past.
						System.TimeSpan TsDaysValid = System.DateTime.Now - System.Convert.ToDateTime(product_date);
						if (TsDaysValid.TotalDays > System.Convert.ToDouble(product_period_validity))
						{
							// Calls the host page's frist_js bridge to play the overdue sound from
							// this server. The alert follows, and the row is still rendered.
							Response.Write("<script type=\"text/javascript\" language=\"javascript\">window.frist_js.play_audio(\"http://" + url_web + "/files/upload/video/overdue.mp3\");</script>");
							HtmEnd.GetAlert("该材料已过期，过期“" + TsDaysValid.TotalDays.ToString() + "天”！");
						}
					}
				}
				// Any lock record for this product, batch, roll and split roll means the material
				// is reserved for a sales order. The scan is refused and the response ends.
				string sqllocked = "SELECT top 1 lock_source_order_id,lock_source_order_sub_id FROM scm_client_order_contract_list_locked_info where "
						+ "product_code='" + SqlText(product_code) + "' and "
						+ "batch_no='" + SqlText(batch_no) + "' and "
						+ "roll_no='" + SqlText(roll_no) + "' and "
						+ "split_roll_no='" + SqlText(split_roll_no) + "'";
				System.Data.DataSet dslocked = Dbc.GetDataSet(sqllocked, "lockedTable");
				System.Data.DataTable dtlocked = dslocked.Tables["lockedTable"];
				if (dtlocked != null && dtlocked.Rows.Count > 0)
				{
					string lock_source_order_id = dtlocked.Rows[0]["lock_source_order_id"].ToString();
					HtmEnd.GetAlert("该标签批次" + batch_no + "卷号" + roll_no + "分切" + split_roll_no + "物料已被销售订单号" + lock_source_order_id + "指定出货，禁止仓库直接(其他)扫码出库！");
					Response.End();
				}
				//取产品代码用于库存盘点
				product_code_wms = product_code;
				product_name_en = product_name;
				// Quantities are passed to the helpers as strings and parsed back to decimals. The
				// roll count is rounded to 2 places before the integer test, so 2.999 becomes 3.00
				// and passes.
				decimal consignment_quantity = System.Convert.ToDecimal(Getconsignment_quantity(c_material, c_material_type, quantity.ToString(), product_width.ToString(), product_length.ToString()));
				decimal consignment_roll_quantity = System.Math.Round(System.Convert.ToDecimal(Getconsignment_roll_quantity(c_material, c_material_type, quantity.ToString(), product_width.ToString(), product_length.ToString())), 2);
				// A fractional piece or roll count means the stored quantity is not a whole
				// multiple of one piece's area, and the user is told to correct the stock first.
				if (!IsDecimalInteger(consignment_roll_quantity))
				{
					Common.AlertEnd("模切片料物料" + product_code_wms + "批号" + batch_no + "对应的库存信息卷（片）数" + consignment_roll_quantity + "非整数，库存逻辑错误，请先用库存调整，调整成正确的库存重新打印标签后再扫码！");
				}
				string c_material_readonly = "";
				string c_material_back = "#ffffff";
				// The piece/roll count field can be edited only when both coiled flags are "1". In
				// every other case it is read-only and greyed.
				if (((c_material + "CS") != "1CS") || ((c_material_type + "CS") != "1CS"))
				{
					c_material_readonly = "readonly";
					c_material_back = "#dedede";
				}
				string roll_quantity_readonly = "";
				string roll_quantity_back = "#ffffff";
				// For coiled material the quantity is derived from the roll count, so the quantity
				// box is locked. Other material edits quantity directly.
				if ((c_material + "CS") == "1CS")
				{
					roll_quantity_readonly = "readonly";
					roll_quantity_back = "#dedede";
				}
				string style_roll_no_end = "border:1px solid #00a1ea; background-color:#fff;height:2em;border-radius:0.4em;width:3em;";
				string readonly_roll_no_end = "";
				string style_split_roll_no_end = "border:1px solid #00a1ea; background-color:#fff;height:2em;border-radius:0.4em;width:2em;";
				string readonly_split_roll_no_end = "";
				// Range-end inputs: for non-coiled material ("0"), both the roll-end and split-end
				// inputs are locked. For coiled material, an unsplit label ("0") opens the
				// roll-end input and a split label opens the split-end input instead. Any other
				// c_material value leaves both inputs editable.
				if ((c_material + "CS") == "0CS")
				{
					style_roll_no_end = "border:none;background-color:#dedede;height:2em;border-radius:0.4em;width:3em;";
					readonly_roll_no_end = "readonly";
					style_split_roll_no_end = "border:none;background-color:#dedede;height:2em;border-radius:0.4em;width:2em;";
					readonly_split_roll_no_end = "readonly";
				}
				if ((c_material + "CS") == "1CS")
				{
					// Coiled material is always issued in metres, which overrides the product
					// unit.
					consignment_unit = "M";
					if ((split_roll_no + "CS") == "0CS")
					{
						style_roll_no_end = "border:1px solid #00a1ea;background-color:#fff;height:2em;border-radius:0.4em;width:3em;";
						readonly_roll_no_end = "";
						style_split_roll_no_end = "border:none;background-color:#dedede;height:2em;border-radius:0.4em;width:2em;";
						readonly_split_roll_no_end = "readonly";
					}
					else
					{
						style_roll_no_end = "border:none;background-color:#dedede;height:2em;border-radius:0.4em;width:3em;";
						readonly_roll_no_end = "readonly";
						style_split_roll_no_end = "border:1px solid #00a1ea;background-color:#fff;height:2em;border-radius:0.4em;width:2em;";
						readonly_split_roll_no_end = "";
					}
				}
				string mod_ationum = "";
				//=====================载入自动带出数量==========结束===========
				int tr_num1 = tr_num + 1;
				mod_ationum = mod_ationum + "<div style=\"margin:0.6em auto 0.6em 1em;display: -webkit-flex;display: flex;clear:both;overflow:hidden\">";
				mod_ationum = mod_ationum + "<div><span style=\"color:green;\">" + tr_num1 + "</span></div>"
																	+ "<div style=\"background-color:#fff;float:left;margin:0 0 0 0;width:20%;height:0;padding-bottom: 19.4%;position:relative;border:0.05em solid #ececec;border-radius:0.3em;overflow:hidden\">"
																	+ "<div style=\"border-radius:0.2em;overflow:hidden\" class=\"transformcenter_abs\">"
																	+ "<img src=\"" + product_img + "\" id=\"product_img_" + tr_num1 + "\" alt=\"404\" style=\"width:4em;height:4em;\" onerror=\"javascript:this.src='images/imgnotfound.png';\" />"
																	+ "</div></div>";
				mod_ationum = mod_ationum + "<div style=\"float:left;width:76%\">";
				mod_ationum = mod_ationum + "<div style=\"margin:0 0.4em auto 0.8em;\">";
				mod_ationum = mod_ationum + "<div ></div>";
				mod_ationum = mod_ationum + "<div style=\"margin:0.2em 0.4em auto 0\"> ";
				mod_ationum = mod_ationum + "<div><span>物料代码:</span><span>" + System.Web.HttpUtility.HtmlEncode(product_code_wms) + "</span><input type=\"hidden\" id=\"product_code_" + tr_num + "\"  name=\"product_code_" + tr_num + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(product_code_wms) + "\" /></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>物料名称:</span><span>" + System.Web.HttpUtility.HtmlEncode(product_name_en) + "</span><input type=\"hidden\" id=\"product_name_" + tr_num + "\"  name=\"product_name_" + tr_num + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(product_name_en) + "\" /></div>";
				// Both flags "1" shows the count as pieces (片), while coiled with another type
				// shows it as rolls (卷). Non-coiled material gets no count input, though the
				// hidden pre_ value below is still written with 1.
				if ((c_material + "CS") == "1CS" && (c_material_type + "CS") == "1CS")
				{
					mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>出库片数:</span><input type=\"text\" name=\"consignment_roll_quantity_" + tr_num + "\" "
								 + "id=\"consignment_roll_quantity_" + tr_num + "\" "
								 + "style=\"border:1px solid #00a1ea; background-color:" + c_material_back + ";height:2em;border-radius:0.4em;width:6em;\" maxlength=\"50\" "
								 + "value=\"" + consignment_roll_quantity + "\" "
								 + "onchange=\"javascript:if(!isnumeric(this.value,2) || this.value==''){this.value=" + consignment_roll_quantity + "};"
									 + "check_consignment_roll_quantity('" + tr_num + "');\" "
								 + c_material_readonly + "/></span></div>";
				}
				if ((c_material + "CS") == "1CS" && (c_material_type + "CS") != "1CS")
				{
					mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>出库卷数:</span><input type=\"text\" name=\"consignment_roll_quantity_" + tr_num + "\" "
										+ "id=\"consignment_roll_quantity_" + tr_num + "\" "
										+ "style=\"border:1px solid #00a1ea; background-color:" + c_material_back + ";height:2em;border-radius:0.4em;width:6em;\" maxlength=\"50\" "
										+ "value=\"" + consignment_roll_quantity + "\" "
										+ "onchange=\"javascript:if(!isnumeric(this.value,2) || this.value==''){this.value=" + consignment_roll_quantity + "};"
										+ "check_consignment_roll_quantity('" + tr_num + "');\" "
										+ c_material_readonly + "/></span></div>";
				}
				// The pre_ hidden fields keep the server-computed count and quantity next to the
				// editable inputs, so the original values are still posted after a user edit.
				mod_ationum = mod_ationum + "<input type=\"hidden\" id=\"pre_consignment_roll_quantity_" + tr_num + "\"  name=\"pre_consignment_roll_quantity_" + tr_num + "\" value=\"" + consignment_roll_quantity + "\" />";
				// On change, invalid or empty quantity input is reset to 0 rather than to the
				// computed value.
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>出库数量:</span><input type=\"text\" name=\"consignment_quantity_" + tr_num + "\" "
									+ "id=\"consignment_quantity_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:" + roll_quantity_back + ";height:2em;border-radius:0.4em;width:4em;\" maxlength=\"50\" "
									+ "value=\"" + consignment_quantity + "\" "
									+ "onchange=\"javascript:if(!isnumeric(this.value,0) || this.value==''){this.value=0};\" "
									+ roll_quantity_readonly + "/>" + consignment_unit + "</div>";
				mod_ationum = mod_ationum + "<input type=\"hidden\" id=\"pre_consignment_quantity_" + tr_num + "\"  name=\"pre_consignment_quantity_" + tr_num + "\" value=\"" + consignment_quantity + "\" />";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>批号:</span><input type=\"text\" name=\"batch_no_" + tr_num + "\" "
									+ "id=\"batch_no_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:10em;\" maxlength=\"50\" "
									+ "value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(batch_no) + "\" "
									+ "readonly/></div>";
				// The roll range runs from the label's roll_no to an optional end value. On
				// change, the end is cleared unless it is numeric and greater than the start. For
				// example, with start 3, an end of 3 is cleared and an end of 5 is kept.
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><div style=\"display:inline-block;\"><span>卷号:</span><input type=\"text\" name=\"roll_no_" + tr_num + "\" "
									+ "id=\"roll_no_" + tr_num + "\" "
									+ "style=\"border: none; background-color:#dedede;height:2em;border-radius:0.4em;width:3em;\" maxlength=\"50\" "
									+ "value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(roll_no) + "\" "
									+ "readonly/>到"
									+ "<input type=\"text\" name=\"roll_no_end_" + tr_num + "\" "
									+ "id=\"roll_no_end_" + tr_num + "\" "
									+ "style=\"" + style_roll_no_end + "\" maxlength=\"50\" "
									+ "value=\"\" "
									+ readonly_roll_no_end + "/ "
									+ "onchange=\"javascript:if(!isnumeric(this.value,0)){this.value=''};"
										+ "if(this.value-document.getElementById('roll_no_" + tr_num + "').value<=0){this.value=''};"
										+ "check_roll_no_end('" + tr_num + "');\"/><span>&nbsp;核验</span>"
									+ "</div>"
										+ "<div style=\"display:inline-block;vertical-align:middle;\">"
										+ "<input type=\"checkbox\" id=\"checkbox_roll_no_end_" + tr_num + "\" value=\"1\" style=\"border:1px solid #00a1ea; height:2em;width:2em;border-radius:0.4em;\" onclick=\"javascript:check_roll_no_end('" + tr_num + "');\">"
										+ "</div></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><div style=\"display:inline-block;\"><span>分切卷号:</span><input type=\"text\" name=\"split_roll_no_" + tr_num + "\" "
									+ "id=\"split_roll_no_" + tr_num + "\" "
									+ "style=\"border: none; background-color:#dedede;height:2em;border-radius:0.4em;width:2em;\" maxlength=\"50\" "
									+ "value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(split_roll_no) + "\" "
									+ "readonly/>到"
									+ "<input type=\"text\" name=\"split_roll_no_end_" + tr_num + "\" "
									+ "id=\"split_roll_no_end_" + tr_num + "\" "
									+ "style=\"" + style_split_roll_no_end + "\" maxlength=\"50\" "
									+ "value=\"\" "
									+ readonly_split_roll_no_end + " "
									+ "onchange=\"javascript:if(!isnumeric(this.value,0)){this.value=''};"
									+ "if(this.value-document.getElementById('split_roll_no_" + tr_num + "').value<=0){this.value=''};"
									+ "check_roll_no_end('" + tr_num + "');\"/><span>&nbsp;核验</span></div>"
									+ "<div style=\"display:inline-block;vertical-align:middle;\">"
										+ "<input type=\"checkbox\" id=\"checkbox_split_roll_no_end_" + tr_num + "\" value=\"1\" style=\"border:1px solid #00a1ea; height:2em;width:2em;border-radius:0.4em;\" "
										+ "onclick=\"javascript:check_roll_no_end('" + tr_num + "');\">"
										+ "</div></div>";
				// The production date is shown through Common.DateFormat, while the raw
				// produce_time was used for the age and earlier-date checks above.
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>生产日期:</span><input type=\"text\" name=\"produce_time_" + tr_num + "\" "
									+ "id=\"produce_time_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:8em;\" maxlength=\"50\" "
									+ "value=\"" + Common.DateFormat(product_date) + "\" "
									+ "readonly /></div>";
				// The readable status name is shown read-only. The raw quality status code is
				// posted in a hidden field.
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>质量状态:</span>"
									+ "<input type=\"text\" name=\"quality_status_name_" + tr_num + "\"  "
									+ "id=\"quality_status_name_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:8em;\" maxlength=\"50\" "
									+ "value=\"" + get_quality_status_name(quality_status) + "\" "
									+ "readonly/>"
									+ "<input type=\"hidden\" name=\"quality_status_" + tr_num + "\" "
									+ "id=\"quality_status_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#fff;height:2em;border-radius:0.4em;width:8em;\" maxlength=\"50\" "
									+ "value=\"" + quality_status + "\" "
									+ "/>"
									+ "</div>";
				// Width and thickness are shown multiplied by 1000 with an mm label, while length
				// is shown unscaled in m. For example, a stored width of 0.05 appears as 50 mm.
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>宽度:</span>"
									+ "<input type=\"text\" name=\"product_width_" + tr_num + "\" "
									+ "id=\"product_width_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:6em;\" maxlength=\"50\" "
									+ "value=\"" + (product_width * 1000) + "\" "
									+ "/readonly>&nbsp;mm"
									+ "</div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>长度:</span>"
									+ "<input type=\"text\" name=\"product_length_" + tr_num + "\" "
									+ "id=\"product_length_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:6em;\" maxlength=\"50\" "
									+ "value=\"" + product_length + "\" "
									+ "readonly/>&nbsp;m"
									+ "</div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>厚度:</span>"
									+ "<input type=\"text\" name=\"product_height_" + tr_num + "\" "
									+ "id=\"product_height_" + tr_num + "\" "
									+ "style=\"border:1px solid #00a1ea; background-color:#dedede;height:2em;border-radius:0.4em;width:6em;\" maxlength=\"50\" "
									+ "value=\"" + (product_height * 1000) + "\" "
									+ "readonly/>&nbsp;mm"
									+ "</div>";
				// This block starts hidden. It holds the descriptive fields and the hidden coiled
				// flag, label id and stock row id for the row.
				mod_ationum = mod_ationum + "<div id=\"more_quantity_info" + tr_num + "\" style=\"display:none\">";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>是否卷料:</span><span>" + c_material + "</span></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>规格:</span><span>" + System.Web.HttpUtility.HtmlEncode(full_spec_wms) + "</span></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>型号:</span><span>" + System.Web.HttpUtility.HtmlEncode(mold_info_wms) + "</span></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>组成材料:</span><span>" + System.Web.HttpUtility.HtmlEncode(extend_info_wms) + "</span></div>";
				mod_ationum = mod_ationum + "<div style=\"padding-top:0.2em;\"><span>辅助信息:</span><span>" + System.Web.HttpUtility.HtmlEncode(assist_info_wms) + "</span></div>";
				mod_ationum = mod_ationum + "<input type=\"hidden\" id=\"coiled_material_" + tr_num + "\"  name=\"coiled_material_" + tr_num + "\" value=\"" + c_material + "\" />";
				mod_ationum = mod_ationum + "<input type=\"hidden\" id=\"lable_id_" + tr_num + "\"  name=\"lable_id_" + tr_num + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(lable_id) + "\" />";
				mod_ationum = mod_ationum + "<input type=\"hidden\" id=\"stock_id_" + tr_num + "\"  name=\"stock_id_" + tr_num + "\" value=\"" + product_stock_list_id + "\" />";
				mod_ationum = mod_ationum + "</div>";
				mod_ationum = mod_ationum + "</div>";
				mod_ationum = mod_ationum + "</div>";
				mod_ationum = mod_ationum + "</div>";
				mod_ationum = mod_ationum + "</div>";
				mod_ationum = mod_ationum + "<div style=\"height:0.1em;background-color:#fff\">&nbsp;</div>";
				mod_ationum = mod_ationum ?? "";
				// The finished row markup goes into Label1 and is rendered with the page.
				Label1.Text = mod_ationum;
			}
			else
			{
				// Reached when no positive stock exists for the parsed label in the selected
				// center. The most likely cause is choosing the wrong operating center.
				HtmEnd.GetAlert("系统找不到该标签对应的库存信息，请确认运营中心是否选择正确！");
				Response.End();
			}
		}
	}

	/// <summary>
	/// 转义SQL字符串中的单引号
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	private static string SqlText(string value)
	{
		// Doubles each single quote so the value stays inside a quoted SQL literal, and maps null
		// to "". For example, O'Hara becomes O''Hara.
		return value == null ? "" : value.Replace("'", "''");
	}

	/// <summary>
	/// 获取出库数量
	/// </summary>
	/// <param name="c_material"></param>
	/// <param name="c_material_type"></param>
	/// <param name="p_quantity"></param>
	/// <param name="p_width"></param>
	/// <param name="p_length"></param>
	/// <returns></returns>
	private string Getconsignment_quantity(string c_material, string c_material_type, string p_quantity, string p_width, string p_length)
	{
		// Returns the quantity to issue as a string. Coiled material whose type is "0" issues
		// width × length: width 0.5 and length 100 give 50. Every other combination returns the
		// stock quantity unchanged. Inputs that are not decimals make Convert.ToDecimal throw.
		decimal consignment_quantity = System.Convert.ToDecimal(p_width) * System.Convert.ToDecimal(p_length);
		if (consignment_quantity < 0)
		{
			consignment_quantity = 0;
		}
		if (((c_material + "CS") == "1CS") && ((c_material_type + "CS") == "0CS"))
		{
			decimal result = System.Convert.ToDecimal(p_width) * System.Convert.ToDecimal(p_length);
			consignment_quantity = result;
		}
		else
		{
			consignment_quantity = System.Convert.ToDecimal(p_quantity);
		}
		return consignment_quantity.ToString();
	}

	/// <summary>
	/// 获取出库卷（片）数
	/// </summary>
	/// <param name="c_material"></param>
	/// <param name="c_material_type"></param>
	/// <param name="p_quantity"></param>
	/// <param name="p_width"></param>
	/// <param name="p_length"></param>
	/// <returns></returns>
	private string Getconsignment_roll_quantity(string c_material, string c_material_type, string p_quantity, string p_width, string p_length)
	{
		// Returns the number of rolls or pieces as a string, defaulting to 1. Only when both flags
		// are "1" and width × length is non-zero does it return quantity divided by area: quantity
		// 150, width 0.5 and length 100 give 150 / 50 = 3. The non-zero area test prevents
		// division by zero.
		decimal consignment_roll_quantity = 1m;
		if (consignment_roll_quantity < 0)
		{
			consignment_roll_quantity = 1m;
		}
		if (((c_material + "CS") == "1CS") && ((c_material_type + "CS") == "1CS")
			  && (System.Convert.ToDecimal(p_width) * System.Convert.ToDecimal(p_length)) != 0)
		{
			decimal a_m_parea = System.Convert.ToDecimal(p_width) * System.Convert.ToDecimal(p_length);
			decimal result = System.Convert.ToDecimal(p_quantity) / a_m_parea;
			consignment_roll_quantity = result;
		}
		return consignment_roll_quantity.ToString();
	}

	/// <summary>
	/// 是否整数
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	private bool IsDecimalInteger(decimal value)
	{
		// Decimal remainder by 1 is zero only for whole values: 3.00 gives true and 2.5 gives
		// false.
		return value % 1m == 0m;
	}

	/// <summary>
	/// 取得物料质量状态
	/// </summary>
	/// <param name="quality_status"></param>
	/// <returns></returns>
	private string get_quality_status_name(string quality_status)
	{
		// Falls back to "合格品" when scm_item has no quality_status_management entry for the code,
		// so an unknown status still shows the default name.
		string quality_status_name = "合格品";
		string sqlselectyunying = "select c_name from scm_item where inner_id='" + SqlText(quality_status) + "' and item_sort='quality_status_management'";
		DbConnNameSpace.DbConn DbcTableyunying = new DbConnNameSpace.DbConn();
		System.Data.DataSet dsyunying = DbcTableyunying.GetDataSet(sqlselectyunying, "menuTable");
		System.Data.DataTable dtyunying = dsyunying.Tables["menuTable"];
		if (dtyunying != null && dtyunying.Rows.Count > 0)
		{
			quality_status_name = dtyunying.Rows[0]["c_name"].ToString();
		}
		return quality_status_name;
	}
}
