/*
 * Converts 8x8 blocks between signed 8-bit samples and integer coefficients with fixed-point
 * butterflies. SB transforms rows of samples into a caller-supplied workspace, then ForwardColumns
 * transforms its columns and scales each result by KB. QB transforms the columns of the
 * coefficients in place, then InverseRows writes rounded, clamped samples. UB scales coefficients
 * by JB. All state is static and is filled by LB when the class is first used.
 */
using System;

namespace A
{
	internal partial class PBC
	{
		public class DBC : PBC.CBC
		{
			/// <summary>
			/// Clamp bounds used by ToSample, so every sample fits a signed byte.
			/// </summary>
			protected const int R = -128;

			protected const int S = 127;

			protected const int T = 9;

			protected const int U = 10;

			/// <summary>
			/// Right shift paired with the 4096-scaled constants DB to HB and with KB.
			/// </summary>
			protected const int V = 12;

			protected const int W = 6;

			/// <summary>
			/// X, Y, Z, AB and BB are applied with a right shift of 9, so each acts as its value
			/// over 512.
			/// </summary>
			protected static int X;

			protected static int Y;

			protected static int Z;

			protected static int AB;

			protected static int BB;

			protected static int CB;

			protected static int DB;

			protected static int EB;

			protected static int FB;

			protected static int GB;

			protected static int HB;

			protected static int IB;

			protected static int[] JB;

			protected static int[] KB;

			static DBC()
			{
				LB();
			}

			private DBC()
			{
			}

			/// <summary>
			/// Sets all twelve scalars and rebuilds both tables; it is protected, so calling it
			/// again reallocates JB and KB.
			/// </summary>
			protected static void LB()
			{
				X = 362;
				Y = 277;
				Z = 362;
				AB = 668;
				BB = 195;
				CB = 181;
				DB = 2896;
				EB = 2216;
				FB = 2896;
				GB = 5351;
				HB = 1567;
				IB = 1448;
				// 64 values, eight per row, converted by MB; the table is symmetric, so row-major
				// and column-major reads agree.
				JB = new int[]
				{
					MB(0.12500000000001676), MB(0.09011997775084639), MB(0.09567085809124404), MB(0.10630376184590619), MB(0.125), MB(0.15909482257162982), MB(0.23096988312785902), MB(0.45306372317647325),
					MB(0.09011997775084639), MB(0.06497288311849568), MB(0.06897484482068911), MB(0.07664074121906443), MB(0.0901199777508343), MB(0.11470097496342568), MB(0.16652000582876364), MB(0.32664074121899134),
					MB(0.09567085809124404), MB(0.06897484482068911), MB(0.0732233047033098), MB(0.08136137691298982), MB(0.09567085809123119), MB(0.12176590554640002), MB(0.17677669529658924), MB(0.3467599613304098),
					MB(0.10630376184590619), MB(0.07664074121906443), MB(0.08136137691298982), MB(0.09040391826071698), MB(0.10630376184589191), MB(0.13529902503655172), MB(0.1964237395967793), MB(0.3852990250365193),
					MB(0.125), MB(0.0901199777508343), MB(0.09567085809123119), MB(0.10630376184589191), MB(0.12499999999998322), MB(0.15909482257160848), MB(0.230969883127828), MB(0.4530637231764124),
					MB(0.15909482257162982), MB(0.11470097496342568), MB(0.12176590554640002), MB(0.13529902503655172), MB(0.15909482257160848), MB(0.20248930055275982), MB(0.293968900604895), MB(0.5766407412191468),
					MB(0.23096988312785902), MB(0.16652000582876364), MB(0.17677669529658924), MB(0.1964237395967793), MB(0.230969883127828), MB(0.293968900604895), MB(0.4267766952967176), MB(0.8371526015322293),
					MB(0.45306372317647325), MB(0.32664074121899134), MB(0.3467599613304098), MB(0.3852990250365193), MB(0.4530637231764124), MB(0.5766407412191468), MB(0.8371526015322293), MB(1.6421338980680036)
				};
				// Same values converted by OB; ForwardColumns reads KB[8 * column + row] for each
				// coefficient.
				KB = new int[]
				{
					OB(0.12500000000001676), OB(0.09011997775084639), OB(0.09567085809124404), OB(0.10630376184590619), OB(0.125), OB(0.15909482257162982), OB(0.23096988312785902), OB(0.45306372317647325),
					OB(0.09011997775084639), OB(0.06497288311849568), OB(0.06897484482068911), OB(0.07664074121906443), OB(0.0901199777508343), OB(0.11470097496342568), OB(0.16652000582876364), OB(0.32664074121899134),
					OB(0.09567085809124404), OB(0.06897484482068911), OB(0.0732233047033098), OB(0.08136137691298982), OB(0.09567085809123119), OB(0.12176590554640002), OB(0.17677669529658924), OB(0.3467599613304098),
					OB(0.10630376184590619), OB(0.07664074121906443), OB(0.08136137691298982), OB(0.09040391826071698), OB(0.10630376184589191), OB(0.13529902503655172), OB(0.1964237395967793), OB(0.3852990250365193),
					OB(0.125), OB(0.0901199777508343), OB(0.09567085809123119), OB(0.10630376184589191), OB(0.12499999999998322), OB(0.15909482257160848), OB(0.230969883127828), OB(0.4530637231764124),
					OB(0.15909482257162982), OB(0.11470097496342568), OB(0.12176590554640002), OB(0.13529902503655172), OB(0.15909482257160848), OB(0.20248930055275982), OB(0.293968900604895), OB(0.5766407412191468),
					OB(0.23096988312785902), OB(0.16652000582876364), OB(0.17677669529658924), OB(0.1964237395967793), OB(0.230969883127828), OB(0.293968900604895), OB(0.4267766952967176), OB(0.8371526015322293),
					OB(0.45306372317647325), OB(0.32664074121899134), OB(0.3467599613304098), OB(0.3852990250365193), OB(0.4530637231764124), OB(0.5766407412191468), OB(0.8371526015322293), OB(1.6421338980680036)
				};
			}

			/// <summary>
			/// Scales by 512 and truncates toward zero: 0.125 gives 64, and 0.09011997775084639
			/// gives 46 from 46.14.
			/// </summary>
			protected static int MB(double A)
			{
				return (int)(A * (double)(1 << 9));
			}

			protected static int NB(double A)
			{
				return (int)(A * (double)(1 << 9));
			}

			/// <summary>
			/// Scales by 4096 and truncates: 0.125 gives 512, and 0.09011997775084639 gives 369
			/// from 369.13.
			/// </summary>
			protected static int OB(double A)
			{
				return (int)(A * (double)(1 << 12));
			}

			protected static int PB(double A)
			{
				return (int)(A * (double)(1 << 12));
			}

			/// <summary>
			/// The block is indexed column + 8 * row. Columns are transformed in place, overwriting
			/// the caller's coefficients, before InverseRows produces samples; output must be an
			/// sbyte array or the cast throws InvalidCastException.
			/// </summary>
			public static void QB(int[] coefficients, Array output, int offset, int stride)
			{
				int tmp, even0, even1, even2, even3, odd0, odd1, odd2, odd3;
				int index = 0;
				sbyte[] samples = (sbyte[])output;
				for (int column = 0; column < 8; column++)
				{
					// Even part from rows 0, 4, 2 and 6; even2 is the row 2 minus row 6 difference
					// times X/512.
					even0 = coefficients[index] + coefficients[index + 32];
					even1 = coefficients[index] - coefficients[index + 32];
					even2 = (coefficients[index + 16] - coefficients[index + 48]) * X >> 9;
					even3 = coefficients[index + 16] + coefficients[index + 48] + even2;
					odd0 = coefficients[index + 40] - coefficients[index + 24];
					odd3 = coefficients[index + 40] + coefficients[index + 24];
					odd1 = coefficients[index + 8] + coefficients[index + 56];
					odd2 = coefficients[index + 8] - coefficients[index + 56];
					odd3 = odd1 + odd3;
					// odd3 now holds rows 1, 7, 3 and 5 summed, so 2 * odd1 - odd3 is rows 1 and 7
					// minus rows 3 and 5.
					odd1 = (2 * odd1 - odd3) * Z >> 9;
					// tmp is shared by both rotations and must read odd0 and odd2 before they are
					// replaced.
					tmp = (odd0 + odd2) * BB >> 9;
					odd0 = -((odd0 * Y >> 9) + tmp);
					odd2 = (odd2 * AB >> 9) - tmp;
					// Rows k and 7 - k share even terms with opposite-signed odd terms, e.g. rows
					// 0 and 7 take even0 + even3 plus or minus odd2 + odd3.
					coefficients[index] = odd3 + odd2 + even0 + even3;
					coefficients[index + 8] = odd2 + odd1 + even1 + even2;
					coefficients[index + 16] = odd1 - odd0 + even1 - even2;
					coefficients[index + 24] = -odd0 + even0 - even3;
					coefficients[index + 32] = even0 - even3 + odd0;
					coefficients[index + 40] = even1 - even2 - (odd1 - odd0);
					coefficients[index + 48] = even1 + even2 - odd1 - odd2;
					coefficients[index + 56] = even0 + even3 - odd2 - odd3;
					index++;
				}
				// Rows can only be done once every column is, since each row reads all eight
				// columns.
				InverseRows(coefficients, samples, offset, stride);
			}

			/// <summary>
			/// Row r lands at samples[offset + r * stride] and the seven bytes after it, so a
			/// stride under 8 makes rows overlap.
			/// </summary>
			private static void InverseRows(int[] coefficients, sbyte[] samples, int offset, int stride)
			{
				int tmp, even0, even1, even2, even3, odd0, odd1, odd2, odd3;
				int index = 0;
				int position = offset;
				for (int row = 0; row < 8; row++)
				{
					even0 = coefficients[index] + coefficients[index + 4];
					even1 = coefficients[index] - coefficients[index + 4];
					even2 = (coefficients[index + 2] - coefficients[index + 6]) * X >> 9;
					even3 = coefficients[index + 2] + coefficients[index + 6] + even2;
					odd0 = coefficients[index + 5] - coefficients[index + 3];
					odd3 = coefficients[index + 5] + coefficients[index + 3];
					odd1 = coefficients[index + 1] + coefficients[index + 7];
					odd2 = coefficients[index + 1] - coefficients[index + 7];
					odd3 = odd1 + odd3;
					odd1 = (2 * odd1 - odd3) * Z >> 9;
					tmp = (odd0 + odd2) * BB >> 9;
					odd0 = -((odd0 * Y >> 9) + tmp);
					odd2 = (odd2 * AB >> 9) - tmp;
					samples[position] = ToSample(odd3 + odd2 + even0 + even3);
					samples[position + 1] = ToSample(odd2 + odd1 + even1 + even2);
					samples[position + 2] = ToSample(odd1 - odd0 + even1 - even2);
					samples[position + 3] = ToSample(-odd0 + even0 - even3);
					samples[position + 4] = ToSample(even0 - even3 + odd0);
					samples[position + 5] = ToSample(even1 - even2 - (odd1 - odd0));
					samples[position + 6] = ToSample(even1 + even2 - odd1 - odd2);
					samples[position + 7] = ToSample(even0 + even3 - odd2 - odd3);
					position += stride;
					index += 8;
				}
			}

			/// <summary>
			/// Divides by 1024 rounding halves away from zero, then clamps: 1600 gives 2112 / 1024
			/// = 2, -1600 gives -2112 / 1024 = -2 because division truncates toward zero, and
			/// 200000 gives 195, clamped to 127.
			/// </summary>
			private static sbyte ToSample(int value)
			{
				value = value <= 0 ? (value - 512) / 1024 : (value + 512) / 1024;
				return (sbyte)(value < R ? R : value > S ? S : value);
			}

			/// <summary>
			/// Reads eight rows of eight sbytes from input at offset, one row per stride. workspace
			/// must hold 64 ints and is overwritten; results go to coefficients[column + 8 * k].
			/// </summary>
			public static void SB(int[] coefficients, Array input, int offset, int stride, int[] workspace)
			{
				int workIndex = 0;
				int position = offset;
				int tmp0, tmp1, tmp2, tmp3, tmp4, tmp5, tmp6, tmp7;
				sbyte[] samples = (sbyte[])input;
				for (int row = 0; row < 8; row++)
				{
					// Shift binds looser than addition, so each sum or difference is multiplied by
					// 64, giving six fractional bits that ForwardColumns rounds away.
					tmp0 = samples[position] + samples[position + 7] << 6;
					tmp7 = samples[position] - samples[position + 7] << 6;
					tmp1 = samples[position + 1] + samples[position + 6] << 6;
					tmp6 = samples[position + 1] - samples[position + 6] << 6;
					tmp2 = samples[position + 2] + samples[position + 5] << 6;
					tmp5 = samples[position + 2] - samples[position + 5] << 6;
					tmp3 = samples[position + 3] + samples[position + 4] << 6;
					// Must read tmp5 before the next line replaces it with the rotated value.
					tmp4 = -((samples[position + 3] - samples[position + 4] << 6) + tmp5);
					tmp5 = (tmp5 + tmp6) * FB >> V;
					tmp6 += tmp7;
					workspace[workIndex] = tmp0 + tmp3 + (tmp1 + tmp2);
					workspace[workIndex + 4] = tmp0 + tmp3 - (tmp1 + tmp2);
					// Delayed until slots 0 and 4 have used tmp0 + tmp3.
					tmp0 -= tmp3;
					tmp1 = (tmp0 + (tmp1 - tmp2)) * DB >> V;
					workspace[workIndex + 2] = tmp0 + tmp1;
					workspace[workIndex + 6] = tmp0 - tmp1;
					// Shared term of the odd rotation: tmp4 is then weighted by EB and tmp6 by GB,
					// feeding slots 1, 3, 5 and 7.
					tmp0 = (tmp4 + tmp6) * HB >> V;
					tmp4 = -(tmp0 + (tmp4 * EB >> V));
					tmp6 = (tmp6 * GB >> V) - tmp0;
					tmp3 = tmp7 - tmp5;
					tmp7 += tmp5;
					workspace[workIndex + 5] = tmp3 + tmp4;
					workspace[workIndex + 3] = tmp3 - tmp4;
					workspace[workIndex + 1] = tmp7 + tmp6;
					workspace[workIndex + 7] = tmp7 - tmp6;
					workIndex += 8;
					position += stride;
				}
				ForwardColumns(workspace, coefficients);
			}

			/// <summary>
			/// Column c reads workspace[c], [c + 8] up to [c + 56] and writes coefficients[c + 8 *
			/// k] scaled by KB[8 * c + k].
			/// </summary>
			private static void ForwardColumns(int[] workspace, int[] coefficients)
			{
				int tmp0, tmp1, tmp2, tmp3, tmp4, tmp5, tmp6, tmp7;
				int scaleIndex = 0;
				int output = 0;
				int input = 0;
				for (int column = 0; column < 8; column++)
				{
					tmp0 = workspace[input] + workspace[input + 56];
					tmp7 = workspace[input] - workspace[input + 56];
					tmp1 = workspace[input + 8] + workspace[input + 48];
					tmp6 = workspace[input + 8] - workspace[input + 48];
					tmp2 = workspace[input + 16] + workspace[input + 40];
					tmp5 = workspace[input + 16] - workspace[input + 40];
					tmp3 = workspace[input + 24] + workspace[input + 32];
					tmp4 = -(workspace[input + 24] - workspace[input + 32] + tmp5);
					tmp5 = (tmp5 + tmp6) * FB >> V;
					tmp6 += tmp7;
					// After the KB product and shift by V, adding 32 and shifting by 6 divides by
					// 64 rounding to nearest, undoing the earlier shift by 6: 95 gives 1 and 96
					// gives 2.
					coefficients[output] = ((tmp0 + tmp3 + (tmp1 + tmp2)) * KB[scaleIndex] >> V) + 32 >> 6;
					coefficients[output + 32] = ((tmp0 + tmp3 - (tmp1 + tmp2)) * KB[scaleIndex + 4] >> V) + 32 >> 6;
					tmp0 -= tmp3;
					tmp1 = (tmp0 + (tmp1 - tmp2)) * DB >> V;
					coefficients[output + 16] = ((tmp0 + tmp1) * KB[scaleIndex + 2] >> V) + 32 >> 6;
					coefficients[output + 48] = ((tmp0 - tmp1) * KB[scaleIndex + 6] >> V) + 32 >> 6;
					tmp0 = (tmp4 + tmp6) * HB >> V;
					tmp4 = -(tmp0 + (tmp4 * EB >> V));
					tmp6 = (tmp6 * GB >> V) - tmp0;
					tmp3 = tmp7 - tmp5;
					tmp7 += tmp5;
					coefficients[output + 40] = ((tmp3 + tmp4) * KB[scaleIndex + 5] >> V) + 32 >> 6;
					coefficients[output + 24] = ((tmp3 - tmp4) * KB[scaleIndex + 3] >> V) + 32 >> 6;
					coefficients[output + 8] = ((tmp7 + tmp6) * KB[scaleIndex + 1] >> V) + 32 >> 6;
					coefficients[output + 56] = ((tmp7 - tmp6) * KB[scaleIndex + 7] >> V) + 32 >> 6;
					output++;
					input++;
					scaleIndex += 8;
				}
			}

			/// <summary>
			/// Coefficient i, in array order, is multiplied by 2 * JB[PBC.D[i]]; if that entry is
			/// JB[0], which is 64, the factor is 128.
			/// </summary>
			public static void UB(int[] coefficients)
			{
				int zigzagIndex = 0;
				int index = 0;
				int factor = 2;
				int count = 0;
				while (count < 64)
				{
					coefficients[index] *= JB[PBC.D[zigzagIndex]] * factor;
					count++;
					index++;
					zigzagIndex++;
				}
			}
		}

		public partial class EBC : PBC.CBC
		{
			/// <summary>
			/// EBC declares its own constants and static fields, independent of DBC's, with R and S
			/// spanning -2048 to 2047.
			/// </summary>
			protected const int R = -2048;

			protected const int S = 2047;

			protected const int T = 8;

			protected const int U = 8;

			protected const int V = 8;

			protected const int W = 2;

			protected static int X;

			protected static int Y;

			protected static int Z;

			protected static int AB;

			protected static int BB;

			protected static int CB;

			protected static int DB;

			protected static int EB;

			protected static int FB;

			protected static int GB;

			protected static int HB;

			protected static int IB;

			protected static int[] JB;

			protected static int[] KB;

			/// <summary>
			/// Runs LB once, before EBC's static members are first used.
			/// </summary>
			static EBC()
			{
				LB();
			}

			private EBC()
			{
			}
		}
	}
}
