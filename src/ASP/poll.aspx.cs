/*
 * Builds the page at ~/MIS/app_msg/poll.aspx as a fixed control tree: literal doctype and html
 * markup, a head holding a title, then a body whose form holds one static div. The constructor
 * sets up the page's file dependency list only once, in static fields shared by every instance.
 * FrameworkInitialize then builds the tree, attaches that list and turns on request input
 * validation. Request processing itself is handed to the base class MIS_poll.
 */
namespace ASP {
    using System.Collections;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data.SqlClient;
    using System.Data.Sql;
    using System.Data.Odbc;
    using System.Data.OleDb;
    using System.Data.SqlTypes;
    using ArrayList = System.Collections.ArrayList;
    using StringReader = System.IO.StringReader;
    using SqlConnection = System.Data.SqlClient.SqlConnection;
    using SqlDataAdapter = System.Data.SqlClient.SqlDataAdapter;
    using SqlCommand = System.Data.SqlClient.SqlCommand;
    using ConfigurationManager = System.Web.Configuration.WebConfigurationManager;
    using System.Web.Profile;
    using System.IO;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Data.Common;
    using System.Security.Cryptography;
    using System.Net.Mail;
    
    
    public class mis_app_msg_poll_aspx : global::MIS_poll, System.Web.IHttpHandler {
        
        /// <summary>
        /// Static, so the one-time dependency setup in the constructor is shared by every instance
        /// of the page.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Holds the wrapped dependency list made by the first instance; each later instance passes
        /// this same object to AddWrappedFileDependencies.
        /// </summary>
        private static object __fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public mis_app_msg_poll_aspx() {
            this.AppRelativeVirtualPath = "~/MIS/app_msg/poll.aspx";
            // Only the first instance built with the flag still false fills __fileDependencies;
            // later instances skip this block and reuse the stored list.
            if ((__initialized == false)) {
                string[] dependencies;
                dependencies = new string[2];
                dependencies[0] = "~/MIS/app_msg/poll.aspx";
                dependencies[1] = "~/MIS/app_msg/poll.aspx.cs";
                // Both the markup file and its code file are listed, so the page is tied to
                // changes in either one.
                __fileDependencies = this.GetWrappedFileDependencies(dependencies);
                __initialized = true;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlTitle __ctrl;
            
                __ctrl = new System.Web.UI.HtmlControls.HtmlTitle();
            
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("点晴MIS系统"));
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlHead __BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlHead __ctrl;
            
                __ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");
            
            System.Web.UI.HtmlControls.HtmlTitle __ctrl3;
            __ctrl3 = this.__BuildControl__control3();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl3);
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlForm __BuildControlform1() {
            System.Web.UI.HtmlControls.HtmlForm __ctrl;
            
                __ctrl = new System.Web.UI.HtmlControls.HtmlForm();
                // Assigns the new form to the inherited form1 field before its children are added,
                // so page code can reach the form through that field.
                this.form1 = __ctrl;
            
            __ctrl.ID = "form1";
            
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <div>\r\n    本页面为系统预置轮询页面。\r\n    </div>\r\n    "));
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(mis_app_msg_poll_aspx __ctrl) {
            
            // Runs before any control is added, so a culture chosen there is already in place
            // while the tree is built.
            InitializeCulture();
            
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            // Children are rendered in the order they are added here, so the literals and controls
            // below must follow document order: prologue, head, body start, form, closing tags.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www" +
                        ".w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w" +
                        "3.org/1999/xhtml\">\r\n"));
            
            System.Web.UI.HtmlControls.HtmlHead __ctrl2;
            // The head is a real control, not literal text, so the title inside it can be read or
            // changed from page code.
            __ctrl2 = this.__BuildControl__control2();
            __parser.AddParsedSubObject(__ctrl2);
            
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<body>\r\n    "));
            
            System.Web.UI.HtmlControls.HtmlForm __ctrl4;
            __ctrl4 = this.__BuildControlform1();
            __parser.AddParsedSubObject(__ctrl4);
            
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</body>\r\n</html>\r\n"));
            
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The tree has to exist before the rest of the page lifecycle runs, because later
            // stages work on these controls.
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(__fileDependencies);
            // Turns on validation of request input such as form and query values; the check
            // happens when those values are read.
            this.Request.ValidateInput();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override int GetTypeHashCode() {
            return 783430533;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Adds nothing; the full request pipeline is left to the base page class.
            base.ProcessRequest(context);
        }
    }
}
