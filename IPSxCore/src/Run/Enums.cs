using System;

namespace IPSxCore
{
    /// <summary>
    /// Where scanned pages go relative to the insert point, or how a deletion is carried out.
    /// </summary>
    public enum ScanOperation
    {
        None,
        InsertBefore,
        InsertAfter,
        Append,
        Replace,
        Run,
        Closing,
        Delete,
        ManagedDelete,
        SoftDeleting,
        SoftSoftDeleting,
        DeleteMeta,
        // Other names the desktop window gives the same deletes (it starts Delete/DeleteMeta and tests these).
        PhysicalDelete = Delete,
        VirtualDelete = DeleteMeta
    }

    /// <summary>
    /// How Storage.Import brings the image files of another image set in.
    /// </summary>
    public enum HardwareMode
    {
        InPlace,
        CopyOnly,
        CopyDelete,
        PlainMove,
        SmartMove
    }

    /// <summary>
    /// Error state reported by a scanner plug-in: the plug-in's codes, which index ScannerException's
    /// messages (the codes without a member here, e.g. 5 "Time out", are reported as they come).
    /// </summary>
    public enum ScannerError
    {
        None,
        Unknown = 2,
        NotInitialized = 9,
        NotConnected = 12,
        ConnectionLost = 27,
        UserCancel = 1
    }

    /// <summary>
    /// Sides fed by the scanner; the order is the bit order of ScanningSideHelper's masks.
    /// </summary>
    public enum ScanningSide
    {
        Auto,
        Simplex,
        Duplex,
        Flatbed,
        FlatbedDuplex
    }

    /// <summary>
    /// Imprinter or endorser position; the order is the one of ScanPrinterHelper's names.
    /// </summary>
    public enum ScanPrinter
    {
        ImprinterTopBefore,
        ImprinterTopAfter,
        ImprinterBottomBefore,
        ImprinterBottomAfter,
        EndorserTopBefore,
        EndorserTopAfter,
        EndorserBottomBefore,
        EndorserBottomAfter
    }

    /// <summary>
    /// Split or merge of scanned sides; the order is the one of ArrangementHelper's names.
    /// </summary>
    public enum Arrangement
    {
        Disabled,
        SplitAuto,
        SplitVertically,
        SplitHorizontally,
        FoldHorizontally,
        MergeAuto,
        MergeVertically,
        MergeHorizontally,
        // Pages kept as scanned (the window's default before the input's own arrangement).
        Portrait = Disabled
    }
}
