/*
 * Wraps a single object value, which the constructor stores in A.
 */
namespace A
{
	internal class OCB
	{

		public object A;

		public OCB(object value)
		{
			this.A = value;
		}
	}

}
