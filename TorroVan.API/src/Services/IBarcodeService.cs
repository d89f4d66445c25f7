/*
 * Contract for barcodes: search, count, load and delete them, and reconcile from data or from an
 * image with recognition. It also loads and saves the database's barcode options. Both reconcile
 * members return an MCode.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Barcode definitions.
	/// </summary>
	public interface IBarcodeService : IService
	{
		IList<TorroVan.Messages.MBarcodeInfo> Search(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria);
		TorroVan.Messages.MInteger Count(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria);
		TorroVan.Messages.MBarcodeInfo Load(TorroVan.Messages.MCode tmpparamid);
		TorroVan.Messages.MCode Reconciliate(TorroVan.Messages.MBarcodeReconciliationData tmpparamdata);
		TorroVan.Messages.MCode ReconciliateFromImage(TorroVan.Messages.MBarcodeReconciliationDataWithRecognition tmpparamdata);
		void Delete(TorroVan.Messages.MCode tmpthisinstance);
		/// <summary>
		/// LoadConfiguration and SaveConfiguration work on one MDatabaseBarcodeOptions for the
		/// database, not on single barcodes.
		/// </summary>
		TorroVan.Messages.MDatabaseBarcodeOptions LoadConfiguration();
		void SaveConfiguration(TorroVan.Messages.MDatabaseBarcodeOptions tmpparambarcodeConfiguration);
	}
}
