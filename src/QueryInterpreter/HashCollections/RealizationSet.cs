using System;
using System.Collections.Generic;

namespace QueryInterpreter.HashCollections {
	/// <summary>
	/// Moves kept in the order they are inserted.
	/// </summary>
	public class RealizationSet {
		List<int[]> Moves = new List<int[]>();
		Random r = new Random();

		public int Count {
			get { return Moves.Count; }
		}

		public int[] this[int index] {
			get { return Moves[index]; }
		}

		public void Insert(int[] move) {
			Moves.Add(move);
		}

		public void Clear() {
			Moves.Clear();
		}

		/// <summary>
		/// A uniformly random move of the set.
		/// </summary>
		public int[] GetRandomRealization() {
			return Moves[r.Next(Moves.Count)];
		}
	}
}
