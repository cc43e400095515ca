/*
 * A fixed-size window centred on the form passed in as its owner, with two text lines above a
 * marquee bar that moves without any updates; SetCaption and SetDescription replace those texts
 * while it is open.
 */
using DevExpress.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace NASA.PROCNASA.Controls
{
    /// <summary>
    /// A small loading window over a form, with a caption, a description and a moving bar.
    /// </summary>
    public class CTRL_LoadingSplash : Form
    {
        public enum eLoadingType
        {
            SpinningAndClock
        }

        private readonly Label caption = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label description = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter };

        public CTRL_LoadingSplash(Form form, eLoadingType loadingType, HorzAlignment alignment)
        {
            Owner = form;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // With no control box the user gets no close button, so only code can close the
            // window.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 80);
            // Docking is laid out from the last added control back, so caption, added last, takes
            // the top, description sits below it, and the bar holds the bottom.
            Controls.Add(new ProgressBar { Dock = DockStyle.Bottom, Style = ProgressBarStyle.Marquee });
            Controls.Add(description);
            Controls.Add(caption);
        }

        public void SetCaption(string caption)
        {
            this.caption.Text = caption;
        }

        public void SetDescription(string description)
        {
            this.description.Text = description;
        }
    }
}
