namespace IPSxCore
{
    public sealed class RunPluginData : LogData
    {
        private readonly IPluginContext _context;

        /// <summary>
        /// Any null on the path leaves the last column empty.
        /// </summary>
        public override string Layout() { return $"{base.Layout()}|{_context?.Stream?.IdrsImage}"; }
    }
}
