/*
 * Shows a board enemy whose level picks which of its child models is visible, and animates it with
 * time-based lerps run in Update. StartMoving slides it to a destination, while StartAttackMoving
 * lunges toward a point and then back to where the lunge began; each phase is driven by a flag and
 * a start time. Start builds its level label once through UIManager. OnEnable and OnDisable toggle
 * the label and models and register or unregister the enemy with EnemyManager. Sound effects play
 * only when PlayerSettings allows them.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Levels 1, 2, 4 and so on up to 4096 each show one model, and any other value shows the pig
    /// model. The level is read only in Start and OnEnable, so the shown model does not change
    /// until the next enable.
    /// </summary>
    [HideInInspector] public int enemyLevel = 1; // Slime by default.
    Vector3 targetPosition;
    float timeStartedLerping;
    bool isMoving;

    /// <summary>
    /// Seconds for a full move. Elapsed time divided by this gives the lerp fraction, so 0.035 s in
    /// gives 0.5.
    /// </summary>
    float timeTakenDuringLerp = 0.07f; // 0.1 = good enough speed to the eye.

    GameObject levelText;

    Vector3 attackPosition;
    bool isAttackMovingForwards;
    bool isAttackMovingBackwards;
    float timeStartedAttackMoving;
    Vector3 tempOGPosition;

    /// <summary>
    /// Seconds for each half of the attack lunge, forward and back.
    /// </summary>
    float timeTakenDuringAttackLerp = 0.025f; // 0.1 = good enough speed to the eye.

    public GameObject pigModel;
    public GameObject slimeModel;
    public GameObject spiderModel;
    public GameObject skeletonModel;
    public GameObject armouredSkeletonModel;
    public GameObject goblinModel;
    public GameObject armouredGoblinModel;
    public GameObject orcModel;
    public GameObject armouredOrcModel;
    public GameObject trollModel;
    public GameObject armouredTrollModel;
    public GameObject darkKnightModel;
    public GameObject darkWizardModel;
    public GameObject dragonModel;

    public AudioClip enemyPunchSound;
    public AudioClip enemyMoveSound;
    AudioSource audioSource;

    /// <summary>
    /// Unity runs OnEnable before Start, so on the first enable the label is still null and the
    /// enemy is already registered. Start then hides every model and re-enables the one for the
    /// level.
    /// </summary>
    void Start()
    {
        // Get reference.
        audioSource = GetComponent<AudioSource>();

        // The label is created only here; later enables and disables just show or hide it.
        levelText = UIManager.Instance.CreateLevelTextForEnemy(this);

        // Disable all models to start with.
        pigModel.SetActive(false);
        slimeModel.SetActive(false);
        spiderModel.SetActive(false);
        skeletonModel.SetActive(false);
        armouredSkeletonModel.SetActive(false);
        goblinModel.SetActive(false);
        armouredGoblinModel.SetActive(false);
        orcModel.SetActive(false);
        armouredOrcModel.SetActive(false);
        trollModel.SetActive(false);
        armouredTrollModel.SetActive(false);
        darkKnightModel.SetActive(false);
        darkWizardModel.SetActive(false);
        dragonModel.SetActive(false);

        // Activate text.
        levelText.SetActive(true);

        // Enable the correct model.
        switch (enemyLevel)
        {
            case 1:
                slimeModel.SetActive(true);
                break;

            case 2:
                spiderModel.SetActive(true);
                break;
             
            case 4:
                skeletonModel.SetActive(true);
                break;

            case 8:
                armouredSkeletonModel.SetActive(true);
                break;

            case 16:
                goblinModel.SetActive(true);
                break;

            case 32:
                armouredGoblinModel.SetActive(true);
                break;

            case 64:
                orcModel.SetActive(true);
                break;

            case 128:
                armouredOrcModel.SetActive(true);
                break;

            case 256:
                trollModel.SetActive(true);
                break;

            case 512:
                armouredTrollModel.SetActive(true);
                break;

            case 1024:
                darkKnightModel.SetActive(true);
                break;

            case 2048:
                darkWizardModel.SetActive(true);
                break;

            case 4096:
                dragonModel.SetActive(true);
                break;

            default:
                pigModel.SetActive(true);
                break;

        }

    }

    void Update()
    {
        if (isMoving)
        {
            float timeSinceStarted = Time.time - timeStartedLerping;

            float percentageComplete = timeSinceStarted / timeTakenDuringLerp;

            // Lerps from the current position rather than a fixed start, so each frame covers a
            // growing share of what remains and the motion slows near the end. Once the fraction
            // reaches 1, Lerp clamps it and the enemy lands exactly on the target.
            transform.position = Vector3.Lerp(transform.position, targetPosition, percentageComplete);

            if (percentageComplete >= 1.0f)
            {
                isMoving = false;

            }
        }

        if (isAttackMovingForwards)
        {
            float timeSinceStarted = Time.time - timeStartedAttackMoving;

            float percentageComplete = timeSinceStarted / timeTakenDuringAttackLerp;

            transform.position = Vector3.Lerp(transform.position, attackPosition, percentageComplete);

            // The backward phase starts in this same frame, because its check below sees the flag
            // just set. Resetting the timer gives that phase its own 0.025 s.
            if (percentageComplete >= 1.0f)
            {
                isAttackMovingForwards = false;

                isAttackMovingBackwards = true;
                timeStartedAttackMoving = Time.time; // reset the timer for the backwards movement.
            }
        }

        if (isAttackMovingBackwards)
        {
            float timeSinceStarted = Time.time - timeStartedAttackMoving;

            float percentageComplete = timeSinceStarted / timeTakenDuringAttackLerp;

            // Returns to the position saved when the attack began.
            transform.position = Vector3.Lerp(transform.position, tempOGPosition, percentageComplete);

            if (percentageComplete >= 1.0f)
            {
                isAttackMovingBackwards = false;

            }
        }


    }

    public void StartMoving(Vector3 destination)
    {      
        isMoving = true;
        timeStartedLerping = Time.time;
        targetPosition = destination;

        // A move to where the enemy already stands stays silent but still runs the lerp for its
        // full time.
        if (transform.position != targetPosition)
        {
            if (PlayerSettings.Instance.GetCanSFXPlay())
            {
                audioSource.PlayOneShot(enemyMoveSound);
            }
        }

    }
   
    public void StartAttackMoving(Vector3 destination)
    {
        // Saved at call time, so a second attack started mid-lunge returns to the displaced point
        // instead of the first starting point.
        tempOGPosition = transform.position;
        isAttackMovingForwards = true;
        timeStartedAttackMoving = Time.time;
        attackPosition = destination;

        if (PlayerSettings.Instance.GetCanSFXPlay())
        {
            audioSource.PlayOneShot(enemyPunchSound);
        }

    }

    public void PlayEnemyPunchSound()
    {
        if (PlayerSettings.Instance.GetCanSFXPlay())
        {
            audioSource.PlayOneShot(enemyPunchSound);
        }
    }

    /// <summary>
    /// Hides the label and all models while inactive; OnEnable picks the model again from the
    /// current level.
    /// </summary>
    void OnDisable()
    {
        if (levelText != null)
        {
            levelText.SetActive(false);
        }       

        // Disable all models.
        pigModel.SetActive(false);
        slimeModel.SetActive(false);
        spiderModel.SetActive(false);
        skeletonModel.SetActive(false);
        goblinModel.SetActive(false);
        armouredGoblinModel.SetActive(false);
        armouredSkeletonModel.SetActive(false);
        orcModel.SetActive(false);
        armouredOrcModel.SetActive(false);
        trollModel.SetActive(false);
        armouredTrollModel.SetActive(false);
        darkKnightModel.SetActive(false);
        darkWizardModel.SetActive(false);
        dragonModel.SetActive(false);

        // Pairs with RegisterEnemy in OnEnable, so every enable and disable is matched by a
        // register or unregister call.
        EnemyManager.Instance.UnRegister(this);

    }

    void OnEnable()
    {
        if (levelText != null)
        {
            levelText.SetActive(true);
        }      

        // Enable the correct model.
        switch (enemyLevel)
        {
            case 1:
                slimeModel.SetActive(true);
                break;

            case 2:
                spiderModel.SetActive(true);
                break;

            case 4:
                skeletonModel.SetActive(true);
                break;

            case 8:
                armouredSkeletonModel.SetActive(true);
                break;

            case 16:
                goblinModel.SetActive(true);
                break;

            case 32:
                armouredGoblinModel.SetActive(true);
                break;

            case 64:
                orcModel.SetActive(true);
                break;

            case 128:
                armouredOrcModel.SetActive(true);
                break;

            case 256:
                trollModel.SetActive(true);
                break;

            case 512:
                armouredTrollModel.SetActive(true);
                break;

            case 1024:
                darkKnightModel.SetActive(true);
                break;

            case 2048:
                darkWizardModel.SetActive(true);
                break;

            case 4096:
                dragonModel.SetActive(true);
                break;

            default:
                pigModel.SetActive(true);
                break;

        }


        EnemyManager.Instance.RegisterEnemy(this);

    }
  
}
