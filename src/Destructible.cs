/*
 * Base class for anything with life that attacks can hurt. TakeDamage checks a cooldown,
 * isDamageable and whether the armor and attack types overlap, then subtracts the damage. A lethal
 * hit goes to Destroyed; otherwise the subclass's DamageTaken runs and OnDamaged is raised.
 * Setting RecentlyDamaged starts a timer that clears it after damageInterval, which is the
 * cooldown; enabling or disabling the object resets it. Destroyed plays a sound, raises
 * OnDestroyed, and then destroys or deactivates the object depending on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SolveTec
{

    [Serializable]
    public class AttackedEvent : UnityEvent<Attack>
    {
        
    }

    [Serializable]
    public class DestructEvent : UnityEvent<Destructible>
    {

    }

    [RequireComponent(typeof(Collider2D))]
    public abstract class Destructible : MonoBehaviour
    {
        [HideInInspector]
        public Transform cTransform;

        public AttackedEvent OnAttacked;
        public DestructEvent OnDestroyed;
        public DestructEvent OnDamaged;

        public bool ignoreSize;

        public bool destroy = true;

        public bool isDamageable = true;

        [SerializeField]
        protected float life;

        [SerializeField]
        private float maxLife;

        public float damageInterval = 0.2f;
        /// <summary>
        /// A hit lands only if armorType shares at least one flag bit with the attack's type.
        /// </summary>
        [EnumFlag]
        public DamageType armorType;
        
        public AudioClip destroyedSfx;
        public AudioClip damagedSfx;

        public Attack lastAttacker;

        private bool recentlyDamaged;

        private void Awake()
        {
            cTransform = GetComponent<Transform>();
        }

        private void OnEnable()
        {
            RecentlyDamaged = false;
        }

        protected abstract void DamageTaken(Attack attack);

        public virtual float Life
        {
            get { return life; }
            set
            {
                life = value;
            }
        }

        public float MaxLife
        {
            get { return maxLife; }
            set
            {
                maxLife = value;
            }
        }

        public bool RecentlyDamaged
        {
            get { return recentlyDamaged; }
            set
            {
                recentlyDamaged = value;
                // A coroutine cannot start on an inactive object, so the flag is then left set
                // without a timer until OnEnable or OnDisable resets it.
                if (recentlyDamaged && gameObject.activeInHierarchy)
                {
                    StartCoroutine(onDamageRoutine());
                }
            }
        }

        void OnDisable()
        {
            // Disabling stops the clearing coroutine, so the field is cleared here instead.
            recentlyDamaged = false;
        }

        protected virtual IEnumerator onDamageRoutine()
        {
            yield return new WaitForSeconds(damageInterval);
            recentlyDamaged = false;
        }

        public virtual bool TakeDamage(Attack attack, bool ignoreArmor = false, float addedDmg = 0)
        {
            // && binds tighter than ||, so ignoreArmor alone passes and skips the cooldown and
            // isDamageable as well. Example: armor 0b01 against attack type 0b10 shares no bit and
            // returns false unless ignoreArmor is true.
            if (!RecentlyDamaged && isDamageable && (armorType & attack.attackType) != 0 || ignoreArmor)
            {
                RecentlyDamaged = true;

                Life -= attack.damage + addedDmg;
                
                lastAttacker = attack;

                // On a lethal hit, DamageTaken and OnDamaged do not run; only the destruction path
                // does.
                if (Life <= 0)
                {
                    Destroyed(attack);
                }
                else
                {
                    DamageTaken(attack);
                    if(OnDamaged != null)
                    {
                        OnDamaged.Invoke(this);
                    }
                }
                return true;
            }
            return false;
        }

        public virtual void Destroyed(Attack attack)
        {
            SoundManager.PlaySingle(destroyedSfx);
            if (OnDestroyed != null)
            {
                OnDestroyed.Invoke(this);
            }
            // With destroy off, the object is only deactivated, so it can be enabled again later.
            if (destroy)
            {
                Destroy(gameObject);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
