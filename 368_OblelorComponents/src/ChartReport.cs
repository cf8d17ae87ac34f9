using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

namespace Oblelor.Components
{
	[ToolboxData("<{0}:ChartReport Runat=\"server\"></{0}:ChartReport>")]
	[ToolboxBitmap(typeof(ChartReport), "ChartReport.bmp")]
	[Designer(typeof(ChartReportDesigner))]
	[ParseChildren(true)]
	public partial class ChartReport : WebControl
	{
    private string chartText;
    private bool displayFlag;
    private string alternateTextValue;
    private bool displayValueEnabled;
    private float pieLineWidth;
    private bool displayLineEnabled;

    [Description("设置鼠标经过报表时显示的文本")]
		[DefaultValue( "" )]
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced)]
        public string AlternateText
        {
            get
            {
                object obj2 = ViewState["AlternateText"];
                // An unset key or a value of any type other than string reads back as an empty
                // string, so callers never get null here.
                return (((obj2 == null) || !(obj2 is string)) ? string.Empty : ((string) obj2));
            }
            set
            {
                ViewState["AlternateText"] = value;
            }
        }

		[Description("是否显示数据标识")]
        [Browsable(true), Category("Appearance"), DefaultValue("true")]
        public bool IsDisplayValue
        {
            get
            {
                object obj2 = ViewState["IsDisplayValue"];
                // Data labels are shown unless the flag has been stored as false. A missing key or
                // a non-bool value counts as true.
                return (((obj2 == null) || !(obj2 is bool)) ? true : ((bool) obj2));
            }
            set
            {
                ViewState["IsDisplayValue"] = value;
            }
        }

        [DefaultValue("true"), Category("Appearance"), Browsable(true), Description("是否显示辅助线")]
        public bool IsDisplayline
        {
            get
            {
                object obj2 = ViewState["IsDisplayline"];
                // Helper lines follow the same rule: they are on until false is stored.
                return (((obj2 == null) || !(obj2 is bool)) ? true : ((bool) obj2));
            }
            set
            {
                ViewState["IsDisplayline"] = value;
            }
        }

		[Description("圆形报表标注线的宽度")]
        [Category("Appearance"), Browsable(true), DefaultValue("1.0f")]
        public float PieValueLineWidth
        {
            get
            {
                object obj2 = ViewState["PieValueLineWidth"];
                // Only a boxed float is accepted. A double or int stored under this key falls back
                // to a width of 1.
                return (((obj2 == null) || !(obj2 is float)) ? 1f : ((float) obj2));
            }
            set
            {
                ViewState["PieValueLineWidth"] = value;
            }
        }

        [Category("Appearance"), Browsable(true), Description("辅助线的颜色"), DefaultValue("Black")]
        public System.Drawing.Color PieValueLineColor
        {
            get
            {
                object obj2 = ViewState["PieValueLineColor"];
                // This getter has no type check. An unset key gives Black, and any stored value is
                // cast straight to Color.
                return ((obj2 == null) ? System.Drawing.Color.Black : ((System.Drawing.Color) obj2));
            }
            set
            {
                ViewState["PieValueLineColor"] = value;
            }
        }

        [Category("Appearance"), Description("圆形报表标注组间的间距"), Browsable(true), DefaultValue("10")]
        public int PieValueGroupPadding
        {
            get
            {
                object obj2 = ViewState["PieValueGroupPadding"];
                // An unset key or a non-int value gives the default spacing of 10.
                return (((obj2 == null) || !(obj2 is int)) ? 10 : ((int) obj2));
            }
            set
            {
                ViewState["PieValueGroupPadding"] = value;
            }
        }

		[Description("报表说明文字")]
		[Browsable( true ), Category( "Appearance" ), DefaultValue( "" )]
        public string ChartString
        {
            get
            {
                object obj2 = ViewState["ChartString"];
                return (((obj2 == null) || !(obj2 is string)) ? string.Empty : ((string) obj2));
            }
            set
            {
                ViewState["ChartString"] = value;
            }
        }

		[Description("报表说明文字字体设置")]
		[Category( "Appearance" ), Browsable( true )]
        public System.Drawing.Font ChartFont
        {
            get
            {
                object obj2 = ViewState["ChartFont"];
                // While no font is stored, every read builds a new 12-point bold Arial Font that
                // is not kept in ViewState. Two reads therefore return different instances, and
                // changes to one are not persisted.
                return (((obj2 == null) || !(obj2 is System.Drawing.Font)) ? new System.Drawing.Font("Arial", 12, FontStyle.Bold) : ((System.Drawing.Font) obj2));
            }
            set
            {
                ViewState["ChartFont"] = value;
            }
        }

		[DefaultValue( "Black" )]
		[Description("报表说明文字字体颜色")]
		[Category( "Appearance" ), Browsable( true )]
        public System.Drawing.Color ChartColor
        {
            get
            {
                object obj2 = ViewState["ChartColor"];
                // The caption color falls back to Black only when the key is absent. Any stored
                // value is cast to Color without a check.
                return ((obj2 == null) ? System.Drawing.Color.Black : ((System.Drawing.Color) obj2));
            }
            set
            {
                ViewState["ChartColor"] = value;
            }
        }
    }
}
