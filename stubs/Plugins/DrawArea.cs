// Stand-in for DrawArea, the base of a drawing helper's areas: a min-max box in space and the
// canvas range that Point maps into it (DrawArea3D, unused by the game, derives from it).
using UnityEngine;

public abstract class DrawArea
{
    public Vector3 min;
    public Vector3 max;
    public Vector2 canvasMin = new Vector2(0, 0);
    public Vector2 canvasMax = new Vector2(1, 1);

    protected DrawArea(Vector3 min, Vector3 max)
    {
        this.min = min;
        this.max = max;
    }

    public abstract Vector3 Point(Vector3 p);
}
