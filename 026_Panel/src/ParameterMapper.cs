/*
 * Holds one rule read from an XML node. Its Error children become the Arguments list, and its
 * Error, Message, Key and Value attributes become the label, description, key name and expected
 * value. Matches and MapArguments both treat their two arrays as parallel: they find a name by
 * position in the first array and read the value at that position in the second.
 */
using System;
using System.Collections.Generic;

using System.Xml;

internal sealed class ParameterMapper
{

    #region Свойства

    /// <summary>Коллекция ошибок</summary>
    internal List<ConfigEntry> Arguments;

    /// <summary>
    /// Проверяет, совпадает ли значение ключевого параметра с ожидаемым
    /// </summary>
    /// <param name="messages">Коллекция сообщений</param>
    /// <param name="messages_expected">множество сообщений из бд</param>
    /// <returns>True, если равны</returns>
    public bool Matches(object[] messages, object[] messages_expected)
    {
        // -1 means the key name was not found, and the first matching position wins. If no Key
        // attribute was read, the key name is null, no element equals it and the result is false.
        var idx = -1;
        for (var i = 0; i < messages.Length; i++)
        {
            if (messages[i].ToString() != this.GetKeyName())
                continue;
            idx = i;
            break;
        }
        
        if (idx == -1)
            return false;

        // Example: messages {"A","B"}, expected {"1","5"}, key name "B" and expected value "5"
        // give idx 1 and true. The second array must reach the position found.
        if (messages_expected[idx].ToString() == this.GetExpectedValue())
            return true; 

        return false;
    }

    /// <summary>
    /// Ищет свойство
    /// </summary>
    /// <param name="searchKey">Имя свойства</param>
    /// <param name="values">Список свойств</param>
    /// <returns>Номер свойства</returns>
    private int FindIndex(string searchKey, object[] values)
    {
        for(var i=0; i<values.Length; i++)
        {
            // String.Compare here is culture-sensitive and case-sensitive. Elements are converted
            // with ToString, so a null element throws.
            if (String.Compare(searchKey, values[i].ToString()) == 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Перебор пары ключ значение
    /// </summary>
    /// <param name="keys">Список ключ значений</param>
    /// <param name="values">Список значений</param>
    /// <returns>Настройки из таблицы где ключ=значение</returns>
    public Dictionary<string, object> MapArguments(object[] keys, object[] values)
    {
        var result = new Dictionary<string, object>();
        // Arguments whose primary value is absent from keys are skipped. Example: keys {"X","Y"},
        // values {10,20} and one argument with primary value "Y" give {"Y": 20}. If two arguments
        // share a primary value found in keys, Dictionary.Add throws.
        foreach (var error in this.Arguments)
        {
            var index = this.FindIndex(error.GetPrimaryValue(), keys);
            if (index != -1)
                result.Add(error.GetPrimaryValue(), values[index]);
        }
        return result;
    }

    /// <summary>Имя свойства из пакета</summary>
    private string keyName;

    public string GetKeyName()
    {
        return this.keyName;
    }

    internal void SetKeyName(string value)
    {
        this.keyName = value;
    }
    
    /// <summary>Значение</summary>
    private string expectedValue;

    public string GetExpectedValue()
    {
        return this.expectedValue;
    }

    internal void SetExpectedValue(string value)
    {
        this.expectedValue = value;
    }
    
    /// <summary>заголовок правила</summary>
    private string label;

    public string GetLabel()
    {
        return this.label;
    }

    internal void SetLabel(string value)
    {
        this.label = value;
    }
    
    /// <summary>описание правила</summary>
    private string description;

    public string GetDescription()
    {
        return this.description;
    }

    internal void SetDescription(string value)
    {
        this.description = value;
    }

    #endregion // Свойства

    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="errorRule">Узел правила</param>
    public ParameterMapper(XmlNode errorRule)
    {
        this.Arguments = new List<ConfigEntry>();

        //Ошибки
        foreach (XmlNode childNode in errorRule.ChildNodes)
        {
            // Only children named Error become arguments, and other child nodes are ignored.
            if (childNode.Name == "Error")
                this.Arguments.Add(new ConfigEntry(childNode));
        }


        // Attributes not listed here leave their fields null, and unknown attributes are ignored.
        foreach (XmlAttribute attr in errorRule.Attributes)
        {
            switch (attr.Name)
            {
                case "Error":
                    this.SetLabel(attr.Value);
                    break;
                case "Message":
                    this.SetDescription(attr.Value);
                    break;
                case "Key":
                    this.SetKeyName(attr.Value);
                    break;
                case "Value":
                    this.SetExpectedValue(attr.Value);
                    break;
            }
        }
    }

    #endregion // Конструкторы
}
