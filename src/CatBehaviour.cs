using UnityEngine;

/// <summary>
/// The orange kitten. Plays its petting animation while the kitten interaction waits.
/// </summary>
public class CatBehaviour : MonoBehaviour
{
    [Header("Assign")]
    [SerializeField] private Animator animator;

    private static readonly int Pet = Animator.StringToHash("Pet");

    public static CatBehaviour instance;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    public void OrangeCatBehaviour()
    {
        animator.SetTrigger(Pet);
    }
}
