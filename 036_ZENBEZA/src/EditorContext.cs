using System;
using System.Collections.Generic;
using ZENBEZA.ConfigurationControl.Functions;
using ZalvaRel.Configuration;

/// <summary>
/// Holds the data shared by the function property editors.
/// </summary>
internal sealed class EditorContext
{
   private PropBag prp;
   private Dictionary<string, List<ItemData>> propCateLis;
   private FunctionData config;
   private Func<string, string> uIdData;
   private bool status;
   private AccessRecord configContext;

   private List<FunctionData> configList;
   private List<FunctionSlot> editOpList;

   /// <summary>
   /// Initializes an instance of the <see cref="EditorContext"/> class.
   /// </summary>
   public EditorContext()
   {
   }

   /// <summary>
   /// Gets the editor property bag.
   /// </summary>
   public PropBag GetPanel()
   {
      return prp;
   }

   /// <summary>
   /// Sets the editor property bag.
   /// </summary>
   public void SetPanel(PropBag value)
   {
      prp = value;
   }

   /// <summary>
   /// Gets the property category list.
   /// </summary>
   public Dictionary<string, List<ItemData>> GetItemGroups()
   {
      return propCateLis;
   }

   /// <summary>
   /// Sets the property category list.
   /// </summary>
   public void SetItemGroups(Dictionary<string, List<ItemData>> value)
   {
      propCateLis = value;
   }

   /// <summary>
   /// Gets the function configuration.
   /// </summary>
   public FunctionData GetFunctionData()
   {
      return config;
   }

   /// <summary>
   /// Sets the function configuration.
   /// </summary>
   public void SetFunctionData(FunctionData value)
   {
      config = value;
   }

   /// <summary>
   /// Gets the text handler.
   /// </summary>
   public Func<string, string> GetTranslator()
   {
      return uIdData;
   }

   /// <summary>
   /// Sets the text handler.
   /// </summary>
   public void SetTranslator(Func<string, string> value)
   {
      uIdData = value;
   }

   /// <summary>
   /// Gets the flag value.
   /// </summary>
   public bool IsEnabled()
   {
      return status;
   }

   /// <summary>
   /// Sets the flag value.
   /// </summary>
   public void SetEnabled(bool value)
   {
      status = value;
   }

   /// <summary>
   /// Gets the configuration context.
   /// </summary>
   public AccessRecord GetConfigContext()
   {
      return configContext;
   }

   /// <summary>
   /// Sets the configuration context.
   /// </summary>
   public void SetConfigContext(AccessRecord value)
   {
      configContext = value;
   }

   /// <summary>
   /// Gets function configuration data.
   /// </summary>
   public List<FunctionData> GetFunctionList()
   {
      return configList;
   }

   /// <summary>
   /// Sets function configuration data.
   /// </summary>
   public void SetFunctionList(List<FunctionData> value)
   {
      configList = value;
   }

   /// <summary>
   /// Gets the function slot data.
   /// </summary>
   public List<FunctionSlot> GetItemList()
   {
      return editOpList;
   }

   /// <summary>
   /// Sets the function slot data.
   /// </summary>
   public void SetItemList(List<FunctionSlot> value)
   {
      editOpList = value;
   }
}
