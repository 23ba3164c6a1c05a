/*
 * Pools particle systems by effect name and drives their timed playback through singly linked
 * lists of player and attractor records. A system is loaded from Resources under Game/FX the first
 * time its name is asked for, parented to one root object, and reused once it is returned. Update
 * advances each active player's clock, starts its system after the delay, and pulls live particles
 * toward an attractor with the same id. Once a system has run for at least a second past its delay
 * and has no particles left, Update stops it, pools it, fires its callback and recycles the
 * record. Initialize must run before any pool lookup, because it creates the dictionary and the
 * parent object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ParticleSystemManager
{
	private static ParticleSystemManager	s_Instance;

    /// <summary>
    /// Seconds a player must run past its delay before having zero particles counts as finished, so
    /// a system that has not emitted yet is not reclaimed at once.
    /// </summary>
    private const float k_MinParticleSystemAliveTime = 1.0f;

    public static ParticleSystemManager Instance
    {
        get
        {
            // Creates the single instance on first access; Initialize still has to be called
            // separately before use.
            if (s_Instance == null)
            {
                s_Instance = new ParticleSystemManager();
            }

            return s_Instance;
        }
    }
	
    public const int NO_ID = 9999;

    public bool ReadyToGuess = true;

	/// <summary>
	/// Idle systems keyed by prefab name; ReturnParticleSystem finds the list through the
	/// instance's GameObject name, so that name must equal the key.
	/// </summary>
	private Dictionary<string, List<ParticleSystem>>	mParticleSystems;

	/// <summary>
	/// Heads of lists chained through mNext; the inactive lists are free lists fed by ReturnPlayer
	/// and drained by GetInactivePlayer.
	/// </summary>
	private ParticlePlayer mActivePlayers;
	private ParticlePlayer mInActivePlayers;

    private ParticleAttractor mActiveAttractors;
    private ParticleAttractor mInActiveAttractors;

    private Transform mParentObject;

    public void Initialize()
    {
        GameObject go = new GameObject("Particles");
        mParentObject = go.transform;

        mParticleSystems = new Dictionary<string, List<ParticleSystem>>();
    }

    public void Update()
    {
        // prev equals player only while the walk is at the head, and the removal branch relies on
        // that equality to tell a head removal from an unlink further down.
        ParticlePlayer prev = mActivePlayers;
        ParticlePlayer player = mActivePlayers;

        while (player != null)
        {
            // Elapsed time includes the delay, so time since start is mETime minus mDelay.
            player.mETime += Time.deltaTime;

            if (player.mETime >= player.mDelay && !player.mStarted)
            {
                player.mStarted = true;
                player.mParticleSystem.Play();
            }

            // Example: with mDelay 0.5 the system stays at least until mETime reaches 1.5, even if
            // it has no particles, and is reclaimed on the first frame after that with
            // particleCount 0.
            if ((player.mETime - player.mDelay >= k_MinParticleSystemAliveTime) && (player.mParticleSystem.particleCount == 0))
            {
                player.mParticleSystem.Stop();
                ReturnParticleSystem(player.mParticleSystem);
                player.mParticleSystem = null;

                if(player.mDelegate != null)
                {
                    // The callback runs after the system is back in the pool; clearing it keeps a
                    // recycled record from firing it again.
                    player.mDelegate(player.mDelegateArg);
                    player.mDelegate =null;
                }

                // Removing the head sets prev and player both to the new head, so the prev ==
                // player test still marks the head on the next pass.
                if (prev == player)
                {
                    mActivePlayers = player.mNext;
                    ReturnPlayer(player);
                    player = mActivePlayers;
                    prev = mActivePlayers;
                }
                else
                {
                    // prev stays put and its new successor is examined next, so no node is
                    // skipped.
                    prev.mNext = player.mNext;
                    ReturnPlayer(player);
                    player = prev.mNext;
                }
            }
            else
            {
                if (player.mStarted)
                {
                    // Attractors are matched by id with a linear search on every frame for every
                    // started player.
                    ParticleAttractor attractor = GetAttractor(player.mId);
                    if (attractor != null)
                    {
                        ApplyAttractor(player.mParticleSystem, attractor);

                        ParticleSystem[] pSystems = player.mParticleSystem.gameObject.GetComponentsInChildren<ParticleSystem>();
                        for (int i = 0; i < pSystems.Length; ++i)
                        {
                            // the root emitter is among its children here: it was pulled above
                            if (pSystems[i] != player.mParticleSystem)
                            {
                                ApplyAttractor(pSystems[i], attractor);
                            }
                        }
                    }
                }

                prev = player;
                player = player.mNext;
            }
        }
    }

    private void ApplyAttractor(ParticleSystem emitter, ParticleAttractor attractor)
    {
        // The attractor's world position is converted into the emitter transform's local space
        // before offsets are taken.
        Vector3 pos = emitter.transform.InverseTransformPoint(attractor.mPos);

        int count = emitter.particleCount;
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[count];
        emitter.GetParticles(particles);

        for (int i = 0; i < count; ++i)
        {
            // t is the particle's normalized age, 0 at birth and 1 at death; e.g. startLifetime 2
            // with 0.5 remaining gives t 0.75.
            float t = (particles[i].startLifetime - particles[i].lifetime) / particles[i].startLifetime;

            if (t >= attractor.mDelay)
            {
                Vector3 dir = pos - particles[i].position;
                // With the defaults (delay 0.5, inverse 2, strength 1), t 0.75 gives factor 1 -
                // 0.25 * 2 = 0.5, so the particle moves half its offset this frame; the pull fades
                // to zero at t 1 and is not scaled by frame time.
                particles[i].position += (dir * attractor.mStrength * (1 - (t - attractor.mDelay) * attractor.mInvDelay));
            }
        }

        emitter.SetParticles(particles, count);
    }

    private class ParticlePlayer
    {
        public ParticleSystem               mParticleSystem;
        public ParticleFinishedDelegate     mDelegate;
        public float                        mETime;
        public float                        mDelay;
        public ParticlePlayer               mNext;
        public int                          mId;
		public TileAction					mDelegateArg;
        public bool                         mStarted;
    }

    /// <summary>
    /// The default mInvDelay of 2 equals 1 / (1 - 0.5), which makes the pull factor fall from 1 at
    /// t = mDelay to 0 at t = 1.
    /// </summary>
    private class ParticleAttractor
    {
        public Vector3 mPos = Vector3.zero;
        public float mStrength = 1.0f;
        public float mDelay = 0.5f;
        public float mInvDelay = 2.0f;
        public int mId;
        public ParticleAttractor mNext;
    }

    /// <summary>
    /// Returns null for an empty name or a missing prefab; an empty pool list is still created for
    /// the name.
    /// </summary>
    private ParticleSystem GetParticleSystem(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            if (!mParticleSystems.ContainsKey(name))
            {
                mParticleSystems.Add(name, new List<ParticleSystem>());
            }

            List<ParticleSystem> sys = mParticleSystems[name];

            if (sys.Count > 0)
            {
                ParticleSystem ps = sys[0];
                sys.Remove(ps);
                return ps;
            }
            else
            {
                StringBuilder sb = StringUtils.GetStringBuilder();
                sb.Append("Game/FX/");
                sb.Append(name);

                GameObject obj = Resources.Load<GameObject>(sb.ToString());
                if (obj != null)
                {
                    GameObject replacement = MonoBehaviour.Instantiate(obj);

                    replacement.transform.parent = mParentObject;
                    // Renaming drops the suffix Unity adds to clones, so ReturnParticleSystem
                    // finds this name's list.
                    replacement.name = obj.name;

                    ParticleSystem result = replacement.GetComponent<ParticleSystem>();
                    result.GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";

                    // The results include the root itself; any child without a renderer is
                    // skipped.
                    ParticleSystem[] subPSystems = replacement.GetComponentsInChildren<ParticleSystem>();
                    for (int i = 0; i < subPSystems.Length; ++i)
                    {
                        if (subPSystems[i].GetComponent<Renderer>() != null)
                        {
                            subPSystems[i].GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";
                        }
                    }

                    return result;
                }
            }
        }

        return null;
    }

    private void ReturnParticleSystem(ParticleSystem particleSystem)
    {
        // The system must carry a name that is already a key, otherwise the dictionary indexer
        // throws KeyNotFoundException.
        mParticleSystems[particleSystem.name].Add(particleSystem);
    }

    private ParticlePlayer GetInactivePlayer()
    {
        // The free list grows on demand, and a recycled record keeps its old field values, so
        // callers must set every field.
        if (mInActivePlayers == null)
        {
            mInActivePlayers = new ParticlePlayer();
            mInActivePlayers.mNext = null;
        }

        ParticlePlayer rval = mInActivePlayers;
        mInActivePlayers = mInActivePlayers.mNext;
        return rval;
    }

    private void ReturnPlayer(ParticlePlayer player)
    {
        player.mNext = mInActivePlayers;
        mInActivePlayers = player;
    }

    private ParticleAttractor GetInactiveAttractor()
    {
        if (mInActiveAttractors == null)
        {
            mInActiveAttractors = new ParticleAttractor();
            mInActiveAttractors.mNext = null;
        }

        ParticleAttractor rval = mInActiveAttractors;
        mInActiveAttractors = mInActiveAttractors.mNext;
        return rval;
    }

    private void ReturnAttractor(ParticleAttractor attractor)
    {
        attractor.mNext = mInActiveAttractors;
        mInActiveAttractors = attractor;
    }

    /// <summary>
    /// Returns the first active attractor with the id, or null.
    /// </summary>
    private ParticleAttractor GetAttractor(int id)
    {
        ParticleAttractor att = mActiveAttractors;
        while (att != null)
        {
            if (att.mId == id)
            {
                return att;
            }
            att = att.mNext;
        }

        return null;
    }
}
