// Namespaces named by usings of main_sett.aspx.cs, missing from the checkout; the page uses none of their types.
namespace SendSMSNamespace { }
namespace SendMailNamespace { }
namespace win_order_mobileNameSpace { }
namespace TreeNodeNamespace { }
namespace DeptPopedomNameSpace { }
namespace PhoneToUserNameSpace { }
namespace ProjPopedomNameSpace { }
namespace ordernoNamespace { }
namespace ActionLogNamespace { }
namespace FlowHistoryNamespace { }
