/*
 * Draws a scrolling line chart of recent values over a read-only picture editor. PutValue shifts a
 * fixed-length history so the newest value sits at index 0, then requests a repaint. The Paint
 * handler draws a dashed grid, a dashed reference line at MaxDiagramValue and the history as a
 * polyline running right to left. CreateTools builds the pens from the current ColorSchemeStruct,
 * and assigning ColorScheme rebuilds them. Length resizes the history and keeps its newest
 * entries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NLog;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls
{
    public class MonitorControl : XtraUserControl
    {
        public struct ColorSchemeStruct
        {
            public Color BackColor;
            public Color CellColor;
            public Color MaxLineColor;
            public Color GraphLineColor;
            public Color GraphGradientColor1;
            public Color GraphGradientColor2;

            public static ColorSchemeStruct WhiteGreenScheme
            {
                get
                {
                    return new ColorSchemeStruct
                        {
                            BackColor = Color.FromArgb(255, 255, 255, 255),
                            CellColor = Color.FromArgb(100, 220, 220, 220),
                            MaxLineColor = Color.FromArgb(200, 50, 140, 30),
                            GraphLineColor = Color.FromArgb(170, 50, 150, 50),
                            GraphGradientColor1 = Color.FromArgb(130, 100, 240, 100),
                            GraphGradientColor2 = Color.FromArgb(180, 100, 240, 100)
                        };
                }
            }

            public static ColorSchemeStruct WhiteBlueScheme
            {
                get
                {
                    return new ColorSchemeStruct
                                         {
                                             BackColor = Color.FromArgb(255, 255, 255, 255),
                                             CellColor = Color.FromArgb(100, 220, 220, 220),
                                             MaxLineColor = Color.FromArgb(200, 20, 150, 225),
                                             GraphLineColor = Color.FromArgb(200, 20, 150, 225),
                                             GraphGradientColor1 = Color.FromArgb(130, 0, 120, 250),
                                             GraphGradientColor2 = Color.FromArgb(180, 0, 120, 250)
                                         };
                }
            }
        }

        #region Fields

        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// CreateTools fills these from ColorScheme, and the Paint handler draws nothing while the
        /// background brush, the cell pen or the graph pen is null.
        /// </summary>
        private SolidBrush _backBrush = null;
        private Pen _cellPen = null;
        private Pen _graphPen = null;
        private Pen _linePen = null;
        private Brush _graphBrush = null;

        /// <summary>
        /// Sample history, newest first; its length always equals _length.
        /// </summary>
        private double[] _values;

        private const int CELL_LENGHT = 50;
        private const int CELL_HEIGHT = 20;

        /// <summary>
        /// Counts PutValue calls; taken modulo CELL_LENGHT, it moves the vertical grid one pixel
        /// left per sample so the grid scrolls with the graph.
        /// </summary>
        private long _cellIndex = 0L;

        private int _length = 2500;

        private ColorSchemeStruct _colorScheme;

        private IContainer components;
        private PictureEdit pictureEdit1;

        #endregion

        #region Properties

        /// <summary>
        /// Values outside 2 to 1000 are ignored without error. A valid value reallocates the
        /// history and copies its leading entries, so shrinking from 500 to 200 keeps the 200
        /// newest samples, while growing pads the oldest end with zeros.
        /// </summary>
        public int Length
        {
            get { return _length; }
            set
            {
                if (value < 2 || value > 1000)
                    return;

                _length = value;

                double[] oldValues = _values;
                _values = new double[_length];
                Array.Copy(oldValues, 0, _values, 0, Math.Min(oldValues.Length, _values.Length));
            }
        }
        /// <summary>
        /// The vertical scale never drops below this value, and the dashed reference line is drawn
        /// at it.
        /// </summary>
        public int MaxDiagramValue { get; set; }

        public ColorSchemeStruct ColorScheme
        {
            get { return _colorScheme; }
            // The pens are rebuilt at once, but the chart shows them only on its next repaint.
            set
            {
                _colorScheme = value;

                DisposeTools();
                CreateTools();
            }
        }

        #endregion

        /// <summary>
        /// CreateTools reads ColorScheme, so the scheme is set first, and the Paint handler is
        /// attached only after the tools exist.
        /// </summary>
        public MonitorControl()
        {
            InitializeComponent();

            MaxDiagramValue = 100;

            _values = new double[_length];
            _colorScheme = ColorSchemeStruct.WhiteGreenScheme;

            CreateTools();

            pictureEdit1.Paint += new PaintEventHandler(PictureBoxPaint);
            pictureEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
        }

        #region Support functions

        protected override void Dispose(bool disposing)
        {
            DisposeTools();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void CreateTools()
        {
            _backBrush = new SolidBrush(ColorScheme.BackColor);
            _cellPen = new Pen(ColorScheme.CellColor) { DashStyle = DashStyle.Dash };
            _linePen = new Pen(ColorScheme.MaxLineColor) { DashStyle = DashStyle.Dash };
            _graphPen = new Pen(ColorScheme.GraphLineColor) { DashStyle = DashStyle.Solid };
        }

        private void DisposeTools()
        {
            if (_backBrush != null)
            {
                _backBrush.Dispose();
                _backBrush = null;
            }

            if (_cellPen != null)
            {
                _cellPen.Dispose();
                _cellPen = null;
            }

            if (_graphPen != null)
            {
                _graphPen.Dispose();
                _graphPen = null;
            }

            if (_graphBrush != null)
            {
                _graphBrush.Dispose();
                _graphBrush = null;
            }
        }

        /// <summary>
        /// Coordinates are pixels with y growing downward, so each value is flipped as height - 1 -
        /// scaled value. Any exception while drawing is logged at Debug level and ends the frame
        /// where it stood.
        /// </summary>
        private void PictureBoxPaint(object sender, PaintEventArgs e)
        {
            if (_backBrush == null || _cellPen == null || _graphPen == null)
                return;

            try
            {
                Graphics graphics = e.Graphics;

                int width = pictureEdit1.Width;
                int height = pictureEdit1.Height;

                // Grid.
                for (int i = 0; i <= width / CELL_LENGHT; i++)
                {
                    // Example: with width 332 and _cellIndex 7, lines fall at x = 325, 275, 225
                    // and so on, wrapping every 50 samples.
                    float position = width - (float) (_cellIndex % CELL_LENGHT + i * CELL_LENGHT);
                    graphics.DrawLine(_cellPen, position, 0, position, height);
                }

                for (int i = 0; i <= height / CELL_HEIGHT; i++)
                {
                    float position = height - (float) (i * CELL_HEIGHT);
                    graphics.DrawLine(_cellPen, 0, position, width, position);
                }

                //Checking scalable Diagram.
                double maxScale = MaxDiagramValue;
                // Only the first width entries, one per pixel column, are visible. The scale grows
                // to their largest value so that peaks above MaxDiagramValue stay inside the
                // frame.
                for (int i = 0; i < width; i++)
                {
                    maxScale = Math.Max(maxScale, _values[i]);
                }

                // Drawing max line.
                float maxLine = height - 1 - (float) (MaxDiagramValue*(height - 1)/maxScale);
                // Example: height 94, MaxDiagramValue 100 and a visible peak of 200 give maxScale
                // 200, so the line sits at 93 - 46.5 = 46.5, halfway up; with no peak above 100 it
                // sits at y = 0.
                graphics.DrawLine(_linePen, 0, maxLine, width, maxLine);

                // Graph.
                PointF[] graphPoints = new PointF[width];
                for (int i = 0; i < width; i++)
                {
                    // Sample i goes to x = width - i, so the newest is at the right edge; with
                    // maxScale 200 and height 94, a value of 50 lands at y = 93 - 23.25 = 69.75.
                    graphPoints[i] = new PointF(width - i, height - 1 - (float) (_values[i]*(height - 1)/maxScale));
                }

                PointF[] vertices = new PointF[width + 2];
                Array.Copy(graphPoints, 0, vertices, 1, graphPoints.Length);

                vertices[0] = new PointF(width, height);
                vertices[width + 1] = new PointF(0, height);

                graphics.DrawLines(_graphPen, graphPoints);
            }
            catch (Exception exception)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_monitorcontrolpicturebox, exception.Message, exception.StackTrace);
            }
        }

        #endregion

        #region Interface functions

        /// <summary>
        /// Allocates a new array instead of shifting in place. The oldest sample is dropped, the
        /// rest move up one index and value takes index 0, so with Length 3, [5, 4, 3] becomes [6,
        /// 5, 4].
        /// </summary>
        public void PutValue(double value)
        {
            double[] oldValues = _values;
            _values = new double[_length];

            Array.Copy(oldValues, 0, _values, 1, _length - 1);
            _values[0] = value;

            _cellIndex++;

            pictureEdit1.Invalidate();
        }

        #endregion

        #region Component initialization

        /// <summary>
        /// The editor is read-only, takes no focus and shows no menu, and its blank NullText leaves
        /// the surface empty for the Paint handler.
        /// </summary>
        private void InitializeComponent()
        {
            pictureEdit1 = new PictureEdit();
            ((ISupportInitialize)pictureEdit1.Properties).BeginInit();
            SuspendLayout();

            pictureEdit1.Dock = DockStyle.Fill;
            pictureEdit1.Location = new Point(0, 0);
            pictureEdit1.Name = "pictureEdit1";
            pictureEdit1.Properties.AllowFocused = false;
            pictureEdit1.Properties.NullText = " ";
            pictureEdit1.Properties.ReadOnly = true;
            pictureEdit1.Properties.ShowMenu = false;
            pictureEdit1.Size = new Size(332, 94);
            pictureEdit1.TabIndex = 0;

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(pictureEdit1);
            Name = "MonitorControl";
            Size = new Size(332, 94);

            ((ISupportInitialize)pictureEdit1.Properties).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
