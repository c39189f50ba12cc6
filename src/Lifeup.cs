/*
 * Adds value to the player's life and caps it at MaxLife: life 8, value 5 and max 10 give 10.
 */
using DG.Tweening;
using UnityEngine;

namespace SolveTec
{
    public class Lifeup : Powerup {

        public override void GetPower(Player player)
        {
            var lifeUp = player.playerLife.Life + value;
            if (lifeUp >= player.playerLife.MaxLife) {
                player.playerLife.Life = player.playerLife.MaxLife;
            }
            else {
                player.playerLife.Life = lifeUp;
            }
        }
    }
}
