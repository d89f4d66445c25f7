/*
 * Passes IBarcodeService calls through to API.Barcode with the stored connection added last,
 * returning whatever the static call returns. Reconciliation comes in two forms that differ only
 * in the data type sent. The barcode options are loaded and saved as one object.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Barcode calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class BarcodeProprietaryService : IBarcodeService
	{
		/// <summary>
		/// Given once by the constructor, and no method replaces it.
		/// </summary>
		private Connection dcc;

		public BarcodeProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public IList<TorroVan.Messages.MBarcodeInfo> Search(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria)
		{
			return API.Barcode.Search(tmpparamcriteria, dcc);
		}

		public TorroVan.Messages.MInteger Count(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria)
		{
			return API.Barcode.Count(tmpparamcriteria, dcc);
		}

		public TorroVan.Messages.MBarcodeInfo Load(TorroVan.Messages.MCode tmpparamid)
		{
			return API.Barcode.Load(tmpparamid, dcc);
		}

		public TorroVan.Messages.MCode Reconciliate(TorroVan.Messages.MBarcodeReconciliationData tmpparamdata)
		{
			return API.Barcode.Reconciliate(tmpparamdata, dcc);
		}

		/// <summary>
		/// Sends MBarcodeReconciliationDataWithRecognition instead of MBarcodeReconciliationData;
		/// the result is the static call's MCode.
		/// </summary>
		public TorroVan.Messages.MCode ReconciliateFromImage(TorroVan.Messages.MBarcodeReconciliationDataWithRecognition tmpparamdata)
		{
			return API.Barcode.ReconciliateFromImage(tmpparamdata, dcc);
		}

		public void Delete(TorroVan.Messages.MCode tmpthisinstance)
		{
			API.Barcode.Delete(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Takes only the connection, and SaveConfiguration sends the same options type back.
		/// </summary>
		public TorroVan.Messages.MDatabaseBarcodeOptions LoadConfiguration()
		{
			return API.Barcode.LoadConfiguration(dcc);
		}

		public void SaveConfiguration(TorroVan.Messages.MDatabaseBarcodeOptions tmpparambarcodeConfiguration)
		{
			API.Barcode.SaveConfiguration(tmpparambarcodeConfiguration, dcc);
		}
	}
}
