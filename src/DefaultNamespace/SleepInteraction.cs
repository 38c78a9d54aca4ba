/*
 * Ends the day when the child button is clicked and the player is free. It marks the player busy,
 * plays the day-end sound, starts the fade to black and asks GameManager to advance the day.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class SleepInteraction : MonoBehaviour
    {
        private void Start()
        {
            button = GetComponentInChildren<Button>();
            button.onClick.AddListener(Sleep);
        }
        
        private Button button;

        private void Sleep()
        {
            if(GameManager.instance.isPlayerBusy)
            {
                return;
            }
            
            GameManager.instance.MakePlayerBusy();
            
            AudioManager.instance.PlayDayEndSound();
            FadeManager.instance.FadeToBlack();
            
            // The fade is only started, not awaited, before the day changes.
            GameManager.instance.GoToNextDay();
        }
    }
}
