using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

namespace SolveTec
{
    public enum EffectColor
    {
        White,
        Green,
        Yellow,
        Red,
    }

    /// <summary>
    /// Effec class with a direction, label componnets and colors
    /// </summary>
    public class EffectLabel : Effect
    {
        public SpriteRenderer spriteRenderer;
        public TextMeshPro label;
        public void StartEffect(string value, Vector3 effectPosition, Sprite sprite = null, EffectColor color = EffectColor.White, float size = 2f, Direction direction = Direction.Up)
        {
            GameObject curr = GetPool().GetPooledObject();
            // The pool may return null, and then no label is shown.
            if (curr == null)
            {
                return;
            }
            curr.transform.position = effectPosition;
            curr.SetActive(true);

            EffectLabel iEffect = curr.GetComponent<EffectLabel>();
            iEffect.label.text = value;
            iEffect.label.color = GetColor(color);
            // If sprite is null, place sprite as empty
            iEffect.spriteRenderer.sprite = sprite;

            // Temporary floats
            float tempTimer = displayDuration / 4;
            // Grows 10 percent past the target size before shrinking away.
            float tempSize = size * 1.1f;

            Sequence tween = DOTween.Sequence();
            tween.Insert(0f, curr.transform.DOScale(size, tempTimer));
            tween.Insert(0f, iEffect.label.DOFade(1, tempTimer));
            tween.Insert(0f, curr.transform.DOMove(GetDirectionVector(effectPosition, direction, 10f), displayDuration));
            // Times of 1 and 2 seconds are fixed, so they fit a duration near the 2 used by
            // callers.
            tween.Insert(1f, curr.transform.DOScale(tempSize, tempTimer * 2));
            tween.Insert(2, curr.transform.DOScale(0, tempTimer));
            tween.Insert(2, iEffect.label.DOFade(0, tempTimer));
            tween.SetEase(Ease.OutFlash);
            tween.Play();
        }

        /// <summary>
        /// Get a vector depending on given position and direction, adds a little bit of randomness for fun
        /// </summary>
        /// <param name="effectPosition">Starting position</param>
        /// <param name="direction">Given direction</param>
        /// <param name="range">normalized range of height</param>
        /// <returns>Vector3 for tweening</returns>
        public Vector3 GetDirectionVector(Vector3 effectPosition, Direction direction, float range)
        {
            switch (direction)
            {
                case Direction.Up:
                    // Random spread within range sideways, and up to range in the chosen
                    // direction.
                    return new Vector3(effectPosition.x + Random.Range(range * -1, range), effectPosition.y + Random.Range(0, range));
                case Direction.Down:
                    return new Vector3(effectPosition.x + Random.Range(range * -1, range), effectPosition.y + Random.Range(range * -1, 0));
                case Direction.Right:
                    return new Vector3(effectPosition.x + Random.Range(0, range), effectPosition.y + Random.Range(range * -1, range));
                case Direction.Left:
                    return new Vector3(effectPosition.x + Random.Range(range * -1, 0), effectPosition.y + Random.Range(range * -1, range));
            }

            // Fallback for any other direction: random sideways spread, always exactly range up.
            return new Vector3(effectPosition.x + Random.Range(range * -1, range), effectPosition.y + range);
        }

        /// <summary>
        /// Simple enum to color matching system
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private Color GetColor(EffectColor color)
        {
            switch(color)
            {
                case EffectColor.White:
                    return Color.white;
                case EffectColor.Green:
                    return Color.green;
                case EffectColor.Yellow:
                    return Color.yellow;
                case EffectColor.Red:
                    return Color.red;
                default:
                    return Color.white;
            }
        }
    }
}
