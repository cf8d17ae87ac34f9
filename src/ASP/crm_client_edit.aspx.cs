/*
 * Builds and renders an edit form for a client record. The page assembles one HtmlForm that holds
 * 33 text, hidden and select controls. Each control comes from its own builder method, which also
 * stores it in an inherited field so other page code can read or fill it. Rendering writes the
 * page as slices of one shared string resource, interleaved with those controls, with inherited
 * markup fields, and with script text chosen at render time. FrameworkInitialize ties it together:
 * it points the page at the resource the constructor loaded, builds the tree, registers file
 * dependencies and turns on request validation. Required-field checks come from page_content, and
 * per-field script lines come from the comma-separated custom_filed_save list.
 */
namespace ASP {
    using System;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class mis_mb_app_crm_client_edit_aspx : global::MIS_mb_app_crm_client_edit, System.Web.IHttpHandler {

        /// <summary>
        /// Shared by all instances. It holds the resource object read once in the constructor, and
        /// FrameworkInitialize hands it to SetStringResourcePointer. Every WriteUTF8ResourceString
        /// offset below is a position inside this one block.
        /// </summary>
        private static object @__stringResource;

        /// <summary>
        /// Starts false and becomes true after the first construction, so later instances skip
        /// reading the resource and rebuilding the dependency list. Because it is static, that work
        /// happens once for the loaded type, not once per request.
        /// </summary>
        private static bool @__initialized;

        /// <summary>
        /// Holds the wrapped form of the two dependency paths built in the constructor.
        /// FrameworkInitialize reads it back on every request and adds it to the response.
        /// </summary>
        private static object @__fileDependencies;

        /// <summary>
        /// Sets the app-relative path on every instance. It fills the three static fields only
        /// while __initialized is false, and FrameworkInitialize reads those fields later in the
        /// same request, so the constructor must have run first.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public mis_mb_app_crm_client_edit_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/MIS/mb_app/crm_client_edit.aspx";
            // Only the first instance enters this branch; every later instance reuses the resource
            // and dependency list stored here.
            if ((global::ASP.mis_mb_app_crm_client_edit_aspx.@__initialized == false)) {
                global::ASP.mis_mb_app_crm_client_edit_aspx.@__stringResource = this.ReadStringResource();
                // Two entries: the markup file and its code file, in that order.
                dependencies = new string[2];
                dependencies[0] = "~/MIS/mb_app/crm_client_edit.aspx";
                dependencies[1] = "~/MIS/mb_app/crm_client_edit.aspx.cs";
                global::ASP.mis_mb_app_crm_client_edit_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                // The flag is set only after both static values are stored, so a finished first
                // pass leaves neither of them unset.
                global::ASP.mis_mb_app_crm_client_edit_aspx.@__initialized = true;
            }
        }

        /// <summary>
        /// Creates the hidden username input and stores it in the inherited username field. No
        /// starting value is set, so it renders empty unless other page code fills it. It is the
        /// first child added to Form1, so __RenderForm1 draws it as Controls[0], ahead of the first
        /// table row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlusername() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@username = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "username";
            return @__ctrl;
        }

        /// <summary>
        /// Same pattern for post_url: a hidden input with no starting value, stored in the
        /// inherited field. As the second child of Form1 it is drawn as Controls[1].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlpost_url() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@post_url = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "post_url";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden phone_sn input, stored in its inherited field; it is Controls[2] of the form.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlphone_sn() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@phone_sn = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "phone_sn";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden login_type input, stored in its inherited field; it is Controls[3] of the form.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControllogin_type() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@login_type = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "login_type";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden page_sn input; it is Controls[4], the last of the five hidden inputs written
        /// before the client name row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlpage_sn() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@page_sn = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "page_sn";
            return @__ctrl;
        }

        /// <summary>
        /// Client name text box, starting empty and capped at 100 characters by MaxLength. The
        /// cCompany check that __Render__control1 may emit compares its value with '' and stops the
        /// submit when it is empty. It is Controls[5].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcCompany() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cCompany = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入客户名称");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cCompany";
            @__ctrl.Name = "cCompany";
            @__ctrl.MaxLength = 100;
            return @__ctrl;
        }

        /// <summary>
        /// Phone text box with the same 100-character cap and empty start. It is Controls[6] and
        /// sits in the second asterisk-marked row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcTel() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cTel = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入联系电话");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cTel";
            @__ctrl.Name = "cTel";
            @__ctrl.MaxLength = 100;
            return @__ctrl;
        }

        /// <summary>
        /// Address text box. Unlike the name and phone boxes it sets no MaxLength, so no length cap
        /// is rendered. It is Controls[7].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcAddress() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cAddress = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入客户地址");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cAddress";
            @__ctrl.Name = "cAddress";
            return @__ctrl;
        }

        /// <summary>
        /// Placeholder option with an empty value. The client_property check emitted at render time
        /// treats '' as nothing chosen, so submitting with this option selected shows the alert and
        /// stops.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control2() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Text = "请选择";
            return @__ctrl;
        }

        /// <summary>
        /// Marked Selected, so the property list starts on value "0" rather than on the empty
        /// placeholder above it. Without a change by the user, "0" is what gets posted.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control3() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "0";
            @__ctrl.Selected = true;
            @__ctrl.Text = "民营";
            return @__ctrl;
        }

        /// <summary>
        /// The codes 0 to 4 follow display order. Counting the placeholder as position 0, each
        /// submitted code equals the option's position minus one; for example, this option is at
        /// position 2 and posts "1".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control4() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "1";
            @__ctrl.Text = "个体";
            return @__ctrl;
        }

        /// <summary>
        /// Next code in the same sequence; position 3 posts "2".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control5() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "2";
            @__ctrl.Text = "国企";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control6() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "3";
            @__ctrl.Text = "外资";
            return @__ctrl;
        }

        /// <summary>
        /// Last of the six options, so "4" is the highest code this list can post.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control7() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "4";
            @__ctrl.Text = "其它";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the property dropdown and appends its six options through IParserAccessor in call
        /// order. HtmlSelect takes ListItem children into its item list, so reordering these calls
        /// reorders the options. It is Controls[8] of the form.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_property() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_property = @__ctrl;
            @__ctrl.ID = "client_property";
            @__ctrl.Name = "client_property";
            System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control2();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            System.Web.UI.WebControls.ListItem @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control3();
            @__parser.AddParsedSubObject(@__ctrl3);
            System.Web.UI.WebControls.ListItem @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control4();
            @__parser.AddParsedSubObject(@__ctrl4);
            System.Web.UI.WebControls.ListItem @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control5();
            @__parser.AddParsedSubObject(@__ctrl5);
            System.Web.UI.WebControls.ListItem @__ctrl6;
            @__ctrl6 = this.@__BuildControl__control6();
            @__parser.AddParsedSubObject(@__ctrl6);
            System.Web.UI.WebControls.ListItem @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control7();
            @__parser.AddParsedSubObject(@__ctrl7);
            return @__ctrl;
        }

        /// <summary>
        /// Salesperson display box. It is readonly, so its value cannot be typed and clicking it
        /// calls open_win with the chooser page. The hidden cUsername built next holds the paired
        /// value, and the emitted cUser check blocks the submit when either of the two is empty. It
        /// is Controls[9].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcUser() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cUser = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "选择业务员");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cUser";
            @__ctrl.Name = "cUser";
            @__ctrl.Attributes.SetAttribute("readonly", "readonly");
            @__ctrl.Attributes.SetAttribute("onclick", "open_win(\'crm_user_list_choose_content.asp\');");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden companion of cUser, starting empty. It is Controls[10] and is rendered in the
        /// same table cell right after cUser.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcUsername() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@cUsername = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "cUsername";
            @__ctrl.Name = "cUsername";
            return @__ctrl;
        }

        /// <summary>
        /// Group header for the status list: empty value, grey background and the disabled
        /// attribute. Its '' value is the same value the emitted client_status check rejects.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control8() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Attributes.SetAttribute("style", "background-color:#DEDEDE;");
            @__ctrl.Attributes.SetAttribute("disabled", "disabled");
            @__ctrl.Text = "==潜在客户==";
            return @__ctrl;
        }

        /// <summary>
        /// Status codes do not follow display order. The list posts 1, 2, 3, 6, 4, 5, 0 from top to
        /// bottom, so any code that reads this field must go by value, never by index.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control9() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "1";
            @__ctrl.Text = "\u00A0\u00A0跟进中：暂不明了";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control10() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "2";
            @__ctrl.Text = "\u00A0\u00A0跟进中：有意向";
            return @__ctrl;
        }

        /// <summary>
        /// Second header, again with an empty value and disabled, separating the next group of
        /// codes.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control11() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Attributes.SetAttribute("style", "background-color:#DEDEDE;");
            @__ctrl.Attributes.SetAttribute("disabled", "disabled");
            @__ctrl.Text = "==合作客户==";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control12() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "3";
            @__ctrl.Text = "\u00A0\u00A0合作中客户";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control13() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            // Code "6" sits before "4" and "5" in the list, which is why display position and code
            // differ from here on.
            @__ctrl.Value = "6";
            @__ctrl.Text = "\u00A0\u00A0曾合作客户";
            return @__ctrl;
        }

        /// <summary>
        /// Third header, with the same empty-value, grey and disabled markup as the other headers.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control14() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Attributes.SetAttribute("style", "background-color:#DEDEDE;");
            @__ctrl.Attributes.SetAttribute("disabled", "disabled");
            @__ctrl.Text = "==放弃客户==";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control15() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "4";
            @__ctrl.Text = "\u00A0\u00A0无意向：未用竞品";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control16() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "5";
            @__ctrl.Text = "\u00A0\u00A0无意向：已用竞品";
            return @__ctrl;
        }

        /// <summary>
        /// Last header; only the "0" option follows it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control17() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Attributes.SetAttribute("style", "background-color:#DEDEDE;");
            @__ctrl.Attributes.SetAttribute("disabled", "disabled");
            @__ctrl.Text = "==作废==";
            return @__ctrl;
        }

        /// <summary>
        /// Code "0" is the final entry of the status list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control18() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "0";
            @__ctrl.Text = "\u00A0\u00A0作废";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the status dropdown from eleven items: four disabled headers with value '' and
        /// seven selectable codes. None of them is marked Selected here. The append order below
        /// fixes the display order. It is Controls[11].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_status() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_status = @__ctrl;
            @__ctrl.ID = "client_status";
            @__ctrl.Name = "client_status";
            System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control8();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            System.Web.UI.WebControls.ListItem @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control9();
            @__parser.AddParsedSubObject(@__ctrl3);
            System.Web.UI.WebControls.ListItem @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control10();
            @__parser.AddParsedSubObject(@__ctrl4);
            System.Web.UI.WebControls.ListItem @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control11();
            @__parser.AddParsedSubObject(@__ctrl5);
            System.Web.UI.WebControls.ListItem @__ctrl6;
            @__ctrl6 = this.@__BuildControl__control12();
            @__parser.AddParsedSubObject(@__ctrl6);
            System.Web.UI.WebControls.ListItem @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control13();
            @__parser.AddParsedSubObject(@__ctrl7);
            System.Web.UI.WebControls.ListItem @__ctrl8;
            @__ctrl8 = this.@__BuildControl__control14();
            @__parser.AddParsedSubObject(@__ctrl8);
            System.Web.UI.WebControls.ListItem @__ctrl9;
            @__ctrl9 = this.@__BuildControl__control15();
            @__parser.AddParsedSubObject(@__ctrl9);
            System.Web.UI.WebControls.ListItem @__ctrl10;
            @__ctrl10 = this.@__BuildControl__control16();
            @__parser.AddParsedSubObject(@__ctrl10);
            System.Web.UI.WebControls.ListItem @__ctrl11;
            @__ctrl11 = this.@__BuildControl__control17();
            @__parser.AddParsedSubObject(@__ctrl11);
            System.Web.UI.WebControls.ListItem @__ctrl12;
            @__ctrl12 = this.@__BuildControl__control18();
            @__parser.AddParsedSubObject(@__ctrl12);
            return @__ctrl;
        }

        /// <summary>
        /// Marked Selected, so the protect list starts on "0".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control19() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "0";
            @__ctrl.Selected = true;
            @__ctrl.Text = "否";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control20() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "1";
            @__ctrl.Text = "是";
            return @__ctrl;
        }

        /// <summary>
        /// Two-option protect dropdown posting "0" or "1". Neither option has an empty value, so
        /// the emitted client_protect_status check can only fail if the value is set to '' some
        /// other way. It is Controls[12].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_protect_status() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_protect_status = @__ctrl;
            @__ctrl.ID = "client_protect_status";
            @__ctrl.Name = "client_protect_status";
            System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control19();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            System.Web.UI.WebControls.ListItem @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control20();
            @__parser.AddParsedSubObject(@__ctrl3);
            return @__ctrl;
        }

        /// <summary>
        /// Readonly code box with no Name assigned here, unlike most text boxes. Its table row is
        /// written with display:none, so it renders but stays hidden on load. It is Controls[13].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlc_flow_id() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@c_flow_id = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "客户编码");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "c_flow_id";
            @__ctrl.Attributes.SetAttribute("readonly", "readonly");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden input starting empty and drawn in the same hidden row right after c_flow_id. It
        /// is Controls[14].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcId() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@cId = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "cId";
            return @__ctrl;
        }

        /// <summary>
        /// Editable code box with no Name or MaxLength set. It is Controls[15], in the row labelled
        /// for a user-defined code.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlc_own_id() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@c_own_id = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入自定义客户编码");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "c_own_id";
            return @__ctrl;
        }

        /// <summary>
        /// Readonly industry box that calls open_win with the industry chooser when clicked. It and
        /// the two hidden inputs built next are Controls[16], [17] and [18], written one after
        /// another in one cell. The area and city pickers below repeat this three-control pattern.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlindustry_all_name() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@industry_all_name = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "选择所在行业");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "industry_all_name";
            @__ctrl.Name = "industry_all_name";
            @__ctrl.Attributes.SetAttribute("readonly", "readonly");
            @__ctrl.Attributes.SetAttribute("onclick", "open_win(\'crm_industry_list_choose_content.asp\');");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden industry code companion, starting empty; it is Controls[17].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlindustry_all_code() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@industry_all_code = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "industry_all_code";
            @__ctrl.Name = "industry_all_code";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden industry inner-id companion, starting empty; it is Controls[18], the last in the
        /// industry cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlindustry_innerid() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@industry_innerid = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "industry_innerid";
            @__ctrl.Name = "industry_innerid";
            return @__ctrl;
        }

        /// <summary>
        /// Fax text box, empty start, 100-character cap; it is Controls[19].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcFax() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cFax = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入单位传真");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cFax";
            @__ctrl.Name = "cFax";
            @__ctrl.MaxLength = 100;
            return @__ctrl;
        }

        /// <summary>
        /// Postcode text box with the same 100-character cap; it is Controls[20].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlclient_post() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@client_post = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入单位邮编");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "client_post";
            @__ctrl.Name = "client_post";
            @__ctrl.MaxLength = 100;
            return @__ctrl;
        }

        /// <summary>
        /// Email text box with the same cap. No format check is emitted for it at render time. It
        /// is Controls[21].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcEmail() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@cEmail = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "录入单位邮箱");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "cEmail";
            @__ctrl.Name = "cEmail";
            @__ctrl.MaxLength = 100;
            return @__ctrl;
        }

        /// <summary>
        /// Readonly area picker that calls open_win with the area chooser on click. It and its two
        /// hidden companions are Controls[22], [23] and [24].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlarea_all_name() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@area_all_name = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "选择区域");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "area_all_name";
            @__ctrl.Name = "area_all_name";
            @__ctrl.Attributes.SetAttribute("readonly", "readonly");
            @__ctrl.Attributes.SetAttribute("onclick", "open_win(\'crm_area_list_choose_content.asp\');");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden area code companion, starting empty; it is Controls[23].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlarea_all_code() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@area_all_code = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "area_all_code";
            @__ctrl.Name = "area_all_code";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden area inner-id companion, starting empty; it is Controls[24].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlarea_innerid() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@area_innerid = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "area_innerid";
            @__ctrl.Name = "area_innerid";
            return @__ctrl;
        }

        /// <summary>
        /// Readonly province/city picker that calls open_win with the city chooser on click. It and
        /// its two hidden companions are Controls[25], [26] and [27].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlcity_all_name() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@city_all_name = @__ctrl;
            @__ctrl.Attributes.SetAttribute("placeholder", "选择省市");
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Value = "";
            @__ctrl.ID = "city_all_name";
            @__ctrl.Name = "city_all_name";
            @__ctrl.Attributes.SetAttribute("readonly", "readonly");
            @__ctrl.Attributes.SetAttribute("onclick", "open_win(\'crm_city_list_choose_content.asp\');");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden city code companion, starting empty; it is Controls[26].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcity_all_code() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@city_all_code = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "city_all_code";
            @__ctrl.Name = "city_all_code";
            return @__ctrl;
        }

        /// <summary>
        /// Hidden city inner-id companion, starting empty; it is Controls[27].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlcity_innerid() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@city_innerid = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.Value = "";
            @__ctrl.ID = "city_innerid";
            @__ctrl.Name = "city_innerid";
            return @__ctrl;
        }

        /// <summary>
        /// Company-size dropdown with no items added here, so it starts as an empty select. It is
        /// Controls[28].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_size() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_size = @__ctrl;
            @__ctrl.ID = "client_size";
            @__ctrl.Name = "client_size";
            return @__ctrl;
        }

        /// <summary>
        /// Placeholder with an empty value and the only option that this method gives the operation
        /// list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control21() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Text = "请选择经营状况";
            return @__ctrl;
        }

        /// <summary>
        /// Operation dropdown holding just the placeholder above; it is Controls[29].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_operation() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_operation = @__ctrl;
            @__ctrl.ID = "client_operation";
            @__ctrl.Name = "client_operation";
            System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control21();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            return @__ctrl;
        }

        /// <summary>
        /// Placeholder with an empty value and the only option that this method gives the finances
        /// list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ListItem @__BuildControl__control22() {
            System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "";
            @__ctrl.Text = "请选择财务状况";
            return @__ctrl;
        }

        /// <summary>
        /// Finances dropdown holding just its placeholder; it is Controls[30], the last control
        /// drawn before custom_filed_tr.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlclient_finances() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.@client_finances = @__ctrl;
            @__ctrl.ID = "client_finances";
            @__ctrl.Name = "client_finances";
            System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control22();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            return @__ctrl;
        }

        /// <summary>
        /// A text input styled to look like a button. The readonly attribute is present even with
        /// an empty value, so the text cannot be edited. A click runs changebg('sendbtn') and then
        /// checkform() in that order. It is Controls[31].
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlsendbtn() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.@sendbtn = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "text");
            @__ctrl.Name = "sendbtn";
            @__ctrl.ID = "sendbtn";
            @__ctrl.Value = "确认提交";
            @__ctrl.Attributes.SetAttribute("readonly", "");
            @__ctrl.Attributes.SetAttribute("style", "border: 0px;background-color: #00a1ea;color: #fff;text-align: center;font-size: 0.9em;border-radius: 0.44em;width:92%;height: 2.6em;");
            @__ctrl.Attributes.SetAttribute("onclick", "changebg(\'sendbtn\');checkform();");
            return @__ctrl;
        }

        /// <summary>
        /// Hidden all_file_id input, starting empty. It is Controls[32], the last child of the
        /// form, written in the same cell just after sendbtn.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputHidden @__BuildControlall_file_id() {
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputHidden();
            this.@all_file_id = @__ctrl;
            @__ctrl.Attributes.SetAttribute("type", "hidden");
            @__ctrl.ID = "all_file_id";
            @__ctrl.Name = "all_file_id";
            @__ctrl.Value = "";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the form, which posts to crm_client_add_content.asp, and adds the 33 controls in
        /// an order that fixes their Controls indices. __RenderForm1 reads the children only by
        /// those indices, so adding or moving a control here must be mirrored there or the wrong
        /// control lands in a row. The render delegate set at the end replaces the default
        /// one-by-one child rendering.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlForm @__BuildControlForm1() {
            System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlForm();
            this.@Form1 = @__ctrl;
            @__ctrl.ID = "Form1";
            @__ctrl.Action = "crm_client_add_content.asp";
            @__ctrl.Name = "form2";
            @__ctrl.Method = "post";
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl2;
            @__ctrl2 = this.@__BuildControlusername();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl3;
            @__ctrl3 = this.@__BuildControlpost_url();
            @__parser.AddParsedSubObject(@__ctrl3);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl4;
            @__ctrl4 = this.@__BuildControlphone_sn();
            @__parser.AddParsedSubObject(@__ctrl4);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl5;
            @__ctrl5 = this.@__BuildControllogin_type();
            @__parser.AddParsedSubObject(@__ctrl5);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl6;
            @__ctrl6 = this.@__BuildControlpage_sn();
            @__parser.AddParsedSubObject(@__ctrl6);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl7;
            @__ctrl7 = this.@__BuildControlcCompany();
            @__parser.AddParsedSubObject(@__ctrl7);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl8;
            @__ctrl8 = this.@__BuildControlcTel();
            @__parser.AddParsedSubObject(@__ctrl8);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl9;
            @__ctrl9 = this.@__BuildControlcAddress();
            @__parser.AddParsedSubObject(@__ctrl9);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl10;
            @__ctrl10 = this.@__BuildControlclient_property();
            @__parser.AddParsedSubObject(@__ctrl10);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl11;
            @__ctrl11 = this.@__BuildControlcUser();
            @__parser.AddParsedSubObject(@__ctrl11);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl12;
            @__ctrl12 = this.@__BuildControlcUsername();
            @__parser.AddParsedSubObject(@__ctrl12);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl13;
            @__ctrl13 = this.@__BuildControlclient_status();
            @__parser.AddParsedSubObject(@__ctrl13);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl14;
            @__ctrl14 = this.@__BuildControlclient_protect_status();
            @__parser.AddParsedSubObject(@__ctrl14);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl15;
            @__ctrl15 = this.@__BuildControlc_flow_id();
            @__parser.AddParsedSubObject(@__ctrl15);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl16;
            @__ctrl16 = this.@__BuildControlcId();
            @__parser.AddParsedSubObject(@__ctrl16);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl17;
            @__ctrl17 = this.@__BuildControlc_own_id();
            @__parser.AddParsedSubObject(@__ctrl17);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl18;
            @__ctrl18 = this.@__BuildControlindustry_all_name();
            @__parser.AddParsedSubObject(@__ctrl18);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl19;
            @__ctrl19 = this.@__BuildControlindustry_all_code();
            @__parser.AddParsedSubObject(@__ctrl19);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl20;
            @__ctrl20 = this.@__BuildControlindustry_innerid();
            @__parser.AddParsedSubObject(@__ctrl20);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl21;
            @__ctrl21 = this.@__BuildControlcFax();
            @__parser.AddParsedSubObject(@__ctrl21);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl22;
            @__ctrl22 = this.@__BuildControlclient_post();
            @__parser.AddParsedSubObject(@__ctrl22);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl23;
            @__ctrl23 = this.@__BuildControlcEmail();
            @__parser.AddParsedSubObject(@__ctrl23);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl24;
            @__ctrl24 = this.@__BuildControlarea_all_name();
            @__parser.AddParsedSubObject(@__ctrl24);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl25;
            @__ctrl25 = this.@__BuildControlarea_all_code();
            @__parser.AddParsedSubObject(@__ctrl25);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl26;
            @__ctrl26 = this.@__BuildControlarea_innerid();
            @__parser.AddParsedSubObject(@__ctrl26);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl27;
            @__ctrl27 = this.@__BuildControlcity_all_name();
            @__parser.AddParsedSubObject(@__ctrl27);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl28;
            @__ctrl28 = this.@__BuildControlcity_all_code();
            @__parser.AddParsedSubObject(@__ctrl28);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl29;
            @__ctrl29 = this.@__BuildControlcity_innerid();
            @__parser.AddParsedSubObject(@__ctrl29);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl30;
            @__ctrl30 = this.@__BuildControlclient_size();
            @__parser.AddParsedSubObject(@__ctrl30);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl31;
            @__ctrl31 = this.@__BuildControlclient_operation();
            @__parser.AddParsedSubObject(@__ctrl31);
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl32;
            @__ctrl32 = this.@__BuildControlclient_finances();
            @__parser.AddParsedSubObject(@__ctrl32);
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl33;
            @__ctrl33 = this.@__BuildControlsendbtn();
            @__parser.AddParsedSubObject(@__ctrl33);
            System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl34;
            @__ctrl34 = this.@__BuildControlall_file_id();
            @__parser.AddParsedSubObject(@__ctrl34);
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__RenderForm1));
            return @__ctrl;
        }

        /// <summary>
        /// Writes the form body. It starts with the resource slice at offset 0, length 337, then
        /// draws each child by index with literal table markup between them. Every index from 0 to
        /// 32 is drawn exactly once and in ascending order, so the rows follow the
        /// AddParsedSubObject order in __BuildControlForm1. Rows whose first cell holds a red
        /// asterisk are the ones presented as required.
        /// </summary>
        private void @__RenderForm1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            // Resource offsets are positions in the shared block, not page order. This slice is
            // bytes 0 to 337, and the page-level writer continues at 337, so the form's leading
            // text is stored first even though it renders inside the page.
            this.WriteUTF8ResourceString(@__w, 0, 337, true);
            parameterContainer.Controls[0].RenderControl(@__w);
            @__w.Write("\r\n\t    ");
            parameterContainer.Controls[1].RenderControl(@__w);
            @__w.Write("\r\n\t    ");
            parameterContainer.Controls[2].RenderControl(@__w);
            @__w.Write("\r\n\t    ");
            parameterContainer.Controls[3].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[4].RenderControl(@__w);
            @__w.Write("\r\n    </td>\r\n    <td></td>\r\n    <td></td>\r\n    <td></td>\r\n</tr>\r\n<tr id=\"cCompany" +
                    "_tr\">\r\n\t<td><font style=\"color:red;\">*</font></td>\r\n\t<td>客户名称</td>\r\n\t<td>" +
                    "\r\n        ");
            parameterContainer.Controls[5].RenderControl(@__w);
            @__w.Write("\r\n    </td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"cTel_tr\">\r\n\t<td><font style=\"color" +
                    ":red;\">*</font></td>\r\n\t<td>联系电话</td>\r\n\t<td>");
            parameterContainer.Controls[6].RenderControl(@__w);
            @__w.Write("</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"cAddress_tr\">\r\n\t<td><font style=\"color:red" +
                    ";\">*</font></td>\r\n\t<td>客户地址</td>\r\n\t<td>");
            parameterContainer.Controls[7].RenderControl(@__w);
            @__w.Write("</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"client_property_tr\">\r\n\t<td><font style=\"col" +
                    "or:red;\">*</font></td>\r\n\t<td>客户性质</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[8].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"cUser_tr\">\r\n\t<td><font style=\"color:" +
                    "red;\">*</font></td>\r\n\t<td>主业务员</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[9].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[10].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n\r\n<tr id=\"client_status_tr\">\r\n\t<td><font style=\"" +
                    "color:red;\">*</font></td>\r\n\t<td>客户状态</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[11].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"client_protect_status_tr\">\r\n\t<td><font" +
                    " style=\"color:red;\">*</font></td>\r\n\t<td>是否保护</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[12].RenderControl(@__w);
            // The c_flow_id row carries display:none, so Controls[13] and [14] are written into
            // the HTML but stay hidden.
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"c_flow_id_tr\" style=\"display:none;\">\r\n" +
                    "\t<td colspan=\"2\" style=\"text-align: center;\">客户编码</td>\r\n\t<td>\r\n        ");
            parameterContainer.Controls[13].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[14].RenderControl(@__w);
            @__w.Write("\r\n     </td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"c_own_id_tr\">\r\n\t<td colspan=\"2\"" +
                    " style=\"text-align: center;\">自定义编码</td>\r\n\t<td>\r\n        ");
            parameterContainer.Controls[15].RenderControl(@__w);
            @__w.Write("\r\n     </td>\r\n\t<td></td>\r\n</tr>\r\n\r\n\r\n<tr id=\"industry_innerid_tr\">\r\n\t<td></t" +
                    "d>\r\n\t<td>所在行业</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[16].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[17].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[18].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n\r\n\r\n<tr id=\"cFax_tr\">\r\n\t<td></td>\r\n\t<td>单位" +
                    "传真</td>\r\n\t<td>");
            parameterContainer.Controls[19].RenderControl(@__w);
            @__w.Write("</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"client_post_tr\">\r\n\t<td></td>\r\n\t<td>单位邮" +
                    "编</td>\r\n\t<td>");
            parameterContainer.Controls[20].RenderControl(@__w);
            @__w.Write("</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"cEmail_tr\">\r\n\t<td></td>\r\n\t<td>单位邮箱<" +
                    "/td>\r\n\t<td>");
            parameterContainer.Controls[21].RenderControl(@__w);
            @__w.Write("</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"area_innerid_tr\">\r\n\t<td></td>\r\n\t<td>所在区域<" +
                    "/td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[22].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[23].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[24].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"city_innerid_tr\">\r\n\t<td></td>\r\n\t<td>所在" +
                    "省市</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[25].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[26].RenderControl(@__w);
            @__w.Write("\r\n        ");
            parameterContainer.Controls[27].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n\r\n\r\n\r\n<tr id=\"client_size_tr\">\r\n\t<td></t" +
                    "d>\r\n\t<td>公司规模</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[28].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"client_operation_tr\">\r\n\t<td></td>\r\n\t" +
                    "<td>经营状况</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[29].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr id=\"client_finances_tr\">\r\n\t<td></td>\r\n\t<" +
                    "td>财务状况</td>\r\n\t<td>\r\n\t\t");
            parameterContainer.Controls[30].RenderControl(@__w);
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n");
            // Written as-is between the finances row and the submit row. Whatever markup the
            // inherited custom_filed_tr holds becomes part of the table, with no encoding applied
            // here; null writes nothing.
            @__w.Write(this.custom_filed_tr);
            @__w.Write("\r\n<tr>\r\n\t<td></td>\r\n\t<td colspan=\"2\" style=\"text-align: center;\">\r\n\t\t<div " +
                    "style=\"height: 1.6em;\">&nbsp;</div> \r\n\t\t");
            parameterContainer.Controls[31].RenderControl(@__w);
            @__w.Write("\r\n  \t\t");
            parameterContainer.Controls[32].RenderControl(@__w);
            // Closes the table after a spacer row; the form's own closing tag comes from the form
            // control.
            @__w.Write("\r\n\t</td>\r\n\t<td></td>\r\n</tr>\r\n<tr>\r\n\t<td colspan=\"5\">\r\n\t<div style=\"he" +
                    "ight: 4em;\">&nbsp;</div>\r\n\t</td>\r\n</tr>\r\n</table>\r\n");
        }

        /// <summary>
        /// InitializeCulture runs before any control is built. The form then becomes the page's
        /// only parsed child, which __Render__control1 draws as Controls[0]. The page's own output
        /// is routed to that render method in place of default child rendering.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(ASP.mis_mb_app_crm_client_edit_aspx @__ctrl) {
            this.InitializeCulture();
            System.Web.UI.HtmlControls.HtmlForm @__ctrl2;
            @__ctrl2 = this.@__BuildControlForm1();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        /// <summary>
        /// Writes the whole page around the form. The resource slices follow end to end:
        /// 337+1593=1930, 1930+2086=4016, 4016+3783=7799, 7799+3691=11490, 11490+915=12405, and
        /// 12405+1293 ends at 13698. Each slice therefore starts where the previous one ended, and
        /// the text between slices is written live from inherited fields and the custom field list.
        /// </summary>
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            this.WriteUTF8ResourceString(@__w, 337, 1593, false);
            parameterContainer.Controls[0].RenderControl(@__w);
            // Between this slice and the script that follows, each required-field check is written
            // only when page_content names that field.
            this.WriteUTF8ResourceString(@__w, 1930, 2086, false);
            // Appending "CS" turns a null page_content into "CS", so IndexOf returns -1 instead of
            // throwing, and no check is written. The test is a plain substring search.
            if (((this.page_content + "CS").IndexOf("cCompany") > -1)) {
                @__w.Write("if (document.getElementById(\'cCompany\').value == \'\') { alert(\'未录入客户名称！\'); re" +
                        "turn false; }");
            }
            // Each emitted check alerts and returns false when the field's value is ''. A
            // page_content containing "client_property" yields exactly this one statement.
            if (((this.page_content + "CS").IndexOf("client_property") > -1)) {
                @__w.Write("if (document.getElementById(\'client_property\').value == \'\') { alert(\'未选择客户性质" +
                        "！\'); return false; }");
            }
            if (((this.page_content + "CS").IndexOf("industry_innerid") > -1)) {
                @__w.Write("\r\n        //if (document.getElementById(\'industry_innerid\').value == \'\' || docum" +
                        "ent.getElementById(\'industry_all_code\').value == \'\' || document.getElementById(" +
                        "\'industry_all_name\').value == \'\') { alert(\'未选择所在行业！\'); return false; }\r\n      " +
                        "  ");
            }
            // Also a substring match, so a page_content that mentions only "cUsername" still
            // contains "cUser" and emits this check. The check covers both the hidden and the
            // visible salesperson fields.
            if (((this.page_content + "CS").IndexOf("cUser") > -1)) {
                @__w.Write("if (document.getElementById(\'cUsername\').value == \'\' || document.getElementById(\'" +
                        "cUser\').value == \'\') { alert(\'未选择主业务员！\'); return false; }");
            }
            if (((this.page_content + "CS").IndexOf("area_innerid") > -1)) {
                @__w.Write("\r\n        //if (document.getElementById(\'area_all_code\').value == \'\' || document.get" +
                        "ElementById(\'area_all_name\').value == \'\' || document.getElementById(\'area_inner" +
                        "id\').value == \'\') { alert(\'未选择所在区域！\'); return false; }\r\n        ");
            }
            if (((this.page_content + "CS").IndexOf("city_innerid") > -1)) {
                @__w.Write("\r\n        //if (document.getElementById(\'city_innerid\').value == \'\' || document.ge" +
                        "tElementById(\'city_all_name\').value == \'\') { alert(\'未选择所在省市！\'); return false; }" +
                        "\r\n        ");
            }
            // "client_protect_status" does not contain "client_status" as a substring, so each of
            // the two status checks depends only on its own name.
            if (((this.page_content + "CS").IndexOf("client_status") > -1)) {
                @__w.Write("if (document.getElementById(\'client_status\').value == \'\') { alert(\'未选择客户状态！\');" +
                        " return false; }");
            }
            if (((this.page_content + "CS").IndexOf("client_protect_status") > -1)) {
                @__w.Write("if (document.getElementById(\'client_protect_status\').value == \'\') { alert(\'未选择客户是" +
                        "否保护！\'); return false; }");
            }
            // Opens a script try block and writes the inherited javascript_submit text inside it
            // unchanged; null writes nothing.
            @__w.Write("\r\n        try{");
            @__w.Write(this.javascript_submit);
            this.WriteUTF8ResourceString(@__w, 4016, 3783, false);
            string[] _split;
            int i;
            // (x + "CS") != "CS" is true only when custom_filed_save is neither null nor empty,
            // because null + "CS" and "" + "CS" both give "CS". Only then is Split called, so a
            // null list never reaches Split here.
            if (((this.custom_filed_save + "CS") != "CS")) {
                _split = this.custom_filed_save.Split(new char[] {
                        ','});
                // For each non-empty name, writes a line that sets that element's value from
                // myObject[0].name through decodeURIComponent. For example, "a,,MCS_b" yields
                // lines for a and MCS_b, and the empty middle entry is skipped by the inner check.
                for (i = 0; (i < _split.Length); i = (i + 1)) {
                    if (((_split[i] + "CS") != "CS")) {
                        @__w.Write("\r\n                    document.getElementById(\"");
                        @__w.Write(_split[i]);
                        @__w.Write("\").value = decodeURIComponent(myObject[0].");
                        @__w.Write(_split[i]);
                        @__w.Write(");\r\n                    ");
                        // For names where Common.Left(name, 3) returns "MCS", a second line fills
                        // the element whose id is the name plus "_div", using innerHTML with the
                        // same decoded value.
                        if ((global::Common.Left(_split[i], 3) == "MCS")) {
                            @__w.Write("\r\n                    document.getElementById(\"");
                            @__w.Write(_split[i]);
                            @__w.Write("_div\").innerHTML = decodeURIComponent(myObject[0].");
                            @__w.Write(_split[i]);
                            @__w.Write(");\r\n                    ");
                        }
                    }
                }
            }
            this.WriteUTF8ResourceString(@__w, 7799, 3691, false);
            string[] _split0;
            // Uses ?? "" instead of the guard above. "".Split returns one empty entry, which the
            // inner check skips, so a null or empty list emits nothing.
            _split0 = (this.custom_filed_save ?? "").Split(new char[] {
                    ','});
            for (i = 0; (i < _split0.Length); i = (i + 1)) {
                if (((_split0[i] + "CS") != "CS")) {
                    // Each statement declares a script variable named after the field. Every % in
                    // the encodeURIComponent output is swapped for "_||_"; for example, "a b"
                    // becomes "a%20b" and then "a_||_20b".
                    @__w.Write("\r\n\t    var ");
                    @__w.Write(_split0[i]);
                    @__w.Write(" = encodeURIComponent(document.getElementById(\'");
                    @__w.Write(_split0[i]);
                    @__w.Write("\').value).replace(/%/g, \"_||_\");");
                }
            }
            this.WriteUTF8ResourceString(@__w, 11490, 915, false);
            string[] _split1;
            // Same null-or-empty guard as the first loop, so this loop also runs only for a
            // non-empty list.
            if (((this.custom_filed_save + "CS") != "CS")) {
                _split1 = this.custom_filed_save.Split(new char[] {
                        ','});
                for (i = 0; (i < _split1.Length); i = (i + 1)) {
                    if (((_split1[i] + "CS") != "CS")) {
                        // Writes ",name:name" for each non-empty name, leading comma included. For
                        // example, "a,b" yields ",a:a,b:b", appended directly after whatever the
                        // previous slice ended with.
                        @__w.Write(",");
                        @__w.Write(_split1[i]);
                        @__w.Write(":");
                        @__w.Write(_split1[i]);
                    }
                }
            }
            this.WriteUTF8ResourceString(@__w, 12405, 1293, false);
            // The inherited fragments are written unchanged in a fixed order:
            // replace_default_control, add_need_input_info, then repeat_data_soruce_filed.
            @__w.Write(this.replace_default_control);
            @__w.Write("\r\n\t//加入必录信息\r\n\t");
            @__w.Write(this.add_need_input_info);
            @__w.Write("\r\n\t//循环数据源字段 \r\n\t");
            @__w.Write(this.repeat_data_soruce_filed);
            @__w.Write("\r\n\t//执行自动执行JS\r\n\ttry{");
            // javascript_auto and javascript_text are each wrapped in try/catch(err){}. An error
            // thrown inside either is swallowed, and the script after that block still runs.
            @__w.Write(this.javascript_auto);
            @__w.Write("}catch(err){};\r\n    //执行表体JS\r\n    try{");
            @__w.Write(this.javascript_text);
            // The closing text assigns window.onload so that it calls change_size, which replaces
            // any earlier onload assignment, and then ends the script, body and html.
            @__w.Write("}catch(err){};\r\n}\r\nwindow.onload = function(){ change_size(); }\r\n</script>\r\n</" +
                    "body>\r\n</html>");
        }

        /// <summary>
        /// The order matters. The resource pointer is set before the tree is built and rendered,
        /// because every slice writer reads from it. The constructor's dependency list is then
        /// added to the response. ValidateInput comes last and enables ASP.NET request validation,
        /// so later reads of form, query string or cookie values are checked when accessed.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(global::ASP.mis_mb_app_crm_client_edit_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.mis_mb_app_crm_client_edit_aspx.@__fileDependencies);
            this.Request.ValidateInput();
        }

        /// <summary>
        /// Returns a fixed constant without computing anything, so every instance reports the same
        /// value.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -432027870;
        }

        /// <summary>
        /// Passes straight to the base Page. Declaring IHttpHandler lets the runtime call this
        /// class as a handler. The base call drives the page life cycle that runs
        /// FrameworkInitialize and later the render methods above.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
