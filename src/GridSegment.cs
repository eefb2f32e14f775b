/*
 * Component with only an empty constructor and no behaviour.
 */
using UnityEngine;

public class GridSegment : MonoBehaviour
{

	public GridSegment()
	{

	}

}
