/*
 * Draws temperature and humidity against time into a fixed layout: a plot rectangle inset from the
 * bounds, a temperature scale on the left and a 0 to 100 %RH scale on the right. Points are kept
 * in a list. AddPoint appends one point, dropping the oldest when MaxPoints is exceeded, and
 * SetPoints replaces the whole list. Both repaint through Invalidate. OnPaint and outside callers
 * share Draw, which converts temperatures to °F when IsCelsius is false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ELUSBRTGraphControl
{
    /// <summary>
    /// One point of the graph: temperature in °C and relative humidity at a time.
    /// </summary>
    public struct GraphPoint
    {
        public DateTime Time;
        public float Temperature;
        public float Humidity;

        public GraphPoint(DateTime time, float temperature, float humidity)
        {
            Time = time;
            Temperature = temperature;
            Humidity = humidity;
        }
    }

    /// <summary>
    /// Double-buffered graph of temperature (left axis) and humidity (right axis) against time:
    /// the last MaxPoints points of a rolling series, or the whole series when MaxPoints is 0.
    /// </summary>
    public class GraphControl : Control
    {
        private readonly List<GraphPoint> m_listPoints = new List<GraphPoint>();
        /// <summary>
        /// 0 means no limit on the number of points.
        /// </summary>
        private int m_nMaxPoints;
        private bool m_bIsCelsius = true;

        public GraphControl()
        {
            // Painting only in OnPaint with double buffering avoids flicker, and ResizeRedraw
            // repaints the whole control on every resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        public int MaxPoints
        {
            get { return m_nMaxPoints; }
            set { m_nMaxPoints = value; }
        }

        public bool IsCelsius
        {
            get { return m_bIsCelsius; }
            set { m_bIsCelsius = value; Invalidate(); }
        }

        public void AddPoint(GraphPoint point)
        {
            m_listPoints.Add(point);
            // At most one point is dropped per call, always the oldest.
            if (m_nMaxPoints > 0 && m_listPoints.Count > m_nMaxPoints)
                m_listPoints.RemoveAt(0);
            Invalidate();
        }

        public void SetPoints(IEnumerable<GraphPoint> points)
        {
            m_listPoints.Clear();
            // The new list is not cut to MaxPoints.
            m_listPoints.AddRange(points);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// Draws the graph into the bounds; the print library draws it on a page this way.
        /// </summary>
        public void Draw(Graphics g, Rectangle bounds)
        {
            // 50 pixels on each side hold the axis labels and 35 below hold the times; e.g. bounds
            // 400x300 at 0,0 give a plot at 50,10 of 300x255.
            Rectangle plot = new Rectangle(bounds.Left + 50, bounds.Top + 10, bounds.Width - 100, bounds.Height - 45);
            // Bounds too small for the margins draw nothing.
            if (plot.Width <= 0 || plot.Height <= 0)
                return;

            // The axis range is fixed: -10 to 60 °C, or its °F equivalent of 14 to 140.
            float minTemp = m_bIsCelsius ? -10 : 14, maxTemp = m_bIsCelsius ? 60 : 140;
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f))
            using (Pen gridPen = new Pen(Color.LightGray))
            using (Pen tempPen = new Pen(Color.Red, 2f))
            using (Pen humPen = new Pen(Color.Blue, 2f))
            {
                g.DrawRectangle(Pens.Black, plot);
                for (int i = 0; i <= 5; i++)
                {
                    // Six grid lines, the plot height split into five steps.
                    float y = plot.Bottom - i * plot.Height / 5f;
                    g.DrawLine(gridPen, plot.Left, y, plot.Right, y);
                    // Temperature labels step by 14 °C (-10, 4, 18 ...) or by 25.2 °F shown
                    // rounded; humidity labels step by 20.
                    g.DrawString((minTemp + i * (maxTemp - minTemp) / 5).ToString("0", CultureInfo.InvariantCulture), font, Brushes.Red, bounds.Left + 5, y - 6);
                    g.DrawString((i * 20).ToString(CultureInfo.InvariantCulture), font, Brushes.Blue, plot.Right + 5, y - 6);
                }
                g.DrawString(m_bIsCelsius ? "°C" : "°F", font, Brushes.Red, bounds.Left + 5, bounds.Bottom - 30);
                g.DrawString("%RH", font, Brushes.Blue, plot.Right + 5, bounds.Bottom - 30);

                if (m_listPoints.Count == 0)
                    return;

                DateTime start = m_listPoints[0].Time, end = m_listPoints[m_listPoints.Count - 1].Time;
                // At least one second, so a single point or equal times never divide by zero.
                double span = Math.Max((end - start).TotalSeconds, 1);
                g.DrawString(start.ToString("HH:mm:ss", CultureInfo.InvariantCulture), font, Brushes.Black, plot.Left, plot.Bottom + 3);
                g.DrawString(end.ToString("HH:mm:ss", CultureInfo.InvariantCulture), font, Brushes.Black, plot.Right - 40, plot.Bottom + 3);

                PointF[] temps = new PointF[m_listPoints.Count], hums = new PointF[m_listPoints.Count];
                for (int i = 0; i < m_listPoints.Count; i++)
                {
                    GraphPoint p = m_listPoints[i];
                    // x is the point's time since the first point, as a share of the whole span;
                    // e.g. 30 s into a 120 s span on a 300-pixel plot lands 75 pixels in.
                    float x = plot.Left + (float)((p.Time - start).TotalSeconds / span * plot.Width);
                    float temp = m_bIsCelsius ? p.Temperature : 9f * p.Temperature / 5f + 32;
                    temps[i] = new PointF(x, ToY(plot, temp, minTemp, maxTemp));
                    hums[i] = new PointF(x, ToY(plot, p.Humidity, 0, 100));
                }
                // DrawLines needs at least two points, so a single reading is shown as two dots.
                if (temps.Length == 1)
                {
                    g.FillEllipse(Brushes.Red, temps[0].X - 2, temps[0].Y - 2, 4, 4);
                    g.FillEllipse(Brushes.Blue, hums[0].X - 2, hums[0].Y - 2, 4, 4);
                }
                else
                {
                    g.DrawLines(tempPen, temps);
                    g.DrawLines(humPen, hums);
                }
            }
        }

        private static float ToY(Rectangle plot, float value, float min, float max)
        {
            // Values outside the range are pinned to the edge; e.g. 25 °C on -10..60 with height
            // 255 sits 127.5 pixels above the bottom.
            value = Math.Max(min, Math.Min(max, value));
            return plot.Bottom - (value - min) / (max - min) * plot.Height;
        }
    }
}
