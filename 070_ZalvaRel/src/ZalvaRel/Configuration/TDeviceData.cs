using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalvaRel.Configuration {
    /// <summary>
    /// Plain public fields with no initializers. The arrays, the tree and validRules stay null
    /// until they are assigned.
    /// </summary>
    public class TDeviceData {
		#region Properties

		/// <summary>Названия устройства</summary>
	    public string DeviceName;

        /// <summary>Названия таблицы данного устройства в БД с настройками</summary>
        public string TableName;

		/// <summary>Названия ключевого поля (первичного ключа таблицы)</summary>
		public string KeyFieldName;

        /// <summary>Кол-во записей таблицы с настройками в соответствующей таблице
        /// с настройками в конфигурационном файле devides.ini</summary>
        public int MaxRecordsLimit;

        /// <summary>Треенода с устройствами</summary>
		public TreeNode PropertyTree;

        /// <summary>Хранит полей с проверками
        /// ключи - номера настроек, по которым провеить валидность
        /// зн. - действие при невалидности</summary>
		public List<ValidationRule> validRules;

    #endregion

        #region Custom
        /// <summary>Запросы удаления</summary>
        public string[] CustomDelete;

        /// <summary>Запросы вставки</summary>
        public string[] CustomInsert;

        #endregion
	}
}
