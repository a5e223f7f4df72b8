/*
 * Holds one frame of a bowling score sheet whose last frame, at index 4, allows a third throw.
 * AddPins writes each pin count into the first free slot, draws its mark (X, /, - or the number)
 * and reports whether the frame is finished. UpdateFrameScore then derives the running total from
 * this frame, its neighbours in the shared frames array and the previous frame's total, and shows
 * the total once it can be known. A value of -1 in a throw field means that throw has not happened
 * yet. Start and Reset put the frame back in that state, and Blink pulses the frame's image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Assets.Bowling.Scripts
{
    public class FrameController : MonoBehaviour
    {
        #region Publics
        //References
        public Text FirstThrowText;
        public Text SecondThrowText;
        public Text ThirdThrowText;
        public Text ScoreText;
        /// <summary>
        /// Pin counts of each throw, or -1 while that throw has not happened. ThirdThrow is set
        /// only in the final frame.
        /// </summary>
        public int FirstThrow;
        public int SecondThrow;
        public int ThirdThrow;
        /// <summary>
        /// The total up to and including this frame, valid only while ScoreAvailable is true.
        /// </summary>
        public int Score;
        public bool ScoreAvailable;
        /// <summary>
        /// Position in the frames array: 0 to 3 are ordinary frames and 4 is the final frame, with
        /// its third throw.
        /// </summary>
        public int Index;
        public bool Done;
        public bool IsStrike;
        public bool IsSpare;
        public Image Image;
        #endregion

        #region Privates
        /// <summary>
        /// Which half of the blink cycle runs next: 0 fades to full alpha, 1 to half.
        /// </summary>
        private int _blink;
        #endregion

        #region Methods
        /// <summary>
        /// Calculate sum score to this frame
        /// </summary>
        public void UpdateFrameScore(GameObject[] frames)
        {
            // A strike needs the next two throws and a spare needs the next one. Until those are
            // recorded, ScoreAvailable stays false and no score is set. Example: X followed by 3
            // and 4 gives 10 + 3 + 4 = 17.
            if (Index == 0)
            {
                if (IsStrike)
                {
                    if (GetNextFrameController(frames).Done)
                    {
                        // After two strikes in a row, the second bonus throw is the first throw of
                        // the frame after next, so X, X, 5 gives 20 + 5 = 25.
                        if (GetNextFrameController(frames).IsStrike)
                        {
                            if (GetNext2FrameController(frames).FirstThrow != -1)
                            {
                                ScoreAvailable = true;
                                Score = 20 + GetNext2FrameController(frames).FirstThrow;
                            }
                        }
                        else
                        {
                            ScoreAvailable = true;
                            Score = 10 + GetNextFrameController(frames).FirstThrow +
                                            GetNextFrameController(frames).SecondThrow;
                        }
                    }
                }
                else if (IsSpare)
                {
                    if (GetNextFrameController(frames).FirstThrow != -1)
                    {
                        ScoreAvailable = true;
                        Score = 10 + GetNextFrameController(frames).FirstThrow;
                    }
                }
                else if (Done)
                {
                    ScoreAvailable = true;
                    Score = FirstThrow + SecondThrow;
                }
            }
            else if (Index > 0 && Index < 3)
            {
                
                // Frames after the first score only once the previous frame has a total, because
                // each total builds on it. Updating the frames from index 0 upward lets the totals
                // cascade in one pass.
                if (GetPreviousFrameController(frames).ScoreAvailable)
                {
                    if (IsStrike)
                    {
                        if (GetNextFrameController(frames).Done)
                        {
                            if (GetNextFrameController(frames).IsStrike)
                            {
                                if (GetNext2FrameController(frames).FirstThrow != -1)
                                {
                                    ScoreAvailable = true;
                                    Score = GetPreviousFrameController(frames).Score + 20 +
                                            GetNext2FrameController(frames).FirstThrow;
                                }
                            }
                            else
                            {
                                ScoreAvailable = true;
                                Score = GetPreviousFrameController(frames).Score + 10 +
                                        GetNextFrameController(frames).FirstThrow +
                                        GetNextFrameController(frames).SecondThrow;
                            }
                        }
                    }
                    else if (IsSpare)
                    {
                        if (GetNextFrameController(frames).FirstThrow != -1)
                        {
                            ScoreAvailable = true;
                            Score = GetPreviousFrameController(frames).Score + 10 +
                                    GetNextFrameController(frames).FirstThrow;
                        }
                    }
                    else if (Done)
                    {
                        ScoreAvailable = true;
                        Score = GetPreviousFrameController(frames).Score + FirstThrow + SecondThrow;
                    }
                }
            }
            else if (Index == 3)
            {
                
                if (GetPreviousFrameController(frames).ScoreAvailable)
                {
                    if (IsStrike)
                    {
                        // Frame 3's strike bonus comes only from the final frame's first two
                        // throws, which that frame records even after a strike, so no frame after
                        // next is read.
                        if (GetNextFrameController(frames).FirstThrow != -1 && GetNextFrameController(frames).SecondThrow != -1)
                        {
                            ScoreAvailable = true;
                            Score = GetPreviousFrameController(frames).Score + 10 +
                                    GetNextFrameController(frames).FirstThrow +
                                    GetNextFrameController(frames).SecondThrow;
                        }
                    }
                    else if (IsSpare)
                    {
                        if (GetNextFrameController(frames).FirstThrow != -1)
                        {
                            ScoreAvailable = true;
                            Score = GetPreviousFrameController(frames).Score + 10 +
                                    GetNextFrameController(frames).FirstThrow;
                        }
                    }
                    else if (Done)
                    {
                        ScoreAvailable = true;
                        Score = GetPreviousFrameController(frames).Score + FirstThrow + SecondThrow;
                    }
                }
            }
            else if (GetPreviousFrameController(frames).ScoreAvailable && Done)
            {
                // The final frame's bonuses are its own extra throws, so its total is the previous
                // total plus every recorded throw, skipping the -1 slots. Example: a previous
                // total of 60 and throws of X, 7, 2 give 60 + 19 = 79.
                ScoreAvailable = true;
                Score = GetPreviousFrameController(frames).Score;
                if (FirstThrow != -1)
                {
                    Score += FirstThrow;
                }
                if (SecondThrow != -1)
                {
                    Score += SecondThrow;
                }
                if (ThirdThrow != -1)
                {
                    Score += ThirdThrow;
                }
            }
            // The label is written only once a score exists, so an unscored frame keeps its
            // current text.
            if (ScoreAvailable)
            {
                ScoreText.text = Score.ToString();
            }
        }
        /// <summary>
        /// Neighbour lookups index frames relative to Index. The branches above call them only
        /// where that neighbour exists: the frame after next only from indices 0 to 2, and the
        /// previous frame only from index 1 on.
        /// </summary>
        private FrameController GetNextFrameController(GameObject[] frames)
        {
            return frames[Index + 1].GetComponent<FrameController>();
        }
        private FrameController GetNext2FrameController(GameObject[] frames)
        {
            return frames[Index + 2].GetComponent<FrameController>();
        }
        private FrameController GetPreviousFrameController(GameObject[] frames)
        {
            return frames[Index - 1].GetComponent<FrameController>();
        }
        /// <summary>
        /// add first, second and third throws
        /// </summary>
        public bool AddPins (int downPins)
        {
            // In ordinary frames, a 10 on the first throw is a strike that ends the frame at once,
            // with X drawn in the second box. Otherwise the second throw ends the frame and is
            // marked / when the two throws make 10.
            if (Index != 4)
            {
                if (FirstThrow == -1)
                {
                    FirstThrow = downPins;
                    if (FirstThrow == 10)
                    {
                        IsStrike = true;
                        SecondThrowText.text = "X";
                        Done = true;
                    }
                    else if (FirstThrow == 0)
                    {
                        FirstThrowText.text = "-";
                    }
                    else
                    {
                        FirstThrowText.text = FirstThrow.ToString();
                    }
                }
                else
                {
                    SecondThrow = downPins;
                    if (FirstThrow + SecondThrow == 10)
                    {
                        IsSpare = true;
                        SecondThrowText.text = "/";
                    }
                    else if (SecondThrow == 0)
                    {
                        SecondThrowText.text = "-";
                    }
                    else
                    {
                        SecondThrowText.text = SecondThrow.ToString();
                    }
                    Done = true;
                }
            }
            else
            {
                // In the final frame, a strike or spare in the first two throws earns a third
                // throw, so Done is set after the second throw only when neither happened.
                if (FirstThrow == -1)
                {
                    FirstThrow = downPins;
                    if (FirstThrow == 10)
                    {
                        FirstThrowText.text = "X";
                    }
                    else if (FirstThrow == 0)
                    {
                        FirstThrowText.text = "-";
                    }
                    else
                    {
                        FirstThrowText.text = FirstThrow.ToString();
                    }
                }
                else if (SecondThrow == -1)
                {
                    SecondThrow = downPins;
                    // Ten after a first-throw strike is a strike on the new rack; after a 0 it
                    // is a spare.
                    if (FirstThrow == 10 && SecondThrow == 10)
                    {
                        SecondThrowText.text = "X";
                    }
                    else if (SecondThrow == 0)
                    {
                        SecondThrowText.text = "-";
                        // After a first-throw strike, a gutter still leaves a third throw to take.
                        if (FirstThrow != 10)
                        {
                            Done = true;
                        }
                    }
                    else if (FirstThrow + SecondThrow == 10)
                    {
                        SecondThrowText.text = "/";
                    }
                    else
                    {
                        // An open second throw ends the frame unless the first was a strike; for
                        // example, X then 7 still allows a third throw.
                        if (FirstThrow != 10)
                        {
                            Done = true;
                        }
                        SecondThrowText.text = SecondThrow.ToString();
                    }
                }
                else
                {
                    // The third throw always closes the frame.
                    ThirdThrow = downPins;
                    if (ThirdThrow == 10)
                    {
                        ThirdThrowText.text = "X";
                    }
                    else if (ThirdThrow == 0)
                    {
                        ThirdThrowText.text = "-";
                    }
                    else
                    {
                        ThirdThrowText.text = ThirdThrow.ToString();
                    }
                    Done = true;
                }
            }
            // Returns the frame's Done flag, which is true once no further throw belongs to this
            // frame.
            return Done;
        }
        #endregion

        #region UnityCallbacks
        /// <summary>
        /// Start only resets the values, not the labels; Reset also clears the texts.
        /// </summary>
        private void Start()
        {
            FirstThrow = -1;
            SecondThrow = -1;
            ThirdThrow = -1;
            Score = 0;
            ScoreAvailable = false;
            Done = false;
            IsStrike = false;
            IsSpare = false;
            _blink = 0;
        }

        private void Update()
        {

        }
        #endregion

        #region Methods

        public void Reset()
        {
            FirstThrow = -1;
            SecondThrow = -1;
            ThirdThrow = -1;
            Score = 0;
            ScoreAvailable = false;
            Done = false;
            IsStrike = false;
            IsSpare = false;
            FirstThrowText.text = string.Empty;
            SecondThrowText.text = string.Empty;
            // Only the final frame's third box is cleared.
            if (Index == 4)
            {
                ThirdThrowText.text = string.Empty;
            }
            ScoreText.text = string.Empty;
        }

        public void StartBlinking()
        {
            // Stopping first keeps a second call from running two blink loops at once.
            StopAllCoroutines();
            StartCoroutine(Blink());
        }
        
        private IEnumerator Blink()
        {
            // Loops until stopped, fading to full alpha and then to half alpha, 0.3 seconds each.
            // _blink keeps its value when the loop is stopped, so the next StartBlinking resumes
            // from that half of the cycle.
            while (true)
            {
                switch (_blink)
                {
                    case 0:
                        Image.CrossFadeAlpha(1, 0.3f, true);
                        yield return new WaitForSeconds(0.3f);
                        _blink = 1;
                        break;
                    case 1:
                        Image.CrossFadeAlpha(.5f, 0.3f, true);
                        yield return new WaitForSeconds(0.3f);
                        _blink = 0;
                        break;
                }
            }
        }

        public void StopBlinking()
        {
            StopAllCoroutines();
            // Ends the pulse and fades the image back to full alpha over 0.2 seconds, so it is not
            // left at half.
            Image.CrossFadeAlpha(1, 0.2f, true);
        }
        #endregion
    }
}
