/*
 * A trigger zone that gathers the opposing colour's balls: a Green zone takes yellow-tagged balls
 * and a Yellow zone takes green-tagged ones. OnTriggerStay2D tracks a ball while its centre lies
 * inside the box collider and starts the DangerZone fade. Update collects each tracked ball once
 * it has stopped, and OnTriggerExit2D drops balls that leave. Collecting adds to the base score
 * only while GameController is recording, then hides the ball and passes it and its scale to
 * GameController.
 */
using System.Collections.Generic;
using Assets.Curling.Scripts.Controllers;
using UnityEngine;

namespace Assets.Curling.Scripts
{
    public class OpponentZone : MonoBehaviour
    {
        public GameObject DangerZone;
        public EZoneType ZoneType;

        List<GameObject> _insideObjects;
        BoxCollider2D _collider;
        GameController _gameController;

        void Start()
        {
            _insideObjects = new List<GameObject>();
            _collider = GetComponent<BoxCollider2D>();
            _gameController = GameObject.Find("GameController").GetComponent<GameController>();
        }

        void Update()
        {
            // The fade is stopped every frame in which no ball is tracked.
            if (_insideObjects.Count <= 0)
            {
                DangerZone.GetComponent<FadeInAndOut>().StopFade();
            }

            List<GameObject> removeObject = new List<GameObject>();

            foreach (GameObject item in _insideObjects)
            {
                // While recording, a ball counts as stopped once its speed is below 0.1; while
                // playing, once its replay has no entries left.
                if ((_gameController.getPlayState() == GameController.PlayState.Recording &&
                     item.GetComponent<Rigidbody2D>().velocity.magnitude < 0.1f) ||
                    (_gameController.getPlayState() == GameController.PlayState.Playing &&
                     !(item.GetComponent<RecorderController>().isMoving())))
                {
                    CollectBall(item);
                    DangerZone.GetComponent<FadeInAndOut>().StopFade();
                    removeObject.Add(item);
                }
            }

            // Removal happens after the loop because changing a List while foreach walks it
            // throws.
            foreach (var item in removeObject)
            {
                _insideObjects.Remove(item);
            }
        }

        public void CollectBall(GameObject ball)
        {
            if (_gameController.getPlayState() == GameController.PlayState.Recording)
            {
                // The score goes to the zone's own colour, not the colour of the collected ball.
                string ballColor =
                    (ZoneType == EZoneType.Green)
                        ? "green"
                        : "yellow";
                _gameController.IncreaseBaseScore(ballColor);
            }

            Vector3 scale = ball.transform.localScale;
            ball.GetComponent<BallController>().Hide();
            _gameController.CollectBall(ball.GetComponent<BallController>(), scale);
        }

        void OnTriggerStay2D(Collider2D other)
        {

            string ballTagShouldBeCollect = (ZoneType == EZoneType.Green)
                ? BallController.TAG_BALL_YELLOW
                : BallController.TAG_BALL_GREEN;

            if (other.tag == ballTagShouldBeCollect) {

                // Only the ball's centre, taken at z 0, is tested, so a ball just touching the
                // edge is not tracked. The Contains check keeps each ball listed once.
                if (_collider.bounds.Contains((Vector2)other.transform.position))
                {
                    DangerZone.GetComponent<FadeInAndOut>().StartFade();
                    if (!_insideObjects.Contains(other.gameObject))
                    {
                        _insideObjects.Add(other.gameObject);
                    }
                }
                else if (!_collider.bounds.Contains((Vector2)other.transform.position) &&
                         _insideObjects.Contains(other.gameObject))
                {
                    _insideObjects.Remove(other.gameObject);
                }
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            string ballTagShouldBeCollect = (ZoneType == EZoneType.Green)
                ? BallController.TAG_BALL_YELLOW
                : BallController.TAG_BALL_GREEN;

            if (other.tag == ballTagShouldBeCollect && _insideObjects.Contains(other.gameObject))
            {
                _insideObjects.Remove(other.gameObject);
            }
        }

        public enum EZoneType
        {
            Green,
            Yellow
        }
    }
}
