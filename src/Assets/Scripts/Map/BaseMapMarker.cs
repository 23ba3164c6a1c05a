using UnityEngine;

/// <summary>
/// A marker on the map (a level, a theme's progress, a portal …); the map focuses on one at a time.
/// </summary>
public partial class BaseMapMarker : MonoBehaviour
{
}
