using UnityEngine;

public class RandomIntAnimationScript : StateMachineBehaviour {
	public float setAfterTime;
	public float setAfterTimeRange;
	public int startRange;
	public int randomRange;
	private float timer;
	private bool hasSet;
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger ("Random", 0);
		timer = setAfterTime + Random.Range (0f, setAfterTimeRange);
		hasSet = false;
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (!hasSet) {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				// The integer upper bound is exclusive, so values run from startRange to
				// startRange+randomRange-1. A randomRange of 0 yields startRange.
				animator.SetInteger ("Random", Random.Range (startRange, startRange + randomRange));
				hasSet = true;
			}
		}
	}
}
