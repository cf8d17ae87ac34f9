using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Oblelor.Components
{
    /// <summary>
    /// One data series of a ChartReport: its points, colour, border and legend text. Not in the
    /// repository; written from how ChartReport uses it. Serializable because ChartReport keeps its
    /// rows in ViewState.
    /// </summary>
    [Serializable]
    public class ChartRow
    {
        private ChartPointCollection points = new ChartPointCollection();
        private Color color = Color.SteelBlue;
        private Color borderColor = Color.Black;
        private float borderWidth = 1f;
        private string text = string.Empty;

        public ChartRow()
        {
        }

        public ChartRow(string text, Color color)
        {
            this.text = text;
            this.color = color;
        }

        public string Text { get { return text; } set { text = value; } }

        public Color Color { get { return color; } set { color = value; } }

        public Color BorderColor { get { return borderColor; } set { borderColor = value; } }
        public float BorderWidth { get { return borderWidth; } set { borderWidth = value; } }

        public ChartPointCollection ChartPoints { get { return points; } }

        /// <summary>The points' values as text, in point order.</summary>
        public List<string> Values
        {
            get
            {
                List<string> values = new List<string>();
                foreach (ChartPoint point in points)
                {
                    values.Add(point.Value.ToString());
                }
                return values;
            }
        }
    }

    /// <summary>The rows of a ChartReport (not in the repository; see ChartRow).</summary>
    [Serializable]
    public class ChartRowCollection : CollectionBase
    {
        public ChartRow this[int index]
        {
            get { return (ChartRow)List[index]; }
        }

        public int Add(ChartRow row)
        {
            return List.Add(row);
        }
    }

    /// <summary>One value of a ChartRow with its category text (not in the repository; see ChartRow).</summary>
    [Serializable]
    public class ChartPoint
    {
        private string text = string.Empty;
        private float value;

        public ChartPoint()
        {
        }

        public ChartPoint(string text, float value)
        {
            this.text = text;
            this.value = value;
        }

        public string Text { get { return text; } set { text = value; } }

        public float Value { get { return value; } set { this.value = value; } }
    }

    /// <summary>The points of a ChartRow (not in the repository; see ChartRow).</summary>
    [Serializable]
    public class ChartPointCollection : CollectionBase
    {
        public ChartPoint this[int index]
        {
            get { return (ChartPoint)List[index]; }
        }

        public int Add(ChartPoint point)
        {
            return List.Add(point);
        }
    }
}
