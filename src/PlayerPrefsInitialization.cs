/*
 * Saves the player's position, state, daily activity flags, stats, day count, work pay and camera
 * ID to PlayerPrefs, and restores most of them after either of two named scenes unloads. Awake
 * keeps one static instance, writes default settings on the first run and registers a single
 * sceneUnloaded listener that calls LoadData. SaveData and LoadData both read and write through
 * the PlayerStateManager and GameManager singletons. If SaveData has not run, LoadData reads
 * PlayerPrefs defaults of zero. LoadData waits several frames, then applies the stored values,
 * sending happiness, money and energy through the GameManager's increase and decrease methods.
 */
using System;
using Cinemachine;
using Cysharp.Threading.Tasks;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PlayerPrefsInitialization : MonoBehaviour
{
   [Header("GameCamera")] [SerializeField] private CinemachineVirtualCamera gameCamera;

   /// <summary>
   /// PlayerPrefs keys. SaveData and LoadData look up each value by the same key, so renaming one
   /// leaves values already stored under the old key unread.
   /// </summary>
   private static string PlayerPositionX = "PlayerPositionX";
   private static string PlayerPositionY = "PlayerPositionY";
   private static string PlayerPositionZ = "PlayerPositionZ";
   private static string State = "State";

   private static string IsPlayedGames = "IsPlayedGames";
   private static string IsWorked = "IsWorked";
   private static string IsDrankEnergy = "IsDrankEnergy";
   private static string IsReadBook = "IsReadBook";
   private static string IsPetKitten = "IsPetKitten";
   private static string Happiness = "Happiness";
   private static string Money = "Money";
   private static string Energy = "Energy";
   private static string DayCount = "DayCount";
   private static string WorkMoneyAmount = "WorkMoneyAmount";
   
   private static string CameraID = "CameraID";
   
   /// <summary>
   /// Static so that a later Awake can unsubscribe the delegate an earlier instance registered.
   /// </summary>
   private static UnityAction<Scene> sceneUnloadedListener;

   public static PlayerPrefsInitialization instance;
   private void Awake()
   {
      if (instance == null)
      {
         instance = this;
      }
      else
      {
         // Destroy(this) removes only this component, and the rest of Awake still runs for the
         // duplicate.
         Destroy(this);
      }
      
      // GetInt returns 0 for a missing key, so these defaults are written only once and never
      // overwrite settings the player changed.
      if (PlayerPrefs.GetInt("isGameOpened") == 0)
      {
         PlayerPrefs.SetInt("isGameOpened", 1);
         PlayerPrefs.SetFloat("Sensitivity",0.5f);
         PlayerPrefs.SetFloat("MasterVolume",1);
         PlayerPrefs.SetFloat("SFXVolume",1);
         PlayerPrefs.SetFloat("MusicVolume",1);
      }

      // Only the unloading of these two scenes triggers a restore; all other scenes are ignored.
      // The listener of an earlier load is removed first, so the restore runs once however often
      // the scene loads.
      SceneManager.sceneUnloaded -= sceneUnloadedListener;
      sceneUnloadedListener = unloadedScene =>
      {
         switch (unloadedScene.name)
         {
            case "Space Invaders":
            case "level":
               LoadData();
               break;
         }
      };
      SceneManager.sceneUnloaded += sceneUnloadedListener;
   }
   /// <summary>
   /// Bools are stored as 1 or 0 through BoolToInt.
   /// </summary>
   public void SaveData()
   {
      PlayerPrefs.SetFloat(PlayerPositionX,PlayerStateManager.instance.transform.position.x);
      PlayerPrefs.SetFloat(PlayerPositionY,PlayerStateManager.instance.transform.position.y);
      PlayerPrefs.SetFloat(PlayerPositionZ,PlayerStateManager.instance.transform.position.z);
      PlayerPrefs.SetInt(State,(int)PlayerStateManager.instance.playerState);

      PlayerPrefs.SetInt(IsPlayedGames,BoolToInt(GameManager.instance.isPlayedGamesToday));
      PlayerPrefs.SetInt(IsWorked,BoolToInt(GameManager.instance.isWorkedToday));
      PlayerPrefs.SetInt(IsDrankEnergy,BoolToInt(GameManager.instance.isDrankEnergyToday));
      PlayerPrefs.SetInt(IsReadBook,BoolToInt(GameManager.instance.didReadBookToday));
      PlayerPrefs.SetInt(IsPetKitten,BoolToInt(GameManager.instance.didPetKittenToday));
      PlayerPrefs.SetInt(Happiness,GameManager.instance.happinessAmount);
      PlayerPrefs.SetInt(Money,GameManager.instance.moneyAmount);
      PlayerPrefs.SetInt(Energy,GameManager.instance.energyAmount);
      PlayerPrefs.SetInt(DayCount,GameManager.instance.dayCounter);
      PlayerPrefs.SetInt(WorkMoneyAmount,GameManager.instance.workMoneyAmount);
      
      PlayerPrefs.SetInt(CameraID,GameManager.instance.currentCameraID);
   }
   async void LoadData()
   {
      // Each Yield resumes on a later player-loop update, so the restore starts twelve frames
      // after the unload event.
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      await UniTask.Yield();
      
      Vector3 savedPosition;
      // Missing keys read as 0, so with no save the player is placed at the origin.
      savedPosition.x = PlayerPrefs.GetFloat(PlayerPositionX);
      savedPosition.y = PlayerPrefs.GetFloat(PlayerPositionY);
      savedPosition.z = PlayerPrefs.GetFloat(PlayerPositionZ);

      PlayerStateManager.instance.transform.position = savedPosition;
      // The stored int is cast straight back to the enum.
      PlayerStateManager.instance.SetState((PlayerStateManager.PlayerState)PlayerPrefs.GetInt(State));

      GameManager.instance.isPlayedGamesToday = IntToBool(PlayerPrefs.GetInt(IsPlayedGames));
      GameManager.instance.isWorkedToday = IntToBool(PlayerPrefs.GetInt(IsWorked));
      GameManager.instance.isDrankEnergyToday = IntToBool(PlayerPrefs.GetInt(IsDrankEnergy));
      GameManager.instance.didReadBookToday = IntToBool(PlayerPrefs.GetInt(IsReadBook));
      GameManager.instance.didPetKittenToday = IntToBool(PlayerPrefs.GetInt(IsPetKitten));

      
      // Example: current 70, saved 50 gives delta 20 and DecreaseHappiness(20); saved 90 gives
      // delta -20 and IncreaseHappiness(20); equal values make no call.
      var happinessData = PlayerPrefs.GetInt(Happiness);
      var happinessDelta = GameManager.instance.happinessAmount - happinessData;
      if (happinessDelta > 0)
      {
         GameManager.instance.DecreaseHappiness(happinessDelta);
      }
      else if(happinessDelta<0)
      {
         GameManager.instance.IncreaseHappiness(-happinessDelta);
      }
      
      
      // Money follows the same delta pattern as happiness.
      var moneyData = PlayerPrefs.GetInt(Money);
      var moneyDelta = GameManager.instance.moneyAmount - moneyData;
      if (moneyDelta > 0)
      {
         GameManager.instance.DecreaseMoney(moneyDelta);
      }
      else if(moneyDelta<0)
      {
         GameManager.instance.IncreaseMoney(-moneyDelta);
      }
      
      
      // Energy follows the same delta pattern.
      var energyData = PlayerPrefs.GetInt(Energy);
      var energyDelta = GameManager.instance.energyAmount - energyData;
      if (energyDelta > 0)
      {
         GameManager.instance.DecreaseEnergy(energyDelta);
      }
      else if(energyDelta<0)
      {
         GameManager.instance.IncreaseEnergy(-energyDelta);
      }


      // Day count and work pay are assigned directly, without the delta methods.
      GameManager.instance.dayCounter = PlayerPrefs.GetInt(DayCount);
      GameManager.instance.workMoneyAmount = PlayerPrefs.GetInt(WorkMoneyAmount);
      
      // Switches to the camera found with ID 4 and shows the games back button.
      GameManager.instance.ChangeCurrentCamera(global::CameraID.FindCameraWithID(4));
      GamesInteraction.instance.backButton.gameObject.SetActive(true);
      // After two seconds, gameHappinessAmount is added on top of the restored happiness.
      await UniTask.WaitForSeconds(2);
      GameManager.instance.IncreaseHappiness(GameManager.instance.gameHappinessAmount);
   }
   private int BoolToInt(bool value)
   {
      return value ? 1 : 0;
   }
   /// <summary>
   /// Only 1 reads as true. BoolToInt writes only 0 or 1, so the round trip holds, and any other
   /// stored value reads as false.
   /// </summary>
   private bool IntToBool(int value)
   {
      return value == 1;
   }
}
