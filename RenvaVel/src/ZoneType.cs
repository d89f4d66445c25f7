namespace IPSxBase
{
    /// <summary>
    /// The zone kinds as the byte a Zone stores in its Type (the index of ZoneNames): the viewer
    /// compares zone.Type with these and picks the kind's brushes by them.
    /// </summary>
    public static class ZoneType
    {
        public const byte Text = 0;
        public const byte Graphic = 1;
        public const byte Table = 2;
        public const byte BarCode = 3;
        public const byte HandPrinted = 4;
        public const byte Patch = 5;
        public const byte FingerPrint = 6;
        public const byte AnchorShape = 7;
        public const byte CheckMark = 8;
        public const byte CheckMarkGroup = 9;
        public const byte AnchorText = 10;
    }
}
