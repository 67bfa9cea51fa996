/*
 * Chooses which deposit slots are open and changes them on a timer. InitLevel sets the number of
 * open slots to level plus one. ChangeContainer closes the previous slots, playing the sound for
 * each one that closes unfilled, then opens new random slots. ActiveStateTimer repeats this after
 * activeTime seconds. FilledOneMore records a filled slot, takes it out of the rotation and picks
 * again, or ends the game through ShapeGameManager once every slot is filled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class ShapeDepositContainer : MonoBehaviour
{
    public static ShapeDepositContainer depositcontainer;
    private AudioSource source;
    [HideInInspector]
    public List<ShapeDepositController> controllers = new List<ShapeDepositController>();
    public ShapeContainer container;

    int level;
    int shapesInTrajetory = 0;

    float activeTime = 8f;

    List<int> openSlots = new List<int>();

    public ExtraShapeController extraShape;

    [HideInInspector]
    public List<int> completedDepositsId = new List<int>();


    bool initialized; 

    private void Start()
	{
        depositcontainer = this;
		container = container.GetComponent<ShapeContainer>();
        source = GetComponent<AudioSource>();
    }

	public void InitLevel(int _level = 0)
    {
        initialized = true;
        level = _level;
        openSlots.Clear();
        Mathf.Clamp(level, 0, 3);
        for (int i = 0; i <= level; i++)
            openSlots.Add(0);
        // From level 4 on, the open time is 10 seconds minus half a second per level above 3,
        // never below 5 seconds; for example, level 5 gives 9 seconds. Lower levels keep the
        // current value, which starts at 8 seconds.
        if(level > 3)
        {
            float reduction = (_level - 3) * 0.5f;
            reduction = Mathf.Clamp(reduction, 0, 5);
            activeTime = 10f - reduction;
        }
        controllers = GetComponentsInChildren<ShapeDepositController>().ToList();
        for (int i = 0; i < controllers.Count; i++)
            controllers[i].InitLevel(level);
        ChangeContainer();
    }

    public void EndGame() {
        completedDepositsId.Clear();
        initialized = false;
        // Stops the timer, so no slot changes behind the result screen; InitLevel starts it again.
        StopAllCoroutines();
    }

    private void ChangeContainer()
    {
        if (controllers.Count == 0)
            return;

        for (int i = 0; i < openSlots.Count; i++)
        {
            if (openSlots[i] < controllers.Count)
            {
                if (!controllers[openSlots[i]].IsFilled)
                {
                    source.Play();
                    controllers[openSlots[i]].Active = false;
                }
            }
        }

        for (int i = 0; i < openSlots.Count; i++)
        {
            var newIndex = Random.Range(0, controllers.Count);

            // Repeats are avoided only while there are more controllers than open slots. Otherwise
            // duplicates are allowed so that the loop can end.
            while (openSlots.Contains(newIndex) && controllers.Count > level + 1)
                newIndex = Random.Range(0, controllers.Count);

            openSlots[i] = newIndex;

            controllers[openSlots[i]].Active = true;
        }

        StartCoroutine(ActiveStateTimer());
    }

    IEnumerator ActiveStateTimer()
    {
        yield return new WaitForSeconds(activeTime);

        // After the timer runs out, it keeps waiting while shapesInTrajetory is above zero.
        while (shapesInTrajetory > 0)
			yield return null;

		ChangeContainer();
	}

    public bool AllFilled
    {
        get => controllers.All((controller) => controller.IsFilled);
    }

    public void FilledOneMore(int containerID, ShapeDepositController containerController)
    {
        completedDepositsId.Add(containerID);

        if (AllFilled && initialized)
        {
            ShapeGameManager.manager.EndGame();
            return;
        }

        containerController.Active = false;
        int removed = controllers.IndexOf(containerController);
        controllers.Remove(containerController);
        // The open slots' indices follow the shift; the filled slot's points past the list, so it
        // is not closed again.
        for (int i = 0; i < openSlots.Count; i++)
            openSlots[i] = openSlots[i] == removed ? controllers.Count : openSlots[i] > removed ? openSlots[i] - 1 : openSlots[i];
        shapesInTrajetory--;
        // Stops the running timer so the new choice gets a full activeTime.
        StopAllCoroutines();
        ChangeContainer();
    }
}
