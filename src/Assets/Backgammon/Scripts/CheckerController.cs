using System.Collections;
using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// One checker: slides to the spot its lane gives it, and is where the user plays. While the
    /// state is Play, touching the top checker of a point of the user's colour (or one on the
    /// user's hit lane) shows its targets; releasing it over a highlighted lane moves it there and
    /// spends the die, anywhere else it goes back.
    /// </summary>
    public class CheckerController : MonoBehaviour
    {
        #region Publics
        public GameColor Color;
        /// <summary>
        /// Set by the hit lane for every checker it holds; cleared when the user enters it.
        /// </summary>
        public bool IsHit;
        #endregion

        #region Privates
        private bool _isSelected;
        /// <summary>
        /// Lane number the touched checker starts from: -1 for the user's hit lane.
        /// </summary>
        private int _fromLaneNo;
        #endregion

        #region UnityCallbacks
        private void Start()
        {

        }

        private void Update()
        {

        }

        private void OnMouseDown()
        {
            var gameEngine = GameEngine.Instance;
            if (!gameEngine.GetGameState().Equals(GameState.Play) || Color != gameEngine.UserColor)
            {
                return;
            }

            var lane = transform.parent;
            if (lane == null)
            {
                return;
            }
            if (lane.CompareTag("HitLaneUser"))
            {
                _fromLaneNo = -1;
            }
            else if (lane.GetComponent<LaneController>() != null && lane.GetChild(lane.childCount - 1) == transform)
            {
                // Only the top checker of a point, the last child, can be picked up.
                _fromLaneNo = lane.GetComponent<LaneController>().LaneNo;
            }
            else
            {
                return;
            }

            _isSelected = true;
            gameEngine.ClearAllHelpers();
            gameEngine.ShowPossibleHelpers(_fromLaneNo);
        }

        private void OnMouseDrag()
        {
            if (!_isSelected)
            {
                return;
            }
            // The checker follows the finger, drawn above the board.
            var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(point.x, point.y, -30);
        }

        private void OnMouseUp()
        {
            if (!_isSelected)
            {
                return;
            }
            _isSelected = false;

            var gameEngine = GameEngine.Instance;
            var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            foreach (Transform lane in gameEngine.Lanes.transform)
            {
                var laneController = lane.GetComponent<LaneController>();
                if (laneController.GetSpriteState().Equals(LaneController.SpriteState.Possible) && IsOver(lane, point))
                {
                    MoveToLane(laneController);
                    return;
                }
            }

            var collectLane = gameEngine.CollectLaneUser.GetComponent<CollectLaneController>();
            if (collectLane.GetSpriteState().Equals(LaneController.SpriteState.Possible) && IsOver(collectLane.transform, point))
            {
                MoveToCollectLane(collectLane);
                return;
            }

            // Released anywhere else: the checker goes back to its place.
            gameEngine.ClearPossibleSprites();
            AdjustLane(transform.parent, 0.25f);
        }
        #endregion

        /// <summary>
        /// Slides to localTarget, a position in the parent lane's space, over the given seconds.
        /// A new call replaces a slide still running.
        /// </summary>
        public void Move(Vector3 localTarget, float time)
        {
            StopAllCoroutines();
            StartCoroutine(MoveCoroutine(localTarget, time));
        }

        private IEnumerator MoveCoroutine(Vector3 localTarget, float time)
        {
            var start = transform.localPosition;
            var elapsed = 0f;
            while (elapsed < time)
            {
                yield return null;
                elapsed += Time.deltaTime;
                transform.localPosition = Vector3.Lerp(start, localTarget, elapsed / time);
            }
            transform.localPosition = localTarget;
        }

        /// <summary>
        /// The move is recorded in the user's own lane numbers. A lone opposing checker on the
        /// target is hit first, so the replay takes it from the bottom of the lane.
        /// </summary>
        private void MoveToLane(LaneController toLane)
        {
            var gameEngine = GameEngine.Instance;
            var fromLane = transform.parent;

            if (toLane.transform.childCount == 1 && toLane.LaneColor != gameEngine.UserColor)
            {
                var hitChecker = toLane.transform.GetChild(0);
                hitChecker.SetParent(gameEngine.HitLaneOpponent.transform);
                AddMoveInfo(TurnInfo.MoveType.Hit, toLane.LaneNo, -1);
                gameEngine.HitLaneOpponent.GetComponent<HitLaneController>().AdjustChildren(0.5f);
            }

            transform.SetParent(toLane.transform);
            IsHit = false;
            AddMoveInfo(_fromLaneNo == -1 ? TurnInfo.MoveType.Enter : TurnInfo.MoveType.Move, _fromLaneNo, toLane.LaneNo);
            AdjustLane(fromLane, 0.25f);
            toLane.AdjustChildren(0.25f);

            gameEngine.ClearPossibleSprites();
            toLane.SetLaneSprite(LaneController.SpriteState.Done);
            gameEngine.RemoveMove(toLane.LaneNo - _fromLaneNo, false);
        }

        /// <summary>
        /// Bearing off: the collect lane counts as lane 24.
        /// </summary>
        private void MoveToCollectLane(CollectLaneController collectLane)
        {
            var gameEngine = GameEngine.Instance;
            var fromLane = transform.parent;

            transform.SetParent(collectLane.transform);
            AddMoveInfo(TurnInfo.MoveType.Collect, _fromLaneNo, 24);
            AdjustLane(fromLane, 0.25f);
            collectLane.AdjustChildren(0.25f);

            gameEngine.ClearPossibleSprites();
            collectLane.SetSpriteState(LaneController.SpriteState.Done);
            gameEngine.RemoveMove(24 - _fromLaneNo, true);
        }

        private static void AddMoveInfo(TurnInfo.MoveType moveType, int from, int to)
        {
            GameEngine.Instance.MyTurnInfo.Moves.Add(new TurnInfo.MoveInfo
            {
                MoveType = moveType,
                From = from,
                To = to
            });
        }

        private static void AdjustLane(Transform lane, float time)
        {
            if (lane.GetComponent<LaneController>() != null)
            {
                lane.GetComponent<LaneController>().AdjustChildren(time);
            }
            else if (lane.GetComponent<HitLaneController>() != null)
            {
                lane.GetComponent<HitLaneController>().AdjustChildren(time);
            }
        }

        /// <summary>
        /// True when the point lies within the lane's sprite, depth aside.
        /// </summary>
        private static bool IsOver(Transform lane, Vector3 point)
        {
            var bounds = lane.GetComponent<SpriteRenderer>().bounds;
            return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
        }
    }
}
