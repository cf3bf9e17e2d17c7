using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ace;
using ZalvaRel.Extensions;

internal sealed class PeriodGrid : IPanelOperations
{
	private readonly IPanelDefinition pageDefinition;
	private readonly int actualStartRow;
	private readonly int _count;
	private readonly IDictionary<string, object[,]> values;
	private readonly CommandBuilder context;
	private readonly string usernameColumnName;
	private readonly string systemIdColumnName;
	private readonly string enquiryColumnName;

	internal PeriodGrid(CommandBuilder context, IPanelDefinition pageDefinition, int startRow, int msgSigIndex)
	{
		this.context = context;
		this.pageDefinition = pageDefinition;
		this.usernameColumnName = this.pageDefinition.GetFieldList().Single(x => x.IsUsername).GetFieldName();
		this.systemIdColumnName = this.pageDefinition.GetFieldList().Single(x => x.IsSystemId).GetFieldName();
		this.enquiryColumnName = pageDefinition.GetFieldList().Single(x => x.IsEnquiry).GetFieldName();
		this.actualStartRow = startRow;
		int num = pageDefinition.GetValueRanges().Max(e => e.Key);
		int count = num - 1 + 1;
		this._count = count;
		this.values = this.pageDefinition.GetFieldList().Where(e => !e.IsSystem)
			.ToDictionary(e => e.GetFieldName(), x => new object[msgSigIndex, count]);
	}

	private CommandBuilder GetContext()
	{
		return this.context;
	}

	private string GetUsernameColumnName()
	{
		return this.usernameColumnName;
	}

	private string GetSystemIdColumnName()
	{
		return this.systemIdColumnName;
	}

	private string GetEnquiryColumnName()
	{
		return this.enquiryColumnName;
	}

	void IPanelOperations.Start()
	{
		using (var command = this.GetContext().CreateDbCommand())
		{
			command.CommandText = @"select * from " + pageDefinition.GetName() + @" where " + this.GetUsernameColumnName() + @" = :username";
			command.AddParameter(":username", DbType.Int32).Value = this.GetContext().GetDeviceNumber();
			command.ExecuteNonQuery();
		}
	}

	void IPanelOperations.Stop()
	{
		using (var command = this.GetContext().CreateDbCommand())
		{
			var columns = pageDefinition.GetFieldList().Where(x => !x.IsSystem).Select(x => x.GetFieldName());
			command.CommandText = @"select " + String.Join(@",", columns) + @"," + this.GetEnquiryColumnName() + @" from " + pageDefinition.GetName() + @" where " + this.GetUsernameColumnName() + @" = :username";
			command.AddParameter(":username", DbType.Int32).Value = this.GetContext().GetDeviceNumber();

			using (var rdr = command.ExecuteReader())
			{
				int systemIdColumn = rdr.GetOrdinal(this.GetSystemIdColumnName());
				int enquiryColumn = rdr.GetOrdinal(this.GetEnquiryColumnName());
				var hsiParams = pageDefinition.GetFieldList().Where(x => x.IsReadable)
					.Select(x => new KeyValuePair<int, IFieldDescriptor>(rdr.GetOrdinal(x.GetFieldName()), x));
				while (rdr.Read())
				{
					int systemId = rdr.GetInt32(systemIdColumn);
					int recNum = rdr.GetInt32(enquiryColumn);
					foreach (var hsiParam in hsiParams)
					{
						var array = this.values[hsiParam.Value.GetFieldName()];
						object value = rdr.GetValue(hsiParam.Key);
						if (value == DBNull.Value)
						{
							value = hsiParam.Value.GetDefaultValue();
						}

						array[systemId - actualStartRow, recNum - 1] = value;
					}
				}
			}
		}
	}

	void IPanelOperations.StartAfter(int startRow)
	{
		using (var command = this.GetContext().CreateDbCommand())
		{
			var insertValues = new Dictionary<string, IDbDataParameter>();
			var bindings = new List<string>();
			var columnNames = new List<string>();
			foreach (var column in pageDefinition.GetFieldList())
			{
				string columnName = string.Format(@":field{0}", insertValues.Count);
				bindings.Add(@"not (:" + column.GetFieldName() + @" = '')");
				columnNames.Add(columnName);
				var param = command.CreateParameter();
				param.ParameterName = columnName;
				param.DbType = column.GetDbType();
				if (column.GetSize() > 0)
				{
					param.Size = column.GetSize();
				}

				insertValues.Add(column.GetFieldName(), param);
				command.Parameters.Add(param);
			}

			command.CommandText = @"insert into " + this.pageDefinition.GetName() + @" ( " + string.Join(@",", bindings) + @" ) values ( " + string.Join(@",", columnNames) + @" )";

			insertValues[this.GetUsernameColumnName()].Value = this.GetContext().GetDeviceNumber();
			insertValues[this.GetSystemIdColumnName()].Value = startRow;

			int sysId = startRow - actualStartRow;
			for (int row = 0; row < this._count; row++)
			{
				insertValues[this.GetEnquiryColumnName()].Value = row + 1;

				foreach (var column in this.pageDefinition.GetFieldList().Where(x => !x.IsSystem))
				{
					var array = values[column.GetFieldName()];
					insertValues[column.GetFieldName()].Value = array[sysId, row];
				}

				command.ExecuteNonQuery();
			}
		}
	}

	void IPanelOperations.StartWithMessage(IMessage message, int startRow)
	{
		using (var command = this.GetContext().CreateDbCommand())
		{
			foreach (var hsiParam in this.pageDefinition.GetFieldList().Where(x => x.IsReadable))
			{
				var accessor = (IIndexedPropertyAccessor)hsiParam;
				object[,] array = this.values[hsiParam.GetFieldName()];
				for (int sigIndex = 1; sigIndex <= this._count; sigIndex++)
				{
					array[startRow - actualStartRow, sigIndex - 1] = accessor.GetIndexedStatus(message, sigIndex) == PropertyStatus.NotSet ? accessor.GetIndexedValue(message, sigIndex) : null;
				}
			}
		}
	}

	void IPanelOperations.StopWithMessage(IMessage message, int startRow)
	{
		using (var command = this.GetContext().CreateDbCommand())
		{
			foreach (var hsiParam in this.pageDefinition.GetFieldList().Where(x => x.IsWriteable))
			{
				var accessor = (IIndexedPropertyAccessor)hsiParam;
				object[,] array = this.values[hsiParam.GetFieldName()];
				for (int sigIndex = 1; sigIndex <= this._count; sigIndex++)
				{
					if (accessor.GetIndexedStatus(message, sigIndex) != PropertyStatus.Present)
					{
						accessor.SetIndexedValue(message, sigIndex, array[startRow - actualStartRow, sigIndex - 1]);
					}
				}
			}
		}
	}
}
