/*
 * Declares five named chart kinds as an enum, with Bar as the default zero value.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Oblelor.Components;
using System.Web;

namespace Oblelor.Components {
    public enum ChartType {
        Bar, Pie, Pie3D, PieCirque3D, Zline
    };
}
