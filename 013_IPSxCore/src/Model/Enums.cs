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
        XFolder,
        Application,
        Project,
        Group,
        Table,
        Zone,
        Field,
        Undefined = None,
        Root = RootFolder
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
        Color = Rgb24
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
        ToDelete = 0x700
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
