using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Oblelor.Components
{
	public partial class ChartReport : WebControl
	{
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
				// A missing ViewState entry means the value was never set, so the getter falls
				// back to 8, matching DefaultValue and keeping it out of saved view state.
				object obj=ViewState["ColumnPadding"];
				return (obj!=null)?(int)obj:8;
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
				// Only PieSmallZoom checks its range; the radii, spacing and 3D height accept any
				// int, including zero or negative.
				object obj=ViewState["PieYRadius"];
				return (obj!=null)?(int)obj:100;			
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
				object obj=ViewState["PieXRadius"];
				return (obj!=null)?(int)obj:100;			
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
				object obj=ViewState["PieSmallZoom"];
				return (obj!=null)?(int)obj:75;
			}
			set
			{
				// Values outside 10-90 are not clamped to the nearest bound; both sides reset to
				// 75. For example, setting 5 or 95 stores 75, while 10 and 90 are kept as given.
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
				object obj=ViewState["PiePaddingRadius"];
				return (obj!=null)?(int)obj:4;				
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
				object obj=ViewState["Pie3DHeight"];
				return (obj!=null)?(int)obj:10;		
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
				// An empty base colour reads as White, so the getter never returns Color.Empty.
				Color bc=base.BackColor;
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
                // An empty width reads as 400 pixels, since new Unit(int) makes a pixel unit.
                return (wt.IsEmpty)?new Unit(400):wt;
			}
			set
			{
				base.Width=value;
			}
		}
	}
}
