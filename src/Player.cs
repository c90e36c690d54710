/*
 * Moves the player one grid cell per turn from arrow keys or a single-finger swipe, then runs the
 * turn that follows it. A move clears canMove, asks Grid for a target point from tempVec, and
 * Update eases the body there over 0.3 seconds. The Wait coroutine then refreshes the grid and
 * counts the move, and past tutorial step 1 it has EnemyManager move, attack and spawn before
 * input is allowed again. Collisions with enemies are settled in OnTriggerEnter by comparing
 * levels: a higher player level absorbs the enemy's level, and otherwise the game is lost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Player : MonoBehaviour {
    private Grid grid;
    /// <summary>
    /// Set in Awake, so later calls from other scripts can reach it; a second Player in the scene
    /// would overwrite it.
    /// </summary>
    public static Player Instance;
    /// <summary>
    /// Cleared when a move starts and set again only at the end of Wait, so input is ignored for
    /// the whole turn; it stays false once gameOver is set.
    /// </summary>
    public bool canMove = true;
    /// <summary>
    /// Seconds a move takes to reach its target; percentageComplete reaches 1 after this much time.
    /// </summary>
    float timeTakenDuringLerp = .3f;
    public Rigidbody rb;
    public ParticleSystem deathEffect, levelDownEffect, levelUpEffect;
    /// <summary>
    /// Last move direction. Wait reads it to move and spawn enemies, and OnTriggerEnter reads it to
    /// orient the death bursts.
    /// </summary>
    string direction = "";

    public GameObject playerLevelText;
    /// <summary>
    /// firstTouch and lastTouch are the screen-pixel ends of the current swipe. tempVec is the cell
    /// the player rests on: every move is requested from it, and the swipe preview falls back to
    /// it.
    /// </summary>
    private Vector3 firstTouch, lastTouch, tempVec;
    Vector3 targetPosition;
    float timeStartedLerping;

    bool isMoving = false;
    /// <summary>
    /// Count the first two kills of the highest-level enemy while the tutorial is not completed.
    /// </summary>
    bool firstStrongestEnemySlayed, secondStrongestEnemySlayed;
    /// <summary>
    /// Set when a level-4096 enemy is beaten; Wait then skips the enemy turn and leaves canMove
    /// false.
    /// </summary>
    public bool gameOver;

    public AudioClip playerPunchSound, playerMoveSound;
    AudioSource audioSource;

		void Awake() {
			Instance = this;
		}
		
		void Start() {
        audioSource = GetComponent<AudioSource>();
        // The returned label is kept so it can be hidden on a loss and pulsed when the level
        // changes.
        playerLevelText = UIManager.Instance.CreateLevelTextForPlayer(this);
        // The spawn position is the first resting cell.
        tempVec = transform.position;
    } 

    /// <summary>
    /// Moves the origin of the next move request without moving the body.
    /// </summary>
    public void SetTempVec(Vector3 tempPos) {
        tempVec = tempPos;
    }
    void Update() {
        // Only one arrow is taken per frame, tested in the order left, right, up, down, and each
        // is bounded at ±19 on its axis.
        if (canMove) {        
            //for keyboard controls
            if (Input.GetKeyDown(KeyCode.LeftArrow) && transform.position.x > -19f) {
                // Blocks a left move only from the strip where 8 <= x <= 11 and -1 <= z <= 1; from
                // any other cell the move goes ahead. These keyboard checks read
                // transform.position, which may still carry a swipe preview lean.
                if (transform.position.x > 11f || transform.position.x < 8f || transform.position.z > 1f || transform.position.z < -1) {
                    canMove = false;
                    // tempVec is the origin rather than the current position, so a preview lean
                    // does not shift the target; the returned point becomes the lerp target below.
                    targetPosition = Grid.Instance.MoveToNode(tempVec, "left");
                    direction = "left";
                    
                    // Start time of the ease; percentageComplete is measured from here.
                    timeStartedLerping = Time.time;
                    isMoving = true;
                    if (PlayerSettings.Instance.GetCanSFXPlay())
                        audioSource.PlayOneShot(playerMoveSound);
                }
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) && transform.position.x < 19f) {
                // Mirror of the left check: blocks a right move only from -11 <= x <= -8 with -1
                // <= z <= 1.
                if (transform.position.x < -11f || transform.position.x > -8f || transform.position.z > 1f || transform.position.z < -1) {
                    canMove = false;
                    targetPosition = Grid.Instance.MoveToNode(tempVec, "right");
                    direction = "right";

                    timeStartedLerping = Time.time;
                    isMoving = true;   
                    if (PlayerSettings.Instance.GetCanSFXPlay())    
                        audioSource.PlayOneShot(playerMoveSound);
                }
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) && transform.position.z < 19f) {
                // Blocks an up move only from -15 <= z <= -12 with -1 <= x <= 1.
                if (transform.position.z < -15f || transform.position.z > -12f || transform.position.x > 1f || transform.position.x < -1) {
                    canMove = false;
                    targetPosition = Grid.Instance.MoveToNode(tempVec, "up");
                    direction = "up";
                
                    timeStartedLerping = Time.time;
                    isMoving = true;
                    if (PlayerSettings.Instance.GetCanSFXPlay())
                        audioSource.PlayOneShot(playerMoveSound);
                }
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow) && transform.position.z > -19f) {
                // Blocks a down move only from 12 <= z <= 15 with -1 <= x <= 1.
                if (transform.position.z > 15f || transform.position.z < 12f || transform.position.x > 1f || transform.position.x < -1) {
                    canMove = false;
                    targetPosition = Grid.Instance.MoveToNode(tempVec, "down");
                    direction = "down";
                    
                    timeStartedLerping = Time.time;
                    isMoving = true;
                    if (PlayerSettings.Instance.GetCanSFXPlay())
                        audioSource.PlayOneShot(playerMoveSound);
                }
            }
        
        
            //for touchscreen controls
            if (Input.touchCount == 1) {
                // Only a single-finger touch is read; two or more fingers are ignored.
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began) {
                    // Both ends start at the touch point, so the Moved phase measures from where
                    // the swipe began.
                    firstTouch = touch.position;
                    lastTouch = touch.position;
                }

                else if (touch.phase == TouchPhase.Moved) {
                    lastTouch = touch.position;
                    // Distances are whole pixels after rounding; the larger axis decides whether
                    // the preview leans along x or along z.
                    int differenceX = Mathf.Abs(Mathf.RoundToInt(firstTouch.x) - Mathf.RoundToInt(lastTouch.x));
                    int differenceY = Mathf.Abs(Mathf.RoundToInt(firstTouch.y) - Mathf.RoundToInt(lastTouch.y));

                    if (differenceX > differenceY) {
                        if (firstTouch.x > lastTouch.x && transform.position.x > -19f) {
                            // Leans left while still within one unit of the resting cell. Each
                            // frame moves about 4×deltaTime of the way toward a point one unit
                            // further on (roughly 7% at 60 fps), so the lean stops near tempVec.x
                            // − 1 while z is pulled toward the cell's z.
                            if (transform.position.x > tempVec.x - 1f)   
                                transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x - 1f, transform.position.y,tempVec.z), Time.deltaTime * 4);
                        }
                        else if (firstTouch.x < lastTouch.x && transform.position.x < 19f) {
                            if (transform.position.x < tempVec.x + 1f)   
                                transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x + 1f, transform.position.y,tempVec.z), Time.deltaTime * 4);
                        }
                        else 
                            transform.position = Vector3.Lerp(transform.position, tempVec, Time.deltaTime * 4);
                    }
                    else {
                        // Vertical screen drag maps to z: an upward drag leans toward +z, bounded
                        // at 27 rather than the keyboard's 19.
                        if (firstTouch.y < lastTouch.y && transform.position.z < 27f) {
                            if (transform.position.z < tempVec.z + 1f)   
                                transform.position = Vector3.Lerp(transform.position, new Vector3(tempVec.x,transform.position.y,transform.position.z + 1f), Time.deltaTime * 4);
                        }
                        else if (firstTouch.y > lastTouch.y && transform.position.z > -27f) {
                            if (transform.position.z > tempVec.z - 1f)   
                                transform.position = Vector3.Lerp(transform.position, new Vector3(tempVec.x,transform.position.y,transform.position.z - 1f), Time.deltaTime * 4);
                        }
                        else 
                            transform.position = Vector3.Lerp(transform.position, tempVec, Time.deltaTime * 4);
                    }
                }

                else if (touch.phase == TouchPhase.Ended) {
                    lastTouch = touch.position;

                    int differenceX = Mathf.Abs(Mathf.RoundToInt(firstTouch.x) - Mathf.RoundToInt(lastTouch.x));
                    int differenceY = Mathf.Abs(Mathf.RoundToInt(firstTouch.y) - Mathf.RoundToInt(lastTouch.y));

                    // A swipe counts only if its main axis beats the other and passes 120 pixels.
                    // Shorter or diagonal-even drags do nothing, and the preview lean stays until
                    // the next move.
                    // The edge and house checks read the cell the hero stands on, not the lean.
                    if (differenceX > differenceY && differenceX > 120) {
                        // Horizontal swipes use the keyboard's ±19 bounds and the same blocked
                        // strips, tested on tempVec.
                        if (firstTouch.x > lastTouch.x && tempVec.x > -19f) {
                             if (tempVec.x > 11f || tempVec.x < 8f || tempVec.z > 1f || tempVec.z < -1) {
                                canMove = false;
                                targetPosition = Grid.Instance.MoveToNode(tempVec, "left");
                                direction = "left";
                        
                                timeStartedLerping = Time.time;
                                isMoving = true;
                                if (PlayerSettings.Instance.GetCanSFXPlay())
                                    audioSource.PlayOneShot(playerMoveSound);
                                }
                        }
                        else if (firstTouch.x < lastTouch.x && tempVec.x < 19f) {
                            if (tempVec.x < -11f || tempVec.x > -8f || tempVec.z > 1f || tempVec.z < -1) {
                                canMove = false;
                                targetPosition = Grid.Instance.MoveToNode(tempVec, "right");
                                direction = "right";
                                
                                timeStartedLerping = Time.time;
                                isMoving = true;  
                                if (PlayerSettings.Instance.GetCanSFXPlay())
                                    audioSource.PlayOneShot(playerMoveSound);
                            }
                        }
                    }
                    else if (differenceY > differenceX && differenceY > 120) {
                        // Vertical swipes allow tempVec.z up to 27 and down to −27, unlike the ±19
                        // keyboard limit.
                        if (firstTouch.y < lastTouch.y && tempVec.z < 27f) {
                            if (tempVec.z < -15f || tempVec.z > -12f || tempVec.x > 1f || tempVec.x < -1) {
                                canMove = false;
                                targetPosition = Grid.Instance.MoveToNode(tempVec, "up");
                                direction = "up";
                                
                                timeStartedLerping = Time.time;
                                isMoving = true;
                                if (PlayerSettings.Instance.GetCanSFXPlay())
                                    audioSource.PlayOneShot(playerMoveSound);
                            }
                        }
                        else if (firstTouch.y > lastTouch.y && tempVec.z > -27f) {
                            if (tempVec.z > 15f || tempVec.z < 12f || tempVec.x > 1f || tempVec.x < -1) {
                                canMove = false;
                                targetPosition = Grid.Instance.MoveToNode(tempVec, "down");
                                direction = "down";
                                        
                                timeStartedLerping = Time.time;
                                isMoving = true; 
                                if (PlayerSettings.Instance.GetCanSFXPlay())
                                    audioSource.PlayOneShot(playerMoveSound);
                            }
                        }
                    }
                }
            }    
        }


        //lerp the moves
        if (isMoving) {
            // The ease starts from the current position each frame, not from where the move began.
            // The body therefore covers most of the distance early and lands exactly on
            // targetPosition once percentageComplete reaches 1; for example, 0.15 s in, t is 0.5.
            float timeSinceStarted = Time.time - timeStartedLerping;
            float percentageComplete = timeSinceStarted / timeTakenDuringLerp;
            rb.transform.position = Vector3.Lerp(transform.position, targetPosition, percentageComplete);

            //end move action
            if (percentageComplete >= 1) {
                // Cleared before Wait starts, so the turn coroutine is started once per move.
                isMoving = false;
                StartCoroutine(Wait(direction));
               
            }
        }
    }
    /// <summary>
    /// Runs one turn after the player lands. The grid is refreshed and the move counted first. Past
    /// tutorial step 1, the enemies then move in the player's direction, attack the player's
    /// current position and spawn, with a fixed pause after each step. Finally the grid is
    /// refreshed and input is re-enabled unless the game ended.
    /// </summary>
    IEnumerator Wait(string direction) {

        Grid.Instance.UpdateGrid();
        //change to the finished move
        UIManager.Instance.AddOneToMoveText();
        yield return new WaitForSeconds(.01f); //Need to be so short because otherwise enemies would attack player in new position on same turn if killed enemy

        // A winning kill during the move sets gameOver, which skips the enemy turn and leaves
        // canMove false.
        if (!gameOver) {
            // At tutorial steps 0 and 1, the player moves with no enemy turn.
            if (UIManagerTutorial.Instance.tutorialStep > 1) {
                EnemyManager.Instance.MoveEnemies(direction);
                yield return new WaitForSeconds(.38f);
                
                // Refreshed before the attack so the enemies' new cells are current.
                Grid.Instance.UpdateGrid();
                EnemyManager.Instance.AttackPlayer(transform.position);
                yield return new WaitForSeconds(.12f);

                EnemyManager.Instance.SpawnEnemies(direction);
                yield return new WaitForSeconds(.05f);
            }
            Grid.Instance.UpdateGrid();
            canMove = !gameOver;
        }
        // Runs even when the game is over, so the next move starts from where the body now stands.
        tempVec = transform.position;
    }
       
    /// <summary>
    /// Settles a collision with an enemy by level. A strictly higher player level wins; an equal or
    /// lower level loses, and on a tie the enemy is removed too.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Enemy") {
            // Example: a player at level 8 who meets a level-4 enemy wins and rises to 12; meeting
            // a level-8 enemy is a loss that removes both.
            if (GameManager.Instance.playerLevel > other.gameObject.GetComponent<Enemy>().enemyLevel) {
                if (PlayerSettings.Instance.GetCanSFXPlay())
                    audioSource.PlayOneShot(playerPunchSound);
                
                AchievementManager.Instance.SaveMonstersDefeated(other.gameObject.GetComponent<Enemy>().enemyLevel);
                // Frees the enemy's cell before hiding the enemy, so later grid updates treat it
                // as open.
                Grid.Instance.NodeFromWorldPoint(other.transform.position).walkable = true;
                other.gameObject.SetActive(false);

                // Only the current highest-level enemy adds to the score and asks EnemyManager for
                // a replacement.
                if (other.gameObject == EnemyManager.Instance.highestLevelEnemy) {
                    GameManager.Instance.score += other.gameObject.GetComponent<Enemy>().enemyLevel;
                    Debug.Log("Score: " + GameManager.Instance.score);
                    EnemyManager.Instance.needNewHighLevelEnemy = true;

                    if (!GameManager.Instance.tutorialCompleted) {
                        // This check comes before the first-kill check so that one kill cannot
                        // pass both. On the first kill it is skipped and the block below sets
                        // firstStrongestEnemySlayed; the second kill then opens step 4.
                        if (firstStrongestEnemySlayed && !secondStrongestEnemySlayed) {
                            UIManagerTutorial.Instance.tutorialStep = 4;
                            UIManagerTutorial.Instance.OpenTutorialWindow();
                            secondStrongestEnemySlayed = true;
                        }

                        if (!firstStrongestEnemySlayed && !secondStrongestEnemySlayed) {
                            UIManagerTutorial.Instance.tutorialStep = 5;
                            UIManagerTutorial.Instance.OpenTutorialWindow();
                            firstStrongestEnemySlayed = true;
                        }
                    }
                } 
                // Absorbs the enemy's level; the score above used the enemy's own level, not this
                // new total.
                GameManager.Instance.playerLevel += other.gameObject.GetComponent<Enemy>().enemyLevel;
                        
                // The burst at the enemy faces the move direction and is destroyed after its start
                // lifetime; an unknown direction spawns none.
                switch (direction) {
                    case "left":
                        Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.left)), deathEffect.main.startLifetimeMultiplier);
                        break;
                    case "right":
                        Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.right)), deathEffect.main.startLifetimeMultiplier);
                        break;
                    case "up":
                        Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.forward)), deathEffect.main.startLifetimeMultiplier);
                        break;
                    case "down":
                        Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.back)), deathEffect.main.startLifetimeMultiplier);
                        break;
                }

                // Beating a level-4096 enemy wins the game; gameOver then stops the enemy turn in
                // Wait.
                if (other.gameObject.GetComponent<Enemy>().enemyLevel == 4096) {
                    GameManager.Instance.WinGame();
                    gameOver = true;
                }

                // The level-up burst follows 0.1 s later.
                StartCoroutine(WaitToPlayLevelUpEffect());
                
            }
            else {
                // The game is lost first, then the level label and the player are hidden.
                GameManager.Instance.LoseGame();
                if (playerLevelText != null)
                    playerLevelText.SetActive(false);
                gameObject.SetActive(false);

                other.gameObject.GetComponent<Enemy>().PlayEnemyPunchSound();

                // The player's burst points opposite the move direction. On a tie, the enemy also
                // disappears, with its burst along the move direction.
                switch (direction) {
                    case "left":
                        Destroy(Instantiate(deathEffect.gameObject, this.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.right)), deathEffect.main.startLifetimeMultiplier);
                        if (GameManager.Instance.playerLevel == other.gameObject.GetComponent<Enemy>().enemyLevel) {
                            other.gameObject.SetActive(false);
                            Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.left)), deathEffect.main.startLifetimeMultiplier); 
                        }
                        break;                   
                    case "right":
                        Destroy(Instantiate(deathEffect.gameObject, this.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.left)), deathEffect.main.startLifetimeMultiplier);
                        if (GameManager.Instance.playerLevel == other.gameObject.GetComponent<Enemy>().enemyLevel) {
                            other.gameObject.SetActive(false);
                            Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.right)), deathEffect.main.startLifetimeMultiplier);
                        }
                        break;

                    case "up":
                        Destroy(Instantiate(deathEffect.gameObject, this.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.back)), deathEffect.main.startLifetimeMultiplier);
                        if (GameManager.Instance.playerLevel == other.gameObject.GetComponent<Enemy>().enemyLevel) {
                            other.gameObject.SetActive(false);
                            Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.forward)), deathEffect.main.startLifetimeMultiplier);
                        }
                        break;
                    case "down":
                        Destroy(Instantiate(deathEffect.gameObject, this.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.forward)), deathEffect.main.startLifetimeMultiplier);
                        if (GameManager.Instance.playerLevel == other.gameObject.GetComponent<Enemy>().enemyLevel) {
                            other.gameObject.SetActive(false);
                            Destroy(Instantiate(deathEffect.gameObject, other.gameObject.transform.position, Quaternion.FromToRotation(Vector3.forward, Vector3.back)), deathEffect.main.startLifetimeMultiplier);
                        }
                        break;

                }
            }
        }
    }
    IEnumerator WaitToPlayLevelUpEffect() {
        yield return new WaitForSeconds(.1f);
        UpAndDownLevelParticles("up");
    }
    /// <summary>
    /// Pulses the level label with 12 one-point steps up, then 12 down, so a completed run leaves
    /// the size where it began. Each wait is shorter than a frame, so the pulse runs about one step
    /// per frame.
    /// </summary>
    IEnumerator GrowShrinkPlayerLevelText() {
        for(int i = 0; i < 12; i++) {
            playerLevelText.GetComponentInChildren<UnityEngine.UI.Text>().fontSize += 1;
            yield return new WaitForSeconds(.004f);
        }
        for(int i = 0; i < 12; i++) {
            playerLevelText.GetComponentInChildren<UnityEngine.UI.Text>().fontSize -= 1;
            yield return new WaitForSeconds(.004f);
        }
    }
    /// <summary>
    /// Spawns the up or down burst at the player and destroys it after the effect's start lifetime.
    /// Any other string spawns nothing but still pulses the label.
    /// </summary>
    public void UpAndDownLevelParticles(string levelDir) {
        switch(levelDir) {
            case "up":
                Destroy(Instantiate(levelUpEffect.gameObject, this.gameObject.transform.position, Quaternion.identity), levelUpEffect.main.startLifetimeMultiplier);
                break;
           
            case "down":
                Destroy(Instantiate(levelDownEffect.gameObject, this.gameObject.transform.position, Quaternion.identity), levelDownEffect.main.startLifetimeMultiplier);
                break;
        }
        StartCoroutine(GrowShrinkPlayerLevelText());
    }

}
