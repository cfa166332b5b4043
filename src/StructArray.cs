/*
 * A value-type container with up to ten elements, each kept in its own field, and a logical Length
 * set by the constructor. The indexer maps each index to its field through a switch. Reads are
 * bounds-checked against Length.
 */
using System.Runtime.CompilerServices;

public struct StructArray<T>
{
	private T a0;

	private T a1;

	private T a2;

	private T a3;

	private T a4;

	private T a5;

	private T a6;

	private T a7;

	private T a8;

	private T a9;

	/// <summary>
	/// Logical element count. Only the constructor assigns it, and it is not limited to ten.
	/// </summary>
	public int Length
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private set;
	}

	public T this[int index]
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// Example: with Length 3, index 3 throws even though field a3 exists.
			if (index < 0 || index >= Length)
			{
				throw new System.IndexOutOfRangeException(index + " > " + Length);
			}
			switch (index)
			{
			case 0:
				return a0;
			case 1:
				return a1;
			case 2:
				return a2;
			case 3:
				return a3;
			case 4:
				return a4;
			case 5:
				return a5;
			case 6:
				return a6;
			case 7:
				return a7;
			case 8:
				return a8;
			case 9:
				return a9;
			default:
				// Reached only when Length exceeds 10 and the index is 10 or more; such reads
				// return default(T).
				return default(T);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			switch (index)
			{
			case 0:
				a0 = value;
				return;
			case 1:
				a1 = value;
				return;
			case 2:
				a2 = value;
				return;
			case 3:
				a3 = value;
				return;
			case 4:
				a4 = value;
				return;
			case 5:
				a5 = value;
				return;
			case 6:
				a6 = value;
				return;
			case 7:
				a7 = value;
				return;
			case 8:
				a8 = value;
				return;
			case 9:
				a9 = value;
				return;
			default:
				// Only indices 0 to 9 have storage. Any other index throws, and the message
				// reports Length.
				throw new System.IndexOutOfRangeException(index + " > " + Length);
			}
		}
	}

	/// <summary>
	/// Values beyond len are still stored in their fields. Omitted parameters leave their fields at
	/// default(T).
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public StructArray(int len, T p0 = default(T), T p1 = default(T), T p2 = default(T), T p3 = default(T), T p4 = default(T), T p5 = default(T), T p6 = default(T), T p7 = default(T), T p8 = default(T), T p9 = default(T))
	{
		Length = len;
		a0 = p0;
		a1 = p1;
		a2 = p2;
		a3 = p3;
		a4 = p4;
		a5 = p5;
		a6 = p6;
		a7 = p7;
		a8 = p8;
		a9 = p9;
	}
}
