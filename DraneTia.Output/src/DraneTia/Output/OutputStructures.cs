using System;
using System.Runtime.InteropServices;

namespace DraneTia.Output
{
    // ***********************************************************
    // ***** Definitions  of the enums used by the functions *****
    // ***********************************************************


    public enum OUTPUTMODE
    {
        /// <summary>
        /// Its values match the StructureMode field: 0 for file export, 1 for persisting the
        /// structure.
        /// </summary>
        OM_OUTPUT = 0,                 // File format mode
        OM_STRUCTURE                   // Persist structure mode
    }

    /// <summary>
    /// The values are implicit and run 0 to 9 in declaration order. Inserting or reordering members
    /// changes the numbers exchanged with the host.
    /// </summary>
    public enum OUTPUTMESSAGE
    {
        OM_ABORT = 0,                  // TMODCDLG    - Let the dialog box know that the user aborted the export function
        OM_STARTBTC,                   // IDRCOMM.DLL - The BTC processing is starting
        OM_STARTDOC,                   // IDRCOMM.DLL - The processing of an individual document is starting
        OM_XFERPAGE,                   // IDRCOMM.DLL - The export of an indibidual page of a document is starting
        OM_ENDDOC,                     // IDRCOMM.DLL - Ending processing of an individual document
        OM_XFERDOC,                    // IDRCOMM.DLL - Transfer of document to the destination
        OM_ENDBTC,                     // IDRCOMM.DLL - Ending processing of the BTC
        OM_GETBTCINFO,                 // IDRCOMM.DLL - The user has clicked the ‘Index’ button
        OM_GETDOCINFO,                 // IDRCOMM.DLL - The user has clicked the ‘Index’ button
        OM_GETPAGEINFO                 // IDRCOMM.DLL - The user has clicked the ‘Index’ button
    }

    // **************************************************************
    // ***** Structures passed to the ODF_Fn... exported functions
    // ***** from IDRCOMM.DLL
    // **************************************************************

    internal struct PMOUTPUTSETUP
    {
        /// <summary>
        /// Has no StructLayout attribute, so it uses the default sequential layout for structs.
        /// Field order still defines what the host reads.
        /// </summary>
        public int StructSignature;   // Must always be set to SIG_OUTPUTSETUP
        public int StructVersion;     // Must always be set to SIG_STRUCTVERSION8
        [MarshalAs(UnmanagedType.LPTStr)]
        public String Language;        // International Convention - 2-letter language + "-" + 2-letter location
        [MarshalAs(UnmanagedType.LPTStr)]
        public String ProgIni;         // Full path and filename of the progname.ini file
        [MarshalAs(UnmanagedType.LPTStr)]
        public String AppIni;          // Full path and filename of the app_prog.ini file. Optional parameter.
        public IntPtr hWnd;            // A window handle the plugin can use as the owner of modal dialogs or message boxes
        public int BtcFieldCount;
        public IntPtr BtcFieldLabels;
        public int DocFieldCount;
        public IntPtr DocFieldLabels;
        public int PagFieldCount;
        public IntPtr PagFieldLabels;
        public int StructureMode;     // Zero if the finction is called for file export, 1 (one) if the function is called for Structure persisting
        public IntPtr Display;         // TRUE if progress dialog should be displayed
    };

    /// <summary>
    /// Field order and sizes must stay as they are for the marshalled layout to line up with the
    /// host structure.
    /// </summary>
    internal struct PMAPPOPEN
    {
        public int StructSignature;                // my unique ID for this struct
        public int StructVersion;                  // my version
        [MarshalAs(UnmanagedType.I4)]
        public int hInstRes;                       // resource instance for thw DLL
        [MarshalAs(UnmanagedType.LPTStr)]
        public String Language;                    // international convention language
        [MarshalAs(UnmanagedType.LPTStr)]
        public String MultiUserPath;               // The multi-user path pointed to in the .cmd file
        [MarshalAs(UnmanagedType.I4)]
        public int StationID;                      // user assigned to this station through the /s= option in the .cmd file
        [MarshalAs(UnmanagedType.LPTStr)]
        public String ProgIni;                     // progname.ini file
        [MarshalAs(UnmanagedType.LPTStr)]
        public String AppIni;                      // App_Progname.ini file
        [MarshalAs(UnmanagedType.LPTStr)]
        public String AppName;                     // Application name used in progname.ini/App_Progname.ini to define Miscellaneous options
        [MarshalAs(UnmanagedType.LPTStr)]
        public String AppCache;                    // Application cache path specified in cdg.cfg
        public IntPtr hWnd;                        // hWnd of the main window of the parent application
        public int hInstOEM;                       // Spare space for future use
    };

    // HUGE_STRUCT
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct OMXFERPAGE
    {
        /// <summary>
        /// Pack = 1 removes all padding, so every field must keep its declared type and position.
        /// Changing one size shifts every later field.
        /// </summary>
        public int StructSignature;    // Must always be set to SIG_XFERPAGE
        public int StructVersion;      // Must always be set to SIG_STRUCTVERSION8
        /// <summary>
        /// DocNumber and PageNumber count from 1, while ImgNumber counts from 0.
        /// </summary>
        public int DocNumber;          // Document number (1st. one = 1)
        public int PageNumber;         // Page number (1st. one = 1)
        /// <summary>
        /// ByValArray with SizeConst 2 gives two slots, one for each image of the page. Each of
        /// these arrays must hold exactly two elements when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
        public int[] ImgNumber;        // Integer values specifying the image numbers (1st. one = 0)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public IntPtr[] ImgInfo;       // The DBTI string containing the data of the page images   
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public IntPtr[] ImgName;       // Name of the image-file (empty string if not yet put on disk)
        /// <summary>
        /// Per the comment below, ImgMode values are 0 for black/white, 1 for gray, 2 for color,
        /// and -1 or -3 for unknown.
        /// </summary>
        public IntPtr Index;           // (Not to be used by plug-ins)
                                       // Array of the following possible values:
                                       // xd_imgBWUnknown        -1   /* For use in document generation */
                                       // xd_imgColorUnknown     -3
                                       // xd_imgBW                0   /* Image is black/white */
                                       // xd_imgGray              1
                                       // xd_imgColor             2
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public int[] ImgMode;
    };

    // HUGE_STRUCT
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct OMSTARTBTC
    {
        public int StructSignature;    // Must always be set to SIG_STARTBTC
        public int StructVersion;      // Must always be set to SIG_STRUCTVERSION8
        /// <summary>
        /// StructureMode here distinguishes the page direction of the batch, not the export mode
        /// used in PMOUTPUTSETUP.
        /// </summary>
        public int StructureMode;      // 0 if the batch is FWD - defined in redsdll.h as BATCH_PAGEFWD
                                       // 1 if the batch is RWD - defined in redsdll.h as BATCH_PAGERWD
        public int hInstRes;           // Resource instance of the DLL
        /// <summary>
        /// Only the sign of Repaired is meaningful. A negative value marks a repaired batch.
        /// </summary>
        public int Repaired;           // negative value if the batch has been repaired by Visual Scan
        /// <summary>
        /// Declared as a 4-byte int, unlike the IntPtr hWnd in the other structures. With Pack = 1,
        /// widening it would move every later field.
        /// </summary>
        public int hWnd;               // hWnd of the owner window for the dialogs of the option module (Cast to HWND!)
        /// <summary>
        /// These IntPtr fields point to strings owned by the host. The struct holds only the
        /// addresses.
        /// </summary>
        public IntPtr SrcRoot;         // Source root path to the location of the BTC and queue files
        public IntPtr DstRoot;         // Destination root, if any, as specified on the Transfer tab dialog of the Batch Manager
        public IntPtr MultiUserPath;   // multiuser path as pointed to by the MULTIUSER_PATH of the .cmd file
        public IntPtr ProgIni;         // progname.ini file name
        public IntPtr AppIni;          // window directory app_progname.ini name
        // The following 19 items are taken from the BTC
        public IntPtr AppName;         // Application name in the BTC. Used when reading the progname.ini Miscellaneous
                                       // options
        public IntPtr AppCache;        // Application's cache path.cache path
        /// <summary>
        /// This and the following fields come from the batch file itself.
        /// </summary>
        public IntPtr BtcShort;        // Short name, i.e. filename stem with no extension, of the BTC
        public IntPtr CreationDate;    // Date in international convention when the batch was constructed
        public IntPtr CreationTime;    // Time, again in international convention when the batch was constructed
        public IntPtr ProcessStartDate;// Date in international convention when the batch was processed
        public IntPtr ProcessStartTime;// Time in international convention when the batch waa processed
        public IntPtr UserName;        // Name of the user as entered on the batch identification tab dialog
        public IntPtr StationName;     // Unique PC/station name
        public int StationID;          // User id assigned to this PC/station using the /s= entry of the .cmd file
        /// <summary>
        /// Document and page counters as reported by the host for this batch.
        /// </summary>
        public int CtrDocs;            // Number of documents in the BTC
        public int CtrDocsFirst;       // Number of documents having their own first page
        public int CtrDocsLast;        // Number of documents having their own last page
        public int CtrFronts;          // Number of pages (Fronts)
        public int CtrFrontsBlank;     // Number of blank pages (Fronts)
        public int CtrFrontsRescanned; // Number of rescanned pages (Fronts)
        public int CtrFrontsDeleted;   // Number of pages (Fronts) deleted by Visual Scan
        public int CtrRears;           // Number of pages (Rears)
        public int CtrRearsBlank;      // Number of blank pages (Rears)
        public int CtrRearsRescanned;  // Number of rescanned pages (Rears)
        public int CtrRearsDeleted;    // Number of pages (Rears) deleted by Visual Scan
        public int BtcFieldCount;      /* Number of fields in the Branch */
        /// <summary>
        /// BtcFieldCount gives the number of PAIRLEN entries here. Only their Key holds the label.
        /// </summary>
        public IntPtr BtcFieldLabels;  // Pointer to a memory area (array) containing labels for the fields of the Branch. The lables are provided
                                       // because, when calling for persisting of the structure into tables, the options module of the plugging can
                                       // easily know which field of the Branch to save to database.
                                       // The memory block consists of a PAIRLEN array with one PAIRLEN structure for each field.
                                       // PAIRLEN.Key contains the field name, PAIRLEN.Value is not used.
        public int DocFieldCount;      // Number of fields in the Document branch
        /// <summary>
        /// DocFieldCount gives the number of entries, laid out as for BtcFieldLabels.
        /// </summary>
        public IntPtr DocFieldLabels;  // Pointer to a memory area (array) containing labels for the fields of the Document Branch. See comments
                                       // for field BtcFieldLabels
        public int PagFieldCount;      // Number of fields in the PAGE branch
        /// <summary>
        /// PagFieldCount gives the number of entries, laid out as for BtcFieldLabels.
        /// </summary>
        public IntPtr PagFieldLabels;  // Pointer to a memory area (array) containing labels for the fields of the PAGE Branch. See comments
                                       // for field BtcFieldLabels
        public IntPtr Index;           // (Not to be used by plug-ins)
        public int Quiet;
        public IntPtr ErrorMessage;    // error message pointer
    };

    // HUGE_STRUCT
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct OMSTARTDOC
    {
        /// <summary>
        /// DocNumber counts from 1 within the batch.
        /// </summary>
        public int StructSignature;    // Must always be set to SIG_STARTDOC
        public int StructVersion;      // Must always be set to SIG_STRUCTVERSION8
        public int DocNumber;          // Number of the document in the BTC (starting from 1)
        /// <summary>
        /// May point to an empty string when no output file name was specified.
        /// </summary>
        public IntPtr DocName;         // Name of the output file that will contain the current document (empty if the output file was not specified with the OMENDDOC call)
        public IntPtr Index;           // (Not to be used by plug-ins)
    };

    // HUGE_STRUCT
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct OMENDDOC
    {
        /// <summary>
        /// Sent when a document ends. Its counts are informational only.
        /// </summary>
        public int StructSignature;    // Must always be set to SIG_ENDDOC
        public int StructVersion;      // SIG_STRUCTVERSION8
        public int PagCount;           // not used by plug-ins
        public int ImgCount;           // not used by plug-ins
        public IntPtr Index;           // (Not to be used by plug-ins)
    };

    /// <summary>
    /// Unlike the other packed structures, it ends with no Index pointer, so it is a fixed-size
    /// block of five ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct OMENDBTC
    {
        public int StructSignature;    // Must always be set to SIG_ENDBTC
        public int StructVersion;      // SIG_STRUCTVERSION8
        public int DocCount;           // not used by plug-ins
        public int PagCount;           // not used by plug-ins
        public int ImgCount;           // not used by plug-ins
    };

}
