using System;
using System.Collections.Generic;
using System.Drawing;

namespace QueryInterpreter.ConcreteSimulators {
	/// <summary>
	/// The Pentago board, 6x6: 0 empty, 1 first player, 2 second. PlaceTurn is true while the
	/// player to move has still to place, false while it has to rotate.
	/// </summary>
	public class PentagoState: IGameState {
		public int[,] BRD;
		public int PieceCount;
		public bool PlaceTurn;

		/// <summary>
		/// A move is {player, phase, index}: phase 0 places on the index-th empty cell in x-then-y
		/// order, phase 1 rotates by code 0..7 (0-3 counter-clockwise, 4-7 clockwise).
		/// </summary>
		public override string ActionToHuman(int player, int[] move, List<Point> affectedCoordinates) {
			string symbol = "'o'";
			if (player==0)
				symbol = "'x'";
			if (move[1] == 1) {
				int bx = 3 * (move[2] % 2);
				int by = 3 * (move[2] % 4 / 2);
				for (int x=bx; x<bx+3; x++) {
					for (int y=by; y<by+3; y++) {
						affectedCoordinates.Add(new Point(x, y));
					}
				}
				return string.Format("{0} turns quadrant ({1},{2}) {3}", symbol, bx/3+1, by/3+1, move[2] > 3 ? "clockwise" : "counter-clockwise");
			}
			int mycount = 0;
			for (int x=0; x<6; x++) {
				for (int y=0; y<6; y++) {
					if (BRD[x,y] == 0) {
						if (move[2] == mycount) {
							affectedCoordinates.Add(new Point(x, y));
							return string.Format("put {0} at ({1},{2})", symbol, x+1, y+1);
						}
						mycount++;
					}
				}
			}
			return "wait";
		}

		public void Rewrite(PentagoState other) {
			this.ActivePlayerIndex = other.ActivePlayerIndex;
			this.IsTerminal = other.IsTerminal;
			this.PieceCount = other.PieceCount;
			this.PlaceTurn = other.PlaceTurn;
			if (BRD==null) BRD = new int[6,6];
			Array.Copy(other.BRD,this.BRD,other.BRD.Length);
		}
	}
}
