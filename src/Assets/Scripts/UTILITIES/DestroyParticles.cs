/*
 * Destroys Obj, or this GameObject if Obj is unset, 0.02 s before the duration of Particles, or of
 * this object's own ParticleSystem, ends.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour 
{
    public  GameObject              Obj;
    public  ParticleSystem          Particles;


	// Use this for initialization
	void Start () 
    {
	    if(Obj == null)
            Obj = gameObject;

        if(Particles == null)
            Destroy(Obj, GetComponent<ParticleSystem>().duration - 0.02f);
        else
            Destroy(Obj, Particles.duration - 0.02f);
	}
}
