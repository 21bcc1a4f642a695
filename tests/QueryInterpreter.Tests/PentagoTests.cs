/*
 * Checks both Pentago simulators: the shared playout check, a chosen placement and rotation, how a
 * rotation moves a quadrant, a five-in-a-row win and suicide loss, and how moves are named.
 */
using System.Collections.Generic;
using System.Drawing;
using ConreteSimulators;
using QueryInterpreter.ConcreteSimulators;
using Xunit;

namespace QueryInterpreter.Tests {
	public class PentagoTests {
		PentagoSimulator sim = new PentagoSimulator();

		[Fact]
		public void RandomPlayoutEndsAndSavedStateComesBack() {
			Playout.Check(sim, () => sim.BRD, 36);
			sim.ComputeLegalMoves();
			// The state was saved after the first player's placement, so the same player now has
			// the eight rotation codes.
			Assert.Equal(8, sim.AvailableMoves[0].Count);
		}

		[Fact]
		public void SuicideRandomPlayoutEndsAndSavedStateComesBack() {
			PentagoSuicideSimulator suicide = new PentagoSuicideSimulator();
			Playout.Check(suicide, () => suicide.BRD, 36);
		}

		[Fact]
		public void ApplyMovePlaysTheChosenPlacementAndRotation() {
			sim.ComputeLegalMoves();
			sim.ApplyMove(0);
			sim.ComputeLegalMoves();
			sim.ApplyMove(4);
			Assert.Equal(1, sim.BRD[2,0]);
			Assert.Equal(0, sim.BRD[0,0]);
			Assert.Equal(1, sim.GetState().ActivePlayerIndex);
		}

		[Fact]
		public void RotationMovesTheEdgeCellsAndKeepsTheCentre() {
			for (int x=0; x<3; x++) {
				for (int y=0; y<3; y++) {
					sim.BRD[3 + x, 3 + y] = 10 * x + y;
				}
			}
			// Code 7 turns the quadrant at (3,3) so each cell takes the old value at (y,2-x):
			// (0,0) gets 2, the centre keeps 11.
			sim.Rotate(7);
			for (int x=0; x<3; x++) {
				for (int y=0; y<3; y++) {
					Assert.Equal(10 * y + 2 - x, sim.BRD[3 + x, 3 + y]);
				}
			}
			// Code 3 turns the same quadrant back, so (5,4) regains 21 and (3,3) its 0.
			sim.Rotate(3);
			Assert.Equal(21, sim.BRD[5,4]);
			Assert.Equal(0, sim.BRD[3,3]);
		}

		[Fact]
		public void FiveInARowWinsPentagoAndLosesSuicide() {
			PentagoSuicideSimulator suicide = new PentagoSuicideSimulator();
			for (int x=1; x<6; x++) {
				sim.BRD[x,2] = suicide.BRD[x,2] = 1;
			}
			sim.PieceCount = suicide.PieceCount = 9;
			Assert.True(sim.Terminal());
			Assert.Equal(new double[] { 1, 0 }, sim.MonteCarloGoals);
			Assert.True(suicide.Terminal());
			Assert.Equal(new double[] { 0, 1 }, suicide.MonteCarloGoals);
			sim.Reset();
			suicide.Reset();
			Assert.False(sim.GetState().IsTerminal);
			Assert.False(suicide.GetState().IsTerminal);
		}

		[Fact]
		public void ActionToHumanNamesTheCellOrTheQuadrant() {
			PentagoState state = (PentagoState)sim.GetState();
			state.BRD[0,0] = 1;
			List<Point> cells = new List<Point>();
			// With (0,0) taken, the first empty cell in x-then-y order is (0,1), printed
			// one-based.
			Assert.Equal("put 'x' at (1,2)", state.ActionToHuman(0, new[] { 0, 0, 0 }, cells));
			Assert.Equal(new[] { new Point(0, 1) }, cells);
			cells.Clear();
			// Code 5 gives bx 3 and by 0, quadrant (2,1) one-based, and is clockwise because it
			// exceeds 3.
			Assert.Equal("'o' turns quadrant (2,1) clockwise", state.ActionToHuman(1, new[] { 1, 1, 5 }, cells));
			Assert.Equal(9, cells.Count);
			Assert.All(cells, p => Assert.True(p.X >= 3 && p.Y < 3));
		}
	}
}
