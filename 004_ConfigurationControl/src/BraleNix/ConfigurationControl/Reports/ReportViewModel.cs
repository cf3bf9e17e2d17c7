// Joined from ZENBEZA's report tree view model (036 App/ViewModel.cs, ReportToolboxViewModel) as BraleNix's ReportViewModel,
// the report device tree's data context (ReportController): its controller calls are ReportController's (SetController among
// them), its hidden texts go through 004's string table, and the node it keeps from deletion is the panel.
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BraleNix.Config;
using BraleNix.ConfigurationControl.Reports.Framework;
using BraleNix.Utilities;

namespace BraleNix.ConfigurationControl.Reports
{
    /// <summary>
    /// Модель представления панели объектов отчёта
    /// </summary>
    internal sealed class ReportViewModel : ObservableObject
    {
        #region Fields
        /// <summary>Признак режима редактирования</summary>
        private bool ifEditMode;
        /// <summary>Признак того что идёт корректировка данных в режиме эдит</summary>
        private bool editable;
        /// <summary>Имя для кнопки сохранения</summary>
        private string buttonSaveText = CultureResources.GetString("butSave");
        /// <summary>Имя для кнопки свёртывания дерева</summary>
        private string buttonCollapseText = CultureResources.GetString("butCollapse");
        /// <summary>Имя для кнопки развёртывания дерева</summary>
        private string buttonExpandText = CultureResources.GetString("butExpand");
        /// <summary>Имя для контекстного меню - Удалить</summary>
        private string contextDeleteText = CultureResources.GetString("ContextDelete");
        /// <summary>Имя для контекстного меню - Редактировать</summary>
        private string contextEditText = CultureResources.GetString("ContextEdit");
        /// <summary>Имя для заголовка панели объектов</summary>
        private string toolBoxTreeText = CultureResources.GetString("ToolBoxtitle");
        /// <summary>Коллекция приборов</summary>
        private System.Collections.IEnumerable installedDevicesItemsSourceValue;
        /// <summary>Коллекция видов</summary>
        private System.Collections.IEnumerable devicesTypesItemsSourceValue;
        /// <summary>Название отчёта</summary>
        private string title;
        /// <summary>Информация по панели</summary>
        private string panelInfoText;
        /// <summary>Информация по списку приборов</summary>
        private string listInfoText;
        /// <summary>Контроллер дерева отчёта</summary>
        private ReportController controller;
        /// <summary>Process command - Save</summary>
        private System.Windows.Input.ICommand commandSave;

        /// <summary>Process command - edit mode switch</summary>
        private System.Windows.Input.ICommand commandEditModeSwitch;

        /// <summary>Process command - Delete Tree Element</summary>
        private System.Windows.Input.ICommand commandDeleteTreeElement;

        /// <summary>Process command - Edit Tree Element</summary>
        private System.Windows.Input.ICommand commandEditTreeElement;

        /// <summary>Process command - Expand All Elements</summary>
        private System.Windows.Input.ICommand commandExpandAllElements;
        #endregion

        #region Methods
        /// <summary>Запуск команды сохранения файла в растровый рисунок</summary>
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                // Each command is created on first access and then reused. Bindings always get the
                // same instance.
                return commandSave ?? (commandSave = new Command(SaveToFile_Click, true));
            }
        }
        /// <summary>Запуск команды переключения режимов работы окна</summary>
        public System.Windows.Input.ICommand EditModeSwitchCommand
        {
            get
            {
                return commandEditModeSwitch ?? (commandEditModeSwitch = new Command(EditMode_Click, true));
            }
        }

        /// <summary>Запуск команды удаления элемента данных с графического представления</summary>
        public System.Windows.Input.ICommand DeleteTreeElementCommand
        {
            get
            {
                // The delete command is enabled only when CanContextDelete_Elements allows it for
                // the clicked panel.
                return commandDeleteTreeElement ?? (commandDeleteTreeElement =
                    new CommandWithParameter(ContextDelete_Click, this.CanContextDelete_Click));
            }
        }

        /// <summary>Запуск команды редактирования элемента данных с графического представления</summary>
        public System.Windows.Input.ICommand EditTreeElementCommand
        {
            get
            {
                return commandEditTreeElement ?? (commandEditTreeElement =
                    new CommandWithParameter(ContextEdit_Click, CanContextEdit_Click));
            }
        }

        /// <summary>Запуск команды развёртывания/свёртывания элементов дерева</summary>
        public System.Windows.Input.ICommand ExpandAllElementsCommand
        {
            get
            {
                return commandExpandAllElements ?? (commandExpandAllElements =
                    new CommandWithParameter(Expand_All_Elements, Can_Expand_All_Elements));
            }
        }

        /// <summary>Проверка условий развёртывания элементов дерева</summary>
        /// <param name="p">Параметры</param>
        private bool CanExpandElements(object p)
        {
            return true;
        }

        /// <summary>Развёртывание/свёртывание элементов дерева</summary>
        /// <param name="p">Дерево графического представления</param>
        private void ExpandElements(object p)
        {
            // p must be the TreeView. The toggle goes through the view model in the tree's
            // DataContext, which is not necessarily this instance.
            if ((System.Windows.Controls.TreeView)p != null)
            {
                ((ReportViewModel)((TreeView)p).DataContext).ExpandAll();
            }
        }

        /// <summary>Переключение развёртывания элементов дерева</summary>
        private void ExpandAll()
        {
            // This toggles expansion rather than always expanding. It is the same command for both
            // expand and collapse.
            controller.ToggleExpansion();
        }

        /// <summary>Сохранение файла в растровый рисунок</summary>
        private void SaveToFile_Click()
        {
            //Execute main function for save file
            SaveToBitmap();
        }

        /// <summary>Задание EditMode для переключения интерфейса</summary>
        private void EditMode_Click()
        {
            //Execute main function for EditMode switch
            EditModeSwitch();
        }

        private void ContextDelete_Click(object p)
        {
            ContextDelete_Elements(p);
        }

        private bool CanContextDelete_Click(object p)
        {
            return CanContextDelete_Elements(p);
        }

        private void ContextEdit_Click(object p)
        {
            ContextEdit_Elements(p);
        }

        private bool CanContextEdit_Click(object p)
        {
            return CanContextEdit_Elements(p);
        }

        private void Expand_All_Elements(object p)
        {
            ExpandElements(p);
        }

        private bool Can_Expand_All_Elements(object p)
        {
            return CanExpandElements(p);
        }

        /// <summary>Принятие режима удаления элемента с графического представления</summary>
        private void ContextDelete_Elements(object p)
        {
            // p is the StackPanel of a tree item. Its DataContext is the element, and its Tag
            // holds the view model that handles the call.
            StackPanel sp = (StackPanel)p;
            WPFGraphicalReportElement element = ((WPFGraphicalReportElement)sp.DataContext);
            if (element != null)
            {
                ((ReportViewModel)sp.Tag).
                    AddDeviceWithDbIndex(element.DeviceType, element.DeviceIndex, element.DBIndex);
            }
        }

        /// <summary>Проверка условий режима удаления элемента с графического представления</summary>
        /// <param name="p">Параметры</param>
        private bool CanContextDelete_Elements(object p)
        {
            // Disabled with no target, for grouping nodes, and for the panel itself (ZENBEZA names its MMPTIP).
            if (p == null)
            {
                return false;
            }

            return (!((WPFGraphicalReportElement)((StackPanel)p).DataContext).IfDeviceTypeGroupingNode &&
                ((WPFGraphicalReportElement)((StackPanel)p).DataContext).DeviceType != ATSDevices.Panel);
        }

        /// <summary>Проверка условий режима редактирования элемента с графического представления</summary>
        /// <param name="p">Параметры</param>
        private bool CanContextEdit_Elements(object p)
        {
            // Unlike delete, a null parameter leaves edit enabled. Only grouping nodes are
            // excluded.
            if (p == null)
            {
                return true;
            }

            return !((WPFGraphicalReportElement)((StackPanel)p).DataContext).IfDeviceTypeGroupingNode;
        }

        /// <summary>Принятие режима редактирования элемента с графического представления</summary>
        private void ContextEdit_Elements(object p)
        {
            WPFGraphicalReportElement element = ((WPFGraphicalReportElement)((StackPanel)p).DataContext);
            if (element != null)
            {
                ((ReportViewModel)((StackPanel)p).Tag).
                    AddDevice(element.DeviceType, element.DeviceIndex);
            }
        }

        /// <summary> Запуск сохранения в файле bmp либо jpg.</summary>
        private void SaveToBitmap()
        {
            // The time is read once, so the date and time parts of the suggested name agree.
            DateTime curDT = DateTime.Now;
            System.Windows.Forms.SaveFileDialog theDialog = new System.Windows.Forms.SaveFileDialog();
            theDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            theDialog.FileName = GetFullFileName(title, curDT, StringTable.Get(908869592));
            theDialog.DefaultExt = "jpg";
            theDialog.Filter = CultureResources.GetString("SaveBmpJpgFilterString");
            if (theDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (System.IO.Stream stream = System.IO.File.Create(theDialog.FileName))
                {
                    // FilterIndex is 1-based and follows the order of the filter string: 1 JPEG, 2
                    // PNG, 3 BMP. Any other index leaves the created file empty.
                    switch (theDialog.FilterIndex)
                    {
                        case 1:
                            JpegBitmapEncoder encoderJpeg = new JpegBitmapEncoder();
                            // 100 is the top JPEG quality level.
                            encoderJpeg.QualityLevel = 100;
                            encoderJpeg.Frames.Add(BitmapFrame.Create((BitmapSource)View.GetBitmapToWrite()));
                            encoderJpeg.Save(stream);
                            break;
                        case 2:
                            PngBitmapEncoder encoderPng = new PngBitmapEncoder();
                            encoderPng.Frames.Add(BitmapFrame.Create((BitmapSource)View.GetBitmapToWrite()));
                            encoderPng.Save(stream);
                            break;
                        case 3:
                            BmpBitmapEncoder encoderBmp = new BmpBitmapEncoder();
                            encoderBmp.Frames.Add(BitmapFrame.Create((BitmapSource)View.GetBitmapToWrite()));
                            encoderBmp.Save(stream);
                            break;
                    }
                }
                // The dialog is disposed only on this branch, after the file has been written.
                theDialog.Dispose();
                theDialog = null;
            }
        }

        /// <summary> Включение или отключение режима редактирования отчёта.</summary>
        private void EditModeSwitch()
        {
            EditMode = !EditMode;
        }

        /// <summary>Формирует имя файла с учётом текущей даты</summary>
        /// <param name="name">Имя файла</param>
        /// <param name="t">Дата-время сохранения</param>
        /// <param name="suff">Суффикс файла</param>
        /// <returns>Имя файла с учётом даты и суффикса</returns>
        private string GetFullFileName(string name, DateTime t, string suff)
        {
            // Builds the name, date, '_', time and suffix with no separator before the date. ':'
            // is replaced because Windows file names can't contain it. For example, a time of
            // 14:05 becomes "14.05". A null suffix leaves no extension.
            System.Text.StringBuilder fname = new System.Text.StringBuilder();
            fname.Append(name);
            fname.Append(t.ToShortDateString().Replace(':', '.').Replace('/', '.').Replace('\\', '.'));
            fname.Append('_');
            fname.Append(t.ToShortTimeString().Replace(':', '.'));
            if (suff != null)
            {
                fname.Append('.');
                fname.Append(suff);
            }
            return fname.ToString();
        }

        /// <summary>Добавление элемента панели объектов в дерево графического представления</summary>
        /// <param name="tte">Переносимый тип элемента</param>
        /// <param name="ind">Индекс в ташструктурах</param>
        /// <param name="parent">Родительский элемент</param>
        internal bool AddToolboxElement(ToolBoxElement tte, string ind, WPFGraphicalReportElement parent)
        {
            // Always reports success. Placement is done by the controller.
            controller.AddDeviceFromToolBox(tte, ind, parent);
            return true;
        }

        /// <param name="type">Переносимый тип элемента</param>
        /// <param name="ind">Индекс в ташструктурах</param>
        /// <param name="id">Индекс в базе данных</param>
        internal bool AddDeviceWithDbIndex(ATSDevices type, int ind, int id)
        {
            // Always returns true after notifying the controller of the index, type and database
            // id.
            controller.NotifyChannelUpdated(ind, type, id);
            return true;
        }

        /// <param name="type">Переносимый тип элемента</param>
        /// <param name="ind">Индекс в ташструктурах</param>
        internal bool AddDevice(ATSDevices type, int ind)
        {
            // Always returns true after notifying the controller of the index and type.
            controller.NotifyChannelRemoved(ind, type);
            return true;
        }

        /// <summary>Задание контроллера дерева</summary>
        /// <param name="treeController">Контроллер дерева</param>
        internal void SetController(ReportController treeController)
        {
            // Must be called before any expand, add or move call. Those all use the controller
            // without a null check.
            controller = treeController;
        }

        /// <summary>Перемещение элемента в другой родительский элемент</summary>
        internal void MoveElement(WPFGraphicalReportElement element, WPFGraphicalReportElement parent)
        {
            // Reparenting goes through the controller's AddChildDevice.
            controller.AddChildDevice(element, parent);
        }
        #endregion

        #region Properties
        /// <summary>Установка/возврат представления</summary>
        public IBitmapSource View
        {
            // The source of the image written by SaveToBitmap. It must be set before saving.
            get;
            set;
        }

        /// <summary>Имя для кнопки сохранения</summary>
        public string SaveButtonText
        {
            get
            {
                return buttonSaveText;
            }
            set
            {
                buttonSaveText = value;
                RaisePropertyChangedEvent("SaveButtonText");
            }
        }

        /// <summary>Имя для кнопки развёртывания дерева</summary>
        public string ExpandAllButtonText
        {
            get
            {
                return buttonExpandText;
            }
            set
            {
                buttonExpandText = value;
                RaisePropertyChangedEvent("ExpandAllButtonText");
            }
        }

        /// <summary>Имя для контекстного меню - Редактировать</summary>
        public string EditContextMenuText
        {
            get
            {
                return contextEditText;
            }
            set
            {
                contextEditText = value;
                RaisePropertyChangedEvent("EditContextMenuText");
            }
        }

        /// <summary>Имя для контекстного меню - Панель объектов</summary>
        public string ToolboxTreeText
        {
            get
            {
                return toolBoxTreeText;
            }
            set
            {
                toolBoxTreeText = value;
                RaisePropertyChangedEvent("ToolboxTreeText");
            }
        }

        /// <summary>Имя для контекстного меню - Удалить</summary>
        public string DeleteContextMenuText
        {
            get
            {
                return contextDeleteText;
            }
            set
            {
                contextDeleteText = value;
                RaisePropertyChangedEvent("DeleteContextMenuText");
            }
        }

        /// <summary>Режим редактирования</summary>
        public bool EditMode
        {
            get
            {
                return ifEditMode;
            }
            set
            {
                ifEditMode = value;
                RaisePropertyChangedEvent("EditMode");
            }
        }

        /// <summary>Имя для кнопки свёртывания дерева</summary>
        public string CollapseAllButtonText
        {
            get
            {
                return buttonCollapseText;
            }
            set
            {
                buttonCollapseText = value;
                RaisePropertyChangedEvent("CollapseAllButtonText");
            }
        }

        /// <summary>Название отчёта</summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChangedEvent("Title");
            }
        }

        /// <summary>Информация по панели</summary>
        public string PanelInfoText
        {
            get
            {
                return panelInfoText;
            }
            set
            {
                panelInfoText = value;
                RaisePropertyChangedEvent("PanelInfoText");
            }
        }

        /// <summary>Информация по приборам</summary>
        public string ListInfoText
        {
            get
            {
                return listInfoText;
            }
            set
            {
                listInfoText = value;
                RaisePropertyChangedEvent("ListInfoText");
            }
        }

        /// <summary>Коллекция приборов</summary>
        public System.Collections.IEnumerable InstalledDevicesItemsSource
        {
            get
            {
                return installedDevicesItemsSourceValue;
            }
            set
            {
                installedDevicesItemsSourceValue = value;
                RaisePropertyChangedEvent("InstalledDevicesItemsSource");
            }
        }

        /// <summary>Коллекция видов</summary>
        public System.Collections.IEnumerable DevicesTypesItemsSource
        {
            get
            {
                return devicesTypesItemsSourceValue;
            }
            set
            {
                devicesTypesItemsSourceValue = value;
                RaisePropertyChangedEvent("DevicesTypesItemsSource");
            }
        }

        /// <summary>Свойство для развязки логики EditModeSwitch</summary>
        public bool ifEditable
        {
            get
            {
                return editable;
            }
            set
            {
                editable = value;
                RaisePropertyChangedEvent("ifEditable");
            }
        }
        #endregion
    }
}
