/*
 * Form event handlers for an ECU tool that work through a shared ecuHelper. The Read, Write and
 * Utilities handlers ask the helper to fill a fresh list of IExchangeStorage steps. On success
 * each one sets StepIndex to 0 and IsBusy to false and replaces exchangeStorages with the new
 * list. On failure or cancel, the earlier sequence is kept. Choosing an item in the ECU combo box
 * creates the helper and enables buttons for its allowed functions, and an owner-draw handler
 * indents each item by its depth.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ECUConfiguratorLib;
using CarExchangeStorageLib;
using System.IO;
using System.Drawing;
using ServiceAPILib;
using CarAPIUtilities;
using CarAPILib;
using MSXML2;

namespace ML2Mini
{
    public partial class ML2Mini : Form
    {
		/// <summary>
		/// Suggests a file name made of the combo text, a string-table separator and the current
		/// time in a string-table format. Cancelling the dialog returns before anything is logged.
		/// </summary>
		private void HandleReadClick(object sender, EventArgs e)
		{
			List<IExchangeStorage> list = null;

			if (ecuHelper == null)
			{
				MessageBox.Show(ResourceStrings.StringTable.GetString(17788), ResourceStrings.StringTable.GetString(6652));
				return;
			}

			this.SaveDialog.FileName = this.ecuComboBox.Text + ResourceStrings.StringTable.GetString(17868) + DateTime.Now.ToString(ResourceStrings.StringTable.GetString(17874));

			if (this.SaveDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			this.Logger.Log(ServiceAPILib.LogStringType.lstSeparator, this.ecuComboBox.SelectedItem.ToString() + ResourceStrings.StringTable.GetString(17908) + this.SaveDialog.FileName);

			list = new List<IExchangeStorage>();

			if (ecuHelper.GenerateReadSequence(ref list, this.SaveDialog.FileName))
			{
				StepIndex = 0;
				IsBusy = false;
				exchangeStorages = list;
				return;
			}

			MessageBox.Show(ResourceStrings.StringTable.GetString(17930));
		}

		private void HandleWriteClick(object sender, EventArgs e)
		{
			List<IExchangeStorage> list = null;
			byte [] array = null;

			if (ecuHelper == null)
			{
				MessageBox.Show(ResourceStrings.StringTable.GetString(17788), ResourceStrings.StringTable.GetString(6652));
				return;
			}

			if (this.OpenDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			this.Logger.Log(ServiceAPILib.LogStringType.lstSeparator, this.ecuComboBox.SelectedItem.ToString() + ResourceStrings.StringTable.GetString(17978) + this.OpenDialog.FileName);

			// The finally block closes the reader and its stream even if ReadBytes throws.
			// Convert.ToInt32 throws OverflowException for a length above int.MaxValue.
			BinaryReader binaryReader = new BinaryReader(new FileStream(this.OpenDialog.FileName, FileMode.Open, FileAccess.Read), Encoding.Default);
			try
			{
				array = binaryReader.ReadBytes(Convert.ToInt32(binaryReader.BaseStream.Length));
			}
			finally
			{
				binaryReader.Close();
			}

			list = new List<IExchangeStorage>();

			try
			{
				// If sequence building throws, the error and the whole file content are logged.
				// Because it returns early, the previous exchangeStorages stays in place.
				if (!ecuHelper.GenerateWriteSequence(ref list, array, this.OpenDialog.FileName))
				{
					MessageBox.Show(ResourceStrings.StringTable.GetString(17930));
					return;
				}
			}
			catch (Exception ex)
			{
				this.Logger.Log(ServiceAPILib.LogStringType.lstError, ResourceStrings.StringTable.GetString(18006) + ex.Message);

				this.Logger.LogFile(this.OpenDialog.FileName, array);
				return;
			}

			StepIndex = 0;
			IsBusy = false;
			exchangeStorages = list;
		}

		private void HandleUtilitiesClick(object sender, EventArgs e)
		{
			List<IExchangeStorage> list = null;

			if (ecuHelper == null)
			{
				MessageBox.Show(ResourceStrings.StringTable.GetString(17788), ResourceStrings.StringTable.GetString(6652));
				return;
			}

			this.Logger.Log(ServiceAPILib.LogStringType.lstSeparator, this.ecuComboBox.SelectedItem.ToString() + ResourceStrings.StringTable.GetString(18072));

			list = new List<IExchangeStorage>();

			// Utilities passes no file and no data, only the empty list to fill.
			if (ecuHelper.GenerateUtilitiesSequence(ref list, null))
			{
				StepIndex = 0;
				IsBusy = false;
				exchangeStorages = list;
			}
			else
			{
				MessageBox.Show(ResourceStrings.StringTable.GetString(17930));
			}
		}

		/// <summary>
		/// Parses a template from the string table as the root document and appends each storage's
		/// node to its root in list order. If the template does not parse, nothing is saved.
		/// </summary>
		private void SaveExchangeXml(ref List<IExchangeStorage> storages, string fileName)
		{
			MSXML2.IXMLDOMDocument document;
			MSXML2.IXMLDOMNode rootNode;

			document = new DOMDocumentClass();

			if (!document.loadXML(ResourceStrings.StringTable.GetString(18096)))
			{
				return;
			}

			rootNode = document.documentElement;

			foreach (IExchangeStorage exchangeStorage in storages)
			{
				CarExchangeStorageLib.IXMLDOMNode storageNode = exchangeStorage.GetXMLNode();
				// The cast between the two IXMLDOMNode interfaces needs the returned object to
				// implement the MSXML2 one, otherwise InvalidCastException is thrown.
				rootNode.appendChild((MSXML2.IXMLDOMNode)storageNode);
			}

			document.save(fileName);
		}

		private void HandleTopMostChanged(object sender, EventArgs e)
		{
			// The sender must be a CheckBox.
			this.TopMost = ((CheckBox)sender).Checked;
		}

		private void HandleServiceLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			bool connected;
			Service service;

			// A right click always opens the dialog as connected and skips the list refresh.
			if (e.Button == MouseButtons.Right)
			{
				service = new Service(true, ML2Mini.connectionControl);
				service.ShowDialog();
				service.Dispose();
				return;
			}

			connected = ML2Mini.oCarAPIUtilities.IsConnected;

			service = new Service(connected, ML2Mini.connectionControl);

			service.ShowDialog();
			service.Dispose();

			// The state is read before the dialog. If it was disconnected, the list is rebuilt and
			// then license availability is reapplied, in that order, so the new items get it.
			if (!connected)
			{
				PopulateEcuList();
				fSVZHPVFi0();
			}
		}

		private void HandleDrawItem(object sender, DrawItemEventArgs e)
		{
			ComboBoxItem comboBoxItem;
			ComboBoxItem parentItem;
			Font font;
			Font itemFont;
			Brush brush;
			float indent;

			// Index is negative when there is no item to draw.
			if (0 > e.Index)
			{
				return;
			}

			comboBoxItem = (ComboBoxItem)((ComboBox)sender).Items[e.Index];

			font = ((ComboBox)sender).Font;

			if (comboBoxItem.IsEcu)
			{
				brush = SystemBrushes.ControlText;
				// ECU items are regular with normal text, separators are bold, and other items are
				// grey.
				itemFont = new Font(font, FontStyle.Regular);
			}
			else if (comboBoxItem.IsSeparator)
			{
				brush = SystemBrushes.ControlText;
				itemFont = new Font(font, FontStyle.Bold);
			}
			else
			{
				brush = SystemBrushes.GrayText;
				itemFont = new Font(font, FontStyle.Regular);
			}

			e.DrawBackground();

			indent = 0f;

			parentItem = comboBoxItem.Parent;

			// Adds 15 pixels per ancestor. An item with a parent and a grandparent starts 30
			// pixels in, and its text rectangle is 30 pixels narrower.
			while (parentItem != null)
			{
				indent += 15f;
				parentItem = parentItem.Parent;
			}

			e.Graphics.DrawString(comboBoxItem.ToString(), itemFont, brush, new RectangleF(e.Bounds.X + indent, e.Bounds.Y, e.Bounds.Width - indent, e.Bounds.Height));
			// Only the font made for this draw is disposed. System brushes are shared and are not
			// disposed.
			itemFont.Dispose();

			e.DrawFocusRectangle();
		}

		private void HandleFunctionChanged(object sender, EventArgs e)
		{
			ComboBoxItem comboBoxItem;
			ECUHelper helper;
			ECUHelper.ECUFunctions[] array;
			int index;

			ECUHelper.ECUFunctions function;

			comboBoxItem = ((ComboBoxItem)((ComboBox)sender).SelectedItem);

			if (comboBoxItem != null && comboBoxItem.IsEcu)
			{
				// Connect is enabled for any ECU item, even if helper creation returns null. In
				// that case the other buttons keep their earlier state.
				ConnectButton.Enabled = true;

				helper = CreateEcuHelper((ECUHelper.ECUType)comboBoxItem.Value);

				if (helper != null)
				{
					WriteButton.Enabled = false;
					ReadButton.Enabled = false;
					UtilitiesButton.Enabled = false;

					array = helper.AllowedECUFunctions;
					index = 0;

					// Each button is enabled only if its function is listed. For example, {Read,
					// Utilities} leaves Write disabled.
					while (index < array.Length)
					{
						function = array[index];

						switch (function)
						{
							case ECUHelper.ECUFunctions.Read:
								ReadButton.Enabled = true;
								break;
							case ECUHelper.ECUFunctions.Write:
								WriteButton.Enabled = true;
								break;
							case ECUHelper.ECUFunctions.Utilities:
								UtilitiesButton.Enabled = true;
								break;
						}

						index++;
					}
				}
			}
			else
			{
				ConnectButton.Enabled = false;
				WriteButton.Enabled = false;
				ReadButton.Enabled = false;
				UtilitiesButton.Enabled = false;
			}

			// Runs for every selection, including null or non-ECU items.
			NavigateToItem(comboBoxItem);
			SaveSelectedItem(comboBoxItem);
		}

		private void HandleSelectionCommitted(object sender, EventArgs e)
		{
			ComboSelectionHandler handler = new ComboSelectionHandler();
			handler.sender = sender;
			// Invoke runs ApplySelection synchronously on the form's thread. The sender is carried
			// in the handler object's field.
			Invoke(new Action(handler.ApplySelection));
		}

		private void HandleKeyPress(object sender, KeyPressEventArgs e)
		{
			char keyChar;

			if (this.ecuComboBox.SelectedItem == null)
			{
				return;
			}

			keyChar = e.KeyChar;

			switch (keyChar)
			{
				// Enter connects the selected ECU if not already connected, and Escape disconnects
				// if connected. Both then move focus to the Connect button.
				case '\r':
					if (!ML2Mini.oCarAPIUtilities.IsConnected)
					{
						ConnectEcu((ECUHelper.ECUType)((ComboBoxItem)this.ecuComboBox.SelectedItem).Value);
					}
					this.ConnectButton.Focus();
					break;
				case '\u001b':
					if (ML2Mini.oCarAPIUtilities.IsConnected)
					{
						Disconnect();
					}
					this.ConnectButton.Focus();
					break;
			}
		}

		private void HandleHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Passes the inverse of the current help browser visibility, so each click toggles it.
			RefreshView(!this.HelpBrowser.Visible);
		}

		/// <summary>
		/// Uses one license utility object and sets each combo item's Available from CheckLicense
		/// with that item's LicenseIndex.
		/// </summary>
		private void fSVZHPVFi0() { CoSenselockUtilityClass senselock = new CoSenselockUtilityClass(); foreach (ComboBoxItem item in this.ecuComboBox.Items) item.Available = senselock.CheckLicense(item.LicenseIndex); }
    }
}
