/*
 * Runs the enemies of a grid match. It keeps a registry of enemies and ends the game when that
 * registry reaches 23. It shifts every active pooled enemy one step per move, spawns one enemy
 * from the spawn list opposite the given direction, and resolves attacks on the player. Moves run
 * band by band in a coroutine, with Grid.UpdateGrid between bands, and they walk ObjectPooler's
 * pool rather than ActiveEnemies. Spawn levels come from the doubling table enemyLevels, driven by
 * enemyLevelsArrayValue, spawnCounter and needNewHighLevelEnemy. Attacks subtract enemy levels
 * from GameManager.playerLevel and call LoseGame once it drops below 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last EnemyManager to wake is the one other
    /// scripts reach.
    /// </summary>
    public static EnemyManager Instance;

    /// <summary>
    /// When true, the next spawn raises enemyLevelsArrayValue by one and takes the new top level,
    /// then clears this flag; Start sets it, so the first spawn of a match does this.
    /// </summary>
    public bool needNewHighLevelEnemy = true;
    /// <summary>
    /// While true, SpawnEnemies picks from the middle of the spawn list and drops index 1 from the
    /// candidates.
    /// </summary>
    public bool firstspawners = true;

    /// <summary>
    /// Only RegisterEnemy and UnRegister touch this list; moves, attacks, win effects and saves
    /// iterate the pool in ObjectPooler instead.
    /// </summary>
    public List<Enemy> ActiveEnemies = new List<Enemy>();

    /// <summary>
    /// Thirteen doubling levels at indices 0 to 12; enemyLevelsArrayValue points at the current top
    /// one.
    /// </summary>
    private int[] enemyLevels = { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096 };

    public GameObject enemyPrefab;
    /// <summary>
    /// The last enemy spawned with a freshly raised top level.
    /// </summary>
    public GameObject highestLevelEnemy;
    public GameObject player;

    public ParticleSystem gameOverDeathEffect;

    public List<Transform> LeftSpawn = new List<Transform>();
    public List<Transform> RightSpawn = new List<Transform>();
    public List<Transform> UpSpawn = new List<Transform>();
    public List<Transform> DownSpawn = new List<Transform>();

    /// <summary>
    /// Index into enemyLevels of the top level reached so far, 0 before the first spawn;
    /// GameManager saves and restores it.
    /// </summary>
    public int enemyLevelsArrayValue;

    /// <summary>
    /// Carries a raise made during the level choice down to where highestLevelEnemy is assigned,
    /// after the position is set.
    /// </summary>
    private bool needToSetNewHighLevelEnemy;

    /// <summary>
    /// Counts low-level spawns since the last higher pick; at 5 or more, the next spawn draws from
    /// the two levels below the top.
    /// </summary>
    public int spawnCounter;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Resets spawn state for a fresh match; GameManager.LoadGame can overwrite
        // enemyLevelsArrayValue and spawnCounter from a save.
        firstspawners = true;
        needNewHighLevelEnemy = true;
        needToSetNewHighLevelEnemy = false;
        enemyLevelsArrayValue = 0;
        spawnCounter = 0;
    }

    public void RegisterEnemy(Enemy enemy)
    {
        ActiveEnemies.Add(enemy);
        // Checked with ==, so the loss fires on the add that makes the count exactly 23;
        // duplicates are not filtered and count too.
        if (ActiveEnemies.Count == 23)
        {
            //Game Over here
            GameManager.Instance.LoseGame();
        }
    }

    public void UnRegister(Enemy enemy)
    {
        // Removes the first matching entry; an enemy that is not in the list leaves it unchanged.
        ActiveEnemies.Remove(enemy);
    }


    public void MoveEnemies(string direction)
    {
        // Returns at once; the shift runs over several frames, with 0.075 s between bands.
        StartCoroutine(MoveEnemiesWithWait(direction));
    }

    IEnumerator MoveEnemiesWithWait(string direction)
    {
        // With an empty pool, or a direction other than the four handled strings, nothing moves.
        if (ObjectPooler.SharedInstance.pooledObjects.Count > 0)
        {
            switch (direction)
            {
                case "left":
                    // Bands at x = -10, 0, 10 and 20, in that order, each ±1 wide; an enemy whose
                    // x lies outside every band, such as one at -20, is not shifted.
                    for (float i = -10; i < 21; i += 10)
                    {
                        for (int a = 0; a < ObjectPooler.SharedInstance.pooledObjects.Count; a++)
                        {
                            if (ObjectPooler.SharedInstance.pooledObjects[a].activeInHierarchy)
                            {
                                if (ObjectPooler.SharedInstance.pooledObjects[a].transform.position.x < i + 1f && ObjectPooler.SharedInstance.pooledObjects[a].transform.position.x > i - 1f)
                                {
                                    Vector3 positionToMove = Grid.Instance.EnemyShiftNode(ObjectPooler.SharedInstance.pooledObjects[a].transform.position, direction);
                                    ObjectPooler.SharedInstance.pooledObjects[a].GetComponent<Enemy>().StartMoving(positionToMove);
                                }
                            }
                        }
                        // The wait and grid refresh come after each band, so the next band's
                        // EnemyShiftNode sees the grid as refreshed after the previous band
                        // started moving.
                        yield return new WaitForSeconds(.075f);
                        Grid.Instance.UpdateGrid();
                    }
                    break;
                case "right":
                    // Mirror of left: bands at x = 10, 0, -10 and -20.
                    for (float i = 10; i > -21; i -= 10)
                    {
                        for (int a = 0; a < ObjectPooler.SharedInstance.pooledObjects.Count; a++)
                        {
                            if (ObjectPooler.SharedInstance.pooledObjects[a].activeInHierarchy)
                            {
                                if (ObjectPooler.SharedInstance.pooledObjects[a].transform.position.x < i + 1f && ObjectPooler.SharedInstance.pooledObjects[a].transform.position.x > i - 1f)
                                {
                                    Vector3 positionToMove = Grid.Instance.EnemyShiftNode(ObjectPooler.SharedInstance.pooledObjects[a].transform.position, direction);
                                    ObjectPooler.SharedInstance.pooledObjects[a].GetComponent<Enemy>().StartMoving(positionToMove);
                                }
                            }
                        }
                        yield return new WaitForSeconds(.075f);
                        Grid.Instance.UpdateGrid();
                    }
                    break;
                case "up":
                    // Rows on z, 14 apart: 14, 0, -14 and -28.
                    for (float i = 14; i > -29; i -= 14)
                    {
                        for (int a = 0; a < ObjectPooler.SharedInstance.pooledObjects.Count; a++)
                        {
                            if (ObjectPooler.SharedInstance.pooledObjects[a].activeInHierarchy)
                            {
                                if (ObjectPooler.SharedInstance.pooledObjects[a].transform.position.z < i + 1f && ObjectPooler.SharedInstance.pooledObjects[a].transform.position.z > i - 1f)
                                {
                                    Vector3 positionToMove = Grid.Instance.EnemyShiftNode(ObjectPooler.SharedInstance.pooledObjects[a].transform.position, direction);
                                    ObjectPooler.SharedInstance.pooledObjects[a].GetComponent<Enemy>().StartMoving(positionToMove);
                                }
                            }
                        }
                        yield return new WaitForSeconds(.075f);
                        Grid.Instance.UpdateGrid();
                    }
                    break;
                case "down":
                    // Rows on z at -14, 0, 14 and 28.
                    for (float i = -14; i < 29; i += 14)
                    {
                        for (int a = 0; a < ObjectPooler.SharedInstance.pooledObjects.Count; a++)
                        {
                            if (ObjectPooler.SharedInstance.pooledObjects[a].activeInHierarchy)
                            {
                                if (ObjectPooler.SharedInstance.pooledObjects[a].transform.position.z < i + 1f && ObjectPooler.SharedInstance.pooledObjects[a].transform.position.z > i - 1f)
                                {
                                    Vector3 positionToMove = Grid.Instance.EnemyShiftNode(ObjectPooler.SharedInstance.pooledObjects[a].transform.position, direction);
                                    ObjectPooler.SharedInstance.pooledObjects[a].GetComponent<Enemy>().StartMoving(positionToMove);
                                }
                            }
                        }
                        yield return new WaitForSeconds(.075f);
                        Grid.Instance.UpdateGrid();
                    }
                    break;
            }
        }
    }


    public void SpawnEnemies(string direction)
    {
        Vector3 locationToSpawn = Vector3.zero;
        Node nodeToCheck = null;
        List<Transform> tempSpawnList = new List<Transform>();

        // A left move takes points from RightSpawn, and likewise for the other directions. Each
        // list is copied, so the removals below leave the inspector lists intact; any other
        // direction leaves the list empty.
        switch (direction)
        {
            case "left":
                tempSpawnList = new List<Transform>(RightSpawn);
                break;
            case "right":
                tempSpawnList = new List<Transform>(LeftSpawn);
                break;
            case "up":
                tempSpawnList = new List<Transform>(DownSpawn);
                break;
            case "down":
                tempSpawnList = new List<Transform>(UpSpawn);
                break;
        }

        int randomIndex = 0;

        if (firstspawners)
        {
            // Random.Range(int, int) excludes its upper bound, so the first spawns take index 2
            // or 3 and later ones any index.
            randomIndex = Random.Range(2, tempSpawnList.Count - 1);
        }
        else
        {
            randomIndex = Random.Range(0, tempSpawnList.Count);
        }
        
        locationToSpawn = tempSpawnList[randomIndex].transform.position;
        nodeToCheck = Grid.Instance.NodeFromWorldPoint(locationToSpawn);

        if (firstspawners)
        {
            // The removal happens after the pick, which moves down one place. If the loop below
            // has to re-pick, index 1 is already gone from the candidates.
            tempSpawnList.Remove(tempSpawnList[1]);
            randomIndex--;
        }

        // Unwalkable picks are dropped and a new one is drawn until a free node turns up. If every
        // candidate is blocked, no enemy enters this turn.
        while (!nodeToCheck.walkable)
        {
            tempSpawnList.Remove(tempSpawnList[randomIndex]);
            if (tempSpawnList.Count == 0)
            {
                return;
            }
            randomIndex = Random.Range(0, tempSpawnList.Count);
            locationToSpawn = tempSpawnList[randomIndex].transform.position;
            nodeToCheck = Grid.Instance.NodeFromWorldPoint(locationToSpawn);
        }
                
        // Fetched only after a walkable node is found, so the early return above uses no pooled
        // object.
        GameObject enemyNew = ObjectPooler.SharedInstance.GetPooledObject();

        // First spawn after Start: the value goes from 0 to 1, and the level is enemyLevels[1] =
        // 2.
        if (needNewHighLevelEnemy)
        {
            enemyLevelsArrayValue++;
            enemyNew.GetComponent<Enemy>().enemyLevel = enemyLevels[enemyLevelsArrayValue];
            needToSetNewHighLevelEnemy = true;
            needNewHighLevelEnemy = false;
        }
        else if (enemyLevelsArrayValue == 1)
        {
            enemyNew.GetComponent<Enemy>().enemyLevel = enemyLevels[0];
            spawnCounter += 1;
        }
        else if (enemyLevelsArrayValue > 1 && spawnCounter < 5)
        {
            // Random.Range(0, 2) yields index 0 or 1, so level 1 or 2.
            enemyNew.GetComponent<Enemy>().enemyLevel = enemyLevels[Random.Range(0, 2)];
            spawnCounter += 1;
        }
        else if (enemyLevelsArrayValue > 1 && spawnCounter > 4)
        {
            spawnCounter = 0;
            enemyNew.GetComponent<Enemy>().enemyLevel = enemyLevels[Random.Range(enemyLevelsArrayValue - 2, enemyLevelsArrayValue)];
        }
        else
        {
            spawnCounter = 0;
            enemyNew.GetComponent<Enemy>().enemyLevel = enemyLevels[Random.Range(0, 2)];
        }

        enemyNew.transform.position = locationToSpawn;

        if (needToSetNewHighLevelEnemy)
        {
            highestLevelEnemy = enemyNew;
            needToSetNewHighLevelEnemy = false;
        }

        // Activated last, so anything the enemy runs on enabling sees its final level and
        // position.
        enemyNew.SetActive(true);
    }


    /// <summary>
    /// Each active enemy sharing a row or column with the player, within 12 on x or 16 on z, lowers
    /// the player's level by its own level and lunges 1.5 units toward the player, until one has
    /// felled the player. The z reach is one row plus margin, and the x reach one column plus
    /// margin.
    /// </summary>
    public void AttackPlayer(Vector3 playerPosition)
    {
        // A fixed lunge, well short of the 10 on x and 14 on z between move bands.
        float attackMoveToDistance = 1.5f;

        for (int i = 0; i < ObjectPooler.SharedInstance.pooledObjects.Count; i++)
        {
            GameObject currentEnemy = ObjectPooler.SharedInstance.pooledObjects[i];

            if (currentEnemy.gameObject.activeInHierarchy && !Player.Instance.gameOver)
            {
                // The bounds are strict, so an enemy at exactly the player's x fails both x tests
                // and can only match the z branches; the first matching branch wins, so each enemy
                // attacks at most once per call.
                if (currentEnemy.transform.position.x < playerPosition.x + 12f && currentEnemy.transform.position.x > playerPosition.x && currentEnemy.transform.position.z + 2 > playerPosition.z && currentEnemy.transform.position.z - 2 < playerPosition.z)
                {
                    ShowPlayerLevelDeduction(currentEnemy);
                    // The enemy is on the player's +x side, so it lunges toward -x; each branch
                    // below lunges toward the player the same way.
                    currentEnemy.GetComponent<Enemy>().StartAttackMoving(new Vector3(currentEnemy.transform.position.x - attackMoveToDistance, currentEnemy.transform.position.y, currentEnemy.transform.position.z));
                }
                else if (currentEnemy.transform.position.x > playerPosition.x - 12f && currentEnemy.transform.position.x < playerPosition.x && currentEnemy.transform.position.z + 2 > playerPosition.z && currentEnemy.transform.position.z - 2 < playerPosition.z)
                {
                    ShowPlayerLevelDeduction(currentEnemy);
                    currentEnemy.GetComponent<Enemy>().StartAttackMoving(new Vector3(currentEnemy.transform.position.x + attackMoveToDistance, currentEnemy.transform.position.y, currentEnemy.transform.position.z));
                }
                else if (currentEnemy.transform.position.z < playerPosition.z + 16f && currentEnemy.transform.position.z > playerPosition.z && currentEnemy.transform.position.x + 2 > playerPosition.x && currentEnemy.transform.position.x - 2 < playerPosition.x)
                {
                    ShowPlayerLevelDeduction(currentEnemy);
                    currentEnemy.GetComponent<Enemy>().StartAttackMoving(new Vector3(currentEnemy.transform.position.x, currentEnemy.transform.position.y, currentEnemy.transform.position.z - attackMoveToDistance));
                }
                else if (currentEnemy.transform.position.z > playerPosition.z - 16f && currentEnemy.transform.position.z < playerPosition.z && currentEnemy.transform.position.x + 2 > playerPosition.x && currentEnemy.transform.position.x - 2 < playerPosition.x)
                {
                    ShowPlayerLevelDeduction(currentEnemy);
                    currentEnemy.GetComponent<Enemy>().StartAttackMoving(new Vector3(currentEnemy.transform.position.x, currentEnemy.transform.position.y, currentEnemy.transform.position.z + attackMoveToDistance));
                }
            }
        }
    }

    public void ShowPlayerLevelDeduction(GameObject enemy)
    {
        // Example: a player at level 10 hit by a level 4 enemy drops to 6 and gets the down
        // particles; the same hit on level 3 gives -1 and ends the game.
        GameManager.Instance.playerLevel = GameManager.Instance.playerLevel - enemy.GetComponent<Enemy>().enemyLevel;
        
        if (GameManager.Instance.playerLevel < 1)
        {
            player.gameObject.SetActive(false);
            Player.Instance.playerLevelText.SetActive(false);
            GameObject currentExplosion = Instantiate(gameOverDeathEffect.gameObject, player.gameObject.transform.position, Quaternion.identity);

            // The explosion copy is removed after the effect's start lifetime, in seconds.
            Destroy(currentExplosion, gameOverDeathEffect.main.startLifetimeMultiplier);

            GameManager.Instance.LoseGame();
        }
        else
        {
            Player.Instance.UpAndDownLevelParticles("down");
        }
    }
}
