/*
 * Creates the poll page by calling its constructor directly instead of through reflection; a
 * private constructor means this class itself is never instantiated.
 */
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;

namespace __ASP {
    using System.Reflection.Emit;

    // Factory to avoid using Reflection when creating instances
    internal class FastObjectFactory_app_web_poll_aspx_98d290c7 {
        private FastObjectFactory_app_web_poll_aspx_98d290c7() { }

        private static object Create_ASP_mis_app_msg_poll_aspx() {
            return new ASP.mis_app_msg_poll_aspx();
        }

    }
}
