/*
 * Stores one position of the 7 by 7 game: the board, both piece lists, whether a capture has
 * happened, and the step count. The simulator reads and changes these fields directly. Rewrite
 * copies another position in, and InitializeStatics builds the shared start lists used by the
 * simulator's Reset. ActionToHuman labels moves with a letter column and a number row.
 * ConnectedPlayer1 and ConnectedPlayer2 decide whether one side's pieces form a single group by
 * flood filling from that side's first listed piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace QueryInterpreter.ConcreteSimulators
{
    public class LinesOfAction7State : IGameState
    {
        public int Step;
        public int[,] BRD;
        public bool WasCapture;
        /// <summary>
        /// Square codes reached by the current flood fill; both connectivity checks share it and
        /// clear it first.
        /// </summary>
        HashSet<int> visitedPointsCode = new HashSet<int>();

        public List<Point> FirstPlayerPieces;
        public List<Point> SecondPlayerPieces;
        public static List<Point> FirstPlayerStartingPositions;
        public static List<Point> SecondPlayerStartingPositions;
        /// <summary>
        /// Maps x from 0 to 6 onto a to g; any other value gives x.
        /// </summary>
        public string ToLetter(int coordinate)
        {
            switch(coordinate)
            {
                case 0:
                    return "a";
                case 1:
                    return "b";
                case 2:
                    return "c";
                case 3:
                    return "d";
                case 4:
                    return "e";
                case 5:
                    return "f";
                case 6:
                    return "g";
                default:
                    return "x";
            }
        }
        /// <summary>
        /// Rows are shown flipped, so y 0 reads as row 7 and y 6 as row 1, and affectedCoordinates
        /// gets y flipped the same way. Example: {0,0,3,2,3} reads Move a4 to c4. The pass move
        /// {-1} reads wait and adds no squares.
        /// </summary>
        public override string ActionToHuman(int player, int[] m, List<Point> affectedCoordinates)
        {
            if (m[0] == -1)
                return "wait";
            affectedCoordinates.Add(new Point(m[1], 6 - m[2]));
            affectedCoordinates.Add(new Point(m[3], 6 - m[4]));
            return String.Format("Move {0}{1} to {2}{3}", ToLetter(m[1]),
                7 - m[2], ToLetter(m[3]), 7 - m[4]);
        }
        
        /// <summary>
        /// The board values and the Point structs are copied into storage this object owns. Later
        /// moves on either state do not affect the other. Step is copied too.
        /// </summary>
        public void Rewrite(LinesOfAction7State other)
        {
            ActivePlayerIndex = other.ActivePlayerIndex;
            IsTerminal = other.IsTerminal;
            WasCapture = other.WasCapture;
            Step = other.Step;
            // A state made with new has no board yet, so its storage is allocated on first use.
            if (BRD == null)
            {
                BRD = new int[7, 7];
                FirstPlayerPieces = new List<Point>();
                SecondPlayerPieces = new List<Point>();
            }
            // Array.Copy treats both 7 by 7 arrays as flat runs of 49 values.
            Array.Copy(other.BRD, BRD, other.BRD.Length);
            
            FirstPlayerPieces.Clear();
            SecondPlayerPieces.Clear();

            FirstPlayerPieces.AddRange(other.FirstPlayerPieces);
            SecondPlayerPieces.AddRange(other.SecondPlayerPieces);
        }

        /// <summary>
        /// Must run before any simulator Reset. Each pass adds two pieces per side, so y from 1 to
        /// 5 gives 10 each: the first player on the x = 0 and x = 6 edges, the second on the y = 0
        /// and y = 6 edges, with all four corners empty.
        /// </summary>
        public static void InitializeStatics()
        {
            FirstPlayerStartingPositions = new List<Point>();
            SecondPlayerStartingPositions = new List<Point>();
            for (int y = 1; y < 6; y++)
            {
                FirstPlayerStartingPositions.Add(new Point(0, y));
                FirstPlayerStartingPositions.Add(new Point(6, y));
                SecondPlayerStartingPositions.Add(new Point(y, 0));
                SecondPlayerStartingPositions.Add(new Point(y, 6));
            }
        }

        /// <summary>
        /// Gives each on-board square a distinct code from 0 to 48; (2,3) becomes 23.
        /// </summary>
        public static int CoordToInt(int x, int y)
        {
            return x + y * 7;
        }

        /// <summary>
        /// Depth-first fill over all eight neighbours. Off-board squares, squares not holding 1 and
        /// codes already seen end a branch, so each square is entered at most once.
        /// </summary>
        private void VisitPlayer1(int x, int y)
        {
            if (x < 0) return;
            if (y < 0) return;
            if (x > 6) return;
            if (y > 6) return;
            if (BRD[x, y] != 1) return;
            int code = CoordToInt(x, y);
            if (!visitedPointsCode.Contains(code))
            {
                visitedPointsCode.Add(code);
                VisitPlayer1(x+1,y);
                VisitPlayer1(x-1,y);
                VisitPlayer1(x,y+1);
                VisitPlayer1(x,y-1);
                VisitPlayer1(x+1,y+1);
                VisitPlayer1(x-1,y-1);
                VisitPlayer1(x+1,y-1);
                VisitPlayer1(x-1,y+1);
            } 
        }
        
        /// <summary>
        /// Same fill for squares holding 2.
        /// </summary>
        private void VisitPlayer2(int x, int y)
        {
            if (x < 0) return;
            if (y < 0) return;
            if (x > 6) return;
            if (y > 6) return;
            if (BRD[x, y] != 2) return;
            int code = CoordToInt(x, y);
            if (!visitedPointsCode.Contains(code))
            {
                visitedPointsCode.Add(code);
                VisitPlayer2(x + 1, y);
                VisitPlayer2(x - 1, y);
                VisitPlayer2(x, y + 1);
                VisitPlayer2(x, y - 1);
                VisitPlayer2(x + 1, y + 1);
                VisitPlayer2(x - 1, y - 1);
                VisitPlayer2(x + 1, y - 1);
                VisitPlayer2(x - 1, y + 1);
            } 
        }

        /// <summary>
        /// True when the fill from the first listed piece reaches as many squares as the list has
        /// pieces; this relies on the list and the board agreeing, which MakeMove maintains.
        /// </summary>
        public bool ConnectedPlayer1()
        {
            visitedPointsCode.Clear();
            VisitPlayer1(FirstPlayerPieces.First().X, FirstPlayerPieces.First().Y);
            return visitedPointsCode.Count == FirstPlayerPieces.Count;
        }

        public bool ConnectedPlayer2()
        {
            visitedPointsCode.Clear();
            VisitPlayer2(SecondPlayerPieces.First().X, SecondPlayerPieces.First().Y);
            return visitedPointsCode.Count == SecondPlayerPieces.Count;
        }
    }
}
