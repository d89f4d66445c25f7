using System;
using System.Xml.Serialization;

namespace TorroVan.SDK
{
	/// <summary>
	/// Enum de las opciones de versionado
	/// </summary>
	[XmlType("VersionOption")]
	public enum VersionOptions
	{
		/// <summary>
		/// Pregunta al usuario 
		/// </summary>
		[XmlEnum(Name="A")]
		Ask,
		/// <summary>
		/// Versiona el menor valor
		/// </summary>
		[XmlEnum(Name="I")]
		Minor,
		/// <summary>
		/// Versiona el mayor valor
		/// </summary>
		[XmlEnum(Name="J")]
		Major,
		/// <summary>
		/// Versiona el valor de rama
		/// </summary>
		[XmlEnum(Name="B")]
		Branch,
		/// <summary>
		/// Versiona el valor raiz
		/// </summary>
		[XmlEnum(Name="R")]
		Root,
		/// <summary>
		/// Versiona el valor de traducción
		/// </summary>
		[XmlEnum(Name="T")]
		Translation,
	}
}
