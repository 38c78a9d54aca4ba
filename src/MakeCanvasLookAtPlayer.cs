/*
 * Turns a world-space canvas toward the object named Player on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeCanvasLookAtPlayer : MonoBehaviour
{
    [Header("Button")]
    [SerializeField] private Button button;

    private Transform playerTransform;

    private void Awake()
    {
        playerTransform = GameObject.Find("Player").transform;
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    private void Update()
    {
        transform.LookAt(playerTransform.position, Vector3.up);

        // A pitch below 270, for example 20 degrees downward, is flattened to level, while an
        // upward tilt such as 340 is kept.
        if(transform.eulerAngles.x < 270)
        {
            transform.rotation = Quaternion.Euler(360, transform.eulerAngles.y, transform.eulerAngles.z);
        }
    }
}
