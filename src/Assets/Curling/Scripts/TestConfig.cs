/*
 * Serializable test settings for curling. In PlayBack, getTestData reads the text file built from
 * dataPath, dataIndex and .txt; in Recording and Live it returns null.
 */
using UnityEngine;
using System.IO;

namespace Assets.Curling.Scripts
{
    [System.Serializable]
    public class TestConfig
    {

        public TestState state = TestState.Live;
        public string dataPath = "C:\\Users\\tester\\Desktop\\" + "curling" + "\\";
        private string dataPathPostfix = ".txt";

        public int dataIndex = 0;
        public int Turn = 0;
        public int SimulateMove = 0;

        public string getTestData()
        {
            string result = null;

            if (state == TestState.Recording)
            {
                result = null;
            }
            else if (state == TestState.PlayBack)
            {
                // For example, a dataIndex of 3 reads 3.txt under dataPath; a missing file throws.
                result = File.ReadAllText(dataPath + dataIndex + dataPathPostfix);

            }

            return result;
        }

        public void setTestData(int index, string data)
        {
            // Writes in any state and replaces an existing file with the same index.
            File.WriteAllText(dataPath + index + dataPathPostfix, data);
        }

        public enum TestState
        {
            PlayBack, Recording, Live
        }

    }
}
