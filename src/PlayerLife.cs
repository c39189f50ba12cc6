namespace SolveTec
{
    /// <summary>
    /// The player's life: hits knock the fish back, blink it and sound as for any creature; at
    /// zero the game is over and the fish stays in place.
    /// </summary>
    public class PlayerLife : CreatureLife
    {
        public delegate void PlayerLifeChanged(float life);
        public static event PlayerLifeChanged OnPlayerLifeChanged;

        /// <summary>
        /// Every change is announced, whether from a hit, a pickup or a level up.
        /// </summary>
        public override float Life
        {
            get { return base.Life; }
            set
            {
                base.Life = value;
                if (OnPlayerLifeChanged != null)
                {
                    OnPlayerLifeChanged(value);
                }
            }
        }

        /// <summary>
        /// Ends the game instead of removing the object.
        /// </summary>
        public override void Destroyed(Attack attack)
        {
            SoundManager.PlaySingle(destroyedSfx);
            if (OnDestroyed != null)
            {
                OnDestroyed.Invoke(this);
            }
            GameManager.State = GameState.GameOver;
        }
    }
}
