/*
 * Checks NbSimulator, a 9x9 board of nine 3x3 small boards: the shared playout check, where the
 * next player is sent after a move, how a line on a small board ends the game, and the images
 * Simulate writes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ConreteSimulators;
using QueryInterpreter.ConcreteSimulators;
using Xunit;

namespace QueryInterpreter.Tests {
	public class NbTests {
		NbSimulator sim = new NbSimulator();

		[Fact]
		public void RandomPlayoutEndsAndSavedStateComesBack() {
			Playout.Check(sim, () => sim.BRD, 81);
		}

		[Fact]
		public void NextPlayerIsSentToTheBoardTheLastMoveNamesOrAnywhereWhenItIsFull() {
			// Cell (4,1) is the middle of its small board, so the second player is sent to the
			// middle board, cells 3 to 5 on both axes, listed x before y.
			sim.MakeMove(new[] { 0, 4, 1 });
			sim.ComputeLegalMoves();
			Assert.Equal(9, sim.AvailableMoves[1].Count);
			for (int i=0; i<9; i++) {
				Assert.Equal(new[] { 1, 3 + i / 3, 3 + i % 3 }, sim.AvailableMoves[1][i]);
			}
			for (int x=3; x<6; x++) {
				for (int y=3; y<6; y++) {
					sim.BRD[x,y] = (x + y) % 2;
				}
			}
			// (4,4) again points at the middle board, now full, so every empty cell is legal: 81
			// less its nine cells and (4,1).
			sim.MakeMove(new[] { 1, 4, 4 });
			sim.ComputeLegalMoves();
			Assert.Equal(81 - 10, sim.AvailableMoves[0].Count);
		}

		[Fact]
		public void LineOnASmallBoardEndsTheGame() {
			int[][] moves = { new[] { 0, 6, 0 }, new[] { 1, 0, 0 }, new[] { 0, 6, 1 }, new[] { 1, 0, 1 } };
			foreach (int[] move in moves) {
				sim.MakeMove(move);
				Assert.False(sim.Terminal());
			}
			sim.MakeMove(new[] { 0, 6, 2 });
			Assert.True(sim.Terminal());
			Assert.Equal(new double[] { 1, 0 }, sim.MonteCarloGoals);
		}

		[Fact]
		public void LineMadeByTheLastEmptyCellIsAWin() {
			// No line on any small board; board (0,0) misses the cell (2,0) of its top row of 'x'.
			string[] full = { "xox", "xoo", "oxx" }, last = { "xx.", "oox", "xoo" };
			// Cells read 0 for 'x', 1 for 'o' and -1 for empty; LastMove (3,3) is the top-left of
			// its small board, which sends the first player to board (0,0) and its only empty
			// cell.
			NbState state = new NbState { BRD = new int[9,9], PieceCount = 80, LastMove = new NbCoordinate(3, 3) };
			for (int x=0; x<9; x++) {
				for (int y=0; y<9; y++) {
					string[] rows = x < 3 && y < 3 ? last : full;
					state.BRD[x,y] = "xo".IndexOf(rows[y % 3][x % 3]);
				}
			}
			sim.Synchronize(state);
			sim.ComputeLegalMoves();
			Assert.Equal(1, sim.AvailableMoves[0].Count);
			sim.ApplyMove(0);
			Assert.True(sim.Terminal());
			Assert.Equal(new double[] { 1, 0 }, sim.MonteCarloGoals);
		}

		[Fact]
		public void SimulateWritesOneImageAMoveIntoTheNbFolder() {
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(folder, "nb"));
			// Simulate writes relative to the working directory, so that is moved to a fresh
			// temporary folder holding only an empty nb.
			Directory.SetCurrentDirectory(folder);
			Assert.Contains(sim.Simulate(), new[] { 0, 0.5, 1 });
			Assert.Equal(new[] { Path.Combine(folder, "nb") }, Directory.GetFileSystemEntries(folder));
			Assert.Equal(sim.PieceCount, Directory.GetFiles("nb").Length);
			for (int i=0; i<sim.PieceCount; i++) {
				using (Bitmap b = new Bitmap(Path.Combine("nb", "state" + i + ".png"))) {
					Assert.Equal(new Size(900, 900), b.Size);
					Assert.Equal(ImageFormat.Png, b.RawFormat);
				}
			}
		}
	}
}
