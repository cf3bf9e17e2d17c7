using System;
using System.Runtime.CompilerServices;

using UdPluginApi.Framework;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

using ZalvaRel.IoC;

/*
 * Classe para representar as informações comerciais do aplicativo derivado do plugin, com base na implementação do 
 * modelo gestor do udLib.
 */
/// <summary>Representa as informações comerciais do aplicativo que usa o plugin.</summary>
internal struct ManagerFormatInfo : IUdManagerFormatInfo
{
	#region IUdManagerFormatInfo

	/// <summary>Descryção do gestor.</summary>
	string IUdManagerFormatInfo.Description
	{
		// The description comes from localized resources, so it follows the current UI culture.
		get { return Resources.ManagerDescription; }
	}

	/// <summary>Filtro padrão de exibição em caixas de diálogo.</summary>
	string IUdManagerFormatInfo.Filter
	{
		// Dialogs only list files matching this extension.
		get { return "*.zenbeza"; }
	}

	/// <summary>Identificador exclusivo do gestor.</summary>
	Guid IUdManagerFormatInfo.FormatIdentifier
	{
		// A new Guid is parsed on every read; a malformed identifier string throws FormatException
		// here rather than at load.
		get { return new Guid(Evaluation.ManagerFormatIdentifier); }
	}

	/// <summary>Indica se é o gestor padrão da fabricante.</summary>
	bool IUdManagerFormatInfo.Native
	{
		// Native marks this as the manufacturer's own manager format.
		get { return true; }
	}

	#endregion
}
