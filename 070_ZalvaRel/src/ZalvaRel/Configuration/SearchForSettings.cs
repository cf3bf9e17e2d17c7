using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ZalvaRel.Extensions;

namespace ZalvaRel.Configuration {
	/// <summary>Класс окна для поиска устройств по Настройкам</summary>
	public class SearchForSettings : Form {

		/// <summary>Строка для поиска</summary>
		private string _sFind;

		/// <summary>Схема свойств CP</summary>
		private PropertyBuilder _curPropBuilder;

		/// <summary>PropBag-и по CP (pkey - тип устройства, pvalue - до 5-ти строк настроек)</summary>
		private Dictionary<TTreeDeviceData, PropBag> _curPropBags;

		/// <summary>Делегат для выделения устройства таблицы "Устройства CP"</summary>
		private Action<string> _selectEntityData;

		/// <summary>Делегат для выделения устройства таблицы "Настройки"</summary>
		private Action<string> _selectSettingData;

		/// <summary>Индекс строки, на которой стоит курсор мыши 
		/// при нажатии кнопки выбора из списка найденных</summary>
		private int _goToIndex;

		private IContainer components;
		private Button _btnSearch;
		private Button _btnGoToSettings;
		private Panel _panelSearch;
		private TextBox _tboxSearch;
		private Panel _panelResult;
		private ListView _listResult;
		private ColumnHeader _colDevice;
		private ColumnHeader _colSetting;
		private ColumnHeader _colGoTo;
		private Label _lblSearch;
		private CheckBox _checkCase;

		/// <summary>Конструктор класса SearchForSettings</summary>
		/// <param name="propBuilder">Схема свойств CP</param>
		/// <param name="propBags">PropBag-и по CP</param>
		/// <param name="SelectEntityData">Делегат для выделения устройства таблицы "Устройства CP"</param>
		/// <param name="SelectSettingData">Делегат для выделения устройства таблицы "Настройки"</param>
		public SearchForSettings(PropertyBuilder propBuilder, Dictionary<TTreeDeviceData, PropBag> propBags,
		                         Action<string> SelectEntityData, Action<string> SelectSettingData) {

			InitializeComponent();

			_tboxSearch.Clear();
			_listResult.Items.Clear();
			_btnSearch.Enabled = true;
			_btnGoToSettings.Enabled = true;

			_curPropBuilder = propBuilder;
			_curPropBags = propBags;

			_selectEntityData = SelectEntityData;
			_selectSettingData = SelectSettingData;

			_checkCase.Checked = false;
		}

		/// <summary>Обработчик СОБЫТИЯ _btnClear_Click - очистка окна поиска</summary>
		/// <returns>None</returns>
		private void _btnClear_Click(object sender, EventArgs e) {

			_tboxSearch.Clear();
			_listResult.Items.Clear();

			_btnSearch.Enabled = true;
			_btnGoToSettings.Enabled = true;
			_checkCase.Checked = false;
		}

		/// <summary>Обработчик СОБЫТИЯ _tboxSearch_TextChanged - присваиваем
		/// переменной _sFind текст из поискового поля</summary>
		/// <returns>None</returns>
		private void _tboxSearch_TextChanged(object sender, EventArgs e) {
			_sFind = _tboxSearch.Text;
		}

		/// <summary>Обработчик СОБЫТИЯ _btnSearch_Click - ищем, что ввёл 
		/// пользователь в поле поисковика</summary>
		/// <returns>None</returns>
		private void _btnSearch_Click(object sender, EventArgs e) {

			_listResult.Items.Clear();

			// Nothing runs until at least two characters are typed. _sFind stays null until the
			// first TextChanged, so the null check covers a search before any typing.
			if (_sFind == null || _sFind.Length < 2)
				return;

			// Any exception ends the whole search silently. Rows already added for earlier devices
			// stay in the list.
			try {
				foreach (var iter in _curPropBags) {
					var lstSearch = new List<ListViewItem>();
					// Each device gets a fresh list, so only non-empty results are added to the
					// view.
					FindSettingsInPropbetter(iter, _sFind, lstSearch);
					if (lstSearch.Count != 0) {
						//Добавляем pvalue - PropBag-и (до 5-ти строк в Настройках) в список
						//на панели поиска
						_listResult.Items.AddRange(lstSearch.ToArray());
					}
				}
			}
			catch (Exception) {
			}
		}

		/// <summary>Обработчик СОБЫТИЯ _btnExit_Click - выход из поисковика</summary>
		/// <returns>None</returns>
		private void _btnExit_Click(object sender, EventArgs e) {

			_tboxSearch.Clear();
			_listResult.Items.Clear();

			Close();
		}

		/// <summary>Поиск текста в PropBag-и</summary>
		/// <param name="entry">PropBag по-одному</param>
		/// <param name="text">Текст для поиска</param>
		/// <param name="found">Лист с найденными PropertySpec-ами</param>
		/// <returns>None</returns>
		private void FindSettingsInPropbetter(KeyValuePair<TTreeDeviceData, PropBag> entry, string text, List<ListViewItem> found) {

			//Основные настройки
			foreach (PropertySpec iter in entry.Value.PropertySpecList.Cast<object>().Select(obj => (PropertySpec)obj).ToList()) {
				// A setting without nested settings is matched on its own value only.
				if (iter.SubProperty == null) {
					//Если настройки не имеют Subproperties - простое сравнение строк
					if (_checkCase.Checked) {
						// This overload builds a case-sensitive regex. The typed text is escaped
						// before it is placed into the pattern, so it is matched literally.
						if (FindSettingsName(iter.GetValue(), text)) {
							FindSettingsForShow(iter, entry.Key.Caption, found);
						}
					}
					else {
						//Если "Игнорировать регистр"
						if (FindSettingsName(iter.GetValue(), text, System.StringComparison.InvariantCultureIgnoreCase)) {
							FindSettingsForShow(iter, entry.Key.Caption, found);
						}
					}
				}
				else {
					//Регулярка
					if (_checkCase.Checked) {
						if (FindSettingsName(iter.GetValue(), text)) {
							FindSettingsForShow(iter, entry.Key.Caption, found);
						}
						else {
							FindSettingsForShowInSubproperty(iter.SubProperty, text, entry.Key.Caption, found);
						}
					}
					else {
						//Если "Игнорировать регистр"
						if (FindSettingsName(iter.GetValue(), text, System.StringComparison.InvariantCultureIgnoreCase)) {
							FindSettingsForShow(iter, entry.Key.Caption, found);
						}
						else {
							// Goes one level down. FindSettingsForShowInSubproperty skips entries
							// that have their own nested settings. Matches are listed under the
							// top-level device caption.
							FindSettingsForShowInSubproperty(iter.SubProperty, text, entry.Key.Caption, found);
						}
					}
				}
			}
		}

		/// <summary>Добавляем найденные настройки устр-ва в поисковик</summary>
		/// <returns>None</returns>
		private void FindSettingsForShow(PropertySpec spec, string caption, List<ListViewItem> found) {
			//Устройство
			var it = new ListViewItem(spec.GetValue()){
			                                      	UseItemStyleForSubItems = false,
			                                      	Tag = spec.Id
			                                      };
			//Настройка
			it.SubItems.Add(!string.IsNullOrWhiteSpace(caption) ? caption : string.Empty);

			//Выделим строку
			it.SubItems.Add(ResourceStrings.ResourceText17());
			// Column 2 is the "go to" cell. _listResult_MouseClick acts only on clicks in column
			// index 2, so these three indexes must stay in step.
			it.SubItems[2].ForeColor = Color.Blue;
			Font f = new Font(it.SubItems[2].Font, FontStyle.Underline);
			it.SubItems[2].Font = f;
			found.Add(it);
		}

		/// <summary>Возвращает результат поиска - 
		/// True (Да, часть текста pattern есть в строке value), False (Нет)</summary>
		/// <param name="value">Строка результа</param>
		/// <param name="pattern">Часть текста для поиска в строке value</param>
		/// <returns>result</returns>
		private bool FindSettingsName(string value, string pattern) {
			string regexPattern = string.Format(
				StringResources.mp(-649234991),
				Regex.Escape(pattern));
			bool result = Regex.IsMatch(
				value,
				regexPattern,
				RegexOptions.CultureInvariant);

			return result;
		}

		/// <summary>Возвращает результат поиска - 
		/// True (Да, текст text есть в строке value), False (Нет)</summary>
		/// <param name="value">Строка результа</param>
		/// <param name="text">Текст для поиска в строке value</param>
		/// <param name="comparison">Способ сравнения строк</param>
		/// <returns>result</returns>
		private bool FindSettingsName(string value, string text, StringComparison comparison) {
			// IndexOf throws if the value is null. The text is at least two characters here, so an
			// empty search string never arrives.
			return value.IndexOf(text, comparison) != -1;
		}

		/// <summary>Поиск текста в PropBag-и (Subproperty)</summary>
		/// <param name="found">Лист с найденными PropertySpec-ами (Subproperty)</param>
		/// <returns>None</returns>
		private void FindSettingsForShowInSubproperty(PropBag bag, string text, string caption, List<ListViewItem> found) {
			//Основные настройки
			foreach (PropertySpec iter in bag.PropertySpecList.Cast<object>().Select(item => (PropertySpec)item).ToList()) {
				if (iter.SubProperty == null) {
					if (_checkCase.Checked) {
						if (FindSettingsName(iter.GetValue(), text)) {
							FindSettingsForShow(iter, caption, found);
						}
					}
					else {
						//Если "Игнорировать регистр"
						if (FindSettingsName(iter.GetValue(), text, System.StringComparison.InvariantCultureIgnoreCase)) {
							FindSettingsForShow(iter, caption, found);
						}
					}
				}
			}
		}

		/// <summary>Перейти в настройки устройства - строка поиска</summary>
		/// <returns>None</returns>
		private void _listResult_MouseClick(object sender, MouseEventArgs e) {

			// Row and column hit-testing below assume the Details layout with column headers.
			if (_listResult.View != View.Details) {
				return;
			}

			// get row number
			int iRowIndex = GetCursorPosition(e.Location);

			if (iRowIndex == -1) {
				return;
			}

			// Перейти в настройки устройства
			if (GetColumnNum(e.Location) == 2) {
				GoToDevice(iRowIndex);
			}
		}

		/// <summary>Возвращает полученную колонку (конкретно её номер)
		/// с указанной позиции мыши</summary>
		/// <param name="location">Указанная позиция мыши</param>
		/// <returns>-1</returns>
		private int GetColumnNum(Point location) {
			Rectangle rect;

			//Создаем пустой прямоугольник для колонок
			rect = Rectangle.Empty;

			for (int i = 0; i < _listResult.Columns.Count; i++) {
				// Each column's rectangle starts where the previous one ended, from x = 0. For
				// example, widths 100, 150 and 80 give column 2 the range 250–330.
				rect = new Rectangle(rect.X + rect.Width, 0,
				                  _listResult.Columns[i].Width, _listResult.Height);
				//Нашли курсор в колонке
				if (rect.Contains(location))
					return i;
			}

			return -1;
		}

		/// <summary>Возвращает номер строки списка результатов с текущей позиции
		/// курсора мыши
		/// </summary>
		/// <param name="location">Указанная позиция мыши</param>
		/// <returns>-1(result)</returns>
		private int GetCursorPosition(Point location) {
			Rectangle rect = Rectangle.Empty;

			for (int i = 0; i < _listResult.Items.Count; i++) {
				Rectangle itemRect = _listResult.GetItemRect(i);
				// The hit band spans the whole control width, so a click to the right of the last
				// column still finds the row.
				rect = new Rectangle(0, itemRect.Top, _listResult.Width, itemRect.Height);
				if (rect.Contains(location)) {
					// The row under the cursor becomes the focused item as a side effect of the
					// lookup.
					_listResult.FocusedItem = _listResult.Items[i];
					return i;
				}
			}

			return -1;
		}

		/// <summary>На ячейке devType, где стоит курсор мыши,
		/// переные на форму настроек для устройства devType</summary>
		/// <param name="rowIndex">Индекс строки, на которой стоит курсор</param>
		/// <returns>None</returns>
		private void GoToDevice(int rowIndex) {
			_goToIndex = rowIndex;
			// Setting DialogResult closes a modal form. The caller is then expected to call
			// GoToSettings, which reads _goToIndex.
			DialogResult = DialogResult.OK;
		}

		/// <summary>Переходим к указанному устройству из списка поиска</summary>
		/// <returns>None</returns>
		public void GoToSettings() {
			try {
				// Relies on the result list still holding its rows. The exit handler clears the
				// list, but this path does not.
				ListViewItem item = _listResult.Items[_goToIndex];
				var propName = item.Tag.ToString();
				List<TTreeDeviceData> deviceList;
				List<PropertySpec> listSetting;

				// SubItems[0] holds the setting value and SubItems[1] holds the device caption, as
				// built in FindSettingsForShow.
				string sDevType = item.SubItems[0].Text.ToString();
				string sSetting = item.SubItems[1].Text.ToString();
				deviceList = new List<TTreeDeviceData>();
				listSetting = new List<PropertySpec>();

				// Both lookups use the same keys of id, value and caption. Only the first match of
				// each is used.
				Find(propName, sDevType, sSetting, deviceList);
				Find(propName, sDevType, sSetting, listSetting);

				if (!string.IsNullOrWhiteSpace(propName)) {
					if (deviceList.HasAny()) {
						//Делегат для выделения устройства таблицы "Устройства CP"
						_selectEntityData(deviceList.First().DevType);
					}

					if (listSetting.HasAny()) {
						//Делегат для выделения устройства таблицы "Настройки"
						_selectSettingData(listSetting.First().Id);
					}
				}
			}
			catch (Exception) {
			}
		}

		/// <summary>Поиск устр-ва для перехода в настройки</summary>
		/// <param name="propName">Идентификатор настройки</param>
		/// <param name="value">Получаем из строки результата: Устройство</param>
		/// <param name="caption">Получаем из строки результата: Настройка</param>
		/// <param name="devices">Лист TTreeDeviceData для перехода в настройки</param>
		/// <returns>None</returns>
		void Find(string propName, string value, string caption, List<TTreeDeviceData> devices) {
			foreach (var iter in _curPropBags) {
				foreach (PropertySpec iter1 in iter.Value.PropertySpecList.Cast<object>()
					.Select(item => (PropertySpec)item).ToList()) {
					if (iter1.SubProperty == null) {
						if (iter1.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
						    iter1.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
						    (iter.Key.Caption.Equals(caption, StringComparison.InvariantCultureIgnoreCase))) {
							devices.Add(iter.Key);
						}
					}
					else {
						if (iter1.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
						    iter1.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
						    (iter.Key.Caption.Equals(caption, StringComparison.InvariantCultureIgnoreCase))) {
							devices.Add(iter.Key);
						}
						else {
							// In the recursion, keyCaption stays the top-level device caption,
							// because nested bags carry no caption of their own.
							Find(propName, value, iter.Key.Caption, caption, iter1.SubProperty, devices, iter.Key);
						}
					}
				}
			}
		}

		/// <summary>Поиск устр-ва для перехода в настройки (Subproperty)</summary>
		/// <param name="propName">Идентификатор настройки</param>
		/// <param name="value">Получаем из строки результата: Устройство</param>
		/// <param name="keyCaption">Получаем с таблицы главного окна: Тип устройства</param>
		/// <param name="caption">Получаем из строки результата: Настройка</param>
		/// <param name="bag">PropBag с Subproperty</param>
		/// <param name="devices">Лист TTreeDeviceData для перехода в настройки</param>
		/// <param name="dev">Устройство, к которому относится bag</param>
		/// <returns>None</returns>
		void Find(string propName, string value, string keyCaption, string caption, PropBag bag, List<TTreeDeviceData> devices, TTreeDeviceData dev) {
			foreach (PropertySpec propPecSub in bag.PropertySpecList.Cast<object>().Select(item => (PropertySpec)item).ToList()) {
				if (propPecSub.SubProperty == null) {
					if (propPecSub.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
					    propPecSub.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
					    keyCaption.Equals(caption, StringComparison.InvariantCultureIgnoreCase)) {
						devices.Add(dev);
					}
				}
				else {
					if (propPecSub.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
					    propPecSub.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
					    keyCaption.Equals(caption, StringComparison.InvariantCultureIgnoreCase)) {
						devices.Add(dev);
					}
					else {
						// Recursion has no depth limit. It stops only where a bag has no nested
						// settings.
						Find(propName, value, keyCaption, caption, propPecSub.SubProperty, devices, dev);
					}
				}
			}
		}

		/// <summary>Поиск устр-ва для перехода в настройки</summary>
		/// <param name="propName">Идентификатор настройки</param>
		/// <param name="value">Получаем из строки результата: Устройство</param>
		/// <param name="caption">Получаем из строки результата: Настройка</param>
		/// <param name="settings">Лист PropertySpec для перехода в настройки</param>
		/// <returns>None</returns>
		void Find(string propName, string value, string caption, List<PropertySpec> settings) {
			foreach (var iter in _curPropBags) {
				foreach (PropertySpec iter1 in iter.Value.PropertySpecList.Cast<object>()
					.Select(item => (PropertySpec)item).ToList()) {
					if (iter1.SubProperty == null) {
						if (iter1.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
						    iter1.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
						    (iter.Key.Caption.Equals(caption, StringComparison.InvariantCultureIgnoreCase))) {
							settings.Add(iter1);
						}
					}
					else {
						if (iter1.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
						    iter1.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
						    (iter.Key.Caption.Equals(caption, StringComparison.InvariantCultureIgnoreCase))) {
							settings.Add(iter1);
						}
						else {
							Find(propName, value, iter.Key.Caption, caption, iter1.SubProperty, settings);
						}
					}
				}
			}
		}

		/// <summary>Поиск устр-ва для перехода в настройки (Subproperty)</summary>
		/// <param name="propName">Идентификатор настройки</param>
		/// <param name="value">Получаем из строки результата: Устройство</param>
		/// <param name="keyCaption">Получаем с таблицы главного окна: Тип устройства</param>
		/// <param name="caption">Получаем из строки результата: Настройка</param>
		/// <param name="bag">PropBag с Subproperty</param>
		/// <param name="settings">Лист PropertySpec для перехода в настройки</param>
		/// <returns>None</returns>
		void Find(string propName, string value, string keyCaption, string caption, PropBag bag, List<PropertySpec> settings) {
			foreach (PropertySpec iter in bag.PropertySpecList.Cast<object>().Select(item => (PropertySpec)item).ToList()) {
				if (iter.SubProperty == null) {
					if (iter.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
					    iter.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
					    keyCaption.Equals(caption, StringComparison.InvariantCultureIgnoreCase)) {
						settings.Add(iter);
					}
				}
				else {
					if (iter.Id.Equals(propName, StringComparison.InvariantCultureIgnoreCase) &&
					    iter.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
					    keyCaption.Equals(caption, StringComparison.InvariantCultureIgnoreCase)) {
						settings.Add(iter);
					}
					else {
						Find(propName, value, keyCaption, caption, iter.SubProperty, settings);
					}
				}
			}
		}

		/// <summary>Запуск поиска по нажатию клавиши Enter</summary>
		/// <returns>None</returns>
		private void _tboxSearch_KeyDown(object sender, KeyEventArgs e) {
			// Enter runs the same path as the Search button.
			if (e.KeyCode == Keys.Return) {
				_btnSearch.PerformClick();
			}
		}

		/// <summary>
		/// Освобождение используемой памяти
		/// </summary>
		/// <param name="disposing">Флаг освобождения управляемых ресурсов</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Создание и размещение элементов окна</summary>
		private void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof(SearchForSettings));
			_btnSearch = new Button();
			_btnGoToSettings = new Button();
			_panelSearch = new Panel();
			_checkCase = new CheckBox();
			_lblSearch = new Label();
			_tboxSearch = new TextBox();
			_panelResult = new Panel();
			_listResult = new ListView();
			_colDevice = new ColumnHeader();
			_colSetting = new ColumnHeader();
			_colGoTo = new ColumnHeader();
			_panelSearch.SuspendLayout();
			_panelResult.SuspendLayout();
			SuspendLayout();
			//
			// _btnSearch
			//
			resources.ApplyResources(_btnSearch, StringResources.mp(-649235100));
			_btnSearch.Name = StringResources.mp(-649235100);
			_btnSearch.UseVisualStyleBackColor = true;
			_btnSearch.Click += _btnSearch_Click;
			//
			// _btnGoToSettings
			//
			resources.ApplyResources(_btnGoToSettings, StringResources.mp(-649235063));
			_btnGoToSettings.Name = StringResources.mp(-649235063);
			_btnGoToSettings.UseVisualStyleBackColor = true;
			_btnGoToSettings.Click += _btnExit_Click;
			//
			// _panelSearch
			//
			resources.ApplyResources(_panelSearch, StringResources.mp(-649235182));
			_panelSearch.Controls.Add(_checkCase);
			_panelSearch.Controls.Add(_lblSearch);
			_panelSearch.Controls.Add(_tboxSearch);
			_panelSearch.Controls.Add(_btnSearch);
			_panelSearch.Controls.Add(_btnGoToSettings);
			_panelSearch.Name = StringResources.mp(-649235182);
			//
			// _checkCase
			//
			resources.ApplyResources(_checkCase, StringResources.mp(-649235030));
			_checkCase.Name = StringResources.mp(-649235030);
			_checkCase.UseVisualStyleBackColor = true;
			//
			// _lblSearch
			//
			resources.ApplyResources(_lblSearch, StringResources.mp(-649235133));
			_lblSearch.Name = StringResources.mp(-649235133);
			//
			// _tboxSearch
			//
			resources.ApplyResources(_tboxSearch, StringResources.mp(-649235116));
			_tboxSearch.Name = StringResources.mp(-649235116);
			_tboxSearch.TextChanged += _tboxSearch_TextChanged;
			_tboxSearch.KeyDown += _tboxSearch_KeyDown;
			//
			// _panelResult
			//
			resources.ApplyResources(_panelResult, StringResources.mp(-649235022));
			_panelResult.Controls.Add(_listResult);
			_panelResult.Name = StringResources.mp(-649235022);
			//
			// _listResult
			//
			resources.ApplyResources(_listResult, StringResources.mp(-649234973));
			_listResult.Columns.AddRange(new ColumnHeader[] { _colDevice, _colSetting, _colGoTo });
			_listResult.GridLines = true;
			_listResult.MultiSelect = false;
			_listResult.Name = StringResources.mp(-649234973);
			_listResult.UseCompatibleStateImageBehavior = false;
			_listResult.View = View.Details;
			_listResult.MouseUp += _listResult_MouseClick;
			//
			// columns
			//
			resources.ApplyResources(_colDevice, StringResources.mp(-649234954));
			resources.ApplyResources(_colSetting, StringResources.mp(-649234918));
			resources.ApplyResources(_colGoTo, StringResources.mp(-649234899));
			//
			// SearchForSettings
			//
			resources.ApplyResources(this, StringResources.mp(-649239003));
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_panelResult);
			Controls.Add(_panelSearch);
			MaximizeBox = false;
			Name = StringResources.mp(-649234884);
			ShowIcon = false;
			SizeGripStyle = SizeGripStyle.Show;
			Shown += _btnClear_Click;
			_panelSearch.ResumeLayout(false);
			_panelSearch.PerformLayout();
			_panelResult.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
