/*
 * Rotates a node's stream when built and undoes it with the opposite angle, e.g. 90 then -90.
 */
namespace IPSxCore
{
	public class RotateChange : Change
	{
		protected Node node;
		protected int degree;

		public RotateChange(Node node, int degree) : base(null)
		{
			this.node = node;
			this.degree = degree;
			this.Redo();
		}

		public override void Undo()
		{
			this.node?.RotateStream(-this.degree);
		}

		public override void Redo()
		{
			this.node?.RotateStream(this.degree);
		}
	}
}
