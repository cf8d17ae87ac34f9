/*
 * Builds the server control tree and HTML output for a page that shows one client visit plan and
 * offers two buttons, labelled to close it out or delete it. The constructor fills static state
 * shared by all instances once: the string resource and the file dependencies. FrameworkInitialize
 * then points each instance at that resource and calls __BuildControlTree, which builds form1 and
 * its children through one builder method each and attaches two render delegates. At render time
 * __Render__control1 writes the page shell and then form1, whose __Renderform1 mixes fixed markup,
 * resource byte ranges, inherited string members and the children, picking each child by its
 * position in the form's Controls list.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// mis_crm_client_trace_plan_finish_aspx 的 ASP.NET 应用程序类。
    /// </summary>
    public class mis_crm_client_trace_plan_finish_aspx : global::MIS_crm_client_trace_plan_finish, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Set true by the first constructor call, so the resource and dependency lookups run once
        /// per type rather than once per request; being static, it is shared by every instance.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Holds what ReadStringResource returned; FrameworkInitialize passes it to
        /// SetStringResourcePointer so the WriteUTF8ResourceString calls in both render methods can
        /// copy byte ranges from it.
        /// </summary>
        private static object @__stringResource;
        
        /// <summary>
        /// Wrapped form of the two dependency paths, added to each instance in FrameworkInitialize.
        /// </summary>
        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public mis_crm_client_trace_plan_finish_aspx() {
            // Set on every instance before the one-time block, since it is a per-instance property
            // and not part of the shared statics.
            this.AppRelativeVirtualPath = "~/MIS/CRM/client_trace_plan_finish.aspx";
            // Only the first construction fills the statics; later ones skip the block and reuse
            // them. The flag is set last, after both statics have been assigned.
            if ((global::ASP.mis_crm_client_trace_plan_finish_aspx.@__initialized == false)) {
                global::ASP.mis_crm_client_trace_plan_finish_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                // Two entries, the markup file and its code file; the array length must match the
                // number of paths assigned below it.
                dependencies = new string[2];
                dependencies[0] = "~/MIS/CRM/client_trace_plan_finish.aspx";
                dependencies[1] = "~/MIS/CRM/client_trace_plan_finish.aspx.cs";
                global::ASP.mis_crm_client_trace_plan_finish_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.mis_crm_client_trace_plan_finish_aspx.@__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlclient_flow_id() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.@client_flow_id = @__ctrl;
            @__ctrl.Name = "client_flow_id";
            @__ctrl.ID = "client_flow_id";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            // Starts empty; any value comes from later page code or from posted data.
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "border:0px;width:99%;background-color:transparent;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            // Uses the MaxLength property, which renders as a maxlength attribute of 50; the
            // hidden fields below set maxlength as a raw attribute instead, because
            // HtmlInputHidden has no such property.
            @__ctrl.MaxLength = 50;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcId() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@cId = @__ctrl;
            @__ctrl.Name = "cId";
            @__ctrl.ID = "cId";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "width:99%;background-color:#FFFFAA;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("maxlength", "50");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlclient_name() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.@client_name = @__ctrl;
            @__ctrl.Name = "client_name";
            @__ctrl.ID = "client_name";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "border:0px;width:99%;background-color:transparent;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            @__ctrl.MaxLength = 50;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlfollow_up_time() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.@follow_up_time = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            @__ctrl.Name = "follow_up_time";
            @__ctrl.ID = "follow_up_time";
            @__ctrl.Size = 10;
            @__ctrl.MaxLength = 20;
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "SelectDate(this);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "width:99%;background-color:#FFFFAA;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlrKind() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.@rKind = @__ctrl;
            @__ctrl.Size = 1;
            @__ctrl.Name = "rKind";
            @__ctrl.ID = "rKind";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "width:99%;background-color:#FFFFAA;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlrUser() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.@rUser = @__ctrl;
            @__ctrl.Name = "rUser";
            @__ctrl.ID = "rUser";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "cursor:pointer;width:99%;background-color:#FFFFAA;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "javascript:window.open(\'../function/add_user.asp?object_name=rUser&object_username=rUsernam" +
                    "e&form_name=form1\',\'\',\'toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=450,height=3" +
                    "50\')");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlrUsername() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@rUsername = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            @__ctrl.Name = "rUsername";
            @__ctrl.ID = "rUsername";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label @__BuildControlrDone() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Label();
            this.@rDone = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this);
            @__ctrl.ID = "rDone";
            @__ctrl.Text = "";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcontact_name_list() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.@contact_name_list = @__ctrl;
            @__ctrl.Name = "contact_name_list";
            @__ctrl.ID = "contact_name_list";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "border:0px;width:99%;background-color:transparent;");
            @__ctrl.MaxLength = 50;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcontact_flow_id_list() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@contact_flow_id_list = @__ctrl;
            @__ctrl.Name = "contact_flow_id_list";
            @__ctrl.ID = "contact_flow_id_list";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "border:0px;width:99%;background-color:transparent;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("maxlength", "50");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label @__BuildControlrContent() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Label();
            this.@rContent = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this);
            @__ctrl.ID = "rContent";
            @__ctrl.Text = "";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlrContent_old() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@rContent_old = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            @__ctrl.Name = "rContent_old";
            @__ctrl.ID = "rContent_old";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlchecked_rtype_list() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@checked_rtype_list = @__ctrl;
            @__ctrl.Name = "checked_rtype_list";
            @__ctrl.ID = "checked_rtype_list";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("Need", "1");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlrtype_count() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@rtype_count = @__ctrl;
            @__ctrl.Name = "rtype_count";
            @__ctrl.ID = "rtype_count";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcontact_code() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@contact_code = @__ctrl;
            @__ctrl.Name = "contact_code";
            @__ctrl.ID = "contact_code";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "hidden");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "Text");
            @__ctrl.Value = "";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "width:99%;");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("maxlength", "100");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputButton @__BuildControlfinish_button() {
            global::System.Web.UI.HtmlControls.HtmlInputButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputButton();
            this.@finish_button = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            @__ctrl.Name = "finish_button";
            @__ctrl.ID = "finish_button";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "button_60px");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onmouseout", "this.style.backgroundPosition = \'0 0\';");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onmouseover", "this.style.backgroundPosition = \'0 -21px\';");
            @__ctrl.Value = "结案";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "javascript: if (window.confirm(\'你确定要结案本拜访计划吗？\')) {fn_Finish_Form();}");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputButton @__BuildControldelete_button() {
            global::System.Web.UI.HtmlControls.HtmlInputButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputButton();
            this.@delete_button = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            @__ctrl.Name = "delete_button";
            @__ctrl.ID = "delete_button";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "button_60px");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onmouseout", "this.style.backgroundPosition = \'0 0\';");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onmouseover", "this.style.backgroundPosition = \'0 -21px\';");
            @__ctrl.Value = "删除";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "javascript: if (window.confirm(\'你确定要删除本拜访计划吗？\')) {fn_Delete_Form();}");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlForm @__BuildControlform1() {
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
            this.@form1 = @__ctrl;
            @__ctrl.ID = "form1";
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl1;
            @__ctrl1 = this.@__BuildControlclient_flow_id();
            // The parser accessor is taken once and reused for each child added below.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl2;
            @__ctrl2 = this.@__BuildControlcId();
            @__parser.AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl3;
            @__ctrl3 = this.@__BuildControlclient_name();
            @__parser.AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl4;
            @__ctrl4 = this.@__BuildControlfollow_up_time();
            @__parser.AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl5;
            @__ctrl5 = this.@__BuildControlrKind();
            @__parser.AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl6;
            @__ctrl6 = this.@__BuildControlrUser();
            @__parser.AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl7;
            @__ctrl7 = this.@__BuildControlrUsername();
            @__parser.AddParsedSubObject(@__ctrl7);
            global::System.Web.UI.WebControls.Label @__ctrl8;
            @__ctrl8 = this.@__BuildControlrDone();
            @__parser.AddParsedSubObject(@__ctrl8);
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl9;
            @__ctrl9 = this.@__BuildControlcontact_name_list();
            @__parser.AddParsedSubObject(@__ctrl9);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl10;
            @__ctrl10 = this.@__BuildControlcontact_flow_id_list();
            @__parser.AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.WebControls.Label @__ctrl11;
            @__ctrl11 = this.@__BuildControlrContent();
            @__parser.AddParsedSubObject(@__ctrl11);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl12;
            @__ctrl12 = this.@__BuildControlrContent_old();
            @__parser.AddParsedSubObject(@__ctrl12);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl13;
            @__ctrl13 = this.@__BuildControlchecked_rtype_list();
            @__parser.AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl14;
            @__ctrl14 = this.@__BuildControlrtype_count();
            @__parser.AddParsedSubObject(@__ctrl14);
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl15;
            @__ctrl15 = this.@__BuildControlcontact_code();
            @__parser.AddParsedSubObject(@__ctrl15);
            global::System.Web.UI.HtmlControls.HtmlInputButton @__ctrl16;
            @__ctrl16 = this.@__BuildControlfinish_button();
            @__parser.AddParsedSubObject(@__ctrl16);
            global::System.Web.UI.HtmlControls.HtmlInputButton @__ctrl17;
            @__ctrl17 = this.@__BuildControldelete_button();
            @__parser.AddParsedSubObject(@__ctrl17);
            // With this delegate set, form1 renders its contents through __Renderform1 instead of
            // writing its children one after another, which is how the literal markup can sit
            // between them.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Renderform1));
            return @__ctrl;
        }
        
        /// <summary>
        /// Writes form1's contents. Inherited string members are written verbatim, byte ranges of
        /// the string resource supply the longer fixed markup, and each child is rendered by its
        /// index between them.
        /// </summary>
        private void @__Renderform1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("\r\n");
            @__w.Write(this.index_top_content);
            @__w.Write("\r\n");
            @__w.Write(this.search_result_up_content);
            // First resource range: offset 0, length 287.
            this.WriteUTF8ResourceString(@__w, 0, 287, false);
            parameterContainer.Controls[0].RenderControl(@__w);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[1].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n        <td height=\"24px\" class=\"category\">客户名称：</td>\r\n        <td height=\"24px\" class=\"tdtext\" colspan=\"3\">\r\n            ");
            parameterContainer.Controls[2].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n        <td height=\"24px\" width=\"15%\" class=\"category\">结案时间：</td>\r\n        <td height=\"24px\" width=\"18%\" class=\"tdtext\">\r\n            ");
            parameterContainer.Controls[3].RenderControl(@__w);
            // Continues where the first range ended, at 287 for 346 bytes; 287 + 346 = 633, where
            // the page-level range in __Render__control1 begins.
            this.WriteUTF8ResourceString(@__w, 287, 346, false);
            parameterContainer.Controls[4].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n        <td height=\"24px\" width=\"15%\" class=\"category\">拜访人：</td>\r\n        <td height=\"24px\" width=\"18%\" class=\"tdtext\">\r\n            ");
            parameterContainer.Controls[5].RenderControl(@__w);
            // The clear icon is literal markup, not a control; its click resets both rUsername and
            // rUser in form1.
            @__w.Write("<img src=\"../images/del_12.gif\" style=\"MARGIN-TOP: 0px; MARGIN-LEFT: -16px;cursor:pointer;\" align=\"absmiddle\" onclick=\"javascript:document.form1.rUsername.value=\'\';document.form1.rUser.value=\'\';\" title=\"清除\" alt=\"\" />\r\n            ");
            parameterContainer.Controls[6].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n      <td height=\"24px\" class=\"category\">同行人员：</td>\r\n      <td height=\"24px\" class=\"tdtext\" colspan=\"3\">");
            // The inherited together_name string is written verbatim into the cell.
            @__w.Write(this.together_name);
            @__w.Write("</td>\r\n      <td height=\"24px\" class=\"category\">当前状态：</td>\r\n      <td height=\"24px\" class=\"tdtext\">\r\n          ");
            parameterContainer.Controls[7].RenderControl(@__w);
            @__w.Write("\r\n      </td>\r\n    </tr>\r\n    <tr>\r\n        <td height=\"24px\" class=\"category\">拜访对象：</td>\r\n        <td height=\"24px\" class=\"tdtext\" colspan=\"5\">\r\n            ");
            parameterContainer.Controls[8].RenderControl(@__w);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[9].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n    </tr>\r\n    \r\n    <tr>\r\n        <td height=\"24px\" class=\"category\">计划备注：</td>\r\n\t\t<td align=\"left\" colspan=\"5\">\r\n            ");
            parameterContainer.Controls[10].RenderControl(@__w);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[11].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n    </tr>\r\n    <tr>\r\n        <td height=\"24px\" class=\"category\">拜访目的：</td>\r\n        <td height=\"24px\" class=\"tdtext\" colspan=\"5\">\r\n            ");
            // rType_list is written before the two hidden fields, so they follow its markup in the
            // purpose cell.
            @__w.Write(this.rType_list);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[12].RenderControl(@__w);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[13].RenderControl(@__w);
            @__w.Write("\r\n        </td>\r\n    </tr>\r\n</table>\r\n\r\n");
            @__w.Write(this.div_follow_up);
            @__w.Write("\r\n\r\n<br />\r\n\r\n<table border=\"0\" align=\"center\">\r\n\t<tr>\r\n\t\t<td align=\"center\">\r\n            ");
            parameterContainer.Controls[14].RenderControl(@__w);
            // submit_str and checkform are plain inputs written as text, not server controls, so
            // the page holds no fields for them.
            @__w.Write("\r\n\t\t    <input type=\"hidden\" name=\"submit_str\" id=\"submit_str\" value=\"\"/>\r\n            <input type=\"hidden\" name=\"checkform\" id=\"checkform\" value=\"\"/>\r\n            ");
            parameterContainer.Controls[15].RenderControl(@__w);
            @__w.Write("\r\n            ");
            parameterContainer.Controls[16].RenderControl(@__w);
            @__w.Write("\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n");
            // Closing markup taken from the inherited search_result_down_content string.
            @__w.Write(this.search_result_down_content);
            @__w.Write("\r\n");
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.mis_crm_client_trace_plan_finish_aspx @__ctrl) {
            this.InitializeCulture();
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl1;
            @__ctrl1 = @__BuildControlform1();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        /// <summary>
        /// Writes the page shell: a head declaring a gb2312 charset and no-cache, the static
        /// skin_file_response string, then the resource range at offset 633 with length 4675, that
        /// is bytes 633 to 5307, then form1 and the closing tags.
        /// </summary>
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("\r\n<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" />\r\n<meta http-equiv=\"expires\" content=\"no-cache\"/>\r\n");
            @__w.Write(BackgroundUINameSpace.BackgroundUI.skin_file_response);
            this.WriteUTF8ResourceString(@__w, 633, 4675, false);
            parameterContainer.Controls[0].RenderControl(@__w);
            @__w.Write("\r\n</body>\r\n</html>\r\n");
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(global::ASP.mis_crm_client_trace_plan_finish_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.mis_crm_client_trace_plan_finish_aspx.@__fileDependencies);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 658323461;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}

namespace __ASP {
    
    
    /// <summary>
    /// FastObjectFactory_app_web_client_trace_plan_finish_aspx_97403754 类。此类用于创建对象的实例。
    /// </summary>
    internal class FastObjectFactory_app_web_client_trace_plan_finish_aspx_97403754 {
        
        /// <summary>
        /// Private constructor, so the type cannot be created outside itself; only its static
        /// method is of use.
        /// </summary>
        private FastObjectFactory_app_web_client_trace_plan_finish_aspx_97403754() {
        }

        /// <summary>
        /// Creates a new page through its public constructor, which runs the one-time static setup
        /// on first use and reuses it afterwards.
        /// </summary>
        private static object Create_ASP_mis_crm_client_trace_plan_finish_aspx() {
            return new global::ASP.mis_crm_client_trace_plan_finish_aspx();
        }
    }
}
#pragma warning restore 1591
