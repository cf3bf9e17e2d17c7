/*
 * Holds editor state in private fields behind paired get and set methods, with no other logic, so
 * fields start as null references and false. Each setter stores the given reference and each
 * getter returns it, so callers share the same bag, dictionary and list instances rather than
 * copies.
 */
using System;
using System.Collections.Generic;
using EvteTix.ConfigurationControl.Functions;
using ZalvaRel.Configuration;

internal sealed class EditorState
{
	private PropBag propBag;

	private Dictionary<string, List<ItemData>> itemMap;

	private FunctionData function;

	private Func<string, string> translator;

	private bool flag;

	private ValidityPeriod editorRef;

	private List<FunctionData> functionList;

	private List<FunctionAssignment> imList;

	public PropBag GetPropBag()
	{
		return this.propBag;
	}

	public void SetPropBag(PropBag value)
	{
		this.propBag = value;
	}

	public Dictionary<string, List<ItemData>> GetItemMap()
	{
		return this.itemMap;
	}

	public void SetItemMap(Dictionary<string, List<ItemData>> value)
	{
		this.itemMap = value;
	}

	public FunctionData GetFunction()
	{
		return this.function;
	}

	public void SetFunction(FunctionData value)
	{
		this.function = value;
	}

	public Func<string, string> GetTranslator()
	{
		return this.translator;
	}

	public void SetTranslator(Func<string, string> value)
	{
		this.translator = value;
	}

	public bool GetFlag()
	{
		return this.flag;
	}

	public void SetFlag(bool value)
	{
		this.flag = value;
	}

	public ValidityPeriod GetEditorRef()
	{
		return this.editorRef;
	}

	public void SetEditorRef(ValidityPeriod value)
	{
		this.editorRef = value;
	}

	public List<FunctionData> GetFunctionList()
	{
		return this.functionList;
	}

	public void SetFunctionList(List<FunctionData> value)
	{
		this.functionList = value;
	}

	public List<FunctionAssignment> GetImList()
	{
		return this.imList;
	}

	/// <summary>
	/// This overload of SetFunctionList takes a FunctionAssignment list and stores it in imList,
	/// which GetImList reads back; the other overload writes functionList.
	/// </summary>
	public void SetFunctionList(List<FunctionAssignment> value)
	{
		this.imList = value;
	}
}
