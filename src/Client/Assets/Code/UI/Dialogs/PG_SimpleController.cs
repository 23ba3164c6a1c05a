using UnityEngine;

/// <summary>
/// "PG_SimpleModule", the pre-game dialog's goal for a level with no goals but its quote: the
/// quote's book, beating gently while the dialog is up.
/// </summary>
public class PG_SimpleController : DialogController
{
	public GameObject Book;

	private TweenSequence mBeat;

	/// Starts beating once the dialog it is in has come in.
	public void Play(DialogController parent)
	{
		ModuleParent = parent;
		Kill();
		Book.SetActive(true);
		mBeat = Tween.CreateSequence("PG_SimpleBeat", Book, null, parent.tInSpeed);
		mBeat.AddClip(Tween.ScaleTo(Vector3.one * 1.1f, 0.5f, EaseType.EaseInOutQuad).Loop(-1)).Play();
	}

	public void Kill()
	{
		if (mBeat != null)
			mBeat.ForceKill();
		mBeat = null;
	}
}
