/*
 * Drives one row of a passive-stat shop; the row is either a stackable stat or a three-level
 * ability. Each refresh loads the bought entries for statType from PlayerStats into statList and
 * updates the buy button and costs. It then updates either the ability panels or the icon and info
 * columns. Costs grow geometrically: each owned entry multiplies the start cost by multiplier. A
 * purchase first goes through the evolve check and then requires enough adapts. On success it
 * stores a new PassiveStat and raises OnPassiveAdded; when adapts are short it raises
 * OnInsufficientAdapts instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolveTec
{
    public class PassiveRowGUI : MonoBehaviour
    {
        public delegate void PassiveAdded();
        /// <summary>
        /// Raised at the end of a successful purchase, after the new stat has been stored, the row
        /// refreshed and the achievement updated.
        /// </summary>
        public static event PassiveAdded OnPassiveAdded;

        public delegate void InsufficientAdapts();
        /// <summary>
        /// Raised when the evolve check passed but available adapts are below the next adapt cost;
        /// AdaptPointsAvailable listens to it to shake its label.
        /// </summary>
        public static event InsufficientAdapts OnInsufficientAdapts;

        public Transform iconContainer;
        public GameObject iconPrefab;
        public GameObject cost;
        public Achievement achievement;
        public AudioClip onClickSound;
        public AudioClip onFailSound;
        public Player player;
        /// <summary>
        /// Key passed to PlayerStats.GetPassiveStats and GameSettings.HasAbility. UpdateInfoColumn
        /// recognises only Life, Attack, Speed, Size and Ability.
        /// </summary>
        public string statType;
        /// <summary>
        /// Once statList.Count reaches this limit, the cost is hidden and the buy button disabled.
        /// For ability rows, getAbility returns null past index 2 whatever this value is.
        /// </summary>
        public int maxCount = 5;
        public float startCost = 200;
        public float startEvolveCost = 1;
        /// <summary>
        /// Growth factor per owned entry; with startCost 200 and multiplier 1.5, adapt costs run
        /// 200, 300, 450, 675.
        /// </summary>
        public float multiplier = 1.5f;
        public TextMeshProUGUI nextPriceLabel;
        public TextMeshProUGUI nextEvolvePriceLabel;
        public TextMeshProUGUI infoText;
        public Button addButton;
        /// <summary>
        /// Reloaded at the start of every UpdateRow; the other methods read it, so it reflects
        /// PlayerStats only after UpdateRow has run.
        /// </summary>
        public List<PassiveStat> statList;
        [Header("Ability")]
        public bool isAbility = false;
        public Ability abilityLevel1;
        public Ability abilityLevel2;
        public Ability abilityLevel3;
        public Color defaultBackgroundColor;
        public Color unavailableColor;
        public Image backgroundImage;
        public Image icon;
        public Image border;
        public Image icon1;
        public Image icon2;
        public Image icon3;
        public GameObject lockedPanel;
        public GameObject unlockedPanel;
        private bool becameLocked;

        public TextMeshProUGUI nameText;

        private void Awake()
        {
            if (player == null)
            {
                // Falls back to the first Player in the scene; UpdateInfoColumn reads its
                // multipliers for Attack, Speed and Size.
                player = FindObjectOfType<Player>();
            }
        }

        private void OnEnable()
        {
            becameLocked = false;
            // The row is refreshed before subscribing, so it is correct as soon as it is enabled
            // even if no update event fires.
            UpdateRow();
            PlayerStats.OnPassiveStatUpdated += UpdateRow;
            if(isAbility)
            {
                SetAbilityIcons();
            }
        }

        private void OnDisable()
        {
            PlayerStats.OnPassiveStatUpdated -= UpdateRow;
        }

        public void UpdateRow()
        {
            // Must run first, because the button, ability and value columns all read statList.
            statList = PlayerStats.GetPassiveStats(statType);
            UpdateButtonsColumn();
           
            if (isAbility)
            {
                UpdateAbilityDisplay();
            }
            else
            {
                UpdateValuesColumn();
                UpdateInfoColumn();
            }
            
        }

        public void UpdateAbilityDisplay()
        {
            
            // Only abilities that GameSettings reports as owned show their details; the others
            // grey out the row.
            if(Singleton<GameSettings>.Instance.HasAbility(statType))
            {
                unlockedPanel.SetActive(true);
                lockedPanel.SetActive(false);
                border.color = defaultBackgroundColor;

                // getAbility(count) yields the next level to buy, so count 0 shows abilityLevel1.
                // At count 3 or more it returns null, and the name and info text keep what they
                // last showed.
                activateIcons(statList.Count);
                if(getAbility(statList.Count) != null)
                {
                    infoText.text = getAbility(statList.Count).detail;
                    nameText.text = getAbility(statList.Count).skillName;

                    if(statList.Count >= maxCount)
                    {
                        cost.SetActive(false);
                    }
                }
            }else
            {
                // This branch runs after UpdateButtonsColumn and overrides the interactable value
                // it set, so a locked ability can't be bought even below maxCount.
                unlockedPanel.SetActive(false);
                lockedPanel.SetActive(true);
                border.color = unavailableColor;
                backgroundImage.color = unavailableColor;
                addButton.interactable = false;
            }     
        }


        private void SetAbilityIcons()
        {
            icon1.sprite = abilityLevel1.sprite;
            icon2.sprite = abilityLevel2.sprite;
            icon3.sprite = abilityLevel3.sprite;
        }

        /// <summary>
        /// Colours the three level icons from the owned count: owned levels are white, the next
        /// level to buy is yellow and later levels get a faint dark tint. With count 1, icon1 is
        /// white, icon2 yellow and icon3 dark. With count 0, icon1 is yellow and the other two are
        /// dark.
        /// </summary>
        public void activateIcons(int numberOfIcons)
        {
            if(numberOfIcons > 0)
            {
                icon1.color = Color.white;
            }else
            {
                icon1.color = Color.yellow;  
            }
            if(numberOfIcons > 1)
            {
                icon2.color = Color.white;
            }
            else if(numberOfIcons > 0)
            {
                icon2.color = Color.yellow;
            }
            else
            {
                icon2.color = new Color32(0,0,0,50);
            }
            if(numberOfIcons > 2)
            {
                icon3.color = Color.white;
            }
            else if(numberOfIcons > 1)
            {
                icon3.color = Color.yellow;
            }
            else
            {
                icon3.color = new Color32(0,0,0,50);
            }  
        }

        public Ability getAbility(int level)
        {
            // Maps a zero-based index onto the three level fields; any other value, negatives
            // included, returns null.
            switch(level)
            {
                case 0: 
                    return abilityLevel1;
                case 1:
                    return abilityLevel2;
                case 2:
                    return abilityLevel3;
                default:
                    return null;
            }
        }

        public void UpdateButtonsColumn()
        {
            // Both costs grow from their own start value. With startEvolveCost 1 and multiplier
            // 1.5, evolve costs truncate to 1, 1, 2, 3.
            var nextCost = GetNextPassiveStatCost(startCost);
            var nextEvolveCost = GetNextPassiveStatCost(startEvolveCost);

            if (statList.Count >= maxCount)
            {
                cost.SetActive(false);
                addButton.interactable = false;
            }
            else
            {
                cost.SetActive(true);
                addButton.interactable = true;
                nextPriceLabel.text = string.Format("{0}", nextCost);
                nextEvolvePriceLabel.text = string.Format("{0}", nextEvolveCost);
            }
        }

        public void UpdateValuesColumn()
        {
            //Clear the icon objects
            foreach (Transform child in iconContainer)
                Destroy(child.gameObject);

            //Add an icon for each slot, dimming the ones not yet bought
            var count = statList.Count();
            // count is decremented before the test, so the first statList.Count icons stay bright.
            // For example, 2 owned with maxCount 5 gives 2 bright icons and 3 dimmed ones.
            for (var i = 0; i < maxCount; i++)
            {
                var currentIcon = Instantiate(iconPrefab, iconContainer);
                count--;
                if (count < 0)
                    currentIcon.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 0.5f);
            }
        }

        public void UpdateInfoColumn()
        {
            var count = statList.Count();
            var text = string.Empty;
            // Any statType not matched below leaves the info text empty.
            switch (statType)
            {
                case "Life":
                    // Life starts at 3, and each entry adds one.
                    text = string.Format("{0}: {1}", statType, 3 + count);
                    break;
                case "Attack":
                    text = string.Format("{0}: {1}", statType, 1 + (player.damageMultiplier * count));
                    break;
                case "Speed":
                    // Speed shows the bonus as a fraction of base movement speed in P2 format. For
                    // example, count 2, speedMultiplier 0.5 and base speed 5 give 0.2, shown as
                    // twenty percent with two decimals. The time bonus is count * timeMultiplier.
                    text = string.Format("{0}: {1:P2}\nTime: +{2}", statType,
                        (count * player.speedMultiplier / player.movementSpeed.GetBaseValue()),
                        count * player.timeMultiplier);
                    break;
                case "Size":
                    text = string.Format("{0}: {1}%", statType, (player.sizeMultiplier * count));
                    break;
                case "Ability":
                    text = string.Format("{0}: {1}%", statType, (count * 10));
                    break;
            }
            infoText.text = text;
        }

        public PassiveStat GetLastPassiveStat()
        {
            // Returns the entry with the highest adapt price, or the default value when the list
            // is empty. With a multiplier above 1, this is the most recently bought entry.
            return statList.OrderByDescending(x => x.price).FirstOrDefault();
        }

        /// <summary>
        /// Compounds startValue once per owned entry and truncates the result to int. The entries
        /// themselves are not read, so only statList.Count matters. For example, 2 owned with 200
        /// and 1.5 gives 200 × 1.5 × 1.5 = 450.
        /// </summary>
        public int GetNextPassiveStatCost(float startValue)
        {
            foreach (var stat in statList)
            {
                startValue = startValue * multiplier;
            }
        
            return (int)startValue;
            
        }

        public void AddButtonClick()
        {
            //Evolve Point is prioritized.
            if(Singleton<GameSettings>.Instance.ConsumeEvolves(GetNextPassiveStatCost(startEvolveCost)) || Singleton<GameSettings>.Instance.IsPurchased())
            {
                // Adapts are only compared here, not subtracted; the cost is recorded as the new
                // stat's price.
                if( PlayerStats.GetAvailableAdapts() >= GetNextPassiveStatCost(startCost))
                {
                    SoundManager.PlaySingle(onClickSound);
                    
                    PassiveStat passiveStat;
                    if(isAbility)
                    {
                        // The first ability bought becomes SecondaryAbility; later ability
                        // purchases leave it unchanged.
                        if(Singleton<GameSettings>.Instance.SecondaryAbility == string.Empty)
                        {
                             Singleton<GameSettings>.Instance.SecondaryAbility = statType;
                        }

                        passiveStat = new PassiveStat {type = statType, price = GetNextPassiveStatCost(startCost), evolvePrice = GetNextPassiveStatCost(startEvolveCost)};
                    }else
                    {
                        passiveStat = new PassiveStat { type = statType, price = GetNextPassiveStatCost(startCost),evolvePrice = GetNextPassiveStatCost(startEvolveCost) };
                    }
                    
                    // The stat is stored before UpdateRow, so the reloaded statList includes it,
                    // the next costs rise, and the achievement receives the new count.
                    PlayerStats.AddPassiveStat(passiveStat);
                    UpdateRow();

                    if (achievement && !achievement.IsCompleted())
                    {
                        achievement.UpdateAchievement(statList.Count, false);
                    }
                    
                    OnPassiveAdded?.Invoke();
                }
                else
                {
                    SoundManager.PlaySingle(onFailSound);
                    OnInsufficientAdapts?.Invoke();
                }
            }
        }

        public void RemoveButtonClick()
        {
            Debug.Log(GetLastPassiveStat());
            // Removes the highest-priced entry for this row and then refreshes the row.
            PlayerStats.RemovePassiveStat(GetLastPassiveStat());
            UpdateRow();
        }
    }
}
