/*
 * Holds a writer name and a count of types, set through the constructor or the properties.
 */
namespace SydaDor
{
    public class ChartWriter
    {
        public ChartWriter()
        {

        }

        public ChartWriter(string writerName, int numOfTypes)
        {
            Name = writerName;
            Types = numOfTypes;
        }

        public string Name { get; set; }

        public int Types { get; set; }
    }

}
