using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel.Design;
using Oblelor.Components.Design;
using System.ComponentModel;
using System.Security.Permissions;

namespace Oblelor.Components
{
    public partial class ChartReport : WebControl
	{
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
            // The getter returns an empty string when nothing is stored, so callers never see null
            // even after a null is assigned here.
            set
            {
                this.ViewState["UnitY"] = value;
            }
            get
            {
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
                // The font is kept in view state, so it must survive view state serialisation to
                // persist across requests; assigning null makes the getter fall back to Arial 9.
                this.ViewState["UnitXYFont"] = value;
            }
            get
            {
                object tmp = this.ViewState["UnitXYFont"];
                Font tmp2 = null;
                if (tmp != null)
                {
                    tmp2 = (Font)tmp;
                }
                else
                {
                    // A new Font is created on every read while nothing is stored, so each call
                    // returns a separate object with the default Arial 9 setting.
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
                // The colour is boxed into view state; the getter unboxes with a direct cast, so
                // only Color values may be stored under this key.
                this.ViewState["UnitXYColor"] = value;
            }
            get
            {
                object tmp = this.ViewState["UnitXYColor"];
                // default(Color) is only a placeholder; both branches overwrite it, so Color.Empty
                // is never returned.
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
                // Any float is accepted, including zero or negative widths; no range check is made
                // here.
                this.ViewState["LineXYWidth"] = value;
            }
            get
            {
                object tmp = this.ViewState["LineXYWidth"];
                // The 1.0 default matches the DefaultValue attribute string; a stored value is
                // cast straight to float, so the key must only ever hold a float.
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
                // This key is separate from LineXYWidth, so the grid lines and the axis lines can
                // have different widths.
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
                // An enum value is stored, and the getter casts it back to DashStyle, so the key
                // must hold that type.
                this.ViewState["LineXXDashStyle"] = value;
            }
            get
            {
                object tmp = this.ViewState["LineXXDashStyle"];
                // DashDot is the fallback when nothing is stored and matches the DefaultValue
                // attribute, so an unset grid line is drawn dash-dotted.
                DashStyle tmp2 = DashStyle.DashDot;
                if (tmp != null)
                {
                    tmp2 = (DashStyle)tmp;
                }
                return tmp2;
            }
        }
		#endregion

	}
}
