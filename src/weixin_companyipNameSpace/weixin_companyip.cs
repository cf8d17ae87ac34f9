// Stand-in for the compiled-in tenant tables that get_real_ip reads (not in the repo): the white list of
// full domain names, the black list of second-level names, and the company table (name, go2url, expiry date).
// The rows are samples for this machine.
namespace weixin_companyipNameSpace
{
    public class urlwhitelistInf
    {
        public string[,] return_arry()
        {
            string[,] arry_keys_value = { { "oa.localhost" } };
            return arry_keys_value;
        }
    }

    public class urlblacklistInf
    {
        public string[] return_urlblacklist()
        {
            string[] arry_keys_value = { "localhost" };
            return arry_keys_value;
        }
    }

    public class companyInf
    {
        public string[,] return_arry()
        {
            string[,] arry_keys_value = { { "demo", "http://127.0.0.1:8080", "2099-12-31" },
                                          { "expired", "http://127.0.0.1:8080", "2000-01-01" } };
            return arry_keys_value;
        }
    }
}
