using System;
using System.Drawing;
using System.Web.UI;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Web.UI.WebControls;

namespace Oblelor.Components
{
	public partial class ChartReport : System.Web.UI.WebControls.WebControl
	{
		private System.Drawing.Bitmap RenderChartBitmap()
		{
			Bitmap image;
			Graphics g;
			
			//规定图像大小
			Rectangle re;

			//柱状的宽度，表格旁边的间隔
			int iColumnWidth=0;
			int iWidthInternal=0;
			int iSingleWidth=0;

			int rowCount;
			int leftSpace=20;
			int rightSpace=40;
			int topSpace=20;
			int bottomSpace=20;

			ArrayList colorList;

			//图像的背景
			Rectangle redr;

			//给图填充颜色
			SolidBrush shDraw;

			Pen pen;
			AdjustableArrowCap aCap;

			float gridCount;
			int gridTop;
			int gridY;
			int gridValue;

			SizeF sizeMaxValue;

			Pen lup;
			Pen lup1;
			Brush lupBru;

			SizeF sizeUnit;
			SizeF sizeTitle;
			SizeF sizeText;

			ChartPoint point;
			int columnX;
			float columnTop;
			float value;
			Rectangle columnRect;
			Color borderColor;
			float borderWidth;

			//放文字的处理
			SizeF sizeValue;
			SizeF SizePosition;
			string pointText;
			int textCenter;
			int textX;
			int legendHeight;
			int legendY;
			string Temp;

			image=new Bitmap((int)this.Width.Value,(int)this.Height.Value);
			g=Graphics.FromImage(image);
			g.Clear(this.BackColor);

			// Outer frame sits 20 px in from the left and 15 px from the top, and is 50 px smaller
			// than the control in each dimension.
			re=new Rectangle(20,15,(int)this.Width.Value-50,(int)this.Height.Value-50);

			rowCount=this.ChartRowCollection.Count;
			if(rowCount<=0)
			{
				// With no series only the blank bitmap filled with BackColor is returned, with no
				// axes, grid or title.
				return image;
			}

			if(displayValueEnabled==true)
			{
				// Reserves about an eighth of the control width on the right for the legend drawn
				// at the end.
				rightSpace=(int)this.Width.Value/8+5;
			}

			colorList=new ArrayList();

			// redr is the plot area: the outer frame shrunk by the side spacings. Axes, grid and
			// columns are all placed relative to it.
			redr=re;
			redr.X+=leftSpace;
			redr.Y+=topSpace;
			redr.Width-=leftSpace+rightSpace;
			redr.Height-=topSpace+bottomSpace;

			//填充背景颜色
			shDraw=new SolidBrush(DrawBackColor);
			g.FillRectangle(shDraw,redr);
			g.SmoothingMode=SmoothingMode.AntiAlias;

			//创建笔的实例
			lup=new Pen(LineXYColor,LineXYWidth);
			//设置特定样式的线帽
			aCap=new AdjustableArrowCap(LineXYWidth+2f,LineXYWidth+2f,true);
			//设置线的终点采用指定的 System.Drawing.Drawing2D.CustomLineCap。
			lup.EndCap=LineCap.Custom;
			//设置自定义的笔尖
			lup.CustomEndCap=aCap;

			//画横线
			g.DrawLine(lup,redr.X-redr.Width/20,redr.Y+redr.Height,redr.X+redr.Width+redr.Width/20,redr.Y+redr.Height);
			//画竖线
			g.DrawLine(lup,redr.X,redr.Y+redr.Height+redr.Height/20,redr.X,redr.Y-redr.Height/20);

			// The largest row value is the full-height scale. A column of that value reaches
			// redr.Y.
			pieLineWidth=GetMaximumRowValue();

			//画表格的格子
			gridCount=10f;
			// Below 10 the grid uses one step per unit, e.g. a maximum of 6 gives 6 grid lines.
			if(pieLineWidth<10f)
			{
				gridCount=pieLineWidth;
			}

			gridTop=redr.Y;
			sizeMaxValue=g.MeasureString(pieLineWidth.ToString(),FontXYDes);

			//制作一个笔的实例
			lup1=new Pen(LineXXColor,LineXXWidth);
			//设置起点的笔样式
			lup1.DashStyle=LineXXDashStyle;
			pen=new Pen(LineXYColor,LineXYWidth);

			for(int gridIndex=0;gridIndex<(int)gridCount;gridIndex++)
			{
				// Integer step with line 0 at the top, e.g. height 300 and 10 lines gives 30 px
				// spacing.
				gridY=gridTop+gridIndex*(redr.Height/(int)gridCount);
				g.DrawLine(pen,redr.X-2,gridY,redr.X,gridY);

				if(IsDisplayline==true)
				{
					g.DrawLine(lup1,redr.X,gridY,redr.X+redr.Width,gridY);
				}

				lupBru=new SolidBrush(FontXYColor);

				//写到竖线明细
				if(displayFlag==true)
				{
					// Labels count down from the maximum, e.g. maximum 50 and 10 lines gives 50,
					// 45, 40… and index 2 reads 40.
					gridValue=Convert.ToInt32((int)(pieLineWidth-pieLineWidth/gridCount*gridIndex));
					g.DrawString(gridValue.ToString(),FontXYDes,lupBru,redr.X-sizeMaxValue.Width,gridY-sizeMaxValue.Height/2f);
				}
			}

			g.DrawString(kmsq1VAyxQMbSDwUqF(s(ProcessMemory.ProcessMemoryPatcher.ReadResourceString(10504), 1487847931)),FontXYDes,new SolidBrush(FontXYColor),redr.X-sizeMaxValue.Width,redr.Y+redr.Height+5);

			//YYSTRING 单位
			sizeUnit=g.MeasureString(UnitYString,UnitXYFont);
			g.DrawString(UnitYString,UnitXYFont,new SolidBrush(UnitXYColor),redr.X-sizeUnit.Width,redr.Y+redr.Height-sizeUnit.Height*1.2f);

			//XXSTRING 单位
			g.DrawString(UnitXString,UnitXYFont,new SolidBrush(UnitXYColor),redr.X,redr.Y+redr.Height+sizeUnit.Height*0.2f);

			sizeTitle=g.MeasureString(ChartString,ChartFont);
			g.DrawString(ChartString,ChartFont,new SolidBrush(ChartColor),redr.X+redr.Width/2-sizeTitle.Width/2f,redr.Y+redr.Height+5+sizeTitle.Height*1.5f);

			//右边单位
			sizeText=g.MeasureString(chartText,UnitXYFont);
			g.DrawString(chartText,UnitXYFont,new SolidBrush(UnitXYColor),redr.X+redr.Width-sizeText.Width+80f,redr.Y+redr.Height+5+(int)(sizeText.Height*2.5));

			// Each category gets an equal slot sized from the first row's point count, e.g. width
			// 600 and 6 points gives 100 px.
			iWidthInternal=Convert.ToInt32(redr.Width/GetFirstRowLength());
			iColumnWidth=iWidthInternal-ColumnPadding;
			// The slot minus padding is split evenly between series, e.g. (100 - 20) / 4 rows
			// gives 20 px per column.
			iSingleWidth=iColumnWidth/rowCount;

			//保存颜色
			for(int i=0;i<rowCount;i++)
			{
				colorList.Add(this.ChartRowCollection[i].Color);
			}

			//把柱状图画到图像里面去
			for(int rowIndex=0;rowIndex<rowCount;rowIndex++)
			{
				for(int pointIndex=0;pointIndex<this.ChartRowCollection[rowIndex].ChartPoints.Count;pointIndex++)
				{
					point=(ChartPoint)this.ChartRowCollection[rowIndex].ChartPoints[pointIndex];

					//起始位置
					columnX=redr.X+ColumnPadding+iWidthInternal*pointIndex+iSingleWidth*rowIndex;
					//高度
					columnTop=point.Value;
					// Scales to plot height, then flips, because GDI+ y grows downward. For
					// example, value 25 with maximum 50 and height 300 gives a column 150 px tall.
					columnTop=(float)(redr.Height*(columnTop/pieLineWidth));
					columnTop=redr.Y+redr.Height-columnTop;

					columnRect=new Rectangle(columnX,(int)columnTop,iSingleWidth,redr.Y+redr.Height-(int)columnTop);

					//柱状图的颜色
					shDraw.Color=(Color)colorList[rowIndex];
					g.FillRectangle(shDraw,columnRect);

					borderColor=this.ChartRowCollection[rowIndex].BorderColor;
					borderWidth=this.ChartRowCollection[rowIndex].BorderWidth;
					g.DrawRectangle(new Pen(borderColor,borderWidth),columnRect);

					if(IsDisplayValue==true)
					{
						value=point.Value;
						sizeValue=g.MeasureString(value.ToString(),FontTopDes);
						shDraw=new SolidBrush(FontTopColor);
						value=point.Value;
						g.DrawString(value.ToString(),FontTopDes,shDraw,(float)(columnX+iSingleWidth/2-sizeValue.Width/2f),(float)(columnTop-sizeValue.Height));
					}

					if(displayLineEnabled==true)
					{
						pointText=point.Text;
						// The category label is centred under the whole group of columns, not
						// under one column.
						textCenter=redr.X+iWidthInternal*pointIndex+ColumnPadding+iSingleWidth*rowCount/2;
						SizePosition=g.MeasureString(pointText,FontXYDes);
						textX=textCenter-(int)(SizePosition.Width/2f);
						g.DrawString(pointText,FontXYDes,new SolidBrush(FontXYColor),textX,redr.Y+redr.Height+5);
					}
				}
			}

			if(displayValueEnabled==true)
			{
				SizePosition=g.MeasureString(kmsq1VAyxQMbSDwUqF(s(ProcessMemory.ProcessMemoryPatcher.ReadResourceString(10460), 271234444)),FontRightDes);
				legendHeight=(int)SizePosition.Height+3;
				// The legend block is centred vertically around a point one sixteenth of the frame
				// height below its top.
				legendY=re.Top+re.Height/16-colorList.Count*legendHeight/2;

				for(int i=0;i<colorList.Count;i++)
				{
					Temp=this.ChartRowCollection[i].Text;
					g.FillRectangle(new SolidBrush((Color)colorList[i]),re.X+re.Width-re.Width/8,legendY,18,legendHeight-2);
					g.DrawString(Temp,FontRightDes,new SolidBrush(FontRightColor),re.X+re.Width-re.Width/8+20,legendY);
					legendY+=legendHeight;
				}
			}

			return image;
		}
	}

}
