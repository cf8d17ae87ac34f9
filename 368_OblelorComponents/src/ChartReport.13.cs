namespace Oblelor.Components
{
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.CompilerServices;
	using System.Web.UI.WebControls;
	using ProcessMemory;

	/// <summary>
	/// Draws Charts
	/// </summary>
	public partial class ChartReport : WebControl
	{
		#region "Functions"
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Bitmap RenderChartBitmap2() {
			Bitmap bitmap = new Bitmap((int)this.Width.Value, (int)this.Height.Value);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.Clear(this.BackColor);
			Rectangle bounds = new Rectangle(20, 15, (int)this.Width.Value - 50, (int)this.Height.Value - 50);
			int rowCount = this.ChartRowCollection.Count;
			if (rowCount <= 0) {
				return bitmap;
			}

			int leftMargin = 0;
			int rightMargin = 40;
			int topMargin = 0;
			int bottomMargin = 20;
			if (displayValueEnabled) {
				// With values shown, the right margin grows to one eighth of the width plus 5
				// pixels to make room for the legend column. For example, a 400-pixel control
				// gives 55.
				rightMargin = (int)this.Width.Value / 8 + 5;
			}
			ArrayList legendItems = new ArrayList();

			Rectangle plotArea = bounds;
			plotArea.X += leftMargin;
			plotArea.Y += topMargin;
			plotArea.Width -= leftMargin + rightMargin;
			plotArea.Height -= topMargin + bottomMargin;
			SolidBrush backBrush = new SolidBrush(DrawBackColor);
			graphics.FillRectangle(backBrush, plotArea);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			if (IsDisplayline) {
				Pen axisPen = new Pen(LineXXColor, LineXXWidth);
				axisPen.DashStyle = LineXXDashStyle;
				graphics.DrawLine(axisPen, plotArea.X + plotArea.Width / 2, plotArea.Y - plotArea.Height / 40, plotArea.X + plotArea.Width / 2, plotArea.Y + plotArea.Height + plotArea.Height / 40);
				graphics.DrawLine(axisPen, plotArea.X - plotArea.Width / 40, plotArea.Y + plotArea.Height / 2, plotArea.X + plotArea.Width + plotArea.Width / 40, plotArea.Y + plotArea.Height / 2);
			}

			SizeF titleSize = graphics.MeasureString(ChartString, ChartFont);
			graphics.DrawString(ChartString, ChartFont, new SolidBrush(ChartColor), plotArea.X + plotArea.Width / 2 - titleSize.Width / 2f, plotArea.Y + plotArea.Height + 5 + titleSize.Height * 1.5f);
			SizeF chartTextSize = graphics.MeasureString(chartText, UnitXYFont);
			graphics.DrawString(chartText, UnitXYFont, new SolidBrush(UnitXYColor), plotArea.X + plotArea.Width - chartTextSize.Width + 80f, plotArea.Y + plotArea.Height + 5 + (int)(chartTextSize.Height * 2.5));

			int pieWidth = PieXRadius * 2;
			int pieHeight = PieYRadius * 2;
			// Centres the pie box in the plot area, pulled up and left by the padding radius as
			// well as the ellipse radii.
			int pieX = plotArea.X + plotArea.Width / 2 - PiePaddingRadius - PieXRadius;
			int pieY = plotArea.Y + plotArea.Height / 2 - PiePaddingRadius - PieYRadius;
			double total = SumRowValues();
			int pointCount = GetFirstRowLength();

			// Slices start at -90 degrees, straight up, and run clockwise down the right-hand
			// side. The first pass stops at the first slice that would end past 90 degrees, the
			// bottom, and records where it stopped.
			float angle = -90f;
			bool split = false;
			int splitPoint = 0;
			int splitRow = 0;
			int sliceX;
			int sliceY;
			int pointIndex;
			int rowIndex;
			int depth;
			ChartRow row;
			ChartPoint point;
			float sweep;

			pointIndex = 0;
			while (pointIndex < pointCount) {
				CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
				for (rowIndex = 0; rowIndex < rowCount; rowIndex++) {
					row = (ChartRow)this.ChartRowCollection[rowIndex];
					point = (ChartPoint)row.ChartPointCollection[pointIndex];
					// Sweep is this point's share of the grand total over every row, so all slices
					// of all rows together fill 360 degrees. For example, a value of 25 out of a
					// total of 200 gives 45 degrees.
					sweep = (float)point.ChartPointValue / (float)total * 360f;
					float endAngle = angle + sweep;
					// The slice that crosses the bottom is left for the second pass, so the slices
					// in front are painted last and overlap the ones behind.
					if (endAngle > 90f) {
						splitPoint = pointIndex;
						splitRow = rowIndex;
						split = true;
						break;
					}
					// Stacks Pie3DHeight copies, each one pixel higher, to give the pie thickness.
					// Every layer but the top is hatched so the side reads darker; the top layer
					// is solid.
					for (depth = 0; depth < Pie3DHeight; depth++) {
						if (depth == Pie3DHeight - 1) {
							graphics.FillPie(new SolidBrush(row.RowColor), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						} else {
							graphics.FillPie(new HatchBrush(HatchStyle.Percent50, row.RowColor), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						}
					}
					angle += sweep;
				}
				if (split) {
					break;
				}
				pointIndex++;
			}

			// The second pass starts at 270 degrees, the same top point, and walks backwards
			// through points and rows down the left-hand side until it reaches the recorded split
			// slice, which it draws last.
			angle = 270f;
			for (pointIndex = pointCount - 1; pointIndex >= 0; pointIndex--) {
				CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
				for (rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--) {
					row = (ChartRow)this.ChartRowCollection[rowIndex];
					point = (ChartPoint)row.ChartPointCollection[pointIndex];
					sweep = (float)point.ChartPointValue / (float)total * 360f;
					angle -= sweep;
					for (depth = 0; depth < Pie3DHeight; depth++) {
						if (depth == Pie3DHeight - 1) {
							graphics.FillPie(new SolidBrush(row.RowColor), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						} else {
							graphics.FillPie(new HatchBrush(HatchStyle.Percent50, row.RowColor), sliceX, sliceY - depth, pieWidth, pieHeight, angle, sweep);
						}
					}
					// The split slice is drawn only by this pass, so the loop ends once it is
					// painted. If the first pass never split, splitPoint and splitRow are both 0
					// and this pass draws every slice.
					if (pointIndex == splitPoint && splitRow == rowIndex) {
						split = false;
						break;
					}
				}
				if (!split) {
					break;
				}
			}

			if (IsDisplayValue) {
				string text;
				SizeF textSize;
				int textHeight;
				int textWidth;
				int edgeX;
				int edgeY;
				double midAngle;
				double percent;
				object[] parts;

				angle = -90f;
				int labelX = pieX + (PiePaddingRadius + PieXRadius) * 2 + 15;
				int labelY = pieY - 15;
				textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11216), 1693464854)), FontTopDes);
				int lineHeight = (int)textSize.Height + 3;
				for (pointIndex = 0; pointIndex < pointCount; pointIndex++) {
					int sliceAngle = (int)ComputeSliceAngle(pointIndex);
					// Labels for points whose slice angle is past 180 go to the left-hand column.
					// Reaching one ends the right column after that point's labels are drawn.
					if (sliceAngle > 180) {
						splitPoint = pointIndex;
						split = true;
						break;
					}
					CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
					text = ((ChartPoint)((ChartRow)this.ChartRowCollection[0]).ChartPointCollection[pointIndex]).ChartPointString;
					textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11172), 120203463)), FontXYDes);
					textHeight = (int)textSize.Height;
					labelY += textHeight;
					graphics.DrawString(text, FontXYDes, new SolidBrush(FontXYColor), labelX, labelY - textHeight);
					for (rowIndex = 0; rowIndex < rowCount; rowIndex++) {
						labelY += lineHeight;
						row = (ChartRow)this.ChartRowCollection[rowIndex];
						point = (ChartPoint)row.ChartPointCollection[pointIndex];
						sweep = (float)point.ChartPointValue / (float)total * 360f;
						// The leader line starts at the middle of the slice, on the ellipse edge,
						// raised by Pie3DHeight so it meets the top face. Adding 360 before the
						// modulo keeps negative start angles in range.
						midAngle = (360d + angle + sweep / 2f) % 360d;
						GetEllipsePoint(midAngle, PieXRadius, PieYRadius, out edgeX, out edgeY);
						edgeX = sliceX + edgeX + PieXRadius;
						edgeY = sliceY + edgeY + PieYRadius - Pie3DHeight;
						graphics.DrawLine(new Pen(PieValueLineColor, (float)PieValueLineWidth), edgeX, edgeY, labelX, labelY);
						percent = point.ChartPointValue * 100d / total;
						parts = new object[4];
						parts[0] = point.ChartPointValue;
						parts[1] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11144), 58881734));
						parts[2] = percent.ToString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11100), 1513118763)));
						parts[3] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11088), 341712608));
						text = string.Concat(parts);
						graphics.DrawString(text, FontTopDes, new SolidBrush(FontTopColor), labelX + 2, labelY - lineHeight / 2);
						angle += sweep;
					}
					labelY += PieValueGroupPadding;
					if (split) {
						break;
					}
				}

				// The left column walks points backwards from 270 degrees, mirroring the second
				// drawing pass. It stops at splitPoint, so the point at the split may get labels
				// in both columns.
				angle = 270f;
				labelX = pieX - 15;
				labelY = pieY - 15;
				textSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11044), 1274041288)), FontTopDes);
				lineHeight = (int)textSize.Height + 3;
				for (pointIndex = pointCount - 1; pointIndex >= 0; pointIndex--) {
					CalculateLabelPosition(pointIndex, pieX, pieY, out sliceX, out sliceY);
					text = ((ChartPoint)((ChartRow)this.ChartRowCollection[0]).ChartPointCollection[pointIndex]).ChartPointString;
					textSize = graphics.MeasureString(text, FontXYDes);
					textWidth = (int)textSize.Width;
					textSize = graphics.MeasureString(text, FontXYDes);
					textHeight = (int)textSize.Height;
					labelY += textHeight;
					// Left-column text is right-aligned by subtracting its measured width, so it
					// ends at labelX.
					graphics.DrawString(text, FontXYDes, new SolidBrush(FontXYColor), labelX - textWidth, labelY - textHeight);
					for (rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--) {
						labelY += lineHeight;
						row = (ChartRow)this.ChartRowCollection[rowIndex];
						point = (ChartPoint)row.ChartPointCollection[pointIndex];
						sweep = (float)point.ChartPointValue / (float)total * 360f;
						angle -= sweep;
						midAngle = (360d + angle + sweep / 2f) % 360d;
						GetEllipsePoint(midAngle, PieXRadius, PieYRadius, out edgeX, out edgeY);
						edgeX = sliceX + edgeX + PieXRadius;
						edgeY = sliceY + edgeY + PieYRadius - Pie3DHeight;
						graphics.DrawLine(new Pen(PieValueLineColor, (float)PieValueLineWidth), edgeX, edgeY, labelX, labelY);
						percent = point.ChartPointValue * 100d / total;
						parts = new object[4];
						parts[0] = point.ChartPointValue;
						parts[1] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10972), 321685382));
						parts[2] = percent.ToString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(11000), 805000355)));
						parts[3] = ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10960), 1835453275));
						text = string.Concat(parts);
						textSize = graphics.MeasureString(text, FontTopDes);
						textWidth = (int)textSize.Width;
						graphics.DrawString(text, FontTopDes, new SolidBrush(FontTopColor), labelX - textWidth - 2, labelY - lineHeight / 2);
					}
					labelY += PieValueGroupPadding;
					if (pointIndex == splitPoint) {
						break;
					}
				}
			}

			SizeF unitYSize = graphics.MeasureString(UnitYString, UnitXYFont);
			graphics.DrawString(UnitYString, UnitXYFont, new SolidBrush(UnitXYColor), plotArea.X, plotArea.Y + plotArea.Height - unitYSize.Height * 1.2f);

			if (displayValueEnabled) {
				SizeF legendSize = graphics.MeasureString((string)ResolveText(DecodeText(ProcessMemoryPatcher.ReadResourceString(10916), 2079511073)), FontRightDes);
				int legendLineHeight = (int)legendSize.Height + 3;
				// legendItems is never filled, so the legend always starts at bounds.Top plus one
				// sixteenth of the bounds height.
				int legendY = bounds.Top + bounds.Height / 16 - legendItems.Count * legendLineHeight / 2;
				for (int legendIndex = 0; legendIndex < rowCount; legendIndex++) {
					string legendText = ((ChartRow)this.ChartRowCollection[legendIndex]).RowString;
					graphics.FillRectangle(new SolidBrush(((ChartRow)this.ChartRowCollection[legendIndex]).RowColor), bounds.X + bounds.Width - bounds.Width / 8, legendY, 18, legendLineHeight - 2);
					graphics.DrawString(legendText, FontRightDes, new SolidBrush(FontRightColor), bounds.X + bounds.Width - bounds.Width / 8 + 20, legendY);
					legendY += legendLineHeight;
				}
			}

			return bitmap;
		}
		#endregion
	}
}
