/*
 * Runs a dialog that gathers the settings for one blocklock on the panel given by panelId, passes
 * them to one of three injected creators and shows a report of what was created. On load it fills
 * the type list from an enum type, the zone list from the database, and four id-to-name
 * dictionaries through the supplied delegate. Choosing a type first checks that there are enough
 * free filter positions and outputs, closing the dialog if not, and then shows the fields that
 * type uses. Each combo choice stores its id in Tag and is removed from the sibling combos. OK
 * validates the visible fields and dispatches on the type index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;
using EvteTix.ConfigurationControl.Blocklock.Creators;

namespace EvteTix.ConfigurationControl.Blocklock
{
    public partial class BlocklockData : Form
    {
        #region Private Fields

        /// <summary>
        /// Enum type whose member names fill cboBlocklock; the order of its members fixes the
        /// indices that the type switch and the BlocklockKind cast in btnOk_Click rely on.
        /// </summary>
        private readonly Type blocklockEnumType;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private int panelId;
        /// <summary>
        /// These two flags mirror the two check boxes and decide whether the first and the second
        /// dictionary are listed when a combo is rebuilt; with both false, every rebuilt combo is
        /// empty.
        /// </summary>
        private bool includeIn;
        private bool includeOut;
        private TTreeDeviceData zonesDevice;
        private TTreeDeviceData outputsDevice;
        private TTreeDeviceData filtersDevice;
        /// <summary>
        /// Fills the given dictionary from the given tree node; Load calls it with the flag pairs
        /// (true, false) and (false, true) to build separate in and out dictionaries for zones and
        /// for outputs.
        /// </summary>
        private Action<TTreeDeviceData, Dictionary<int, string>, bool, bool> getAllItemsFromNode;
        /// <summary>
        /// Maps each zone id to its already formatted "[id] name" text; LoadZones fills it and
        /// cboZone's handler uses it to resolve the Tag.
        /// </summary>
        private Dictionary<int, string> zones;
        /// <summary>
        /// Raw id-to-name entries; unlike zones, the "[id] name" display text is built from these
        /// on the fly whenever items are listed or matched.
        /// </summary>
        private Dictionary<int, string> zonesIn;
        private Dictionary<int, string> zonesOut;
        private Dictionary<int, string> outputsIn;
        private Dictionary<int, string> outputsOut;
        /// <summary>
        /// Holds whichever list a dropdown loaded last: the panel modules for
        /// cboPanelBlocklockNumeric, or the slot panels minus the modules for cboOutConf. Both
        /// SelectedIndexChanged handlers read it, so opening one dropdown changes what the other
        /// resolves against.
        /// </summary>
        private Dictionary<int, string> panels;
        private PropertyBuilder propertyBuilder;
        /// <summary>
        /// The seven combos that draw from the zone dictionaries; a choice in one is removed from
        /// the lists of the others.
        /// </summary>
        private List<ComboBox> inputCombos;
        /// <summary>
        /// The two combos that draw from the output dictionaries; each is kept free of the other's
        /// choice in the same way.
        /// </summary>
        private List<ComboBox> outputCombos;
        /// <summary>
        /// Last known item index per combo. -1 means nothing has been chosen yet, and
        /// remakeCboWithOut only tries to restore a selection when the index is 0 or more.
        /// </summary>
        private Dictionary<ComboBox, int> selectedIndexes;

        /// <summary>
        /// Each creator builds one blocklock kind from a ConfigurationOptions; btnOk_Click picks
        /// the creator by the selected type.
        /// </summary>
        private BlocklockACreator blocklockACreator;
        private LockWithRASCreator lockWithRASCreator;
        private BlocklockBWithRASCreator blocklockBWithRASCreator;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Custom constructor.
        /// </summary>
        /// <param name="panelId">The id of the parent.</param>
        /// <param name="fullTypeMaker">The type for the blocklocks.</param>
        /// <param name="dbConnectionFactory">Connection to the database.</param>
        /// <param name="getAllItemsFromNode">Delegate used to fill combobox for select a zone.</param>
        /// <param name="propBuilder">PropertyBuilder instance.</param>
        /// <param name="zonesDev">TreeDevData of zones folder.</param>
        /// <param name="outputDev">TreeDevData of the output folder.</param>
        /// <param name="filtersDev">TreeDevData of the filter folder.</param>
        public BlocklockData(int panelId, TypeMaker fullTypeMaker, IUdDbConnectionFactory dbConnectionFactory, Action<TTreeDeviceData, Dictionary<int, string>, bool, bool> getAllItemsFromNode, PropertyBuilder propBuilder, TTreeDeviceData zonesDev, TTreeDeviceData outputDev, TTreeDeviceData filtersDev, BlocklockACreator blocklockACreator, LockWithRASCreator lockWithRASCreator, BlocklockBWithRASCreator blocklockBWithRASCreator)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            // Resolved before InitializeComponent and Load because LoadBlocklockTypes reads it.
            blocklockEnumType = fullTypeMaker.GetDefType("EBlocklockType");
            // ENG: Init method
            // ESP: Método que inicializa los elementos
            InitializeComponent();

            this.panelId = panelId; //ENG: Set idPanel. ESP: Establecemos el idPanel.
            this.getAllItemsFromNode = getAllItemsFromNode; //ENG: Set getAll. ESP: Establecemos el getAll.
            propertyBuilder = propBuilder; //ENG: Set propBuilder. ESP: Establecemos el propBuilder.
            zonesDevice = zonesDev; //ENG: Set treeDevData of zones. ESP: Establecemos el treeDevData de zonas.
            outputsDevice = outputDev; //ENG: Set treeDevData of outputs. ESP: Establecemos el treeDevData de salidas.
            filtersDevice = filtersDev;//ENG: Set treeDevData of filters. ESP: Establecemos el treeDevData de filters.

            // Creators
            this.blocklockACreator = blocklockACreator;
            this.lockWithRASCreator = lockWithRASCreator;
            this.blocklockBWithRASCreator = blocklockBWithRASCreator;

            //ENG: Ctor to cbo handler.
            //ESP: Ctor a la lista cbo.
            inputCombos = new List<ComboBox>() { cboFilter1, cboGrantAccessType, cboControllerType, cboFilter2, cboChangeOverFilter, cboFreeKeypad, cboBypassKey };
            outputCombos = new List<ComboBox>() { cboOutput, cboConfOutput };

            //ENG: Ctor to diccionarioCbo.
            //ESP: Ctor al diccionario.
            selectedIndexes = new Dictionary<ComboBox, int>()
            {
                { cboFilter1, -1 },
                { cboGrantAccessType, -1 },
                { cboControllerType, -1 },
                { cboFilter2, -1 },
                { cboChangeOverFilter, -1 },
                { cboFreeKeypad, -1 },
                { cboBypassKey, -1 },
                { cboOutput, -1 },
                { cboConfOutput, -1 }
            };
        }

        #endregion Public Constructors

        #region Private Delegates

        /// <summary>
        /// Order matters here. LoadBlocklockTypes selects index 0, which fires
        /// cboBlocklock_SelectedIndexChanged and may close the dialog. The four dictionaries must
        /// exist before remakeInputCbos and remakeCbo list them.
        /// </summary>
        private void BlocklockData_Load(object sender, EventArgs e)
        {
            // The name box is cleared and then given a localized default name, so an untouched
            // dialog still passes the empty-name check in btnOk_Click.
            txtName.Clear();

            //ENG: Assign by StringTable Resources
            //ESP: Asignación de los diferentes textos mediante el fichero StringTable Resources.
            txtName.Text = EvteTix.Config.CultureResources.GetString("I18nConfig.common.name");
            lblName.Text = EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653568225));
            lblBlocklock.Text = EvteTix.Config.CultureResources.GetString("cfcControlObject.colChild");
            lblZone.Text = EvteTix.Config.CultureResources.GetString("cfcControlPanel.comboZone");
            lblConfigurableOutput.Text = EvteTix.Config.CultureResources.GetString("Blocklock.ConfigOutput");
            lblPanelBlocklockNumeric.Text = EvteTix.Config.CultureResources.GetString("Blocklock.BlockPanelNumber");
            gbxAdditionalConfig.Text = EvteTix.Config.CultureResources.GetString("Blocklock.ConfigAddI/O");
            cboInput.Text = EvteTix.Config.CultureResources.GetString("common.buttons.inputs");
            cboFunction.Text = EvteTix.Config.CultureResources.GetString("common.buttons.outputs");
            lblOutput.Text = EvteTix.Config.CultureResources.GetString("common.buttons.output");
            lblGrantAccessType.Text = EvteTix.Config.CultureResources.GetString("Blocklock.AccessType");
            lblControllerType.Text = EvteTix.Config.CultureResources.GetString("Blocklock.ControllerType");
            lblFilters.Text = EvteTix.Config.CultureResources.GetString("cfcControlPanel.comboInput");
            lblConfigin.Text = EvteTix.Config.CultureResources.GetString("Blocklock.ConfigureInputs");
            lblTiming.Text = EvteTix.Config.CultureResources.GetString("common.columns.activationTime");
            btnOk.Text = EvteTix.Config.CultureResources.GetString("common.buttons.ok");
            btnCancel.Text = EvteTix.Config.CultureResources.GetString("common.buttons.cancel");
            lblChangeFilter.Text = EvteTix.Config.CultureResources.GetString("Blocklock.FilterChange");
            lblConfigout.Text = EvteTix.Config.CultureResources.GetString("Blocklock.ConfigureOutputs");
            lblFreeKP.Text = EvteTix.Config.CultureResources.GetString("Blocklock.FreeKeypadOper");
            lblBYK.Text = EvteTix.Config.CultureResources.GetString("Blocklock.BypassKeyOper");

            // Selecting the first type here runs the resource check at once; when positions are
            // short, the dialog is closed while it is still loading.
            LoadBlocklockTypes();
            LoadZones(cboZone);

            zonesIn = new Dictionary<int, string>();
            zonesOut = new Dictionary<int, string>();
            outputsIn = new Dictionary<int, string>();
            outputsOut = new Dictionary<int, string>();

            // Zones feed the input combos and outputs feed the two output combos. Each device is
            // read twice so that the in and out entries can be toggled independently.
            getAllItemsFromNode(zonesDevice, zonesIn, true, false);
            getAllItemsFromNode(zonesDevice, zonesOut, false, true);
            getAllItemsFromNode(outputsDevice, outputsIn, true, false);
            getAllItemsFromNode(outputsDevice, outputsOut, false, true);

            // Both start disabled; only the type at index 1 enables them.
            cboControllerType.Enabled = false;
            cboTiming.Enabled = false;

            // The designer sets cboInput checked and cboFunction unchecked, so at first only the
            // in dictionaries are listed.
            includeIn = cboInput.Checked;
            includeOut = cboFunction.Checked;
            remakeInputCbos();

            // Uses the three-argument overload, which rebuilds only the given combo and keeps its
            // current choice.
            remakeCbo(cboOutput, outputsIn, outputsOut);
            remakeCbo(cboConfOutput, outputsIn, outputsOut);
        }

        /// <summary>
        /// Reloads the panel modules from the database each time the list opens, replacing both
        /// panels and the items; clearing the items also clears any earlier selection.
        /// </summary>
        private void cboPanelBlocklockNumeric_DropDown(object sender, EventArgs e)
        {
            panels = GetPanelModules();
            cboPanelBlocklockNumeric.Items.Clear();
            foreach (var item in panels)
            {
                cboPanelBlocklockNumeric.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
            }
        }

        /// <summary>
        /// The sender is cboBlocklock, so combo and cboBlocklock are the same control; the index is
        /// stored in Tag and drives the switch. Each case checks resources first and closes the
        /// dialog and returns when they are short, so the visibility changes below it run only when
        /// the check passes.
        /// </summary>
        private void cboBlocklock_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            StringBuilder sb;
            int i;

            if (combo != null)
            {
                if (combo.SelectedItem == null) { return; }
                int type = cboBlocklock.SelectedIndex;
                int position = 0;

                combo.Tag = cboBlocklock.SelectedIndex;
                sb = new StringBuilder();

                switch (type)
                {
                    //Blocklock A
                    case 0:
                        // Case 0 needs two free filter positions. If none is free, the warning
                        // reports 2; if one is free but none lies above it, it reports 1. The
                        // filters caption and the count are passed as the format arguments of the
                        // localized text.
                        if (propertyBuilder.GetFirstFreePosition(filtersDevice, panelId, out position) != ERangeChecking.InIntervalRange)
                        {
                            sb.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor")+Environment.NewLine+
                                    Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy")+ cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                filtersDevice.Caption, 2));
                        }
                        else if (propertyBuilder.GetFirstFreePositionAbove(filtersDevice, panelId, position, out position) !=
                                 ERangeChecking.InIntervalRange)
                        {
                            sb.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor") + Environment.NewLine +
                                    Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy") + cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                filtersDevice.Caption, 1));
                            sb.AppendLine();
                        }

                        // Any warning closes the whole dialog rather than only rejecting the
                        // chosen type.
                        if (sb.Length > 0)
                        {
                            MessageBox.Show(sb.ToString(), Config.CultureResources.GetString("Blocklock"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            
                            this.Close();
                            return;
                        }

                        lblPanelBlocklockNumeric.Visible = true;
                        cboPanelBlocklockNumeric.Visible = true;
                        lblConfigurableOutput.Visible = false;
                        cboOutConf.Visible = false;
                        cboControllerType.Enabled = false;
                        cboControllerType.Visible = false;
                        lblControllerType.Visible = false;
                        cboTiming.Enabled = false;
                        cboTiming.Visible = false;
                        lblTiming.Visible = false;
                        cboGrantAccessType.Enabled = true;
                        cboGrantAccessType.Visible = true;
                        lblGrantAccessType.Visible = true;
                        // Zeroing the timing here means this type always contributes a timing of 0
                        // in btnOk_Click.
                        cboTiming.Value = decimal.Zero;
                        cboControllerType.SelectedItem = null;
                        cboFreeKeypad.Visible = false;
                        lblFreeKP.Visible = false;
                        cboBypassKey.Visible = false;
                        lblBYK.Visible = false;
                        cboChangeOverFilter.Visible = true;
                        lblChangeFilter.Visible = true;
                        lblConfigout.Visible = true;
                        cboConfOutput.Visible = true;
                        break;

                    //Blocklock B with RAS
                    case 1:
                        // Case 1 needs eleven free filter positions: one, plus ten above it. If
                        // even the first is missing, the count reported is 11.
                        if (propertyBuilder.GetFirstFreePosition(filtersDevice, panelId, out position) != ERangeChecking.InIntervalRange)
                        {
                            sb.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor") + Environment.NewLine +
                                    Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy") + cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                filtersDevice.Caption, 11));
                            sb.AppendLine();
                        }
                        else
                        {
                            //Miramos mínimo 1 espacio disponible para filtro 1 del grupo 1, 2, 3... 10.
                            for (i = 10; i > 0; i--)
                            {
                                // Each call moves position up to the next free slot, so the loop
                                // walks up to ten slots; on a failure, i is the number still
                                // missing. Example: seven slots are found, the eighth call fails
                                // with i = 3, and 3 is reported.
                                if (propertyBuilder.GetFirstFreePositionAbove(filtersDevice, panelId, position, out position) != ERangeChecking.InIntervalRange)
                                {
                                    sb.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor") + Environment.NewLine +
                                        Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy") + cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                        filtersDevice.Caption, i));
                                    sb.AppendLine();
                                    break;
                                }
                            }
                        }

                        // With fewer than three entries in outputsOut, a warning is added whose
                        // count is 3 minus the list size. For example, 1 entry gives 2 and 2
                        // entries give 1.
                        if (outputsOut.Count < 3)
                        {
                            sb.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor") + Environment.NewLine +
                                    Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy") + cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                outputsDevice.Caption, 3 - outputsOut.Count));
                            sb.AppendLine();
                        }

                        // Filter and output shortages are gathered into one message before the
                        // dialog closes.
                        if (sb.Length > 0)
                        {
                            MessageBox.Show(sb.ToString(), Config.CultureResources.GetString("Blocklock"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.Close();
                            return;
                        }

                        // This is the only type that shows and enables the controller type and
                        // timing fields, so the controller type becomes required in btnOk_Click.
                        lblPanelBlocklockNumeric.Visible = true;
                        cboPanelBlocklockNumeric.Visible = true;
                        lblConfigurableOutput.Visible = true;
                        cboOutConf.Visible = true;
                        cboControllerType.Enabled = true;
                        cboControllerType.Visible = true;
                        lblControllerType.Visible = true;
                        cboTiming.Visible = true;
                        cboTiming.Enabled = true;
                        lblTiming.Visible = true;
                        cboGrantAccessType.Enabled = true;
                        cboGrantAccessType.Visible = true;
                        lblGrantAccessType.Visible = true;
                        cboFreeKeypad.Visible = false;
                        lblFreeKP.Visible = false;
                        cboBypassKey.Visible = false;
                        lblBYK.Visible = false;
                        cboChangeOverFilter.Visible = true;
                        lblChangeFilter.Visible = true;
                        lblConfigout.Visible = true;
                        cboConfOutput.Visible = true;
                        break;

                    //Lock with RAS
                    case 2:
                        // Case 2 needs only one free filter position and shows its warning
                        // directly instead of collecting it.
                        if (propertyBuilder.GetFirstFreePosition(filtersDevice, panelId, out position) != ERangeChecking.InIntervalRange)
                        {
                            MessageBox.Show(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.notThereAreASpaceFor") + Environment.NewLine +
                                    Config.CultureResources.GetString("I18nConfig.Blocklock.requiredBy") + cboBlocklock.SelectedItem?.ToString() + Environment.NewLine + Environment.NewLine + "Key",
                                filtersDevice.Caption, 1), Config.CultureResources.GetString("Blocklock"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            this.Close();
                            return;
                        }

                        lblPanelBlocklockNumeric.Visible = true;
                        cboPanelBlocklockNumeric.Visible = true;
                        lblConfigurableOutput.Visible = true;
                        cboOutConf.Visible = true;
                        // Grant access is hidden here, which also skips the grant access and panel
                        // number checks in btnOk_Click. Free keypad and bypass key become visible
                        // and therefore required instead.
                        cboGrantAccessType.Enabled = false;
                        cboGrantAccessType.Visible = false;
                        lblGrantAccessType.Visible = false;
                        cboControllerType.Enabled = false;
                        cboControllerType.Visible = false;
                        lblControllerType.Visible = false;
                        cboTiming.Enabled = false;
                        cboTiming.Visible = false;
                        lblTiming.Visible = false;
                        cboFreeKeypad.Visible = true;
                        lblFreeKP.Visible = true;
                        cboBypassKey.Visible = true;
                        lblBYK.Visible = true;
                        cboChangeOverFilter.Visible = false;
                        lblChangeFilter.Visible = false;
                        lblConfigout.Visible = false;
                        cboConfOutput.Visible = false;
                        cboFilter1.Visible = false;
                        lblFilters.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// cboZone lists the formatted values of zones, so the texts match directly; the empty
        /// second dictionary means an unmatched item leaves Tag at 0.
        /// </summary>
        private void cboZone_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTagFromSelection(sender, e,
                zones,
                new Dictionary<int, string>()
                );
        }

        /// <summary>
        /// Besides the shared handling, the panel number combo is enabled once a grant access
        /// dropdown has been closed.
        /// </summary>
        private void cboGrantAccessType_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
            cboPanelBlocklockNumeric.Enabled = true;
        }

        private void cboFilter1_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        private void cboFilter2_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        private void cboControllerType_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        /// <summary>
        /// panels is reformatted to the "[id] name" text the dropdown listed, so the chosen text
        /// can be matched back to its id.
        /// </summary>
        private void cboPanelBlocklockNumeric_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTagFromSelection(sender, e,
                panels.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value)),
                new Dictionary<int, string>()
                );
        }

        /// <summary>
        /// Finds the key whose value equals the selected text, searching first and then second.
        /// SingleOrDefault yields key 0 when nothing matches, so 0 means not found and an id of 0
        /// cannot be told apart from that. SingleOrDefault throws InvalidOperationException if two
        /// entries share a text.
        /// </summary>
        private void SetTagFromSelection(object sender, EventArgs e,
            Dictionary<int, string> first,
            Dictionary<int, string> second
        )
        {
            ComboBox combo = sender as ComboBox;

            if ((combo != null) && (combo.SelectedItem != null))
            {
                combo.Tag = first.SingleOrDefault(pair => string.Equals(pair.Value, (string)combo.SelectedItem)).Key;

                if ((int)combo.Tag == 0)
                {
                    combo.Tag = second.SingleOrDefault(pair => string.Equals(pair.Value, (string)combo.SelectedItem)).Key;
                }
            }
        }

        /// <summary>
        /// Does the same lookup on raw dictionaries, so each pair is formatted as "[id] name"
        /// before the comparison. Example: the entry 12 -&gt; "Door" matches the item "[12] Door"
        /// and sets Tag to 12. The method then records the index and rebuilds every other input
        /// combo so the new choice leaves their lists.
        /// </summary>
        private void SetTagAndRefreshInputs(object sender, EventArgs e,
            Dictionary<int, string> first,
            Dictionary<int, string> second
        )
        {
            ComboBox combo = sender as ComboBox;
            if (combo != null)
            {
                if (combo.SelectedItem != null)
                {
                    combo.Tag = first.SingleOrDefault(pair => string.Equals(string.Format("[{0}] {1}", pair.Key, pair.Value), (string)combo.SelectedItem)).Key;

                    if((int)combo.Tag== 0)
                    {
                        combo.Tag = second.SingleOrDefault(pair => string.Equals(string.Format("[{0}] {1}", pair.Key, pair.Value), (string)combo.SelectedItem)).Key;
                    }

                    selectedIndexes[combo] = combo.Items.IndexOf(combo.SelectedItem);
                }

                // Runs even when nothing is selected, so closing an empty dropdown still refreshes
                // the sibling combos.
                remakeCbo(combo, inputCombos,
                    first,
                    second
                );
            }
        }

        /// <summary>
        /// Only visible fields are validated, so the rules follow the chosen type. All problems are
        /// gathered into one warning, and nothing is created until they are fixed.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            StringBuilder mensaje = new StringBuilder();

            //ENG: Check all properties are selected
            //ESP: Se comprueban que estén todos los campos informados.

            if (string.IsNullOrEmpty(txtName.Text))
            {
                //ESP: Mensaje de errror del campo nombre vacío.
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.nameCantBeEmpty"));
            }

            if ((cboGrantAccessType.Visible && cboGrantAccessType.SelectedItem == null))
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.selectOneGranAcces"));
            }

            // The panel number is required only when grant access is also shown, which leaves out
            // the type at index 2.
            if ((cboGrantAccessType.Visible && cboPanelBlocklockNumeric.Visible && cboPanelBlocklockNumeric.SelectedItem == null))
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.selectOnlyNumber"));
            }

            if (cboOutput.Visible && cboOutput.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.mustSelectAOut"));
            }

            if (cboConfOutput.Visible && cboConfOutput.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.mustSelectAnOut2"));
            }

            if (cboControllerType.Visible && cboControllerType.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.mustSelectCType"));
            }

            if (cboFreeKeypad.Visible && cboFreeKeypad.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.mustSelectAConfOutput"));
            }

            if (cboBypassKey.Visible && cboBypassKey.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString("I18nConfig.Blocklock.mustSelectARAS"));
            }

            if (cboOutConf.Visible && cboOutConf.SelectedItem == null)
            {
                mensaje.AppendLine(Config.CultureResources.GetString(StringLookup.Lookup(653569040)));
            }
            
            //Si algun campo no tiene selección erronea se informa.
            if (mensaje.Length > 0)
            {
                MessageBox.Show(mensaje.ToString(), Config.CultureResources.GetString("I18nConfig.Blocklock.fieldIncomplete"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            //ENG: Items that are searched
            //ESP: Elementos a buscar

            CreatedElements createElements;
            // A null Tag becomes 0. The selection handlers store ints in the Tags, so the round
            // trip through ToString and int.Parse returns the same id.
            int idZone = cboZone.Tag != null ? int.Parse(cboZone.Tag.ToString()) : 0;
            int idGrantAccess = cboGrantAccessType.Tag != null ? int.Parse(cboGrantAccessType.Tag.ToString()) : 0;
            int idFilter1 = cboFilter1.Tag != null ? int.Parse(cboFilter1.Tag.ToString()) : 0;
            int idFilter2 = cboFilter2.Tag != null ? int.Parse(cboFilter2.Tag.ToString()) : 0;
            int idPanelBlocklock = cboPanelBlocklockNumeric.Tag != null ? int.Parse(cboPanelBlocklockNumeric.Tag.ToString()) : 0;
            int idOutConf = cboOutConf.Tag != null ? int.Parse(cboOutConf.Tag.ToString()) : 0;
            int idOut = cboOutput.Tag != null ? int.Parse(cboOutput.Tag.ToString()) : 0;
            int idControllerType = cboControllerType.Tag != null ? int.Parse(cboControllerType.Tag.ToString()) : 0;
            int idChangeOver = cboChangeOverFilter.Tag != null ? int.Parse(cboChangeOverFilter.Tag.ToString()) : 0;
            int idConfOutput = cboConfOutput.Tag != null ? int.Parse(cboConfOutput.Tag.ToString()) : 0;
            int idFreeKeypad = cboFreeKeypad.Tag != null ? int.Parse(cboFreeKeypad.Tag.ToString()) : 0;
            int idBypassKey = cboBypassKey.Tag != null ? int.Parse(cboBypassKey.Tag.ToString()) : 0;

            //ENG: Checked if option was chosen then do "thing to do".
            //ESP: Se comprueba si se ha seleccioando una opción y se realiza la acción correspondiente
            createElements = new CreatedElements();
            // Casts the combo index straight to BlocklockKind, so it relies on the index matching
            // the BlocklockKind values.
            switch ((BlocklockKind)cboBlocklock.SelectedIndex)
            {
                case BlocklockKind.BlocklockA:
                    // All three creators get the same options, built from every field whether
                    // visible or not. The timing value is multiplied by 60, so 5 becomes 300.
                    createElements = blocklockACreator.Create(new ConfigurationOptions(idZone, idGrantAccess, idFilter1, idFreeKeypad, idBypassKey,
                        idFilter2, idChangeOver, idPanelBlocklock, idOutConf, idOut, idConfOutput, cboZone.Text, cboGrantAccessType.Text, cboFilter1.Text,
                        cboFreeKeypad.Text, cboBypassKey.Text, cboFilter2.Text, cboChangeOverFilter.Text, cboOutput.Text, cboConfOutput.Text,
                        txtName.Text, idControllerType, cboControllerType.Text, int.Parse(cboTiming.Value.ToString())*60));
                    break;
                case BlocklockKind.BlocklockBWithRAS:
                    // Only this creator is handed the out-output dictionary before Create is
                    // called.
                    blocklockBWithRASCreator.SetUnconfiguredOutputResults(outputsOut);
                    createElements = blocklockBWithRASCreator.Create(new ConfigurationOptions(idZone, idGrantAccess, idFilter1, idFreeKeypad, idBypassKey,
                        idFilter2, idChangeOver, idPanelBlocklock, idOutConf, idOut, idConfOutput, cboZone.Text, cboGrantAccessType.Text, cboFilter1.Text,
                        cboFreeKeypad.Text, cboBypassKey.Text, cboFilter2.Text, cboChangeOverFilter.Text, cboOutput.Text, cboConfOutput.Text,
                        txtName.Text, idControllerType, cboControllerType.Text, int.Parse(cboTiming.Value.ToString())*60));
                    break;
                case BlocklockKind.LockWithRAS:
                    createElements = lockWithRASCreator.Create(new ConfigurationOptions(idZone, idGrantAccess, idFilter1, idFreeKeypad, idBypassKey,
                        idFilter2, idChangeOver, idPanelBlocklock, idOutConf, idOut, idConfOutput, cboZone.Text, cboGrantAccessType.Text, cboFilter1.Text,
                        cboFreeKeypad.Text, cboBypassKey.Text, cboFilter2.Text, cboChangeOverFilter.Text, cboOutput.Text, cboConfOutput.Text,
                        txtName.Text, idControllerType, cboControllerType.Text, int.Parse(cboTiming.Value.ToString())*60));
                    break;
            }

            //ENG: If all objects were created.
            //ESP: Si todos los elementos se han creado.
            if (createElements.success)
            {
                //ENG: Show summary report.
                //ESP: Muestra el informe

                BuildReport((BlocklockKind)cboBlocklock.SelectedIndex, createElements, out string report);
                // A failed creation shows nothing and leaves the dialog open. On success the
                // report dialog is shown, and this form closes only if that dialog returns OK.
                BlocklockConfigurationReport batch = new BlocklockConfigurationReport(report);

                if (batch.ShowDialog() == DialogResult.OK)
                {
                    Close(); //ENG: Close the form. //ESP: Cierra la ventana.
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // ENG: User has cancel the action.
            // ESP: El usuario ha cancelado la acción.
            Close();
        }

        /// <summary>
        /// Enum names are listed in declaration order; selecting index 0 fires the type handler
        /// immediately.
        /// </summary>
        private void LoadBlocklockTypes()
        {
            string[] name = Enum.GetNames(blocklockEnumType);

            cboBlocklock.Items.AddRange(name);

            if (cboBlocklock.Items.Count > 0)
                cboBlocklock.SelectedIndex = 0;
        }

        /// <summary>
        /// Lists the type-0 zones of this panel, sorted by name, storing each as id -&gt; "[id]
        /// name". zones is replaced before any items are added because selecting index 0 fires
        /// cboZone_SelectedIndexChanged, which reads it.
        /// </summary>
        private void LoadZones(ComboBox combo)
        {
            zones = new Dictionary<int, string>();

            using (IDbConnection conex = this.dbConnectionFactory.CreateConnection())
            {
                using (IDbCommand cmd = conex.CreateCommand())
                {
                    cmd.CommandText = "SELECT id_panel, Cast (name as varchar(50)) AS name FROM dbo.tb_zone_list WHERE src_detector_pnl_id = @src_detector_pnl_id  AND type = 0 ORDER BY name ASC";

                    cmd.AddParameter("@src_detector_pnl_id", DbType.Int32).Value = panelId;

                    List<string> items = new List<string>();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // A reader that comes back closed disables the combo and leaves it empty.
                        if (reader.IsClosed)
                        {
                            combo.Enabled = false;
                        }
                        else
                        {
                            while (reader.Read())
                            {
                                string text = string.Format("[{0}] {1}", reader.GetInt32(0), reader.GetString(1));
                                // Dictionary.Add throws if a zone id is repeated.
                                zones.Add(reader.GetInt32(0), text);
                                items.Add(text);
                            }
                        }
                    }

                    combo.Items.Clear();
                    combo.Items.AddRange(items.ToArray());

                    // Only a list of two or more zones gets a default choice. Example: with 1 zone
                    // nothing is selected; with 3 zones the first is selected.
                    if (combo.Items.Count > 1)
                        combo.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns id -&gt; name for the modules whose src_slot_panel_list equals panelId; the SQL
        /// casts each name to varchar(50).
        /// </summary>
        private Dictionary<int, string> GetPanelModules()
        {

            Dictionary<int, string> result = new Dictionary<int, string>();

            using (IDbConnection connection = this.dbConnectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT id_panel,Cast (name as varchar(50)) AS name FROM dbo.tb_cc_module WHERE src_slot_panel_list = @src_detector_pnl_id";
                    command.AddParameter("@src_detector_pnl_id", DbType.Int32).Value = this.panelId;

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(reader.GetInt32(0), reader.GetString(1));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns id -&gt; name for the type-0 slot panels whose destination is this panel;
        /// cboOutConf_DropDown subtracts the modules from this list.
        /// </summary>
        private Dictionary<int, string> GetSlotPanels()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();

            using (IDbConnection connection = dbConnectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT id_panel,Cast (name as varchar(50)) AS name FROM dbo.tb_slot_panel_list WHERE dst_panel_pnl_id=@src_detector_pnl_id AND type=0";
                    command.AddParameter("@src_detector_pnl_id", DbType.Int32).Value = this.panelId;

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(reader.GetInt32(0), reader.GetString(1));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the report from the dialog fields and the created lists. The inputs heading
        /// depends on which combos have a selection, but the created zones are listed regardless.
        /// Filters appear only when some were created, and outputs only when cboOutput has a Tag.
        /// </summary>
        private void BuildReport(BlocklockKind kind, CreatedElements created, out string res)
        {
            StringBuilder text = new StringBuilder();

            //ESP: Te indica el nombre de la creación.
            text.AppendLine(string.Format(Config.CultureResources.GetString("I18nConfig.Blocklock.creationName"), txtName.Text));

            if (cboZone.SelectedItem != null)
            {
                text.AppendLine();
                text.AppendLine(Config.CultureResources.GetString("I18nConfig.panelMenuItems.newPanel"));
                text.AppendLine(string.Format("\t{0}", cboZone.SelectedItem.ToString()));
            }

            //ESP: Muestra los filtros y zonas creados
            if (cboGrantAccessType.SelectedItem != null || cboFilter1.SelectedItem != null || cboFilter2.SelectedItem != null)
            {
                text.AppendLine();
                text.AppendLine(Config.CultureResources.GetString("I18nConfig.components.inputs") + ":");
            }

            foreach (string zone in created.ZonesCreated)
            {
                text.AppendLine(string.Format("\t{0}", zone));
            }

            if (created.filtersCreated.Count > 0)
            {
                text.AppendLine();
                text.AppendLine(Config.CultureResources.GetString("I18nConfig.configAlarmFilterMenu.title"));

                foreach (string filter in created.filtersCreated)
                {
                    text.AppendLine(String.Format("\t{0}", filter));
                }
            }

            if (cboOutput.Tag != null)
            {
                text.AppendLine();
                text.AppendLine(Config.CultureResources.GetString("I18nConfig.components.outputs") + ":");

                foreach (string output in created.OutputsCreated)
                {
                    text.AppendLine(String.Format("\t{0}", output));
                }
            }

            res = text.ToString();
        }

        /// <summary>
        /// Both check-box handlers read both boxes, since either change alters what every combo
        /// lists, and then rebuild the input and output combos.
        /// </summary>
        private void cboInput_CheckedChanged(object sender, EventArgs e)
        {
            includeIn = cboInput.Checked;
            includeOut = cboFunction.Checked;

            remakeInputCbos();
            remakeCbo(cboOutput, outputsIn, outputsOut);
            remakeCbo(cboConfOutput, outputsIn, outputsOut);
        }

        private void cboFunction_CheckedChanged(object sender, EventArgs e)
        {
            includeIn = cboInput.Checked;
            includeOut = cboFunction.Checked;

            remakeInputCbos();
            remakeCbo(cboOutput, outputsIn, outputsOut);
            remakeCbo(cboConfOutput, outputsIn, outputsOut);
        }

        #endregion Private Delegates

        #region Private Methods

        /// <summary>
        /// Rebuilds the seven input combos in turn; each call also strips every sibling's choice
        /// from every list in inputCombos.
        /// </summary>
        private void remakeInputCbos()
        {
            remakeCboWithOut(cboGrantAccessType, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboFilter1, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboFilter2, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboControllerType, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboChangeOverFilter, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboFreeKeypad, inputCombos, zonesIn, zonesOut);
            remakeCboWithOut(cboBypassKey, inputCombos, zonesIn, zonesOut);
        }

        /// <summary>
        /// Rebuilds every combo in cs except c through remakeCboWithOut, so c keeps its items and
        /// its choice while the others lose that choice.
        /// </summary>
        private void remakeCbo(ComboBox c, List<ComboBox> cs, Dictionary<int, string> first, Dictionary<int, string> second)
        {
            List<ComboBox> others = cs.FindAll(x => x != c);

            foreach (ComboBox other in others)
            {
                remakeCboWithOut(other, cs, first, second);
            }
        }

        /// <summary>
        /// Lists the slot panels that are not also modules. Contains on the dictionary compares key
        /// and value together, so a module removes a slot panel only when both the id and the name
        /// match. Example: slot {5,"A"} and module {5,"A"} leave nothing, while module {5,"B"}
        /// removes nothing.
        /// </summary>
        private void cboOutConf_DropDown(object sender, EventArgs e)
        {
            panels = GetSlotPanels();

            foreach (var pair in GetPanelModules())
            {
                if (panels.Contains(pair))
                    panels.Remove(pair.Key);
            }

            cboOutConf.Items.Clear();
            foreach (var item in panels)
            {
                cboOutConf.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
            }
        }

        /// <summary>
        /// Rebuilds c from the enabled dictionaries while keeping its choice. Clearing Items also
        /// clears SelectedItem, so the text is saved first. Afterwards each combo in cs loses the
        /// items chosen in the others, and the saved text is selected again. Example: with "[12]
        /// Door" chosen in cboFilter1, rebuilding cboFilter2 drops that item from it.
        /// </summary>
        private void remakeCboWithOut(ComboBox c, List<ComboBox> cs,
            Dictionary<int, string> first,
            Dictionary<int, string> second
        )
        {
            string nameItemSelected = null;

            if (selectedIndexes[c] >= 0 && c.Items.Count > 0)
            {
                nameItemSelected = c.SelectedItem?.ToString();
            }

            c.Items.Clear();

            if (includeIn)
            {
                foreach (var item in first)
                {
                    c.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
                }
            }

            if (includeOut)
            {
                foreach (var item in second)
                {
                    c.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
                }
            }

            foreach (var childCbo in cs)
            {
                // This pass updates every combo in cs, not only c. c has no selection at this
                // point, so its own choice is not removed from the other lists here.
                foreach (var parentCbo in cs.FindAll(x => x != childCbo && x.SelectedItem != null))
                {
                    childCbo.Items.Remove(parentCbo.SelectedItem);
                }

                if (childCbo.SelectedItem != null)
                {
                    selectedIndexes[childCbo] = childCbo.Items.IndexOf(childCbo.SelectedItem);
                    childCbo.SelectionLength = 0;
                }
            }

            // The saved text is added back if it was filtered out, so a choice does not vanish
            // just because its list was rebuilt.
            if (!nameItemSelected.IsNullOrEmpty())
            {
                if (!(c.Items.Contains(nameItemSelected)))
                    c.Items.Add(nameItemSelected);

                c.SelectedItem = nameItemSelected;
                selectedIndexes[c] = c.Items.IndexOf(nameItemSelected);
            }

            c.SelectionLength = 0;
        }

        /// <summary>
        /// Resolves against panels, which cboOutConf_DropDown has just filled with the filtered
        /// slot panels.
        /// </summary>
        private void cboOutConf_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTagFromSelection(sender, e,
                panels.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value)),
                new Dictionary<int, string>()
            );
        }

        private void cboChangeOverFilter_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        /// <summary>
        /// Output ids live in two raw dictionaries, so both are reformatted to match the item text.
        /// The other output combo is then rebuilt without this choice.
        /// </summary>
        private void cboConfOutput_DropDownClosed(object sender, EventArgs e)
        {
            SetTagFromSelection(sender, e,
                outputsIn.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value)),
                outputsOut.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value))
                );

            remakeCbo((ComboBox)sender, outputCombos, outputsIn, outputsOut);
        }

        private void cboOutput_DropDownClosed(object sender, EventArgs e)
        {

            SetTagFromSelection(sender, e,
                outputsIn.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value)),
                outputsOut.ToDictionary(p => p.Key, p => string.Format("[{0}] {1}", p.Key, p.Value))
                );

            remakeCbo((ComboBox)sender, outputCombos,
                outputsIn, outputsOut
                );
        }

        private void cboFreeKeypad_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        private void cboBypassKey_DropDownClosed(object sender, EventArgs e)
        {
            SetTagAndRefreshInputs(sender, e,
                zonesIn, zonesOut
                );
        }

        /// <summary>
        /// Rebuilds one combo from the enabled dictionaries without touching its siblings. A choice
        /// that is no longer listed is appended so it stays selected.
        /// </summary>
        private void remakeCbo(ComboBox c, Dictionary<int, string> first, Dictionary<int, string> second)
        {
            object selValue = c.SelectedItem;

            c.Items.Clear();

            if (includeIn)
            {
                foreach (var item in first)
                {
                    c.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
                }
            }

            if (includeOut)
            {
                foreach (var item in second)
                {
                    c.Items.Add(string.Format("[{0}] {1}", item.Key, item.Value));
                }
            }

            if (selValue != null && !c.Items.Contains(selValue))
                c.Items.Add(selValue);

            c.SelectedItem = selValue;
            c.SelectionLength = 0;
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Creates the controls, applies the localized layout resources and wires each control's
        /// handler. cboTiming allows values from 0 to 30, and cboInput starts checked.
        /// cboBlocklock, cboZone, cboPanelBlocklockNumeric and cboOutConf use DropDownList style,
        /// so they accept only listed items.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlocklockData));
            this.lblBlocklock = new System.Windows.Forms.Label();
            this.cboBlocklock = new System.Windows.Forms.ComboBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.cboZone = new System.Windows.Forms.ComboBox();
            this.lblZone = new System.Windows.Forms.Label();
            this.lblFilters = new System.Windows.Forms.Label();
            this.lblGrantAccessType = new System.Windows.Forms.Label();
            this.cboFilter1 = new System.Windows.Forms.ComboBox();
            this.cboFilter2 = new System.Windows.Forms.ComboBox();
            this.cboGrantAccessType = new System.Windows.Forms.ComboBox();
            this.lblPanelBlocklockNumeric = new System.Windows.Forms.Label();
            this.cboPanelBlocklockNumeric = new System.Windows.Forms.ComboBox();
            this.lblConfigin = new System.Windows.Forms.Label();
            this.lblControllerType = new System.Windows.Forms.Label();
            this.cboControllerType = new System.Windows.Forms.ComboBox();
            this.lblTiming = new System.Windows.Forms.Label();
            this.cboTiming = new System.Windows.Forms.NumericUpDown();
            this.lblOutput = new System.Windows.Forms.Label();
            this.cboOutput = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbxAdditionalConfig = new System.Windows.Forms.GroupBox();
            this.lblConfigout = new System.Windows.Forms.Label();
            this.cboConfOutput = new System.Windows.Forms.ComboBox();
            this.cboChangeOverFilter = new System.Windows.Forms.ComboBox();
            this.lblChangeFilter = new System.Windows.Forms.Label();
            this.cboFunction = new System.Windows.Forms.CheckBox();
            this.cboInput = new System.Windows.Forms.CheckBox();
            this.lblConfigurableOutput = new System.Windows.Forms.Label();
            this.cboOutConf = new System.Windows.Forms.ComboBox();
            this.cboFreeKeypad = new System.Windows.Forms.ComboBox();
            this.lblFreeKP = new System.Windows.Forms.Label();
            this.cboBypassKey = new System.Windows.Forms.ComboBox();
            this.lblBYK = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.cboTiming)).BeginInit();
            this.gbxAdditionalConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblBlocklock
            // 
            resources.ApplyResources(this.lblBlocklock, "lblBlocklock");
            this.lblBlocklock.Name = "lblBlocklock";
            // 
            // cboBlocklock
            // 
            resources.ApplyResources(this.cboBlocklock, "cboBlocklock");
            this.cboBlocklock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBlocklock.FormattingEnabled = true;
            this.cboBlocklock.Name = "cboBlocklock";
            this.cboBlocklock.SelectedIndexChanged += new System.EventHandler(this.cboBlocklock_SelectedIndexChanged);
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // cboZone
            // 
            this.cboZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboZone.FormattingEnabled = true;
            resources.ApplyResources(this.cboZone, "cboZone");
            this.cboZone.Name = "cboZone";
            this.cboZone.SelectedIndexChanged += new System.EventHandler(this.cboZone_SelectedIndexChanged);
            // 
            // lblZone
            // 
            resources.ApplyResources(this.lblZone, "lblZone");
            this.lblZone.Name = "lblZone";
            // 
            // lblFilters
            // 
            resources.ApplyResources(this.lblFilters, "lblFilters");
            this.lblFilters.Name = "lblFilters";
            // 
            // lblGrantAccessType
            // 
            resources.ApplyResources(this.lblGrantAccessType, "lblGrantAccessType");
            this.lblGrantAccessType.Name = "lblGrantAccessType";
            // 
            // cboFilter1
            // 
            this.cboFilter1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboFilter1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboFilter1.FormattingEnabled = true;
            resources.ApplyResources(this.cboFilter1, "cboFilter1");
            this.cboFilter1.Name = "cboFilter1";
            this.cboFilter1.DropDownClosed += new System.EventHandler(this.cboFilter1_DropDownClosed);
            // 
            // cboFilter2
            // 
            this.cboFilter2.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboFilter2.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboFilter2.FormattingEnabled = true;
            resources.ApplyResources(this.cboFilter2, "cboFilter2");
            this.cboFilter2.Name = "cboFilter2";
            this.cboFilter2.DropDownClosed += new System.EventHandler(this.cboFilter2_DropDownClosed);
            // 
            // cboGrantAccessType
            // 
            this.cboGrantAccessType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboGrantAccessType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboGrantAccessType.FormattingEnabled = true;
            resources.ApplyResources(this.cboGrantAccessType, "cboGrantAccessType");
            this.cboGrantAccessType.Name = "cboGrantAccessType";
            this.cboGrantAccessType.DropDownClosed += new System.EventHandler(this.cboGrantAccessType_DropDownClosed);
            // 
            // lblPanelBlocklockNumeric
            // 
            resources.ApplyResources(this.lblPanelBlocklockNumeric, "lblPanelBlocklockNumeric");
            this.lblPanelBlocklockNumeric.Name = "lblPanelBlocklockNumeric";
            // 
            // cboPanelBlocklockNumeric
            // 
            this.cboPanelBlocklockNumeric.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPanelBlocklockNumeric.FormattingEnabled = true;
            resources.ApplyResources(this.cboPanelBlocklockNumeric, "cboPanelBlocklockNumeric");
            this.cboPanelBlocklockNumeric.Name = "cboPanelBlocklockNumeric";
            this.cboPanelBlocklockNumeric.DropDown += new System.EventHandler(this.cboPanelBlocklockNumeric_DropDown);
            this.cboPanelBlocklockNumeric.SelectedIndexChanged += new System.EventHandler(this.cboPanelBlocklockNumeric_SelectedIndexChanged);
            // 
            // lblConfigin
            // 
            resources.ApplyResources(this.lblConfigin, "lblConfigin");
            this.lblConfigin.Name = "lblConfigin";
            // 
            // lblControllerType
            // 
            resources.ApplyResources(this.lblControllerType, "lblControllerType");
            this.lblControllerType.Name = "lblControllerType";
            // 
            // cboControllerType
            // 
            this.cboControllerType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboControllerType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboControllerType.FormattingEnabled = true;
            resources.ApplyResources(this.cboControllerType, "cboControllerType");
            this.cboControllerType.Name = "cboControllerType";
            this.cboControllerType.DropDownClosed += new System.EventHandler(this.cboControllerType_DropDownClosed);
            // 
            // lblTiming
            // 
            resources.ApplyResources(this.lblTiming, "lblTiming");
            this.lblTiming.Name = "lblTiming";
            // 
            // cboTiming
            // 
            resources.ApplyResources(this.cboTiming, "cboTiming");
            this.cboTiming.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.cboTiming.Name = "cboTiming";
            // 
            // lblOutput
            // 
            resources.ApplyResources(this.lblOutput, "lblOutput");
            this.lblOutput.Name = "lblOutput";
            // 
            // cboOutput
            // 
            this.cboOutput.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboOutput.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboOutput.FormattingEnabled = true;
            resources.ApplyResources(this.cboOutput, "cboOutput");
            this.cboOutput.Name = "cboOutput";
            this.cboOutput.DropDownClosed += new System.EventHandler(this.cboOutput_DropDownClosed);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gbxAdditionalConfig
            // 
            this.gbxAdditionalConfig.Controls.Add(this.cboFreeKeypad);
            this.gbxAdditionalConfig.Controls.Add(this.lblFreeKP);
            this.gbxAdditionalConfig.Controls.Add(this.cboBypassKey);
            this.gbxAdditionalConfig.Controls.Add(this.lblBYK);
            this.gbxAdditionalConfig.Controls.Add(this.lblConfigout);
            this.gbxAdditionalConfig.Controls.Add(this.cboConfOutput);
            this.gbxAdditionalConfig.Controls.Add(this.cboChangeOverFilter);
            this.gbxAdditionalConfig.Controls.Add(this.lblChangeFilter);
            this.gbxAdditionalConfig.Controls.Add(this.cboFunction);
            this.gbxAdditionalConfig.Controls.Add(this.cboInput);
            this.gbxAdditionalConfig.Controls.Add(this.cboFilter1);
            this.gbxAdditionalConfig.Controls.Add(this.cboGrantAccessType);
            this.gbxAdditionalConfig.Controls.Add(this.cboControllerType);
            this.gbxAdditionalConfig.Controls.Add(this.lblFilters);
            this.gbxAdditionalConfig.Controls.Add(this.lblControllerType);
            this.gbxAdditionalConfig.Controls.Add(this.lblGrantAccessType);
            this.gbxAdditionalConfig.Controls.Add(this.lblOutput);
            this.gbxAdditionalConfig.Controls.Add(this.cboOutput);
            this.gbxAdditionalConfig.Controls.Add(this.cboFilter2);
            this.gbxAdditionalConfig.Controls.Add(this.lblConfigin);
            resources.ApplyResources(this.gbxAdditionalConfig, "gbxAdditionalConfig");
            this.gbxAdditionalConfig.Name = "gbxAdditionalConfig";
            this.gbxAdditionalConfig.TabStop = false;
            // 
            // lblConfigout
            // 
            resources.ApplyResources(this.lblConfigout, "lblConfigout");
            this.lblConfigout.Name = "lblConfigout";
            // 
            // cboConfOutput
            // 
            this.cboConfOutput.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboConfOutput.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboConfOutput.FormattingEnabled = true;
            resources.ApplyResources(this.cboConfOutput, "cboConfOutput");
            this.cboConfOutput.Name = "cboConfOutput";
            this.cboConfOutput.DropDownClosed += new System.EventHandler(this.cboConfOutput_DropDownClosed);
            // 
            // cboChangeOverFilter
            // 
            this.cboChangeOverFilter.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboChangeOverFilter.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboChangeOverFilter.FormattingEnabled = true;
            resources.ApplyResources(this.cboChangeOverFilter, "cboChangeOverFilter");
            this.cboChangeOverFilter.Name = "cboChangeOverFilter";
            this.cboChangeOverFilter.DropDownClosed += new System.EventHandler(this.cboChangeOverFilter_DropDownClosed);
            // 
            // lblChangeFilter
            // 
            resources.ApplyResources(this.lblChangeFilter, "lblChangeFilter");
            this.lblChangeFilter.Name = "lblChangeFilter";
            // 
            // cboFunction
            // 
            resources.ApplyResources(this.cboFunction, "cboFunction");
            this.cboFunction.Name = "cboFunction";
            this.cboFunction.UseVisualStyleBackColor = true;
            this.cboFunction.CheckedChanged += new System.EventHandler(this.cboFunction_CheckedChanged);
            // 
            // cboInput
            // 
            resources.ApplyResources(this.cboInput, "cboInput");
            this.cboInput.Checked = true;
            this.cboInput.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cboInput.Name = "cboInput";
            this.cboInput.UseVisualStyleBackColor = true;
            this.cboInput.CheckedChanged += new System.EventHandler(this.cboInput_CheckedChanged);
            // 
            // lblConfigurableOutput
            // 
            resources.ApplyResources(this.lblConfigurableOutput, "lblConfigurableOutput");
            this.lblConfigurableOutput.Name = "lblConfigurableOutput";
            // 
            // cboOutConf
            // 
            this.cboOutConf.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOutConf.FormattingEnabled = true;
            resources.ApplyResources(this.cboOutConf, "cboOutConf");
            this.cboOutConf.Name = "cboOutConf";
            this.cboOutConf.DropDown += new System.EventHandler(this.cboOutConf_DropDown);
            this.cboOutConf.SelectedIndexChanged += new System.EventHandler(this.cboOutConf_SelectedIndexChanged);
            // 
            // cboFreeKeypad
            // 
            this.cboFreeKeypad.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboFreeKeypad.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboFreeKeypad.FormattingEnabled = true;
            resources.ApplyResources(this.cboFreeKeypad, "cboFreeKeypad");
            this.cboFreeKeypad.Name = "cboFreeKeypad";
            this.cboFreeKeypad.DropDownClosed += new System.EventHandler(this.cboFreeKeypad_DropDownClosed);
            // 
            // lblFreeKP
            // 
            resources.ApplyResources(this.lblFreeKP, "lblFreeKP");
            this.lblFreeKP.Name = "lblFreeKP";
            // 
            // cboBypassKey
            // 
            this.cboBypassKey.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboBypassKey.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboBypassKey.FormattingEnabled = true;
            resources.ApplyResources(this.cboBypassKey, "cboBypassKey");
            this.cboBypassKey.Name = "cboBypassKey";
            this.cboBypassKey.DropDownClosed += new System.EventHandler(this.cboBypassKey_DropDownClosed);
            // 
            // lblBYK
            // 
            resources.ApplyResources(this.lblBYK, "lblBYK");
            this.lblBYK.Name = "lblBYK";
            // 
            // BlocklockData
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblConfigurableOutput);
            this.Controls.Add(this.cboOutConf);
            this.Controls.Add(this.gbxAdditionalConfig);
            this.Controls.Add(this.lblZone);
            this.Controls.Add(this.lblTiming);
            this.Controls.Add(this.cboTiming);
            this.Controls.Add(this.lblPanelBlocklockNumeric);
            this.Controls.Add(this.cboPanelBlocklockNumeric);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblBlocklock);
            this.Controls.Add(this.cboBlocklock);
            this.Controls.Add(this.cboZone);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BlocklockData";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.BlocklockData_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cboTiming)).EndInit();
            this.gbxAdditionalConfig.ResumeLayout(false);
            this.gbxAdditionalConfig.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Private Methods

        #region Private Fields

        private System.ComponentModel.IContainer components = null;
        private Label lblBlocklock;
        private ComboBox cboBlocklock;
        private TextBox txtName;
        private Label lblName;
        private Label lblZone;
        private Label lblGrantAccessType;
        private Label lblFilters;
        private Label lblConfigin;
        private Label lblOutput;
        private ComboBox cboFilter1;
        private ComboBox cboFilter2;
        private ComboBox cboOutput;
        private ComboBox cboGrantAccessType;
        private Button btnOk;
        private Button btnCancel;
        private ComboBox cboZone;
        private Label lblPanelBlocklockNumeric;
        private ComboBox cboPanelBlocklockNumeric;
        private Label lblControllerType;
        private ComboBox cboControllerType;
        private Label lblTiming;
        /// <summary>
        /// A NumericUpDown holding 0 to 30; btnOk_Click multiplies its value by 60.
        /// </summary>
        private NumericUpDown cboTiming;
        private GroupBox gbxAdditionalConfig;
        /// <summary>
        /// Check boxes whose state sets includeIn and includeOut.
        /// </summary>
        private CheckBox cboInput;
        private CheckBox cboFunction;
        private Label lblConfigurableOutput;
        private ComboBox cboOutConf;
        private ComboBox cboChangeOverFilter;
        private Label lblChangeFilter;
        private Label lblConfigout;
        private ComboBox cboConfOutput;
        private ComboBox cboFreeKeypad;
        private Label lblFreeKP;
        private ComboBox cboBypassKey;
        private Label lblBYK;
        #endregion Private Fields
    }
}
