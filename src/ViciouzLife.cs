/*
 * Boss health where each accepted hit removes exactly one life, whatever the attack's strength.
 * Fatal hits fire OnDestroyed once; other hits start the damage cooldown, blink and OnDamaged.
 */
using UnityEngine;
using DamageEffect;

namespace SolveTec
{
	public class ViciouzLife : Destructible {

		public DamageEffectScript damageEffect;
		public bool isDestroyed;

		protected override void DamageTaken (Attack attack)
		{
			// This override only raises OnDamaged with this component.
			if(OnDamaged != null)
			{
				OnDamaged.Invoke(this);
			}
		}

		public override bool TakeDamage (Attack attack, bool ignoreArmor = false, float addedDmg = 0)
		{
			// Because of operator precedence, ignoreArmor skips every other check, including the
			// recent-damage cooldown.
			if(!this.RecentlyDamaged && this.isDamageable && (this.armorType & attack.attackType) != 0 || ignoreArmor)
			{
				Life -= 1;
				if (Life <= 0f)
				{
					// isDestroyed keeps OnDestroyed and the destroyed sound to a single time, even
					// if more hits arrive.
					if(!isDestroyed)
					{
						isDestroyed = true;
						SoundManager.PlayRandomSfx(destroyedSfx);

						if (this.OnDestroyed != null)
						{
							this.OnDestroyed.Invoke(this);
						}
					}
				}
				else
				{
					this.RecentlyDamaged = true;
					this.lastAttacker = attack;
					this.DamageTaken(attack);
					SoundManager.PlayRandomSfx(damagedSfx);
					
					if(damageEffect != null)
					{
						this.damageEffect.Blink(0, this.damageInterval);
					}
				}
				return true;
			}
			return false;
		}

		public override void Destroyed (Attack attack)
		{
			// Forces a one-life hit through ignoreArmor, so it does not always destroy the boss.
			this.TakeDamage(attack, true);
		}
	}
}
