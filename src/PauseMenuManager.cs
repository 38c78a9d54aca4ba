/*
 * Toggles a pause menu with Escape. Pausing shows the canvas, freezes game time and frees the
 * cursor. Continuing hides the canvas, restores time, hides and locks the cursor, and resets the
 * menu to its main screen. The isGamePaused flag decides which of the two paths Escape takes.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenuManager : MenuManagerBase
{
    private Canvas canvas;
    
    private bool isGamePaused;

    private void Awake()
    {
        canvas= GetComponent<Canvas>();   
        // Play starts with the cursor hidden and locked, the same state that continuing restores.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        OnAwake();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isGamePaused)
            {
                OnContinueButton();
            }
            else
            {
                PauseGame();
            }
        }
    }

    #region BUTTONS
   
    protected override void OnContinueButton()
    {
        isGamePaused = false;
        canvas.enabled = false;
        Time.timeScale = 1; 
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // Resets the sub-screens so the next pause opens on the main screen, not on settings or
        // credits.
        mainScreen.SetActive(true);
        settingsScreen.SetActive(false);
        creditsScreen.SetActive(false);
    }
    #endregion

    private void PauseGame()
    {
        isGamePaused = true;
        canvas.enabled = true;
        // A time scale of zero stops scaled time until continuing sets it back to 1.
        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
