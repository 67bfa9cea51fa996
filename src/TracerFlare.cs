/*
 * Moves this object along a list of transforms while its particle systems play. RunInPath sets the
 * path; Update does nothing until IsPlaying is true, then snaps to the first point, starts the
 * particles, and moves at speed units per second toward each next point. Within reachDistance it
 * advances to the next point, and after the last one it stops and clears the particles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TracerFlare : MonoBehaviour
{
    private bool isStarted;
    public bool IsPlaying;
    public List<ParticleSystem> Flare { get; private set; }

    private Transform startPoint;
    private Transform nextPoint;
    private int currentDot;

    private float speed = 4;
    private float reachDistance = .1f;
    private float distance;

    private void Awake()
    {
        // Gathered once, including any particle system on this object itself.
        Flare = GetComponentsInChildren<ParticleSystem>().ToList();
    }

    List<Transform> _path;

    void Update()
    {
        if (_path != null && IsPlaying)
        {
            // DistanceToDestination returns -1 when there is no next point, which counts as
            // arrived.
            if (DistanceToDestination() <= reachDistance)
            {
                // With three points the target goes from 1 to 2; on reaching 2, 3 < 3 fails and
                // the run stops.
                if (currentDot + 1 < _path.Count)
                    nextPoint = _path[++currentDot];
                else
                {
                    nextPoint = null;
                    startPoint = null;
                    StopAll();
                }
            }

            if (nextPoint != null)
            {
                // Movement waits for isStarted, which is set only after snapping to the start
                // point.
                if (isStarted)
                    gameObject.transform.position =
                        Vector3.MoveTowards(gameObject.transform.position, nextPoint.position, speed * Time.deltaTime);
            }


            if (startPoint != null)

                if (!isStarted)
                {
                    gameObject.transform.position = startPoint.position;
                    isStarted = true;
                    PlayAll();
                }
        }
    }


    public float DistanceToDestination()
    {
        float distanceToReturn = -1;

        if (nextPoint != null)
            distanceToReturn = Vector3.Distance(nextPoint.position,
                gameObject.transform.position);

        return distanceToReturn;
    }


    private bool IsAnyFlareEmitting()
    {
        return Flare.Any(f => f.isEmitting == true);
    }

    public void PlayAll()
    {
        IsPlaying = true;
        Flare.ForEach(f => f.Play());
    }

    public void StopAll()
    {
        // Resetting isStarted makes the next run snap to its start point; Clear also removes
        // particles already emitted.
        isStarted = false;
        IsPlaying = false;
        currentDot = 0;
        Flare.ForEach(f =>
        {
            f.Stop();
            f.Clear();
        });
    }

    public void RunInPath(List<Transform> path)
    {
        if (path != null && path.Count > 0)
        {
            _path = path;
            currentDot = 0;
            startPoint = _path[0];

            if (_path.Count > 1)
                nextPoint = _path[1];
        }
    }
}
