/*
 * Declares two image formats as an enum, with Gif as the default zero value.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;

namespace Oblelor.Components {
    public enum ImageType {
        Gif, Jpeg
    };
}
