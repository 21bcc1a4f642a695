/*
 * Checks both Lines of Action simulators through the shared playout check, then uses a hand-built
 * position to show how an enemy piece blocks a move and how landing on one captures it.
 */
using System.Collections.Generic;
using System.Drawing;
using QueryInterpreter.ConcreteSimulators;
using Xunit;

namespace QueryInterpreter.Tests {
	public class LinesOfActionTests {
		public LinesOfActionTests() {
			LinesOfActionState.InitializeStatics();
			LinesOfAction7State.InitializeStatics();
		}

		[Fact]
		public void RandomPlayoutEndsAndSavedStateComesBackWithItsStep() {
			LinesOfActionSimulator sim = new LinesOfActionSimulator();
			Playout.Check(sim, () => sim.BRD, 36);
			// The state was saved after one random move from Reset, so Synchronize brings back
			// Step 2.
			Assert.Equal(2, sim.Step);
		}

		[Fact]
		public void SevenRandomPlayoutEndsAndSavedStateComesBackWithItsStep() {
			LinesOfAction7Simulator sim = new LinesOfAction7Simulator();
			Playout.Check(sim, () => sim.BRD, 30);
			Assert.Equal(2, sim.Step);
		}

		[Fact]
		public void EnemyPieceBlocksAPathAndALandingOnItCaptures() {
			LinesOfActionSimulator sim = new LinesOfActionSimulator();
			LinesOfActionState state = new LinesOfActionState {
				BRD = new int[8,8], Step = 1,
				FirstPlayerPieces = new List<Point> { new Point(2, 2) },
				SecondPlayerPieces = new List<Point> { new Point(3, 2), new Point(4, 4) }
			};
			state.BRD[2,2] = 1;
			state.BRD[3,2] = state.BRD[4,4] = 2;
			sim.Synchronize(state);
			sim.ComputeLegalMoves();
			List<int[]> moves = new List<int[]>();
			for (int i=0; i<sim.AvailableMoves[0].Count; i++) {
				moves.Add(sim.AvailableMoves[0][i]);
			}
			// Moves read {player, fromX, fromY, toX, toY}; row 2 holds two pieces, so (2,2) moves
			// two cells: left to (0,2) is open, while right to (4,2) would cross the enemy at
			// (3,2).
			Assert.Contains(new[] { 0, 2, 2, 0, 2 }, moves);
			Assert.DoesNotContain(new[] { 0, 2, 2, 4, 2 }, moves);
			// The diagonal from (2,2) also holds two pieces, so the two-cell move lands on the
			// enemy at (4,4) and removes it from the second player's list.
			sim.ApplyMove(moves.FindIndex(m => m[3] == 4 && m[4] == 4));
			Assert.Equal(1, sim.BRD[4,4]);
			Assert.Equal(0, sim.BRD[2,2]);
			LinesOfActionState after = (LinesOfActionState)sim.GetState();
			Assert.Equal(new[] { new Point(3, 2) }, after.SecondPlayerPieces);
			Assert.True(after.WasCapture);
		}
	}
}
