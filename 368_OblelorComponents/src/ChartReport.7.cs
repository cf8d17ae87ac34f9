using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Oblelor.Components
{
	public partial class ChartReport : WebControl
	{
		/// <summary>
		/// Returns the angle to the middle of a slice: the slice's own value counts half, earlier
		/// slices count fully, summed over every row. Example: values 10, 20, 30 give (10 + 10) /
		/// 60 * 360 = 120 degrees for slice 1.
		/// </summary>
		private double ComputeSliceAngle(int sliceIndex)
		{
			double total = 0;
			double value = 0;
			double angle;

			for (int row = 0; row < ChartRowCollection.Count; row++)
			{
				for (int column = 0; column <= sliceIndex; column++)
				{
					float cellValue = ToSingle(GetValueAt(GetRowValues(ChartRowCollection[row]), column));

					value = Convert.ToDouble(cellValue.ToString());

					if (column == sliceIndex)
					{
						value /= 2;
					}

					total += value;
				}
			}

			angle = total / SumRowValues() * 360;

			return angle;
		}

		/// <summary>
		/// The query marker keyed by this control's ID selects the mode: absent, only the image URL
		/// is prepared; present, the chart is streamed instead of the page.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			HttpRequest request = Context.Request;
			HttpResponse response = Context.Response;
			string url;

			if (request.QueryString["uniqueID" + this.ID] == null)
			{
				url = request.PhysicalApplicationPath.ToString();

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

			// Clears already buffered page output so the response carries only image bytes.
			response.Clear();

			if (this.ImageType != ImageType.Gif)
			{
				response.ContentType = "image/png";
				Bitmap.Save(response.OutputStream, ImageFormat.Png);
			}
			else
			{
				response.ContentType = "image/gif";
				Bitmap.Save(response.OutputStream, ImageFormat.Gif);
			}

			// Ends the request so no page markup is appended after the image.
			response.End();
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string fileName;
			string suffix;
			string imageExtension;
			ImageFormat imageFormat;
			Bitmap bmpChart;

			base.AddAttributesToRender(writer);

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, this.AlternateText);
			}

			suffix = string.Empty;

			// Site is set only in the designer, where the chart is written to a file and that path
			// becomes the image source.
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

			writer.AddAttribute(HtmlTextWriterAttribute.Src, alternateTextValue);

			writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ID);
		}

		protected override void OnLoad(EventArgs e)
		{
			Bitmap = DrawChart();

			base.OnLoad(e);
		}
	}
}
