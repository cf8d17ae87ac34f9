#region Using

using System.Drawing.Drawing2D;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace Oblelor.Components
{
	public partial class ChartReport : WebControl
	{
	}
}
