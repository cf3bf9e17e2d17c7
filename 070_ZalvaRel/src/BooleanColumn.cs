using System;
using System.Data;
using System.Xml;
using ZalvaRel;

/// <summary>
/// 論理型の値を保持する列の定義クラスです。
/// </summary>
internal sealed class BooleanColumn : ColumnDefinition
{
	/// <summary>
	/// BooleanColumn クラスの新しいインスタンスを初期化します。
	/// </summary>
	/// <param name="name">識別子。</param>
	/// <param name="iterator">ZalvaRel.IntegerIterator クラスのインスタンスの参照。</param>
	/// <param name="ignoreError">エラーを除外するかどうか。</param>
	internal BooleanColumn(string name, IntegerIterator iterator, bool ignoreError)
		: base(name, iterator, ignoreError)
	{ }

	/// <summary>
	/// データリーダーから現在の行の指定した列の値を XML ライターに書き出します。
	/// </summary>
	/// <param name="reader">データリーダー。</param>
	/// <param name="writer">XML ライター。</param>
	/// <param name="ordinal">読み込む列の 0 から始まる列序数。</param>
	internal override void WriteXml(IDataReader reader, XmlWriter writer, int ordinal)
	{
		// Throws if the column holds a database null, because GetBoolean has no null form.
		writer.WriteValue(reader.GetBoolean(ordinal));
	}

	internal override Object ReadXml(XmlReader reader)
	{
		String value = reader.ReadContentAsString();
		// An empty element reads back as DBNull; otherwise the XML boolean forms true, false, 1
		// and 0 are accepted.
		return !string.IsNullOrEmpty(value) ? XmlConvert.ToBoolean(value) : DBNull.Value;
	}
}
