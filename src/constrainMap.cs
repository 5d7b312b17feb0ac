/*
 * Clamps this object's local position to the top, bottom, left and right limits each LateUpdate,
 * setting z to 0 whenever it clamps. It then records in center whether the position lies within
 * the Map rectangle.
 */
using UnityEngine;

public class constrainMap : MonoBehaviour {
	public int top = 10000;
	public int bottom = -10000;
	public int left = -10000;
	public int right = 10000;
	public int topMap = 100;
	public int bottomMap = 100;
	public int leftMap = 100;
	public int rightMap = 100;
	bool center = true;

	void Awake () {
		center = true;
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the clamp applies to whatever moved the object this
	/// frame.
	/// </summary>
	void LateUpdate () {
		if(transform.localPosition.y > top)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, top, 0);
		}
		else if(transform.localPosition.y < bottom)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, bottom, 0);
		}
		
		if(transform.localPosition.x > right)
		{
			transform.localPosition = new Vector3(right, transform.localPosition.y, 0);
		}
		else if(transform.localPosition.x < left)
		{
			transform.localPosition = new Vector3(left, transform.localPosition.y, 0);
		}

		if(center)
		{
			if(!isCenter())
			{
				center = false;
			}
		}
		else
		{
			if(isCenter())
			{
				center = true;
			}
		}
	}

	bool isCenter()
	{
		// With the default Map values of 100 on every side, only the point x = 100, y = 100 counts
		// as centered.
		if(transform.localPosition.y > topMap)
		{
			return false;
		}
		if(transform.localPosition.y < bottomMap)
		{
			return false;
		}
		if(transform.localPosition.x > rightMap)
		{
			return false;
		}
		if(transform.localPosition.x < leftMap)
		{
			return false;
		}
		return true;
	}
}
