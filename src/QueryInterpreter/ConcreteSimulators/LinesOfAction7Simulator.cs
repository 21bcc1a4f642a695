/*
 * Runs a two-player connection game on a 7 by 7 board, where a piece moves exactly as many squares
 * as there are pieces on its line. All game data lives in a LinesOfAction7State whose board holds
 * 0 for empty, 1 for the first player and 2 for the second. ComputeLegalMoves turns line counts
 * around each active piece into candidate jumps, and the AddValidMove methods keep only in-board,
 * unblocked ones. MakeMove applies one five-element move to both the board and the piece lists.
 * Terminal asks the state about connectivity and ends long games in a draw. A move's first element
 * indexes the active piece list, so moves must be recomputed before each MakeMove.
 */
using System;
using System.Collections.Generic;
using QueryInterpreter;
using System.Drawing;

namespace QueryInterpreter.ConcreteSimulators
{
    public class LinesOfAction7Simulator : ISimulator
    {
        /// <summary>
        /// Holds the board, piece lists, turn and step; the Step and BRD properties read and write
        /// through it, so a copy from CopyCurrentState carries the whole position.
        /// </summary>
        private LinesOfAction7State State;
        /// <summary>
        /// Filled by ComputeLegalMoves over both players' pieces: RowCount[y] counts pieces whose
        /// second coordinate is y, and ColumnCount[x] counts those whose first coordinate is x.
        /// </summary>
        private int[] RowCount;
        private int[] ColumnCount;
        /// <summary>
        /// Scratch cursors for the diagonal walks; each counting method sets them before use, so
        /// they carry nothing between calls.
        /// </summary>
        private int diag_i;
        private int diag_j;

        public LinesOfAction7Simulator()
            : base(true)
        {
            // Board and lists are allocated here because Reset only clears and refills them.
            State = new LinesOfAction7State();
            State.FirstPlayerPieces = new List<Point>();
            State.SecondPlayerPieces = new List<Point>();
            State.BRD = new int[7, 7];
            RowCount = new int[7];
            ColumnCount = new int[7];           
            Reset();
        }

        public int Step
        {
            get { return State.Step; }
            set { State.Step = value; }
        }

        public int[,] BRD
        {
            get { return State.BRD; }
            set { State.BRD = value; }
        }

        /// <summary>
        /// Restores the start position from the static start lists, which
        /// LinesOfAction7State.InitializeStatics must have filled first; AddRange throws on a null
        /// list.
        /// </summary>
        public override void Reset()
        {
            Step = 1;
            State.WasCapture = false;

            // Array.Clear over BRD.Length empties all 49 cells of the two-dimensional board.
            Array.Clear(BRD, 0, BRD.Length);
            State.FirstPlayerPieces.Clear();
            State.SecondPlayerPieces.Clear();

            State.FirstPlayerPieces.AddRange(LinesOfAction7State.FirstPlayerStartingPositions);
            State.SecondPlayerPieces.AddRange(LinesOfAction7State.SecondPlayerStartingPositions);
            foreach (Point p in State.FirstPlayerPieces)
            {
                BRD[p.X, p.Y] = 1;
            }
            foreach (Point p in State.SecondPlayerPieces)
            {
                BRD[p.X, p.Y] = 2;
            }
            State.ActivePlayerIndex = 0;
        }

        public override void Synchronize(IGameState otherState)
        {
            // otherState must be a LinesOfAction7State; for any other type the as cast hands null
            // to Rewrite, which then throws on its first read.
            State.Rewrite(otherState as LinesOfAction7State);
        }

        public override IGameState CopyCurrentState()
        {
            // A new state has a null BRD, so Rewrite allocates its own board and lists before
            // copying.
            LinesOfAction7State next = new LinesOfAction7State();
            next.Rewrite(State);
            return next;
        }

        public override void MakeRandomMove()
        {
            // Moves are recomputed first because each move's first element indexes the active
            // piece list, whose order MakeMove changes.
            ComputeLegalMoves();
            MakeMove(AvailableMoves[State.ActivePlayerIndex].GetRandomRealization());
        }

        public override IGameState GetState()
        {
            return State;
        }

        /// <summary>
        /// Keeps a candidate jump only if the target is on the board and does not hold the mover's
        /// own piece, and no opponent lies on the squares from the origin up to, but not including,
        /// the target. An opponent on the target is a capture and stays allowed. Example: from
        /// (0,3) with offset 2 along the row, the walk checks (0,3) and (1,3), then inserts
        /// {pos,0,3,2,3}.
        /// </summary>
        public void AddValidMove_Player1(int positionIndex, int fromX, int fromY, int toX, int toY)
        {
            if ((toX < 0) || (toX > 6))
                return;
            if ((toY < 0) || (toY > 6))
                return;
            if (BRD[toX, toY] == 1)
                return;
            // Math.Sign turns any offset into a unit step, so one loop walks rows, columns and
            // both diagonals.
            int dirX = Math.Sign(toX - fromX);
            int dirY = Math.Sign(toY - fromY);
            int posX = fromX;
            int posY = fromY;
            while ((posX != toX) || (posY != toY))
            {
                if (BRD[posX, posY] == 2)
                    return;
                posX += dirX;
                posY += dirY;
            }
            AvailableMoves[0].Insert(new int[] { positionIndex, fromX, fromY, toX, toY });
        }

        /// <summary>
        /// Mirror of AddValidMove_Player1 with piece values 1 and 2 swapped, inserting into the
        /// second player's move list.
        /// </summary>
        public void AddValidMove_Player2(int positionIndex, int fromX, int fromY, int toX, int toY)
        {
            if ((toX < 0) || (toX > 6))
                return;
            if ((toY < 0) || (toY > 6))
                return;
            if (BRD[toX, toY] == 2)
                return;
            int dirX = Math.Sign(toX - fromX);
            int dirY = Math.Sign(toY - fromY);
            int posX = fromX;
            int posY = fromY;
            while ((posX != toX) || (posY != toY))
            {
                if (BRD[posX, posY] == 1)
                    return;
                posX += dirX;
                posY += dirY;
            }
            AvailableMoves[1].Insert(new int[] { positionIndex, fromX, fromY, toX, toY });  
        }

        /// <summary>
        /// Counts pieces on the diagonal where x and y grow together through (x,y). counter starts
        /// at 1 for the piece on (x,y), then both directions are walked to the edge. At the start,
        /// for (0,3), the down-left walk stops at once and the up-right walk passes (1,4) and
        /// (2,5), then meets the second player's (3,6), giving 2.
        /// </summary>
        public int CountPieciesDiagonalSlash(int x, int y)
        {
            diag_i = x - 1;
            diag_j = y - 1;
            int counter = 1;
            while ((diag_i >= 0) && (diag_j >= 0))
            {
                if (BRD[diag_i, diag_j] > 0)
                    counter++;
                diag_i--; diag_j--;
            }
            diag_i = x + 1;
            diag_j = y + 1;
            while ((diag_i < 7) && (diag_j < 7))
            {
                if (BRD[diag_i, diag_j] > 0)
                    counter++;
                diag_i++; diag_j++;
            }
            return counter;
        }

        /// <summary>
        /// Same count on the other diagonal, where x and y change in opposite directions; for (0,3)
        /// at the start it passes (1,2) and (2,1), then meets (3,0), giving 2.
        /// </summary>
        public int CountPieciesDiagonalBackSlash(int x, int y)
        {
            diag_i = x - 1;
            diag_j = y + 1;
            int counter = 1;
            while ((diag_i >= 0) && (diag_j < 7))
            {
                if (BRD[diag_i, diag_j] > 0)
                    counter++;
                diag_i--; diag_j++;
            }
            diag_i = x + 1;
            diag_j = y - 1;
            while ((diag_i < 7) && (diag_j >= 0))
            {
                if (BRD[diag_i, diag_j] > 0)
                    counter++;
                diag_i++; diag_j--;
            }
            return counter;
        }

        /// <summary>
        /// Scans the whole line, so the moving piece is counted here without the diagonal methods'
        /// start value of 1.
        /// </summary>
        public int CountPieciesRow(int y)
        {
            int counter = 0;
            for (int x = 0; x < 7; x++)
            {
                if (BRD[x, y] > 0)
                    counter++;
            }
            return counter;
        }

        /// <summary>
        /// Column counterpart with x fixed and all y scanned.
        /// </summary>
        public int CountPieciesColumn(int x)
        {
            int counter = 0;
            for (int y = 0; y < 7; y++)
            {
                if (BRD[x, y] > 0)
                    counter++;
            }
            return counter;
            
        }

        /// <summary>
        /// Applies a move from ComputeLegalMoves, or the pass move {-1}, which only switches the
        /// turn and advances Step. The moving point is removed and re-added at the end of the
        /// active list, so position indices shift after every move.
        /// </summary>
        public override void MakeMove(int[] move)
        {
            //0 -> posIndex
            //1 -> fromX
            //2 -> fromY
            //3 -> toX
            //4 -> toY
            
            List<Point> points = GetActivePlayerPositions();
            if (move[0] >= 0)
            {
                // Point is a struct, so toRemove is a copy; Remove deletes the first equal value,
                // which is the indexed piece because no two pieces of one player share a square.
                Point toRemove = points[move[0]];
                points.Remove(toRemove);
                State.BRD[toRemove.X, toRemove.Y] = 0;
                // The target is read before being overwritten. AddValidMove never admits an own
                // piece there, so any nonzero value is an opponent, which is dropped from the
                // other list by its coordinates.
                if (State.BRD[move[3], move[4]] != 0)
                {
                    List<Point> otherGuyPoints = GetNonActivePlayerPositions();
                    otherGuyPoints.RemoveAll(x => (x.X == move[3]) && (x.Y == move[4]));
                    // WasCapture stays true once set; only Reset and Rewrite assign it again.
                    State.WasCapture = true;
                }
                // ActivePlayerIndex 0 or 1 becomes board value 1 or 2.
                State.BRD[move[3], move[4]] = State.ActivePlayerIndex + 1;
                toRemove.X = move[3];
                toRemove.Y = move[4];
                points.Add(toRemove);
            }

            // The turn switches after the board change, so Terminal sees the player who moves next
            // as active.
            State.SwitchTurn();
            Step++;
        }

        /// <summary>
        /// Returns the state's live list, not a copy; MakeMove edits it in place.
        /// </summary>
        private List<Point> GetActivePlayerPositions()
        {
            List<Point> res;
            if (State.ActivePlayerIndex == 0)
                res = State.FirstPlayerPieces;
            else
                res = State.SecondPlayerPieces;
            return res;
        }
        private List<Point> GetNonActivePlayerPositions()
        {
            List<Point> res;
            if (State.ActivePlayerIndex == 1)
                res = State.FirstPlayerPieces;
            else
                res = State.SecondPlayerPieces;
            return res;
        }
        
        /// <summary>
        /// Recomputes row and column counts for the current board, then offers each active piece
        /// eight jumps: two per line, each as long as that line's piece count. At the start, for
        /// (0,3), RowCount[3] is 2, giving (2,3) and the off-board (-2,3). ColumnCount[0] is 5, so
        /// both (0,8) and (0,-2) fall off the board.
        /// </summary>
        public override void ComputeLegalMoves()
        {
            base.ComputeLegalMoves();
            int countDS=0;
            int countDBS=0;
            for (int i = 0; i < 7; i++)
            {
                RowCount[i] = CountPieciesRow(i);
                ColumnCount[i] = CountPieciesColumn(i);
            }
            if (State.ActivePlayerIndex == 0)
            {
                // pos follows list order and becomes element 0 of each move, which MakeMove uses
                // as the list index.
                int pos = 0;
                foreach (Point p in State.FirstPlayerPieces)
                {
                    countDS = CountPieciesDiagonalSlash(p.X, p.Y);
                    countDBS = CountPieciesDiagonalBackSlash(p.X, p.Y);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X + countDS, p.Y + countDS);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X - countDS, p.Y - countDS);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X + countDBS, p.Y - countDBS);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X - countDBS, p.Y + countDBS);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X + RowCount[p.Y], p.Y);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X - RowCount[p.Y], p.Y);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X, p.Y + ColumnCount[p.X]);
                    AddValidMove_Player1(pos, p.X, p.Y, p.X, p.Y - ColumnCount[p.X]);
                    pos++;
                }
            }
            else
            {
                int pos = 0;
                foreach (Point p in State.SecondPlayerPieces)
                {
                    countDS = CountPieciesDiagonalSlash(p.X, p.Y);
                    countDBS = CountPieciesDiagonalBackSlash(p.X, p.Y);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X + countDS, p.Y + countDS);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X - countDS, p.Y - countDS);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X + countDBS, p.Y - countDBS);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X - countDBS, p.Y + countDBS);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X + RowCount[p.Y], p.Y);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X - RowCount[p.Y], p.Y);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X, p.Y + ColumnCount[p.X]);
                    AddValidMove_Player2(pos, p.X, p.Y, p.X, p.Y - ColumnCount[p.X]);
                    pos++;
                }
            }
            // A player with no legal jump gets the single pass move {-1}, so a random move always
            // has a choice.
            if(AvailableMoves[State.ActivePlayerIndex].Count == 0)
                AvailableMoves[State.ActivePlayerIndex].Insert(new int[]{-1});
        }

        /// <summary>
        /// Wins are checked only from Step 10 on. The player who just moved is checked first. With
        /// the first player active, a connected second player wins; otherwise, once any capture has
        /// happened, the first player is also checked, since a capture can leave the other side's
        /// remaining pieces connected.
        /// </summary>
        public override bool Terminal()
        {
            if (Step < 10)
                return false;
            if (State.ActivePlayerIndex == 0)
            {
                if (State.ConnectedPlayer2())
                {
                    SetGoals(0.0, 1.0);
                    return true;
                }
                else
                {
                    if (State.WasCapture)
                    {
                        if (State.ConnectedPlayer1())
                        {
                            SetGoals(1.0, 0.0);
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (State.ConnectedPlayer1())
                {
                    SetGoals(1.0, 0.0);
                    return true;
                }
                else
                {
                    if (State.WasCapture)
                    {
                        if (State.ConnectedPlayer2())
                        {
                            SetGoals(0.0, 1.0);
                            return true;
                        }
                    }
                }
            }
            // Step starts at 1 and grows by exactly one per move, so this equality is reached
            // after 149 moves and gives a draw of 0.5 each.
            if (Step == 150)
            {
                SetGoals(0.5, 0.5);
                return true;
            }
            return false;
        }
    }
}
