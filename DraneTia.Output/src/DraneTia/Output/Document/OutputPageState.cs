/*
 * Holds the processing status, file path and position of one output page.
 */
namespace DraneTia.Output.Document
{
    public class OutputPageState
    {
        public bool processed { get; set; } = false;
        public string path { get; set; } = null;
        public int index { get; set; } = 0;
    }
}
