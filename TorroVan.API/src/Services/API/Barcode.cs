/*
 * Static wrappers for the barcode routes of the current database: search and count, load and
 * delete by code, reconciliation, and the barcode configuration. Each sends one request through
 * the given Connection, with path placeholders filled from paired name and value arrays.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Barcode service; only static members.
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// Private constructor: the class is never instantiated.
        /// </summary>
        private Barcode()
        {
        }

        /// <summary>
        /// Search and Count hit the same URL with the same criteria; the "format" query value,
        /// "info" here and "count" in Count, is what tells the two apart.
        /// </summary>
        public static IList<MBarcodeInfo> Search(MBarcodeSearchCriteria tmpparamcriteria, Connection connection_)
        {
            return connection_.SendGet<IList<MBarcodeInfo>>("/database/code({database})/barcode", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), tmpparamcriteria });
        }

        public static MInteger Count(MBarcodeSearchCriteria tmpparamcriteria, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/barcode", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), tmpparamcriteria });
        }

        public static MBarcodeInfo Load(MCode tmpparamid, Connection connection_)
        {
            return connection_.SendGet<MBarcodeInfo>("/database/code({database})/barcode/code({barcode})", new string[] { "barcode" }, new IMessage[] { tmpparamid }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Reconciliate and ReconciliateFromImage post their data to separate routes and both
        /// return a code; only the message type and route differ.
        /// </summary>
        public static MCode Reconciliate(MBarcodeReconciliationData tmpparamdata, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/barcode/reconciliate", new string[0], new IMessage[0], tmpparamdata);
        }

        public static MCode ReconciliateFromImage(MBarcodeReconciliationDataWithRecognition tmpparamdata, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/barcode/reconciliatefromimage", new string[0], new IMessage[0], tmpparamdata);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/barcode/code({barcode})", new string[] { "barcode" }, new IMessage[] { tmpthisinstance });
        }

        /// <summary>
        /// Load and save of the database barcode options; SaveConfiguration sends the whole options
        /// message by PUT and returns nothing.
        /// </summary>
        public static MDatabaseBarcodeOptions LoadConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseBarcodeOptions>("/database/code({database})/barcode/loadconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveConfiguration(MDatabaseBarcodeOptions tmpparambarcodeConfiguration, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/barcode/saveconfiguration", new string[0], new IMessage[0], tmpparambarcodeConfiguration);
        }
    }
}
