/*
 * Pairs a node with the change it went through; the change defaults to Add.
 */
namespace IPSxCore
{
    public class NodeEventArgs
    {
        public Node Node { get; }
        public NodeEvent Event { get; }

        public NodeEventArgs(Node node, NodeEvent e = NodeEvent.Add)
        {
            Node = node;
            Event = e;
        }
    }
}
