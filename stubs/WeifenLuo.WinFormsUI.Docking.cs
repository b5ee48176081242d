// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking), which the NuGet copy here does not serve:
// a plain host. DockPanel is a panel; DockContent is a Form shown inside it, docked to one side.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    [System.Flags]
    public enum DockAreas { Float = 1, DockLeft = 2, DockRight = 4, DockTop = 8, DockBottom = 16, Document = 32 }

    public enum DockState { Unknown, Float, Document, DockTop, DockLeft, DockBottom, DockRight, Hidden }

    public class DockPanel : Panel
    {
    }

    public class DockContent : Form
    {
        public DockAreas DockAreas { get; set; } = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom | DockAreas.Document;

        public bool HideOnClose { get; set; }

        public DockState DockState { get; private set; }

        public void Show(DockPanel dockPanel, DockState dockState)
        {
            DockState = dockState;
            if (dockState != DockState.Float)
            {
                TopLevel = false;
                FormBorderStyle = FormBorderStyle.None;
                Dock = dockState == DockState.DockLeft ? DockStyle.Left : dockState == DockState.DockRight ? DockStyle.Right
                    : dockState == DockState.DockTop ? DockStyle.Top : dockState == DockState.DockBottom ? DockStyle.Bottom : DockStyle.Fill;
                dockPanel.Controls.Add(this);
                if (Dock == DockStyle.Fill) BringToFront(); else SendToBack();
            }
            if (dockState == DockState.Hidden) Hide(); else Show();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (HideOnClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
