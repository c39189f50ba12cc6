using UnityEngine;
using TMPro;
using DoozyUI;
using UnityEngine.UI;
using SolveTec;

namespace SolveTec
{
    /// <summary>
    /// Shows the level key as the quest header. It also writes a time value straight into the timer
    /// text, using the float's default string form.
    /// </summary>
    public class QuestHeaderGUI : MonoBehaviour {

        public TextMeshProUGUI headerText;
        public TextMeshProUGUI timerText;

        
        // Use this for initialization
        void Start () {
            
            if(headerText.text != null)
            {
                headerText.text = LevelManager.Instance.level.levelKey;
               
            }
            else
            {
                Debug.Log("Quest Header is null");
            }
        }
        
        public void UpdateTime(float time)
        {
            timerText.text = time.ToString();
        }

    }
}
