namespace DrareNo.Base
{
    /// <summary>
    /// The node type under the name some connectors import it by; the connectors' code finds
    /// DrareNo.Node first, so both names stand for the same data.
    /// </summary>
    public class Node : DrareNo.Node
    {
    }
}
