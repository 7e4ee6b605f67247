/*
 * Ends an effect once every child particle system, animator and audio source has finished. It then
 * returns the effect to its pool, destroys it or deactivates it. Play initialises if needed,
 * activates the object and starts the particles.
 */
using UnityEngine;

public class OneShotEffectScript : MonoBehaviour
{
	public bool waitForAudio;
	public bool destroyOnFinish;
	[HideInInspector]
	public ObjectPoolScript fromPool;
	
	private ParticleSystem[] particleSystems;
	private Animator[] animators;
	private AudioSource[] audioSources;
	private bool initialised;

	private void Start()
	{
		Init ();
	}

	private void Init()
	{
		// Passing true includes inactive children.
		particleSystems = GetComponentsInChildren<ParticleSystem> (true);
		animators = GetComponentsInChildren<Animator> (true);
		audioSources = GetComponentsInChildren<AudioSource> (true);
		initialised = true;
	}

	private void Update()
	{
		bool finishedAnimating = true;

		foreach (ParticleSystem particles in particleSystems) {
			if(particles != null && particles.IsAlive()) {
				finishedAnimating = false;
			}
		}

		foreach (Animator anim in animators) {
			// An animator counts as done once layer 0 reaches normalised time 1 and is not in a
			// transition.
			if(!(anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) ||
			   anim.IsInTransition(0)) {
				finishedAnimating = false;
			}
		}

		foreach (AudioSource audio in audioSources) {
			if(audio.isPlaying) {
				finishedAnimating = false;
			}
		}

		if(finishedAnimating) {
			// A pool owner takes priority over destroyOnFinish; with no such components at all,
			// the effect ends on its first Update.
			if(fromPool != null)
				fromPool.ReleaseObject(gameObject);
			else if(destroyOnFinish)
				Destroy(gameObject);
			else
				gameObject.SetActive(false);
		}
	}

	public void Play()
	{
		// Play may come before Start, which runs only once the object is active, so it initialises
		// here.
		if (!initialised)
						Init ();

		gameObject.SetActive (true);
		foreach (ParticleSystem particles in particleSystems) {
			particles.Play ();
		}
	}
}
