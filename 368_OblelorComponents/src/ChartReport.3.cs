using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Oblelor.Infrastructure.Framework;

namespace Oblelor.Components
{
    /// <summary>
    /// ChartReport is WebControl Component
    /// </summary>
    [
    ToolboxData("<{0}:ChartReport Runat=\"server\"></{0}:ChartReport>"), 
    ToolboxBitmap(typeof(ChartReport), "ChartReport.bmp"), 
    Designer(typeof(ChartReportDesigner)), 
    ParseChildren(true)
    ]
    public partial class ChartReport : WebControl
    {
        #region Control Property
        /// <summary>
        /// The height of Chart
        /// </summary>
        [DefaultValue(typeof(Unit), "300px")]
        public override Unit Height
        {
            get
            {
                // Checking ControlStyleCreated first means a plain read never creates the style
                // object just to look at the height.
                if (base.ControlStyleCreated)
                {
                    Unit width = base.Height;
                    if (!width.IsEmpty)
                    {
                        return base.Height;
                    }
                }
                // An unset or empty height falls back to 300 pixels, which matches the
                // DefaultValue attribute, so the designer treats 300px as the default and does not
                // write it into the markup.
                return Unit.Pixel(300);
            }
            set
            {
                base.Height = value;
            }
        }
        #endregion

        #region Control Property

        /// <summary>
        /// Data背景颜色
        /// </summary>
        [Category("Data"), DefaultValue("White"), Browsable(true), Description("定义控件报表数据的背景颜色")]
        public Color DrawBackColor
        {
            get
            {
                //从ViewState中返回字段BackColor的值
                object BackColor = this.ViewState["BackColor"];
                //判断对象是否为空对象
                if (BackColor == null)
                {
                    // Color.White matches the DefaultValue attribute, so an unset value and an
                    // explicit White draw the same.
                    return Color.White;//返回颜色
                }
                //返回对象
                return (Color)BackColor;
            }
            set
            {
                this.ViewState["BackColor"] = value;
            }
        }

        /// <summary>
        /// ChartRowCollection
        /// </summary>
        [Browsable(false)]
        public Oblelor.Components.ChartRowCollection ChartRowCollection
        {
            get
            {
                //从ViewState中返回字段ChartRows的值
                object ChartRows = this.ViewState["ChartRows"];
                //判断是否为空对象
                if (ChartRows == null)
                    return new ChartRowCollection();
                // When nothing is stored, the getter returns a fresh collection that is not put
                // into ViewState, so rows added to it are lost. Assign the collection through the
                // setter to keep rows across postbacks.
                return (ChartRowCollection)ChartRows;
            }
            set
            {
                // Whatever is stored here goes into page state, so the collection has to be
                // serializable for ViewState.
                this.ViewState["ChartRows"] = value;
            }
        }

        /// <summary>
        /// 标注字体
        /// </summary>
        [Category("Appearance"), Description("报表标注值字体设置"), Browsable(true)]
        public Font FontTopDes
        {
            get
            {
                //从ViewState中返回字段FontTopDes的值
                object font = this.ViewState["FontTopDes"];
                //判断是否为空对象
                if (font == null)
                    return new Font(("宋体"), 9);
                return (Font)font;
            }
            set
            {
                // The font is kept only once it is assigned. After that, every read returns the
                // same stored instance.
                this.ViewState["FontTopDes"] = value;
            }
        }

        /// <summary>
        /// 标注字体颜色
        /// </summary>
        [Category("Appearance"), DefaultValue("Black"), Browsable(true), Description("报表标注值字体颜色")]
        public Color FontTopColor
        {
            get
            {
                //获得字段字体颜色
                object color = this.ViewState["FontTopColor"];
                //判断是否为空对象
                if (color == null)
                {
                    // Black is the fallback until a value is assigned, in line with the
                    // DefaultValue attribute.
                    return Color.Black;
                }
                //返回颜色对象
                return (Color)color;
            }
            set
            {
                this.ViewState["FontTopColor"] = value;
            }
        }

        /// <summary>
        /// 坐标字体
        /// </summary>
        [Category("Appearance"), Description("坐标XY轴标注值字体设置"), Browsable(true)]
        public Font FontXYDes
        {
            get
            {
                //从ViewState中返回字段FontXYDes的值
                object font = this.ViewState["FontXYDes"];
                //判断是否为空对象
                if (font == null)
                    return new Font(("宋体"), 9);
                return (Font)font;
            }
            set
            {
                this.ViewState["FontXYDes"] = value;
            }
        }

        /// <summary>
        /// 坐标字体颜色
        /// </summary>
        [Category("Appearance"), DefaultValue("Black"), Browsable(true), Description("坐标XY轴标注值字体颜色")]
        public Color FontXYColor
        {
            get
            {
                //获得XY字体颜色的值
                object color = this.ViewState["FontXYColor"];
                //判断对象是不是空对象
                if (color == null)
                {
                    // Black is the fallback until a value is assigned, in line with the
                    // DefaultValue attribute.
                    return Color.Black;
                }

                //返回XY字体颜色对象
                return (Color)color;
            }
            set
            {
                this.ViewState["FontXYColor"] = value;
            }
        }

        /// <summary>
        /// 右边明细表字体
        /// </summary>
        [Category("Appearance"), Description("报表右边明细表标注值字体设置"), Browsable(true)]
        public Font FontRightDes
        {
            get
            {
                //从ViewState中返回字段FontRightDes的值
                object font = this.ViewState["FontRightDes"];
                //判断是否为空对象
                if (font == null)
                    return new Font(("宋体"), 9);
                return (Font)font;
            }
            set
            {
                this.ViewState["FontRightDes"] = value;
            }
        }

        /// <summary>
        /// 右边明细表字体颜色
        /// </summary>
        [Category("Appearance"), DefaultValue("Black"), Browsable(true), Description("报表右边明细表标注值字体颜色")]
        public Color FontRightColor
        {
            get
            {
                //判断ViewState中的颜色是否为空
                object color = this.ViewState["FontRightColor"];
                if (color == null)
                {
                    // Black is the fallback until a value is assigned, in line with the
                    // DefaultValue attribute.
                    return Color.Black;
                }
                //返回颜色对象
                return (Color)color;
            }
            set
            {
                this.ViewState["FontRightColor"] = value;
            }
        }

        /// <summary>
        /// X轴说明文字
        /// </summary>
        [Category("Appearance"), Description("X轴说明文字"), DefaultValue(""), Browsable(true)]
        public string UnitXString
        {
            get
            {
                //从ViewState中返回UnitXString的值
                object t = this.ViewState["UnitXString"];
                //判断对象为空
                if (t == null)
                {
                    //返回默认字符
                    return string.Empty;
                }
                //返回字符对象
                return (string)t;
            }
            set
            {
                // Assigning null removes the stored text, and the getter then reports an empty
                // string.
                this.ViewState["UnitXString"] = value;
            }
        }

        #endregion
    }
}
