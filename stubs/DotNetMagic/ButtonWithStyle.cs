// Stand-in for DotNetMagic's ButtonWithStyle (Crownwood.DotNetMagic), which no registry serves
// here: a Windows Forms button that can stay drawn pressed, with its text under or beside the image.
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
    public enum VisualStyle
    {
        Office2007Blue,
        IDE2005
    }

    public enum TextEdge
    {
        Bottom,
        Right
    }

    public enum ButtonStyle
    {
        ToolBarButton
    }
}

namespace Crownwood.DotNetMagic.Controls
{
    public class ButtonWithStyle : Button
    {
        private bool _pushed;
        private TextEdge _textEdge;

        public VisualStyle Style { get; set; }
        public ButtonStyle ButtonStyle { get; set; }
        public bool AlwaysDrawBorder { get; set; }

        /// <summary>
        /// While true the button is drawn pressed.
        /// </summary>
        public bool Pushed
        {
            get { return _pushed; }
            set
            {
                _pushed = value;
                Invalidate();
            }
        }

        public TextEdge TextEdge
        {
            get { return _textEdge; }
            set
            {
                _textEdge = value;
                TextImageRelation = value == TextEdge.Bottom ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_pushed)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
            }
        }
    }
}
