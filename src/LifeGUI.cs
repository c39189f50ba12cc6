/*
 * Shows the player's life as a row of heart objects. Hearts are created up to the player's maximum
 * life, and one per life point is switched on whenever life changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SolveTec
{
    public class LifeGUI : MonoBehaviour
    {

        private PlayerLife playerLife;
        public GameObject heart;
        public List<GameObject> hearts;

        // Use this for initialization
        void Start()
        {
            playerLife = (PlayerLife)FindObjectOfType(typeof (PlayerLife));
            InitLife();
        }

        void OnEnable()
        {
            PlayerLife.OnPlayerLifeChanged += UpdateLife;
            Player.OnPassivesLoaded += InitLife;
        }

        void OnDisable()
        {
            PlayerLife.OnPlayerLifeChanged -= UpdateLife;
            Player.OnPassivesLoaded -= InitLife;
        
        }

        public void InitLife() {
            if (playerLife != null) {

                // Only adds hearts from the current count up to MaxLife and never removes any, so
                // it can run again after passives load. When OnEnable runs before Start,
                // playerLife is still null and this does nothing.
                for (int i = hearts.Count; i < playerLife.MaxLife; i++) {
                
                    var newHeart = Instantiate(heart, transform);
                    hearts.Add(newHeart);
                    
                }
            }
        }

    

        public void UpdateLife(float currentLife)
        {
            // Each heart uses up one point. With 2.5 life and four hearts, the checks see 2.5,
            // 1.5, 0.5 and -0.5, so three hearts show.
            foreach (var heart in hearts) {
                if (currentLife <= 0)
                {
                    heart.SetActive(false);
                }
                else { 
                heart.SetActive(true);
                }
                currentLife--; 
            }
        }
    }
}
