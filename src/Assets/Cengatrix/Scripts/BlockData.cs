/*
 * Holds one recorded pose of a block: position x and y, rotation z and w, the frame number and the
 * block type. It converts that pose to and from a comma-separated line of six fields in that
 * order.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    public class BlockData
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
        /// <summary>
        /// Scratch values filled by toString only.
        /// </summary>
        int roundX;
        int roundY;
        int roundZ;
        int roundW;
        public int FrameCount;

        public BlockType BlockType;

        public BlockData(float x, float y, float z, float w, int frameCount, BlockType blockType)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
            FrameCount = frameCount;
            BlockType = blockType;
        }

        // Serializer
        public string toString()
        { 
            // A value within 0.01 of its nearest integer is written as that integer; any other
            // value gets two decimals. So 3.004 gives "3", 0.999 gives "1" and 2.456 gives "2.46".
            roundX = Mathf.RoundToInt(X);
            roundY = Mathf.RoundToInt(Y);
            roundZ = Mathf.RoundToInt(Z);
            roundW = Mathf.RoundToInt(W);


            string payload = string.Empty;
            // x coord
            payload += Mathf.Abs(X - roundX).CompareTo(0.01f) < 0 ? roundX.ToString() : X.ToString("F2", CultureInfo.InvariantCulture);
            payload += ",";
            // y coord
            payload += Mathf.Abs(Y - roundY).CompareTo(0.01f) < 0 ? roundY.ToString() : Y.ToString("F2", CultureInfo.InvariantCulture);
            payload += ",";
            // z coord
            payload += Mathf.Abs(Z - roundZ).CompareTo(0.01f) < 0 ? roundZ.ToString() : Z.ToString("F2", CultureInfo.InvariantCulture);
            payload += ",";
            // w coord
            payload += Mathf.Abs(W - roundW).CompareTo(0.01f) < 0 ? roundW.ToString() : W.ToString("F2", CultureInfo.InvariantCulture);
            payload += ",";
            // frame count
            payload += FrameCount.ToString();
            payload += ",";
            // block type
            payload += ((int)BlockType).ToString();

            // The result has six fields, such as "2.46,-1,0,1,120,3".
            return payload;
        }


        /// <summary>
        /// The string needs at least six comma-separated fields, or indexing throws. Coordinates
        /// parse with the invariant culture, and the two integers parse with the current one. The
        /// type value is cast without a range check. Because of the two-decimal rounding, reading
        /// back a written line only approximates the original pose.
        /// </summary>
        public static BlockData fromString(string payload)
        {
            // Split the message according to ',' chars
            string[] data = payload.Split(new char[] { ',' });

            // X
            float x = Convert.ToSingle(data[0], CultureInfo.InvariantCulture);
            // Y
            float y = Convert.ToSingle(data[1], CultureInfo.InvariantCulture);
            // Z
            float z = Convert.ToSingle(data[2], CultureInfo.InvariantCulture);
            // W
            float w = Convert.ToSingle(data[3], CultureInfo.InvariantCulture);
            // Frame count
            int frameCount = Convert.ToInt32(data[4]);
            // Block type
            BlockType blockType = (BlockType)Convert.ToInt32(data[5]);
            // Create and return BlockData using constructor
            return new BlockData(x, y, z, w, frameCount, blockType);
        }
    }
}
