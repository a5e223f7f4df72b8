/*
 * Serializable data model for one bowling turn. A turn holds three shot slots and the last scores
 * of both sides. Each shot pairs an initial state of ten pin poses with a movement: a growing list
 * of steps, each holding a ball pose and an array of pin poses. Constructors allocate the arrays
 * but leave their elements null, so callers must fill each slot before reading it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Bowling.Scripts
{
    [System.Serializable]
    public class TurnInfo
    {
        [System.Serializable]
        public class Shot
        {
            public InitialState InitialState;
            public Movement Movement;

            public Shot()
            {
                InitialState = new InitialState();
                Movement = new Movement();
            }
        }

        [System.Serializable]
        public class Frame
        {
            public int FirstThrow;
            public int SecondThrow;
            public int ThirdThrow;
        }

        [System.Serializable]
        public class InitialState
        {
            public PinStep[] PinSteps;

            public InitialState()
            {
                // Ten slots, one per pin, all null until assigned.
                PinSteps = new PinStep[10];
            }
        }

        [System.Serializable]
        public class LastState
        {
            public Frame[] CreatorFrames;
            public Frame[] OpponentFrames;

            public LastState()
            {
                // Five frame slots per player, each null until assigned.
                CreatorFrames = new Frame[5];
                OpponentFrames = new Frame[5];
            }
        }

        [System.Serializable]
        public class Data
        {
            public double X;
            public double Y;
            public double Z;
            public double W;
			
			/// <summary>
			/// W is left at 0 here. This overload suits positions, and the four-value one suits
			/// quaternion rotations.
			/// </summary>
			public Data(double x, double y, double z)
			{
				X = x;
				Y = y;
				Z = z;
			}
			
			public Data(double x, double y, double z, double w)
			{
				X = x;
				Y = y;
				Z = z;
				W = w;
			}
        }

        [System.Serializable]
        public class Movement
        {
            public List<Step> Steps;

            public Movement()
            {
                Steps = new List<Step>();
            }
        }

        [System.Serializable]
        public class Step
        {
            /// <summary>
            /// PinSteps is not allocated here and stays null until a caller assigns an array.
            /// </summary>
            public BallStep BallStep;
            public PinStep[] PinSteps;

            public Step()
            {
                BallStep = new BallStep();
            }

        }

        [System.Serializable]
        public class BallStep
        {
            public Data BallPosition;
            public Data BallRotation;
        }

        [System.Serializable]
        public class PinStep
        {
            public Data PinPosition;
            public Data PinRotation;
            public bool IsActive;

            public PinStep()
            {
                // A pin counts as standing unless it is built with false.
                IsActive = true;
            }

            public PinStep(bool isActive)
            {
                IsActive = isActive;
            }
        }

        public TurnInfo()
        {
            // Three null shot slots, matching Frame's three throws.
            Shots = new Shot[3];
            LastStates = new LastState();
        }

        public Shot[] Shots;
        public LastState LastStates;
    }
}
