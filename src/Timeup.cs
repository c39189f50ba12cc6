/*
 * Adds the pickup's value to the level's time through LevelManager.
 */
using DG.Tweening;
using UnityEngine;

namespace SolveTec
{
    public class Timeup : Powerup {

        public override void GetPower(Player player)
        {
            LevelManager.Instance.AddTime(value);
        }
    }
}
