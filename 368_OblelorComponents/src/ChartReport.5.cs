using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Oblelor.Components
{
	public partial class ChartReport : WebControl
	{
		#region Custom Properties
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
				// Falls back to 1 when page state holds no value, matching DefaultValue;
				// ZlineWidth and the other properties follow the same pattern.
				return o == null ? 1 : (int)o;
			}
			set
			{
				ViewState["__ZlineRadius"] =value;
			}
		}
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
				return o == null ? PersistenceType.Cache : (PersistenceType)o;
			}
			set
			{
				ViewState["__PersistenceType"] =value;
			}
		}
		/// <summary>
		/// Hidden from the designer because the picture lives in cache or session, not in page
		/// state.
		/// </summary>
		[
		Browsable(false)
		]
		public Bitmap Bitmap
		{
			get
			{
				Bitmap bitmap=null;
				// Every value other than Session, including the default, uses the application
				// cache, which all users share; Session keeps each picture per user.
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
			string sTemp=string.Empty;

			if (this.PersistenceType != PersistenceType.Session)
			{
				// The GUID is created once per application cache and shared by every ChartReport,
				// so the UniqueID after it is what separates controls; if the cache entry is
				// evicted, a new GUID orphans all stored bitmaps.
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
			// The key includes this instance's hash code, which is normally different for each
			// control object, so a bitmap stored on one request is looked up under a different key
			// on the next unless the same instance is reused.
			sTemp += this.GetHashCode().ToString();
			sTemp += "_";
			return sTemp;
		}
	}
}
