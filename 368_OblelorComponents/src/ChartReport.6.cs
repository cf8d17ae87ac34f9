using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Oblelor.Components
{	
	public partial class ChartReport : WebControl
	{
		/// <summary>
		/// Returns the largest value found in all chart rows.
		/// </summary>
		private float GetMaximumRowValue()
		{
			float max = 0f;
			// Starts at zero, so if no value is positive the result is 0.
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
			double ret = Math.Sin(angle * Math.PI / 180d) * cnt;
			return ret;
		}

		private double ComputeCosineOffset(double angle, int cnt)
		{
			double ret = Math.Cos(angle * Math.PI / 180d) * cnt;
			return ret;
		}

		/// <summary>
		/// Calculates the point on an ellipse with the given radiuses for the given angle in degrees.
		/// </summary>
		private void CalculateEllipsePoint(double angle, int radiusX, int radiusY, out int pointX, out int pointY)
		{
			double tangent = Math.Tan(angle * Math.PI / 180d);
			// Closed form of the ellipse point at angle θ: x = a·b/√(a²·tan²θ + b²), y = |x·tanθ|.
			// Both come out positive and the quadrant signs are applied below. Example: a=100,
			// b=50, θ=45 gives x=y=44.
			pointX = (int)Math.Sqrt(Math.Pow(radiusX, 2d) * Math.Pow(radiusY, 2d) / (Math.Pow(radiusX, 2d) * Math.Pow(tangent, 2d) + Math.Pow(radiusY, 2d)));
			pointY = (int)Math.Abs(pointX * tangent);

			// Near 90 degrees the tangent grows without bound, so the point is pinned to the top
			// of the ellipse.
			if (angle > 87d && angle < 93d)
			{
				pointX = 0;
				pointY = radiusY;
			}

			if (angle > 90d && angle <= 180d)
			{
				pointX = -pointX;
			}

			if (angle > 180d && angle <= 270d)
			{
				pointX = -pointX;
				pointY = -pointY;
			}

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
			double total = 0d;
			double partValue = 0d;
			for (int currentRawDataType = 0; currentRawDataType < ChartRowCollection.Count; currentRawDataType++)
			{
				// Summing through pointIndex, halving the last value, gives the angle at the
				// middle of that slice rather than its end.
				for (int currentPoint = 0; currentPoint <= pointIndex; currentPoint++)
				{
					float value = float.Parse(ChartRowCollection[currentRawDataType].Values[currentPoint]);
					partValue = double.Parse(value.ToString());
					if (currentPoint == pointIndex)
					{
						partValue /= 2d;
					}
					total += partValue;
				}
			}

			double angle = total / SumRowValues() * 360d;
			// The angle is shifted by 90 degrees. Pie3DHeight lowers the label by the depth of a
			// 3D pie.
			intersY = centerY - (int)ComputeSineOffset(angle + 90d, PiePaddingRadius) + PiePaddingRadius + Pie3DHeight;
			intersX = centerX - (int)ComputeCosineOffset(angle + 90d, PiePaddingRadius) + PiePaddingRadius;
		}
	}
}
