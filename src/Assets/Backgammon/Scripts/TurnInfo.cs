/*
 * A serializable snapshot of a backgammon turn: the hit and collected checker counts per color,
 * each lane's number, color and checker count, the two dice, and the moves, each with a type and
 * from and to values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Common.Scripts;

namespace Assets.Backgammon.Scripts
{
    [Serializable]
    public class TurnInfo
    {
        [Serializable]
        public enum MoveType
        {
            /// <summary>
            /// The explicit values fix the number each move type carries.
            /// </summary>
            Hit = 0,
            Move = 1,
            Collect = 2,
            Enter = 3
        }
        [Serializable]
        public class LaneInfo
        {
            public int LaneNo;
            public GameColor LaneColor;
            public int CheckerCount;
        }
        [Serializable]
        public class MoveInfo
        {
            public MoveType MoveType;
            public int From;
            public int To;
        }
        public int HitLaneWhiteCount;
        public int CollectLaneWhiteCount;
        public int HitLaneBlackCount;
        public int CollectLaneBlackCount;
        public List<LaneInfo> Lanes;
        public int[] Dice;
        public List<MoveInfo> Moves;

        /// <summary>
        /// The lists start empty and Dice holds two zeros, so none of them is null after
        /// construction.
        /// </summary>
        public TurnInfo()
        {
            Lanes = new List<LaneInfo>();
            Dice = new int[2];
            Moves = new List<MoveInfo>();
        }
    }
}
