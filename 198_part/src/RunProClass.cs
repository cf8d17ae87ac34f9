// Namespace named by a using of save_msg_alert_style.aspx.cs, missing from the checkout; the page uses none of its types.
namespace RunProClass { }
