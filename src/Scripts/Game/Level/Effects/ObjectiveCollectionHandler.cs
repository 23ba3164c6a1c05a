using System;
using UnityEngine;

/// <summary>
/// The spark of a collected objective piece: it flies from the board to its objective's lock on
/// the solve button, where it counts (and scores) the piece, then goes.
/// </summary>
public class ObjectiveCollectionHandler : MonoBehaviour
{
	public float FlightTime = 0.5f;

	ObjectiveType mType;
	Action mOnArrived;

	public void Activate(ObjectiveType type, Action onArrived)
	{
		mType = type;
		mOnArrived = onArrived;
		SolveButtonController button = Globals.Level.SolveButton;
		Vector3 target = transform.position;
		if (button != null && Globals.Level.Goals.Objectives.ContainsKey(type))
		{
			button.RegisterSpark(type, this);
			target = button.GetObjectiveIndicatorPosition(type);
		}
		Tween.CreateSequence("ObjectiveSpark", gameObject, Arrived)
			.AddClip(Tween.LocalMoveTo(target, FlightTime, EaseType.EaseInQuad))
			.Play();
	}

	void Arrived()
	{
		Level level = Globals.Level;
		if (level != null)
		{
			if (level.SolveButton != null)
				level.SolveButton.ObjectiveParticleArrived(mType);
			level.Goals.ObjectiveCollected(mType);
		}
		if (mOnArrived != null)
			mOnArrived();
		Destroy(gameObject);
	}
}
