using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELUSBRT
{
    /// <summary>
    /// Switches the Real Time tab between the Simple View (current values and the rolling graph)
    /// and the Detailed View (graph of the whole session).
    /// </summary>
    public class ToggleTabControl : Panel
    {
        public readonly Panel SimpleViewPage = new Panel();
        public readonly Panel DetailedViewPage = new Panel();
        public event EventHandler SimpleViewSelected;
        public event EventHandler DetailedViewSelected;

        public ToggleTabControl()
        {
            Panel panelButtons = new Panel();
            panelButtons.Dock = DockStyle.Top;
            panelButtons.Height = 32;
            panelButtons.Controls.Add(CreateButton("Simple View", 4, new EventHandler(SimpleViewSelected_Click)));
            panelButtons.Controls.Add(CreateButton("Detailed View", 110, new EventHandler(DetailedViewSelected_Click)));

            SimpleViewPage.Dock = DockStyle.Fill;
            DetailedViewPage.Dock = DockStyle.Fill;
            DetailedViewPage.Visible = false;
            Controls.Add(SimpleViewPage);
            Controls.Add(DetailedViewPage);
            Controls.Add(panelButtons);
        }

        private static Button CreateButton(string text, int x, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.Image = global::ELUSBRT.Properties.Resources.btn_toggleView;
            button.Location = new Point(x, 4);
            button.Size = new Size(100, 24);
            button.Click += handler;
            return button;
        }

        public bool IsDetailedView
        {
            get { return DetailedViewPage.Visible; }
        }

        public void SimpleViewSelected_Click(object sender, EventArgs e)
        {
            SimpleViewPage.Visible = true;
            DetailedViewPage.Visible = false;
            if (SimpleViewSelected != null)
                SimpleViewSelected(this, EventArgs.Empty);
        }

        public void DetailedViewSelected_Click(object sender, EventArgs e)
        {
            DetailedViewPage.Visible = true;
            SimpleViewPage.Visible = false;
            if (DetailedViewSelected != null)
                DetailedViewSelected(this, EventArgs.Empty);
        }
    }
}
