// Stand-in for SplineController, the spline follower of a third-party Unity asset (the game keeps
// that asset's eOrientationMode and OnEndCallback). Plain: the object goes from one child of
// SplineRoot to the next (sorted by name; back to the first when AutoClose) in straight lines,
// each stretch taking the same share of Duration seconds, then the callback runs.
// The game's own types are in its assembly, which this one cannot see: OrientationMode takes any
// enum (TANGENT faces the way it walks, anything else turns as the points do), and a callback is a
// System.Action, to which the game's method groups convert as they did to OnEndCallback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineController : MonoBehaviour
{
    public GameObject SplineRoot;
    public float Duration = 10f;
    public Enum OrientationMode;
    public bool AutoClose = true;

    private Transform[] points = new Transform[0];
    private float time = -1f;
    private bool back;
    private Action onEnd;

    public void CustomStart(Action callback)
    {
        SortTransforms();
        FollowSpline(callback);
    }

    public void SortTransforms()
    {
        Transform root = SplineRoot.transform;
        int count = root.childCount;
        points = new Transform[AutoClose && count > 0 ? count + 1 : count];
        for (int i = 0; i < count; i++)
            points[i] = root.GetChild(i);
        Array.Sort(points, 0, count, Comparer<Transform>.Create((a, b) => string.CompareOrdinal(a.name, b.name)));
        if (points.Length > count)
            points[count] = points[0];
    }

    public void FollowSpline(Action callback) { Follow(callback, false); }

    public void FollowSplineBack(Action callback) { Follow(callback, true); }

    private void Follow(Action callback, bool back)
    {
        onEnd = callback;
        this.back = back;
        time = 0f;
    }

    void Update()
    {
        if (time < 0f)
            return;
        time += Time.deltaTime;
        float f = Duration > 0f ? Math.Min(time / Duration, 1f) : 1f;
        if (points.Length > 0)
            Place(back ? 1f - f : f);
        if (f >= 1f)
        {
            time = -1f;
            Action callback = onEnd;
            onEnd = null;
            if (callback != null)
                callback();
        }
    }

    private void Place(float f)
    {
        int last = points.Length - 1;
        float x = f * last;
        int i = Math.Min((int)x, Math.Max(last - 1, 0));
        Transform a = points[i];
        Transform b = points[Math.Min(i + 1, last)];
        Vector3 previous = transform.position;
        transform.position = Vector3.Lerp(a.position, b.position, x - i);
        if (OrientationMode == null || OrientationMode.ToString() != "TANGENT")
            transform.rotation = Quaternion.Slerp(a.rotation, b.rotation, x - i);
        else if ((transform.position - previous).sqrMagnitude > 0f)
            transform.rotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), transform.position - previous);
    }
}
