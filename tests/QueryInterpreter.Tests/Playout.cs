using System;
using QueryInterpreter.ConcreteSimulators;
using Xunit;

namespace QueryInterpreter.Tests {
	static class Playout {
		/// <summary>
		/// From Reset: the first player's move count, one random move, a state saved, a random
		/// playout to its end with goals of 1/0, 0/1 or 0.5/0.5, then the saved board and player
		/// to move brought back.
		/// </summary>
		public static void Check(ISimulator sim, Func<int[,]> board, int firstMoves) {
			sim.Reset();
			sim.ComputeLegalMoves();
			Assert.Equal(firstMoves, sim.AvailableMoves[0].Count);
			sim.MakeRandomMove();
			IGameState saved = sim.CopyCurrentState();
			int[,] savedBoard = (int[,])board().Clone();
			int player = sim.GetState().ActivePlayerIndex;
			for (int plies=0; !sim.Terminal(); plies++) {
				Assert.True(plies < 1000);
				sim.MakeRandomMove();
			}
			Assert.Contains(sim.MonteCarloGoals[0], new[] { 0, 0.5, 1 });
			Assert.Equal(1, sim.MonteCarloGoals[0] + sim.MonteCarloGoals[1]);
			sim.Synchronize(saved);
			Assert.Equal(savedBoard, board());
			Assert.Equal(player, sim.GetState().ActivePlayerIndex);
			Assert.False(sim.Terminal());
		}
	}
}
