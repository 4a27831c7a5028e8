/*
 * Wraps one operator name string, as a type distinct from LiteralName.
 */
namespace A
{
	internal class Operator
	{
		internal string Name;
		internal Operator( string name )
		{
			this.Name = name;
		}
	}
}
