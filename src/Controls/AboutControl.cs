using System.Drawing;
using System.Windows.Forms;

namespace OutlookSyncback.Controls
{
    /// <summary>
    /// The About page: product name, version and company.
    /// </summary>
    public class AboutControl : UserControl
    {
        public AboutControl()
        {
            BackColor = SystemColors.Info;
            Padding = new Padding(24);
            Controls.Add(NewLabel("Company: " + Application.CompanyName, FontStyle.Regular));
            Controls.Add(NewLabel("Version: " + Application.ProductVersion, FontStyle.Regular));
            Controls.Add(NewLabel(Application.ProductName, FontStyle.Bold));
        }

        private static Label NewLabel(string text, FontStyle style)
        {
            return new Label
            {
                Dock = DockStyle.Top,
                Font = new Font("Microsoft Sans Serif", 8.25F, style, GraphicsUnit.Point, ((byte)(204))),
                Padding = new Padding(6),
                Height = 28,
                Text = text
            };
        }
    }
}
