/*
 * Renders the person chat page as a subclass of MIS_weixin_oa_chat_person. It writes a stored
 * UTF-8 template with six JavaScript string variables spliced in from the base page's fields. The
 * constructor loads the shared string resource and the file dependency list once into static
 * fields. On every request, FrameworkInitialize points the page at that resource, installs the
 * render delegate and attaches the dependencies. Rendering relies on the base class's Page_Load
 * having filled the fields, since Load runs before Render.
 */
#pragma warning disable 1591

namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.Adapters;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    
    public class mis_weixin_oa_chat_person_aspx : global::MIS_weixin_oa_chat_person, System.Web.IHttpHandler {
        
        /// <summary>
        /// Guards the one-time setup in the constructor; once true, later instances reuse the
        /// static resource and dependency objects.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;

        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public mis_weixin_oa_chat_person_aspx() {
			this.AppRelativeVirtualPath = "~/MIS/weixin_oa/chat_person.aspx";
            // Only an instance constructed while the flag is false reads the resource and wraps
            // the two dependency paths; the flag is set last, after both static fields are filled.
            if ((global::ASP.mis_weixin_oa_chat_person_aspx.@__initialized == false)) {
                global::ASP.mis_weixin_oa_chat_person_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[2];
                dependencies[0] = "~/MIS/weixin_oa/chat_person.aspx";
                dependencies[1] = "~/MIS/weixin_oa/chat_person.aspx.cs";
                global::ASP.mis_weixin_oa_chat_person_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.mis_weixin_oa_chat_person_aspx.@__initialized = true;
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @____BuildControlTree(global::ASP.mis_weixin_oa_chat_person_aspx @__ctrl) {
            this.InitializeCulture();
            // Output comes from __Render__control1 rather than from child controls, so the page
            // body is exactly the template text plus the encoded values.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            // Writes the first 4083 bytes of the resource; the following literal starts with a
            // closing quote, so each encoded value lands inside a JavaScript string literal.
            this.WriteUTF8ResourceString(@__w, 0, 4083, false);
            // JavaScriptStringEncode escapes quotes, backslashes and line breaks so a value cannot
            // end the surrounding literal; an empty field gives an empty literal.
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(target));
            @__w.Write("\";\r\n    var chat_name = \"");
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(target_name));
            @__w.Write("\";\r\n    var chat_user_innerid=\"");
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(target_innerid));
            @__w.Write("\";\r\n    var chat_user_openid = \"");
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(target_openid));
            @__w.Write("\";\r\n    var username=\"");
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(username));
            @__w.Write("\";\r\n    var user_innerid=\"");
            @__w.Write(System.Web.HttpUtility.JavaScriptStringEncode(user_innerid));
            // Writes the rest of the template, 13650 bytes starting right where the first chunk
            // ended, which closes the literal opened for user_innerid.
            this.WriteUTF8ResourceString(@__w, 4083, 13650, false);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Must come before rendering, because WriteUTF8ResourceString reads from this resource
            // pointer.
            this.SetStringResourcePointer(global::ASP.mis_weixin_oa_chat_person_aspx.@__stringResource, 0);
            this.@____BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.mis_weixin_oa_chat_person_aspx.@__fileDependencies);
            // Turns on request validation, so collections read later through Request, such as the
            // target parameter, are checked when accessed.
            this.Request.ValidateInput();
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Returns a fixed value, so every instance reports the same type hash.
            return -842442179;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}

#pragma warning restore 1591

namespace __ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    
    
    /// <summary>
    ///FastObjectFactory_app_web_chat_person_aspx_e06ae46f 的 FastObjectFactory 类。此类不可继承。
    ///</summary>
    internal class FastObjectFactory_app_web_chat_person_aspx_e06ae46f {
        
        private FastObjectFactory_app_web_chat_person_aspx_e06ae46f() {
        }
        
        /// <summary>
        ///创建指定类型的对象的实例。
        ///</summary>
        private static object Create_ASP_mis_weixin_oa_chat_person_aspx() {
            // Uses the public constructor, so the first instance created here also performs the
            // static setup.
            return new ASP.mis_weixin_oa_chat_person_aspx();
        }
    }
}
