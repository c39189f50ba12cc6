/*
 * A mine whose life is a countdown in seconds. The first hit it accepts starts a timer that
 * removes one life each second and shows the remaining count with a red flash and a sound. At
 * zero, Destroyed explodes once: it damages Destructibles in explosionRadius regardless of armor,
 * pushes other rigidbodies, destroys the mine and asks mineSpawner for another. A Player attack
 * that touches its trigger only records that attack, which the blast then credits.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class MineLife : Destructible
    {
        public SpriteRenderer spriteRenderer;

        public EffectParticle explosionEffect;
        public EffectLabel timerEffect;
        
        public Attack attack;

        public AudioClip timerClip;
        public AudioClip explosionClip;

        public AudioSource audioSource;

        private bool isTicking;

        public MineSpawner mineSpawner;

        private bool isDestroyed;

        public float explosionRadius = 10;

        public float force = 10;

        void OnEnable()
        {
            isTicking = false;
            // Each enable restores life to MaxLife, so the countdown starts from MaxLife seconds.
            this.Life = MaxLife;
        }

        public override bool TakeDamage(Attack attack, bool ignoreArmor = false, float addedDmg = 0)
        {
            // StartCoroutine runs StartTimer up to its first yield right away, so the first
            // TimerTick sets isTicking before this returns and later hits are refused.
            if (!isTicking)
            {
                StartCoroutine(StartTimer());
                // The attack's damage is never subtracted here; life falls only through the timer.
                // With MaxLife 3, a hit shows 2 at once, 1 a second later, and the mine explodes
                // at the next tick.
                RecentlyDamaged = true;
                lastAttacker = attack;

                if (Life <= 0)
                {
                    Destroyed(attack);
                }
                else
                {
                    DamageTaken(attack);
                    if (OnDamaged != null)
                    {
                        OnDamaged.Invoke(this);
                    }
                }
                return true;
            }
            return false;
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            Attack attack = collision.gameObject.GetComponent<Attack>();
            if (attack != null)
            {
                // Only Player attacks count, and RecentlyDamaged makes this fire at most once per
                // damageInterval.
                if (!RecentlyDamaged && attack.creature is Player)
                {
                    RecentlyDamaged = true;
                    DamageTaken(attack);
                    attack.creature.animator.SetTrigger("Attack");
                }
            }

        }

        public override void Destroyed(Attack attack)
        {
            if (!isDestroyed)
            {
                // Destroyed can be reached twice from one hit, first from TimerTick and then from
                // TakeDamage when life is already 0, so the flag makes the mine explode only once.
                isDestroyed = true;
                explosionEffect.StartEffect(cTransform.position, null, false);
                ExplosionForce();
                SoundManager.PlayRandomSfx(explosionClip);
                // Unity carries out Destroy at the end of the frame, so the spawner call below
                // still runs.
                Destroy(gameObject);
                if(mineSpawner != null)
                {
                    mineSpawner.InitiateMine();
                }
            }
        }

        public void ExplosionForce()
        {
            Collider2D[] colliders = Physics2D.OverlapCircleAll(cTransform.position, explosionRadius, LayerMask.GetMask("Player", "Creature", "Obstacle", "Object", "PlayerInteractionOnly"));

            for (int i = 0; i < colliders.Length; i++)
            {
                Destructible destructible = colliders[i].GetComponent<Destructible>();
                if (destructible != null)
                {
                    // With a recorded attacker, that attack is credited and the mine's own damage
                    // is added on top. For example, an attack of 5 plus a mine damage of 20 deals
                    // 25 to each target; otherwise the mine's attack alone is used.
                    if (lastAttacker != null)
                    {
                        ExplosionDamage(destructible, lastAttacker, attack.damage);
                    }
                    else
                    {
                        ExplosionDamage(destructible, attack);
                    }
                   
                }
                else
                {
                    Rigidbody2D body = colliders[i].GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        // The offset is not normalized, so farther bodies are pushed harder. At a
                        // distance of 3 with force 10 and mass 2, the impulse is 3 × 12 = 36.
                        body.AddForce((body.transform.position - cTransform.position) * (force + body.mass), ForceMode2D.Impulse);
                    }
                }
            }
        }

        private void ExplosionDamage(Destructible destructible, Attack attacker, float addedDmg = 0)
        {
            // Passing ignoreArmor as true bypasses the target's armor, cooldown and isDamageable
            // checks in the base TakeDamage.
            destructible.TakeDamage(attacker, true, addedDmg);
            Rigidbody2D body = destructible.GetComponent<Rigidbody2D>();
            if(body != null)
            {
                body.AddForce((destructible.cTransform.position - cTransform.position) * (force + body.mass), ForceMode2D.Impulse);
            }
        }

        protected override void DamageTaken(Attack attack)
        {
            if(attack.creature is Player)
            {
                lastAttacker = attack;
            }
        }

        public IEnumerator StartTimer()
        {
            // The loop ends once the object is inactive; destroying the mine also ends it.
            while (gameObject.activeSelf)
            {
                TimerTick(1);
                yield return new WaitForSeconds(1);
            }
        }

        void TimerTick(int secondsReduced)
        {
            Life -= secondsReduced;
            isTicking = true;
            if (Life <= 0)
            {
                Destroyed(attack);
            }
            else
            {
                DamageEffect();
            }
        }
        
        void DamageEffect()
        {
            timerEffect.StartEffect(this.Life.ToString(), cTransform.position, null, EffectColor.Red, 2f, Direction.Up);
            Sequence s = DOTween.Sequence();

            // The sprite turns red over 0.3 seconds, then back to white over 0.7 seconds.
            s.Insert(0, spriteRenderer.DOColor(Color.red, 0.3f)).Append(spriteRenderer.DOColor(Color.white, 0.7f)).SetEase(Ease.InSine);
            s.Play();
            audioSource.Play();
            
        }
    }
}
