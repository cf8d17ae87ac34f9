/*
 * Renders ViewState-held chart rows as a GDI+ bitmap and serves it to the browser through an img
 * element. On a normal page request, OnInit builds a self-referencing URL that carries an extra
 * "uniqueID"+ID query key. OnLoad then draws the chart through DrawChart and stores the bitmap, in
 * the application cache or the session, under a key from BuildCacheKey, and AddAttributesToRender
 * writes the URL as the img src. When the browser fetches that URL, OnInit sees the key, writes
 * the stored bitmap as PNG or GIF and ends the response before any HTML is rendered. DrawChart
 * picks one of five renderers by ChartType, which share the appearance properties, the row data
 * and the helpers that sum values, find the maximum and place pie slices by angle.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using Oblelor.Components.Design;
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.IO;
using System.Web.Security;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using ProcessMemory;

namespace Oblelor.Components
{
	[ToolboxData("<{0}:ChartReport Runat=\"server\"></{0}:ChartReport>")]
	[ToolboxBitmap(typeof(ChartReport), "ChartReport.bmp")]
	[Designer(typeof(ChartReportDesigner))]
	[ParseChildren(true)]
	public partial class ChartReport : WebControl
	{
    /// <summary>
    /// Text drawn near the lower right corner of the plot area by the bar, line and 3D pie
    /// renderers, measured and drawn in UnitXYFont.
    /// </summary>
    private string chartText;
    /// <summary>
    /// When true, the bar and line renderers print a number beside each Y-axis tick.
    /// </summary>
    private bool displayFlag;
    /// <summary>
    /// Holds the img src that AddAttributesToRender writes. That is either the page URL plus the
    /// image query key, set in OnInit, or in a design host the name of the saved image file.
    /// </summary>
    private string alternateTextValue;
    /// <summary>
    /// When true, the renderers reserve Width/8+5 pixels on the right instead of 40 and draw a
    /// colour legend there, one entry per row.
    /// </summary>
    private bool displayValueEnabled;
    /// <summary>
    /// Scratch value for the bar and line renderers: it receives the largest data value, and every
    /// bar, point and tick label is scaled against it.
    /// </summary>
    private float pieLineWidth;
    /// <summary>
    /// When true, the bar and line renderers print each point's Text under the X axis.
    /// </summary>
    private bool displayLineEnabled;

    /// <summary>
    /// Written as the img alt attribute only when non-empty. A missing or non-string ViewState
    /// entry reads back as an empty string.
    /// </summary>
    [Description("设置鼠标经过报表时显示的文本")]
		[DefaultValue( "" )]
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced)]
        public string AlternateText
        {
            get
            {
                object storedValue = ViewState["AlternateText"];
                return (((storedValue == null) || !(storedValue is string)) ? string.Empty : ((string) storedValue));
            }
            set
            {
                ViewState["AlternateText"] = value;
            }
        }

		/// <summary>
		/// Reads true when unset. It gates the number above each bar or line point and the
		/// leader-line labels of the 3D pie.
		/// </summary>
		[Description("是否显示数据标识")]
        [Browsable(true), Category("Appearance"), DefaultValue("true")]
        public bool IsDisplayValue
        {
            get
            {
                object storedValue = ViewState["IsDisplayValue"];
                return (((storedValue == null) || !(storedValue is bool)) ? true : ((bool) storedValue));
            }
            set
            {
                ViewState["IsDisplayValue"] = value;
            }
        }

        /// <summary>
        /// Reads true when unset. It gates the dashed helper lines: horizontal grid lines in bar
        /// and line charts, vertical column lines in the line chart, and the crosshair through the
        /// 3D pie's plot area.
        /// </summary>
        [DefaultValue("true"), Category("Appearance"), Browsable(true), Description("是否显示辅助线")]
        public bool IsDisplayline
        {
            get
            {
                object storedValue = ViewState["IsDisplayline"];
                return (((storedValue == null) || !(storedValue is bool)) ? true : ((bool) storedValue));
            }
            set
            {
                ViewState["IsDisplayline"] = value;
            }
        }

		/// <summary>
		/// Pen width of the leader lines from each 3D pie slice to its label. Anything other than a
		/// stored float reads back as 1.
		/// </summary>
		[Description("圆形报表标注线的宽度")]
        [Category("Appearance"), Browsable(true), DefaultValue("1.0f")]
        public float PieValueLineWidth
        {
            get
            {
                object storedValue = ViewState["PieValueLineWidth"];
                return (((storedValue == null) || !(storedValue is float)) ? 1f : ((float) storedValue));
            }
            set
            {
                ViewState["PieValueLineWidth"] = value;
            }
        }

        /// <summary>
        /// Colour of the 3D pie leader lines, black when unset. The getter casts without a type
        /// check, so a stored entry must be a Color.
        /// </summary>
        [Category("Appearance"), Browsable(true), Description("辅助线的颜色"), DefaultValue("Black")]
        public System.Drawing.Color PieValueLineColor
        {
            get
            {
                object storedValue = ViewState["PieValueLineColor"];
                return ((storedValue == null) ? System.Drawing.Color.Black : ((System.Drawing.Color) storedValue));
            }
            set
            {
                ViewState["PieValueLineColor"] = value;
            }
        }

        /// <summary>
        /// Extra vertical pixels the 3D pie adds after each point's label group, 10 when unset.
        /// </summary>
        [Category("Appearance"), Description("圆形报表标注组间的间距"), Browsable(true), DefaultValue("10")]
        public int PieValueGroupPadding
        {
            get
            {
                object storedValue = ViewState["PieValueGroupPadding"];
                return (((storedValue == null) || !(storedValue is int)) ? 10 : ((int) storedValue));
            }
            set
            {
                ViewState["PieValueGroupPadding"] = value;
            }
        }

		/// <summary>
		/// Title centred under the plot area by the bar, line and 3D pie renderers. The flat pie
		/// centres it under the pie instead.
		/// </summary>
		[Description("报表说明文字")]
		[Browsable( true ), Category( "Appearance" ), DefaultValue( "" )]
        public string ChartString
        {
            get
            {
                object storedValue = ViewState["ChartString"];
                return (((storedValue == null) || !(storedValue is string)) ? string.Empty : ((string) storedValue));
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
                object storedValue = ViewState["ChartFont"];
                // While unset, every read returns a new bold 12-point Arial instance.
                return (((storedValue == null) || !(storedValue is System.Drawing.Font)) ? new System.Drawing.Font("Arial", 12, FontStyle.Bold) : ((System.Drawing.Font) storedValue));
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
                object storedValue = ViewState["ChartColor"];
                // Brush colour for the title. The cast is unchecked, so a stored entry must be a
                // Color.
                return ((storedValue == null) ? System.Drawing.Color.Black : ((System.Drawing.Color) storedValue));
            }
            set
            {
                ViewState["ChartColor"] = value;
            }
        }

		#region 图标基础参数属性
		/// <summary>
		/// 报表柱形组间距
		/// </summary>
		[Category("Appearance"),
		Description("报表柱形组间距"),
		Browsable(true),
		DefaultValue(8)]
		public int ColumnPadding
		{
			get
			{
				object storedValue=ViewState["ColumnPadding"];
				// The cast is unchecked, so a stored value must be an int. The bar chart subtracts
				// this from each point group's width and also shifts every bar right by it. For
				// example, a 58-pixel group with padding 8 leaves 50 pixels for its bars.
				return (storedValue!=null)?(int)storedValue:8;
			}
			set
			{
				ViewState["ColumnPadding"]=value;
			}
		}		
		/// <summary>
		/// 报表扇形组Y轴半径
		/// </summary>
		[Category("Appearance"),
		Description("报表扇形组Y轴半径"),
		Browsable(true),
		DefaultValue(100)]
		public int PieYRadius
		{
			get
			{		
				object storedValue=ViewState["PieYRadius"];
				// Half the height of the pie's bounding box. The flat and 3D pies draw into a box
				// of 2×PieXRadius by 2×PieYRadius.
				return (storedValue!=null)?(int)storedValue:100;			
			}
			set
			{
				ViewState["PieYRadius"]=value;
			}
		}
		/// <summary>
		/// 报表扇形组X轴半径
		/// </summary>
		[Category("Appearance"),
		Description("报表扇形组X轴半径"),
		Browsable(true),
		DefaultValue(100)]
		public int PieXRadius
		{
			get
			{
				object storedValue=ViewState["PieXRadius"];
				// Half the width of the pie's bounding box; the defaults give a 200×200 circle.
				return (storedValue!=null)?(int)storedValue:100;			
			}
			set
			{
				ViewState["PieXRadius"]=value;
			}
		}
		/// <summary>
		/// 报表立体扇形的下缩放值
		/// </summary>
		[Category("Appearance"),
		Description("报表立体扇形内环半径与外环的比率(10-90)"),
		Browsable(true),
		DefaultValue(75)]
		public int PieSmallZoom
		{
			get
			{		
				object storedValue=ViewState["PieSmallZoom"];
				return (storedValue!=null)?(int)storedValue:75;
			}
			set
			{
				// Out-of-range input is not clamped but replaced by the default. Setting 5 or 95
				// stores 75, while 10 through 90 are kept as given. DrawPieCirque3DChart uses it
				// as a percentage of the radii.
				if(value<10)
					ViewState["PieSmallZoom"]=75;
				else if(value>90)
					ViewState["PieSmallZoom"]=75;
				else
					ViewState["PieSmallZoom"]=value;
			}
		}
		/// <summary>
		/// 报表扇形组间距半径
		/// </summary>
		[Category("Appearance"),
		Description("报表扇形组间距半径"),
		Browsable(true),
		DefaultValue(4)]
		public int PiePaddingRadius 
		{
			get
			{
				object storedValue=ViewState["PiePaddingRadius"];
				// Distance each 3D pie point group is pushed outward along its middle angle in
				// CalculateLabelPosition. The pie box is first moved up and left by the same
				// amount so the push stays centred.
				return (storedValue!=null)?(int)storedValue:4;				
			}
			set
			{
				ViewState["PiePaddingRadius"]=value;
			}
		}
		/// <summary>
		/// 报表3D效果的高度
		/// </summary>
		[Category("Appearance"),
		Description("报表3D效果的高度"),
		Browsable(true),
		DefaultValue(10)]
		public int Pie3DHeight
		{
			get
			{
				object storedValue=ViewState["Pie3DHeight"];
				// Number of one-pixel layers stacked to give the 3D pie its thickness. It is also
				// added to each group's Y so that the layers, drawn upward, keep the top face in
				// place.
				return (storedValue!=null)?(int)storedValue:10;		
			}
			set
			{
				ViewState["Pie3DHeight"]=value;
			}
		}
		#endregion
      
		/// <summary>
		/// 报表背景色，覆盖基类的BackColor
		/// </summary>
		[DefaultValue(typeof(Color),"White")]
		public override System.Drawing.Color BackColor
		{
			get
			{	
				Color bc=base.BackColor;
				// An empty colour reads as white. The renderers clear the whole bitmap with it,
				// while DrawBackColor fills only the plot area.
				return (bc.IsEmpty)?Color.White:bc;
			}
			set
			{
				base.BackColor=value;
			}
		}
		
		/// <summary>
		/// 报表宽度
		/// </summary>
		[DefaultValue(typeof(Unit),"400px")]
		public override Unit Width
		{
			get
			{
				Unit wt=base.Width;
                // An empty width reads as 400 pixels. The renderers use only Width.Value as the
                // bitmap's pixel width, whatever the unit's type.
                return (wt.IsEmpty)?new Unit(400):wt;
			}
			set
			{
				base.Width=value;
			}
		}

        #region Control Property
        /// <summary>
        /// The height of Chart
        /// </summary>
        [DefaultValue(typeof(Unit), "300px")]
        public override Unit Height
        {
            get
            {
                // The base height is used only once the control style exists and is non-empty.
                // Otherwise 300 pixels is returned, so the flat pie's vertical centre is 150 by
                // default.
                if (base.ControlStyleCreated)
                {
                    Unit width = base.Height;
                    if (!width.IsEmpty)
                    {
                        return base.Height;
                    }
                }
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
            // Stored under the ViewState key "BackColor". It fills only the plot rectangle, and in
            // DrawPieCirque3DChart the hole, not the whole image.
            get
            {
                //从ViewState中返回字段BackColor的值
                object BackColor = this.ViewState["BackColor"];
                //判断对象是否为空对象
                if (BackColor == null)
                {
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
                // When nothing is stored, each read returns a new empty collection that is not
                // kept. Rows added to it are lost unless the collection is assigned through the
                // setter. The renderers read this property many times per draw.
                return (ChartRowCollection)ChartRows;
            }
            set
            {
                this.ViewState["ChartRows"] = value;
            }
        }

        /// <summary>
        /// 标注字体
        /// </summary>
        [Category("Appearance"), Description("报表标注值字体设置"), Browsable(true)]
        public Font FontTopDes
        {
            // Falls back to a new 9-point 宋体 font on each read. It is used for the numbers above
            // bars and points and for the 3D pie's slice labels.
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
                this.ViewState["FontTopDes"] = value;
            }
        }

        /// <summary>
        /// 标注字体颜色
        /// </summary>
        [Category("Appearance"), DefaultValue("Black"), Browsable(true), Description("报表标注值字体颜色")]
        public Color FontTopColor
        {
            // Colour of the numbers above bars and points and of the 3D pie's slice labels.
            get
            {
                //获得字段字体颜色
                object color = this.ViewState["FontTopColor"];
                //判断是否为空对象
                if (color == null)
                {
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
            // Font for Y tick numbers, the point texts under the X axis and the 3D pie's group
            // captions; a new 9-point 宋体 instance while unset.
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
            // Colour paired with FontXYDes, black while unset.
            get
            {
                //获得XY字体颜色的值
                object color = this.ViewState["FontXYColor"];
                //判断对象是不是空对象
                if (color == null)
                {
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
            // Font for the legend entries on the right.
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
            // Colour of the legend texts, black while unset.
            get
            {
                //判断ViewState中的颜色是否为空
                object color = this.ViewState["FontRightColor"];
                if (color == null)
                {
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
            // Drawn just under the X axis at its left end in the bar and line charts.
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
                this.ViewState["UnitXString"] = value;
            }
        }

        #endregion

		#region XY轴说明文字
        /// <summary>
        /// XY轴说明文字
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("Y轴说明文字")]
        [Category("Appearance")]
        public string UnitYString
        {
            set
            {
                this.ViewState["UnitY"] = value;
            }
            get
            {
                // Stored under the key "UnitY". The bar and line charts draw it left of the Y axis
                // just above the origin, and the 3D pie at the plot area's lower left.
                object tmp = this.ViewState["UnitY"];
                string tmp2 = string.Empty;
                if (tmp != null)
                {
                    tmp2 = (string)tmp;
                }
                return tmp2;
            }
        }
        /// <summary>
        /// XY轴说明字体设置
        /// </summary>
        [
        Browsable(true),
        Description("XY轴说明字体设置"),
        Category("Appearance")
        ]
        public Font UnitXYFont
        {
            set
            {
                this.ViewState["UnitXYFont"] = value;
            }
            get
            {
                // Also used to measure and draw chartText. While unset it is a new 9-point Arial
                // instance on each read.
                object tmp = this.ViewState["UnitXYFont"];
                Font tmp2 = null;
                if (tmp != null)
                {
                    tmp2 = (Font)tmp;
                }
                else
                {
                    tmp2 = new Font("Arial", 9);
                }
                return tmp2;
            }
        }

        /// <summary>
        /// XY轴说明字体颜色
        /// </summary>
        [
        Browsable(true),
        Description("XY轴说明字体颜色"),
        DefaultValue("Black"),
        Category("Appearance")
        ]
        public Color UnitXYColor
        {
            set
            {
                this.ViewState["UnitXYColor"] = value;
            }
            get
            {
                // Brush colour for the unit texts and chartText, black while unset.
                object tmp = this.ViewState["UnitXYColor"];
                Color tmp2 = default(Color);
                if (tmp != null)
                {
                    tmp2 = (Color)tmp;
                }
                else
                {
                    tmp2 = System.Drawing.Color.Black;
                }
                return tmp2;
            }
        }
        #endregion

        #region 辅助线属性
        /// <summary>
        /// XY轴线的颜色
        /// </summary>
        [
        Browsable(true),
        Description("XY轴线的颜色"),
        DefaultValue("Black"),
        Category("Appearance")
        ]
        public Color LineXYColor
        {
            set
            {
                this.ViewState["LineXYColor"] = value;
            }
            get
            {
                // Colour of the axis pen, which carries arrow caps, and of the short tick marks.
                object tmp = this.ViewState["LineXYColor"];
                Color tmp2 = default(Color);
                if (tmp != null)
                {
                    tmp2 = (Color)tmp;
                }
                else
                {
                    tmp2 = System.Drawing.Color.Black;
                }
                return tmp2;
            }
        }

        /// <summary>
        /// XY轴线的粗细
        /// </summary>
        [
        Browsable(true),
        Description("XY轴线的粗细"),
        DefaultValue("1.0f"),
        Category("Appearance")
        ]
        public float LineXYWidth
        {
            set
            {
                this.ViewState["LineXYWidth"] = value;
            }
            get
            {
                // The arrow cap is this width plus 2 in both directions, so a 1-pixel axis gets a
                // 3×3 head.
                object tmp = this.ViewState["LineXYWidth"];
                float tmp2 = 1.0f;
                if (tmp != null)
                {
                    tmp2 = (float)tmp;
                }
                return tmp2;
            }
        }

        /// <summary>
        /// 辅助线的颜色
        /// </summary>
        [
        Browsable(true),
        Description("辅助线的颜色"),
        DefaultValue("Black"),
        Category("Appearance")
        ]
        public Color LineXXColor
        {
            set
            {
                this.ViewState["LineXXColor"] = value;
            }
            get
            {
                // Colour of the dashed helper lines gated by IsDisplayline.
                object tmp = this.ViewState["LineXXColor"];
                Color tmp2 = default(Color);
                if (tmp != null)
                {
                    tmp2 = (Color)tmp;
                }
                else
                {
                    tmp2 = System.Drawing.Color.Black;
                }
                return tmp2;
            }
        }

        /// <summary>
        /// 辅助线的粗细
        /// </summary>
        [
        Browsable(true),
        Description("辅助线的粗细"),
        DefaultValue("1.0f"),
        Category("Appearance")
        ]
        public float LineXXWidth
        {
            set
            {
                this.ViewState["LineXXWidth"] = value;
            }
            get
            {
                // Pen width of those helper lines, 1 while unset.
                object tmp = this.ViewState["LineXXWidth"];
                float tmp2 = 1.0f;
                if (tmp != null)
                {
                    tmp2 = (float)tmp;
                }
                return tmp2;
            }
        }

        /// <summary>
        /// 辅助线的样式
        /// </summary>
        [
        Browsable(true),
        Description("辅助线的样式"),
        DefaultValue("DashDot"),
        Category("Appearance")
        ]
        public DashStyle LineXXDashStyle
        {
            set
            {
                this.ViewState["LineXXDashStyle"] = value;
            }
            get
            {
                object tmp = this.ViewState["LineXXDashStyle"];
                // Dash pattern for the helper lines, DashDot while unset.
                DashStyle tmp2 = DashStyle.DashDot;
                if (tmp != null)
                {
                    tmp2 = (DashStyle)tmp;
                }
                return tmp2;
            }
        }
		#endregion

		#region Custom Properties
		/// <summary>
		/// Radius of the filled dot at each line-chart point, stored under "__ZlineRadius". The
		/// point's value label starts this far to its right.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(1),
		Description("ZLine报表类型拐点圆半径"),
		Browsable(true)
		]
		public int ZlineRadius
		{
			get
			{
				object o =ViewState["__ZlineRadius"];
				return o == null ? 1 : (int)o;
			}
			set
			{
				ViewState["__ZlineRadius"] =value;
			}
		}
        /// <summary>
        /// Pen width of the segments joining line-chart points.
        /// </summary>
        [
        Category("Appearance"),
        DefaultValue(1),
        Description("ZLine报表类型线条宽度"),
        Browsable(true)
        ]
        public int ZlineWidth
        {
            get
            {
                object o = ViewState["__ZlineWidth"];
                return o == null ? 1 : (int)o;
            }
            set
            {
                ViewState["__ZlineWidth"] = value;
            }
        }
		[
		Category("Data"),
		DefaultValue("Bar"),
		Description("报表类型"),
		Browsable(true)
		]
		public ChartType ChartType
		{
			get
			{
				object o =ViewState["__ChartType"];
				// Selects the renderer in DrawChart. Unset reads as Bar, and DrawChart also falls
				// back to the bar renderer for any value it does not list.
				return o == null ? ChartType.Bar : (ChartType)o;
			}
			set
			{
				ViewState["__ChartType"] =value;
			}
		}
		
		[
		Category("Data"),
		DefaultValue("Gif"),
		Description("图片类型"),
		Browsable(true)
		]
		public ImageType ImageType
		{
			get
			{
				object o =ViewState["__ImageType"];
				// Any value other than Gif makes OnInit stream PNG and AddAttributesToRender save
				// PNG.
				return o == null ? ImageType.Gif : (ImageType)o;
			}
			set
			{
				ViewState["__ImageType"] =value;
			}
		}
		[
		Category("Data"),
		DefaultValue("Cache"),
		Description("图片缓存类型"),
		Browsable(true)
		]
		public PersistenceType PersistenceType
		{
			get
			{
				object o =ViewState["__PersistenceType"];
				// Any value other than Session keeps the bitmap in the application-wide Cache,
				// under a key that does not include the session.
				return o == null ? PersistenceType.Cache : (PersistenceType)o;
			}
			set
			{
				ViewState["__PersistenceType"] =value;
			}
		}
		[
		Browsable(false)
		]
		public Bitmap Bitmap
		{
			get
			{
				Bitmap bitmap=null;
				// Both branches use BuildCacheKey() plus "_Bitmap", so storing and reading must
				// happen under the same PersistenceType. The Session branch needs Context.Session
				// to be present.
				if (this.PersistenceType!=PersistenceType.Session) 
				{
					// Read bitmap from application cache
					bitmap = (Bitmap)Context.Cache[BuildCacheKey() + "_Bitmap"];
				}
				else
				{
					// Read bitmap from Session variable
					bitmap = (Bitmap)Context.Session[BuildCacheKey() + "_Bitmap"];
				}
				return bitmap;
			}
			set 
			{
				// OnLoad assigns this on each page request. The later image request in OnInit only
				// reads it back.
				if (this.PersistenceType!=PersistenceType.Session) {
					// Store bitmap in application cache
					Context.Cache[BuildCacheKey() + "_Bitmap"] = value;
				}
				else {
					// Store bitmap in Session variable
					Context.Session[BuildCacheKey() + "_Bitmap"] = value;
				}

			}
		}
		#endregion

		private string BuildCacheKey() 
		{
			// Builds either "Cache_<guid>_<UniqueID>_" or "Session_<SessionID>_<UniqueID>_". For
			// UniqueID "Chart1" in cache mode the result is "Cache_<guid>_Chart1_", and Bitmap
			// then appends "_Bitmap".
			string sTemp=string.Empty;

			if (this.PersistenceType != PersistenceType.Session)
			{
				// The guid is created on first use and kept in the application cache under
				// "__ChartReportGuid". Every ChartReport reuses it, so cache keys differ only by
				// UniqueID.
				if (Context.Cache["__ChartReportGuid"] == null)
				{
					Context.Cache["__ChartReportGuid"] = Guid.NewGuid().ToString();
				}
				sTemp = string.Concat("Cache_", Context.Cache["__ChartReportGuid"].ToString(), "_");
			}
			else
			{
				sTemp = string.Concat("Session_", Context.Session.SessionID.ToString(), "_");
			}
			sTemp += this.UniqueID;
			sTemp += "_";
			return sTemp;
		}

		/// <summary>
		/// Returns the largest value found in all chart rows.
		/// </summary>
		private float GetMaximumRowValue()
		{
			// Starting at 0 means that no rows, or only negative values, yield 0. Each Values
			// entry goes through float.Parse, so a non-numeric entry throws here. Rows {3, 7} and
			// {5} give 7.
			float max = 0f;
			for (int currentRawDataType = 0; currentRawDataType < ChartRowCollection.Count; currentRawDataType++)
			{
				for (int currentPoint = 0; currentPoint < ChartRowCollection[currentRawDataType].Values.Count; currentPoint++)
				{
					float value = float.Parse(ChartRowCollection[currentRawDataType].Values[currentPoint]);
					if (value > max)
					{
						max = value;
					}
				}
			}
			return max;
		}

		private double ComputeSineOffset(double angle, int cnt)
		{
			// Converts degrees to radians and scales by cnt. Angle 90 with cnt 4 gives 4; angle 0
			// gives 0.
			return Math.Sin(angle * Math.PI / 180d) * cnt;
		}

		private double ComputeCosineOffset(double angle, int cnt)
		{
			// Angle 0 with cnt 4 gives 4. Angle 90 gives a tiny floating value that the callers'
			// int casts turn into 0.
			return Math.Cos(angle * Math.PI / 180d) * cnt;
		}

		/// <summary>
		/// Calculates the point on an ellipse with the given radiuses for the given angle in degrees.
		/// </summary>
		private void CalculateEllipsePoint(double angle, int radiusX, int radiusY, out int pointX, out int pointY)
		{
			// Intersects the ellipse x²/a²+y²/b²=1 with the line y=x·tan(angle) to get
			// first-quadrant magnitudes, then sets signs by quadrant. Angles run clockwise from
			// the positive X axis as in GDI+, so positive Y points down. With a=b=100 at 45
			// degrees this gives x=√5000≈70 and y=70. Angle 0 gives (radiusX, 0).
			double tangent = Math.Tan(angle * Math.PI / 180d);
			pointX = (int)Math.Sqrt(Math.Pow(radiusX, 2d) * Math.Pow(radiusY, 2d) / (Math.Pow(radiusX, 2d) * Math.Pow(tangent, 2d) + Math.Pow(radiusY, 2d)));
			pointY = (int)Math.Abs(pointX * tangent);

			// Near 90 degrees the tangent grows without bound, so any angle strictly between 87
			// and 93 is pinned to the bottom of the ellipse, (0, radiusY).
			if (angle > 87d && angle < 93d)
			{
				pointX = 0;
				pointY = radiusY;
			}

			// Angles above 90 up to 180 lie left of centre and below it, so only X changes sign.
			if (angle > 90d && angle <= 180d)
			{
				pointX = -pointX;
			}

			// Angles above 180 up to 270 lie left and above, so both coordinates change sign.
			if (angle > 180d && angle <= 270d)
			{
				pointX = -pointX;
				pointY = -pointY;
			}

			// Angles above 270 up to 360 lie right and above, so only Y changes sign.
			if (angle > 270d && angle <= 360d)
			{
				pointY = -pointY;
			}
		}

		/// <summary>
		/// Calculates the position of the label for the slice with the given index.
		/// </summary>
		private void CalculateLabelPosition(int pointIndex, int centerX, int centerY, out int intersX, out int intersY)
		{
			// The result is the top-left corner FillPie uses for one point group, not a text
			// position. It adds every row's values for the points before pointIndex plus half of
			// each row's value at pointIndex, which is the middle of that group measured from the
			// top of the pie.
			double total = 0d;
			double partValue = 0d;
			for (int currentRawDataType = 0; currentRawDataType < ChartRowCollection.Count; currentRawDataType++)
			{
				for (int currentPoint = 0; currentPoint <= pointIndex; currentPoint++)
				{
					// Each row must hold at least pointIndex+1 values. Each value is parsed as
					// float and passed through its string form into a double.
					float value = float.Parse(ChartRowCollection[currentRawDataType].Values[currentPoint]);
					partValue = double.Parse(value.ToString());
					if (currentPoint == pointIndex)
					{
						partValue /= 2d;
					}
					total += partValue;
				}
			}

			// With one row {30,30,40} and pointIndex 1 the running total is 30+15=45, so angle =
			// 45/100×360 = 162 degrees clockwise from the top.
			double angle = total / SumRowValues() * 360d;
			// Since sin(a+90)=cos(a) and cos(a+90)=−sin(a), the corner moves PiePaddingRadius
			// toward the group's middle. The added PiePaddingRadius undoes the caller's centring
			// shift. With padding 4, a group at angle 0 ends 4 pixels higher than a centred box
			// and one at angle 90 ends 4 pixels to the right. Every group is then lowered by
			// Pie3DHeight.
			intersY = centerY - (int)ComputeSineOffset(angle + 90d, PiePaddingRadius) + PiePaddingRadius + Pie3DHeight;
			intersX = centerX - (int)ComputeCosineOffset(angle + 90d, PiePaddingRadius) + PiePaddingRadius;
		}

		private double ComputeSliceAngle(int sliceIndex)
		{
			// Gives the same middle angle as CalculateLabelPosition, in degrees clockwise from the
			// top. The 3D pie compares it with 180 to put a group's labels on the right or the
			// left. For {30,30,40}, indexes 0, 1 and 2 give 54, 162 and 288.
			double total = 0;
			double value = 0;
			double angle;

			for (int row = 0; row < ChartRowCollection.Count; row++)
			{
				for (int column = 0; column <= sliceIndex; column++)
				{
					float cellValue = float.Parse(ChartRowCollection[row].Values[column]);

					value = Convert.ToDouble(cellValue.ToString());

					if (column == sliceIndex)
					{
						value /= 2;
					}

					total += value;
				}
			}

			// SumRowValues is recomputed on each call, and every row must hold at least
			// sliceIndex+1 values.
			angle = total / SumRowValues() * 360;

			return angle;
		}

		protected override void OnInit(EventArgs e)
		{
			// Runs for two kinds of request. Without the query key "uniqueID"+ID it only prepares
			// the img src. With that key, the request is the browser fetching the picture.
			HttpRequest request = Context.Request;
			HttpResponse response = Context.Response;
			string url;

			if (request.QueryString["uniqueID" + this.ID] == null)
			{
				url = request.RawUrl;

				// Appends with & when the URL already has a query string and with ? otherwise. A
				// URL ending in "?a=1" with ID "Chart1" gains "&uniqueIDChart1=1".
				if (url.IndexOf("?") != -1)
				{
					alternateTextValue = url + "&uniqueID" + this.ID + "=1";
				}
				else
				{
					alternateTextValue = url + "?uniqueID" + this.ID + "=1";
				}

				return;
			}

			// Clears any buffered output so the response body holds only image bytes.
			response.Clear();

			if (this.ImageType != ImageType.Gif)
			{
				response.ContentType = "image/png";
				// Bitmap returns the image that OnLoad stored during the earlier page request,
				// because OnLoad has not run yet for this one. If nothing is stored, Bitmap is
				// null and the Save call throws.
				Bitmap.Save(response.OutputStream, ImageFormat.Png);
			}
			else
			{
				response.ContentType = "image/gif";
				Bitmap.Save(response.OutputStream, ImageFormat.Gif);
			}

			// Ending the response stops the request here, so the page never writes HTML into the
			// image response.
			response.End();
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string fileName;
			string suffix;
			string imageExtension;
			ImageFormat imageFormat;
			Bitmap bmpChart;

			// The base adds the WebControl style and attributes to the img tag chosen by the
			// constructor.
			base.AddAttributesToRender(writer);

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, this.AlternateText);
			}

			suffix = string.Empty;

			// A non-null Site means a design host, where OnInit's URL is not served. The chart is
			// drawn now and saved to a file named by a new GUID plus "_chart_gif" or "_chart_jpg",
			// and that name becomes the src.
			if (Site != null)
			{
				fileName = Guid.NewGuid().ToString();

				if (this.ImageType != ImageType.Gif)
				{
					imageFormat = ImageFormat.Png;
					imageExtension = "_jpg";
				}
				else
				{
					imageFormat = ImageFormat.Gif;
					imageExtension = "_gif";
				}

				suffix = "_chart" + imageExtension;

				bmpChart = DrawChart();

				fileName = fileName + suffix;

				// The name has no folder, so File and Save resolve it against the process's
				// current directory. A failed delete is ignored.
				if (File.Exists(fileName))
				{
					try
					{
						File.Delete(fileName);
					}
					catch
					{
					}
				}

				bmpChart.Save(fileName, imageFormat);

				alternateTextValue = fileName;
			}

			// Outside a design host, this is the URL built in OnInit.
			writer.AddAttribute(HtmlTextWriterAttribute.Src, alternateTextValue);

			writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ID);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Draws on every request that reaches Load and stores the result before the base
			// raises Load. The image request never gets this far, because OnInit ends it.
			Bitmap = DrawChart();

			base.OnLoad(e);
		}

		public Bitmap DrawChart()
		{
			// Dispatches on ChartType. Every renderer returns a new bitmap sized from Width and
			// Height.
			switch (this.ChartType)
			{
				case ChartType.Bar:
					return DrawBarChart();
				case ChartType.Pie:
					return DrawPieChart();
				case ChartType.Pie3D:
					return DrawPie3DChart();
				case ChartType.PieCirque3D:
					return DrawPieCirque3DChart();
				case ChartType.Zline:
					return DrawZlineChart();
				default:
					return DrawBarChart();
			}
		}

		private System.Drawing.Bitmap DrawBarChart()
		{
			Bitmap image;
			Graphics g;
			
			//规定图像大小
			Rectangle re;

			//柱状的宽度，表格旁边的间隔
			int iColumnWidth=0;
			int iWidthInternal=0;
			int iSingleWidth=0;

			int rowCount;
			int leftSpace=20;
			int rightSpace=40;
			int topSpace=20;
			int bottomSpace=20;

			ArrayList colorList;

			//图像的背景
			Rectangle redr;

			//给图填充颜色
			SolidBrush shDraw;

			Pen pen;
			AdjustableArrowCap aCap;

			float gridCount;
			int gridTop;
			int gridY;
			int gridValue;

			SizeF sizeMaxValue;

			Pen lup;
			Pen lup1;
			Brush lupBru;

			SizeF sizeUnit;
			SizeF sizeTitle;
			SizeF sizeText;

			ChartPoint point;
			int columnX;
			float columnTop;
			float value;
			Rectangle columnRect;
			Color borderColor;
			float borderWidth;

			//放文字的处理
			SizeF sizeValue;
			SizeF SizePosition;
			string pointText;
			int textCenter;
			int textX;
			int legendHeight;
			int legendY;
			string Temp;

			// The bitmap size comes straight from Width.Value and Height.Value; the defaults give
			// 400×300.
			image=new Bitmap((int)this.Width.Value,(int)this.Height.Value);
			g=Graphics.FromImage(image);
			g.Clear(this.BackColor);

			// The outer frame leaves 20 pixels at the left, 15 at the top, 30 at the right and 35
			// at the bottom, giving (20,15,350,250) with the defaults.
			re=new Rectangle(20,15,(int)this.Width.Value-50,(int)this.Height.Value-50);

			rowCount=this.ChartRowCollection.Count;
			// With no rows, the cleared image is returned without axes or title.
			if(rowCount<=0)
			{
				return image;
			}

			if(displayValueEnabled==true)
			{
				rightSpace=(int)this.Width.Value/8+5;
			}

			colorList=new ArrayList();

			// The plot area with the defaults and no legend is (20+20, 15+20, 350−60, 250−40) =
			// (40,35,290,210). A legend widens the right space to 400/8+5 = 55, leaving a width of
			// 275.
			redr=re;
			redr.X+=leftSpace;
			redr.Y+=topSpace;
			redr.Width-=leftSpace+rightSpace;
			redr.Height-=topSpace+bottomSpace;

			//填充背景颜色
			shDraw=new SolidBrush(DrawBackColor);
			g.FillRectangle(shDraw,redr);
			g.SmoothingMode=SmoothingMode.AntiAlias;

			//创建笔的实例
			lup=new Pen(LineXYColor,LineXYWidth);
			//设置特定样式的线帽
			aCap=new AdjustableArrowCap(LineXYWidth+2f,LineXYWidth+2f,true);
			//设置线的终点采用指定的 System.Drawing.Drawing2D.CustomLineCap。
			lup.EndCap=LineCap.Custom;
			//设置自定义的笔尖
			lup.CustomEndCap=aCap;

			//画横线
			g.DrawLine(lup,redr.X-redr.Width/20,redr.Y+redr.Height,redr.X+redr.Width+redr.Width/20,redr.Y+redr.Height);
			//画竖线
			g.DrawLine(lup,redr.X,redr.Y+redr.Height+redr.Height/20,redr.X,redr.Y-redr.Height/20);

			// From here pieLineWidth is the top of the scale. Every bar is value/pieLineWidth of
			// the plot height, so the tallest bar reaches the top.
			pieLineWidth=GetMaximumRowValue();

			//画表格的格子
			gridCount=10f;
			// Small maxima get fewer grid steps. A maximum of 6.5 gives 6.5, which the loop's int
			// cast truncates to 6. Below 1 the cast gives 0 and no grid is drawn.
			if(pieLineWidth<10f)
			{
				gridCount=pieLineWidth;
			}

			gridTop=redr.Y;
			sizeMaxValue=g.MeasureString(pieLineWidth.ToString(),FontXYDes);

			//制作一个笔的实例
			lup1=new Pen(LineXXColor,LineXXWidth);
			//设置起点的笔样式
			lup1.DashStyle=LineXXDashStyle;
			// Plain axis pen for the two-pixel ticks, without the arrow cap that lup carries.
			pen=new Pen(LineXYColor,LineXYWidth);

			for(int gridIndex=0;gridIndex<(int)gridCount;gridIndex++)
			{
				// Integer step from the top: 210/10 = 21 pixels, so ticks fall at Y 35, 56, … 224.
				gridY=gridTop+gridIndex*(redr.Height/(int)gridCount);
				g.DrawLine(pen,redr.X-2,gridY,redr.X,gridY);

				if(IsDisplayline==true)
				{
					g.DrawLine(lup1,redr.X,gridY,redr.X+redr.Width,gridY);
				}

				lupBru=new SolidBrush(FontXYColor);

				//写到竖线明细
				if(displayFlag==true)
				{
					// Tick labels count down from the maximum. With maximum 50 and 10 steps they
					// read 50, 45, … 5, each truncated to an integer.
					gridValue=Convert.ToInt32((int)(pieLineWidth-pieLineWidth/gridCount*gridIndex));
					g.DrawString(gridValue.ToString(),FontXYDes,lupBru,redr.X-sizeMaxValue.Width,gridY-sizeMaxValue.Height/2f);
				}
			}

			// Caption from the string helpers at the end of the class, placed just below the axis
			// origin where the tick numbers align.
			g.DrawString(kmsq1VAyxQMbSDwUqF(s(ProcessMemory.ProcessMemoryPatcher.ReadResourceString(10504), 1487847931)),FontXYDes,new SolidBrush(FontXYColor),redr.X-sizeMaxValue.Width,redr.Y+redr.Height+5);

			//YYSTRING 单位
			sizeUnit=g.MeasureString(UnitYString,UnitXYFont);
			// The Y unit text is right-aligned to the Y axis and sits just above the X axis.
			g.DrawString(UnitYString,UnitXYFont,new SolidBrush(UnitXYColor),redr.X-sizeUnit.Width,redr.Y+redr.Height-sizeUnit.Height*1.2f);

			//XXSTRING 单位
			g.DrawString(UnitXString,UnitXYFont,new SolidBrush(UnitXYColor),redr.X,redr.Y+redr.Height+sizeUnit.Height*0.2f);

			sizeTitle=g.MeasureString(ChartString,ChartFont);
			// The title is centred under the plot area, one and a half text heights below the
			// axis.
			g.DrawString(ChartString,ChartFont,new SolidBrush(ChartColor),redr.X+redr.Width/2-sizeTitle.Width/2f,redr.Y+redr.Height+5+sizeTitle.Height*1.5f);

			//右边单位
			sizeText=g.MeasureString(chartText,UnitXYFont);
			g.DrawString(chartText,UnitXYFont,new SolidBrush(UnitXYColor),redr.X+redr.Width-sizeText.Width+80f,redr.Y+redr.Height+5+(int)(sizeText.Height*2.5));

			// Each point group gets an equal integer share of the plot width, based on the first
			// row's Values count: 290/5 = 58. After ColumnPadding 8 the bars share 50 pixels, so 2
			// rows give 25-pixel bars.
			iWidthInternal=Convert.ToInt32(redr.Width/GetFirstRowLength());
			iColumnWidth=iWidthInternal-ColumnPadding;
			iSingleWidth=iColumnWidth/rowCount;

			//保存颜色
			for(int i=0;i<rowCount;i++)
			{
				colorList.Add(this.ChartRowCollection[i].Color);
			}

			//把柱状图画到图像里面去
			for(int rowIndex=0;rowIndex<rowCount;rowIndex++)
			{
				// This loop walks each row's ChartPoints, while the widths above come from the
				// first row's Values count.
				for(int pointIndex=0;pointIndex<this.ChartRowCollection[rowIndex].ChartPoints.Count;pointIndex++)
				{
					point=(ChartPoint)this.ChartRowCollection[rowIndex].ChartPoints[pointIndex];

					//起始位置
					columnX=redr.X+ColumnPadding+iWidthInternal*pointIndex+iSingleWidth*rowIndex;
					//高度
					columnTop=point.Value;
					// A value of 25 with maximum 50 on a 210-pixel plot gives a 105-pixel bar
					// whose top is 35+210−105 = 140.
					columnTop=(float)(redr.Height*(columnTop/pieLineWidth));
					columnTop=redr.Y+redr.Height-columnTop;

					columnRect=new Rectangle(columnX,(int)columnTop,iSingleWidth,redr.Y+redr.Height-(int)columnTop);

					//柱状图的颜色
					shDraw.Color=(Color)colorList[rowIndex];
					// shDraw is re-coloured for each bar because the value-label branch below
					// replaces it with a FontTopColor brush.
					g.FillRectangle(shDraw,columnRect);

					borderColor=this.ChartRowCollection[rowIndex].BorderColor;
					borderWidth=this.ChartRowCollection[rowIndex].BorderWidth;
					// Each row supplies its own border colour and width for its bar outlines.
					g.DrawRectangle(new Pen(borderColor,borderWidth),columnRect);

					if(IsDisplayValue==true)
					{
						value=point.Value;
						sizeValue=g.MeasureString(value.ToString(),FontTopDes);
						shDraw=new SolidBrush(FontTopColor);
						value=point.Value;
						// The number is centred over its own bar and sits directly above the bar's
						// top.
						g.DrawString(value.ToString(),FontTopDes,shDraw,(float)(columnX+iSingleWidth/2-sizeValue.Width/2f),(float)(columnTop-sizeValue.Height));
					}

					if(displayLineEnabled==true)
					{
						pointText=point.Text;
						// The text is centred under the whole point group. Because this runs once
						// per row, the same text is drawn rowCount times in the same place.
						textCenter=redr.X+iWidthInternal*pointIndex+ColumnPadding+iSingleWidth*rowCount/2;
						SizePosition=g.MeasureString(pointText,FontXYDes);
						textX=textCenter-(int)(SizePosition.Width/2f);
						g.DrawString(pointText,FontXYDes,new SolidBrush(FontXYColor),textX,redr.Y+redr.Height+5);
					}
				}
			}

			if(displayValueEnabled==true)
			{
				SizePosition=g.MeasureString(kmsq1VAyxQMbSDwUqF(s(ProcessMemory.ProcessMemoryPatcher.ReadResourceString(10460), 271234444)),FontRightDes);
				legendHeight=(int)SizePosition.Height+3;
				// The legend block is centred on re.Top + re.Height/16, which is 30 with the
				// defaults. With 2 rows of 15-pixel lines it starts at 30−15 = 15.
				legendY=re.Top+re.Height/16-colorList.Count*legendHeight/2;

				for(int i=0;i<colorList.Count;i++)
				{
					Temp=this.ChartRowCollection[i].Text;
					// Each swatch is 18 pixels wide at re.X + re.Width − re.Width/8 (327 with the
					// defaults), with its text 20 pixels further right.
					g.FillRectangle(new SolidBrush((Color)colorList[i]),re.X+re.Width-re.Width/8,legendY,18,legendHeight-2);
					g.DrawString(Temp,FontRightDes,new SolidBrush(FontRightColor),re.X+re.Width-re.Width/8+20,legendY);
					legendY+=legendHeight;
				}
			}

			return image;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double SumRowValues()
        {
            // Grand total of every value in every row. It is the denominator for all pie angles
            // and percentages.
            double sum = 0.0;
            for (int rowIndex = 0; rowIndex < ChartRowCollection.Count; ++rowIndex)
            {
                for (int pointIndex = 0; pointIndex < ChartRowCollection[rowIndex].Values.Count; ++pointIndex)
                {
                    try
                    {
                        float value = float.Parse(ChartRowCollection[rowIndex].Values[pointIndex]);
                        sum += double.Parse(value.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Any value that fails to parse abandons the sum, and 10 is returned
                        // instead.
                        return 10.0;
                    }
                }
            }
            return sum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetFirstRowLength()
        {
            // Number of point groups. Each renderer calls it only after checking that rows exist,
            // then indexes every row up to this count.
            return ChartRowCollection[0].Values.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color AdjustColor(Color color, int amount)
        {
            // Darkens by subtracting amount from each channel, but a channel below amount is left
            // unchanged rather than cleared. (200, 30, 100) with 50 gives (150, 30, 50). The
            // result is opaque because alpha is not carried over.
            int red = color.R;
            int green = color.G;
            int blue = color.B;
            if (red >= amount)
            {
                red -= amount;
                if (red < 0)
                    red = 0;
            }
            if (green >= amount)
            {
                green -= amount;
                if (green < 0)
                    green = 0;
            }
            if (blue >= amount)
            {
                blue -= amount;
                if (blue < 0)
                    blue = 0;
            }
            return Color.FromArgb(red, green, blue);
        }

        private Bitmap DrawZlineChart()
        {
            // Line chart. Frame, margins, grid, units and title follow the same layout and numbers
            // as DrawBarChart.
            Bitmap image = new Bitmap((int)Width.Value, (int)Height.Value);
            Graphics g = Graphics.FromImage(image);
            g.Clear(BackColor);

            //外围数据容器
            Rectangle maxRimSizeF = new Rectangle(20, 15, (int)Width.Value - 50, (int)Height.Value - 50);

            int rowCount = ChartRowCollection.Count;
            if (rowCount <= 0)
            {
                return image;
            }

            int marginLeft = 20;
            int marginRight = 40;
            int marginTop = 20;
            int marginBottom = 20;
            // The legend widens the right margin to Width/8+5, as in the bar chart.
            if (displayValueEnabled)
            {
                //右侧预留图例宽度
                marginRight = (int)Width.Value / 8 + 5;
            }
            ArrayList legendItems = new ArrayList();

            Rectangle rimSizeF = maxRimSizeF;
            rimSizeF.X += marginLeft;
            rimSizeF.Y += marginTop;
            rimSizeF.Width -= marginLeft + marginRight;
            rimSizeF.Height -= marginTop + marginBottom;

            //填充背景色
            SolidBrush drawBrush = new SolidBrush(DrawBackColor);
            g.FillRectangle(drawBrush, rimSizeF);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            //绘制坐标轴XY轴线，添加箭头
            Pen penXY = new Pen(LineXYColor, LineXYWidth);
            AdjustableArrowCap lCap = new AdjustableArrowCap(LineXYWidth + 2f, LineXYWidth + 2f, true);
            penXY.EndCap = LineCap.Custom;
            penXY.CustomEndCap = lCap;
            //X轴
            g.DrawLine(penXY, rimSizeF.X - rimSizeF.Width / 20, rimSizeF.Y + rimSizeF.Height, rimSizeF.X + rimSizeF.Width + rimSizeF.Width / 20, rimSizeF.Y + rimSizeF.Height);
            //Y轴
            g.DrawLine(penXY, rimSizeF.X, rimSizeF.Y + rimSizeF.Height + rimSizeF.Height / 20, rimSizeF.X, rimSizeF.Y - rimSizeF.Height / 20);

            //最大值及刻度段数
            pieLineWidth = GetMaximumRowValue();
            // At most 10 vertical steps. A smaller maximum uses itself as the step count.
            float splits = 10f;
            if (pieLineWidth < 10f)
            {
                splits = pieLineWidth;
            }

            int top = rimSizeF.Y;
            SizeF valueSize = g.MeasureString(pieLineWidth.ToString(), FontXYDes);
            Pen penXX = new Pen(LineXXColor, LineXXWidth);
            penXX.DashStyle = LineXXDashStyle;
            Pen penScale = new Pen(LineXYColor, LineXYWidth);

            //纵向刻度
            for (int i = 0; i < splits; i++)
            {
                // The loop compares i with the float splits, but the step divides by its int cast.
                // A maximum of 6.5 runs 7 iterations with a 6-way step of 210/6 = 35.
                int lineY = top + i * (rimSizeF.Height / (int)splits);
                g.DrawLine(penScale, rimSizeF.X - 2, lineY, rimSizeF.X, lineY);
                if (IsDisplayline)
                {
                    g.DrawLine(penXX, rimSizeF.X, lineY, rimSizeF.X + rimSizeF.Width, lineY);
                }
                Brush fontbrush = new SolidBrush(FontXYColor);
                if (displayFlag)
                {
                    int scale = (int)(pieLineWidth - pieLineWidth / splits * i);
                    g.DrawString(scale.ToString(), FontXYDes, fontbrush, rimSizeF.X - valueSize.Width, lineY - valueSize.Height / 2f);
                }
            }

            g.DrawString("", FontXYDes, new SolidBrush(FontXYColor), rimSizeF.X - valueSize.Width, rimSizeF.Y + rimSizeF.Height + 5);

            //单位
            SizeF unitSize = g.MeasureString(UnitYString, UnitXYFont);
            g.DrawString(UnitYString, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X - unitSize.Width, rimSizeF.Y + rimSizeF.Height - unitSize.Height * 1.2f);
            g.DrawString(UnitXString, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X, rimSizeF.Y + rimSizeF.Height + unitSize.Height * 0.2f);

            //标题
            SizeF titleSize = g.MeasureString(ChartString, ChartFont);
            g.DrawString(ChartString, ChartFont, new SolidBrush(ChartColor), rimSizeF.X + rimSizeF.Width / 2 - titleSize.Width / 2f, rimSizeF.Y + rimSizeF.Height + 5 + titleSize.Height * 1.5f);
            SizeF textSize = g.MeasureString(chartText, UnitXYFont);
            g.DrawString(chartText, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X + rimSizeF.Width - textSize.Width + 80f, rimSizeF.Y + rimSizeF.Height + 5 + (int)(textSize.Height * 2.5));

            //横向刻度
            int colCount = GetFirstRowLength();
            // Each point sits at the centre of its slot. With 5 points, 290/5 = 58 and the X
            // positions are 69, 127, 185, and so on.
            int colWidth = rimSizeF.Width / colCount;
            int colOffset = colWidth / 2;
            for (int j = 0; j < colCount; j++)
            {
                int pointX = rimSizeF.X + j * colWidth + colOffset;
                g.DrawLine(penScale, pointX, rimSizeF.Y + rimSizeF.Height + 2, pointX, rimSizeF.Y + rimSizeF.Height);
                if (IsDisplayline)
                {
                    // The vertical helper line runs from the axis to a fortieth of the plot height
                    // above the top.
                    g.DrawLine(penXX, pointX, rimSizeF.Y + rimSizeF.Height, pointX, rimSizeF.Y - rimSizeF.Height / 40);
                }
            }

            //数据点
            for (int i = 0; i < rowCount; i++)
            {
                // port holds the current point and porty the previous one, and both start at
                // (0,0).
                Point port = new Point(0, 0);
                Point porty = new Point(0, 0);

                var row = ChartRowCollection[i];
                Color geColor = row.Color;
                float lineWidth = ZlineWidth;
                // This adds the background brush's colour, not the row's. Only the count of
                // legendItems is read later, to centre the legend.
                legendItems.Add(drawBrush.Color);

                for (int j = 0; j < colCount; j++)
                {
                    int pointX = rimSizeF.X + j * colWidth + colOffset;
                    ChartPoint chartPoint = row.ChartPoints[j];
                    // The value is truncated to an int, then scaled in decimal arithmetic by the
                    // maximum, also truncated to an int, so a maximum below 1 makes the division
                    // throw. 25 of 50 on a 210-pixel plot rises 105 pixels, to Y = 140. Each row
                    // needs at least colCount ChartPoints.
                    int pointY = (int)chartPoint.Value;
                    pointY = (int)(rimSizeF.Height * ((decimal)pointY / (int)pieLineWidth));
                    pointY = rimSizeF.Y + rimSizeF.Height - pointY;

                    // pointX is never 0 inside the plot, so this holds only for a row's first
                    // point. The previous point is set to the current one, and the first segment
                    // has zero length.
                    if (port.X == 0)
                    {
                        porty.X = pointX;
                        porty.Y = pointY;
                    }
                    port.X = pointX;
                    port.Y = pointY;

                    //画点
                    g.FillEllipse(new SolidBrush(geColor), port.X - ZlineRadius, port.Y - ZlineRadius, ZlineRadius * 2, ZlineRadius * 2);

                    //连线
                    if (this.ChartType == Oblelor.Components.ChartType.Zline)
                    {
                        // Joins the current point back to the previous one. When reached through
                        // DrawChart, the chart type is always Zline here.
                        g.DrawLine(new Pen(geColor, lineWidth), port, porty);
                    }

                    //显示数值
                    if (IsDisplayValue)
                    {
                        SizeF pointSize = g.MeasureString(chartPoint.Value.ToString(), FontTopDes);
                        drawBrush = new SolidBrush(FontTopColor);
                        // The number starts right of the dot and is lifted by a quarter of its own
                        // width.
                        g.DrawString(chartPoint.Value.ToString(), FontTopDes, drawBrush, pointX + ZlineRadius, pointY - pointSize.Width / 4f);
                    }

                    //显示X轴名称
                    if (displayLineEnabled)
                    {
                        string label = chartPoint.Text;
                        SizeF labelSize = g.MeasureString(label, FontXYDes);
                        int labelX = Convert.ToInt32(pointX - labelSize.Width / 2f);
                        g.DrawString(label, FontXYDes, new SolidBrush(FontXYColor), labelX, rimSizeF.Y + rimSizeF.Height + 5);
                    }

                    // The current point becomes the previous one for the next column.
                    porty.X = port.X;
                    porty.Y = port.Y;
                }
            }

            //图例
            if (displayValueEnabled)
            {
                SizeF legendSize = g.MeasureString("", FontRightDes);
                int legendHeight = (int)legendSize.Height + 3;
                // legendItems holds one entry per row, so the block is centred on maxRimSizeF.Top
                // + Height/16 as in the bar chart.
                int legendY = maxRimSizeF.Top + maxRimSizeF.Height / 16 - legendItems.Count * legendHeight / 2;
                for (int i = 0; i < rowCount; i++)
                {
                    var row = ChartRowCollection[i];
                    string rowName = row.Text;
                    g.FillRectangle(new SolidBrush(row.Color), maxRimSizeF.X + maxRimSizeF.Width - maxRimSizeF.Width / 8, legendY, 18, legendHeight - 2);
                    g.DrawString(rowName, FontRightDes, new SolidBrush(FontRightColor), maxRimSizeF.X + maxRimSizeF.Width - maxRimSizeF.Width / 8 + 20, legendY);
                    legendY += legendHeight;
                }
            }

            return image;
        }

		#region "Functions"
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Bitmap DrawPie3DChart() {
			// 3D pie. It paints slices in an order that lets the ones nearest the bottom overlap
			// the rest, then adds labels on both sides of the pie.
			Bitmap bitmap = new Bitmap((int)this.Width.Value, (int)this.Height.Value);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.Clear(this.BackColor);
			Rectangle bounds = new Rectangle(20, 15, (int)this.Width.Value - 50, (int)this.Height.Value - 50);
			int rowCount = this.ChartRowCollection.Count;
			if (rowCount <= 0) {
				return bitmap;
			}

			// With no left or top margin, the plot area is (20,15,310,230) under the defaults.
			int leftMargin = 0;
			int rightMargin = 40;
			int topMargin = 0;
			int bottomMargin = 20;
			if (displayValueEnabled) {
				rightMargin = (int)this.Width.Value / 8 + 5;
			}
			ArrayList legendItems = new ArrayList();

			Rectangle plotArea = bounds;
			plotArea.X += leftMargin;
			plotArea.Y += topMargin;
			plotArea.Width -= leftMargin + rightMargin;
			plotArea.Height -= topMargin + bottomMargin;
			SolidBrush backBrush = new SolidBrush(DrawBackColor);
			graphics.FillRectangle(backBrush, plotArea);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// A dashed crosshair through the plot centre, overhanging each edge by a fortieth of
			// the plot size.
			if (IsDisplayline) {
				Pen axisPen = new Pen(LineXXColor, LineXXWidth);
				axisPen.DashStyle = LineXXDashStyle;
				graphics.DrawLine(axisPen, plotArea.X + plotArea.Width / 2, plotArea.Y - plotArea.Height / 40, plotArea.X + plotArea.Width / 2, plotArea.Y + plotArea.Height + plotArea.Height / 40);
				graphics.DrawLine(axisPen, plotArea.X - plotArea.Width / 40, plotArea.Y + plotArea.Height / 2, plotArea.X + plotArea.Width + plotArea.Width / 40, plotArea.Y + plotArea.Height / 2);
			}

			SizeF titleSize = graphics.MeasureString(ChartString, ChartFont);
			graphics.DrawString(ChartString, ChartFont, new SolidBrush(ChartColor), plotArea.X + plotArea.Width / 2 - titleSize.Width / 2f, plotArea.Y + plotArea.Height + 5 + titleSize.Height * 1.5f);
			SizeF chartTextSize = graphics.MeasureString(chartText, UnitXYFont);
			graphics.DrawString(chartText, UnitXYFont, new SolidBrush(UnitXYColor), plotArea.X + plotArea.Width - chartTextSize.Width + 80f, plotArea.Y + plotArea.Height + 5 + (int)(chartTextSize.Height * 2.5));

			int pieWidth = PieXRadius * 2;
			int pieHeight = PieYRadius * 2;
			// The pie box is centred in the plot area, then moved up and left by PiePaddingRadius,
			// which CalculateLabelPosition adds back when it pushes each group out. Defaults: plot
			// centre (175,130), so pieX = 175−4−100 = 71 and pieY = 130−4−100 = 26.
			int pieX = plotArea.X + plotArea.Width / 2 - PiePaddingRadius - PieXRadius;
			int pieY = plotArea.Y + plotArea.Height / 2 - PiePaddingRadius - PieYRadius;
			double total = SumRowValues();
			int pointCount = GetFirstRowLength();

			// Drawing starts at −90, the top of the ellipse, and GDI+ sweeps clockwise.
			float angle = -90f;
			bool split = false;
			int splitPoint = 0;
			int splitRow = 0;
			int sliceX;
			int sliceY;
			int pointIndex;
			int rowIndex;
			int depth;
			ChartRow row;
			ChartPoint point;
			float sweep;

			pointIndex = 0;
			// First pass: slices in point-major order, rows inside each point, clockwise down the
			// right side. It stops at the first slice that would end past 90 degrees, the bottom,
			// and records it in splitPoint and splitRow without drawing it.
			while (pointIndex < pointCount) {
				CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
				for (rowIndex = 0; rowIndex < rowCount; rowIndex++) {
					row = (ChartRow)this.ChartRowCollection[rowIndex];
					point = row.ChartPoints[pointIndex];
					// Each slice's sweep is its share of the grand total. Values 30, 30 and 40
					// give 108, 108 and 144 degrees.
					sweep = point.Value / (float)total * 360f;
					float endAngle = angle + sweep;
					if (endAngle > 90f) {
						splitPoint = pointIndex;
						splitRow = rowIndex;
						split = true;
						break;
					}
					// Pie3DHeight copies are stacked one pixel higher each. The lower ones,
					// hatched 50 percent in the row colour, form the side wall, and the last,
					// solid one is the top face. With height 10 the layers span sliceY down to
					// sliceY−9.
					for (depth = 0; depth < Pie3DHeight; depth++) {
						if (depth == Pie3DHeight - 1) {
							graphics.FillPie(new SolidBrush(row.Color), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						} else {
							graphics.FillPie(new HatchBrush(HatchStyle.Percent50, row.Color), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						}
					}
					angle += sweep;
				}
				if (split) {
					break;
				}
				pointIndex++;
			}

			// Second pass: from 270, again the top, counter-clockwise from the last slice down the
			// left side, ending with the split slice. With one row {30,30,40}, the first pass
			// draws slice 0 (−90 to 18) and stops at slice 1. This pass then draws slice 2 (126 to
			// 270) and finally slice 1 (18 to 126).
			angle = 270f;
			for (pointIndex = pointCount - 1; pointIndex >= 0; pointIndex--) {
				CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
				for (rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--) {
					row = (ChartRow)this.ChartRowCollection[rowIndex];
					point = row.ChartPoints[pointIndex];
					sweep = point.Value / (float)total * 360f;
					// Subtracting first turns angle into the slice's start, because FillPie sweeps
					// clockwise from it.
					angle -= sweep;
					for (depth = 0; depth < Pie3DHeight; depth++) {
						if (depth == Pie3DHeight - 1) {
							graphics.FillPie(new SolidBrush(row.Color), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						} else {
							graphics.FillPie(new HatchBrush(HatchStyle.Percent50, row.Color), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						}
					}
					// Clearing split lets the outer check end this pass once the split slice is
					// painted.
					if (pointIndex == splitPoint && splitRow == rowIndex) {
						split = false;
						break;
					}
				}
				if (!split) {
					break;
				}
			}

			if (IsDisplayValue) {
				string text;
				SizeF textSize;
				int textHeight;
				int textWidth;
				int edgeX;
				int edgeY;
				double midAngle;
				double percent;
				object[] parts;

				angle = -90f;
				// The right label column starts 15 pixels right of the pushed-out pie box and 15
				// pixels above it.
				int labelX = pieX + (PiePaddingRadius + PieXRadius) * 2 + 15;
				int labelY = pieY - 15;
				textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11216), 1693464854)), FontTopDes);
				// Each row's label line is the height of a caption measured in FontTopDes, plus 3
				// pixels.
				int lineHeight = (int)textSize.Height + 3;
				for (pointIndex = 0; pointIndex < pointCount; pointIndex++) {
					// Groups whose middle lies in the right half, 0 to 180 degrees from the top,
					// are labelled here. The first group past 180 stops the column and is recorded
					// in splitPoint for the left column. splitPoint changes only when such a group
					// is found.
					int sliceAngle = (int)ComputeSliceAngle(pointIndex);
					if (sliceAngle > 180) {
						splitPoint = pointIndex;
						split = true;
						break;
					}
					CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
					// Each group's caption is the first row's point Text, drawn above that group's
					// label lines.
					text = this.ChartRowCollection[0].ChartPoints[pointIndex].Text;
					textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11172), 120203463)), FontXYDes);
					textHeight = (int)textSize.Height;
					labelY += textHeight;
					graphics.DrawString(text, FontXYDes, new SolidBrush(FontXYColor), labelX, labelY - textHeight);
					for (rowIndex = 0; rowIndex < rowCount; rowIndex++) {
						labelY += lineHeight;
						row = (ChartRow)this.ChartRowCollection[rowIndex];
						point = row.ChartPoints[pointIndex];
						sweep = point.Value / (float)total * 360f;
						// Converts the running −90-based angle to the 0–360 range for
						// CalculateEllipsePoint. Angle −90 with sweep 108 gives (360−90+54) % 360
						// = 324, which is upper right.
						midAngle = (360d + angle + sweep / 2f) % 360d;
						CalculateEllipsePoint(midAngle, PieXRadius, PieYRadius, out edgeX, out edgeY);
						// Shifts the ellipse point from centre-relative to image coordinates, onto
						// the top face of the group's box.
						edgeX = sliceX + edgeX + PieXRadius;
						edgeY = sliceY + edgeY + PieYRadius - Pie3DHeight;
						// The leader line runs from the slice's edge to the start of its label
						// line.
						graphics.DrawLine(new Pen(PieValueLineColor, (float)PieValueLineWidth), edgeX, edgeY, labelX, labelY);
						// Percentage of the grand total. The label joins the value, texts from the
						// string helpers, and the percentage formatted with a format string from
						// those helpers.
						percent = point.Value * 100d / total;
						parts = new object[4];
						parts[0] = point.Value;
						parts[1] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11144), 58881734));
						parts[2] = percent.ToString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11100), 1513118763)));
						parts[3] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11088), 341712608));
						text = string.Concat(parts);
						graphics.DrawString(text, FontTopDes, new SolidBrush(FontTopColor), labelX + 2, labelY - lineHeight / 2);
						angle += sweep;
					}
					// Extra gap between groups, then the column stops once the split group is
					// reached.
					labelY += PieValueGroupPadding;
					if (split) {
						break;
					}
				}

				// The left column restarts at the top, 15 pixels left of the pie box. It walks
				// groups and rows backward from 270 so each start angle comes from subtraction, as
				// in the second drawing pass, and it stops after labelling splitPoint.
				angle = 270f;
				labelX = pieX - 15;
				labelY = pieY - 15;
				textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11044), 1274041288)), FontTopDes);
				lineHeight = (int)textSize.Height + 3;
				for (pointIndex = pointCount - 1; pointIndex >= 0; pointIndex--) {
					CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
					text = this.ChartRowCollection[0].ChartPoints[pointIndex].Text;
					textSize = graphics.MeasureString(text, FontXYDes);
					textWidth = (int)textSize.Width;
					textSize = graphics.MeasureString(text, FontXYDes);
					textHeight = (int)textSize.Height;
					labelY += textHeight;
					// Group captions on this side are right-aligned to labelX.
					graphics.DrawString(text, FontXYDes, new SolidBrush(FontXYColor), labelX - textWidth, labelY - textHeight);
					for (rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--) {
						labelY += lineHeight;
						row = (ChartRow)this.ChartRowCollection[rowIndex];
						point = row.ChartPoints[pointIndex];
						sweep = point.Value / (float)total * 360f;
						angle -= sweep;
						midAngle = (360d + angle + sweep / 2f) % 360d;
						CalculateEllipsePoint(midAngle, PieXRadius, PieYRadius, out edgeX, out edgeY);
						edgeX = sliceX + edgeX + PieXRadius;
						edgeY = sliceY + edgeY + PieYRadius - Pie3DHeight;
						graphics.DrawLine(new Pen(PieValueLineColor, (float)PieValueLineWidth), edgeX, edgeY, labelX, labelY);
						percent = point.Value * 100d / total;
						parts = new object[4];
						parts[0] = point.Value;
						parts[1] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10972), 321685382));
						parts[2] = percent.ToString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11000), 805000355)));
						parts[3] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10960), 1835453275));
						text = string.Concat(parts);
						textSize = graphics.MeasureString(text, FontTopDes);
						textWidth = (int)textSize.Width;
						// Label texts are right-aligned 2 pixels left of the leader line's end.
						graphics.DrawString(text, FontTopDes, new SolidBrush(FontTopColor), labelX - textWidth - 2, labelY - lineHeight / 2);
					}
					labelY += PieValueGroupPadding;
					if (pointIndex == splitPoint) {
						break;
					}
				}
			}

			SizeF unitYSize = graphics.MeasureString(UnitYString, UnitXYFont);
			// Unlike the bar and line charts, the Y unit text sits at the plot area's left edge,
			// just above its bottom.
			graphics.DrawString(UnitYString, UnitXYFont, new SolidBrush(UnitXYColor), plotArea.X, plotArea.Y + plotArea.Height - unitYSize.Height * 1.2f);

			if (displayValueEnabled) {
				SizeF legendSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10916), 2079511073)), FontRightDes);
				int legendLineHeight = (int)legendSize.Height + 3;
				// legendItems stays empty in this method, so the legend block starts at bounds.Top
				// + bounds.Height/16, which is 30 with the defaults.
				int legendY = bounds.Top + bounds.Height / 16 - legendItems.Count * legendLineHeight / 2;
				for (int legendIndex = 0; legendIndex < rowCount; legendIndex++) {
					string legendText = this.ChartRowCollection[legendIndex].Text;
					graphics.FillRectangle(new SolidBrush(this.ChartRowCollection[legendIndex].Color), bounds.X + bounds.Width - bounds.Width / 8, legendY, 18, legendLineHeight - 2);
					graphics.DrawString(legendText, FontRightDes, new SolidBrush(FontRightColor), bounds.X + bounds.Width - bounds.Width / 8 + 20, legendY);
					legendY += legendLineHeight;
				}
			}

			return bitmap;
		}
		#endregion

        // ---- members that the class uses and the repository does not hold, written from those uses ----

        /// <summary>
        /// The control renders as an img element whose src (set in AddAttributesToRender) streams
        /// the chart.
        /// </summary>
        public ChartReport() : base(HtmlTextWriterTag.Img)
        {
        }

        // The class takes some caption texts from a string table (ProcessMemoryPatcher) that is not in
        // the repository; these texts stay blank.
        private static string kmsq1VAyxQMbSDwUqF(object text)
        {
            return string.Empty;
        }

        private static object s(string text, int key)
        {
            return string.Empty;
        }

        private static object ResolveText(object text)
        {
            return string.Empty;
        }

        private static object DecodeText(string text, int key)
        {
            return string.Empty;
        }

        /// <summary>
        /// ChartType.Pie. Its renderer is not in the repository: this
        /// draws the flat pie, each point's share of the total over all rows as a slice in its row's
        /// colour, from straight up clockwise, with the caption under it.
        /// </summary>
        private Bitmap DrawPieChart()
        {
            // Flat pie. The box is centred on the whole image rather than a plot area; defaults
            // 400×300 with radii 100 give the box (100,50,200,200).
            Bitmap image = new Bitmap((int)Width.Value, (int)Height.Value);
            Graphics g = Graphics.FromImage(image);
            g.Clear(BackColor);
            // With no rows, the cleared image is returned without a title.
            if (ChartRowCollection.Count <= 0)
            {
                return image;
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            double total = SumRowValues();
            int pieX = (int)Width.Value / 2 - PieXRadius;
            int pieY = (int)Height.Value / 2 - PieYRadius;
            float angle = -90f;
            // Slices go point by point, with rows inside each point, clockwise from the top, each
            // sweeping its share of SumRowValues. Values {30,30,40} give 108, 108 and 144 degrees.
            for (int pointIndex = 0; pointIndex < GetFirstRowLength(); pointIndex++)
            {
                for (int rowIndex = 0; rowIndex < ChartRowCollection.Count; rowIndex++)
                {
                    ChartRow row = ChartRowCollection[rowIndex];
                    float sweep = (float)((row.ChartPoints[pointIndex]).Value / total * 360d);
                    g.FillPie(new SolidBrush(row.Color), pieX, pieY, PieXRadius * 2, PieYRadius * 2, angle, sweep);
                    // Each slice is outlined in its row's border colour and width.
                    g.DrawPie(new Pen(row.BorderColor, row.BorderWidth), pieX, pieY, PieXRadius * 2, PieYRadius * 2, angle, sweep);
                    angle += sweep;
                }
            }
            SizeF titleSize = g.MeasureString(ChartString, ChartFont);
            // The title is centred horizontally on the image, 5 pixels below the pie.
            g.DrawString(ChartString, ChartFont, new SolidBrush(ChartColor), (int)Width.Value / 2 - titleSize.Width / 2f, pieY + PieYRadius * 2 + 5);
            return image;
        }

        /// <summary>
        /// ChartType.PieCirque3D. Its renderer is not in the repository: this draws the 3D pie and
        /// cuts out the inner ring, PieSmallZoom percent of the radii, in the data background colour.
        /// </summary>
        private Bitmap DrawPieCirque3DChart()
        {
            // Starts from the finished 3D pie, with labels and legend, then paints the hole over
            // it.
            Bitmap image = DrawPie3DChart();
            if (ChartRowCollection.Count <= 0)
            {
                return image;
            }
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Recomputes the 3D pie's plot-area centre from the image size, assuming the 40-pixel
            // right margin: 20 + (400−90)/2 = 175 and 15 + (300−70)/2 = 130 with the defaults.
            // This is the centre before the PiePaddingRadius and Pie3DHeight offsets.
            int centerX = 20 + ((int)Width.Value - 50 - 40) / 2;
            int centerY = 15 + ((int)Height.Value - 50 - 20) / 2;
            // The inner radii are PieSmallZoom percent of the outer ones in integer arithmetic:
            // 100×75/100 = 75.
            int innerX = PieXRadius * PieSmallZoom / 100;
            int innerY = PieYRadius * PieSmallZoom / 100;
            // The hole is filled with the plot background colour, so it covers the inner part of
            // every slice layer.
            g.FillEllipse(new SolidBrush(DrawBackColor), centerX - innerX, centerY - innerY, innerX * 2, innerY * 2);
            return image;
        }
    }
}
