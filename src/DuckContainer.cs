/*
 * Keeps a looping line of shooting-gallery targets. Awake collects one DuckController per child,
 * and InitGame builds the active queue for a level, places each target on a fixed spot and links
 * each one to its neighbours in a ring. Once every target has stopped moving, LateUpdate calls
 * ScrollQueue. ScrollQueue wraps the target at the end spot around to the other end and asks the
 * rest to step one spot along. reversedLine sets the direction, ChangeWay flips it, and
 * AllShotDown checks the Duck-type targets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DuckContainer : MonoBehaviour
{

	public  List<DuckController> controllers = new List<DuckController>();

    /// <summary>
    /// Filled in Awake with one entry per direct child, in child order; CreateQueue takes the first
    /// duckCount of them, so the hierarchy needs at least that many children.
    /// </summary>
    private List<DuckController> tempControllers = new List<DuckController>();

    [HideInInspector]
    public int duckCount = 10;

    private List<DuckController> duckControllers = new List<DuckController>();

	private List<DuckController> flowerControllers = new List<DuckController>();

	[SerializeField]
    private List<Vector3> shapeSpots = new List<Vector3>();
    



    private float scale = 1f;

	private float shapeSpacing = 1.25f;

	/// <summary>
	/// Spots with an index from this value up start hidden; in ScrollQueue a move shows its target
	/// when the destination index is at most this value.
	/// </summary>
	private int firstScreenSpot = 7;

	private bool initialized;

	public bool reversedLine;

	public bool AllShotDown
	{
		get
		{
			// Before any InitGame the duck list is empty, and All on an empty list returns true.
			return duckControllers.All((DuckController controller) => controller.ShotDown);
		}
	}

	private void Awake()
	{
        foreach (Transform pos in transform)
        {
            tempControllers.Add(pos.GetComponentInChildren<DuckController>());
        }
		
        

        
    }

	private void LateUpdate()
	{
		// Scrolling waits until InitGame has run and until no target is mid-move, so each step
		// starts only after the whole line has finished the previous one.
		if (controllers.Count == 0 || !initialized || !controllers.All((DuckController controller) => !controller.IsMoving))
		{
			return;
		}
		ScrollQueue();
	}

	public void InitGame(int level)
	{
		initialized = true;
		// Resetting to 10 before CreateQueue adds the level bonus keeps repeated rounds from
		// piling up extra targets.
		duckCount = 10;
        
		CreateQueue(level);

    }


	public void EndGame()
	{
		for (int i = 0; i < controllers.Count; i++)
		{
			controllers[i].EndGame();
		}
		initialized = false;
	}

	private void CreateQueue(int _level)
    {
		controllers.Clear();
		duckControllers.Clear();
		shapeSpots.Clear();

        // Example: level 3 gives 10 + 6 = 16 targets.
        int extraDucks = 2 * _level;
        duckCount += extraDucks;

        for (int i = 0; i < duckCount; i++)
        {
            controllers.Add(tempControllers[i].GetComponentInChildren<DuckController>());
        }
        duckControllers.AddRange(controllers.Where((DuckController controller) => controller.myType == DuckController.Type.Duck));

        for (int j = 0; j < duckCount; j++)
        {
            Vector3 newSpot = Vector3.zero;
            newSpot.x =7.8f;
            // Spots run leftward from x = 7.8 in steps of 1 * scale + 1.25 = 2.25, so spot 2 sits
            // at 7.8 - 4.5 = 3.3.
            newSpot.x -= (1f * scale + shapeSpacing) * (float)j;
            newSpot.y = transform.position.y;
            newSpot.z = 0f;
            shapeSpots.Add(newSpot);
        }
       
		// At creation each target's spotIndex equals its position in the list.
		for (int k = 0; k < shapeSpots.Count; k++)
		{
			controllers[k].spotIndex = k;
			if (k >= firstScreenSpot)
			{
				controllers[k].Hide();
			}
		}
		for (int l = 0; l < controllers.Count; l++)
		{
			controllers[l].transform.position = shapeSpots[l];
			if (l != 0)
			{
				// nextShape points toward spot 0 and previousShape away from it, each wrapping at
				// the ends, so the links close into a ring.
				controllers[l].nextShape = controllers[l - 1];
			}
			else
			{
				controllers[l].nextShape = controllers[controllers.Count - 1];
			}
			if (l != controllers.Count - 1)
			{
				controllers[l].previousShape = controllers[l + 1];
			}
			else
			{
				controllers[l].previousShape = controllers[0];
			}
			controllers[l].InitGame(_level);
		}
	}

	private void ScrollQueue()
	{
		if (controllers.Count > 0)
		{
			if (!reversedLine)
			{
				// Unity's Vector3 == compares within a small tolerance. The front target that
				// reached spot 0 goes to the back of the list, is placed on the far spot and
				// hidden, and gets an index one past the current last one, which the clamp below
				// brings back into range when it next moves.
				if (controllers[0].transform.position == shapeSpots[0])
				{
					DuckController firstSpot = controllers[0];
					firstSpot.spotIndex = controllers.Last().spotIndex + 1;
					controllers.RemoveAt(0);
					controllers.Add(firstSpot);
					firstSpot.transform.position = shapeSpots[shapeSpots.Count - 1];
					firstSpot.Hide();
				}
			}
			else if (controllers[controllers.Count - 1].transform.position == shapeSpots[shapeSpots.Count - 1])
			{
				DuckController lastSpot = controllers[controllers.Count - 1];
				lastSpot.spotIndex = 0;
				controllers.RemoveAt(controllers.Count - 1);
				controllers.Insert(0, lastSpot);
				lastSpot.transform.position = shapeSpots[0];
				lastSpot.Show();
			}
			for (int i = 0; i < controllers.Count; i++)
			{
				DuckController shape = controllers[i];
				int nextIndex = 0;
				bool noOtherShape = true;
				if (!reversedLine)
				{
					// Forward, each target heads one spot lower; the clamp keeps the index inside
					// the spot list.
					nextIndex = Mathf.Clamp(shape.spotIndex - 1, 0, shapeSpots.Count - 1);
					// A target whose spotIndex matches an earlier entry's is not moved this pass.
					for (int j = 0; j < i; j++)
					{
						DuckController earlierShape = controllers[j];
						if (shape.spotIndex == earlierShape.spotIndex)
						{
							noOtherShape = false;
						}
					}
					// A target already at spot 0 stays put until the wrap step above recycles it.
					if (noOtherShape && shape.spotIndex != 0)
					{
						bool toShow = nextIndex >= 0 && nextIndex <= firstScreenSpot;
						shape.Move(shapeSpots[nextIndex], nextIndex, toShow);
					}
				}
				else
				{
					nextIndex = Mathf.Clamp(shape.spotIndex + 1, 0, shapeSpots.Count - 1);
					// The reverse direction checks against later entries instead.
					for (int k = controllers.Count - 1; k > i; k--)
					{
						DuckController laterShape = controllers[k];
						if (shape.spotIndex == laterShape.spotIndex)
						{
							noOtherShape = false;
						}
					}
					// Targets on the last spot are left for the reverse wrap step.
					if (noOtherShape && shape.spotIndex != controllers.Count - 1 && noOtherShape && shape.spotIndex != shapeSpots.Count - 1)
					{
						bool toShow = nextIndex >= 0 && nextIndex <= firstScreenSpot;
						shape.Move(shapeSpots[nextIndex], nextIndex, toShow);
					}
				}
			}
		}
	}

	public void ChangeWay(bool isOverride = false)
	{
		// Only a true argument flips the direction; a call with the default does nothing.
		if (isOverride)
		{
			reversedLine = !reversedLine;
			Debug.Log("#JORDAN# Queue changed direction");
		}
	}
}
