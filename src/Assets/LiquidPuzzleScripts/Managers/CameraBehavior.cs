using UnityEngine;

/// <summary>
/// Something that moves a camera (see CameraController.AddBehavior): its kind and priority.
/// </summary>
public class CameraBehavior : MonoBehaviour
{
	public CBType Type;
	public int Priority;
}

/// <summary>
/// The kinds of camera behaviour. The game has none registered yet (CameraManager attaches only
/// the kinds it knows).
/// </summary>
public enum CBType
{
	None,
}
