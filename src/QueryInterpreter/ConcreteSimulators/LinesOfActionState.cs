/*
 * Stores one position of the 8 by 8 game: the board, both piece lists, whether a capture has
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
    public class LinesOfActionState : IGameState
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
        /// Maps x from 0 to 7 onto a to h; any other value gives x.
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
                case 7:
                    return "h";
                default:
                    return "x";
            }
        }
        /// <summary>
        /// Rows are shown flipped, so y 0 reads as row 8 and y 7 as row 1, and affectedCoordinates
        /// gets y flipped the same way. Example: {0,0,3,2,3} reads Move a5 to c5. The pass move
        /// {-1} reads wait and adds no squares.
        /// </summary>
        public override string ActionToHuman(int player, int[] m, List<Point> affectedCoordinates)
        {
            if (m[0] == -1)
                return "wait";
            affectedCoordinates.Add(new Point(m[1], 7 - m[2]));
            affectedCoordinates.Add(new Point(m[3], 7 - m[4]));
            return String.Format("Move {0}{1} to {2}{3}", ToLetter(m[1]),
                8 - m[2], ToLetter(m[3]), 8 - m[4]);
        }
        
        /// <summary>
        /// The board and piece points are copied by value, so this state and the source can change
        /// independently afterwards. Step is copied too.
        /// </summary>
        public void Rewrite(LinesOfActionState other)
        {
            ActivePlayerIndex = other.ActivePlayerIndex;
            IsTerminal = other.IsTerminal;
            WasCapture = other.WasCapture;
            Step = other.Step;
            // A state made with new has no board yet, so its storage is allocated on first use.
            if (BRD == null)
            {
                BRD = new int[8, 8];
                FirstPlayerPieces = new List<Point>();
                SecondPlayerPieces = new List<Point>();
            }
            // Array.Copy treats both 8 by 8 arrays as flat runs of 64 values.
            Array.Copy(other.BRD, BRD, other.BRD.Length);
            
            FirstPlayerPieces.Clear();
            SecondPlayerPieces.Clear();

            FirstPlayerPieces.AddRange(other.FirstPlayerPieces);
            SecondPlayerPieces.AddRange(other.SecondPlayerPieces);
        }

        /// <summary>
        /// Must run before any simulator Reset. Each pass adds two pieces per side, so y from 1 to
        /// 6 gives 12 each: the first player on the x = 0 and x = 7 edges, the second on the y = 0
        /// and y = 7 edges, with all four corners empty.
        /// </summary>
        public static void InitializeStatics()
        {
            FirstPlayerStartingPositions = new List<Point>();
            SecondPlayerStartingPositions = new List<Point>();
            for (int y = 1; y < 7; y++)
            {
                FirstPlayerStartingPositions.Add(new Point(0, y));
                FirstPlayerStartingPositions.Add(new Point(7, y));
                SecondPlayerStartingPositions.Add(new Point(y, 0));
                SecondPlayerStartingPositions.Add(new Point(y, 7));
            }
        }

        /// <summary>
        /// Gives each on-board square a distinct code from 0 to 63; (2,3) becomes 26.
        /// </summary>
        public static int CoordToInt(int x, int y)
        {
            return x + y * 8;
        }

        /// <summary>
        /// Depth-first fill over all eight neighbours. Off-board squares, squares not holding 1 and
        /// codes already seen end a branch, so each square is entered at most once.
        /// </summary>
        private void VisitPlayer1(int x, int y)
        {
            if (x < 0) return;
            if (y < 0) return;
            if (x > 7) return;
            if (y > 7) return;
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
            if (x > 7) return;
            if (y > 7) return;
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
