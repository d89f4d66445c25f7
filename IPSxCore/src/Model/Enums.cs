using System;

namespace IPSxCore
{
    /// <summary>
    /// Kind of an item of the node tree. The byte value indexes the storage statistics counters
    /// (17 of them) and Item.TypeNames, so the order is part of the file format.
    /// </summary>
    public enum ItemType : byte
    {
        None,
        RootFolder,
        Folder,
        Batch,
        Document,
        Divider,
        Page,
        Image,
        Layout,
        RecycleBin,
        // 10 (XFolder) is the batch's other name below; its storage counter stays unused.
        Application = 11,
        Project,
        Group,
        Table,
        Zone,
        Field,
        Undefined = None,
        Root = RootFolder,
        // Other names the desktop window gives the same kinds (no counters of their own).
        Any = None,
        Workspace = RootFolder,
        Docbook = Folder,
        Fileset = Batch,
        XFolder = Batch,
        ImageContainer = Batch,
        Module = Document,
        SubBatch = Document,
        Sheet = Page,
        Sequence = Page,
        Zones = Page,
        KELine = Image,
        ImageRepresentation = Image,
        Sample = Image,
        ZoneCollection = Layout,
        Scrap = RecycleBin,
        File = Application,
        DocumentZone = Zone
    }

    /// <summary>
    /// Pixel type of an image; the names give the bit depth.
    /// </summary>
    public enum ImageType : byte
    {
        None,
        Bitonal,
        Gray2,
        Gray4,
        Gray8,
        Gray16,
        Rgb24,
        Bgr24,
        Indexed1,
        Indexed2,
        Indexed4,
        Indexed8,
        Unknown = None,
        BlackAndWhite = Bitonal,
        Grayscale = Gray8,
        Color = Rgb24,
        Binary = Bitonal,
        Bin = Bitonal,
        BlackAndWhiteMask = Bitonal,
        Gray = Gray8,
        GrayscaleMask = Gray8,
        RGB = Rgb24,
        ColorMask = Rgb24,
        // Output renderings a page may be displayed as (no pixel type).
        Pdf = Indexed8 + 1,
        OcrExchangeParagraph,
        OcrMSReaderText
    }

    /// <summary>
    /// How much of an item Storage reads (Item.Serialization).
    /// </summary>
    public enum Serialization
    {
        Full,
        Light
    }

    /// <summary>
    /// Side of the sheet an image was scanned from.
    /// </summary>
    public enum ImageSide : byte
    {
        Undefined,
        Front,
        Rear
    }

    /// <summary>
    /// Tag colour of a node. Values are spaced 256 apart (ColorExtension divides by 256); they sit
    /// in bits 8 to 10 of the node flags.
    /// </summary>
    public enum NodeColor
    {
        None = 0x000,
        Red = 0x100,
        Green = 0x200,
        Blue = 0x300,
        Cyan = 0x400,
        Yellow = 0x500,
        Magenta = 0x600,
        ToDelete = 0x700,
        // Colour the tag command starts with: none until the user picks one.
        NodeSelected = None
    }

    /// <summary>
    /// What happened to a node, as told by Node.NodeEventHandler.
    /// </summary>
    public enum NodeEvent
    {
        Add,
        Added,
        Inserted,
        Remove,
        Change,
        Changed,
        Updated,
        Listing,
        Focus
    }
}

namespace IPSxCore
{
    /// <summary>
    /// Quarter turns of an image, in the order of System.Windows.Media.Imaging.Rotation.
    /// </summary>
    public enum Orientation
    {
        Degree0,
        Degree90,
        Degree180,
        Degree270
    }
}
