/*
 * Validates a time-limited page token. For a given user, a device serial is joined with the
 * current date and one of three hours, hashed with SHA1, and compared with the supplied page_sn.
 * check_pagesn receives the serial from its caller. check_pagesn_db, check_pagesn_ywt and
 * check_pagesn_rc instead look the serial up by username through private helpers, each querying
 * its own table through DbConn and returning null when no row exists. Every check builds
 * candidates for the previous, current and next hour in both server local time and UTC, and
 * returns 1 on any match and 0 otherwise. The first two checks also accept uppercase hex, while
 * the last two accept lowercase only.
 */
using System;
using System.Linq;
using System.Web;

using System.Data.SqlClient;
using System.Data;
using DbConnNameSpace;

using System.Net.NetworkInformation;

namespace CheckAppPagesnNamespace
{
    /// <summary>
    /// The class has no fields, so each call stands alone and depends only on its arguments, the
    /// clock and the database.
    /// </summary>
    public class CheckAppPagesn
    {
        public CheckAppPagesn()
        {

        }



        /// <summary>
        /// Returns 1 when page_sn equals one of twelve candidate hashes built from username, the
        /// given phone_sn and the current time, and 0 otherwise. All three inputs go through
        /// Common.FilterWord first, so the hashes are computed over the filtered values, and a
        /// token matches only if it was made from that same filtered text.
        /// </summary>
        public int check_pagesn(string username, string phone_sn, string page_sn)
        {

            // Starts at 0, meaning no match, and only the matching branch below sets it to 1.
            int check_pagesn_result = 0;

            username = Common.FilterWord(username);
            page_sn = Common.FilterWord(page_sn);
            phone_sn = Common.FilterWord(phone_sn);


            string nowdate, nowdate_1, nowdate_2, username_string_1, username_string_2, username_string_3, get_username_md5_1, get_username_md5_2, get_username_md5_3;
            string get_username_md5_1_lower, get_username_md5_2_lower, get_username_md5_3_lower;
            string nowdateUTC, nowdateUTC_1, nowdateUTC_2, nowdateUTC_3, username_string_1_UTC, username_string_2_UTC, username_string_3_UTC, get_usernamemd5_1_UTC, get_usernamemd5_2_UTC, get_usernamemd5_3_UTC;
            string get_username_md5_1_UTC_lower, get_username_md5_2_UTC_lower, get_username_md5_3_UTC_lower;


            //本地时间
            nowdate = System.DateTime.Now.ToString("yyyyMMdd");
            // HH is a two-digit 24-hour value, so at 14:xx the three hours are 13, 14 and 15. The
            // date part stays today's date even when the shift crosses midnight: at 23:xx the
            // next-hour candidate pairs today's date with 00, and at 00:xx the previous-hour
            // candidate pairs today's date with 23.
            nowdate_1 = System.DateTime.Now.AddHours(-1).ToString("HH");
            nowdate_2 = System.DateTime.Now.ToString("HH");
            // Despite its name, this holds the local next hour. It is consumed by
            // username_string_3 below before being reassigned to the UTC current hour, so those
            // two steps must stay in this order.
            nowdateUTC_2 = System.DateTime.Now.AddHours(1).ToString("HH");

            // The hash input is a plain concatenation with no separators. For example, username
            // u1, serial ABC, date in yyyyMMdd form and hour 13 give u1ABC followed by the eight
            // date digits and 13.
            username_string_1 = username + phone_sn + nowdate + nowdate_1;
            username_string_2 = username + phone_sn + nowdate + nowdate_2;
            username_string_3 = username + phone_sn + nowdate + nowdateUTC_2;
            // With SHA1, HashPasswordForStoringInConfigFile returns the digest as 40 uppercase hex
            // characters. The lowercased copies below let a token in either casing match.
            get_username_md5_1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1, "SHA1");
            get_username_md5_2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2, "SHA1");
            get_username_md5_3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3, "SHA1");

            get_username_md5_1_lower = get_username_md5_1.ToLower();
            get_username_md5_2_lower = get_username_md5_2.ToLower();
            get_username_md5_3_lower = get_username_md5_3.ToLower();

            //UTC时间 
            nowdateUTC = System.DateTime.UtcNow.ToString("yyyyMMdd");
            // A second set built from UTC lets a token made from either local or UTC time match.
            // On a server whose local zone is UTC, the two sets are the same.
            nowdateUTC_1 = System.DateTime.UtcNow.AddHours(-1).ToString("HH");
            nowdateUTC_2 = System.DateTime.UtcNow.ToString("HH");
            nowdateUTC_3 = System.DateTime.UtcNow.AddHours(1).ToString("HH");


            username_string_1_UTC = username + phone_sn + nowdateUTC + nowdateUTC_1;
            username_string_2_UTC = username + phone_sn + nowdateUTC + nowdateUTC_2;
            username_string_3_UTC = username + phone_sn + nowdateUTC + nowdateUTC_3;
            get_usernamemd5_1_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1_UTC, "SHA1");
            get_usernamemd5_2_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2_UTC, "SHA1");
            get_usernamemd5_3_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3_UTC, "SHA1");
            get_username_md5_1_UTC_lower = get_usernamemd5_1_UTC.ToLower();
            get_username_md5_2_UTC_lower = get_usernamemd5_2_UTC.ToLower();
            get_username_md5_3_UTC_lower = get_usernamemd5_3_UTC.ToLower();


            // Appending CS to both sides does not change the result for non-null strings. A null
            // page_sn becomes just CS, which never equals a 40-character hash plus CS, so it gives
            // no match. String equality here is ordinal and case-sensitive, which is why separate
            // uppercase and lowercase candidates are listed.
            if (page_sn + "CS" == get_username_md5_1 + "CS" || page_sn + "CS" == get_username_md5_2 + "CS" || page_sn + "CS" == get_username_md5_3 + "CS" ||
                 page_sn + "CS" == get_usernamemd5_1_UTC + "CS" || page_sn + "CS" == get_usernamemd5_2_UTC + "CS" || page_sn + "CS" == get_usernamemd5_3_UTC + "CS" ||
                 page_sn + "CS" == get_username_md5_1_lower + "CS" || page_sn + "CS" == get_username_md5_2_lower + "CS" || page_sn + "CS" == get_username_md5_3_lower + "CS" ||
                 page_sn + "CS" == get_username_md5_1_UTC_lower + "CS" || page_sn + "CS" == get_username_md5_2_UTC_lower + "CS" || page_sn + "CS" == get_username_md5_3_UTC_lower + "CS"
                )
            {
                check_pagesn_result = 1;
            }

            return check_pagesn_result;



        }//--------check_pagesn

        /// <summary>
        /// Runs the same twelve-candidate check as check_pagesn, but takes the serial from
        /// userinf_app through get_db_phone_sn. It returns 0 before any hashing when no row is
        /// found.
        /// </summary>
        public int check_pagesn_db(string username, string page_sn)
        {
            username = Common.FilterWord(username);
            page_sn = Common.FilterWord(page_sn);
            int check_pagesn_db_result = 0;
            // The lookup uses the filtered username, so the row is found only if the table holds
            // the name in that filtered form.
            string phone_sn = get_db_phone_sn(username);
            // Only a missing row gives null. A row whose phone_sn is a database null comes back as
            // an empty string, and the check then continues with an empty serial.
            if (phone_sn == null)
            {
                return check_pagesn_db_result;
            }

            string nowdate, nowdate_1, nowdate_2, nowdateUTC_1, username_string_1, username_string_2, username_string_3, get_username_md5_1, get_username_md5_2, get_username_md5_3;
            string get_username_md5_1_lower, get_username_md5_2_lower, get_username_md5_3_lower;

            string nowdateUTC, nowdateUTC_2, nowdateUTC_3, username_string_1_UTC, username_string_2_UTC, username_string_3_UTC, get_usernamemd5_1_UTC, get_usernamemd5_2_UTC, get_usernamemd5_3_UTC;
            string get_username_md5_1_UTC_lower, get_username_md5_2_UTC_lower, get_username_md5_3_UTC_lower;


            //本地时间
            nowdate = System.DateTime.Now.ToString("yyyyMMdd");
            nowdate_1 = System.DateTime.Now.AddHours(-1).ToString("HH");
            nowdate_2 = System.DateTime.Now.ToString("HH");


            // As in check_pagesn, this holds the local next hour and must be used by
            // username_string_3 before it is overwritten with the UTC hour.
            nowdateUTC_2 = System.DateTime.Now.AddHours(1).ToString("HH");

            username_string_1 = username + phone_sn + nowdate + nowdate_1;
            username_string_2 = username + phone_sn + nowdate + nowdate_2;
            username_string_3 = username + phone_sn + nowdate + nowdateUTC_2;
            get_username_md5_1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1, "SHA1");
            get_username_md5_2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2, "SHA1");
            get_username_md5_3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3, "SHA1");

            get_username_md5_1_lower = get_username_md5_1.ToLower();
            get_username_md5_2_lower = get_username_md5_2.ToLower();
            get_username_md5_3_lower = get_username_md5_3.ToLower();

            //UTC时间 
            nowdateUTC = System.DateTime.UtcNow.ToString("yyyyMMdd");
            nowdateUTC_1 = System.DateTime.UtcNow.AddHours(-1).ToString("HH");
            nowdateUTC_2 = System.DateTime.UtcNow.ToString("HH");
            nowdateUTC_3 = System.DateTime.UtcNow.AddHours(1).ToString("HH");

            username_string_1_UTC = username + phone_sn + nowdateUTC + nowdateUTC_1;
            username_string_2_UTC = username + phone_sn + nowdateUTC + nowdateUTC_2;
            username_string_3_UTC = username + phone_sn + nowdateUTC + nowdateUTC_3;
            get_usernamemd5_1_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1_UTC, "SHA1");
            get_usernamemd5_2_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2_UTC, "SHA1");
            get_usernamemd5_3_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3_UTC, "SHA1");
            get_username_md5_1_UTC_lower = get_usernamemd5_1_UTC.ToLower();
            get_username_md5_2_UTC_lower = get_usernamemd5_2_UTC.ToLower();
            get_username_md5_3_UTC_lower = get_usernamemd5_3_UTC.ToLower();


            // Uses the same acceptance rule as check_pagesn, including the uppercase candidates.
            if (page_sn + "CS" == get_username_md5_1 + "CS" || page_sn + "CS" == get_username_md5_2 + "CS" || page_sn + "CS" == get_username_md5_3 + "CS" ||
                 page_sn + "CS" == get_usernamemd5_1_UTC + "CS" || page_sn + "CS" == get_usernamemd5_2_UTC + "CS" || page_sn + "CS" == get_usernamemd5_3_UTC + "CS" ||
                 page_sn + "CS" == get_username_md5_1_lower + "CS" || page_sn + "CS" == get_username_md5_2_lower + "CS" || page_sn + "CS" == get_username_md5_3_lower + "CS" ||
                 page_sn + "CS" == get_username_md5_1_UTC_lower + "CS" || page_sn + "CS" == get_username_md5_2_UTC_lower + "CS" || page_sn + "CS" == get_username_md5_3_UTC_lower + "CS"
                )
            {
                check_pagesn_db_result = 1;
            }//if
            return check_pagesn_db_result;

        }


        /// <summary>
        /// Returns phone_sn from the first matching row in userinf_app, or null when the result
        /// table is absent or empty. Single quotes in the name are doubled before it is placed
        /// inside the SQL string literal, and a null name is queried as the empty string.
        /// </summary>
        private string get_db_phone_sn(string username)
        {
            string phone_sn_result = null;
            string selectSQL1 = "select phone_sn from userinf_app where username='" + (username ?? "").Replace("'", "''") + "'";

            DbConn objConn = new DbConn();
            // The result is read back by the table name passed here, so the name in this call and
            // the Tables lookup below must match.
            System.Data.DataSet userinf_app = objConn.GetDataSet(selectSQL1, "news_infoTable");
            DataTable dtResult_userinf_app = userinf_app.Tables["news_infoTable"];
            if (dtResult_userinf_app != null && dtResult_userinf_app.Rows.Count > 0)
            {
                // Rows[0] is taken without any ordering, so if a username appears more than once,
                // the serial used depends on the row order the database returns. ToString turns a
                // DBNull value into an empty string.
                phone_sn_result = dtResult_userinf_app.Rows[0]["phone_sn"].ToString();

            }//if

            return phone_sn_result;
        }


        /// <summary>
        /// Variant for the userinf_app_ywt table. Unlike the first two checks, username and page_sn
        /// are not passed through Common.FilterWord, and only lowercase hashes are built, so an
        /// uppercase token returns 0. There are six candidates: previous, current and next hour in
        /// local time and in UTC.
        /// </summary>
        public int check_pagesn_ywt(string username, string page_sn)
        {

            int check_pagesn_result = 0;

            // The raw username is used both for the lookup and inside the hashed string.
            string phone_sn = get_db_ywt_sn(username);
            if (phone_sn == null)
            {
                return check_pagesn_result;
            }


            string nowdate, nowdate_1, nowdate_2, nowdate_3, username_string_1, username_string_2, username_string_3, get_username_md5_1, get_username_md5_2, get_username_md5_3;
            string nowdateUTC, nowdateUTC_1, nowdateUTC_2, nowdateUTC_3, username_string_1_UTC, username_string_2_UTC, username_string_3_UTC, get_username_md5_1_UTC, get_username_md5_2_UTC, get_username_md5_3_UTC;

            //本地时间
            nowdate = System.DateTime.Now.ToString("yyyyMMdd");
            nowdate_1 = System.DateTime.Now.AddHours(-1).ToString("HH");
            nowdate_2 = System.DateTime.Now.ToString("HH");
            // A separate nowdate_3 holds the local next hour here, so the UTC variables below are
            // computed independently of the local ones.
            nowdate_3 = System.DateTime.Now.AddHours(1).ToString("HH");

            username_string_1 = username + phone_sn + nowdate + nowdate_1;
            username_string_2 = username + phone_sn + nowdate + nowdate_2;
            username_string_3 = username + phone_sn + nowdate + nowdate_3;
            // Lowercasing happens right after hashing, so no uppercase form is ever kept for
            // comparison.
            get_username_md5_1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1, "SHA1").ToLower();
            get_username_md5_2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2, "SHA1").ToLower();
            get_username_md5_3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3, "SHA1").ToLower();


            // Each check makes three calls to Common.InsertActionLog, each with the username, the
            // local date and one candidate hour. These calls happen before the comparison, whether
            // or not the token matches, and the serial and hashes are not passed.
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_1);
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_2);
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_3);

            //UTC时间 
            nowdateUTC = System.DateTime.UtcNow.ToString("yyyyMMdd");
            // These are computed after the log calls, so a slow log write moves the UTC reading
            // later than the local one.
            nowdateUTC_1 = System.DateTime.UtcNow.AddHours(-1).ToString("HH");
            nowdateUTC_2 = System.DateTime.UtcNow.ToString("HH");
            nowdateUTC_3 = System.DateTime.UtcNow.AddHours(1).ToString("HH");


            username_string_1_UTC = username + phone_sn + nowdateUTC + nowdateUTC_1;
            username_string_2_UTC = username + phone_sn + nowdateUTC + nowdateUTC_2;
            username_string_3_UTC = username + phone_sn + nowdateUTC + nowdateUTC_3;
            get_username_md5_1_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1_UTC, "SHA1").ToLower();
            get_username_md5_2_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2_UTC, "SHA1").ToLower();
            get_username_md5_3_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3_UTC, "SHA1").ToLower();


            // Because the comparison is case-sensitive, only lowercase tokens can match.
            if (page_sn + "CS" == get_username_md5_1 + "CS" || page_sn + "CS" == get_username_md5_2 + "CS" || page_sn + "CS" == get_username_md5_3 + "CS" ||
                 page_sn + "CS" == get_username_md5_1_UTC + "CS" || page_sn + "CS" == get_username_md5_2_UTC + "CS" || page_sn + "CS" == get_username_md5_3_UTC + "CS"
               )
            {
                check_pagesn_result = 1;
            }

            // Returns 0 or 1, as the other checks do, so callers can treat all of them the same
            // way.
            return check_pagesn_result;



        }


        /// <summary>
        /// Follows the same flow as check_pagesn_ywt, including the unfiltered inputs and the
        /// action-log calls, but takes the serial from out_userinf_app_rc.
        /// </summary>
        public int check_pagesn_rc(string username, string page_sn)
        {

            int check_pagesn_result = 0;

            // A null result means no row in out_userinf_app_rc. In that case 0 is returned and
            // nothing is logged.
            string phone_sn = get_db_rc_sn(username);
            if (phone_sn == null)
            {
                return check_pagesn_result;
            }


            string nowdate, nowdate_1, nowdate_2, nowdate_3, username_string_1, username_string_2, username_string_3, get_username_md5_1, get_username_md5_2, get_username_md5_3;
            string nowdateUTC, nowdateUTC_1, nowdateUTC_2, nowdateUTC_3, username_string_1_UTC, username_string_2_UTC, username_string_3_UTC, get_username_md5_1_UTC, get_username_md5_2_UTC, get_username_md5_3_UTC;

            //本地时间
            nowdate = System.DateTime.Now.ToString("yyyyMMdd");
            nowdate_1 = System.DateTime.Now.AddHours(-1).ToString("HH");
            nowdate_2 = System.DateTime.Now.ToString("HH");
            nowdate_3 = System.DateTime.Now.AddHours(1).ToString("HH");

            username_string_1 = username + phone_sn + nowdate + nowdate_1;
            username_string_2 = username + phone_sn + nowdate + nowdate_2;
            username_string_3 = username + phone_sn + nowdate + nowdate_3;
            get_username_md5_1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1, "SHA1").ToLower();
            get_username_md5_2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2, "SHA1").ToLower();
            get_username_md5_3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3, "SHA1").ToLower();


            // These are logged before the comparison, as in check_pagesn_ywt, so every call that
            // finds a serial writes three entries.
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_1);
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_2);
            Common.InsertActionLog("", "", "", "", "", username + nowdate + nowdate_3);

            //UTC时间 
            nowdateUTC = System.DateTime.UtcNow.ToString("yyyyMMdd");
            nowdateUTC_1 = System.DateTime.UtcNow.AddHours(-1).ToString("HH");
            nowdateUTC_2 = System.DateTime.UtcNow.ToString("HH");
            nowdateUTC_3 = System.DateTime.UtcNow.AddHours(1).ToString("HH");


            username_string_1_UTC = username + phone_sn + nowdateUTC + nowdateUTC_1;
            username_string_2_UTC = username + phone_sn + nowdateUTC + nowdateUTC_2;
            username_string_3_UTC = username + phone_sn + nowdateUTC + nowdateUTC_3;
            get_username_md5_1_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_1_UTC, "SHA1").ToLower();
            get_username_md5_2_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_2_UTC, "SHA1").ToLower();
            get_username_md5_3_UTC = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username_string_3_UTC, "SHA1").ToLower();


            // Applies the same six lowercase candidates and ordinal comparison as
            // check_pagesn_ywt.
            if (page_sn + "CS" == get_username_md5_1 + "CS" || page_sn + "CS" == get_username_md5_2 + "CS" || page_sn + "CS" == get_username_md5_3 + "CS" ||
                 page_sn + "CS" == get_username_md5_1_UTC + "CS" || page_sn + "CS" == get_username_md5_2_UTC + "CS" || page_sn + "CS" == get_username_md5_3_UTC + "CS"
              )
            {
                check_pagesn_result = 1;
            }

            return check_pagesn_result;



        }

        /// <summary>
        /// Performs the same lookup as get_db_phone_sn, against userinf_app_ywt. The username
        /// arrives unfiltered, but single quotes are still doubled before it goes into the literal.
        /// </summary>
        private string get_db_ywt_sn(string username)
        {
            string phone_sn_result = null;
            string selectSQL1 = "select phone_sn from userinf_app_ywt where username='" + (username ?? "").Replace("'", "''") + "'";

            DbConn objConn = new DbConn();
            // Results are read back under the table name news_infoTable, as in the other lookups.
            System.Data.DataSet userinf_app = objConn.GetDataSet(selectSQL1, "news_infoTable");
            DataTable dtResult_userinf_app = userinf_app.Tables["news_infoTable"];
            if (dtResult_userinf_app != null && dtResult_userinf_app.Rows.Count > 0)
            {
                phone_sn_result = dtResult_userinf_app.Rows[0]["phone_sn"].ToString();

            }//if

            return phone_sn_result;
        }


        /// <summary>
        /// Performs the same lookup as get_db_phone_sn, against out_userinf_app_rc, returning null
        /// when no row matches.
        /// </summary>
        private string get_db_rc_sn(string username)
        {
            string phone_sn_result = null;
            string selectSQL1 = "select phone_sn from out_userinf_app_rc where username='" + (username ?? "").Replace("'", "''") + "'";

            // A new DbConn is created for each lookup, so no connection object is shared between
            // calls.
            DbConn objConn = new DbConn();
            System.Data.DataSet userinf_app = objConn.GetDataSet(selectSQL1, "news_infoTable");
            DataTable dtResult_userinf_app = userinf_app.Tables["news_infoTable"];
            if (dtResult_userinf_app != null && dtResult_userinf_app.Rows.Count > 0)
            {
                // The first row wins, and a database null becomes an empty string rather than
                // null.
                phone_sn_result = dtResult_userinf_app.Rows[0]["phone_sn"].ToString();

            }//if

            return phone_sn_result;
        }
    }
}
