/*
 * Runs a fresh instance of each of the five simulators the way a player program would. For each
 * one it lists the moves of the player to move, plays the first one and saves the state. It then
 * plays random moves until the game ends, prints the goals and restores the saved state. Last, a
 * new NbSimulator runs Simulate and reports its result and how many images it wrote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ConreteSimulators;
using QueryInterpreter.ConcreteSimulators;

namespace Example {
	/// <summary>
	/// Drives each of the five simulators as a player program does, and prints what comes back.
	/// </summary>
	class Program {
		static void Main() {
			LinesOfActionState.InitializeStatics();
			LinesOfAction7State.InitializeStatics();
			Play("NbSimulator", new NbSimulator());
			Play("PentagoSimulator", new PentagoSimulator());
			Play("PentagoSuicideSimulator", new PentagoSuicideSimulator());
			Play("LinesOfActionSimulator", new LinesOfActionSimulator());
			Play("LinesOfAction7Simulator", new LinesOfAction7Simulator());
			// Simulate writes one image per piece into nb under the working directory, so the
			// folder is made first.
			Directory.CreateDirectory("nb");
			NbSimulator nb = new NbSimulator();
			double result = nb.Simulate();
			Console.WriteLine("NbSimulator: Simulate gives {0} and wrote {1} images into nb", result, nb.PieceCount);
		}

		static void Play(string name, ISimulator sim) {
			sim.ComputeLegalMoves();
			IGameState state = sim.GetState();
			int player = state.ActivePlayerIndex;
			Console.WriteLine("{0}: {1} moves, the first two: {2}; {3}", name, sim.AvailableMoves[player].Count,
				state.ActionToHuman(player, sim.AvailableMoves[player][0], new List<Point>()),
				state.ActionToHuman(player, sim.AvailableMoves[player][1], new List<Point>()));
			sim.ApplyMove(0);
			IGameState saved = sim.CopyCurrentState();
			int plies = 0;
			while (!sim.Terminal()) {
				sim.MakeRandomMove();
				plies++;
			}
			Console.WriteLine("{0}: {1} random plies, goals {2} and {3}", name, plies, sim.MonteCarloGoals[0], sim.MonteCarloGoals[1]);
			sim.Synchronize(saved);
		}
	}
}
