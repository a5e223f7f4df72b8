/*
 * Records a ball's world x and y once per frame while GameController reports Recording, and
 * replays them one per frame while it reports Playing, moving the ball to each entry in turn.
 * frameOffset holds the frame where recording or playback began, and ClearAllPos empties the
 * samples and resets it. ToString packs the ball's id, type, scale and samples into text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets.Curling.Scripts.Controllers
{
    public class RecorderController : MonoBehaviour
    {
        private BallController ballControllerScript;
        private GameController gameControllerScript;

        private int itemPosition;

        private List<DataItem> list = new List<DataItem>();
        /// <summary>
        /// -1 means no start frame has been set yet; the first Recording or Playing frame stores
        /// Time.frameCount here.
        /// </summary>
        private int frameOffset = -1;

        public bool WillBeDeleted { get; set; }

        private void Start()
        {
            gameControllerScript = GameObject.Find("GameController").GetComponent<GameController>();
            ballControllerScript = GetComponent<BallController>();
        }

        private void Update()
        {
            if (gameControllerScript.getPlayState() == GameController.PlayState.Recording)
            {
                SavePos();
            }
            else if (gameControllerScript.getPlayState() == GameController.PlayState.Playing)
            {
                if (frameOffset == -1)
                {
                    frameOffset = Time.frameCount;
                }

                // Entries are indexed by frames since playback began, not by their t field: with
                // offset 100, frame 103 shows entry 3. Once the index equals Count, the stop is
                // reported.
                if (list.Count > Time.frameCount - frameOffset)
                {
                    DataItem d = list[Time.frameCount - frameOffset];

                    gameObject.transform.position = new Vector3(d.x, d.y, transform.position.z);
                }
                else if (list.Count == Time.frameCount - frameOffset)
                {
                    // 볼이 더 이상 움직이지 않을 때

                    gameControllerScript.OnBallStopped(gameObject.transform);

                    // 볼 데이터 삭제
                    ClearAllPos();
                }
            }
        }

        public void DestroySelf()
        {
            gameControllerScript.RemoveBallFromScreen(gameObject);
            Destroy(this);
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
        }

        void OnTriggerEnter2D(Collider2D other)
        {
        }

        public bool isMoving()
        {
            return (list.Count > (Time.frameCount - frameOffset));
        }

        /// <summary>
        /// Appends to any samples already held; null or empty data changes nothing. Only '&amp;' is
        /// split, so the header that ToString writes before '|' is not handled here.
        /// </summary>
        public void setData(string data)
        {
            if (data != null && data.Length > 0)
            {
                string[] stringItems = data.Split('&');

                foreach (string si in stringItems)
                {
                    list.Add(DataItem.fromString(si));
                }
            }
        }

        void SavePos()
        {
            // 월드 상에서의 공의 x,y좌표를 배열에 저장한다.

            if (frameOffset == -1)
            {
                frameOffset = Time.frameCount;
            }

            list.Add(new DataItem(transform.position.x, transform.position.y,
                Time.frameCount - frameOffset));
        }

        public void ClearAllPos()
        {
            list.Clear();
            frameOffset = -1;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The format is id,type,scale|x,y,t&x,y,t, with scale in invariant culture; for
            // example, 3,1,0.5|1.5,2,0&1.52,2,1.
            builder.Append(ballControllerScript.Id + "," + (int)ballControllerScript.BType + "," + ballControllerScript.Scale.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|");
            foreach (var item in list)
            {
                builder.Append(item.ToString()).Append("&");
            }

            // Removes the trailing '&'; with no samples, the text ends at '|'.
            if (list.Count > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }

            return builder.ToString();
        }
    }
}
