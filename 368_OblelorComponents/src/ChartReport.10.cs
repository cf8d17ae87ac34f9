using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;

namespace Oblelor.Components
{
    public partial class ChartReport : WebControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double SumRowValues()
        {
            double num = 0.0;
            // Row and value counts are read again on every pass, not cached.
            for (int index1 = 0; index1 < GetRowCount(ChartRowCollection); ++index1)
            {
                for (int index2 = 0; index2 < GetCount(GetRowValues(GetRow(ChartRowCollection, index1))); ++index2)
                {
                    try
                    {
                        float value = GetNumericValue(GetValue(GetRowValues(GetRow(ChartRowCollection, index1)), index2));
                        num += ParseDouble(value.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Any failure on any value returns 10 and discards the partial sum
                        // collected so far.
                        return 10.0;
                    }
                }
            }
            return num;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetFirstRowLength()
        {
            int num = GetCount(GetRowValues(GetRow(ChartRowCollection, 0)));
            return num;
        }

        /// <summary>
        /// Each channel is reduced only when it is at least amount; a lower channel is left
        /// unchanged rather than set to zero. For example, (200, 30, 90) with amount 50 gives (150,
        /// 30, 40).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color AdjustColor(Color color, int amount)
        {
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
            // The three-argument FromArgb builds an opaque colour, so the input's alpha is not
            // kept.
            Color adjusted = Color.FromArgb(red, green, blue);
            return adjusted;
        }
    }
}
