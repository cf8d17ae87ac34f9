using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Oblelor.Components
{
    public partial class ChartReport
    {
        /// <summary>
        /// Builds the chart image at the control's Width x Height. With no rows only the cleared
        /// background is returned; the caller owns the Bitmap.
        /// </summary>
        private Bitmap CreateChartBitmap()
        {
            Bitmap image = new Bitmap((int)Width.Value, (int)Height.Value);
            Graphics g = Graphics.FromImage(image);
            g.Clear(BackColor);

            //外围数据容器
            Rectangle maxRimSizeF = new Rectangle(20, 15, (int)Width.Value - 50, (int)Height.Value - 50);

            int rowCount = ChartRowCollection.Count;
            if (rowCount <= 0)
            {
                return image;
            }

            // Inner margins are taken off the outer container; when the legend is shown, the right
            // margin grows to one eighth of the width plus 5 so plotted points do not run under
            // it.
            int marginLeft = 20;
            int marginRight = 40;
            int marginTop = 20;
            int marginBottom = 20;
            if (displayValueEnabled)
            {
                //右侧预留图例宽度
                marginRight = (int)Width.Value / 8 + 5;
            }
            ArrayList legendItems = new ArrayList();

            Rectangle rimSizeF = maxRimSizeF;
            rimSizeF.X += marginLeft;
            rimSizeF.Y += marginTop;
            rimSizeF.Width -= marginLeft + marginRight;
            rimSizeF.Height -= marginTop + marginBottom;

            //填充背景色
            SolidBrush drawBrush = new SolidBrush(DrawBackColor);
            g.FillRectangle(drawBrush, rimSizeF);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            //绘制坐标轴XY轴线，添加箭头
            Pen penXY = new Pen(LineXYColor, LineXYWidth);
            // The arrow cap is sized from the axis pen width, so thicker axes get larger
            // arrowheads; each axis overshoots the plot area by a twentieth of its length.
            AdjustableArrowCap lCap = new AdjustableArrowCap(LineXYWidth + 2f, LineXYWidth + 2f, true);
            penXY.EndCap = LineCap.Custom;
            penXY.CustomEndCap = lCap;
            //X轴
            g.DrawLine(penXY, rimSizeF.X - rimSizeF.Width / 20, rimSizeF.Y + rimSizeF.Height, rimSizeF.X + rimSizeF.Width + rimSizeF.Width / 20, rimSizeF.Y + rimSizeF.Height);
            //Y轴
            g.DrawLine(penXY, rimSizeF.X, rimSizeF.Y + rimSizeF.Height + rimSizeF.Height / 20, rimSizeF.X, rimSizeF.Y - rimSizeF.Height / 20);

            //最大值及刻度段数
            pieLineWidth = GetMaximumRowValue();
            // Up to 10 scale steps; a maximum below 10 gives one step per unit. A fractional
            // maximum such as 4.5 still loops 5 times but divides the height by 4.
            float splits = 10f;
            if (pieLineWidth < 10f)
            {
                splits = pieLineWidth;
            }

            int top = rimSizeF.Y;
            SizeF valueSize = g.MeasureString(pieLineWidth.ToString(), FontXYDes);
            Pen penXX = new Pen(LineXXColor, LineXXWidth);
            penXX.DashStyle = LineXXDashStyle;
            Pen penScale = new Pen(LineXYColor, LineXYWidth);

            //纵向刻度
            for (int i = 0; i < splits; i++)
            {
                // Integer division: a height of 205 with 10 steps gives 20 px per step, so the
                // lowest scale line sits 5 px above the X axis.
                int lineY = top + i * (rimSizeF.Height / (int)splits);
                g.DrawLine(penScale, rimSizeF.X - 2, lineY, rimSizeF.X, lineY);
                if (IsDisplayline)
                {
                    g.DrawLine(penXX, rimSizeF.X, lineY, rimSizeF.X + rimSizeF.Width, lineY);
                }
                Brush fontbrush = new SolidBrush(FontXYColor);
                if (displayFlag)
                {
                    // Values run from the maximum downward; for a maximum of 50 with 10 steps the
                    // labels are 50, 45, ... 5. Zero is never drawn here.
                    int scale = (int)(pieLineWidth - pieLineWidth / splits * i);
                    g.DrawString(scale.ToString(), FontXYDes, fontbrush, rimSizeF.X - valueSize.Width, lineY - valueSize.Height / 2f);
                }
            }

            g.DrawString("", FontXYDes, new SolidBrush(FontXYColor), rimSizeF.X - valueSize.Width, rimSizeF.Y + rimSizeF.Height + 5);

            //单位
            SizeF unitSize = g.MeasureString(UnitYString, UnitXYFont);
            g.DrawString(UnitYString, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X - unitSize.Width, rimSizeF.Y + rimSizeF.Height - unitSize.Height * 1.2f);
            g.DrawString(UnitXString, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X, rimSizeF.Y + rimSizeF.Height + unitSize.Height * 0.2f);

            //标题
            SizeF titleSize = g.MeasureString(ChartString, ChartFont);
            g.DrawString(ChartString, ChartFont, new SolidBrush(ChartColor), rimSizeF.X + rimSizeF.Width / 2 - titleSize.Width / 2f, rimSizeF.Y + rimSizeF.Height + 5 + titleSize.Height * 1.5f);
            SizeF textSize = g.MeasureString(chartText, UnitXYFont);
            g.DrawString(chartText, UnitXYFont, new SolidBrush(UnitXYColor), rimSizeF.X + rimSizeF.Width - textSize.Width + 80f, rimSizeF.Y + rimSizeF.Height + 5 + (int)(textSize.Height * 2.5));

            //横向刻度
            int colCount = GetFirstRowLength();
            // Every row is laid out with the first row's column count, and each point is centred
            // in its column. A row with fewer points than the first one fails on the Points index,
            // and a column count of zero makes this division throw.
            int colWidth = rimSizeF.Width / colCount;
            int colOffset = colWidth / 2;
            for (int j = 0; j < colCount; j++)
            {
                int pointX = rimSizeF.X + j * colWidth + colOffset;
                g.DrawLine(penScale, pointX, rimSizeF.Y + rimSizeF.Height + 2, pointX, rimSizeF.Y + rimSizeF.Height);
                if (IsDisplayline)
                {
                    g.DrawLine(penXX, pointX, rimSizeF.Y + rimSizeF.Height, pointX, rimSizeF.Y - rimSizeF.Height / 40);
                }
            }

            //数据点
            for (int i = 0; i < rowCount; i++)
            {
                Point port = new Point(0, 0);
                Point porty = new Point(0, 0);

                var row = ChartRowCollection[i];
                Color geColor = row.Color;
                float lineWidth = ZlineWidth;
                legendItems.Add(drawBrush.Color);

                for (int j = 0; j < colCount; j++)
                {
                    int pointX = rimSizeF.X + j * colWidth + colOffset;
                    ChartPoint chartPoint = (ChartPoint)row.Points[j];
                    // The value is truncated to an int before scaling, so 7.9 is plotted at 7. The
                    // maximum is truncated too, so a maximum below 1 divides by zero.
                    int pointY = (int)chartPoint.Value;
                    // Example: height 200, value 30, maximum 60 gives 100 px above the X axis;
                    // line 136 then flips this into screen Y.
                    pointY = (int)(rimSizeF.Height * ((decimal)pointY / (int)pieLineWidth));
                    pointY = rimSizeF.Y + rimSizeF.Height - pointY;

                    // port.X is still 0 only for the first point of a row, so porty starts on that
                    // point and the first line has zero length. After that, porty holds the
                    // previous point, so each segment joins two neighbouring points.
                    if (port.X == 0)
                    {
                        porty.X = pointX;
                        porty.Y = pointY;
                    }
                    port.X = pointX;
                    port.Y = pointY;

                    //画点
                    g.FillEllipse(new SolidBrush(geColor), port.X - ZlineRadius, port.Y - ZlineRadius, ZlineRadius * 2, ZlineRadius * 2);

                    //连线
                    if (this.ChartType == Oblelor.Components.ChartType.Zline)
                    {
                        g.DrawLine(new Pen(geColor, lineWidth), port, porty);
                    }

                    //显示数值
                    if (IsDisplayValue)
                    {
                        SizeF pointSize = g.MeasureString(chartPoint.Value.ToString(), FontTopDes);
                        drawBrush = new SolidBrush(FontTopColor);
                        g.DrawString(chartPoint.Value.ToString(), FontTopDes, drawBrush, pointX + ZlineRadius, pointY - pointSize.Width / 4f);
                    }

                    //显示X轴名称
                    if (displayLineEnabled)
                    {
                        // Category labels are redrawn at the same spot for every row, so the last
                        // row's names are the ones that stay visible.
                        string label = (string)chartPoint.Name;
                        SizeF labelSize = g.MeasureString(label, FontXYDes);
                        int labelX = Convert.ToInt32(pointX - labelSize.Width / 2f);
                        g.DrawString(label, FontXYDes, new SolidBrush(FontXYColor), labelX, rimSizeF.Y + rimSizeF.Height + 5);
                    }

                    porty.X = port.X;
                    porty.Y = port.Y;
                }
            }

            //图例
            if (displayValueEnabled)
            {
                SizeF legendSize = g.MeasureString("", FontRightDes);
                int legendHeight = (int)legendSize.Height + 3;
                // The legend block is centred vertically on one sixteenth of the outer height, so
                // with many rows it can start above the top of the image.
                int legendY = maxRimSizeF.Top + maxRimSizeF.Height / 16 - legendItems.Count * legendHeight / 2;
                for (int i = 0; i < rowCount; i++)
                {
                    var row = ChartRowCollection[i];
                    string rowName = (string)row.Name;
                    g.FillRectangle(new SolidBrush(row.Color), maxRimSizeF.X + maxRimSizeF.Width - maxRimSizeF.Width / 8, legendY, 18, legendHeight - 2);
                    g.DrawString(rowName, FontRightDes, new SolidBrush(FontRightColor), maxRimSizeF.X + maxRimSizeF.Width - maxRimSizeF.Width / 8 + 20, legendY);
                    legendY += legendHeight;
                }
            }

            return image;
        }
    }
}
