using UnityEngine;

[System.Serializable]
public class Spoiler : Item
{
	public GameObject model;
}
[System.Serializable]
public class SpringItem : Item
{
	/// <summary>
	/// Front and rear suspension target positions that LoadSpring applies for a preset index.
	/// </summary>
	public float front = 0.1f; public float rear = 0.1f;
}
