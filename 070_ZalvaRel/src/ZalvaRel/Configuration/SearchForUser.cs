using System.ComponentModel;
using System.Windows.Forms;

namespace ZalvaRel.Configuration {
	/// <summary>Класс окна для поиска устройств в конфигурационном файле по имени</summary>
	public class SearchForUser : SearchForItem {

		private IContainer components;

		/// <summary>Конструктор по умолчанию</summary>
		public SearchForUser() {
			// The parameterless constructor leaves the item collection to the base class default.
			// The other constructor passes the items to SearchForItem before the layout is built.
			InitializeComponent();
		}

		/// <summary>Конструктор класса SearchForUser</summary>
		/// <param name="items">коллекция устройств для поиска</param>
		public SearchForUser(System.Collections.IList items)
			: base(items) {
			InitializeComponent();
		}

		/// <summary>
		/// Освобождение используемой памяти
		/// </summary>
		/// <param name="disposing">Флаг освобождения управляемых JIT ресурсов</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Создание и размещение элементов окна</summary>
		private void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof(SearchForUser));
			SuspendLayout();
			resources.ApplyResources(this, StringResources.mp(-649239003));
			AutoScaleMode = AutoScaleMode.Font;
			Name = StringResources.mp(-649234876);
			ResumeLayout(false);
		}
	}
}
