// Stand-in for the AspNetPager paging control (Wuqi.Webdiyer.AspNetPager, a third-party assembly no
// package registry serves). Own small code with only the members the CRM list pages call: RecordCount,
// PageSize, CurrentPageIndex, PageCount, AlwaysShow, CustomInfoHTML and the PageChanged event. It renders
// the info text and first/previous/numbered/next/last links that post back; a click sets CurrentPageIndex
// and raises PageChanged, as the original control does in its default postback mode.
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Wuqi.Webdiyer
{
    [DefaultEvent("PageChanged")]
    [ToolboxData("<{0}:AspNetPager runat=server></{0}:AspNetPager>")]
    public class AspNetPager : WebControl, IPostBackEventHandler
    {
        private static readonly object EventPageChanged = new object();

        public int RecordCount
        {
            get { object o = ViewState["RecordCount"]; return o == null ? 0 : (int)o; }
            set { ViewState["RecordCount"] = value; }
        }

        public int PageSize
        {
            get { object o = ViewState["PageSize"]; return o == null ? 10 : (int)o; }
            set { ViewState["PageSize"] = value > 0 ? value : 10; }
        }

        public int CurrentPageIndex
        {
            get { object o = ViewState["CurrentPageIndex"]; return o == null ? 1 : (int)o; }
            set { ViewState["CurrentPageIndex"] = value < 1 ? 1 : value; }
        }

        public int PageCount
        {
            get { return RecordCount == 0 ? 1 : (RecordCount + PageSize - 1) / PageSize; }
        }

        public bool AlwaysShow
        {
            get { object o = ViewState["AlwaysShow"]; return o != null && (bool)o; }
            set { ViewState["AlwaysShow"] = value; }
        }

        public string CustomInfoHTML
        {
            get { return (string)ViewState["CustomInfoHTML"] ?? ""; }
            set { ViewState["CustomInfoHTML"] = value; }
        }

        public event EventHandler PageChanged
        {
            add { Events.AddHandler(EventPageChanged, value); }
            remove { Events.RemoveHandler(EventPageChanged, value); }
        }

        protected virtual void OnPageChanged(EventArgs e)
        {
            EventHandler h = (EventHandler)Events[EventPageChanged];
            if (h != null) h(this, e);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            int page;
            if (!int.TryParse(eventArgument, out page)) return;
            if (page > PageCount) page = PageCount;
            CurrentPageIndex = page;
            OnPageChanged(EventArgs.Empty);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!AlwaysShow && PageCount <= 1) return;
            writer.Write("<span class=\"pager_info\">" + CustomInfoHTML + "</span> ");
            int cur = CurrentPageIndex, count = PageCount;
            Link(writer, 1, "首页", cur > 1);
            Link(writer, cur - 1, "上一页", cur > 1);
            int from = Math.Max(1, cur - 5), to = Math.Min(count, from + 9);
            for (int i = from; i <= to; i++)
                Link(writer, i, i.ToString(), i != cur);
            Link(writer, cur + 1, "下一页", cur < count);
            Link(writer, count, "尾页", cur < count);
        }

        private void Link(HtmlTextWriter writer, int page, string text, bool enabled)
        {
            if (enabled && Page != null)
                writer.Write("<a href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, page.ToString()).Replace("\"", "&quot;") + "\">" + text + "</a> ");
            else
                writer.Write("<span>" + text + "</span> ");
        }
    }
}
