/*
 * Builds the main window for picking an engine control unit type. The constructor reads a
 * changelog XML file under the user's roaming application data folder to make the window title,
 * logs that title, fills the ECU combo box with grouped entries, and creates a process-wide
 * utilities object. The utilities object and its guard flag are static, so every form instance in
 * the process shares them. The logger, stopwatch and response dictionary belong to each instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

using CarAPILib;
using ServiceAPILib;

namespace ML2Mini
{
  public partial class ML2Mini : Form
  {
    /// <summary>
    /// Static guard for InitializeCarApi. Once the first form instance sets it, it stays true for
    /// the process, so later instances never create a second utilities object.
    /// </summary>
    private static bool isInitialized;
    private string versionText = "N/A";
    private CoLogHelper Logger = new CoLogHelperClass();
    private Stopwatch loadStopwatch = new Stopwatch();

    #region РАБОТА С API

    private ECUHelper ecuHelper;
    /// <summary>
    /// Static, so it outlives any single form and is shared by all instances. In this code it is
    /// assigned only in InitializeCarApi.
    /// </summary>
    private static CarAPIUtilities.CarAPIUtilities oCarAPIUtilities;
    private static IConnectionControl connectionControl;
    private static CoSequenceExecutor sequenceExecutor;

    #endregion

    private Dictionary<int, ResponseEntry> responseEntries = new Dictionary<int, ResponseEntry>();
    private List<CarExchangeStorageLib.IExchangeStorage> exchangeStorages;
    private int StepIndex;
    private bool IsBusy;

    private System.ComponentModel.IContainer components;
    private Button ConnectButton;
    private Label statusLabel;
    private ProgressBar progressBar;
    private Button WriteButton;
    private OpenFileDialog OpenDialog;
    private ComboBox ecuComboBox;
    private Label ecuTypeLabel;
    private Label stepProgressLabel;
    private CheckBox topMostCheckBox;
    private LinkLabel serviceLinkLabel;
    private WebBrowser HelpBrowser;
    private LinkLabel helpLinkLabel;
    private Button ReadButton;
    private SaveFileDialog SaveDialog;
    private Label elapsedLabel;
    private Timer elapsedTimer;
    private Button UtilitiesButton;

    public ML2Mini()
    {
      InitializeComponent();

      // The path is the roaming ApplicationData folder plus a fixed subfolder and file name joined
      // with backslashes, so it resolves only as a Windows path.
      string changelogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galvanor\\ML2Mini\\ml2_patch_changelog.xml";
      XmlDocument doc = new XmlDocument();
      // A null resolver stops the loader from fetching any external DTD or entity the file refers
      // to.
      doc.XmlResolver = null;
      try
      {
        // Any failure here falls to the catch: a missing file or folder, malformed XML, or no
        // matching node, because SelectSingleNode then returns null and reading InnerText throws.
        doc.Load(changelogPath);
        // The XPath is evaluated from the document node, so it matches only when the root element
        // itself is named tag_name; nested tag_name elements are not found. For a root whose text
        // is X, the title becomes "Show: X".
        versionText = "Show: " + doc.SelectSingleNode("tag_name").InnerText;
      }
      catch (Exception)
      {
        // Every exception above ends with the same fallback text, whether it came from loading or
        // from the missing node.
        versionText = "N/A";
      }

      // The same string is logged and shown, so the title and the log always agree.
      Logger.writeLog(LogStringType.vtLogString, versionText);
      Text = versionText;

      // The combo box is filled and the utilities object created before RefreshView and
      // SyncSelectedItem run, so those calls work against a populated list and an existing
      // utilities object.
      PopulateEcuList();
      InitializeCarApi();
      RefreshView(false);
      SyncSelectedItem();
    }

    /// <summary>
    /// Clear runs first, so calling this again does not duplicate entries. Each group header is
    /// added with IsGroup set and no parent, and its members follow it directly with that header as
    /// parent, so the flat item order mirrors the tree. Headers pass 65535 as the third argument,
    /// while members pass small numbers.
    /// </summary>
    private void PopulateEcuList()
    {
      ecuComboBox.Items.Clear();

      #region Заполнение семейств
      // This variable is reused for each family. Reassigning it starts a new group, and each
      // member added afterwards captures whichever header it holds at that moment.
      ComboBoxItem ParentNode = null;

      ParentNode = new ComboBoxItem("BOSCH ME17.9.7", ECUHelper.ECUType.GROUP_M_opE_17_9_7_op1, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.7 (ВАЗ)", ECUHelper.ECUType.ME17_9_7_VAZ, 0, false, "Работа с ЭБУ ME17.9.7", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.7 (УАЗ, M, E3)", ECUHelper.ECUType.ME17_9_7_UAZ_M_E3, 0, false, "Работа с ЭБУ ME17.9.7", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.7 (УАЗ, ME, E3)", ECUHelper.ECUType.ME17_9_7_UAZ_ME_E3, 0, false, "Работа с ЭБУ ME17.9.7", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.7 (УАЗ, M, ME, E4)", ECUHelper.ECUType.ME17_9_7_UAZ_M_ME_E4, 0, false, "Работа с ЭБУ ME17.9.7", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.7-восстановление", ECUHelper.ECUType.ME17_9_7_Repair, 0, false, "Восстановление ЭБУ ME17.9.7", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("ME17.9.71", ECUHelper.ECUType.ME17_9_71, 4, false, "Работа с ЭБУ ME17.9.71", ParentNode));

      // This entry passes null as parent and is not marked as a header. It therefore stands alone
      // between two groups rather than belonging to the one before it.
      ecuComboBox.Items.Add(new ComboBoxItem("M7.9.7(работа с ЭБУ BOSCH с внутренней прошивкой CAN)", ECUHelper.ECUType.M7_9_7, 1, false, "Работа с ЭБУ M7.9.7 с прошивкой CAN", null));

      ParentNode = new ComboBoxItem("Siemens EMS3125-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.GROUP_EMS31xx, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("EMS3120-восстановление", ECUHelper.ECUType.EMS3120, 9, false, "Процесс записи занимает около 25 минут.", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("EMS3125-восстановление", ECUHelper.ECUType.EMS3125, 9, false, "Процесс записи занимает около 25 минут.", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("EMS3132", ECUHelper.ECUType.EMS3132, 2, false, "Работа с ЭБУ EMS3132", ParentNode));

      ParentNode = new ComboBoxItem("M7.9.8", ECUHelper.ECUType.GROUP_M_opG_7_9_8, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("M7.9.8", ECUHelper.ECUType.M7_9_8, 3, false, "Работа с ЭБУ M7.9.8", ParentNode));
      // This entry and the next use the same ECUType value and the same third argument. Only the
      // display text and description differ, so code that reads only the type cannot tell them
      // apart.
      ecuComboBox.Items.Add(new ComboBoxItem("M7.9.8-восстановление", ECUHelper.ECUType.M7_9_8_Repair, 3, false, "Восстановление ЭБУ M7.9.8", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M7.9.8-восстановление (вариант 2)", ECUHelper.ECUType.M7_9_8_Repair, 3, false, "Восстановление ЭБУ M7.9.8 (вариант 2)", ParentNode));

      ParentNode = new ComboBoxItem("BOSCH M7.4.5(CAN)", ECUHelper.ECUType.GROUP_M74_op5_opCAN, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("M7.4/CAN", ECUHelper.ECUType.M74_orCAN, 5, false, "Работа с ЭБУ M7.4 с прошивкой CAN", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M7.4.5", ECUHelper.ECUType.M74_5, 5, false, "Работа с ЭБУ M7.4.5", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M7.4.5 CAN", ECUHelper.ECUType.M74_5_CAN, 5, false, "Работа с ЭБУ M7.4.5", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M7.4.5-восстановление", ECUHelper.ECUType.M74_5_Repair, 5, false, "Восстановление ЭБУ M7.4.5", ParentNode));

      ParentNode = new ComboBoxItem("M7.4.5-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.GROUP_M75, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("M7.4.5-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.M75, 6, false, "Работа с ЭБУ M7.5", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M4.5-ЭБУ без иммобилайзера-CAN-восстановление", ECUHelper.ECUType.M75_Repair, 6, false, "Восстановление ЭБУ M7.5", ParentNode));

      ParentNode = new ComboBoxItem("Mikas12-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.GROUP_Mikas12, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("Mikas12-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.Mikas12, 6, false, "Работа с ЭБУ Mikas12", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Mikas12-ЭБУ без иммобилайзера-CAN-неисправный-восстановление", ECUHelper.ECUType.Mikas12_Repair, 6, false, "Восстановление ЭБУ Mikas12", ParentNode));

      ParentNode = new ComboBoxItem("M86", ECUHelper.ECUType.GROUP_M86, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("M86 (без защиты)", ECUHelper.ECUType.M86_NoProtect, 6, false, "Работа с ЭБУ M86", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M86 (с защитой)", ECUHelper.ECUType.M86_Protect, 6, false, "Работа с ЭБУ M86", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("M86 (с защитой)-восстановление", ECUHelper.ECUType.M86_Protect_Repair, 6, false, "Восстановление ЭБУ M86", ParentNode));

      ParentNode = new ComboBoxItem("Delphi MT/MR/MP(VAZ Prorsche)-ВОССТАНОВЛЕНИЕ", ECUHelper.ECUType.GROUP_Delphi, 65535, false, "", null);
      ParentNode.IsGroup = true;
      ecuComboBox.Items.Add(ParentNode);
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi MR140", ECUHelper.ECUType.Delphi_MR140, 7, false, "Работа с ЭБУ Delphi MR140", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi HV240", ECUHelper.ECUType.Delphi_HV240, 7, false, "Работа с ЭБУ Delphi HV240", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi MR140-восстановление", ECUHelper.ECUType.Delphi_MR140_Repair, 7, false, "Восстановление ЭБУ Delphi MR140", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi HV240-восстановление", ECUHelper.ECUType.Delphi_HV240_Repair, 7, false, "Восстановление ЭБУ Delphi HV240", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi MT05.2", ECUHelper.ECUType.Delphi_MT05_opdot2, 8, false, "Работа с ЭБУ Delphi MT05.2", ParentNode));
      ecuComboBox.Items.Add(new ComboBoxItem("Delphi MT05.2-восстановление", ECUHelper.ECUType.Delphi_MT05_opdot2_Repair, 8, false, "Восстановление ЭБУ Delphi MT05.2", ParentNode));
      #endregion
    }

    /// <summary>
    /// Creates the utilities object at most once per process. The static flag is set right after
    /// construction and is never cleared in this code, so later forms reuse the first object.
    /// </summary>
    private void InitializeCarApi()
    {
      if (!isInitialized)
      {
        oCarAPIUtilities = new CarAPIUtilities.CarAPIUtilities();
        isInitialized = true;
      }
    }
  }
}
