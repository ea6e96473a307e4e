/*
 * Animator state behaviour: on entering the state it asks the Tile on the animated object to play
 * a Spine effect, and on leaving it destroys that effect. Objects without a Tile get no effect.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field {

	public class PlayEffectForTileAnimation : StateMachineBehaviour {
		public GameObject prefab;
		public bool       onTop;

		private SkeletonAnimation effectOrNull;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			var tile = animator.gameObject.GetComponent<Tile>();
			if (tile) {
				effectOrNull = tile.PlaySpineEffect(prefab, false, onTop);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			if (effectOrNull) {
				Object.Destroy(effectOrNull.gameObject);
				effectOrNull = null;
			}
		}
	}
}
