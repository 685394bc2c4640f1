// Stand-in for the iTween asset-store plug-in: plain, every tween applies its end value at once.
// Not the plug-in's code.
using System.Collections;
using UnityEngine;

public class iTween
{
	public enum EaseType { linear, easeInBack, easeOutBack, easeInOutSine, easeInExpo, easeOutExpo }

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	static float Get(Hashtable args, string key, float otherwise)
	{
		return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : otherwise;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 s = target.transform.localScale;
		target.transform.localScale = new Vector3(Get(args, "x", s.x), Get(args, "y", s.y), Get(args, "z", s.z));
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		target.transform.position += target.transform.rotation * new Vector3(Get(args, "x", 0), Get(args, "y", 0), Get(args, "z", 0));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		target.transform.rotation = Quaternion.Euler(Get(args, "x", 0), Get(args, "y", 0), Get(args, "z", 0));
	}

	/// <summary>Calls the "onupdate" method of the target's scripts once, with "to".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		StandIn.Send(target, (string)args["onupdate"], Get(args, "to", 0));
	}
}
