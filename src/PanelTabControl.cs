using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELUSBRT
{
    /// <summary>
    /// The graph window's two tabs, Real Time and Settings, each a page below a row of tab
    /// labels.
    /// </summary>
    public class PanelTabControl : Panel
    {
        public readonly Panel RealTimePage = new Panel();
        public readonly Panel SettingsPage = new Panel();
        private readonly Label labelRealTimeTab = new Label();
        private readonly Label labelSettingsTab = new Label();

        public PanelTabControl()
        {
            Panel panelTabs = new Panel();
            panelTabs.Dock = DockStyle.Top;
            panelTabs.Height = 28;
            panelTabs.BackgroundImage = global::ELUSBRT.Properties.Resources.Image_tabBgImage;
            SetUpTab(labelRealTimeTab, "Real Time", 0, new MouseEventHandler(MouseClick_RealTimeTab));
            SetUpTab(labelSettingsTab, "Settings", 110, new MouseEventHandler(MouseClick_SettingsTab));
            panelTabs.Controls.Add(labelRealTimeTab);
            panelTabs.Controls.Add(labelSettingsTab);

            RealTimePage.Dock = DockStyle.Fill;
            SettingsPage.Dock = DockStyle.Fill;
            SettingsPage.Visible = false;
            Controls.Add(RealTimePage);
            Controls.Add(SettingsPage);
            Controls.Add(panelTabs);
            MouseClick_RealTimeTab(null, null);
        }

        private static void SetUpTab(Label label, string text, int x, MouseEventHandler handler)
        {
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Location = new Point(x, 2);
            label.Size = new Size(108, 26);
            label.BorderStyle = BorderStyle.FixedSingle;
            label.MouseClick += handler;
        }

        /// <summary>
        /// Shows or hides the Real Time tab; while it is hidden, Settings is shown.
        /// </summary>
        public bool VisibilityRealTimeTab
        {
            get { return labelRealTimeTab.Visible; }
            set
            {
                labelRealTimeTab.Visible = value;
                if (!value)
                    MouseClick_SettingsTab(null, null);
            }
        }

        public void MouseClick_RealTimeTab(object sender, MouseEventArgs e)
        {
            if (VisibilityRealTimeTab)
                SelectPage(RealTimePage, labelRealTimeTab);
        }

        public void MouseClick_SettingsTab(object sender, MouseEventArgs e)
        {
            SelectPage(SettingsPage, labelSettingsTab);
        }

        private void SelectPage(Panel page, Label tab)
        {
            RealTimePage.Visible = page == RealTimePage;
            SettingsPage.Visible = page == SettingsPage;
            labelRealTimeTab.Font = new Font(Font, tab == labelRealTimeTab ? FontStyle.Bold : FontStyle.Regular);
            labelSettingsTab.Font = new Font(Font, tab == labelSettingsTab ? FontStyle.Bold : FontStyle.Regular);
        }
    }
}
