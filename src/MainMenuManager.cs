/*
 * Calls the inherited OnAwake from Awake and adds no behaviour of its own.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MenuManagerBase
{
    private void Awake()
    {
        OnAwake();
    }
    
}
