namespace RenvaVel
{
    public static class IHierarchicalDataExtensions
    {
        /// <summary>
        /// Splits the number at the end of a name off into the counter: "Field12" leaves "Field"
        /// and gives 12. A name without a number stays as it is and gives null.
        /// </summary>
        public static int? GetCounter(ref string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var index = name.Length;
            while (index > 0 && char.IsDigit(name[index - 1]))
                index--;
            int counter;
            if (index == name.Length || !int.TryParse(name.Substring(index), out counter))
                return null;
            name = name.Substring(0, index);
            return counter;
        }
    }
}
