/*
 * Wraps one name string, as a type distinct from Operator.
 */
namespace A
{
	internal class LiteralName
	{
		internal string Name;
		internal LiteralName( string name )
		{
			this.Name = name;
		}
	}
}
