/*
 * Maps workflow-graph operations to HTTP calls on a Connection under
 * /database/code({database})/workflow. Every operation here has its own path segment, such as
 * creategraph, countgraphs or searchgraph, so counts and the different search shapes are told
 * apart by path, not by a format parameter. Graph-level calls take a workflow code that fills
 * {workflow}, while LoadNodeFromId goes through a node sub-path with {node}. CreateGraph returns
 * nothing to the caller, so the new graph's code has to be obtained through one of the search
 * methods.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Workflow service; only static members.
    /// </summary>
    public class Workflow
    {
        private Workflow()
        {
        }

        public static void CreateGraph(MWFGraphCreateData graph_, Connection connection_)
        {
            // Sent with Object as the response type and returns nothing, whereas the Create
            // methods of the other services return the new code.
            connection_.SendPost<Object>("/database/code({database})/workflow/creategraph", new string[0], new IMessage[0], graph_);
        }

        public static MInteger CountGraphs(MWFGraphSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/workflow/countgraphs", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MCode> SearchGraphIds(MWFGraphSearchCriteria criteria_, Connection connection_)
        {
            // SearchGraphIds and SearchGraphCodes both return lists of MCode and take the same
            // criteria; only the path suffix differs between the two requests.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflow/searchgraphids", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MCode> SearchGraphCodes(MWFGraphSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflow/searchgraphcodes", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MWFGraphShortInfo> SearchGraphShortInfo(MWFGraphSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFGraphShortInfo>>("/database/code({database})/workflow/searchgraphshortinfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MWFGraphInfo> SearchGraph(MWFGraphSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFGraphInfo>>("/database/code({database})/workflow/searchgraph", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MInteger CountWorkflowsToSupervise(MWFSearchBaseData data_, Connection connection_)
        {
            // The input goes in a query parameter named "data", not "criteria". This count and
            // SearchWorkflowsToSupervise take MWFSearchBaseData, while SearchNodesToSupervise
            // takes MWFSearchData.
            return connection_.SendGet<MInteger>("/database/code({database})/workflow/countworkflowstosupervise", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static IList<MCode> SearchWorkflowsToSupervise(MWFSearchBaseData data_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflow/searchworkflowstosupervise", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static IList<MCode> SearchNodesToSupervise(MWFSearchData data_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflow/searchnodestosupervise", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static MWFGraphInfo LoadGraph(MCode workflow_, Connection connection_)
        {
            return connection_.SendGet<MWFGraphInfo>("/database/code({database})/workflow/code({workflow})/loadgraph", new string[] { "workflow" }, new IMessage[] { workflow_ }, new string[0], new IMessage[0]);
        }

        public static MWFGraphShortInfo LoadGraphShortInfo(MCode workflow_, Connection connection_)
        {
            return connection_.SendGet<MWFGraphShortInfo>("/database/code({database})/workflow/code({workflow})/loadgraphshortinfo", new string[] { "workflow" }, new IMessage[] { workflow_ }, new string[0], new IMessage[0]);
        }

        public static MWFGraphInfo LoadGraphFromId(MCode workflow_, Connection connection_)
        {
            // Uses the same placeholder and path prefix as LoadGraph; only the loadgraphfromid
            // suffix differs, and the argument is passed the same way.
            return connection_.SendGet<MWFGraphInfo>("/database/code({database})/workflow/code({workflow})/loadgraphfromid", new string[] { "workflow" }, new IMessage[] { workflow_ }, new string[0], new IMessage[0]);
        }

        public static MWFGraphShortInfo LoadGraphShortInfoFromId(MCode workflow_, Connection connection_)
        {
            return connection_.SendGet<MWFGraphShortInfo>("/database/code({database})/workflow/code({workflow})/loadgraphshortinfofromid", new string[] { "workflow" }, new IMessage[] { workflow_ }, new string[0], new IMessage[0]);
        }

        public static MWFNode LoadNodeFromId(MCode node_, Connection connection_)
        {
            // The node code fills {node} under a node segment, so this path has no {workflow}
            // placeholder.
            return connection_.SendGet<MWFNode>("/database/code({database})/workflow/node/code({node})/loadnodefromid", new string[] { "node" }, new IMessage[] { node_ }, new string[0], new IMessage[0]);
        }

        public static void UpdateGraph(MCode tmpthisinstance, MWFGraphData data_, Connection connection_)
        {
            // The graph data goes in the PUT body, and the workflow code in the path picks which
            // graph is updated.
            connection_.SendPut<Object>("/database/code({database})/workflow/code({workflow})/updategraph", new string[] { "workflow" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/workflow/code({workflow})/desactivate", new string[] { "workflow" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/workflow/code({workflow})/reactivate", new string[] { "workflow" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void DeleteGraph(MCode tmpthisinstance, Connection connection_)
        {
            // Deletes through a deletegraph suffix instead of a plain DELETE on the workflow path
            // as the other services use; no body is sent.
            connection_.SendDelete<Object>("/database/code({database})/workflow/code({workflow})/deletegraph", new string[] { "workflow" }, new IMessage[] { tmpthisinstance });
        }
    }
}
