/*
 * Defines the two calls Wrapper makes on a SAP backend: Connect, and then Upload for each rule.
 */
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.SAP
{
	internal interface ISap
	{
		bool Connect(ConfigBase config, string server, string username, string password);
		bool Upload(ConfigBase config, Dictionary<string, string> files, Dictionary<string, string> fields);
	}
}
