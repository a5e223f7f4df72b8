/*
 * Drives one falling block in a stacking game. In PlayNRecord, an active block reads the mouse: a
 * short tap rotates it, a horizontal drag steps it toward the dragged position, and a downward
 * drag pushes it lower. While PlaybackHandler records, the block adds its pose each frame. Its
 * first landing on a block or the floor deactivates it, clears BlockSpawner's active block, adds
 * it to GameEngine's passive objects and switches the game to CheckThresholds. Every fixed step it
 * tells ThresholdController whether it is still moving.
 */
using System.Collections; using UnityEngine;

namespace Assets.Cengatrix.Scripts
{

    public class Block : MonoBehaviour
    {
        /// <summary>
        /// True while the player controls this block. Cleared by Deactivate; Activate sets it
        /// again.
        /// </summary>
        bool _active;
        /// <summary>
        /// Set once OnCollisionEnter2D adds the block to GameEngine's passive list.
        /// </summary>
        bool _inList = false;

        Rigidbody2D _rb;
        SpriteRenderer _sprite;
        GameObject _guide;
        Vector3 _mouseStartScreenCoord;
        Vector3 _mouseStartWorldCoord;
        float _mouseStartTime;
        Vector3 _mouseDelta;
        bool _mouseDown;
        Vector3 _blockStartWorldCoord;
        Vector2 _destination = Vector2.zero;
        /// <summary>
        /// Gesture locks: once a drag is taken as horizontal or as downward, the other kind is
        /// ignored until the button is released.
        /// </summary>
        bool _isLeftRight = false;
        bool _isDown = false;

        public int BlockId;

        public BlockType BlockType;

        public bool Hold;

        /// <summary>
        /// True while a MoveLeft or MoveRight coroutine waits, so a held drag steps at most once
        /// per RightLeftTime.
        /// </summary>
        bool _beingHandled;
        Vector2 _lastVelocityVector;
        bool _registeredToThresholdController;

        /// <summary>
        /// Countdown of still time. It reaches zero only after enough consecutive still fixed
        /// steps.
        /// </summary>
        float _timeToBeWaited;
        /// <summary>
        /// Minimum horizontal drag, in screen pixels, before sideways stepping starts.
        /// </summary>
        float _deltaThreshold = 40f;
        /// <summary>
        /// A drag must last longer than this many seconds, so a quick tap is not read as a move.
        /// </summary>
        float _allowedTime = 0.08f;

        private Math3d _math3d;

        // Use this for initialization
        void Awake()
        {
            Hold = false;


            _math3d = new Math3d();
            _timeToBeWaited = ThresholdController.Instance.TimeToBeWaitedDefault;
            _inList = false;
            // OnCollisionEnter2D recognises other blocks by this tag.
            gameObject.tag = "T_Block";
            _active = true;
            _sprite = GetComponent<SpriteRenderer>();
            _rb = GetComponent<Rigidbody2D>();

            _guide = GameObject.FindGameObjectWithTag("T_Guide");
        }

        public void PushDown()
        {
            // A downward impulse whose size is InitialSpeed.
            _rb.AddForce(Vector2.down * BlockSpawner.Instance.InitialSpeed, ForceMode2D.Impulse);
        }
       

        void OnDrawGizmosSelected()
        {
        }

        void OnDestroy()
        {
            // Each singleton is checked before use, so the block can be destroyed after they are
            // gone.
            if (GameEngine.Instance != null)
                GameEngine.Instance.RemovePassiveGameObject(gameObject);

            if (ThresholdController.Instance != null)
                ThresholdController.Instance.UnregisterMovingGameObject(gameObject);

            if (GameEngine.Instance != null)
                GameEngine.Instance.RemoveGOFromScene(gameObject);
        }

        // Update is called once per frame
        void Update()
        {
            if (GameEngine.Instance.GameState == GameState.PlayNRecord
                || GameEngine.Instance.GameState == GameState.CheckThresholds)
            {
                if (PlaybackHandler.Instance.State == PlaybackHandlerState.Recording)
                {
					// Only x, y and the quaternion's z and w are stored. For a rotation about z
					// alone, x and y are zero.
					var position = transform.position;
					var rotation = transform.rotation;
					BlockData data = new BlockData(position.x,
												   position.y,
												   rotation.z,
												   rotation.w,
	                                               Time.frameCount,
	                                               BlockType);

					PlaybackHandler.Instance.AddBlockData(BlockId, data);
                }
            }

            if (GameEngine.Instance.GameState == GameState.PlayNRecord)
            {
                // Recording above still runs for inactive blocks, but input and the guide follow
                // only the active one.
                if (!_active)
                    return;

                // The guide takes the block's sprite width and sits at the block's x and the
                // camera's y.
                Vector2 guideLocalScale = _guide.transform.localScale;
                guideLocalScale.x = _sprite.bounds.size.x;
                _guide.transform.localScale = guideLocalScale;

                _guide.transform.position = new Vector3(gameObject.transform.position.x, 
                    SmoothCamera2D.Instance.transform.position.y, 
                    _guide.transform.position.z);

                // The block's screen depth makes ScreenToWorldPoint return a point on the block's
                // own plane.
                float distance = Camera.main.WorldToScreenPoint(transform.position).z;
                var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance);
                var worldCoords = Camera.main.ScreenToWorldPoint(mousePosition);

                if (Input.GetMouseButtonDown(0))
                {
                    _mouseStartScreenCoord = mousePosition;
                    _mouseStartWorldCoord = worldCoords;

                    _mouseStartTime = Time.time;
                    _mouseDelta = new Vector3();
                    _mouseDown = true;
                    _blockStartWorldCoord = transform.position;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _mouseDown = false;

                    // A tap is a release within 0.11 s that moved less than 20 pixels on each
                    // axis. It turns the block 90 degrees clockwise about z.
                    if (Time.time - _mouseStartTime <= 0.11f &&
                        Mathf.Abs(mousePosition.x - _mouseStartScreenCoord.x) < 20f &&
                        Mathf.Abs(mousePosition.y - _mouseStartScreenCoord.y) < 20f)
                    {
                        transform.Rotate(0, 0, -90);
                        SoundHandler.Instance.PlayRotateSound();
                    }

                    _isDown = false;
                    _isLeftRight = false;
                }

                // The destination simplifies to the block's start plus the drag's world delta. For
                // example, a block starting at x 2, pressed at x 5 and now at x 6.5 gets
                // destination x 3.5.
                var offset = (worldCoords - _mouseStartWorldCoord + (_blockStartWorldCoord - _mouseStartWorldCoord));
                var newPosWorld = (_mouseStartWorldCoord + offset);
                _destination = newPosWorld;

                _mouseDelta = Input.mousePosition - _mouseStartScreenCoord;

                // The angle is folded to 0–90 degrees from horizontal. A delta of (30, -40) gives
                // 53.1 and is read as downward; a delta of (-50, 10) gives 168.7, folds to 11.3
                // and is read as horizontal.
                float angle = Mathf.Abs(Mathf.Atan2(_mouseDelta.y, _mouseDelta.x) * Mathf.Rad2Deg);
                angle = angle > 90 ? 180 - angle : angle;

                // Move right or left
                if (!_isDown &&
                    _mouseDown &&
                    Time.time - _mouseStartTime > _allowedTime &&
                    Mathf.Abs(_mouseDelta.x) >= _deltaThreshold && angle < 45)
                {
                    _isLeftRight = true;

                    // While the destination is more than one StepSize away, a held drag keeps
                    // stepping once per RightLeftTime until the block is close enough.
                    if (!_beingHandled)
                    {

                        // Move horizontaly to the destination
                        if (Mathf.Abs(_destination.x - transform.position.x) > BlockSpawner.Instance.StepSize)
                        {
                            if (_destination.x - transform.position.x > 0)
                                StartCoroutine(MoveRight());
                            else if (_destination.x - transform.position.x < 0)
                                StartCoroutine(MoveLeft());
                        }
                    }
                }

                // Move down
                else if (!_isLeftRight &&
                         _mouseDown &&
                         Time.time - _mouseStartTime > _allowedTime &&
                         _mouseDelta.y < 0 && angle > 45)
                {
                    _isDown = true;
                    // The block moves DownStepSize on every Update call while the downward drag
                    // lasts.
                    _rb.MovePosition(_rb.position + new Vector2(0, -BlockSpawner.Instance.DownStepSize));
                }
            }
        }

        IEnumerator MoveLeft()
        {
            _beingHandled = true;
            _rb.MovePosition(_rb.position + new Vector2(-BlockSpawner.Instance.StepSize, 0));
            SoundHandler.Instance.PlaySwipeSound();
            yield return new WaitForSeconds(BlockSpawner.Instance.RightLeftTime);
            _beingHandled = false;
            yield return null;
        }

        IEnumerator MoveRight()
        {
            _beingHandled = true;
            _rb.MovePosition(_rb.position + new Vector2(BlockSpawner.Instance.StepSize, 0));
            SoundHandler.Instance.PlaySwipeSound();
            yield return new WaitForSeconds(BlockSpawner.Instance.RightLeftTime);
            _beingHandled = false;
            yield return null;
        }

        public void Activate()
        {
            _active = true;
        }

        public void Deactivate(bool checkThresholds = false)
        {
            _active = false;

            var rb2d = gameObject.GetComponent<Rigidbody2D>();
            // Once released, the block falls slowly under a gravity scale of 0.2.
            rb2d.gravityScale = 0.2f;

            // The game switches to CheckThresholds only when asked to and only from PlayNRecord.
            if (checkThresholds && GameEngine.Instance.GameState == GameState.PlayNRecord)
                GameEngine.Instance.ChangeGameState(GameState.CheckThresholds);

            if (!_inList)
            {
                GameEngine.Instance.AddPassiveGameObject(gameObject);
            }
        }

        public bool IsActive()
        {
            return _active;
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            // Only other blocks and the floor count as a landing.
            if (col.gameObject.tag != "T_Block" && col.gameObject.tag != "T_Floor")
                return;

            // Make active block null when it is this one that lands.
            if (_active)
                BlockSpawner.Instance.ActiveBlock = null;

            // Sync situation
            if (!_active && !_inList)
            {
                GameEngine.Instance.AddPassiveGameObject(gameObject);
                _inList = true;
            }

            // The rest runs only the first time this block lands while active.
            if (!IsActive())
                return;

            SoundHandler.Instance.PlayBlockTouchSound();

            // The effect is chosen by the block type's integer value, and one is spawned at each
            // contact point.
            var collisionEffect = Singleton<Effects>.Instance.CollisionEffects[(int)BlockType];
            foreach (ContactPoint2D point in col.contacts)
                Instantiate(collisionEffect, point.point, Quaternion.identity);

            // Deactivating here makes IsActive false, so later collisions skip everything from the
            // sound onward.
            Deactivate(true);
            GameEngine.Instance.UnHoldPassiveGOs();
            _rb.velocity = Vector2.zero;
        }

        void FixedUpdate()
        {
            // A held block is pinned in place each step and skips the movement check.
            if (Hold)
            {
                _rb.velocity = Vector2.zero;
                return;
            }
            // The coroutine's check runs at once, up to its yield, on every fixed step.
            StartCoroutine(CheckThresholds());
        }

        public IEnumerator CheckThresholds()
        {
            Vector3 accVector = Vector3.zero;

            _math3d.LinearAcceleration(out accVector, transform.position, 6);
            _lastVelocityVector = _rb.velocity;

            float acceleration = accVector.magnitude;
            float lastVelocity = _lastVelocityVector.magnitude;

            // A block counts as still when acceleration is under 0.02 and speed under 0.03. With a
            // 0.02 s fixed step, a 0.5 s wait would need 25 consecutive still steps.
            if (acceleration.CompareTo(0.02f) < 0 &&
                lastVelocity.CompareTo(0.03f) < 0)
            {
                _timeToBeWaited -= Time.fixedDeltaTime;

                if (_timeToBeWaited <= 0f)
                {
                    ThresholdController.Instance.UnregisterMovingGameObject(gameObject);
                }
            }
            else
            {
                // Any motion re-registers the block and restarts the countdown from the default.
                ThresholdController.Instance.RegisterMovingGameObject(gameObject);
                _timeToBeWaited = ThresholdController.Instance.TimeToBeWaitedDefault;
            }

            yield return new WaitForFixedUpdate();
        }
    }
}
