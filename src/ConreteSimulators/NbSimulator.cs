/*
 * Simulates a 9x9 game made of nine 3x3 small boards. The cell a player picks inside a small board
 * sends the opponent to the small board in the matching position. Three in a row on a small board
 * wins, and a full grid with no line is a draw. NbCoordinate precomputes, for each cell, the
 * corner of the board it sits in and the corner of the board it points to. NbSimulator keeps all
 * game data in an NbState behind forwarding properties, and its legal-move and random-move code
 * both follow the pointed-to board, falling back to any empty cell when that board is full.
 */
using QueryInterpreter.ConcreteSimulators;
using System.Drawing;
using QueryInterpreter.HashCollections;
using System.Drawing.Imaging;
using System.IO;

namespace ConreteSimulators {
	/// <summary>
	/// Both derived corners are multiples of 3; for cell (4,7) the current-board corner is (3,6)
	/// and the next-board corner is (3,3).
	/// </summary>
	public class NbCoordinate {
		public int X, Y, NextBoardX, NextBoardY, CurrentBoardX, CurrentBoardY;
		public long ID, ID_SEED = 0;
		public NbCoordinate(int x, int y) {
			ID = ID_SEED++;
			X = x;
			Y = y;
			CurrentBoardX = 3*(x/3);
			CurrentBoardY = 3*(y/3);
			NextBoardX = 3*(x % 3);
			NextBoardY = 3*(y % 3);
		}

		/// <summary>
		/// The corners are recomputed from the copied X and Y rather than copied, so they always
		/// match the new cell.
		/// </summary>
		public void Set(NbCoordinate other) {
			X = other.X;
			Y = other.Y;
			CurrentBoardX = 3 * (X / 3);
			CurrentBoardY = 3 * (Y / 3);
			NextBoardX = 3 * (X % 3);
			NextBoardY = 3 * (Y % 3);
		}
	}
	public class NbSimulator: ISimulator {
		NbState State;
		public int ActivePlayerIndex {
			get { return State.ActivePlayerIndex; }
			set { State.ActivePlayerIndex = value; }
		}
		/// <summary>
		/// Indexed [x,y] with x and y in 0..8; -1 marks an empty cell, 0 and 1 the pieces of the
		/// two players.
		/// </summary>
		public int[,] BRD {
			get { return State.BRD; }
			set { State.BRD = value; }
		}
		public NbCoordinate LastMove {
			get { return State.LastMove; }
			set { State.LastMove = value; }
		}
		public int PieceCount {
			get { return State.PieceCount; }
			set { State.PieceCount = value; }
		}

		/// <summary>
		/// One NbCoordinate per cell, built once in the constructor; moves made here point LastMove
		/// into this table.
		/// </summary>
		public NbCoordinate[,] AllMoves;

		public override void Synchronize(IGameState otherState) {
			State.Rewrite(otherState as NbState);
			// Rewrite copies the other state's LastMove reference, so it is swapped for this
			// simulator's own AllMoves entry at the same cell.
			if (LastMove != null) LastMove = AllMoves[LastMove.X, LastMove.Y];
		}

		/// <summary>
		/// Rewrite gives the new state its own 9x9 board, so later moves here leave the copy
		/// unchanged.
		/// </summary>
		public override IGameState CopyCurrentState() {
			NbState x = new NbState();
			x.Rewrite(State);
			return x;
		}

		public override void Reset() {
			for (int i=0; i<9; i++) {
				for (int j=0; j<9; j++) {
					BRD[i,j]=-1;
				}
			}
			ActivePlayerIndex = 0;
			PieceCount = 0;
			LastMove = null;
		}

		public NbSimulator(): base(true) {
			State = new NbState();
			// BRD must exist before Reset, which writes -1 into every cell; a null LastMove then
			// leaves the first move unrestricted.
			BRD = new int[9, 9];
			AllMoves = new NbCoordinate[9, 9];
			for (int i = 0; i < 9; i++) {
				for (int j = 0; j < 9; j++) {
					AllMoves[i, j] = new NbCoordinate(i, j);
				}
			}
			Reset();
		}

		/// <summary>
		/// Draws an index below 81 - PieceCount and walks the grid in x-major order, counting empty
		/// cells until that index is reached. With 2 empty cells, r.Next(2) gives 0 or 1, picking
		/// the first or second empty cell found. This relies on PieceCount matching the filled
		/// cells, and it leaves the turn change to callers.
		/// </summary>
		public void MakeRandomGlobalBoard(int player) {
			int emptyCount = 81-PieceCount;
			int move = r.Next(emptyCount);
			int mycount=0;
			for (int i=0; i<9; i++) {
				for (int j=0; j<9; j++) {
					if (BRD[i,j]==-1) {
						if (move==mycount) {
							BRD[i,j] = player;
							LastMove = AllMoves[i,j];
							PieceCount++;
							return;
						}
						mycount++;
					}
				}
			}
		}

		/// <summary>
		/// Tests the eight lines of the 3x3 board with top-left corner (boardX, boardY): three with
		/// fixed y, three with fixed x, then both diagonals.
		/// </summary>
		private bool ThreeOf(int player, int boardX, int boardY) {
			if (BRD[boardX, boardY] == player && BRD[1 + boardX, boardY] == player && BRD[2 + boardX, boardY] == player) return true;
			if (BRD[boardX, boardY + 1] == player && BRD[1 + boardX, boardY + 1] == player && BRD[2 + boardX, boardY + 1] == player) return true;
			if (BRD[boardX, boardY + 2] == player && BRD[1 + boardX, boardY + 2] == player && BRD[2 + boardX, boardY + 2] == player) return true;
			if (BRD[boardX, boardY] == player && BRD[boardX, boardY + 1] == player && BRD[boardX, boardY + 2] == player) return true;
			if (BRD[1 + boardX, boardY] == player && BRD[1 + boardX, boardY + 1] == player && BRD[1 + boardX, boardY + 2] == player) return true;
			if (BRD[2 + boardX, boardY] == player && BRD[2 + boardX, boardY + 1] == player && BRD[2 + boardX, boardY + 2] == player) return true;
			if (BRD[boardX, boardY] == player && BRD[1 + boardX, boardY + 1] == player && BRD[2 + boardX, boardY + 2] == player) return true;
			if (BRD[boardX, boardY + 2] == player && BRD[1 + boardX, boardY + 1] == player && BRD[2 + boardX, boardY] == player) return true;
			return false;
		}

		public override void ComputeLegalMoves() {
			base.ComputeLegalMoves();
			int player = ActivePlayerIndex;
			if (LastMove==null) {
				for (int i = 0; i < 9; i++) {
					for (int j = 0; j < 9; j++) {
						// Moves use the {player, x, y} layout that MakeMove reads.
						AvailableMoves[ActivePlayerIndex].Insert(new int[] { player, i, j });
					}
				}
				return;
			}
			// Counts empty cells of the board LastMove points to; for a last move at (4,7) that is
			// x 3..5, y 3..5.
			int bx, by;
			int availableCount=0;
			for (int i = 0; i < 3; i++) {
				bx = i + LastMove.NextBoardX;
				by = LastMove.NextBoardY;
				for (int j = 0; j < 3; j++) {
					if (BRD[bx,by]==-1) {
						availableCount++;
					}
					by++;
				}
			}
			// A full target board frees the player to use any empty cell on the grid.
			if (availableCount==0) {
				for (int i = 0; i < 9; i++) {
					for (int j = 0; j < 9; j++) {
						if (BRD[i, j] == -1) {
							AvailableMoves[ActivePlayerIndex].Insert(new int[] { player, i, j });
						}
					}
				}
				return;
			}
			for (int i = 0; i < 3; i++) {
				bx = i + LastMove.NextBoardX;
				by = LastMove.NextBoardY;
				for (int j = 0; j < 3; j++) {
					if (BRD[bx, by] == -1) {
						AvailableMoves[ActivePlayerIndex].Insert(new int[] { player, bx, by});
					}
					by++;
				}
			}
		}

		/// <summary>
		/// The first pass counts the target board's empty cells, r.Next picks an index, and the
		/// second pass stops at that index in the same order, so each empty cell is equally likely.
		/// </summary>
		public override void MakeRandomMove() {
			if (LastMove==null) {
				MakeRandomGlobalBoard(ActivePlayerIndex);
				ActivePlayerIndex = (ActivePlayerIndex + 1) % 2;
				return;
			}
			int bx,by;
			int availableCount = 0;
			for (int i = 0; i < 3; i++) {
				bx = i + LastMove.NextBoardX;
				by = LastMove.NextBoardY;
				for (int j = 0; j < 3; j++) {
					if (BRD[bx,by]==-1) {
						availableCount++;
					}
					by++;
				}
			}
			if (availableCount==0) {
				MakeRandomGlobalBoard(ActivePlayerIndex);
				if (ActivePlayerIndex == 0) ActivePlayerIndex = 1; else ActivePlayerIndex = 0;
				return;
			}
			int move = r.Next(availableCount);
			availableCount=0;
			for (int i=0; i<3; i++) {
				bx = i + LastMove.NextBoardX;
				by = LastMove.NextBoardY;
				for (int j=0; j<3; j++) {
					if (BRD[bx,by]==-1) {
						if (move==availableCount) {
							BRD[bx,by] = ActivePlayerIndex;
							LastMove = AllMoves[bx,by];
							PieceCount++;
							if (ActivePlayerIndex == 0) ActivePlayerIndex = 1; else ActivePlayerIndex = 0;
							return;
						}
						availableCount++;
					}
					by++;
				}
			}
		}

		public double Simulate() {
			// The image is saved before the terminal check so the final position is kept; the path
			// is relative to the working directory, and the nb folder is not created here.
			for (int i=0; i<1000; i++) {
				MakeRandomMove();
				SaveStateToBitmap(Path.Combine("nb", "state" + i + ".png"));
				if (Terminal()) break;
			}
			return MonteCarloGoals[0];
		}

		public override bool Terminal() {
			// With alternating turns, fewer than four pieces leave each player at most two, so no
			// line can exist.
			if (PieceCount<4) return false;
			// Only the last move's small board can have gained a line, so only it is checked.
			if (LastMove!=null) {
				if (ThreeOf(0, LastMove.CurrentBoardX, LastMove.CurrentBoardY)) {
					SetGoals(1,0);
					return true;
				}
				if (ThreeOf(1,LastMove.CurrentBoardX, LastMove.CurrentBoardY)) {
					SetGoals(0,1);
					return true;
				}
			}
			// Only reached when the last move made no line, so a full grid is a draw.
			if (PieceCount==81) {
				SetGoals(0.5,0.5);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expects the {player, x, y} layout from ComputeLegalMoves; move[0] is ignored and the
		/// piece goes to ActivePlayerIndex before the turn passes.
		/// </summary>
		public override void MakeMove(int[] move) {
			int x = move[1], y = move[2];
			BRD[x,y]=ActivePlayerIndex;
			LastMove = AllMoves[x,y];
			PieceCount++;
			ActivePlayerIndex = (ActivePlayerIndex+1)%2;
			return;
		}

		/// <summary>
		/// Cell (x,y) becomes a 99x99 square at pixel (100x, 100y), yellow for player 0, blue for
		/// player 1, white if empty. Each offset draws both a vertical and a horizontal line, and
		/// the 3-pixel pen marks the small-board borders at 300 and 600.
		/// </summary>
		public void SaveStateToBitmap(string filename) {
			Bitmap b = new Bitmap(900, 900);
			using (Graphics g = Graphics.FromImage(b))
			using (Pen p = new Pen(Color.Black, 3.0f)) {
				g.Clear(Color.White);
				//draw lines
				int left = 0;
				int top = 0;
				for (int i=0; i<9; i++) {
					top=0;
					for (int j=0; j<9; j++) {
						if (BRD[i,j]==0) {
							g.FillRectangle(Brushes.Yellow,left,top,99,99);
						} else if (BRD[i,j]==1) {
							g.FillRectangle(Brushes.Blue,left,top,99,99);
						}
						top+=100;
					}
					if (left==300 || left==600) {
						g.DrawLine(p,left,0,left,900);
						g.DrawLine(p,0,left,900,left);
					} else {
						g.DrawLine(Pens.Black,left,0,left,900);
						g.DrawLine(Pens.Black,0,left,900,left);
					}
					left+=100;
				}
			}
			b.Save(filename, ImageFormat.Png);
			b.Dispose();
		}

		public override IGameState GetState() {
			// This is the live state, not a copy; changes made through it alter this simulator.
			return State;
		}
	}
}
