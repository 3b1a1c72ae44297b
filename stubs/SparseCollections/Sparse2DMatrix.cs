// Stand-in for the SparseCollections library: a two-key sparse matrix that stores only the cells that differ from its default value.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SparseCollections
{
	/// <summary>
	/// Reading an absent cell gives the default value given to the constructor; writing the default
	/// value removes the cell. Enumeration lists the stored cells ordered by their keys.
	/// </summary>
	public class Sparse2DMatrix<TKey0, TKey1, TValue> : IEnumerable<KeyValuePair<ComparableTuple2<TKey0, TKey1>, TValue>>
		where TKey0 : IComparable<TKey0>
		where TKey1 : IComparable<TKey1>
	{
		private readonly TValue m_defaultValue;
		private readonly SortedDictionary<ComparableTuple2<TKey0, TKey1>, TValue> m_cells = new SortedDictionary<ComparableTuple2<TKey0, TKey1>, TValue>();

		public Sparse2DMatrix(TValue defaultValue)
		{
			m_defaultValue = defaultValue;
		}

		public TValue this[TKey0 key0, TKey1 key1]
		{
			get
			{
				TValue v;
				return m_cells.TryGetValue(new ComparableTuple2<TKey0, TKey1>(key0, key1), out v) ? v : m_defaultValue;
			}
			set
			{
				ComparableTuple2<TKey0, TKey1> key = new ComparableTuple2<TKey0, TKey1>(key0, key1);
				if (EqualityComparer<TValue>.Default.Equals(value, m_defaultValue))
				{
					m_cells.Remove(key);
				}
				else
				{
					m_cells[key] = value;
				}
			}
		}

		public IEnumerator<KeyValuePair<ComparableTuple2<TKey0, TKey1>, TValue>> GetEnumerator()
		{
			return m_cells.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
