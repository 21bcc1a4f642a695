/*
 * Simulates a 6x6 two-player game in which each turn places a piece and then rotates one of four
 * 3x3 quadrants a quarter turn, and completing five in a row loses. Cells hold 0 when empty, 1 for
 * player index 0 and 2 for player index 1. PlaceTurn splits each turn into its two halves, and
 * ActivePlayerIndex flips only after the rotation. Placements are indexed by empty-cell position
 * and rotations by a code 0–7, the same encoding in ComputeLegalMoves, MakeMove and the random
 * playout.
 */
using QueryInterpreter.HashCollections;
using QueryInterpreter.ConcreteSimulators;

namespace ConreteSimulators {
	public class PentagoSuicideSimulator: ISimulator {
		PentagoState State;

		/// <summary>
		/// Holds the eight outer quadrant cells during Rotate so no value is overwritten before it
		/// is moved; the centre stays in place.
		/// </summary>
		private int A, B, C, D, F, G, H, I;

		public int PieceCount {
			get { return State.PieceCount; }
			set { State.PieceCount = value; }
		}
		public int[,] BRD {
			get { return State.BRD; }
			set { State.BRD = value; }
		}
		public bool PlaceTurn {
			get { return State.PlaceTurn; }
			set { State.PlaceTurn = value; }
		}
		public override void Reset() {
			for (int x=0; x<6; x++) {
				for (int y=0; y<6; y++) {
					BRD[x,y] = 0;
				}
			}
			State.ActivePlayerIndex = 0;
			State.IsTerminal = false;
			PlaceTurn = true;
			PieceCount = 0;
			return;
		}

		public PentagoSuicideSimulator(): base(true) {
			State = new PentagoState();
			BRD = new int[6, 6];
			Reset();
		}

		public void RotateRandom() {
			bool clockWise = r.NextDouble()>=0.5;
			int randomIndex = r.Next(4);
			switch (randomIndex) {
				case 0:
					Rotate(clockWise, 0, 0);
					break;
				case 1:
					Rotate(clockWise, 3, 0);
					break;
				case 2:
					Rotate(clockWise, 0, 3);
					break;
				case 3:
					Rotate(clockWise, 3, 3);
					break;
			}
		}

		/// <summary>
		/// Values above 3 set clockWise and are reduced by 4, so 6 turns the quadrant at corner
		/// (0,3) with clockWise true.
		/// </summary>
		public void Rotate(int caseIndex) {
			bool clockWise = caseIndex>3;
			if (clockWise) caseIndex-=4;
			switch (caseIndex) {
				case 0:
					Rotate(clockWise, 0, 0);
					break;
				case 1:
					Rotate(clockWise, 3, 0);
					break;
				case 2:
					Rotate(clockWise, 0, 3);
					break;
				case 3:
					Rotate(clockWise, 3, 3);
					break;
			}
		}

		/// <summary>
		/// With clockWise true, new[bx+r, by+c] = old[bx+c, by+2-r], and otherwise new[bx+r, by+c]
		/// = old[bx+2-c, by+r]; each branch reverses the other.
		/// </summary>
		public void Rotate(bool clockWise, int bx, int by) {
			A = BRD[bx, by];
			B = BRD[bx, by + 1];
			C = BRD[bx, by + 2];
			D = BRD[bx + 1, by];
			F = BRD[bx + 1, by + 2];
			G = BRD[bx + 2, by];
			H = BRD[bx + 2, by + 1];
			I = BRD[bx + 2, by + 2];
			if (clockWise) {
				BRD[bx, by] = C;
				BRD[bx, by + 1] = F;
				BRD[bx, by + 2] = I;
				BRD[bx + 1, by] = B;
				BRD[bx + 1, by + 2] = H;
				BRD[bx + 2, by] = A;
				BRD[bx + 2, by + 1] = D;
				BRD[bx + 2, by + 2] = G;
			} else {       
				BRD[bx, by] = G;
				BRD[bx, by + 1] = D;
				BRD[bx, by + 2] = A;
				BRD[bx + 1, by] = H;
				BRD[bx + 1, by + 2] = B;
				BRD[bx + 2, by] = I;
				BRD[bx + 2, by + 1] = F;
				BRD[bx + 2, by + 2] = C;
			}
		}

		/// <summary>
		/// Counts empty cells in x-major order and fills the one at emptyIndex; an out-of-range
		/// index changes nothing.
		/// </summary>
		public void MarkEmpty(int emptyIndex, int player) {
			int mycount = 0;
			for (int x = 0; x < 6; x++) {
				for (int y = 0; y < 6; y++) {
					if (BRD[x, y] == 0) {
						if (emptyIndex == mycount) {
							BRD[x, y] = player;
							PieceCount++;
							return;
						}
						mycount++;
					}
				}
			}
		}

		public override void MakeRandomMove() {
			if (State.ActivePlayerIndex == 0) {
				if (PlaceTurn) {
					// Pieces are only ever added, so 36 - PieceCount empty cells remain and r.Next
					// picks one uniformly.
					int emptyCount = 36 - PieceCount;
					MarkEmpty(r.Next(emptyCount), 1);
					PlaceTurn = false;
				} else {
					RotateRandom();
					State.ActivePlayerIndex = 1;
					PlaceTurn = true;
				}
			} else {
				if (PlaceTurn) {
					int emptyCount = 36 - PieceCount;
					MarkEmpty(r.Next(emptyCount), 2);
					PlaceTurn = false;
				} else {
					RotateRandom();
					State.ActivePlayerIndex = 0;
					PlaceTurn = true;
				}
			}
		}

		/// <summary>
		/// Needs cells 1..4 along the line plus either end, which covers both five-cell spans of a
		/// six-cell line.
		/// </summary>
		private bool Row(int column, int player) {
			return BRD[1, column] == player && BRD[2, column] == player && BRD[3, column] == player && BRD[4, column] == player && (BRD[0, column]==player || BRD[5, column] == player);
		}

		private bool Column(int row, int player) {
			return BRD[row, 1] == player && BRD[row, 2] == player && BRD[row, 3] == player && BRD[row, 4] == player && (BRD[row, 0] == player || BRD[row, 5] == player);
		}

		/// <summary>
		/// Checks the long diagonals as middle four plus one end, then the four shorter five-cell
		/// diagonals.
		/// </summary>
		private bool Diagonal(int player) {
			if (BRD[1, 1] == player && BRD[2, 2] == player && BRD[3, 3] == player && BRD[4, 4] == player) {
				if (BRD[0, 0] == player || BRD[5, 5] == player) {
					return true;
				}
			}
			if (BRD[1, 4] == player && BRD[2, 3] == player && BRD[3, 2] == player && BRD[4, 1] == player) {
				if (BRD[0, 5] == player || BRD[5, 0] == player) {
					return true;
				}
			}
			if (BRD[0, 1] == player && BRD[1, 2] == player && BRD[2, 3] == player && BRD[3, 4] == player && BRD[4, 5] == player) {
				return true;
			}
			if (BRD[1, 0] == player && BRD[2, 1] == player && BRD[3, 2] == player && BRD[4, 3] == player && BRD[5, 4] == player) {
				return true;
			}
			if (BRD[4, 0] == player && BRD[3, 1] == player && BRD[2, 2] == player && BRD[1, 3] == player && BRD[0, 4] == player) {
				return true;
			}
			if (BRD[5, 1] == player && BRD[4, 2] == player && BRD[3, 3] == player && BRD[2, 4] == player && BRD[1, 5] == player) {
				return true;
			}
			return false;
		}
		
		public override bool Terminal() {
			// No player can have five pieces before nine are on the board, since placements
			// alternate.
			if (PieceCount<9) return false;
			for (int i=0; i<6; i++) {
				// A line for player 1 gives the win to player 2 and the reverse, so the goals are
				// swapped against the line's owner; if both have lines, the first one found
				// decides.
				if (Row(i,1) || Column(i,1)) {
					SetGoals(0,1);
					State.IsTerminal = true;
					return true;
				}
				if (Row(i,2) || Column(i,2)) {
					SetGoals(1,0);
					State.IsTerminal = true;
					return true;
				}
			}
			if (Diagonal(1)) {
				SetGoals(0,1);
				State.IsTerminal = true;
				return true;
			}
			if (Diagonal(2)) {
				SetGoals(1,0);
				State.IsTerminal = true;
				return true;
			}

			// All 36 cells filled with no line ends in a draw.
			if (PieceCount>35) {
				SetGoals(0.5,0.5);
				State.IsTerminal = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the chosen index from FirstPlayerAppliedMove or SecondPlayerAppliedMove rather
		/// than from move: an empty-cell index when placing, a rotation code 0–7 otherwise.
		/// </summary>
		public override void MakeMove(int[] move) {
			if (State.ActivePlayerIndex==0) {
				if (PlaceTurn) {
					MarkEmpty(FirstPlayerAppliedMove, 1);
					PlaceTurn = false;
				} else {
					Rotate(FirstPlayerAppliedMove);
					State.ActivePlayerIndex = 1;
					PlaceTurn = true;
				}
			} else {
				if (PlaceTurn) {
					MarkEmpty(SecondPlayerAppliedMove, 2);
					PlaceTurn = false;
				} else {
					Rotate(SecondPlayerAppliedMove);
					State.ActivePlayerIndex = 0;
					PlaceTurn = true;
				}
			}
		}

		/// <summary>
		/// Entries are {player, phase, index}, with phase 0 for placement over the empty-cell count
		/// and phase 1 for the eight rotation codes.
		/// </summary>
		public override void ComputeLegalMoves() {
			base.ComputeLegalMoves();
			if (State.ActivePlayerIndex == 0) {
				if (PlaceTurn) {
					int emptyCount = 36 - PieceCount;
					for (int i = 0; i < emptyCount; i++) {
						AvailableMoves[0].Insert(new int[] { 0, 0, i });
					}
				} else {
					for (int i = 0; i < 8; i++) {
						AvailableMoves[0].Insert(new int[] { 0, 1, i });
					}
				}
			} else {
				if (PlaceTurn) {
					int emptyCount = 36 - PieceCount;
					for (int i = 0; i < emptyCount; i++) {
						AvailableMoves[1].Insert(new int[] { 1, 0, i });
					}
				} else {
					for (int i = 0; i < 8; i++) {
						AvailableMoves[1].Insert(new int[] { 1, 1, i });
					}
				}
			}
		}        
		
		public override void Synchronize(IGameState otherState) {
			State.Rewrite(otherState as PentagoState);
		}

		public override IGameState GetState() {
			return this.State;
		}
		
		public override IGameState CopyCurrentState() {
			PentagoState n = new PentagoState();
			n.Rewrite(State);
			return n;
		}
	}
}
