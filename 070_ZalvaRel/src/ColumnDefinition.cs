/*
 * Abstract base that passes a column's name, counter and nullability to ColumnBase.
 */
using ZalvaRel;

internal abstract class ColumnDefinition : ColumnBase {
	internal ColumnDefinition(string name, IntegerIterator counter, bool nullable) : base(name, counter, nullable) {

	}
}
