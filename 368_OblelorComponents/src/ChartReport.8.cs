using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Oblelor.Components
{
	/// <summary>
	/// Summary description for ChartReport
	/// </summary>
	[ToolboxData("<{0}:ChartReport Runat=\"server\"></{0}:ChartReport>"), ToolboxBitmap(typeof(ChartReport), "ChartReport.bmp"), Designer(typeof(ChartReportDesigner)), ParseChildren(true)]
	public partial class ChartReport:WebControl
	{
		/// <summary>
		/// Picks the renderer from ChartType; Bar and any unlisted value both render bars, so a new
		/// enum member must get its own case or it silently draws bars.
		/// </summary>
		public Bitmap DrawChart()
		{
			switch (this.ChartType)
			{
				case ChartType.Bar:
					return RenderChartBitmap();
				case ChartType.Pie:
					return BuildChartImage();
				case ChartType.Pie3D:
					return RenderChartBitmap2();
				case ChartType.PieCirque3D:
					return RenderChart();
				case ChartType.Zline:
					return CreateChartBitmap();
				// Falls back to the bar renderer rather than throwing.
				default:
					return RenderChartBitmap();
			}
		}
	}
}
