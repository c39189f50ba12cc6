/*
 * Chooses between two panels on enable, using the GameSettings counter SamSamsGrace. Below 3 it
 * shows the indicator panel with its hearts. At 3 or more it shows the second-chance panel
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;


namespace SolveTec
{
    public class ShowSecondChance :MonoBehaviour
    {
        public GameObject secondChancePanel;
        public GameObject indicatorPanel;
        public List<GameObject> indicatorHearts;

        private void OnEnable() 
        {
            if(Singleton<GameSettings>.Instance.SamSamsGrace < 3)
            {
                InitIndicatorPanel();
            }else
            {
                InitSecondChancePanel();
            }
        }

        public void InitIndicatorPanel()
        {
            indicatorPanel.SetActive(true);
            secondChancePanel.SetActive(false);
            int count = 0;
            foreach(GameObject heart in indicatorHearts)
            {
                // Hearts at indexes up to and including SamSamsGrace are shown, so one more heart
                // than the counter's value lights up. For example, a value of 1 shows the first
                // two hearts and hides the rest.
                if(count <= Singleton<GameSettings>.Instance.SamSamsGrace)
                {
                    heart.SetActive(true);
                }
                else
                {
                    heart.SetActive(false);
                }
                count+= 1;
            }
        }
        public void InitSecondChancePanel()
        {
            indicatorPanel.SetActive(false);
            secondChancePanel.SetActive(true);
        }
    }
}
