/*
 * Depth-first, pre-order walks over a Transform and its descendants, calling ON_WALK on each node
 * in child-index order. TravelNodeFirstStop ends the whole walk at the first false, while
 * TravelNodeStep treats false as skipping only that node's children. FindFirstNodeByName uses the
 * first.
 */
using UnityEngine;

public class IxNodeTraveler
{
	public delegate bool ON_WALK(Transform kTRS);
	public static bool TravelNodeFirstStop(Transform kTRS, ON_WALK fnWalk)
	{
		if (kTRS == null)
		{
			return true;
		}
		if (false == fnWalk(kTRS))
		{
			return false;
		}
		for (int i = 0; i < kTRS.childCount; ++i)
		{
			if (false == TravelNodeFirstStop(kTRS.GetChild(i), fnWalk))
			{
				return false;
			}
		}
		return true;
	}
	public static bool TravelNodeStep(Transform kTRS, ON_WALK fnWalk)
	{
		if (kTRS == null)
		{
			return true;
		}
		if (false == fnWalk(kTRS))
		{
			return false;
		}
		for (int i = 0; i < kTRS.childCount; ++i)
		{
			if (false == TravelNodeStep(kTRS.GetChild(i), fnWalk))
			{
				continue;
			}
		}
		return true;
	}
	
	public static Transform FindFirstNodeByName(Transform kRoot, string strName)
	{
		Transform kRetTRS = null;
		ON_WALK lambWalker = delegate (Transform kWalkNode) {
			if (kWalkNode.name == strName)
			{
				kRetTRS = kWalkNode;
				return false;
			}
			return true;
		};
		TravelNodeFirstStop(kRoot, lambWalker);
		return kRetTRS;
	}
}
