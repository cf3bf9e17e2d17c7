using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Описание группы правил диагностики
/// </summary>
internal sealed class GroupDefinition
{
    #region Свойства

    /// <summary>
    /// Загрузчик описаний
    /// </summary>
    private ResourceDefinitionLoader loader;

    /// <summary>
    /// Название
    /// </summary>
    public string Name;

    /// <summary>
    /// Идентификатор
    /// </summary>
    public string Id;

    /// <summary>
    /// Приоритет
    /// </summary>
    public int Priority;

    /// <summary>
    /// Элементы группы
    /// </summary>
    public Dictionary<string, FieldDescriptor> Members;

    /// <summary>
    /// True, если группа расширяет другую
    /// </summary>
    public bool HasBase;

    #endregion


    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="connection">Загрузчик описаний</param>
    /// <param name="node">Узел группы</param>
    internal GroupDefinition(ResourceDefinitionLoader connection, XmlNode node) {
        // Members must exist before LoadCheckRules, since the Extends and Error branches add to
        // it.
        this.Members = new Dictionary<string, FieldDescriptor>();
        this.loader = connection;
        this.LoadCheckRules(node);
    }

    #endregion

    #region Dictionary

    /// <summary>
    /// Чтение значения атрибута
    /// </summary>
    private string ReadAttr(XmlNode node, string key) {
        var result = String.Empty;
        if (node.Attributes[key] != null)
        {
            result = node.Attributes[key].Value;
        }
        return result;
    }

    #endregion

    /// <summary>
    /// Загрузка правила проверки
    /// </summary>
    /// <param name="node">Узел группы</param>
    private void LoadCheckRules(XmlNode node)
    {
        this.Name = this.ReadAttr(node, StringResolver.ResolveString(-296959271));
        this.Id = this.ReadAttr(node, "Parameter");
        // A missing or non-numeric DefaultValue leaves Priority at 0, because TryParse writes 0 on
        // failure.
        string attr = this.ReadAttr(node, "DefaultValue");
        this.Priority = 0;
        int.TryParse(attr, out this.Priority);

        this.HasBase = false;

        foreach (XmlNode rule in node.ChildNodes)
        {
            switch (rule.Name)
            {
                // The base group must already be loaded in loader.definitions, or the indexer
                // throws. Its members are copied in, so an Error with the same key declared later
                // throws on Add.
                case "Extends":
                    this.HasBase = true;
                    string id = ReadAttr( rule, StringResolver.ResolveString(-296959271) );
                    foreach (var innerRule in this.loader.definitions[id].Members)
                    {
                        this.Members.Add(innerRule.Key, innerRule.Value);
                    }
                    break;
                // An empty or duplicate key makes Add throw ArgumentException. Children with other
                // names are ignored.
                case "Error":
                    string key = ReadAttr( rule, StringResolver.ResolveString(-296959462) );
                    var comp = new FieldDescriptor(this, rule);
                    this.Members.Add(key, comp);
                    break;
              }
        }
    }
}
