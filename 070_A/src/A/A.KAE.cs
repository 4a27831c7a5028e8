/*
 * Resamples values to count entries (at least 2) by linear interpolation. For example, three
 * values become v0, mid, v1, mid, v2. A small tolerance lets float drift still reach each
 * endpoint.
 */
namespace A
{
	internal class KAE
	{
		public float[] A;

		public KAE(int count, float[] values)
		{
			if (count<2)
			{
				count=2;
			}
			this.A=new float[count];
			float step=(values.Length-1f)/(count-1f);
			float fraction=0f;
			int i;
			int source;
			for (i=(source=0);source<values.Length-1;source++)
			{
				while (fraction<1.0000009)
				{
					if (i>=count)
					{
						break;
					}
					this.A[i]=values[source]*(1f-fraction)+values[source+1]*fraction;
					fraction+=step;
					i++;
				}
				fraction-=1f;
			}
			if (i<count)
			{
				this.A[i]=values[source];
			}
		}
	}
}
