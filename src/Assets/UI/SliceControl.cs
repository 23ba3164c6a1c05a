/*
 * Holds inspector-assigned pivot, rotation, particle, effect and animator references; its only
 * behavior is showing or hiding its own GameObject.
 */
using UnityEngine;

public class SliceControl : MonoBehaviour
{
  public Transform Pivot;
  public Transform RotationControl;
  public ParticleSystem Particles;
  public GameObject PlaceEffect;
  public GameObject ArriveEffect;
  public Animator PlaceAnimator;

  void Start()
  {

  }

  void Update()
  {

  }

  public void SetActive( bool active )
  {
    // Deactivating the GameObject also hides its children and stops this component's updates.
    gameObject.SetActive( active );
  }
}
