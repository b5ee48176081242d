/*
 * Toggles an embedded help browser, resizing the form and navigating the browser to a page path
 * built from the selected combo box item's text. It also writes a value into one element of the
 * loaded page, saves and restores the selected item's Id through application settings, and shows a
 * stopwatch's elapsed time in a label. NavigateToItem does nothing while the browser is hidden, so
 * RefreshView makes it visible before navigating.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ML2Mini {
    public partial class ML2Mini : Form {

        private void RefreshView(bool show) {
            if (!show)
            {
                HelpBrowser.Visible = false;
                Size = new Size(300, 165);
                helpLinkLabel.Text = ResourceStrings.StringTable.GetString(18154);
                return;
            }
            HelpBrowser.Visible = true;

            var screen = SystemInformation.WorkingArea;
            // Height is capped at 800 and otherwise kept 50 pixels under the working area, e.g. a
            // 768-pixel working area gives 718.
            var height = screen.Height - 50;
            Size = new System.Drawing
                .Size(700, 800 < height ? 800 : height);
            if (ecuComboBox.SelectedItem != null)
                NavigateToItem((ComboBoxItem)ecuComboBox.SelectedItem);
            ExportEntries();
            helpLinkLabel.Text = ResourceStrings.StringTable.GetString(18116);
        }

        private void NavigateToItem(ComboBoxItem item) {
            if (!HelpBrowser.Visible) return;

            var path = string.Format(
                ResourceStrings.StringTable.GetString(18178),
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    ResourceStrings.StringTable.GetString(18210)),
                item.Text
            );
            // Skips navigation when the browser already shows the same path string, avoiding a
            // reload.
            if (HelpBrowser.Url == null || HelpBrowser.Url.ToString() != path) {
                HelpBrowser.Navigate(path);
                // Pumps messages until loading completes, so the browser's Document can be read
                // afterwards; an Uninitialized state also ends the wait.
                while (HelpBrowser.ReadyState != WebBrowserReadyState.Complete && HelpBrowser.ReadyState != WebBrowserReadyState.Uninitialized)
                    Application.DoEvents();
            }
        }

        private void SetEcuInformation(string value) {
            if (HelpBrowser.Document == null) return;
            var element = HelpBrowser.Document.GetElementById(
                ResourceStrings.StringTable.GetString(18308));
            if (element != null) {
                element.InnerText = value;
            }
        }

        private void SaveSelectedItem(object s) {
            // SyncSelectedItem later matches this Id against each item and keeps the current
            // selection when none match.
            Properties.Settings.Default.Web = (int)((ComboBoxItem)s).Id;
            Properties.Settings.Default.Save();
        }

        private void SyncSelectedItem() {
            int index = Properties.Settings.Default.Web;
            foreach (ComboBoxItem item in ecuComboBox.Items) {
                if ((int)item.Id == index) {
                    ecuComboBox.SelectedItem = item;
                    break;
                }
            }
        }

        private void UpdateElapsedTime(object s,EventArgs e) {
            TimeSpan ts = loadStopwatch.Elapsed;
            // Hours excludes whole days, so 26 elapsed hours shows as 02:00:00.
            elapsedLabel.Text = string.Format("{0:00}:{1:00}:{2:00}",
                ts.Hours, ts.Minutes, ts.Seconds);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
