using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace OutlookSyncback.Controls
{
    /// <summary>
    /// A ring of circles whose leading ones turn one step every AnimationSpeed milliseconds.
    /// </summary>
    public class ProgressIndicator : Control
    {
        private readonly Timer _timer = new Timer();
        private int _numberOfCircles = 8;
        private int _numberOfVisibleCircles = 8;
        private float _circleSize = 1F;
        private Color _circleColor = Color.Black;
        private int _position;

        public ProgressIndicator()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            _timer.Interval = 100;
            _timer.Tick += delegate
            {
                _position = (_position + 1) % _numberOfCircles;
                Invalidate();
            };
        }

        public int AnimationSpeed
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        /// <summary>
        /// True starts the animation, false stops it.
        /// </summary>
        public bool AutoStart
        {
            get { return _timer.Enabled; }
            set { _timer.Enabled = value; }
        }

        public Color CircleColor
        {
            get { return _circleColor; }
            set { _circleColor = value; Invalidate(); }
        }

        /// <summary>
        /// Each circle's diameter relative to its share of the ring.
        /// </summary>
        public float CircleSize
        {
            get { return _circleSize; }
            set { _circleSize = value; Invalidate(); }
        }

        public int NumberOfCircles
        {
            get { return _numberOfCircles; }
            set { _numberOfCircles = value; Invalidate(); }
        }

        public int NumberOfVisibleCircles
        {
            get { return _numberOfVisibleCircles; }
            set { _numberOfVisibleCircles = value; Invalidate(); }
        }

        public float Percentage { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            float outer = Math.Min(ClientSize.Width, ClientSize.Height) / 2F;
            // The ring's radius leaves room for half a circle outside it.
            float share = (float)(2 * Math.PI / _numberOfCircles);
            float radius = outer / (1 + _circleSize * share / 2);
            float diameter = _circleSize * share * radius;
            for (int i = 0; i < _numberOfVisibleCircles; i++)
            {
                // The leading circle is the brightest; the trail fades behind it.
                double angle = (_position - i) * share;
                int alpha = 255 * (_numberOfVisibleCircles - i) / _numberOfVisibleCircles;
                using (var brush = new SolidBrush(Color.FromArgb(alpha, _circleColor)))
                {
                    e.Graphics.FillEllipse(brush,
                        outer + radius * (float)Math.Cos(angle) - diameter / 2,
                        outer + radius * (float)Math.Sin(angle) - diameter / 2,
                        diameter, diameter);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
