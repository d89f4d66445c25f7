using System.Linq;

namespace IPSxRibbon.Classes
{
    public static class Enumerations
    {
        /// <summary>
        /// How the pages of a document scanned one side at a time are put back in order: Asc, the
        /// second half (the backs) scanned in the same order as the first; Desc, the second half
        /// scanned in reverse (the stack turned over); Rvs, the whole order reversed.
        /// </summary>
        public enum ReorderAutoModeEnum
        {
            Asc,
            Desc,
            Rvs
        }
    }

    /// <summary>
    /// Sequences for ItemsCommands.Reorder. Element i of a sequence is the new position of the
    /// document's child i (Node.Reorder). A duplex document's children are its sheets (two pages
    /// each), so its sequence has one element per sheet.
    /// </summary>
    public static class ReorderSettings
    {
        public static bool IsAutoSequenceable(int pageCount, Enumerations.ReorderAutoModeEnum mode)
        {
            if (mode == Enumerations.ReorderAutoModeEnum.Rvs)
                return pageCount > 1;
            // Fronts and backs: an even count of at least two of each.
            return pageCount >= 4 && pageCount % 2 == 0;
        }

        public static int[] BuildAutoSequence(int pageCount, bool isDuplex, Enumerations.ReorderAutoModeEnum mode)
        {
            int count = isDuplex ? pageCount / 2 : pageCount;
            if (mode == Enumerations.ReorderAutoModeEnum.Rvs)
                return Enumerable.Range(0, count).Select(i => count - 1 - i).ToArray();

            // The first half holds the fronts 1, 3, 5...; the second half the backs, in the same
            // order (Asc) or reversed (Desc). Front i goes to 2i, its back to 2i + 1.
            int half = count / 2;
            var sequence = new int[count];
            for (int i = 0; i < half; i++)
            {
                sequence[i] = 2 * i;
                int back = mode == Enumerations.ReorderAutoModeEnum.Asc ? half + i : count - 1 - i;
                sequence[back] = 2 * i + 1;
            }
            return sequence;
        }
    }
}
