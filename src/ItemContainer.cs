/*
 * Spawns every prefab in items at a destroyed object's position and tweens each over one second to
 * that spot or, with useRandomPosition, to a random offset, playing the drop clip once per item.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SolveTec {
    public class ItemContainer : MonoBehaviour {
        public List<GameObject> items;
        public AudioClip dropClip;

        public bool useRandomPosition = false;
        public float randomRange = 3f;

        public void DropItems(Destructible destroyedObject) {
            foreach (var item in items) {
                Vector3 randomPos;
                if (useRandomPosition) {
                    // Each axis is offset by a float in [-randomRange, randomRange], so 3 allows
                    // up to 3 units either way; the two-argument Vector3 sets the target z to 0.
                    randomPos = new Vector3(destroyedObject.cTransform.position.x + Random.Range(randomRange * -1, randomRange),
                    destroyedObject.cTransform.position.y + Random.Range(randomRange * -1, randomRange));
                }
                else {
                    randomPos = destroyedObject.cTransform.position;
                }

                var go = Instantiate(item, destroyedObject.cTransform.position, Quaternion.identity);
                go.transform.DOMove(randomPos, 1f);

                SoundManager.PlayRandomSfx(dropClip);
            }
        }
    }
}
