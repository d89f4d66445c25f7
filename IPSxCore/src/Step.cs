using System;

namespace IPSxCore
{
    /// <summary>
    /// A step of a processing run where a debugging pause may happen (the parameter of the "break"
    /// application event); the summary's step list shows it as text.
    /// </summary>
    public class Step
    {
        public Step(string name, Node node = null)
        {
            Name = name;
            Node = node;
            Time = DateTime.Now;
        }

        public string Name { get; }
        public Node Node { get; }
        public DateTime Time { get; }

        public override string ToString() => Node == null ? $"{Time:HH:mm:ss} {Name}" : $"{Time:HH:mm:ss} {Name} - {Node.Name}";
    }
}
