// The halves of PanelPollingSession's module classes that no part holds (ModuleCore's and ModuleBase's
// record engine, the door, sensor and timer modules' rest), written from the modules' calls and
// overrides: a module keeps one value per parameter and record position (record number - 1); a read
// (the three-argument DispatchMessage) takes the controller's records into the database, a write (the
// four-argument one) sends the database's records to the controller. Statements a module builds
// itself take the module's table and column names (hidden strings, as the modules' own statements).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ace;
using Ace.Ats;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;

/// <summary>
/// A module value's type.
/// </summary>
internal enum ParameterKind
{
    Integer,
    Long,
    Byte,
    Boolean,
    Text
}

/// <summary>
/// A module parameter's role: the record's id, its owner (the session's key column), its number,
/// or a plain value.
/// </summary>
[Flags]
internal enum ParameterFlags
{
    None = 0,
    Record = 1,
    Parent = 2,
    Index = 4
}

internal sealed partial class PanelPollingSession
{
    private abstract partial class ModuleCore
    {
        protected virtual string ClearRequestName => null;

        protected virtual string ClearResponseName => null;

        protected void AddParameter(string name, string propertyId, ParameterKind kind)
        {
            AddParameter(name, propertyId, kind, ParameterFlags.None, null);
        }

        protected void AddParameter(string name, string propertyId, ParameterKind kind, ParameterFlags flags, object tag)
        {
            parameters[name] = new ModuleParameter(name, propertyId, kind, capacity, flags, tag);
            names.Add(name);
        }

        /// <summary>
        /// A value kept outside the module's table (stored by BuildParameterSql, loaded by
        /// LoadParameter).
        /// </summary>
        protected void AddExtraParameter(string name, string propertyId, ParameterKind kind)
        {
            extraParameters[name] = new ModuleParameter(name, propertyId, kind, capacity, ParameterFlags.None, null);
        }

        /// <summary>
        /// Sets the value at every record position.
        /// </summary>
        protected void SetValue(string name, object value)
        {
            ModuleParameter parameter = FindParameter(name);
            for (int position = 0; position < parameter.GetSize(); position++)
            {
                parameter.SetValue(value, position);
            }
        }

        protected void SetValue(string name, int position, object value)
        {
            FindParameter(name).SetValue(value, position);
        }

        protected object GetValue(string name, int position)
        {
            return FindParameter(name).GetValue(position);
        }

        private ModuleParameter FindParameter(string name)
        {
            ModuleParameter parameter;
            return parameters.TryGetValue(name, out parameter) ? parameter : extraParameters[name];
        }

        /// <summary>
        /// The record-number parameter.
        /// </summary>
        protected ModuleParameter GetKeyParameter()
        {
            return parameters.Values.FirstOrDefault(parameter => (parameter.Flags & ParameterFlags.Index) != 0);
        }

        /// <summary>
        /// The name of the owner column (the session's key).
        /// </summary>
        protected string GetKeyName()
        {
            ModuleParameter owner = parameters.Values.FirstOrDefault(parameter => (parameter.Flags & ParameterFlags.Parent) != 0);
            return owner != null ? owner.Name : keyField;
        }

        protected void Log(string text, params object[] args)
        {
            if (owner.GetFailureLog().LogOn)
            {
                owner.GetFailureLog().Write(args.Length == 0 ? text : text + " " + string.Join(" ", args));
            }
        }

        /// <summary>
        /// Read: takes the controller's records into the database, the stored ones first removed
        /// when replace is set.
        /// </summary>
        public void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool replace)
        {
            Log(caption);
            SetValue(GetKeyName(), operationId);
            LoadFromDevice(send);
            if (replace)
            {
                DeleteRecords(operationId);
            }
            PrepareSave(operationId);
            for (int position = 0; position < capacity; position++)
            {
                if (HasRecord(position) && UpdateRecord(position) == 0)
                {
                    SaveRecord(position);
                }
            }
            OnRead(operationId, send);
        }

        /// <summary>
        /// Write: sends the database's records to the controller, all of them (the controller's list
        /// cleared first) or, limited, without the records' extra changes.
        /// </summary>
        public virtual void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool writeAll, bool limited)
        {
            Log(caption);
            LoadFromDatabase(operationId, writeAll);
            List<int> indexes = GetExistingIndexes();
            if (writeAll)
            {
                SendClearMessage(send);
            }
            foreach (int number in FilterIndexes(indexes))
            {
                int position = number - 1;
                if (position < 0 || position >= capacity || !CanWrite(position))
                {
                    continue;
                }
                var messages = new List<IMessage>();
                CollectMessages(position, messages);
                BuildWriteMessages(position, messages);
                foreach (IMessage message in messages)
                {
                    WriteMessage(message, send);
                }
            }
            ApplyChanges(indexes, send);
            if (!limited)
            {
                ApplyExtraChanges(indexes, send);
            }
            OnWritten(operationId, send, limited);
        }

        /// <summary>
        /// After a read: the steps that follow the module's own (ModuleBase's step actions).
        /// </summary>
        protected virtual void OnRead(int operationId, Func<IMessage, IMessage> send)
        {
        }

        /// <summary>
        /// After a write: the steps that follow the module's own.
        /// </summary>
        protected virtual void OnWritten(int operationId, Func<IMessage, IMessage> send, bool limited)
        {
        }

        /// <summary>
        /// The records stored for the session (the count a door's loops are looked up by).
        /// </summary>
        internal int CountStoredRecords(int operationId)
        {
            SetValue(GetKeyName(), operationId);
            return GetExistingIndexes().Count;
        }

        protected virtual IMessage CreateReadRequest(int start, int count)
        {
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        /// <summary>
        /// Reads the module's record from the controller.
        /// </summary>
        protected virtual void LoadFromDevice(Func<IMessage, IMessage> send)
        {
            IMessage response = send(CreateReadRequest(1, capacity));
            if (IsResponse(response) && IsMessageValid(response))
            {
                ParseResponse(response, 0);
            }
        }

        protected bool IsResponse(IMessage response)
        {
            return primaryId.Equals(response.Info.Id) || secondaryId != null && secondaryId.Equals(response.Info.Id);
        }

        protected virtual bool IsMessageValid(IMessage message)
        {
            return true;
        }

        /// <summary>
        /// The reply's values into the record position.
        /// </summary>
        protected virtual void ParseResponse(IMessage message, int index = 0)
        {
            foreach (ModuleParameter parameter in parameters.Values.Concat(extraParameters.Values))
            {
                if (!string.IsNullOrEmpty(parameter.PropertyId) && message.GetPropertyStatus(parameter.PropertyId, 0) == PropertyStatus.Ok)
                {
                    parameter.SetValue(message.GetProperty(parameter.PropertyId, 0, GetType(parameter.Kind)), index);
                }
            }
        }

        /// <summary>
        /// The record's values into a write message.
        /// </summary>
        protected virtual void FillFromParameters(IMessage message, int index = 0)
        {
            foreach (ModuleParameter parameter in parameters.Values.Concat(extraParameters.Values))
            {
                object value = parameter.GetValue(index);
                if (!string.IsNullOrEmpty(parameter.PropertyId) && value != null && !(value is DBNull))
                {
                    message.SetProperty(parameter.PropertyId, 0, value);
                }
            }
        }

        /// <summary>
        /// The record's write message (the module's reply id names it), when its number fills it.
        /// </summary>
        protected virtual void CollectMessages(int index, List<IMessage> messages)
        {
            IMessage message = owner._messageFactory.CreateMessage(primaryId);
            if (!FillMessage(index + 1, message))
            {
                return;
            }
            FillFromParameters(message, index);
            if (IsMessageValid(message))
            {
                messages.Add(message);
            }
        }

        /// <summary>
        /// Messages that go with the record's own (none here).
        /// </summary>
        protected virtual void BuildWriteMessages(int index, List<IMessage> messages)
        {
        }

        /// <summary>
        /// Sends a write; a reply that is not the controller's acknowledgement is a fault.
        /// </summary>
        protected virtual void WriteMessage(IMessage message, Func<IMessage, IMessage> send)
        {
            IMessage reply = send(message);
            if (reply != null && !StringResolver.Lookup(1061049247).Equals(reply.Info.Id) && !message.Info.Id.Equals(reply.Info.Id))
            {
                throw new AtsFaultException(StringResolver.Lookup(1061030313))
                {
                    Data = { { StringResolver.Lookup(1061030396), reply.Info.Id }, { StringResolver.Lookup(1061030381), AddressConverter.Format(reply) } }
                };
            }
        }

        /// <summary>
        /// Changes after the records are written (the modules that clear what the database lacks).
        /// </summary>
        protected virtual void ApplyChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
        }

        /// <summary>
        /// Clears the controller's list before a full write (the module's step message, if it has one).
        /// </summary>
        protected virtual void SendClearMessage(Func<IMessage, IMessage> send)
        {
            if (!string.IsNullOrEmpty(stepName))
            {
                Log(stepName);
                send(owner._messageFactory.CreateMessage(stepName));
            }
        }

        protected virtual bool CanWrite(int index)
        {
            return HasRecord(index);
        }

        protected bool HasRecord(int position)
        {
            ModuleParameter key = GetKeyParameter();
            if (key == null)
            {
                return position == 0;
            }
            object number = key.GetValue(position);
            return number != null && !(number is DBNull) && (allowsZero || Convert.ToInt32(number) != 0);
        }

        protected virtual void PrepareSave(int operationId)
        {
        }

        /// <summary>
        /// Updates the record's row in place; 0 when there is none (the record is then inserted).
        /// </summary>
        protected virtual int UpdateRecord(int index)
        {
            return 0;
        }

        /// <summary>
        /// Inserts the record's row (the owner, number and values) and its extra values; the row's id.
        /// </summary>
        protected virtual int SaveRecord(int index = 0)
        {
            List<ModuleParameter> columns = parameters.Values.Where(parameter => (parameter.Flags & ParameterFlags.Record) == 0).ToList();
            int recordId;
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = "INSERT INTO [" + tableName + "] (" + string.Join(", ", columns.Select(parameter => "[" + parameter.Name + "]")) + ") VALUES ("
                    + string.Join(", ", columns.Select((parameter, column) => "@p" + column)) + "); SELECT SCOPE_IDENTITY()";
                for (int column = 0; column < columns.Count; column++)
                {
                    IDbDataParameter value = command.CreateParameter();
                    value.ParameterName = "@p" + column;
                    value.Value = columns[column].GetValue(index) ?? columns[column].GetTag() ?? DBNull.Value;
                    command.Parameters.Add(value);
                }
                recordId = Convert.ToInt32(command.ExecuteScalar());
            }
            ModuleParameter record = parameters.Values.FirstOrDefault(parameter => (parameter.Flags & ParameterFlags.Record) != 0);
            record?.SetValue(recordId, index);
            foreach (ModuleParameter extra in extraParameters.Values)
            {
                string sql = BuildParameterSql(extra, parameters, index);
                if (!string.IsNullOrEmpty(sql))
                {
                    using (IDbCommand command = owner.GetDbConnection().CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
            return recordId;
        }

        protected virtual string BuildParameterSql(ModuleParameter parameter, Dictionary<string, ModuleParameter> allParameters, int index)
        {
            return string.Empty;
        }

        private void DeleteRecords(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = "DELETE FROM [" + tableName + "] WHERE [" + GetKeyName() + "] = @key";
                command.AddParameter("@key", DbType.Int32).Value = operationId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The session's rows of the module (all of them, or only the owner's).
        /// </summary>
        protected virtual void PrepareSelectCommand(IDbCommand command, bool byOwnerOnly)
        {
            command.CommandText = "SELECT * FROM [" + tableName + "] WHERE [" + GetKeyName() + "] = @key";
            command.AddParameter("@key", DbType.Int32).Value = GetValue(GetKeyName(), 0);
        }

        /// <summary>
        /// Loads the session's records from the database into their positions.
        /// </summary>
        protected virtual void LoadFromDatabase(int operationId, bool loadAll)
        {
            SetValue(GetKeyName(), operationId);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                PrepareSelectCommand(command, !loadAll);
                using (IDataReader reader = command.ExecuteReader())
                {
                    var table = new DataTable();
                    table.Load(reader);
                    LoadRows(table);
                }
            }
        }

        protected virtual void LoadRows(DataTable table)
        {
            ModuleParameter key = GetKeyParameter();
            for (int row = 0; row < table.Rows.Count; row++)
            {
                DataRow data = table.Rows[row];
                int position = key != null && table.Columns.Contains(key.Name) ? Convert.ToInt32(data[key.Name]) - 1 : row;
                if (position < 0 || position >= capacity)
                {
                    continue;
                }
                foreach (ModuleParameter parameter in parameters.Values)
                {
                    if (table.Columns.Contains(parameter.Name))
                    {
                        object value = data[parameter.Name];
                        parameter.SetValue(value is DBNull ? parameter.GetTag() : value, position);
                    }
                }
                foreach (ModuleParameter parameter in extraParameters.Values)
                {
                    LoadParameter(parameter, data, position);
                }
            }
        }

        protected virtual void LoadParameter(ModuleParameter parameter, DataRow row, int index)
        {
        }

        /// <summary>
        /// The numbers of the records loaded.
        /// </summary>
        protected virtual List<int> GetExistingIndexes()
        {
            var numbers = new List<int>();
            for (int position = 0; position < capacity; position++)
            {
                if (HasRecord(position))
                {
                    ModuleParameter key = GetKeyParameter();
                    numbers.Add(key == null ? 1 : Convert.ToInt32(key.GetValue(position)));
                }
            }
            return numbers;
        }

        /// <summary>
        /// The record number the next read record takes.
        /// </summary>
        protected virtual void SetRecordNumber(int number)
        {
            ModuleParameter key = GetKeyParameter();
            if (key != null && number >= 1 && number <= capacity)
            {
                key.SetValue(number, number - 1);
            }
        }

        private static Type GetType(ParameterKind kind)
        {
            switch (kind)
            {
                case ParameterKind.Long:
                    return typeof(long);
                case ParameterKind.Byte:
                    return typeof(byte);
                case ParameterKind.Boolean:
                    return typeof(bool);
                case ParameterKind.Text:
                    return typeof(string);
                default:
                    return typeof(int);
            }
        }
    }

    private abstract partial class ModuleBase
    {
        /// <summary>
        /// Reads the records from the first number to the last, a step of records per request; a
        /// combined reply is split, and the controller's end-of-list reply ends the read.
        /// </summary>
        protected override void LoadFromDevice(Func<IMessage, IMessage> send)
        {
            int number = firstIndex;
            while (number <= lastIndex)
            {
                IMessage response = send(CreateReadRequest(number, stepSize));
                if (response.Info.Id.Equals(StringResolver.Lookup(1061036088)))
                {
                    foreach (IMessage part in ClassicControlPanel.Split(response))
                    {
                        number = ReadRecord(part, number);
                    }
                }
                else if (response.Info.Id.Equals(StringResolver.Lookup(1061078886)))
                {
                    break;
                }
                else
                {
                    number = ReadRecord(response, number);
                }
                number++;
            }
        }

        /// <summary>
        /// A record reply into its number's position; the number read.
        /// </summary>
        private int ReadRecord(IMessage response, int number)
        {
            ModuleParameter key = GetKeyParameter();
            if (key != null && !string.IsNullOrEmpty(key.PropertyId) && response.GetPropertyStatus(key.PropertyId, 0) == PropertyStatus.Ok)
            {
                number = Convert.ToInt32(response.GetProperty(key.PropertyId, 0, typeof(int)));
            }
            if (IsResponse(response) && IsMessageValid(response) && (allowsZero || number != 0) && number >= 1 && number <= capacity)
            {
                SetRecordNumber(number);
                ParseResponse(response, number - 1);
                lastResult = number;
            }
            return number;
        }

        /// <summary>
        /// Clears, on the controller, the records of the module's range that the database lacks.
        /// </summary>
        protected override void ApplyExtraChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
            if (string.IsNullOrEmpty(ClearRequestName))
            {
                return;
            }
            for (int number = firstIndex; number <= lastIndex; number++)
            {
                if (indexes.Contains(number))
                {
                    continue;
                }
                IMessage request = owner._messageFactory.CreateMessage(ClearRequestName);
                if (!FillMessage(number, request))
                {
                    continue;
                }
                IMessage reply = send(request);
                if (reply != null && ClearResponseName != null && !ClearResponseName.Equals(reply.Info.Id))
                {
                    throw new AtsFaultException(StringResolver.Lookup(1061030313)) { Data = { { StringResolver.Lookup(1061030396), reply.Info.Id } } };
                }
            }
        }

        /// <summary>
        /// The records of the module's range.
        /// </summary>
        protected override List<int> FilterIndexes(List<int> indexes)
        {
            return indexes.Where(number => firstIndex <= number && number <= lastIndex).ToList();
        }

        protected override void OnRead(int operationId, Func<IMessage, IMessage> send)
        {
            singleStepAction?.Invoke(operationId, send);
        }

        protected override void OnWritten(int operationId, Func<IMessage, IMessage> send, bool limited)
        {
            flaggedStepAction?.Invoke(operationId, send, limited);
        }
    }

    private sealed partial class DoorModule
    {
        /// <summary>
        /// A door entry and a lift entry both carry the kind property the door scan reads.
        /// </summary>
        private static bool IsDoorProperty(IPropertyInfo property)
        {
            return property.Id == StringResolver.Lookup(1061049600);
        }

        private static bool IsLiftProperty(IPropertyInfo property)
        {
            return property.Id == StringResolver.Lookup(1061049600);
        }

        /// <summary>
        /// The loops the session stores for the door.
        /// </summary>
        private int CountRecords(int operationId, int door)
        {
            return new LoopModule(owner, door).CountStoredRecords(operationId);
        }
    }

    private sealed partial class SensorModule
    {
        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(GetKeyParameter().PropertyId, 0, index);
            return true;
        }
    }

    private sealed partial class TimerModule
    {
        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(GetKeyParameter().PropertyId, 0, index);
            return true;
        }
    }
}
