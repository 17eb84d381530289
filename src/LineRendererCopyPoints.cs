using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererCopyPoints : MonoBehaviour
{
	public LineRenderer LineRenderer;
	public List<LineRendererPointReceiverAbstract> Receivers = new List<LineRendererPointReceiverAbstract>();

	[Header("Runtime")]
	public Vector3[] Positions = new Vector3[0];
	public Vector3[] OldPositions = new Vector3[0];

	private void OnDisable()
	{
		/* When the LineRenderer is being deactivated, the receivers get an empty set of points. */
		ResetPoints();
		ReportPoints();
	}

	private void ResetPoints()
	{
		Positions = new Vector3[0];
		OldPositions = new Vector3[0];
	}

	private void ReportPoints()
	{
		for (int i = 0; i < Receivers.Count; i++)
		{
			Receivers[i].SetPoints(Positions);
		}
	}

	private void Reset()
	{
		LineRenderer = GetComponent<LineRenderer>();
	}

	private void Awake()
	{
		if(LineRenderer == null)
		{
			LineRenderer = GetComponent<LineRenderer>();
		}

		// Start from empty arrays so the first check sees a size change and always reports.
		ResetPoints();
		ReportPoints();
	}

	private void FixedUpdate()
	{
		CheckPositions();
	}

	/*
	 * Check the amount of points whether its smaller, larger or the same as before.
	 * Check the point positions, and remember when there's a change for both smaller, larger and same size.
	 * Update points if there was a change.
	 */

	private void CheckPositions()
	{
		bool doUpdate = false;

		/* Read the point count from the LineRenderer. */
		int count = LineRenderer.numPositions;

		/* If the size of the arrays don't fit, resize the arrays and take a copy of the Positions. */
		if (Positions.Length != count)
		{
			// On a size change the arrays are resized and an update is forced without comparing
			// points; the copy keeps OldPositions equal to the old contents, which GetPositions
			// then overwrites in Positions.
			System.Array.Resize(ref Positions, count);
			System.Array.Resize(ref OldPositions, count);
			System.Array.Copy(Positions, OldPositions, Positions.Length);
			doUpdate = true;
		}

		/* Retrieve the actual points. */
		LineRenderer.GetPositions(Positions);

		/* Compare the obtained Positions to the OldPositions. */
		if (!doUpdate)
		{
			// A single differing point is enough; the loop stops after refreshing OldPositions so
			// the next step compares against these values.
			for (int i = 0; i < Positions.Length; i++)
			{
				if (Positions[i] != OldPositions[i])
				{
					/* Refresh OldPositions */
					System.Array.Copy(Positions, OldPositions, Positions.Length);

					doUpdate = true;
					break;
				}
			}
		}

		/* Something changed, so refresh the values. */
		if (doUpdate)
		{
			ReportPoints();
		}
	}
}
