using UnityEngine;

public class ParallaxObjectController : MonoBehaviour 
{
	public float Distance;
	public SpriteOrderGroup SpriteGroup;

	protected Vector3 mOrigin;
	
	protected float mPositionFactor;
	
	public virtual bool Initialize(float cameraFocalDepth, float camPerspective)
	{
		//the higher the distance, the closer the object is to the camera
		//this makes it easier to determine where to place sprite layers
		int distance = 100 - (int) this.Distance;
		
		this.SetPositionFactor(cameraFocalDepth, camPerspective);
		
		//go through every sprite renderer found in the object and set their layering
		SpriteRenderer[] renderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
		
		// Stored once here. UpdatePosition offsets from it, so diff is the total camera
		// displacement, not a per-frame delta.
		mOrigin = this.gameObject.transform.localPosition;
		
		for(int i = 0; i < renderers.Length; i++) 
		{
			// Distance 20 adds 80 and Distance 90 adds 10, so within one group a larger Distance
			// sorts behind. The int cast drops any fraction.
			renderers[i].sortingOrder = (int)this.SpriteGroup + distance;
		}
		
		return true;
	}
	
	public virtual void UpdatePosition(Vector3 diff)
	{
		//determine move amount
		Vector3 move = new Vector3(diff.x * mPositionFactor, diff.y * mPositionFactor, 0);
		
		//apply the position
		this.gameObject.transform.localPosition = mOrigin + move;
	}
	
	private void SetPositionFactor(float camFocalDepth, float camPerspectiveFactor)
	{
		//the lower the distance, the faster the camera can move before revealing the edge of the layer.
		//this means that faster moving layers have less impact on the screen than near layers.
		if(this.Distance <= 0.00001f)//we need to avoid infinity here. 0 distance means the object will not move at all.
		{
			mPositionFactor = 0.0f;
			return;
		}
		
		float invFocus = 1.0f / camFocalDepth;
		// The factor is -ln(Distance / focal depth) times perspective. Distance 10 at depth 100
		// gives about 2.3, Distance equal to depth gives 0, and a larger Distance goes negative.
		float fogLog = -1.0f * Mathf.Log(this.Distance * invFocus);
		mPositionFactor = fogLog * camPerspectiveFactor;
	}
	
	private float CalcPos(float cameraPos, float cameraFocalDist)
	{
		if(this.Distance <= 0.00001f)//we need to avoid infinity here. 0 distance means the object will not move at all.
			return 0;
		
		float invFocus = 1.0f / cameraFocalDist;
		float fogLog = -1.0f * Mathf.Log(this.Distance * invFocus);
		float final = fogLog * 1.0f;
		return cameraPos * final;
	}
}
