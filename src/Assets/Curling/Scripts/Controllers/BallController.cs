/*
 * Drives one curling stone from grab to rest. While the stone is Ready, Update pulls its rigidbody
 * toward the pointer each frame. OnMouseUp, or reaching a ground trigger, calls fire, which scales
 * the velocity by stone size and calls LockUser on GameController. When the stone slows below 0.1
 * it is put to sleep, then either turns Dead and reports OnBallStopped or is sent back to its
 * start by RepositionBall. Scale and MainBall must be set before Start runs, as initBall and
 * initScale read them.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Curling.Scripts.Controllers {

    public class BallController : MonoBehaviour {

        /// <summary>
        /// OnTriggerStay2D matches trigger tags and the stone's own tag against these; IsPoint is
        /// set only when a Ball tag meets the Ground tag of the same colour.
        /// </summary>
        public static readonly string TAG_GROUND_YELLOW = "GroundYellow";
        public static readonly string TAG_GROUND_GREEN = "GroundGreen";
        public static readonly string TAG_BALL_YELLOW = "BallYellow";
        public static readonly string TAG_BALL_GREEN = "BallGreen";
        public static readonly string TAG_AREA_YELLOW = "AreaYellow";
        public static readonly string TAG_AREA_GREEN = "AreaGreen";

        public float speed = 10f;
        /// <summary>
        /// Compared with the magnitude of the velocity Update derives from the drag, so with speed
        /// 10 the pointer must be more than 1 unit from the stone's centre at release for a throw.
        /// </summary>
        public int thrownThresholdVelocity = 10;
        public float thrownThresholdDuration = 0.1f;
        /// <summary>
        /// Divided by Scale to give the idle local collider radius; initScale multiplies the
        /// transform by Scale, so the world-size grab area is the same for every stone, e.g. Scale
        /// 2 gives radius 0.76 on a doubled transform.
        /// </summary>
        public float colliderStartingCoef = 1.52f;
        public enum BallState { Idle, Ready, Fired, Dead };
        public enum BallType { Green, Yellow };
        
        GameController gameControllerScript;
        RecorderController recorderControllerScript;
        Rigidbody2D rigidbody;
        CircleCollider2D collider;
        Animator animator;

        /// <summary>
        /// Start position and prefab collider radius captured in Start; initBall and fire restore
        /// from them.
        /// </summary>
        Vector3 positionBuffer;
        float colliderRadiusBuffer;


        /// <summary>
        /// Cleared by fire and set by OnTriggerExit2D; read by Update once a fired stone stops.
        /// </summary>
        private bool isValidShot;
        private bool mainBall;
        public BallState state;
        private string floor;
        public int id;
        private float scale;
        public BallType BType;
        /// <summary>
        /// True while the stone's centre sits on ground of its own colour; GameController.Update
        /// counts these flags every frame.
        /// </summary>
        public bool IsPoint;

        public BallState State { get { return state; } set { state = value; } }
        public int Id { get { return id; } set { id = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public bool MainBall {
            get {
                return mainBall;
            }

            set {
                mainBall = value;
            }
        }

        // Use this for initialization
        void Start() {
            // GameController sets Scale and MainBall right after Instantiate, before this runs, so
            // initBall and initScale see the real values.
            gameControllerScript = GameObject.Find("GameController").GetComponent<GameController>();
            recorderControllerScript = GetComponent<RecorderController>();
            rigidbody = GetComponent<Rigidbody2D>();
            collider = GetComponent<CircleCollider2D>();
            animator = GetComponentInChildren<Animator>();
            colliderRadiusBuffer = collider.radius;
            positionBuffer = transform.position;
            initBall();
            initScale();
            _insideChecker = GameObject.FindGameObjectWithTag("B_InsideChecker");
        }

        /// <summary>
        /// Grabbing an idle stone makes it Ready; for the local player's stone it also wipes every
        /// recorder and starts Recording. The enlarged grab radius drops back to the prefab radius.
        /// </summary>
        void OnMouseDown() {
            if (state == BallState.Idle) {
                setBallState(BallState.Ready);
                if (mainBall) {
                    gameControllerScript.ClearAllPos();
                    gameControllerScript.setPlayState(GameController.PlayState.Recording);
                }
                collider.radius = colliderRadiusBuffer;
            }
        }

        /// <summary>
        /// A release fires only when the drag speed exceeds thrownThresholdVelocity; otherwise the
        /// stone goes back to Idle with the enlarged grab radius.
        /// </summary>
        void OnMouseUp() {
            if (state == BallState.Ready) {
                setBallState(BallState.Idle);
                if (rigidbody.velocity.magnitude > thrownThresholdVelocity) {
                    fire();
                    
                } else {
                    collider.radius = colliderStartingCoef / Scale;
                }
            }
        }

        /// <summary>
        /// Half a second after a stop, initBall puts a main stone back at its start as Idle, or
        /// marks any other stone Dead.
        /// </summary>
        IEnumerator RepositionBall() {
            yield return new WaitForSeconds(0.5f);
            initBall();
        }

        // Update is called once per frame
        void Update() {
            if (state == BallState.Ready) {
                // The pointer is projected at the stone's own screen depth, so the world point
                // lies in its plane; velocity is the offset times speed, e.g. 0.5 units away with
                // speed 10 gives 5.
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z );
                Vector3 ballPos = Camera.main.ScreenToWorldPoint(screenPos);
                rigidbody.velocity = (ballPos - transform.position) * speed;
            }
            
            // Runs once per stop, because Sleep zeroes the velocity and the inner test then fails.
            // A fired stone that never left a non-checker trigger goes back to its start; a valid
            // one turns Dead and reports to GameController. A stone whose centre lies outside the
            // inside checker's bounds is also sent back.
            if (rigidbody.velocity.magnitude < 0.1) {
                if (rigidbody.velocity.magnitude > 0) {
                    rigidbody.Sleep();
                    if (state == BallState.Fired) {
                        if (isValidShot) {
                            setBallState(BallState.Dead);
                        } else {
                            StartCoroutine(RepositionBall());
                        }
                    }
                    if (state == BallState.Dead) {
                        gameControllerScript.OnBallStopped(transform);
                    }
                    if (!_insideChecker.GetComponent<Collider2D>().bounds.Contains((Vector2)transform.position)) {
                        StartCoroutine(RepositionBall());
                    }
                }
            }
        }

        /// <summary>
        /// A fired stone becomes valid when it leaves any trigger whose tag is not B_InsideChecker.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other) {
            if (state == BallState.Fired) {
                if (other.tag.CompareTo("B_InsideChecker") != 0) {
                    isValidShot = true;
                }
            }
        }

        private GameObject _insideChecker;
        /// <summary>
        /// Acts only while the stone's centre lies inside the trigger's bounds. A stone still Ready
        /// or Idle that reaches ground fires with whatever velocity it has. Glove and IsPoint
        /// follow whether the ground matches the stone's colour, and the inside checker leaves both
        /// unchanged.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other) {
            if (other.bounds.Contains((Vector2)transform.position)) {
                floor = other.tag;
                if (state == BallState.Ready || state == BallState.Idle) {
                    if (other.tag.Equals(TAG_GROUND_YELLOW) || other.tag.Equals(TAG_GROUND_GREEN)) {
                        fire();
                    }
                }
                if ((other.tag.Equals(TAG_GROUND_GREEN) && this.tag.Equals(TAG_BALL_GREEN)) ||
                    (other.tag.Equals(TAG_GROUND_YELLOW) && this.tag.Equals(TAG_BALL_YELLOW))) {
                    animator.SetBool("Glove", true);
                    IsPoint = true;
                } else if(!other.tag.Equals("B_InsideChecker")){
                    animator.SetBool("Glove", false);
                    IsPoint = false;
                }
            }
        }

        /// <summary>
        /// The collider returns to prefab radius and turns solid before the throw, and the size
        /// factor is applied to the release velocity. Later stay events cannot fire again, since
        /// the state is no longer Ready or Idle.
        /// </summary>
        void fire() {
            setBallState(BallState.Fired);
            collider.radius = colliderRadiusBuffer;
            collider.isTrigger = false;
            // Valid only once the ball has left a trigger other than the inside checker.
            isValidShot = false;
            rigidbody.velocity *= velocityCoefFormula(Scale);
            gameControllerScript.LockUser();
        }

        /// <summary>
        /// Removes the stone from view and physics. Only in playback is its recorder flagged, so
        /// that OnBallStopped destroys it; in the Idle play state nothing happens.
        /// </summary>
        public void Hide() {
            if (gameControllerScript.getPlayState() == GameController.PlayState.Recording) {
                transform.localScale = Vector3.zero;
                Destroy(GetComponent<Collider2D>());
            } else if (gameControllerScript.getPlayState() == GameController.PlayState.Playing) {
                transform.localScale = Vector3.zero;
                Destroy(GetComponent<Collider2D>());
                recorderControllerScript.WillBeDeleted = true;
            }
        }

        /// <summary>
        /// Scales x and y by Scale and mass by its square, e.g. Scale 2 gives four times the mass.
        /// </summary>
        void initScale() {
            gameObject.transform.localScale = 
                new Vector3(
                    gameObject.transform.localScale.x * Scale, 
                    gameObject.transform.localScale.y * Scale, 
                    gameObject.transform.localScale.z);
            rigidbody.mass *= Scale*Scale;
        }

        /// <summary>
        /// Only the main stone is reset, to Idle at its start with the enlarged trigger collider
        /// and z -0.5; replayed stones start Dead.
        /// </summary>
        void initBall() {
            if (mainBall) {
                setBallState(BallState.Idle);
                collider.radius = colliderStartingCoef / Scale;
                collider.isTrigger = true;
                rigidbody.velocity = Vector3.zero;
                transform.position = positionBuffer;
                transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);
            } else {
                setBallState(BallState.Dead);
            }

        }

        void OnDestroy() {
            gameControllerScript.RemoveBallFromScreen(this.gameObject);
        }

        /// <summary>
        /// In playback, motion comes from the recorder; otherwise any nonzero rigidbody speed
        /// counts.
        /// </summary>
        public bool isMoving() {
            if (gameControllerScript.getPlayState() == GameController.PlayState.Playing) {
                return recorderControllerScript.isMoving();
            } else {
                return rigidbody.velocity.magnitude > 0;
            }
        }

        public string getTag() {
            return transform.tag;
        }

        /// <summary>
        /// The animator's State parameter gets the enum's integer, Idle 0 through Dead 3.
        /// </summary>
        public void setBallState(BallState state) {
            this.state = state;
            animator.SetInteger("State", (int)state);
        }

        /// <summary>
        /// Linear map from Scale to a velocity factor: o is 3, so the result is 1 - (x - 0.5) / 3,
        /// giving 1 at 0.5, 0.83 at 1, 0.7 at 1.4 and 0.5 at 2; larger stones leave slower.
        /// </summary>
        float velocityCoefFormula(float x) {
            float a = 0.5f;
            float b = 2f;
            float c = 0.5f;
            float d = 1f;
            float o = (b - a) / (d - c);
            return d - (x - a) / o;
        }

        bool isGround(string tag) {
            return tag.Equals(TAG_GROUND_YELLOW) || tag.Equals(TAG_GROUND_GREEN);
        }
    }
}
