// Stand-in for the outside Math3d helper: a small working replacement holding only what the
// project calls (Block.CheckThresholds: LinearAcceleration).
using UnityEngine;

public class Math3d
{
    private Vector3[] _positions;
    private float[] _times;
    private int _sampleCount;

    /// <summary>
    /// Adds the position (taken at Time.time) to the last samples and gives the mean acceleration
    /// over them; false with a zero vector until enough samples (at least three) were given.
    /// </summary>
    public bool LinearAcceleration(out Vector3 acceleration, Vector3 position, int samples)
    {
        acceleration = Vector3.zero;
        if (samples < 3)
            samples = 3;

        if (_positions == null || _positions.Length != samples)
        {
            _positions = new Vector3[samples];
            _times = new float[samples];
            _sampleCount = 0;
        }

        // Oldest sample at index 0, newest at the end.
        for (int i = 0; i < samples - 1; i++)
        {
            _positions[i] = _positions[i + 1];
            _times[i] = _times[i + 1];
        }
        _positions[samples - 1] = position;
        _times[samples - 1] = Time.time;

        if (_sampleCount < samples)
            _sampleCount++;
        if (_sampleCount < samples)
            return false;

        float dtFirst = _times[1] - _times[0];
        float dtLast = _times[samples - 1] - _times[samples - 2];
        // Mid-points of the first and the last step: the two speeds are measured there.
        float span = (_times[samples - 1] + _times[samples - 2] - _times[1] - _times[0]) / 2f;
        if (dtFirst <= 0f || dtLast <= 0f || span <= 0f)
            return false;

        Vector3 speedFirst = (_positions[1] - _positions[0]) / dtFirst;
        Vector3 speedLast = (_positions[samples - 1] - _positions[samples - 2]) / dtLast;
        acceleration = (speedLast - speedFirst) / span;
        return true;
    }
}
