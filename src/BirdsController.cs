/*
 * Keeps a list of flying birds and a pool of idle ones. Each frame, birds that leave the area of x
 * within ±11 and y within ±18 are moved back to the pool, reparented and deactivated. Once every
 * SpawnInterval seconds, if the pool is not empty, a bird is spawned with probability
 * SpawnProbability. SpawnBird takes a random pooled bird, parents it here and restarts it at a
 * random point inside a random spawn box.
 */
using System.Collections.Generic;
using UnityEngine;

public class BirdsController : MonoBehaviour
{
    public List<BoxCollider> Spawns;
    public List<Bird> Birds;
    public List<Bird> BirdsPool;
    public Transform BirdsPoolTransform;

    [Header("Spawn interval [sec]")]
    public float SpawnInterval;
    private float _currentSpawnInterval;
    [Range(0, 1f)]
    public float SpawnProbability;

    private void Update()
    {
        for (var i = 0; i < Birds.Count; i++)
        {
            var bird = Birds[i];

            // Birds still inside the area are skipped; any bird past one of the four limits is
            // returned to the pool.
            if (!(bird.transform.localPosition.x > 11f) && !(bird.transform.localPosition.x < -11f) && !(bird.transform.localPosition.y > 18f) && !(bird.transform.localPosition.y < -18f))
            {
                continue;
            }

            Birds.Remove(bird);
            BirdsPool.Add(bird);
            bird.transform.parent = BirdsPoolTransform;
            bird.gameObject.SetActive(false);
            // Remove shifts the later birds down one slot, so the index steps back to check the
            // bird that now sits at i.
            i--;
        }

        // The countdown starts at 0, so a spawn is attempted on the first frame.
        if (_currentSpawnInterval <= 0f)
        {
            _currentSpawnInterval = SpawnInterval;

            if (BirdsPool.Count > 0)
            {
                if (Random.Range(0f, 1f) < SpawnProbability)
                {
                   SpawnBird();
                }
            }
        }

        _currentSpawnInterval -= Time.deltaTime;
    }

    public void SpawnBird()
    {
        // SpawnBird is public, so it checks the pool itself and does nothing when the pool is
        // empty.
        if(BirdsPool.Count <= 0) return;

        var index = Random.Range(0, BirdsPool.Count);
        var bird = BirdsPool[index];

        BirdsPool.Remove(bird);
        Birds.Add(bird);

        bird.transform.parent = transform;

        // Spawns must hold at least one box, or indexing it throws.
        var spawn = Random.Range(0, Spawns.Count);
        var boxCollider = Spawns[spawn];


        // The point is drawn uniformly within the box's bounds; z is left at 0 because Restart
        // sets the depth.
        var pos = new Vector3(
            Random.Range(boxCollider.bounds.center.x - boxCollider.bounds.extents.x, boxCollider.bounds.center.x + boxCollider.bounds.extents.x),
            Random.Range(boxCollider.bounds.center.y - boxCollider.bounds.extents.y, boxCollider.bounds.center.y + boxCollider.bounds.extents.y),
            0);

        bird.Restart(Random.Range(0.25f, 1), pos);
    }
}
