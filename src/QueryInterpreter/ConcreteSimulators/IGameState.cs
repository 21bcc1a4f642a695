using System.Collections.Generic;
using System.Drawing;

namespace QueryInterpreter.ConcreteSimulators {
	/// <summary>
	/// What every game state holds: the player to move (0 or 1) and whether the game is over.
	/// </summary>
	public abstract class IGameState {
		public int ActivePlayerIndex;
		public bool IsTerminal;

		/// <summary>
		/// Hands the turn to the other of the two players.
		/// </summary>
		public void SwitchTurn() {
			ActivePlayerIndex = 1 - ActivePlayerIndex;
		}

		public abstract string ActionToHuman(int player, int[] move, List<Point> affectedCoordinates);
	}
}
