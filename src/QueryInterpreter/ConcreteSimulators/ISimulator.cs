using System;
using QueryInterpreter.HashCollections;

namespace QueryInterpreter.ConcreteSimulators {
	/// <summary>
	/// A game of two players, 0 and 1, that a caller resets, plays and scores.
	/// </summary>
	public abstract class ISimulator {
		public readonly bool TurnBased;
		protected Random r = new Random();
		/// <summary>
		/// One move set per player, filled by ComputeLegalMoves.
		/// </summary>
		public RealizationSet[] AvailableMoves = { new RealizationSet(), new RealizationSet() };
		public double[] MonteCarloGoals = new double[2];
		/// <summary>
		/// Index of the move that ApplyMove last played for the first and the second player.
		/// </summary>
		public int FirstPlayerAppliedMove, SecondPlayerAppliedMove;

		public ISimulator(bool turnBased) {
			TurnBased = turnBased;
		}

		/// <summary>
		/// Empties both move sets; each game then inserts its own moves.
		/// </summary>
		public virtual void ComputeLegalMoves() {
			AvailableMoves[0].Clear();
			AvailableMoves[1].Clear();
		}

		protected void SetGoals(double first, double second) {
			MonteCarloGoals[0] = first;
			MonteCarloGoals[1] = second;
		}

		/// <summary>
		/// Plays the moveIndex-th move of the player to move, as ComputeLegalMoves last left them.
		/// </summary>
		public void ApplyMove(int moveIndex) {
			int player = GetState().ActivePlayerIndex;
			if (player == 0) FirstPlayerAppliedMove = moveIndex; else SecondPlayerAppliedMove = moveIndex;
			MakeMove(AvailableMoves[player][moveIndex]);
		}

		public abstract void Reset();
		public abstract void MakeRandomMove();
		public abstract bool Terminal();
		public abstract void MakeMove(int[] move);
		public abstract void Synchronize(IGameState otherState);
		public abstract IGameState CopyCurrentState();
		public abstract IGameState GetState();
	}
}
