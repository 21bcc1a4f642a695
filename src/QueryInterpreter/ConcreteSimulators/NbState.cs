/*
 * Holds the data of the 9x9 game (board, last move and piece count), copies another such state
 * into itself, and renders an action as text.
 */
using System;
using System.Collections.Generic;
using ConreteSimulators;
using System.Drawing;

namespace QueryInterpreter.ConcreteSimulators {
	public class NbState: IGameState {
		public int[,] BRD;
		public NbCoordinate LastMove;
		public int PieceCount;

		/// <summary>
		/// A single-element action reads as "wait". For r = {0,4,7} this gives "put 'x' at (2,2) on
		/// board (3,2)": position and board are made 1-based and printed y first.
		/// </summary>
		public override string ActionToHuman(int player, int[] r, List<Point> affectedCoordinates) {
			if (r.Length == 1) return "wait";
			Point p=new Point();
			p.X = r[1];
			p.Y = r[2];
			int x = p.X % 3 + 1; //+1
			int y = p.Y % 3 + 1; //+1
			int box_x = p.X / 3 + 1; //+1
			int box_y = p.Y / 3 + 1; //+1
			string symbol = "'o'";
			if (player==0)
				symbol = "'x'";
			affectedCoordinates.Add(p);
			return string.Format("put {0} at ({1},{2}) on board ({3},{4})",symbol,y,x,box_y,box_x); // I messed up x and y
		}

		/// <summary>
		/// BRD is created only when missing and then gets all 81 cells copied, so this state keeps
		/// its own board array; LastMove is copied as a reference.
		/// </summary>
		public void Rewrite(NbState other) {
			this.ActivePlayerIndex = other.ActivePlayerIndex;
			this.LastMove = other.LastMove;
			this.PieceCount = other.PieceCount;
			this.IsTerminal = other.IsTerminal;
			if (BRD==null) BRD = new int[9,9];
			Array.Copy(other.BRD,this.BRD,other.BRD.Length);
		}
	}

}
