using System.ComponentModel;

namespace ZalvaRel.Configuration {

	public class StringConverterValidate : StringConverter {

		/// <summary>Обычный конструктор конвертации строк</summary>
		public StringConverterValidate() {
		}

		/// <summary>
		/// By default a null value is not accepted. Subclasses override this.
		/// </summary>
		public virtual bool AcceptNull(PropBag propertyBag) {
			return false;
		}
		
		/// <summary>Возвращает значение, отображающее, может ли связанное значение 
		/// конвертироваться обратно (true) в возможное или нет (false)</summary>
		/// <returns>true</returns>
		public virtual bool Validate(PropBag propertyBag, string value) {
			// By default every value passes. Subclasses supply the real checks.
			return true;
		}
	}
}
