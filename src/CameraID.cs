using Cinemachine;
using UnityEngine;

/// <summary>
/// Gives a virtual camera a number, so the current camera can be saved and found again after a load.
/// </summary>
public class CameraID : MonoBehaviour
{
    [Header("Info")]
    public int ID;

    /// <summary>
    /// Searches the cameras of active objects; returns null when none has the ID.
    /// </summary>
    public static CinemachineVirtualCamera FindCameraWithID(int id)
    {
        foreach (CameraID cameraID in FindObjectsOfType<CameraID>())
        {
            if (cameraID.ID == id)
                return cameraID.GetComponent<CinemachineVirtualCamera>();
        }

        return null;
    }
}
