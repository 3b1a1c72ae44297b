// Stand-in for the SparseCollections library: the ordered pair of keys that addresses a cell of a Sparse2DMatrix.
using System;
using System.Collections.Generic;

namespace SparseCollections
{
	/// <summary>
	/// Two keys ordered by the first, then by the second.
	/// </summary>
	public struct ComparableTuple2<TItem0, TItem1> : IComparable<ComparableTuple2<TItem0, TItem1>>, IEquatable<ComparableTuple2<TItem0, TItem1>>
		where TItem0 : IComparable<TItem0>
		where TItem1 : IComparable<TItem1>
	{
		private readonly TItem0 m_item0;
		private readonly TItem1 m_item1;

		public ComparableTuple2(TItem0 item0, TItem1 item1)
		{
			m_item0 = item0;
			m_item1 = item1;
		}

		public TItem0 Item0 { get { return m_item0; } }
		public TItem1 Item1 { get { return m_item1; } }

		public int CompareTo(ComparableTuple2<TItem0, TItem1> other)
		{
			int c = Comparer<TItem0>.Default.Compare(m_item0, other.m_item0);
			return (c != 0) ? c : Comparer<TItem1>.Default.Compare(m_item1, other.m_item1);
		}

		public bool Equals(ComparableTuple2<TItem0, TItem1> other)
		{
			return CompareTo(other) == 0;
		}

		public override bool Equals(object obj)
		{
			return (obj is ComparableTuple2<TItem0, TItem1>) && Equals((ComparableTuple2<TItem0, TItem1>)obj);
		}

		public override int GetHashCode()
		{
			int h0 = (m_item0 == null) ? 0 : m_item0.GetHashCode();
			int h1 = (m_item1 == null) ? 0 : m_item1.GetHashCode();
			return h0 * 31 + h1;
		}

		public override string ToString()
		{
			return "(" + m_item0 + ", " + m_item1 + ")";
		}
	}
}
