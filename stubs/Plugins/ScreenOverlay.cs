// Stand-in for ScreenOverlay, an image effect of Unity's standard assets. There is no renderer, so
// it does nothing; LegendAndroid only finds and disables it.
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
}
