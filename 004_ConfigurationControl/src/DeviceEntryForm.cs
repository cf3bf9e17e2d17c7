using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BraleNix.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

#pragma warning disable 1591 // Отсутствует комментарий XML для открытого видимого типа или члена
/// <summary>
/// Dialog for one device row in PROJECTS_DEVICES, keyed by project and device id. OK inserts or
/// updates the row, No deletes it, Cancel changes nothing. OK and No also clean dependent records
/// and refresh the reports.
/// </summary>
internal sealed class DeviceEntryForm : Form
{ // Класс формы ввода настроек устройства и объекта.
    
    // Типы устройства.
    private const int NoType = 0;
    private const int PdrType = 1;
    private const int DprType = 2;
    
    // Общие поля.
    private readonly Type _bitsPerDprNType;
    private readonly Type _bitsPerAirFlowType;
    private readonly Type _bitsPerPdrsDprsType;
    private readonly IDbConnection _connection;
    private readonly Action _updateReportAction;
    private readonly int _projectId;
    private readonly int _deviceId;
    private readonly System.Collections.Generic.HashSet<long> _addressSet;
    private readonly bool _isChanging;
    private int _dprAddress1;
    private int _dprAddress2;
    private int _airFlowType;
    private long _dprValue;
    /// <summary>
    /// Address text is one or two hex digits, a dot, then one to five hex digits. Only upper-case
    /// A-F match because no IgnoreCase option is set. Example: "0F.0001A" gives 15 and 26.
    /// </summary>
    private readonly Regex _dprRegex = new Regex(@"^([0-9A-F]{1,2})\.([0-9A-F]{1,5})$", RegexOptions.Singleline);
    /// <summary>
    /// Object value is one to sixteen upper-case hex digits, so up to 64 bits before the signed
    /// parse in TryGetDeviceObjectValue.
    /// </summary>
    private readonly Regex _objectRegex = new Regex(@"^[0-9A-F]{1,16}$", RegexOptions.Singleline);
    
    // Элементы пользовательского интерфейса.
    private IContainer components;
    private GroupBox settingsGroupBox;
    private TextBox deviceFullNameTextBox;
    private Label deviceFullNameLabel;
    private ComboBox bitsPerColumnComboBox;
    private Label bitsPerColumnLabel;
    private TextBox deviceTextBox;
    private Label deviceLabel;
    private Button cancelButton;
    private Button deleteButton;
    private Button okButton;
    private TextBox objectTextBox;
    private Label objectLabel;
    
    /// <summary>
    /// The enum types must be resolved before InitializeComponent. The combo box data source is set
    /// from _bitsPerDprNType straight after it.
    /// </summary>
    internal DeviceEntryForm(int projectId, int deviceId, IDbConnection connection, TypeMaker typeMaker, Action updateReportForms)
    { // Конструктор по параметрам вызывает метод инициализации формы.
        _bitsPerDprNType = typeMaker.GetDefType("BitsPerDprN");
        _bitsPerAirFlowType = typeMaker.GetDefType("BitsPerAirFlow");
        _bitsPerPdrsDprsType = typeMaker.GetDefType("BitsPerPdrsDprs");
        _projectId = projectId;
        _deviceId = deviceId;
        _connection = connection;
        _updateReportAction = updateReportForms;
        _addressSet = new System.Collections.Generic.HashSet<long>();
        InitializeComponent();
        bitsPerColumnComboBox.DataSource = Enum.GetValues(_bitsPerDprNType);
        // A device that already has a row is opened for editing: the address stays read-only and
        // Delete is enabled. Otherwise the occupied addresses are loaded so that duplicates can be
        // refused.
        _isChanging = TryGetDeviceSettings();
        deleteButton.Enabled = _isChanging;
        deviceTextBox.ReadOnly = _isChanging;
        if(_isChanging)
        {
            UpdateDeviceInfo();
            return;
        } // конец if
        FillAddressSet();
        ResetDeviceInfo();
    }
    
    /// <summary>
    /// Returns an empty string for a new device. For an existing one it returns "DPR: n", adding ".
    /// name" when the address maps to a named enum member. Here n is the decimal value of the part
    /// after the dot.
    /// </summary>
    internal string BuildSummary()
    { // Метод формирует полное имя объекта.
        if(!_isChanging)
        {
            return string.Empty;
        } // конец if
        StringBuilder resultStringBuilder = new StringBuilder(SimpleObjectName());
        string memberName = GetDeviceName();
        if(!string.IsNullOrEmpty(memberName))
        {
            resultStringBuilder.Append(". ").Append(memberName);
        } // конец if
        return resultStringBuilder.ToString();
    }
    
    internal DialogResult RunDialog()
    { // Метод выполняет вызов формы, сохранение изменений устройства и обновление окон отчётов.
        DialogResult dialogResult = ShowDialog();
        switch(dialogResult)
        {
            case DialogResult.OK:
            {
                // Edit mode updates only AIRFlow and ObjectValue. Address and No are never
                // rewritten, because the address box is read-only.
                if(_isChanging)
                {
                    SaveSearchInformation();
                } // конец вложенного if
                else
                {
                    CreateRecord();
                } // конец вложенного else
                // Cleaning runs after the insert or update, so it reads the device row as it is
                // after the change.
                CleanDeviceRecords();
                _updateReportAction();
                break;
            } // конец секции case OK
            case DialogResult.No:
            {
                CleanDeviceRecords();
                DeleteRecord();
                _updateReportAction();
                break;
            } // конец секции case No
        } // конец switch
        return dialogResult;
    }
    
    private string SimpleObjectName()
    { // Метод формирует простое имя объекта из номера DPR.
        return string.Format("DPR: {0}", _dprAddress2);
    }
    
    // Работа с базой данных.
    private void FillAddressSet()
    { // Метод заполняет множество уже занятых адресов проекта.
        using(IDbCommand select = _connection.CreateCommand())
        {
            // Every row of the project is loaded, whatever its DeviceId, so a new address is
            // checked against all devices in the project.
            select.CommandText = "SELECT Address, No, AIRFlow FROM PROJECTS_DEVICES WHERE ProjectId = :ProjectId";
            select.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            using(IDataReader reader = select.ExecuteReader())
            {
                int addressOrdinal = reader.GetOrdinal("Address");
                int numberOrdinal = reader.GetOrdinal("No");
                int typeOrdinal = reader.GetOrdinal("AIRFlow");
                while(reader.Read())
                {
                    int address = reader.GetInt32(addressOrdinal);
                    int number = reader.GetInt32(numberOrdinal);
                    int type = reader.GetInt32(typeOrdinal);
                    _addressSet.Add(MakeAddressKey(type, address, number));
                } // конец while
            } // конец using чтения
        } // конец using команды
    }
    
    private void CleanDeviceRecords()
    { // Метод извлекает данные устройства проекта и удаляет связанные с ним записи.
        using(IDbCommand update = _connection.CreateCommand())
        {
            // Only the row of this device is read, and Read is not checked. A device with no row
            // makes GetInt32 throw.
            update.CommandText = "SELECT ProjectDeviceId, DeviceIndex FROM PROJECTS_DEVICES WHERE ProjectId = :ProjectId AND DeviceId = :DeviceId";
            update.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            update.AddParameter("DeviceId", DbType.Int32).Value = _deviceId;
            int projectDeviceId;
            int deviceIndex;
            using(IDataReader reader = update.ExecuteReader())
            {
                // Извлечение данных из БД выполняется без дополнительных проверок.
                reader.Read();
                projectDeviceId = reader.GetInt32(0);
                deviceIndex = reader.GetInt32(1);
            } // конец using чтения
            // The same command object is reused for the cleanup, so the ProjectId and DeviceId
            // parameters must be cleared first.
            update.Parameters.Clear();
            DeviceDataCleaner.DeleteDeviceRecords(projectDeviceId, ATSDevices.DPR, deviceIndex, update);
        } // конец using команды
    }
    
    private void ResetDeviceInfo()
    { // Метод сбрасывает информацию об устройстве.
        deviceFullNameTextBox.Text = string.Empty;
        bitsPerColumnComboBox.Enabled = false;
        bitsPerColumnComboBox.SelectedItem = Enum.ToObject(_bitsPerDprNType, 0);
        okButton.Enabled = false;
    }
    
    /// <summary>
    /// Packs type into bits 0-7, the first address part into bits 8-15 and the second into bits 16
    /// and up. Example: type 1, 0x0F, 0x1A gives 0x1A0F01. The first part is at most 0x3F, so
    /// nothing overlaps.
    /// </summary>
    private static long MakeAddressKey(int airFlowType, int dprAddress1, int dprAddress2)
    { // Метод формирует ключ адреса устройства.
        return (long)dprAddress2 << 16 | (long)dprAddress1 << 8 | airFlowType;
    }
    
    // Сохранение устройства.
    private void SaveSearchInformation()
    { // Метод необходим для сохранения изменённых параметров устройства.
        using(IDbCommand update = _connection.CreateCommand())
        {
            update.CommandText = "UPDATE PROJECTS_DEVICES SET AIRFlow = :AIRFlow, ObjectValue = :NewValue WHERE ProjectId = :ProjectId AND DeviceId = :DeviceId";
            update.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            update.AddParameter("DeviceId", DbType.Int32).Value = _deviceId;
            update.AddParameter("NewValue", DbType.Int64).Value = _dprValue;
            update.AddParameter("AIRFlow", DbType.Int32).Value = _airFlowType;
            update.ExecuteNonQuery();
        } // конец using
    }
    
    // Удаление устройства.
    private void DeleteRecord()
    { // Метод необходим для удаления устройства.
        if(!_isChanging)
        {
            return;
        } // конец if
        using(IDbCommand delete = _connection.CreateCommand())
        {
            // Rows are matched by Address and No, not by DeviceId, using the values loaded in
            // TryGetDeviceSettings.
            delete.CommandText = "DELETE FROM PROJECTS_DEVICES WHERE ProjectId = :ProjectId AND Address = :Address AND No = :No";
            delete.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            delete.AddParameter("No", DbType.Int32).Value = _dprAddress2;
            delete.AddParameter("Address", DbType.Int32).Value = _dprAddress1;
            delete.ExecuteNonQuery();
        } // конец using
    }
    
    // Добавление устройства.
    private void CreateRecord()
    { // Метод необходим для добавления нового устройства.
        using(IDbCommand insert = _connection.CreateCommand())
        {
            insert.CommandText = "INSERT INTO PROJECTS_DEVICES(ProjectId, DeviceId, Address, No, AIRFlow, ObjectValue) VALUES(:ProjectId, :DeviceId, :Address, :No, :AIRFlow, :ObjectValue)";
            insert.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            insert.AddParameter("DeviceId", DbType.Int32).Value = _deviceId;
            insert.AddParameter("Address", DbType.Int32).Value = _dprAddress1;
            insert.AddParameter("No", DbType.Int32).Value = _dprAddress2;
            insert.AddParameter("AIRFlow", DbType.Int32).Value = _airFlowType;
            insert.AddParameter("ObjectValue", DbType.Int64).Value = _dprValue;
            insert.ExecuteNonQuery();
        } // конец using
    }
    
    private bool TryGetDeviceSettings()
    { // Метод выполняет получение настроек устройства из базы данных.
        using(IDbCommand search = _connection.CreateCommand())
        {
            search.CommandText = "SELECT Address, No, ObjectValue, AIRFlow FROM PROJECTS_DEVICES WHERE ProjectId = :ProjectId AND DeviceId = :DeviceId";
            search.AddParameter("ProjectId", DbType.Int32).Value = _projectId;
            search.AddParameter("DeviceId", DbType.Int32).Value = _deviceId;
            using(IDataReader reader = search.ExecuteReader())
            {
                if(!reader.Read())
                {
                    return false;
                } // конец if
                // Columns are looked up by name. The SELECT order therefore does not matter here.
                _dprAddress1 = reader.GetInt32(reader.GetOrdinal("Address"));
                _dprAddress2 = reader.GetInt32(reader.GetOrdinal("No"));
                _dprValue = reader.GetInt64(reader.GetOrdinal("ObjectValue"));
                _airFlowType = reader.GetInt32(reader.GetOrdinal("AIRFlow"));
                return true;
            } // конец using чтения
        } // конец using команды
    }
    
    // Разбор введённых данных.
    private bool CheckDPRAddress()
    { // Метод выполняет проверку задания адреса прибора.
        Match match = _dprRegex.Match(deviceTextBox.Text ?? string.Empty);
        // The parse writes the fields even when the range check later fails. Callers reset the
        // display on false but do not restore the fields.
        return match.Success
        && int.TryParse(match.Groups[1].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _dprAddress1)
        && int.TryParse(match.Groups[2].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _dprAddress2)
        && _dprAddress1 >= 0
        && _dprAddress1 <= 0x3F
        && _dprAddress2 >= 0
        && _dprAddress2 <= 0xFFFFF;
    }
    private bool TryGetDeviceObjectValue()
    { // Метод пытается разобрать строку объекта.
        Match match = _objectRegex.Match(objectTextBox.Text ?? string.Empty);
        // The regex allows 16 digits, but long.TryParse with the hex style reads digits above
        // 7FFF... as negative values. The result is ignored by its only caller, so _dprValue keeps
        // its last good value.
        return
        match.Success
        && long.TryParse(match.Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _dprValue);
    }
    private void FilterAirFlowType()
    { // Метод устанавливает значение _airFlowType в соответствии с _dprAddress1.
        bool mayBePdrType = Enum.IsDefined(_bitsPerAirFlowType, _dprAddress1);
        bool mayBeDprtype = Enum.IsDefined(_bitsPerPdrsDprsType, _dprAddress1);
        // Bit 0 is set when the address is defined in the airflow enum, bit 1 when it is defined
        // in the PDRS/DPRS enum. When both are set (value 3), the default branch leaves
        // _airFlowType unchanged.
        switch((mayBePdrType ? 1 : 0) | ( mayBeDprtype ? 2 : 0))
        {
            default: return;
            case 0:
            {
                _airFlowType = NoType;
                break;
            } // конец секции case 0
            case 1:
            {
                _airFlowType = PdrType;
                break;
            } // конец секции case 1
            case 2:
            {
                _airFlowType = DprType;
                break;
            } // конец секции case 2
        } // конец switch
    }
    
    // Вывод устройства и объекта на экран.
    private void UpdateDeviceInfo()
    { // Метод обновляет панели с информацией об устройстве и об объекте.
        // The combo box is enabled only for new devices. Its selection is shown only when
        // _airFlowType is a member of the BitsPerDprN enum.
        bitsPerColumnComboBox.Enabled = !_isChanging;
        if(Enum.IsDefined(_bitsPerDprNType, _airFlowType))
        {
            bitsPerColumnComboBox.SelectedItem = Enum.ToObject(_bitsPerDprNType, _airFlowType);
        } // конец if
        if(deviceTextBox.ReadOnly)
        {
            deviceTextBox.Text = GetDPRAddressFromDevice();
        } // конец if
        objectTextBox.Text = GetObjectInfoString();
        deviceFullNameTextBox.Text = GetDeviceName();
        UpdateButtons();
    }
    private void UpdateButtons()
    { // Метод задает доступность кнопки подтверждения в зависимости от введённых данных.
        string deviceAddress = GetDPRAddressFromDevice();
        string deviceText = deviceTextBox.Text;
        string objectValue = GetObjectInfoString();
        string objectText = objectTextBox.Text;
        // The text must equal the canonical formatting, compared case-insensitively. So "F.1A"
        // parses but does not enable OK; only "0F.0001A" does.
        bool checkDataMatches = !string.IsNullOrEmpty(deviceAddress) && StringComparer.OrdinalIgnoreCase.Equals(deviceAddress, deviceText);
        bool objectMatches = !string.IsNullOrEmpty(objectValue) && StringComparer.OrdinalIgnoreCase.Equals(objectValue, objectText);
        bool isAIRFlowTypeDefined = _airFlowType != NoType && bitsPerColumnComboBox.SelectedItem != null && Enum.IsDefined(_bitsPerDprNType, _airFlowType);
        // Duplicate check applies only to new devices. An edited device keeps its own address.
        bool isTheSameAddress = _isChanging || !_addressSet.Contains(MakeAddressKey(_airFlowType, _dprAddress1, _dprAddress2));
        // Non-short-circuit & evaluates all flags. && then adds the per-type address rule.
        okButton.Enabled =
        checkDataMatches
        & objectMatches
        & isAIRFlowTypeDefined
        & isTheSameAddress
        && IsNewImprovedDevice(_airFlowType, _dprAddress1);
    }
    private static bool IsNewImprovedDevice(int airFlowType, int dprAddress1)
    { // Метод проверяет, является ли устройство новым улучшенным устройством.
        // Only these two combinations are accepted: PDR with first address 15, and DPR with 30.
        return ( airFlowType == PdrType && dprAddress1 == 15 )
            || ( airFlowType == DprType && dprAddress1 == 30 );
    }
    private string GetDPRAddressFromDevice()
    { // Метод формирует строковое представление адреса прибора.
        // X2 and X5 pad with zeros, giving the canonical text that UpdateButtons compares against.
        return string.Format("{0:X2}.{1:X5}", _dprAddress1, _dprAddress2);
    }
    private string GetObjectInfoString()
    { // Метод формирует строковое представление значения объекта.
        // {0:X} gives upper-case hex with no padding, so the object box must hold no leading zeros
        // for OK to enable.
        return string.Format("{0:X}", _dprValue);
    }
    private Type AirFlowHardwareType()
    { // Метод возвращает тип аппаратных данных для текущего типа устройства.
        switch(_airFlowType)
        {
            default: return null;
            case NoType: return null;
            case PdrType: return _bitsPerAirFlowType;
            case DprType: return _bitsPerPdrsDprsType;
        } // конец switch
    }
    private string GetDeviceName()
    { // Метод возвращает имя устройства по его адресу.
        Type airFlowType = AirFlowHardwareType();
        if(airFlowType == null)
        {
            return null;
        } // конец if
        if(!Enum.IsDefined(airFlowType, _dprAddress1))
        {
            return null;
        } // конец if
        return Enum.GetName(airFlowType, _dprAddress1);
    }
    
    // Обработчики событий.
    private void DeviceAddressTextChanged(object sender, EventArgs e)
    { // Обработка события изменения адреса устройства.
        // In edit mode the address is fixed, so typing is ignored.
        if(deviceTextBox.ReadOnly)
        {
            return;
        } // конец if
        if(!CheckDPRAddress())
        {
            ResetDeviceInfo();
            return;
        } // конец if
        FilterAirFlowType();
        UpdateDeviceInfo();
    }
    private void ObjectValueKeyPress(object sender, KeyPressEventArgs e)
    { // Обработка события нажатия клавиши: допускаются только шестнадцатеричные цифры.
        // The key is upper-cased first, so lower-case a-f reach the box as A-F and match
        // _objectRegex. Backspace (0x08) and the letters A-F are allowed through.
        e.KeyChar = char.ToUpper(e.KeyChar);
        if(!char.IsDigit(e.KeyChar) && e.KeyChar != (char)0x08 && e.KeyChar != 0x41 && e.KeyChar != 0x42 && e.KeyChar != 0x43 && e.KeyChar != 0x44 && e.KeyChar != 0x45 && e.KeyChar != 0x46)
        {
            e.Handled = true;
        } // конец if
    }
    /// <summary>
    /// This does not call UpdateButtons. Editing the object value alone does not re-evaluate OK.
    /// </summary>
    private void FilterTextChanged(object sender, EventArgs e)
    { // Обработка события изменения значения объекта.
        TryGetDeviceObjectValue();
    }
    protected override void Dispose(bool disposing)
    { // Метод освобождает ресурсы формы.
        if(disposing && (components != null))
        {
            components.Dispose();
        } // конец if
        base.Dispose(disposing);
    }
    
    private void InitializeComponent()
    { // Метод создаёт и размещает элементы формы.
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceEntryForm));
        settingsGroupBox = new GroupBox();
        objectTextBox = new TextBox();
        objectLabel = new Label();
        deviceFullNameTextBox = new TextBox();
        deviceFullNameLabel = new Label();
        bitsPerColumnComboBox = new ComboBox();
        bitsPerColumnLabel = new Label();
        deviceTextBox = new TextBox();
        deviceLabel = new Label();
        cancelButton = new Button();
        deleteButton = new Button();
        okButton = new Button();
        settingsGroupBox.SuspendLayout();
        this.SuspendLayout();
        // settingsGroupBox
        settingsGroupBox.Controls.Add(objectTextBox);
        settingsGroupBox.Controls.Add(objectLabel);
        settingsGroupBox.Controls.Add(deviceFullNameTextBox);
        settingsGroupBox.Controls.Add(deviceFullNameLabel);
        settingsGroupBox.Controls.Add(bitsPerColumnComboBox);
        settingsGroupBox.Controls.Add(bitsPerColumnLabel);
        settingsGroupBox.Controls.Add(deviceTextBox);
        settingsGroupBox.Controls.Add(deviceLabel);
        resources.ApplyResources(settingsGroupBox, "settingsGroupBox");
        settingsGroupBox.Name = "settingsGroupBox";
        settingsGroupBox.TabStop = false;
        // objectTextBox
        resources.ApplyResources(objectTextBox, "objectTextBox");
        objectTextBox.Name = "objectTextBox";
        objectTextBox.TextChanged += new EventHandler(FilterTextChanged);
        objectTextBox.KeyPress += new KeyPressEventHandler(ObjectValueKeyPress);
        // objectLabel
        resources.ApplyResources(objectLabel, "objectLabel");
        objectLabel.Name = "objectLabel";
        // deviceFullNameTextBox
        resources.ApplyResources(deviceFullNameTextBox, "deviceFullNameTextBox");
        deviceFullNameTextBox.Name = "deviceFullNameTextBox";
        deviceFullNameTextBox.ReadOnly = true;
        // deviceFullNameLabel
        resources.ApplyResources(deviceFullNameLabel, "deviceFullNameLabel");
        deviceFullNameLabel.Name = "deviceFullNameLabel";
        // bitsPerColumnComboBox
        bitsPerColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        bitsPerColumnComboBox.FormattingEnabled = true;
        resources.ApplyResources(bitsPerColumnComboBox, "bitsPerColumnComboBox");
        bitsPerColumnComboBox.Name = "bitsPerColumnComboBox";
        // bitsPerColumnLabel
        resources.ApplyResources(bitsPerColumnLabel, "bitsPerColumnLabel");
        bitsPerColumnLabel.Name = "bitsPerColumnLabel";
        // deviceTextBox
        resources.ApplyResources(deviceTextBox, "deviceTextBox");
        deviceTextBox.Name = "deviceTextBox";
        deviceTextBox.TextChanged += new EventHandler(DeviceAddressTextChanged);
        // deviceLabel
        resources.ApplyResources(deviceLabel, "deviceLabel");
        deviceLabel.Name = "deviceLabel";
        // cancelButton
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        // deleteButton
        resources.ApplyResources(deleteButton, "deleteButton");
        deleteButton.DialogResult = DialogResult.No;
        deleteButton.Name = "deleteButton";
        deleteButton.UseVisualStyleBackColor = true;
        // okButton
        resources.ApplyResources(okButton, "okButton");
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        // DeviceEntryForm
        AcceptButton = okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        this.Controls.Add(settingsGroupBox);
        this.Controls.Add(cancelButton);
        this.Controls.Add(deleteButton);
        this.Controls.Add(okButton);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "DeviceEntryForm";
        settingsGroupBox.ResumeLayout(false);
        settingsGroupBox.PerformLayout();
        this.ResumeLayout(false);
    }
}
#pragma warning restore 1591 // Отсутствует комментарий XML для открытого видимого типа или члена
